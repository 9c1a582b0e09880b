// Stand-in for the Unity engine's Object: name, Instantiate (deep copy of a GameObject tree),
// Destroy/DestroyImmediate, and the "destroyed object equals null" comparisons the scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Compares references only, so a destroyed object's Equals(null) is false here, unlike
        /// Unity, where Equals treats a destroyed object as equal to null just as == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        // Copies the whole GameObject tree of the original (a GameObject, or a component's GameObject)
        // with every component; fields are copied and references into the copied tree point at the copies.
        public static Object Instantiate(Object original)
        {
            GameObject root = original as GameObject;
            if ((object)root == null && original is Component)
            {
                root = ((Component)original).gameObject;
            }
            if (!root)
            {
                throw new ArgumentException("Instantiate: the original is null or not a GameObject or Component");
            }
            Dictionary<object, Object> map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(root, map);
            copy.name = root.name + "(Clone)";
            foreach (KeyValuePair<object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            List<Behaviour> behaviours = new List<Behaviour>();
            copy.Behaviours(behaviours);
            Engine.Activate(behaviours);
            return original is GameObject ? copy : map[original];
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                Engine.doomed.Add(new KeyValuePair<Object, double>(obj, Engine.now + t));
            }
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        static GameObject CloneTree(GameObject source, Dictionary<object, Object> map)
        {
            GameObject g = new GameObject(source.name);
            g.layer = source.layer;
            g.active = source.active;
            g.transform.CopyLocal(source.transform);
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component k = (Component)Activator.CreateInstance(c.GetType(), true);
                    g.Attach(k);
                    map[c] = k;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        // Copies value, string, Object, array and List fields (Objects in the tree remapped);
        // other reference fields (delegates, dictionaries, plain classes) keep the copy's own values,
        // as Unity does not copy what it does not serialize.
        static void CopyFields(Component from, Component to, Dictionary<object, Object> map)
        {
            // Private fields of these types are copied too, unlike Unity, whose Instantiate copies
            // only serialized fields (public or marked SerializeField) and leaves the others as
            // the new instance sets them.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray || IsList(ft))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
            if (from is Behaviour)
            {
                ((Behaviour)to).enabledValue = ((Behaviour)from).enabledValue;
            }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static object Remap(object v, Dictionary<object, Object> map)
        {
            Object copy;
            if (v is Object && map.TryGetValue(v, out copy))
            {
                return copy;
            }
            Array array = v as Array;
            if (array != null)
            {
                Array n = (Array)array.Clone();
                if (array.Rank == 1)
                {
                    for (int i = 0; i < n.Length; i++)
                    {
                        n.SetValue(Remap(array.GetValue(i), map), i);
                    }
                }
                return n;
            }
            if (v != null && IsList(v.GetType()))
            {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in (IList)v)
                {
                    n.Add(Remap(item, map));
                }
                return n;
            }
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MultilineAttribute : Attribute
    {
    }
}
