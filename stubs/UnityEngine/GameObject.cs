// Stand-in for Unity's UnityEngine.GameObject: a named object in the scene with a Transform, a tag, a layer, an
// active state and components; it finds objects by name and tag among the active ones.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelfRaw = true;
        internal bool IsPrefabRoot;
        internal bool DontDestroy;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            transform = new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            Engine.Objects.Add(this);
        }

        public Transform transform { get; private set; }

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; }

        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return ActiveSelfRaw; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return ActiveSelfRaw && (parent is null ? !IsPrefabRoot : parent.gameObject.activeInHierarchy);
            }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public void SetActive(bool value)
        {
            if (ActiveSelfRaw != value)
            {
                ActiveSelfRaw = value;
                Engine.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            Components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return Components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!ActiveSelfRaw)
            {
                return default(T);
            }
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in Components.ToArray())
            {
                if (c is MonoBehaviour m && Engine.Send(m, methodName, value))
                {
                    received = true;
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// The name is compared whole, so a path with '/' separators finds nothing here, unlike
        /// Unity, which follows such a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects.Find(go => !go.IsDestroyed && go.activeInHierarchy && go.name == name);
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return Engine.Objects.Find(go => !go.IsDestroyed && go.activeInHierarchy && go.tag == tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }
    }
}
