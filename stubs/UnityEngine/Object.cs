// Stand-in for Unity's UnityEngine.Object: base of every engine object, with Unity's "destroyed is null" equality,
// Destroy at the end of the frame, Instantiate (a clone of the whole hierarchy with references into it remapped)
// and the scene searches FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool IsDestroyed;

        public string name
        {
            get
            {
                Component c = this as Component;
                return c is not null && c.gameObject is not null ? c.gameObject.name : _name;
            }
            set
            {
                Component c = this as Component;
                if (c is not null && c.gameObject is not null)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsDestroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Engine.MarkDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.MarkDestroy(obj, t);
        }

        /// <summary>
        /// Any GameObject is flagged here, child or root, while Unity keeps only root GameObjects
        /// and logs a warning for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is not null)
            {
                go.DontDestroy = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                // An object with no GameObject gets a shallow MemberwiseClone here, so its
                // reference fields stay shared with the original, while Unity copies its
                // serialized data instead.
                Object copy = (Object)original.MemberwiseClone();
                copy._name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            root.transform.localScale = source.transform.lossyScale;
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            AddedTree(root);
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.ActiveSelfRaw = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.CopyLocal(source.transform, parent);
            foreach (Component c in source.Components)
            {
                if (!(c is Transform))
                {
                    Component k = (Component)Activator.CreateInstance(c.GetType(), true);
                    k.gameObject = clone;
                    clone.Components.Add(k);
                    map[c] = k;
                }
            }
            foreach (Transform child in source.transform.Children)
            {
                CloneTree(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        private static void AddedTree(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
            {
                Engine.Added(c);
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                AddedTree(child.gameObject);
            }
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field is copied here, private and non-serialized ones too, while
            // Unity copies only serialized fields and leaves the rest at their initial values.
            // Plain class instances held in fields are also shared with the original here, while
            // Unity gives the clone its own copy of serializable ones.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Behaviour b)
            {
                ((Behaviour)to).EnabledRaw = b.enabled;
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            if (value is Array array && array.Rank == 1)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.Objects)
            {
                if (go.IsDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.Components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
