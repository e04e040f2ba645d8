// Stand-in for Unity's Instantiate: a deep copy of an object tree with its serialized fields, references into the tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone;
            Engine.BeginBuild();
            try
            {
                clone = CopyTree(source, null, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally
            {
                Engine.EndBuild();
            }
            Engine.Awaken(clone);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed) map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
            if (!source.activeSelf) go.SetActive(false);
            return go;
        }

        private static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!Serialized(f)) continue;
                    object value;
                    if (CopyValue(f.GetValue(source), f.FieldType, map, out value)) f.SetValue(target, value);
                }
        }

        /// <summary>The copied value of a serialized field; false for a type that Unity does not serialize.</summary>
        private static bool CopyValue(object value, Type type, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                object mapped;
                if (value != null && map.TryGetValue(value, out mapped)) copy = mapped;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || (type.IsValueType && type.Namespace == "UnityEngine")) return true;
            // A null array, list or [Serializable] object stays null in the copy, unlike Unity,
            // whose serializer gives the clone an empty array or list or a new object of the
            // field's class.
            if (value == null) return type.IsArray || type.IsGenericType || type.IsDefined(typeof(SerializableAttribute), false);
            if (type.IsArray)
            {
                var source = (Array)value;
                Type el = type.GetElementType();
                Array arr = Array.CreateInstance(el, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object item;
                    if (!CopyValue(source.GetValue(i), el, map, out item)) return false;
                    arr.SetValue(item, i);
                }
                copy = arr;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type el = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (object o in (IList)value)
                {
                    object item;
                    if (!CopyValue(o, el, map, out item)) return false;
                    list.Add(item);
                }
                copy = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType)
            {
                object obj = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, obj, map);
                copy = obj;
                return true;
            }
            return false;
        }
    }
}
