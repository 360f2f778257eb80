// Stand-in for Unity's object model: Object (fake null once destroyed), GameObject, Component,
// Transform with its hierarchy, Behaviour, MonoBehaviour and its messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    public class Object
    {
        // Every live object in creation order: scene objects, assets, meshes, materials.
        internal static List<Object> s_Live = new List<Object>();
        internal static List<Object> s_PendingDestroy = new List<Object>();
        internal bool m_Dead;
        string m_Name = "";

        public Object() { s_Live.Add(this); }

        public virtual string name { get => m_Name; set => m_Name = value; }

        // Unity's fake null: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.m_Dead, bn = b is null || b.m_Dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object obj ? this == obj : o == null && m_Dead;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// ToString gives only the name in this stub, where Unity's adds the type in brackets, as
        /// in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj) { if (obj != null && !s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj != null) obj.Kill(); }
        internal virtual void Kill() { m_Dead = true; s_Live.Remove(this); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = GameObjectOf(target);
            if (go != null) go.transform.root.gameObject.m_Scene = SceneManager.s_DontDestroy;
        }

        static GameObject GameObjectOf(Object o) => o is Component c ? c.gameObject : o as GameObject;
        internal static bool InLoadedScene(Object o)
        {
            GameObject go = GameObjectOf(o);
            return go != null && go.activeInHierarchy && go.scene.isLoaded;
        }
        /// <summary>
        /// The sort mode is ignored in this stub, so results always come in creation order, where
        /// Unity sorts by instance ID when asked.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object => s_Live.OfType<T>().Where(o => !o.m_Dead && InLoadedScene(o)).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => s_Live.OfType<T>().FirstOrDefault(o => !o.m_Dead && InLoadedScene(o));

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Clone(original, null);
            if (copy is GameObject go) go.transform.SetPositionAndRotation(position, rotation);
            return copy;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent);
        /// <summary>
        /// Only a GameObject gets a deep copy here. A cloned component is a field copy that still
        /// sits on the original's GameObject, unlike Unity, which copies the whole GameObject and
        /// returns its matching component.
        /// </summary>
        static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            T copy = (T)original.Copy(parent);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        // Shallow copy of the fields; GameObject overrides it with a deep copy of its hierarchy.
        internal virtual Object Copy(Transform parent) { var o = (Object)MemberwiseClone(); s_Live.Add(o); return o; }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal SceneData m_Scene;
        bool m_Active = true;

        public Transform transform { get; private set; }
        public int layer { get; set; }
        /// <summary>
        /// Any tag string is accepted in this stub, unlike Unity, which throws when the tag is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            m_Scene = SceneManager.s_Target ?? SceneManager.s_Active;
            transform = new Transform(); Attach(transform);
        }

        public Scene scene => new Scene(transform.root.gameObject.m_Scene);
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            // Activation here only sends Awake. Unity also sends OnEnable on activation and
            // OnDisable on deactivation, and this stub sends neither.
            m_Active = value;
            // Scripts added while the object was inactive wake up on its activation.
            if (activeInHierarchy) foreach (var b in GetComponentsInChildren<MonoBehaviour>(false)) b.AwakeOnce();
        }

        /// <summary>
        /// Only an exact name match is found here, while Unity's Find also takes a path with
        /// slashes.
        /// </summary>
        public static GameObject Find(string name) => FindObjectsByType<GameObject>(FindObjectsSortMode.None).FirstOrDefault(g => g.name == name);

        void Attach(Component c) { c.m_GameObject = this; m_Components.Add(c); }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            // Unity sends OnEnable right after Awake when a script is added to an active object,
            // but this stub sends only Awake.
            if (c is MonoBehaviour mb && activeInHierarchy) mb.AwakeOnce();
            return c;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>(); Collect(this, includeInactive, found); return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.m_Components.OfType<T>());
            foreach (var child in go.transform.m_Children) Collect(child.gameObject, includeInactive, found);
        }

        internal void RemoveComponent(Component c) => m_Components.Remove(c);

        // A GameObject goes with its children and components.
        internal override void Kill()
        {
            // No OnDestroy message is sent in this stub, unlike Unity.
            if (m_Dead) return;
            base.Kill();
            foreach (var child in transform.m_Children.ToArray()) child.gameObject.Kill();
            foreach (var c in m_Components.ToArray()) c.Kill();
            transform.m_Parent?.m_Children.Remove(transform);
        }

        // Deep copy: the hierarchy, each component with its field values; references into the
        // copied hierarchy point at the copies.
        internal override Object Copy(Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(parent, map);
            // All instance fields are copied, private and non-serialized ones too, unlike Unity,
            // which copies only serialized fields.
            foreach (var pair in map) if (pair.Key is Component c && !(c is Transform)) ((Component)pair.Value).CopyFields(c, map);
            foreach (var b in copy.GetComponentsInChildren<MonoBehaviour>(false)) b.AwakeOnce();
            return copy;
        }
        GameObject CopyTree(Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(name) { layer = layer, tag = tag, isStatic = isStatic, m_Active = m_Active };
            if (parent != null) go.m_Scene = parent.root.gameObject.m_Scene;
            map[this] = go; map[transform] = go.transform;
            go.transform.m_Parent = parent; parent?.m_Children.Add(go.transform);
            go.transform.localPosition = transform.localPosition; go.transform.localRotation = transform.localRotation; go.transform.localScale = transform.localScale;
            foreach (var c in m_Components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true); go.Attach(cc); map[c] = cc;
            }
            foreach (var child in transform.m_Children) child.gameObject.CopyTree(go.transform, map);
            return go;
        }

        public static GameObject CreatePrimitive(PrimitiveType type) => Primitives.Create(type);
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public string tag => m_GameObject.tag;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        internal override void Kill()
        {
            // Destroying a Transform on its own is ignored silently here, where Unity reports an
            // error.
            if (this is Transform && !m_GameObject.m_Dead) return; // a Transform goes only with its GameObject
            m_GameObject.RemoveComponent(this); base.Kill();
        }

        // Copies the field values of a component of the same type; object references are mapped.
        internal void CopyFields(Component from, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    f.SetValue(this, v);
                }
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => m_Parent;
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        static Vector3 Divide(Vector3 a, Vector3 s) => new Vector3(s.x != 0 ? a.x / s.x : 0, s.y != 0 ? a.y / s.y : 0, s.z != 0 ? a.z / s.z : 0);

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            SceneData scene = root.gameObject.m_Scene;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p; p?.m_Children.Add(this);
            // A new root stays in the scene of the hierarchy it left.
            if (p == null) gameObject.m_Scene = scene;
            if (worldPositionStays) { position = wp; rotation = wr; localScale = p == null ? ws : Divide(ws, p.lossyScale); }
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled here sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public sealed class Coroutine
    {
        internal IEnumerator m_Routine; internal object m_Wait; internal bool m_Done;
        // Runs the routine up to its next yield, unless it waits on an operation not yet done.
        internal void Step()
        {
            // Only an unfinished AsyncOperation holds a coroutine back here. Any other yielded
            // value, WaitForSeconds included, resumes it at the next step, unlike Unity.
            if (m_Done || (m_Wait is AsyncOperation op && !op.isDone)) return;
            if (m_Routine.MoveNext()) m_Wait = m_Routine.Current; else m_Done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        internal List<Coroutine> m_Coroutines = new List<Coroutine>();
        bool m_Awoken; int? m_Order;

        // Read once: the loop sorts the scripts by it every frame.
        internal int ExecutionOrder => m_Order ??= GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;

        // The first part of a coroutine runs at once, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { m_Routine = routine }; m_Coroutines.Add(c); c.Step(); return c;
        }

        internal void AwakeOnce() { if (m_Awoken) return; m_Awoken = true; SendMessage("Awake"); }

        internal void SendMessage(string message)
        {
            var key = (GetType(), message);
            if (!s_Messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[key] = m;
            }
            if (m == null) return;
            // As in Unity, a script's exception is logged and the frame goes on.
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { EngineHost.Errors.Add(e.InnerException); Console.Error.WriteLine(e.InnerException); }
        }

        internal void StepCoroutines() { foreach (var c in m_Coroutines.ToArray()) c.Step(); m_Coroutines.RemoveAll(c => c.m_Done); }
    }
}
