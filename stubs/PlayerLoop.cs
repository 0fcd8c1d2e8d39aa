// Stand-in for the Unity engine's player loop and scene management (frames, Start/Update/FixedUpdate, Invoke, coroutines, end-of-frame Destroy, scene loading, touch input as typed commands): a plain C# replacement so the game's scripts run outside the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        /// <summary>Stand-in API: the builder that creates the scene of that build index (its lifecycle held off while it runs).</summary>
        public static void RegisterScene(int sceneBuildIndex, Action build) { builders[sceneBuildIndex] = build; }

        /// <summary>Loads at the end of the current frame; called between frames, at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { PlayerLoop.pendingScene = sceneBuildIndex; }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in API: runs frames of 0.02 s game time and the typed commands that play the game.</summary>
    public static class PlayerLoop
    {
        internal const float FrameTime = 0.02f;
        const double FrameSeconds = 0.02;   // game time is kept as frames * 0.02 s, so it doesn't drift
        const double Epsilon = 1e-6;

        internal static long frameCount;
        internal static double now;
        internal static int pendingScene = -1;

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal Action<object> method;
            internal double due;
        }

        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Coroutine> coroutineBatch = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static Component[] updaterSnapshot = new Component[0];
        static GameObject hovered, pressed;

        /// <summary>Destroys everything (scene, pending work, pointer, time, PlayerPrefs cache) but keeps the registered scenes.</summary>
        public static void Reset()
        {
            ClearScene(true);
            pendingScene = -1;
            frameCount = 0;
            now = 0;
            Input.pointer = Vector3.zero;
            Input.pressed = Input.pressedThisFrame = false;
            PlayerPrefs.ForgetCache();
        }

        /// <summary>Loads now: destroys the current scene, builds the registered one, runs its Awake/OnEnable; Starts run at the next Frame.</summary>
        public static void LoadScene(int index)
        {
            pendingScene = -1;
            if (!SceneManager.builders.TryGetValue(index, out Action build))
            {
                Debug.LogError("Scene " + index + " is not registered");
                return;
            }
            ClearScene(false);
            Scene.held = true;
            try { build(); }
            finally { Scene.held = false; }
            foreach (GameObject root in Scene.roots.ToArray()) Scene.WakeTree(root);
        }

        static void ClearScene(bool silent)
        {
            Scene.held = silent;
            try
            {
                foreach (GameObject root in Scene.roots.ToArray()) Scene.DestroyNow(root);
            }
            finally { Scene.held = false; }
            Scene.roots.Clear();
            Scene.updaters.Clear();
            Scene.pendingStarts.Clear();
            Scene.updatersChanged = true;
            invokes.Clear();
            coroutines.Clear();
            destroys.Clear();
            hovered = pressed = null;
        }

        /// <summary>One frame: Starts, FixedUpdate, Update, due Invokes, coroutines, then end-of-frame Destroys and scene load.</summary>
        public static void Frame()
        {
            if (pendingScene >= 0) LoadScene(pendingScene);
            frameCount++;
            now = frameCount * FrameSeconds;
            RunStarts();
            // FixedUpdate runs exactly once per frame here because each frame is one 0.02 s step,
            // unlike Unity, which runs it zero or more times per rendered frame as elapsed time
            // requires.
            RunUpdaters(true);
            RunUpdaters(false);
            RunInvokes();
            RunCoroutines();
            RunDestroys();
            Input.pressedThisFrame = false;
            if (pendingScene >= 0) LoadScene(pendingScene);
        }

        static void RunStarts()
        {
            while (Scene.pendingStarts.Count > 0)
            {
                Component[] batch = Scene.pendingStarts.ToArray();
                Scene.pendingStarts.Clear();
                foreach (Component c in batch)
                {
                    c.startQueued = false;
                    if (c.started || !c.enabledState) continue;
                    c.started = true;
                    Scene.Call(c.messages.Start, c);
                }
            }
        }

        static void RunUpdaters(bool fixedStep)
        {
            if (Scene.updatersChanged)
            {
                Scene.updaters.RemoveAll(c => c.destroyed);
                updaterSnapshot = Scene.updaters.ToArray();
                Scene.updatersChanged = false;
            }
            foreach (Component c in updaterSnapshot)
                if (c.enabledState && c.started)
                    Scene.Call(fixedStep ? c.messages.FixedUpdate : c.messages.Update, c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            Action<object> method = Messages.Named(owner.GetType(), methodName);
            if (method == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called."); return; }
            invokes.Add(new Invocation { owner = owner, method = method, due = now + time });
        }

        static void RunInvokes()
        {
            if (!invokes.Exists(i => i.due <= now + Epsilon)) return;
            List<Invocation> due = invokes.Where(i => i.due <= now + Epsilon).OrderBy(i => i.due).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (Invocation i in due)
                if (!i.owner.destroyed) Scene.Call(i.method, i.owner);
        }

        /// <summary>Runs the routine up to its first yield now; it then resumes after Update of later frames.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            (owner.routines ??= new List<Coroutine>()).Add(c);
            Step(c);
            if (!c.done && !c.stopped) coroutines.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                while (!c.stopped)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        if (c.stack.Count > 0) continue;
                        c.done = true;
                        break;
                    }
                    object yielded = top.Current;
                    if (yielded is IEnumerator nested) { c.stack.Push(nested); continue; }
                    c.waitingFor = yielded;
                    c.resumeFrame = frameCount + 1;
                    if (yielded is WaitForSeconds wait) c.resumeAt = now + wait.seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
            }
            c.owner.routines?.Remove(c);
        }

        static void RunCoroutines()
        {
            if (coroutines.Count == 0) return;
            coroutineBatch.Clear();
            coroutineBatch.AddRange(coroutines);
            foreach (Coroutine c in coroutineBatch)
            {
                if (c.done || c.stopped) continue;
                if (c.owner.destroyed) { c.stopped = true; continue; }
                if (frameCount < c.resumeFrame) continue;
                if (c.waitingFor is WaitForSeconds && now + Epsilon < c.resumeAt) continue;
                if (c.waitingFor is Coroutine other && !other.done && !other.stopped) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done || c.stopped);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj != null) destroys.Add((obj, now + delay));
        }

        static void RunDestroys()
        {
            while (destroys.Exists(d => d.due <= now + Epsilon))
            {
                var due = destroys.Where(d => d.due <= now + Epsilon).ToList();
                destroys.RemoveAll(d => d.due <= now + Epsilon);
                foreach (var d in due) Scene.DestroyNow(d.obj);
            }
        }

        /// <summary>
        /// PATH is an object's name, or names/child indexes from it separated by '/' (e.g. "Customers/2"):
        /// the first is a scene object by name (an active one if any), each next a child by index (all digits) or by name.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            GameObject go = null;
            foreach (bool liveOnly in new[] { true, false })
                foreach (GameObject root in Scene.roots)
                    if (go == null) go = Scene.FindByName(root, parts[0], liveOnly);
            for (int i = 1; i < parts.Length && go != null; i++)
            {
                Transform t = go.rect;
                if (parts[i].Length > 0 && parts[i].All(char.IsDigit))
                {
                    int index = int.Parse(parts[i], CultureInfo.InvariantCulture);
                    go = index < t.childCount ? t.GetChild(index).gameObject : null;
                }
                else
                    go = t.children.Select(c => c.go).Where(c => c.name == parts[i]).OrderBy(c => c.live ? 0 : 1).FirstOrDefault();
            }
            return go;
        }

        /// <summary>Runs typed commands until "quit" or the end of input, then pauses the game as a phone does.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
                if (!Execute(line, output)) break;
            SendPause(true);
        }

        /// <summary>
        /// One typed command: click PATH, drag PATH PATH..., wait SECONDS, show PATH, pause, resume, quit.
        /// Errors are printed as one line; returns false for quit.
        /// </summary>
        public static bool Execute(string line, TextWriter output)
        {
            List<string> args = Split(line);
            if (args.Count == 0 || args[0].StartsWith("#")) return true;
            switch (args[0])
            {
                case "quit":
                    return false;
                case "pause":
                    SendPause(true);
                    return true;
                case "resume":
                    SendPause(false);
                    return true;
                case "wait":
                    if (args.Count != 2 || !double.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
                    {
                        output.WriteLine("usage: wait SECONDS");
                        return true;
                    }
                    for (long n = (long)Math.Round(seconds / FrameSeconds); n > 0; n--) Frame();
                    return true;
                case "click":
                case "drag":
                case "show":
                    break;
                default:
                    output.WriteLine("unknown command: " + args[0]);
                    return true;
            }
            if (args.Count < 2 || (args[0] != "drag" && args.Count != 2))
            {
                output.WriteLine("usage: " + (args[0] == "drag" ? "drag PATH PATH..." : args[0] + " PATH"));
                return true;
            }
            var targets = new List<GameObject>();
            foreach (string path in args.Skip(1))
            {
                GameObject go = Find(path);
                if (go == null) { output.WriteLine("not found: " + path); return true; }
                if (!go.live) { output.WriteLine("not active: " + path); return true; }
                targets.Add(go);
            }
            if (args[0] == "show") Show(targets[0], 0, output);
            else if (args[0] == "click") Click(targets[0]);
            else Drag(targets);
            return true;
        }

        static List<string> Split(string line)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line.Trim())
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) args.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else { current.Append(ch); any = true; }
            }
            if (any) args.Add(current.ToString());
            return args;
        }

        static void Click(GameObject target)
        {
            MoveTo(target);
            Press(target);
            Frame();
            Release();
            Dispatch.ExecuteHierarchy<IPointerClickHandler>(target, (h, d) => h.OnPointerClick(d), EventData());
            Frame();
        }

        /// <summary>
        /// Unlike Unity's input module, OnBeginDrag is sent without the pointer having moved past a
        /// drag threshold, and release sends no OnDrop to the object under the pointer.
        /// </summary>
        static void Drag(List<GameObject> targets)
        {
            GameObject first = targets[0];
            MoveTo(first);
            Press(first);
            Frame();
            Dispatch.ExecuteHierarchy<IBeginDragHandler>(first, (h, d) => h.OnBeginDrag(d), EventData());
            Frame();
            foreach (GameObject next in targets.Skip(1))
            {
                MoveTo(next);
                Dispatch.ExecuteHierarchy<IDragHandler>(first, (h, d) => h.OnDrag(d), EventData());
                Frame();
            }
            Release();
            Dispatch.ExecuteHierarchy<IEndDragHandler>(first, (h, d) => h.OnEndDrag(d), EventData());
            Frame();
        }

        static PointerEventData EventData()
        {
            return new PointerEventData(EventSystem.current) { position = Input.pointer };
        }

        /// <summary>Moves the pointer onto target: Exit up A's chain and Enter down B's chain, below their common ancestor.</summary>
        static void MoveTo(GameObject target)
        {
            Vector3 p = target.rect.position;
            Input.pointer = new Vector3(p.x, p.y, 0);
            if (hovered == target) return;
            List<GameObject> oldChain = Chain(hovered), newChain = Chain(target);
            PointerEventData data = EventData();
            foreach (GameObject go in oldChain)
            {
                if (newChain.Contains(go)) break;
                Dispatch.Execute<IPointerExitHandler>(go, (h, d) => h.OnPointerExit(d), data);
            }
            foreach (GameObject go in newChain)
            {
                if (oldChain.Contains(go)) break;
                Dispatch.Execute<IPointerEnterHandler>(go, (h, d) => h.OnPointerEnter(d), data);
            }
            hovered = target;
        }

        static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (; go != null && !go.destroyed; go = go.rect.parentTransform?.go) chain.Add(go);
            return chain;
        }

        static void Press(GameObject target)
        {
            Input.pressed = true;
            Input.pressedThisFrame = true;
            pressed = Dispatch.ExecuteHierarchy<IPointerDownHandler>(target, (h, d) => h.OnPointerDown(d), EventData());
        }

        static void Release()
        {
            Input.pressed = false;
            if (pressed != null) Dispatch.Execute<IPointerUpHandler>(pressed, (h, d) => h.OnPointerUp(d), EventData());
            pressed = null;
        }

        /// <summary>OnApplicationPause(paused) to every component of every active scene object.</summary>
        static void SendPause(bool paused)
        {
            foreach (GameObject root in Scene.roots.ToArray()) SendPause(root, paused);
        }

        static void SendPause(GameObject go, bool paused)
        {
            if (!go.live) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || c.messages.OnApplicationPause == null) continue;
                try { c.messages.OnApplicationPause(c, paused); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach (Transform child in go.rect.children.ToArray()) SendPause(child.go, paused);
        }

        /// <summary>The active subtree, one line per object indented two spaces per depth, with its text, sprite, toggle and lock state.</summary>
        static void Show(GameObject go, int depth, TextWriter output)
        {
            if (!go.live) return;
            var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
            foreach (Component c in go.components)
            {
                if (c is Text text) line.Append(" \"").Append((text.text ?? "").Replace("\n", "\\n")).Append('"');
                else if (c is Image image && image.enabled && image.sprite != null) line.Append(" [sprite ").Append(image.sprite.name).Append(']');
                else if (c is Toggle toggle) line.Append(toggle.isOn ? " [on]" : " [off]");
                else if (c is Button button && !button.interactable) line.Append(" [locked]");
            }
            output.WriteLine(line.ToString());
            foreach (Transform child in go.rect.children) Show(child.go, depth + 1, output);
        }
    }
}
