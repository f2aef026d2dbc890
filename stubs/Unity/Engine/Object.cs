// Stand-in for the Unity engine's scene objects: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. Messages, activation and cloning follow the
// engine's rules; PlayerLoop.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        DontSave = 52,
        HideAndDontSave = 61
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        private string _name = string.Empty;
        internal bool destroyed;

        public HideFlags hideFlags;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            var aNull = ReferenceEquals(a, null) || a.destroyed;
            var bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        /// <summary>
        /// This compares references only, so a destroyed object is not Equals(null) here. Unity's
        /// Equals treats a destroyed object as equal to null, just as its == does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, null, parent);
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            PlayerLoop.QueueDestroy(obj);
        }

        /// <summary>
        /// This does nothing here. In Unity it keeps the object alive through scene loads, while
        /// PlayerLoop.Reset here destroys it along with every other root.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = FindObjectsOfType<T>(includeInactive);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Objects of the scene in hierarchy order; prefabs and hidden objects are not in it.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var result = new List<T>();
            foreach (var gameObject in PlayerLoop.SceneObjects())
            {
                if (!includeInactive && !gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (gameObject is T t)
                {
                    result.Add(t);
                }
                foreach (var component in gameObject.components)
                {
                    if (component is T c)
                    {
                        result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;
        private readonly Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, while Unity gives a GameObject made with
            // new a plain Transform. As a result, GetComponent<RectTransform>() finds one on every
            // object in this stub.
            _transform = new RectTransform();
            _transform.Attach(this);
            components.Add(_transform);
            PlayerLoop.AddRoot(this);
            foreach (var type in componentTypes)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get { return _transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                return _activeSelf && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            var wasActive = activeInHierarchy;
            _activeSelf = value;
            PlayerLoop.OnActivationChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }
            var component = AddComponentWithoutMessages(type);
            if (activeInHierarchy)
            {
                PlayerLoop.Awaken(component);
            }
            return component;
        }

        internal Component AddComponentWithoutMessages(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            components.Add(component);
            PlayerLoop.Register(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (var gameObject in PlayerLoop.Subtree(this))
            {
                if (includeInactive || gameObject.activeInHierarchy)
                {
                    foreach (var component in gameObject.components)
                    {
                        if (component is T t)
                        {
                            result.Add(t);
                        }
                    }
                }
            }
            return result.ToArray();
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject owner) { _gameObject = owner; }

        public GameObject gameObject { get { return _gameObject; } }

        public Transform transform { get { return _gameObject.transform; } }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool awoken;
        internal bool started;
        internal bool enabledState;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (gameObject.activeInHierarchy && awoken)
                {
                    PlayerLoop.SetEnabledState(this, value);
                }
            }
        }

        public bool isActiveAndEnabled { get { return enabledState && !destroyed; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive GameObject and logs an error. Here
            // the coroutine starts, its first step runs at once, and the next frame's coroutine
            // pass drops it.
            return PlayerLoop.StartCoroutine(this, routine);
        }
    }

    /// <summary>Positions add up along the parents; scale and rotation stay local, as nothing is drawn.</summary>
    public class Transform : Component
    {
        [NonSerialized] private Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Vector3 eulerAngles { get { return localRotation.eulerAngles; } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var worldPosition = position;
            var wasActive = gameObject.activeInHierarchy;
            SetParentWithoutMessages(newParent);
            if (worldPositionStays)
            {
                position = worldPosition;
            }
            PlayerLoop.OnActivationChanged(gameObject, wasActive);
        }

        internal void SetParentWithoutMessages(Transform newParent)
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            else
            {
                PlayerLoop.RemoveRoot(gameObject);
            }
            _parent = newParent;
            if (_parent != null)
            {
                _parent.children.Add(this);
            }
            else
            {
                PlayerLoop.AddRoot(gameObject);
            }
        }

        public void SetSiblingIndex(int index)
        {
            // Root objects are left where they are, whereas Unity also reorders root objects
            // within the scene.
            if (_parent != null)
            {
                _parent.children.Remove(this);
                _parent.children.Insert(Math.Min(index, _parent.children.Count), this);
            }
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            // Here anchoredPosition is only the x and y of localPosition. In Unity it is measured
            // from the anchors, which this stub does not have.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
