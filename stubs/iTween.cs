// Stand-in for the iTween animation plug-in (value tweens only): a plain C# replacement so the game's scripts run outside the engine.
using System;
using System.Collections;
using UnityEngine;

/// <summary>A tween runs as a component added to its target GameObject and advances in Update.</summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { linear }
    public enum LoopType { none, pingPong }

    [NonSerialized] float from, to, duration, elapsed;
    [NonSerialized] GameObject updateTarget;
    [NonSerialized] string updateMethod;
    [NonSerialized] LoopType loopType;
    [NonSerialized] bool backwards, stopped;

    /// <summary>A Hashtable of key, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>
    /// Each frame sends the value going from "from" to "to" over "time" seconds to the "onupdate" method of "onupdatetarget"
    /// (default: target); "looptype" none stops at the end, pingPong goes back and forth; the easing is linear.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = Convert.ToSingle(args["from"]);
        tween.to = Convert.ToSingle(args["to"]);
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1;
        tween.updateTarget = args["onupdatetarget"] as GameObject ?? target;
        tween.updateMethod = args["onupdate"] as string;
        tween.loopType = args["looptype"] is LoopType loop ? loop : LoopType.none;
    }

    /// <summary>Ends all tweens of target.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.stopped = true;
            Destroy(tween);
        }
    }

    void Update()
    {
        if (stopped) return;
        elapsed += Time.deltaTime;
        if (elapsed >= duration)
        {
            if (loopType == LoopType.none)
            {
                elapsed = duration;
                stopped = true;
                Destroy(this);
            }
            else
            {
                elapsed = duration > 0 ? elapsed % duration : 0;
                if (loopType == LoopType.pingPong) backwards = !backwards;
            }
        }
        float t = duration > 0 ? elapsed / duration : 1;
        float value = from + (to - from) * (backwards ? 1 - t : t);
        if (updateMethod != null) updateTarget.SendMessage(updateMethod, value);
    }
}
