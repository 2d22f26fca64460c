// Stand-in for Unity's GameObject (UnityEngine): components, activation, tags; its transform is always a RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, keep;
        readonly RectTransform rectTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool active)
        {
            objectName = name;
            activeSelfValue = active;
            Engine.objects.Add(this);
            rectTransform = (RectTransform)Attach(typeof(RectTransform));
        }

        public Transform transform => rectTransform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object just reads as inactive here, while Unity throws a
                // MissingReferenceException when a destroyed GameObject is used.
                if (destroyed) return false;
                for (var t = (Transform)rectTransform; t != null; t = t.parentRef)
                    if (!t.gameObject.activeSelfValue) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        Component Attach(Type type)
        {
            Engine.constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { Engine.constructing = null; }
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return rectTransform;
            var c = Attach(componentType);
            Engine.Refresh(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();

        /// <summary>Depth first, parent before children, in child order.</summary>
        IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components.OfType<T>().ToArray()) yield return c;
            foreach (var child in rectTransform.children.ToArray())
                foreach (var c in child.gameObject.InChildren<T>(includeInactive)) yield return c;
        }

        /// <summary>Active objects with the tag.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => !o.destroyed && o.tag == tag && o.activeInHierarchy).ToArray();
    }
}
