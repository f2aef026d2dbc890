// Stand-in for the Unity engine's player loop: the scene's roots, the messages called by name
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, end-of-frame
// Destroy, simulated Time and the keys pressed this frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Exceptions thrown by messages and callbacks; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame: Starts, Updates, coroutines, LateUpdates (tweens), then Destroy.</summary>
        public static void RunFrame()
        {
            Time.time += Time.deltaTime;
            Time.frameCount++;
            var behaviours = _behaviours.ToArray();
            foreach (var behaviour in behaviours)
            {
                if (behaviour.isActiveAndEnabled && !behaviour.started)
                {
                    behaviour.started = true;
                    var routine = Send(behaviour, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine((MonoBehaviour)behaviour, routine);
                    }
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (behaviour.isActiveAndEnabled && behaviour.started)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (var coroutine in _coroutines.ToArray())
            {
                // A coroutine is dropped as soon as its owner is disabled or inactive. In Unity,
                // setting enabled to false leaves coroutines running, and only deactivating the
                // GameObject or destroying the owner stops them.
                if (!coroutine.owner.isActiveAndEnabled)
                {
                    _coroutines.Remove(coroutine);
                }
                else if (coroutine.IsReady())
                {
                    Step(coroutine);
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (behaviour.isActiveAndEnabled && behaviour.started)
                {
                    Send(behaviour, "LateUpdate");
                }
            }
            Input.EndFrame();
            var destroyQueue = _destroyQueue.ToArray();
            _destroyQueue.Clear();
            foreach (var obj in destroyQueue)
            {
                DestroyImmediate(obj);
            }
        }

        public static void RunFrames(float seconds)
        {
            var frames = (int)Math.Round(seconds / Time.deltaTime);
            for (var i = 0; i < frames; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Destroys every object and clears the loop's state, for a new scene.</summary>
        public static void Reset()
        {
            foreach (var root in _roots.ToArray())
            {
                DestroyImmediate(root);
            }
            _roots.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            Exceptions.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            Input.EndFrame();
        }

        /// <summary>Every GameObject in hierarchy order: roots in creation order, each before its children.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            foreach (var root in _roots.ToArray())
            {
                foreach (var gameObject in Subtree(root))
                {
                    yield return gameObject;
                }
            }
        }

        /// <summary>The objects of the scene: hidden roots (prefab holders, the tween driver) left out.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var root in _roots.ToArray())
            {
                if ((root.hideFlags & HideFlags.DontSave) != 0)
                {
                    continue;
                }
                foreach (var gameObject in Subtree(root))
                {
                    yield return gameObject;
                }
            }
        }

        public static IEnumerable<GameObject> Subtree(GameObject gameObject)
        {
            yield return gameObject;
            foreach (var child in gameObject.transform.children.ToArray())
            {
                foreach (var descendant in Subtree(child.gameObject))
                {
                    yield return descendant;
                }
            }
        }

        internal static void AddRoot(GameObject gameObject) { _roots.Add(gameObject); }

        internal static void RemoveRoot(GameObject gameObject) { _roots.Remove(gameObject); }

        internal static void Register(Component component)
        {
            if (component is Behaviour behaviour)
            {
                _behaviours.Add(behaviour);
            }
        }

        /// <summary>Awake and OnEnable of a component added to an active object.</summary>
        internal static void Awaken(Component component)
        {
            if (component is Behaviour behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    SetEnabledState(behaviour, true);
                }
            }
        }

        internal static void SetEnabledState(Behaviour behaviour, bool enabled)
        {
            if (behaviour.enabledState == enabled)
            {
                return;
            }
            behaviour.enabledState = enabled;
            Send(behaviour, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void OnActivationChanged(GameObject gameObject, bool wasActive)
        {
            var isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive)
            {
                Activate(gameObject);
            }
            else if (wasActive && !isActive)
            {
                Deactivate(gameObject);
            }
        }

        private static void Activate(GameObject gameObject)
        {
            foreach (var component in gameObject.components.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                {
                    return;
                }
                if (component is Behaviour behaviour && !behaviour.destroyed)
                {
                    if (!behaviour.awoken)
                    {
                        Awaken(behaviour);
                    }
                    else if (behaviour.enabled)
                    {
                        SetEnabledState(behaviour, true);
                    }
                }
            }
            foreach (var child in gameObject.transform.children.ToArray())
            {
                if (gameObject.activeInHierarchy && child.gameObject.activeSelf)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject gameObject)
        {
            foreach (var component in gameObject.components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    SetEnabledState(behaviour, false);
                }
            }
            foreach (var child in gameObject.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !_destroyQueue.Contains(obj))
            {
                _destroyQueue.Add(obj);
            }
        }

        private static void DestroyImmediate(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                if (gameObject.activeInHierarchy)
                {
                    Deactivate(gameObject);
                }
                foreach (var each in Subtree(gameObject))
                {
                    foreach (var component in each.components)
                    {
                        DestroyComponent(component);
                    }
                    each.destroyed = true;
                }
                gameObject.transform.SetParentWithoutMessages(null);
                _roots.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Behaviour behaviour)
            {
                SetEnabledState(behaviour, false);
                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
                _behaviours.Remove(behaviour);
            }
            component.destroyed = true;
        }

        /// <summary>Calls a message by name, as the engine does; a throw is logged and the frame goes on.</summary>
        private static object Send(Behaviour behaviour, string message)
        {
            var type = behaviour.GetType();
            if (!_messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                _messages[(type, message)] = method;
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        public static void Report(Exception exception)
        {
            Exceptions.Add(exception);
            Debug.LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            Step(coroutine);
            if (!coroutine.done)
            {
                _coroutines.Add(coroutine);
            }
            return coroutine;
        }

        /// <summary>Runs the coroutine until its next yield; a yielded enumerator runs nested.</summary>
        private static void Step(Coroutine coroutine)
        {
            try
            {
                while (coroutine.stack.Count > 0)
                {
                    var top = coroutine.stack.Peek();
                    if (!top.MoveNext())
                    {
                        coroutine.stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        coroutine.stack.Push(nested);
                        continue;
                    }
                    coroutine.Wait(top.Current);
                    return;
                }
            }
            catch (Exception e)
            {
                Report(e);
                coroutine.stack.Clear();
            }
            coroutine.done = true;
            _coroutines.Remove(coroutine);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private object _waitFor;
        private float _waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            _waitFor = instruction;
            if (instruction is WaitForSeconds wait)
            {
                _waitUntil = Time.time + wait.seconds;
            }
        }

        internal bool IsReady()
        {
            if (_waitFor is AsyncOperation operation)
            {
                return operation.isDone;
            }
            if (_waitFor is WaitForSeconds)
            {
                return Time.time >= _waitUntil;
            }
            if (_waitFor is Coroutine other)
            {
                return other.done;
            }
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        /// <summary>Simulated: one frame is 1/45 s, the game's frame rate, so runs repeat exactly.</summary>
        public static float deltaTime { get { return 1f / 45f; } }

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        /// <summary>Presses the key for the next frame.</summary>
        public static void PressKey(KeyCode key) { _keysDown.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

        internal static void EndFrame() { _keysDown.Clear(); }
    }
}
