// Stand-in for the Unity engine's UnityEvents (UnityEngine.Events): a plain C# replacement so the game's scripts run outside the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener wired in the scene: a method called by name on a target; serialized, so Instantiate remaps the target.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>Stand-in API for the scene builder: on Invoke, calls methodName (public or private) on target, with the event's argument if it takes one.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        protected void InvokePersistent(bool hasArgument, object argument)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null || call.target.destroyed) continue;
                Type t = call.target.GetType();
                MethodInfo method = null;
                if (hasArgument)
                {
                    method = Messages.Find(t, call.methodName, 1);
                    if (method != null && !method.GetParameters()[0].ParameterType.IsInstanceOfType(argument)) method = null;
                }
                object[] args = method != null ? new[] { argument } : null;
                method ??= Messages.Find(t, call.methodName, 0);
                if (method == null) { Debug.LogError("Missing method " + call.methodName + " on " + call.target); continue; }
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        /// <summary>Removes the listeners added by code; the persistent ones stay.</summary>
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            InvokePersistent(false, null);
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(true, arg0);
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}
