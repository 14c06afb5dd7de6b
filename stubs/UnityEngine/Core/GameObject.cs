// Stand-in for UnityEngine's GameObject (name, active state, tag, components, activation messages).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal string tagField = "Untagged";
        internal int sceneHandle;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            objName = name;
            sceneHandle = Scenes.Active.handle;
            Attach(rect ? new RectTransform() : new Transform());
            Player.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        /// <summary>
        /// This stub stores any string as the tag; Unity throws a UnityException when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get => tagField; set => tagField = value; }
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parentField == null || transform.parentField.go.activeInHierarchy);
        public Scene scene => Scenes.ByHandle(transform.root.go.sceneHandle);

        public void SetActive(bool value)
        {
            if (value == activeSelfField || isDestroyed) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was == activeInHierarchy) return;
            if (value) Activate(this); else Deactivate(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Player.behaviours.Add(mb);
        }

        // Awake/OnEnable for a subtree that just became active in the hierarchy.
        internal static void Activate(GameObject g)
        {
            if (!g.activeSelfField || g.isDestroyed) return;
            foreach (Component c in g.components.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c is Behaviour b && !c.isDestroyed) b.Wake();
            }
            foreach (Transform t in g.transform.children.ToArray()) Activate(t.go);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c is Behaviour b && b.awoken && b.enabledField) Messages.Send(b, "OnDisable");
            }
            foreach (Transform t in g.transform.children.ToArray()) if (t.go.activeSelfField) Deactivate(t.go);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy && c is Behaviour b) b.Wake();
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.isDestroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.isDestroyed) return c; return null; }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in components) if (c is T t && !c.isDestroyed) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { T[] a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { List<T> l = new List<T>(); Collect(this, includeInactive, l); return l.ToArray(); }
        static void Collect<T>(GameObject g, bool inactive, List<T> l)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (Component c in g.components) if (c is T t && !c.isDestroyed) l.Add(t);
            foreach (Transform ch in g.transform.children) Collect(ch.go, inactive, l);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parentField)
                if (includeInactive || t.go.activeInHierarchy) { T c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> l = new List<T>();
            for (Transform t = transform; t != null; t = t.parentField)
                if (includeInactive || t.go.activeInHierarchy) l.AddRange(t.go.GetComponents<T>());
            return l.ToArray();
        }

        public static GameObject Find(string name)
        {
            // This stub matches the bare name exactly; Unity's Find also takes a path such as
            // Parent/Child, and a leading slash searches from the root.
            foreach (GameObject g in Player.objects) if (!g.isDestroyed && g.activeInHierarchy && g.objName == name) return g;
            return null;
        }
    }
}
