// Stand-in for Unity's Object.Instantiate: clones a GameObject tree, or a ScriptableObject, and
// copies the fields Unity serializes (public or [SerializeField], not [NonSerialized]), deep for
// [Serializable] classes, lists and arrays, with references to objects inside the tree remapped
// to their clones and references outside it kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject asset)
            {
                var copy = (ScriptableObject) Engine.Construct(asset.GetType());
                map[asset] = copy;
                CopyFields(asset, copy, map);
                copy.name = asset.name + "(Clone)";
                return (T) (Object) copy;
            }

            GameObject source = original as GameObject ?? ((Component) (Object) original).gameObject;
            GameObject clone;
            using (Engine.SuspendMessages())
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                }

                if (parent != null) clone.transform.SetParent(parent, false);
            }

            if (clone.activeInHierarchy) Engine.ActivationChanged(clone, true);
            return (T) map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) {m_ActiveSelf = source.m_ActiveSelf};
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component component in source.m_Components)
            {
                if (!(component is Transform)) map[component] = clone.AddComponentInternal(component.GetType());
            }

            foreach (Transform child in source.transform.m_Children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            }

            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field)) continue;
                    object value = CopyValue(field.GetValue(source), field.FieldType, map);
                    if (value != Skip) field.SetValue(target, value);
                }
            }
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsInitOnly && !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType) &&
                   (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
        }

        private static object CopyValue(object value, Type declared, Dictionary<Object, Object> map)
        {
            // A null reference is copied as null, while Unity's serialization gives a null field
            // of a [Serializable] class type a new, empty instance.
            if (value == null) return declared.IsValueType ? Skip : null;
            Type type = value.GetType();
            if (value is Object reference) return map.TryGetValue(reference, out Object clone) ? clone : reference;
            if (type.IsValueType || value is string) return value;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
                return copy;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList) Activator.CreateInstance(type);
                foreach (object item in (IList) value) copy.Add(CopyValue(item, element, map));
                return copy;
            }

            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Engine.Construct(type);
                CopyFields(value, copy, map);
                return copy;
            }

            return Skip;
        }
    }
}
