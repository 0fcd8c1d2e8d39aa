// Stand-in for the Unity engine's core (objects, game objects, components, transforms, scripts and their lifecycle, Instantiate/Destroy): a plain C# replacement so the game's scripts run outside the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// There is no == overload here, so a destroyed object is still unequal to null, unlike Unity,
    /// where a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        [NonSerialized] string objectName;
        [NonSerialized] internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return Cloner.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Cloner.Instantiate(original, parent); }

        /// <summary>Destroys a GameObject or Component at the end of the frame.</summary>
        public static void Destroy(Object obj) { PlayerLoop.ScheduleDestroy(obj, 0); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform rect;
        internal bool activeFlag = true;
        internal bool live;        // active in hierarchy and in the scene
        internal bool sceneRoot;   // listed among the scene's roots

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool detached)
        {
            this.name = name;
            rect = new RectTransform();
            Attach(rect);
            if (!detached) Scene.AddRoot(this);
        }

        /// <summary>
        /// Any string is accepted here, unlike Unity, where setting a tag that is not defined in
        /// the project throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get { return rect; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy { get { return live; } }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Scene.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Cloner.Create(typeof(T));
            Attach(c);
            if (live) Scene.Wake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            c.messages = Messages.For(c.GetType());
            components.Add(c);
        }

        /// <summary>An active scene object with that name, searching the whole scene; null if none.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in Scene.roots.ToArray())
            {
                // A name containing '/' is matched as a whole object name here, while Unity reads
                // it as a path down the hierarchy.
                GameObject found = Scene.FindByName(root, name, true);
                if (found != null) return found;
            }
            return null;
        }

        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value); }

        /// <summary>Stand-in API for the scene builder: takes this root out of the scene; its hierarchy is then a prefab.</summary>
        public void MakePrefab()
        {
            Scene.Detach(this);
            Scene.Refresh(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal Messages messages;
        [NonSerialized] internal bool awoken, enabledState, started, startQueued, registered;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.rect; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        internal virtual bool EnabledFlag { get { return true; } }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        /// <summary>World position: the parent's world position plus the local one (rotation and scale are not applied).</summary>
        public Vector3 position
        {
            get
            {
                Vector3 p = localPosition;
                for (Transform t = parentTransform; t != null; t = t.parentTransform) p += t.localPosition;
                return p;
            }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        /// <summary>Appends this as the last child of parent (null: a scene root) and updates activeInHierarchy.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Scene.Detach(go);
            if (parent == null) Scene.AddRootQuietly(go);
            else { parentTransform = parent; parent.children.Add(this); }
            if (worldPositionStays) position = world;
            Scene.Refresh(go);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector2 sizeDelta { get; set; }
    }

    public class Behaviour : Component
    {
        // Stored inverted so that a component made without running its constructor starts enabled.
        [SerializeField] bool disabled;

        public bool enabled
        {
            get { return !disabled; }
            set
            {
                if (disabled == !value) return;
                disabled = !value;
                if (go == null || !go.live || !awoken || destroyed || Scene.held) return;
                if (value) Scene.Enable(this);
                else if (enabledState) Scene.Disable(this);
            }
        }

        public bool isActiveAndEnabled { get { return go != null && go.live && !disabled; } }

        internal override bool EnabledFlag { get { return !disabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal List<Coroutine> routines;

        /// <summary>Calls the method of that name (any visibility) after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time); }

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }

        public void StopAllCoroutines()
        {
            if (routines == null) return;
            foreach (Coroutine c in routines) c.stopped = true;
            routines.Clear();
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal double resumeAt;
        internal long resumeFrame;
        internal bool done, stopped;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The scene's roots and the lifecycle messages (Awake, OnEnable, OnDisable) sent as objects come and go.</summary>
    internal static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool held;   // while a scene builder runs (or the scene is cleared silently): no messages
        internal static readonly List<Component> updaters = new List<Component>();
        internal static bool updatersChanged;
        internal static readonly List<Component> pendingStarts = new List<Component>();

        internal static void AddRoot(GameObject go) { AddRootQuietly(go); Refresh(go); }
        internal static void AddRootQuietly(GameObject go) { roots.Add(go); go.sceneRoot = true; }

        /// <summary>Takes go off its parent or out of the roots, without updating activity.</summary>
        internal static void Detach(GameObject go)
        {
            Transform t = go.rect;
            if (t.parentTransform != null) { t.parentTransform.children.Remove(t); t.parentTransform = null; }
            else if (go.sceneRoot) { roots.Remove(go); go.sceneRoot = false; }
        }

        internal static bool InScene(GameObject go)
        {
            while (go.rect.parentTransform != null) go = go.rect.parentTransform.go;
            return go.sceneRoot;
        }

        /// <summary>Recomputes activeInHierarchy of go and its subtree, sending OnEnable/OnDisable (and first Awakes) on changes.</summary>
        internal static void Refresh(GameObject go)
        {
            Transform p = go.rect.parentTransform;
            SetLive(go, p != null ? p.go.live : go.sceneRoot);
        }

        static void SetLive(GameObject go, bool parentLive)
        {
            bool now = parentLive && go.activeFlag && !go.destroyed;
            if (now == go.live) return;
            go.live = now;
            if (now) Activate(go); else Deactivate(go);
            if (go.rect.children.Count == 0) return;
            foreach (Transform child in go.rect.children.ToArray())
                if (child.parentTransform == go.rect) SetLive(child.go, go.live);
        }

        internal static void Activate(GameObject go)
        {
            if (held) return;
            List<Component> comps = go.components;
            for (int i = 0; i < comps.Count && go.live; i++) Wake(comps[i]);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.enabledState) { if (held) c.enabledState = false; else Disable(c); }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
        }

        /// <summary>Awake once, then OnEnable if enabled, for a component on an active scene object.</summary>
        internal static void Wake(Component c)
        {
            if (held || c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Call(c.messages.Awake, c); }
            if (!c.enabledState && !c.destroyed && c.go.live && c.EnabledFlag) Enable(c);
        }

        internal static void Enable(Component c)
        {
            c.enabledState = true;
            Messages m = c.messages;
            if (!c.registered && (m.Update != null || m.FixedUpdate != null)) { c.registered = true; updaters.Add(c); updatersChanged = true; }
            if (!c.started && !c.startQueued && m.NeedsStart) { c.startQueued = true; pendingStarts.Add(c); }
            Call(m.OnEnable, c);
        }

        internal static void Disable(Component c)
        {
            c.enabledState = false;
            Call(c.messages.OnDisable, c);
        }

        /// <summary>Awake/OnEnable for every active object of the subtree not yet woken, in hierarchy order.</summary>
        internal static void WakeTree(GameObject go)
        {
            if (!go.live) return;
            Activate(go);
            foreach (Transform child in go.rect.children.ToArray()) WakeTree(child.go);
        }

        /// <summary>Destroys now: OnDisable, off its parent, out of the scene, marked destroyed.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.destroyed = true;
                Refresh(go);
                Detach(go);
                MarkDestroyed(go);
            }
            else if (obj is Transform)
                Debug.LogError("Can't destroy a Transform; destroy its GameObject instead.");
            else if (obj is Component c)
            {
                if (c.enabledState) { if (held) c.enabledState = false; else Disable(c); }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                c.destroyed = true;
                c.go?.components.Remove(c);
                if (c.registered) updatersChanged = true;
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            go.live = false;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                c.enabledState = false;
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.registered) updatersChanged = true;
            }
            foreach (Transform child in go.rect.children) MarkDestroyed(child.go);
        }

        internal static GameObject FindByName(GameObject go, string name, bool liveOnly)
        {
            if (liveOnly && !go.live) return null;
            if (go.name == name) return go;
            foreach (Transform child in go.rect.children)
            {
                GameObject found = FindByName(child.go, name, liveOnly);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Runs a script callback; like the engine, an exception is logged and the game goes on.</summary>
        internal static void Call(Action<object> action, object target)
        {
            if (action == null) return;
            try { action(target); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>The engine messages a component type answers (found by name, any visibility), cached per type as delegates.</summary>
    internal sealed class Messages
    {
        internal Action<object> Awake, OnEnable, Start, Update, FixedUpdate, OnDisable;
        internal Action<object, bool> OnApplicationPause;
        internal bool NeedsStart { get { return Start != null || Update != null || FixedUpdate != null; } }

        static readonly Dictionary<Type, Messages> byType = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), Action<object>> byName = new Dictionary<(Type, string), Action<object>>();
        static readonly Dictionary<(Type, string), MethodInfo> sendTargets = new Dictionary<(Type, string), MethodInfo>();

        internal static Messages For(Type t)
        {
            if (byType.TryGetValue(t, out Messages m)) return m;
            m = new Messages
            {
                Awake = Named(t, "Awake"),
                OnEnable = Named(t, "OnEnable"),
                Start = Named(t, "Start"),
                Update = Named(t, "Update"),
                FixedUpdate = Named(t, "FixedUpdate"),
                OnDisable = Named(t, "OnDisable"),
            };
            MethodInfo pause = Find(t, "OnApplicationPause", 1);
            if (pause != null && pause.GetParameters()[0].ParameterType == typeof(bool))
                m.OnApplicationPause = (Action<object, bool>)typeof(Messages).GetMethod(nameof(BindBool), BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(pause.DeclaringType).Invoke(null, new object[] { pause });
            byType[t] = m;
            return m;
        }

        /// <summary>A parameterless method of that name as a delegate taking the target, or null.</summary>
        internal static Action<object> Named(Type t, string name)
        {
            if (byName.TryGetValue((t, name), out Action<object> action)) return action;
            MethodInfo method = Find(t, name, 0);
            // Only void methods are bound, so an IEnumerator Start, which Unity runs as a
            // coroutine, is never called here.
            if (method != null && method.ReturnType == typeof(void))
                action = (Action<object>)typeof(Messages).GetMethod(nameof(Bind), BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(method.DeclaringType).Invoke(null, new object[] { method });
            byName[(t, name)] = action;
            return action;
        }

        static Action<object> Bind<T>(MethodInfo m) where T : class
        {
            var d = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), m);
            return o => d((T)o);
        }

        static Action<object, bool> BindBool<T>(MethodInfo m) where T : class
        {
            var d = (Action<T, bool>)Delegate.CreateDelegate(typeof(Action<T, bool>), m);
            return (o, b) => d((T)o, b);
        }

        /// <summary>The instance method of that name and parameter count, public or not, on t or its base classes.</summary>
        internal static MethodInfo Find(Type t, string name, int parameterCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition) return m;
            return null;
        }

        /// <summary>SendMessage: calls the method on every component of go that has it (with the value if it takes one).</summary>
        internal static void Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                Type t = c.GetType();
                if (!sendTargets.TryGetValue((t, name), out MethodInfo m))
                {
                    m = Find(t, name, 1) ?? Find(t, name, 0);
                    sendTargets[(t, name)] = m;
                }
                if (m == null) continue;
                received = true;
                object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }

    /// <summary>Instantiate: copies a hierarchy the way the engine's serialization does.</summary>
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(source, map, pairs);
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map, 0);
            if (parent != null)
            {
                clone.rect.parentTransform = parent;
                parent.children.Add(clone.rect);
            }
            else
            {
                clone.rect.localPosition = source.rect.position;
                Scene.AddRootQuietly(clone);
            }
            Scene.Refresh(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // The clone keeps the source's name, unlike Unity, which appends "(Clone)" to the name
            // of the copied root.
            var go = new GameObject(source.name, true) { tag = source.tag, activeFlag = source.activeFlag };
            go.rect.localPosition = source.rect.localPosition;
            go.rect.localScale = source.rect.localScale;
            go.rect.localEulerAngles = source.rect.localEulerAngles;
            go.rect.sizeDelta = source.rect.sizeDelta;
            map[source] = go;
            map[source.rect] = go.rect;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Create(c.GetType());
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.rect.children)
            {
                GameObject childCopy = CloneTree(child.go, map, pairs);
                childCopy.rect.parentTransform = go.rect;
                go.rect.children.Add(childCopy.rect);
            }
            return go;
        }

        /// <summary>A new instance through its parameterless constructor (public or not), else without running a constructor.</summary>
        internal static object Create(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsOf(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth + 1));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, while Unity's serializer fills a null field of
            // a serializable class with a new instance.
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out Object clone) ? clone : obj;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (!IsUserSerializable(t) || depth > 10) return t.IsValueType ? value : null;
            object result = t.IsValueType ? RuntimeHelpers.GetObjectValue(value) : Create(t);
            CopyFields(value, result, map, depth);
            return result;
        }

        /// <summary>The fields the engine serializes: public or [SerializeField], not [NonSerialized], of a serializable type; base classes down to Component.</summary>
        static FieldInfo[] FieldsOf(Type type)
        {
            if (serializedFields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && CanSerialize(f.FieldType))
                        list.Add(f);
            fields = list.ToArray();
            serializedFields[type] = fields;
            return fields;
        }

        static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // This recursion accepts arrays and lists nested inside each other, which Unity does
            // not serialize.
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || IsUserSerializable(t);
            return IsUserSerializable(t);
        }

        /// <summary>A [Serializable] class or struct of the game or the stand-in (not a delegate or a .NET library type).</summary>
        static bool IsUserSerializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }
    }
}
