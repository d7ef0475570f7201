// Stand-in for UnityEngine.GameObject: components, activation with lifecycle calls, tags, Find, SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true, inScene, dontDestroy;
        readonly Transform t;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true) { foreach (Type c in components) AddComponent(c); }

        internal GameObject(string name, bool inSceneNow)
        {
            this.name = name;
            t = new Transform();
            t.go = this;
            components.Add(t);
            if (inSceneNow) Engine.Register(this);
        }

        public Transform transform { get { return t; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfField && (t.parent == null || t.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return t;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.RefreshComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T x && !c.destroyed) return x;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T x && !c.destroyed) list.Add(x);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            foreach (Component c in go.components) if (c is T x && !c.destroyed) list.Add(x);
            foreach (Transform child in go.t.children) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform p = t; p != null; p = p.parent)
                if (p.gameObject.activeInHierarchy) { T c = p.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public void SendMessage(string methodName) { Send(methodName, null, false); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true); }
        /// <summary>
        /// The options argument is ignored here, as in every overload taking SendMessageOptions, so
        /// RequireReceiver has no effect in this stub, whereas Unity logs an error when no
        /// component has a matching method.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true); }
        public void BroadcastMessage(string methodName) { Broadcast(methodName, null, false); }
        public void BroadcastMessage(string methodName, object parameter) { Broadcast(methodName, parameter, true); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Broadcast(methodName, null, false); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Broadcast(methodName, parameter, true); }

        void Send(string method, object arg, bool hasArg)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray()) if (!c.destroyed) Engine.Send(c, method, arg, hasArg);
        }

        void Broadcast(string method, object arg, bool hasArg)
        {
            if (!activeInHierarchy) return;
            Send(method, arg, hasArg);
            foreach (Transform child in t.children.ToArray()) child.gameObject.Broadcast(method, arg, hasArg);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that was never defined just matches nothing here and gives an empty array, unlike
        /// Unity, which throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.objects) if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
