// Stand-in for the Unity engine: objects, components, the hierarchy, scenes, coroutines and the
// frame loop, as plain C#. No renderer and no real clock: time moves only with Host.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class Object
    {
        private static readonly List<Object> s_Live = new List<Object>();
        internal bool m_Destroyed;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public Object()
        {
            lock (s_Live) s_Live.Add(this);
        }

        internal static List<Object> Live()
        {
            lock (s_Live) return s_Live.ToList();
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        // Like the engine's: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Plain reference equality in this stub, so a destroyed object's Equals(null) is false.
        /// The engine's Equals goes through the same null check as ==, so there it is true.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here, with OnDisable and OnDestroy included. The engine
            // delays it until after the current Update loop and leaves the object alive until
            // then.
            if (obj) obj.OnDestroyObject();
        }

        internal virtual void OnDestroyObject()
        {
            m_Destroyed = true;
            lock (s_Live) s_Live.Remove(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            // The whole hierarchy the target sits in is kept, through its root. The engine only
            // accepts a root GameObject or a component on one; otherwise it logs a warning and
            // keeps nothing.
            go.transform.root.gameObject.m_Scene = Scene.s_DontDestroyOnLoad;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Live().OfType<T>().FirstOrDefault(o => !(o is Component) || (o as Component).gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Copies a GameObject with its children and components; references inside the copied
        /// hierarchy point at the copies.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be copied in this stub, and any other object throws on this
            // cast. The engine's Instantiate also copies a component, along with its GameObject,
            // or an asset such as a ScriptableObject.
            var source = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var copy = source.Copy(null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                for (var t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    // Every instance field is copied, private and non-serialized ones included.
                    // The engine's copy carries only serialized fields and leaves the rest at
                    // their defaults.
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                    }
                }
                if (pair.Key is Behaviour) ((Behaviour)pair.Value).m_Enabled = ((Behaviour)pair.Key).m_Enabled;
            }
            if (copy.activeInHierarchy) copy.Activate(true);
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped)) return mapped;
            if (value is Array)
            {
                var array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
                return array;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            return value;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable message is sent to the new instance here, while the engine
            // sends both when it creates a ScriptableObject.
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = string.Empty;
            return o;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Scene m_Scene;
        private bool m_ActiveSelf = true;

        /// <summary>
        /// Any string can be assigned as a tag here, where the engine throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Scene = Scene.s_Active;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public Scene scene { get { return transform.root.gameObject.m_Scene; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = AddComponentSilently(type);
            if (activeInHierarchy && c is MonoBehaviour) ((MonoBehaviour)c).Activate(true);
            return c;
        }

        internal Component AddComponentSilently(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.name = name;
            if (c is Transform)
            {
                // A RectTransform takes the place of the plain Transform, as in the engine.
                var old = transform;
                var rt = (Transform)c;
                rt.m_LocalPosition = old.m_LocalPosition;
                rt.m_LocalRotation = old.m_LocalRotation;
                rt.m_LocalScale = old.m_LocalScale;
                rt.m_Children.AddRange(old.m_Children);
                rt.m_Children.ForEach(ch => ch.m_Parent = rt);
                rt.m_Parent = old.m_Parent;
                if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
                m_Components.Remove(old);
                old.m_Destroyed = true;
                transform = rt;
            }
            Attach(c);
            return c;
        }

        private void Attach(Component c)
        {
            c.m_GameObject = this;
            c.name = name;
            m_Components.Add(c);
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return m_Components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return m_Components.OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(result, includeInactive);
            return result.ToArray();
        }

        private void Collect<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            result.AddRange(m_Components.OfType<T>());
            foreach (var child in transform.m_Children.ToList()) child.gameObject.Collect(result, includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects on the way up are searched too; the engine's form without an
            // includeInactive argument returns only components on active GameObjects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Activate(value);
        }

        /// <summary>
        /// Runs Awake/OnEnable or OnDisable on this object and its active children.
        /// </summary>
        internal void Activate(bool value)
        {
            foreach (var b in m_Components.OfType<MonoBehaviour>().ToList()) b.Activate(value);
            foreach (var child in transform.m_Children.ToList())
            {
                if (child.gameObject.m_ActiveSelf) child.gameObject.Activate(value);
            }
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name);
            copy.m_ActiveSelf = m_ActiveSelf;
            copy.tag = tag;
            map[this] = copy;
            foreach (var c in m_Components)
            {
                var cc = c is Transform && c.GetType() == typeof(Transform) ? copy.transform : copy.AddComponentSilently(c.GetType());
                map[c] = cc;
            }
            copy.transform.m_LocalPosition = transform.m_LocalPosition;
            copy.transform.m_LocalRotation = transform.m_LocalRotation;
            copy.transform.m_LocalScale = transform.m_LocalScale;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var child in transform.m_Children) child.gameObject.Copy(copy.transform, map);
            return copy;
        }

        internal override void OnDestroyObject()
        {
            foreach (var child in transform.m_Children.ToList()) child.gameObject.OnDestroyObject();
            foreach (var c in m_Components.OrderBy(c => c is Transform).ToList()) c.OnDestroyObject();
            if (transform.m_Parent != null) transform.m_Parent.m_Children.Remove(transform);
            base.OnDestroyObject();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        internal override void OnDestroyObject()
        {
            m_GameObject.m_Components.Remove(this);
            base.OnDestroyObject();
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                var mb = this as MonoBehaviour;
                if (mb != null && mb.m_Awake && gameObject.activeInHierarchy) Host.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awake;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        internal void Activate(bool value)
        {
            if (value)
            {
                if (!m_Awake)
                {
                    m_Awake = true;
                    Host.Send(this, "Awake");
                }
                if (m_Enabled && !m_Destroyed) Host.Send(this, "OnEnable");
            }
            else
            {
                if (m_Enabled) Host.Send(this, "OnDisable");
                Host.StopCoroutines(this);
            }
        }

        internal override void OnDestroyObject()
        {
            if (m_Awake)
            {
                if (m_Enabled && gameObject.activeInHierarchy) Host.Send(this, "OnDisable");
                Host.Send(this, "OnDestroy");
            }
            Host.StopCoroutines(this);
            base.OnDestroyObject();
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform value, bool worldPositionStays)
        {
            var position = this.position;
            var rotation = this.rotation;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = value;
            if (value != null) value.m_Children.Add(this);
            // Only world position and rotation are kept; the engine also adjusts the local scale
            // so the world scale stays the same.
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(p.x / m_LocalScale.x, p.y / m_LocalScale.y, p.z / m_LocalScale.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
        /// <summary>
        /// The rect starts at the origin and takes its size only from sizeDelta; the engine offsets
        /// it by the pivot and adds the parent's size across the anchors.
        /// </summary>
        public Rect rect { get { return new Rect(Vector2.zero, sizeDelta); } }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal bool m_Done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// One required type only; the engine's attribute also has constructors for two and three
        /// types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    public static class Resources
    {
        /// <summary>
        /// Every live object of the type, inactive ones and assets included.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.Live().OfType<T>().ToArray();
        }
    }

    /// <summary>
    /// The engine's side of the game: what a player's frame loop, scene loader and keyboard do.
    /// The example and the tests drive the game through it.
    /// </summary>
    public static class Host
    {
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool quitRequested { get; internal set; }
        public static int frameCount { get; private set; }

        /// <summary>
        /// Destroys every object, asset and coroutine: a fresh player.
        /// </summary>
        public static void Reset()
        {
            foreach (var o in Object.Live().OfType<GameObject>().Where(g => g.transform.parent == null)) Object.Destroy(o);
            foreach (var o in Object.Live()) Object.Destroy(o);
            lock (s_Coroutines) s_Coroutines.Clear();
            s_Scenes.Clear();
            s_PendingLoads.Clear();
            s_Held.Clear();
            s_Down.Clear();
            GUI.Reset();
            quitRequested = false;
            Scene.s_Active = new Scene("Main");
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern void CreateGameWindow(string caption);

        /// <summary>
        /// Opens the game's window on the desktop with its first caption.
        /// </summary>
        public static void CreateWindow(string caption)
        {
            CreateGameWindow(caption);
        }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        /// <summary>
        /// Runs the [RuntimeInitializeOnLoadMethod] methods, as the player does once the first scene
        /// has loaded.
        /// </summary>
        public static void RunInitializeOnLoadMethods()
        {
            var methods = typeof(Host).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false));
            foreach (var m in methods) m.Invoke(null, null);
        }

        public static void Press(KeyCode key)
        {
            s_Held.Add(key);
            s_Down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            s_Held.Remove(key);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>
        /// One frame: pending scene loads, Start, FixedUpdate, Update, coroutines, OnGUI, the UI
        /// rebuild, then the coroutines waiting for the end of the frame.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            LoadPendingScenes();
            GUI.BeginFrame();
            foreach (var b in Running()) if (!b.m_Started && Running(b)) { b.m_Started = true; Send(b, "Start"); }
            foreach (var b in Running()) if (Running(b)) Send(b, "FixedUpdate");
            foreach (var b in Running()) if (Running(b)) Send(b, "Update");
            ResumeCoroutines(false);
            foreach (var b in Running()) if (Running(b)) Send(b, "OnGUI");
            UI.Graphic.RebuildDirty();
            ResumeCoroutines(true);
            s_Down.Clear();
            if (quitRequested)
            {
                foreach (var b in Running()) Send(b, "OnApplicationQuit");
            }
        }

        private static List<MonoBehaviour> Running()
        {
            return Object.Live().OfType<MonoBehaviour>().Where(Running).ToList();
        }

        private static bool Running(MonoBehaviour b)
        {
            return b && b.m_Enabled && b.m_Awake && b.gameObject.activeInHierarchy;
        }

        private static void LoadPendingScenes()
        {
            var loads = s_PendingLoads.ToList();
            s_PendingLoads.Clear();
            foreach (var load in loads)
            {
                // A new scene keeps only the objects kept by DontDestroyOnLoad.
                foreach (var go in Object.Live().OfType<GameObject>().Where(g => g && g.transform.parent == null && g.m_Scene != Scene.s_DontDestroyOnLoad))
                {
                    Object.Destroy(go);
                }
                Scene.s_Active = new Scene(load.Key);
                s_Scenes[load.Key]();
                load.Value.progress = 1f;
                load.Value.isDone = true;
            }
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (!s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            s_PendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        internal static void Send(MonoBehaviour target, string message)
        {
            var method = Find(target.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // As in the player, an exception in a message is logged and the game goes on.
                Debug.LogError(e.InnerException);
            }
        }

        private static MethodInfo Find(Type type, string message)
        {
            lock (s_Methods)
            {
                Dictionary<string, MethodInfo> methods;
                if (!s_Methods.TryGetValue(type, out methods)) s_Methods[type] = methods = new Dictionary<string, MethodInfo>();
                MethodInfo method;
                if (!methods.TryGetValue(message, out method))
                {
                    for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    methods[message] = method;
                }
                return method;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            lock (s_Coroutines) s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            lock (s_Coroutines)
            {
                foreach (var c in s_Coroutines.Where(c => c.m_Owner == (object)owner)) c.m_Done = true;
                s_Coroutines.RemoveAll(c => c.m_Done);
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            List<Coroutine> list;
            lock (s_Coroutines) list = s_Coroutines.ToList();
            foreach (var c in list)
            {
                if (c.m_Done || (c.m_Wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (c.m_Wait is AsyncOperation && !((AsyncOperation)c.m_Wait).isDone) continue;
                if (c.m_Wait is Coroutine && !((Coroutine)c.m_Wait).m_Done) continue;
                Step(c);
            }
            lock (s_Coroutines) s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                var e = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    c.m_Done = true;
                    return;
                }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                if (e.Current is IEnumerator)
                {
                    c.m_Stack.Push((IEnumerator)e.Current);
                    continue;
                }
                c.m_Wait = e.Current;
                return;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal static Scene s_Active = new Scene("Main");
        internal static readonly Scene s_DontDestroyOnLoad = new Scene("DontDestroyOnLoad");

        private readonly string m_Name;

        internal Scene(string name) { m_Name = name; }

        public string name { get { return m_Name; } }

        public int rootCount
        {
            get
            {
                var self = this;
                return Object.Live().OfType<GameObject>().Count(g => g.transform.parent == null && g.m_Scene == self);
            }
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
        public override bool Equals(object o) { return o is Scene && this == (Scene)o; }
        public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Host.LoadSceneAsync(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return Scene.s_Active;
        }
    }
}

namespace UnityEngine.EventSystems
{
}
