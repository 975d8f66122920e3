// Stand-in for the Unity engine (UnityEngine): what Instantiate copies.
// The hierarchy is copied with its components; a component's serialized fields (public, or marked
// [SerializeField], of a type Unity serializes) are copied, and references that lead inside the
// copied hierarchy are pointed at the copy, as Unity does for a prefab's Inspector fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = Build(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            return copy;
        }

        private static GameObject Build(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { m_Active = source.m_Active };
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Component c in source.m_Components)
                if (!(c is Transform) && !c.m_Destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                }
            foreach (Transform child in source.transform.m_Children.ToList())
                if (!child.m_GameObject.m_Destroyed) Build(child.m_GameObject, go.transform, map);
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
                        f.SetValue(to, Copy(f.GetValue(from), map));
        }

        private static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
        }

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object inside) ? inside : value;
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object e in list) copy.Add(Copy(e, map));
                    return copy;
                default:
                    // Instances of [Serializable] classes come back as the same reference, so the
                    // original and the copy share them, and any Object they hold is not pointed at
                    // the copy. Unity instead copies such fields by value.
                    return value;
            }
        }
    }
}
