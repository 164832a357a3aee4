// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour): the object model.
// Objects live in a scene kept by the player loop (Loop.cs); a destroyed object compares equal to null as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public partial class Object
    {
        static int nextId;
        int instanceId;
        string m_Name = "";
        internal bool destroyed;
        internal bool destroying;

        public string name
        {
            get { var c = this as Component; return c != null && (object)c.gameObject != null ? c.gameObject.name : m_Name; }
            set { var c = this as Component; if (c != null && (object)c.gameObject != null) c.gameObject.name = value; else m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId != 0 ? instanceId : instanceId = ++nextId;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => GetInstanceID();

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);

        // Destroy takes effect at the end of the frame (or after t seconds); DestroyImmediate at once.
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);

        // The loaded, active objects of that type (as in Unity, inactive ones and assets are not found).
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in PlayerLoop.Objects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
            }
            return list.ToArray();
        }
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, activeState, dontDestroyOnLoad, isAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            PlayerLoop.Register(this);
            AddComponent(typeof(Transform));
            activeState = !PlayerLoop.loading && activeInHierarchy;
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool bare) { this.name = name; }

        // A unit primitive: a placeholder mesh (the six points of a sphere of radius 0.5), a renderer and the collider.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var mesh = new Mesh { name = type.ToString() };
            mesh.vertices = new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back }.Select(v => v * 0.5f).ToArray();
            mesh.triangles = new[] { 0, 2, 4, 2, 1, 4, 1, 3, 4, 3, 0, 4, 2, 0, 5, 1, 2, 5, 3, 1, 5, 0, 3, 5 };
            mesh.RecalculateBounds();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            // Unity gives a Plane or Quad primitive a MeshCollider. In this stub those two get no
            // collider at all, and every primitive gets the same six-point placeholder mesh
            // instead of its real shape.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
            else if (type != PrimitiveType.Plane && type != PrimitiveType.Quad) go.AddComponent<BoxCollider>();
            return go;
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public int layer { get; set; }
        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !m_Active) return false;
                var p = m_Transform == null ? null : m_Transform.parent;
                return p != null ? p.gameObject.activeInHierarchy : !isAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            PlayerLoop.RefreshActivation(this);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null) AddComponent(t);
                }
            }
            Component c;
            if (typeof(Transform).IsAssignableFrom(type) && m_Transform != null)
            {
                if (type.IsInstanceOfType(m_Transform)) return m_Transform;
                c = (Component)PlayerLoop.Create(type);
                ((Transform)c).Replace(m_Transform);
            }
            else
            {
                c = (Component)PlayerLoop.Create(type);
                components.Add(c);
            }
            c.m_GameObject = this;
            if (c is Transform tr) m_Transform = tr;
            PlayerLoop.Register(c);
            if (activeState) PlayerLoop.Activate(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Collect(typeof(T), false, true, false).ConvertAll(c => (T)(object)c).ToArray();
        public Component GetComponentInChildren(Type type, bool includeInactive) { var l = Collect(type, true, includeInactive, true); return l.Count > 0 ? l[0] : null; }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Collect(type, true, includeInactive, false).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect(typeof(T), true, includeInactive, false).ConvertAll(c => (T)(object)c).ToArray();
        public Component GetComponentInParent(Type type)
        {
            for (var t = m_Transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        // Depth first, this object first; inactive objects only when asked.
        List<Component> Collect(Type type, bool children, bool includeInactive, bool firstOnly)
        {
            var list = new List<Component>();
            Collect(type, children, includeInactive, firstOnly, list);
            return list;
        }
        void Collect(Type type, bool children, bool includeInactive, bool firstOnly, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
            {
                if (!type.IsInstanceOfType(c) || c.destroyed) continue;
                list.Add(c);
                if (firstOnly) return;
            }
            if (!children) return;
            foreach (var ch in m_Transform.children)
            {
                ch.gameObject.Collect(type, true, includeInactive, firstOnly, list);
                if (firstOnly && list.Count > 0) return;
            }
        }
    }

    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool awoken, started, enabledState;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject == null ? null : m_GameObject.transform;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.activeState && awoken) PlayerLoop.SetEnabledState(this, value);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {

        // Runs the routine at once up to its first yield; it goes on in the player loop. Not on an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) => PlayerLoop.StopCoroutines(this, c => c == routine);
    }

    public partial class ScriptableObject : Object
    {
        /// <summary>
        /// This stub sends only Awake. Unity's CreateInstance also calls OnEnable on the new
        /// instance before it returns.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { var o = (ScriptableObject)PlayerLoop.Create(type); PlayerLoop.Send(o, "Awake"); return o; }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    // Instantiate: a deep copy of a GameObject and its components. Fields are copied as Unity serializes them
    // (public or [SerializeField]; arrays, lists and [Serializable] classes by value; references into the copied
    // hierarchy pointed at the copies); the stand-in's own components copy all their fields.
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> pose)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)PlayerLoop.Create(original.GetType());
                var m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                // Passing true copies every instance field below Object, including private and
                // [NonSerialized] ones. Unity's Instantiate of a non-GameObject object copies only
                // the fields its serializer writes.
                CopyFields(original, copy, original.GetType(), typeof(Object), true, m);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyHierarchy(sourceGo, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform && c.GetType() == typeof(Transform)))
                {
                    CopyFields(c, pair.Value, c.GetType(), StopType(c), c.GetType().Assembly == typeof(Object).Assembly, map);
                }
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
            }
            root.name = sourceGo.name + "(Clone)";
            var t = root.transform;
            bool active = root.m_Active;
            root.m_Active = false;
            if (parent != null) t.SetParent(parent, worldSpace);
            if (pose != null) { t.position = pose.Item1; t.rotation = pose.Item2; }
            root.m_Active = active;
            PlayerLoop.RefreshActivation(root);
            return (Object)map[original];
        }

        static Type StopType(Component c) => c is Transform ? typeof(Transform) : c is MonoBehaviour ? typeof(MonoBehaviour) : c is Behaviour ? typeof(Behaviour) : typeof(Component);

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true) { layer = src.layer, hideFlags = src.hideFlags };
            go.m_Active = src.m_Active;
            map[src] = go;
            PlayerLoop.Register(go);
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var copy = (Component)PlayerLoop.Create(c.GetType());
                copy.m_GameObject = go;
                go.components.Add(copy);
                if (copy is Transform t) go.m_Transform = t;
                map[c] = copy;
                PlayerLoop.Register(copy);
            }
            var st = src.transform;
            go.m_Transform.m_LocalPosition = st.m_LocalPosition;
            go.m_Transform.m_LocalRotation = st.m_LocalRotation;
            go.m_Transform.m_LocalScale = st.m_LocalScale;
            foreach (var ch in st.children)
            {
                var cgo = CopyHierarchy(ch.gameObject, map);
                cgo.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.children.Add(cgo.m_Transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Type stop, bool all, Dictionary<object, object> map)
        {
            for (; type != null && type != stop && type != typeof(object); type = type.BaseType)
            {
                bool stub = all || type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!stub && !IsSerialized(f)) continue;
                    if (!stub && !IsSerializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, stub));
                }
            }
        }

        static bool IsSerialized(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Through this recursion, nested collections such as int[][] or List<List<int>> count
            // as serializable. Unity's serializer does not write fields of those types, so a Unity
            // clone does not get them copied.
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsValueType && t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool stub)
        {
            // A null field of a [Serializable] class type stays null in the copy. Unity's
            // serializer has no null for such custom classes and writes a default instance, so a
            // Unity clone gets a new object in that field.
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            object copy;
            if (v is Object o) return map.TryGetValue(o, out copy) ? copy : o;
            if (map.TryGetValue(v, out copy)) return copy;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (var part in d.GetInvocationList())
                {
                    result = Delegate.Combine(result, part.Target != null && map.TryGetValue(part.Target, out var target)
                        ? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part);
                }
                return result;
            }
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                map[v] = na;
                for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, stub), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, stub));
                return nl;
            }
            if (stub && v is IDictionary dict)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd.Add(e.Key, CopyValue(e.Value, map, stub));
                return nd;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t))
            {
                // Recording the copy in map means an instance reached through two fields becomes
                // one shared copy. Unity's serializer writes plain [Serializable] class objects
                // inline, so in a Unity clone those two fields get two separate copies.
                copy = t.IsValueType ? v : PlayerLoop.Create(t);
                if (t.IsValueType) copy = RuntimeHelpers.GetObjectValue(v);
                else map[v] = copy;
                CopyFields(v, copy, t, typeof(object), stub || typeof(Events.UnityEventBase).IsAssignableFrom(t), map);
                return copy;
            }
            return stub ? v : null;
        }
    }
}
