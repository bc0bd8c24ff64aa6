// Part of the engine stand-in: GameObject, its components, activity, tags, find and messages; the scene's roots.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every object created in the scene in a static list of roots, with children reached
    /// through transform links, and each object's components in a list that holds its transform
    /// first. A change of activity works in three steps: it records activeInHierarchy for the whole
    /// subtree, flips the flag, and then calls the behaviour hooks only on the objects whose state
    /// changed. Find, the tag search and message delivery walk the roots in the order they were
    /// created, and then each subtree depth-first with parents first, so the first match in that
    /// order wins. Cloning fills a map from each source object and component to its copy, and
    /// leaves the copying of fields to the caller. Destruction stops every behaviour in the subtree
    /// before it destroys any component, and only then unlinks the root.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> s_Roots = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        private Transform m_Transform;
        private string m_Tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            SetTransform(new Transform());
            s_Roots.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        /// <summary>A prefab asset's object: out of the scene, no callbacks.</summary>
        internal static GameObject CreateAsset(string name, Transform parent)
        {
            var go = new GameObject(name, new Transform());
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            return go;
        }

        /// <summary>A bare GameObject for cloning: no root entry, no callbacks.</summary>
        private GameObject(string name, Transform transform)
        {
            this.name = name;
            SetTransform(transform);
        }

        private void SetTransform(Transform transform)
        {
            transform.m_GameObject = this;
            m_Transform = transform;
            m_Components.Insert(0, transform);
        }

        internal static List<GameObject> Roots
        {
            get { return s_Roots; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored as the tag here, unlike Unity, which throws when the tag is not
            // defined in the project's tag list.
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag)
        {
            // A tag that is not defined simply gives false here, unlike Unity, which also logs an
            // error for it.
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            var before = ActiveStates();
            m_ActiveSelf = value;
            ApplyActivity(before);
        }

        /// <summary>The hierarchy under this object with each one's activeInHierarchy now.</summary>
        internal List<KeyValuePair<GameObject, bool>> ActiveStates()
        {
            var list = new List<KeyValuePair<GameObject, bool>>();
            foreach (GameObject go in Hierarchy())
            {
                list.Add(new KeyValuePair<GameObject, bool>(go, go.activeInHierarchy));
            }
            return list;
        }

        /// <summary>Runs Awake/OnEnable/OnDisable for the objects whose activeInHierarchy changed.</summary>
        internal static void ApplyActivity(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var pair in before)
            {
                GameObject go = pair.Key;
                if (go.m_Destroyed)
                {
                    continue;
                }
                bool now = go.activeInHierarchy;
                if (now == pair.Value)
                {
                    continue;
                }
                foreach (Component component in go.m_Components.ToArray())
                {
                    var mb = component as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed)
                    {
                        continue;
                    }
                    if (now)
                    {
                        mb.AwakeIfNeeded();
                        continue;
                    }
                    mb.RefreshRunning();
                    mb.StopAllCoroutines();
                }
            }
        }

        /// <summary>This object and every descendant, parents first.</summary>
        internal List<GameObject> Hierarchy()
        {
            var list = new List<GameObject>();
            CollectHierarchy(this, list);
            return list;
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectHierarchy(child.m_GameObject, list);
            }
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                foreach (GameObject go in root.Hierarchy())
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Component> AllActiveComponents()
        {
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.m_Components.ToArray())
                {
                    yield return component;
                }
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, true);
        }

        /// <summary>Not live: a prefab asset's component, out of the loop (no Awake, no frames).</summary>
        internal Component AddComponent(Type componentType, bool live)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type) == null)
                {
                    AddComponent(require.m_Type, live);
                }
            }
            if (componentType == typeof(RectTransform))
            {
                return ReplaceTransform();
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            SerializedFields.ApplyDefaults(component);
            component.m_GameObject = this;
            m_Components.Add(component);
            var mb = component as MonoBehaviour;
            if (mb != null && live)
            {
                mb.Register();
                if (activeInHierarchy)
                {
                    mb.AwakeIfNeeded();
                }
            }
            return component;
        }

        /// <summary>Adding a RectTransform replaces the plain Transform, keeping its place and values.</summary>
        private RectTransform ReplaceTransform()
        {
            var old = m_Transform;
            var rect = old as RectTransform;
            if (rect != null)
            {
                return rect;
            }
            rect = new RectTransform();
            rect.m_GameObject = this;
            rect.m_LocalPosition = old.m_LocalPosition;
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            rect.m_Parent = old.m_Parent;
            rect.m_Children.AddRange(old.m_Children);
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rect;
            }
            if (old.m_Parent != null)
            {
                int index = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[index] = rect;
            }
            m_Components[m_Components.IndexOf(old)] = rect;
            m_Transform = rect;
            old.m_Destroyed = true;
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_Components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component component in m_Components)
            {
                if (component.GetType().Name == type)
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            foreach (GameObject go in Hierarchy())
            {
                if (go.activeInHierarchy)
                {
                    Component found = go.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Hierarchy())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.m_Components)
                {
                    if (component is T)
                    {
                        list.Add((T)(object)component);
                    }
                }
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                T found = go.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in AllObjects())
            {
                if (go.activeInHierarchy && MatchesPath(go, parts, fromRoot))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(GameObject go, string[] parts, bool fromRoot)
        {
            Transform t = go.m_Transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.m_GameObject.name != parts[i])
                {
                    return false;
                }
                t = t.m_Parent;
            }
            return !fromRoot || t == null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in AllObjects())
            {
                if (go.activeInHierarchy && go.m_Tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        // ---- messages ----

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in Hierarchy())
            {
                received |= go.Deliver(methodName, null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Calls the method on every MonoBehaviour of this active object; true if one had it.</summary>
        private bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component component in m_Components.ToArray())
            {
                var mb = component as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                MethodInfo method = MonoBehaviour.FindMethod(mb.GetType(), methodName, 1) ?? MonoBehaviour.FindMethod(mb.GetType(), methodName, 0);
                if (method == null)
                {
                    continue;
                }
                received = true;
                object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
                MonoBehaviour.SafeInvoke(method, mb, args);
            }
            return received;
        }

        // ---- cloning and destruction ----

        /// <summary>Copies the objects and components of a hierarchy (fields are copied by the caller).</summary>
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            Transform srcTransform = source.m_Transform;
            var transform = srcTransform is RectTransform ? new RectTransform() : new Transform();
            var clone = new GameObject(source.name, transform);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.m_Tag = source.m_Tag;
            clone.layer = source.layer;
            clone.isStatic = source.isStatic;
            clone.hideFlags = source.hideFlags;
            map[source] = clone;
            map[srcTransform] = transform;
            foreach (Component component in source.m_Components)
            {
                if (component == srcTransform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.m_GameObject = clone;
                clone.m_Components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in srcTransform.m_Children)
            {
                GameObject childClone = CloneHierarchy(child.m_GameObject, map);
                childClone.m_Transform.m_Parent = transform;
                transform.m_Children.Add(childClone.m_Transform);
            }
            return clone;
        }

        /// <summary>Registers the behaviours of a new hierarchy and wakes the active ones.</summary>
        internal static void ActivateCreated(GameObject root)
        {
            var all = root.Hierarchy();
            foreach (GameObject go in all)
            {
                foreach (Component component in go.m_Components)
                {
                    var mb = component as MonoBehaviour;
                    if (mb != null)
                    {
                        mb.Register();
                    }
                }
            }
            foreach (GameObject go in all)
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.m_Components.ToArray())
                {
                    var mb = component as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed)
                    {
                        mb.AwakeIfNeeded();
                    }
                }
            }
        }

        /// <summary>Destroys this object and its children now: OnDisable for all, then OnDestroy.</summary>
        internal void DestroyHierarchy()
        {
            var all = Hierarchy();
            foreach (GameObject go in all)
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    var mb = component as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed)
                    {
                        mb.StopAllCoroutines();
                        mb.SetRunning(false);
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    if (!component.m_Destroyed)
                    {
                        component.DestroyComponent();
                    }
                }
            }
            if (m_Transform.m_Parent != null)
            {
                // By reference: by Equals, a destroyed transform equals every destroyed one in the list.
                m_Transform.m_Parent.m_Children.RemoveAll(t => ReferenceEquals(t, m_Transform));
                m_Transform.m_Parent = null;
            }
            else
            {
                s_Roots.Remove(this);
            }
            foreach (GameObject go in all)
            {
                go.m_Destroyed = true;
                go.m_Transform.m_Destroyed = true;
            }
        }
    }
}
