// Stand-in for the Unity engine's Object.Instantiate: clones a GameObject tree, copies the
// serialized fields of every component and points references into the tree, persistent event
// targets included, at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static GameObject _nursery;

        public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            if (ReferenceEquals(_nursery, null) || _nursery.destroyed)
            {
                _nursery = new GameObject("[Instantiate]");
                _nursery.hideFlags = HideFlags.HideAndDontSave;
                _nursery.SetActive(false);
            }
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component component)
                {
                    CopyFields(component, (Component)pair.Value, map);
                }
            }
            clone.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.transform.SetParentWithoutMessages(_nursery.transform);
            if (!source.activeSelf)
            {
                clone.SetActive(false);
            }
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.components)
            {
                if (!(component is Transform))
                {
                    map[component] = clone.AddComponentWithoutMessages(component.GetType());
                }
            }
            CopyFields(source.transform, clone.transform, map);
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParentWithoutMessages(clone.transform);
            }
            return clone;
        }

        /// <summary>
        /// The game's components get their public and [SerializeField] fields; the engine's own
        /// components all the fields they declare below Component and Behaviour.
        /// </summary>
        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            var engineAssembly = typeof(Component).Assembly;
            for (var type = source.GetType(); type != typeof(Behaviour) && type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var engineType = type.Assembly == engineAssembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized)
                    {
                        continue;
                    }
                    if (engineType || field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                    {
                        field.SetValue(target, CloneValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }
            if (value is UnityEventBase unityEvent)
            {
                return unityEvent.CloneWith(o => (Object)CloneValue(o, map));
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            if (value != null && value.GetType().IsClass && value.GetType().IsSerializable && !(value is string))
            {
                var copy = Activator.CreateInstance(value.GetType());
                foreach (var field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    field.SetValue(copy, CloneValue(field.GetValue(value), map));
                }
                return copy;
            }
            // In this stub, a value of a class type not marked [Serializable], such as a plain
            // object in a public field, is shared by reference between original and clone. Unity
            // does not serialize such a field and leaves the clone's own value.
            return value;
        }
    }
}
