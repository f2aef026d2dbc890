// Stand-in for UnityEngine.Events: events that hold persistent calls (target object, method
// name, optional argument) as a scene stores them, besides listeners added in code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
            public bool hasArgument;
        }

        protected List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>A call stored in the scene: the target's public method, with the argument given.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        /// <summary>A copy whose persistent targets are mapped; listeners added in code are not copied.</summary>
        internal UnityEventBase CloneWith(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var call in persistentCalls)
            {
                copy.persistentCalls.Add(new PersistentCall
                {
                    target = map(call.target), methodName = call.methodName, argument = call.argument, hasArgument = call.hasArgument
                });
            }
            return copy;
        }

        protected void InvokePersistent(object[] dynamicArguments)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                var arguments = call.hasArgument ? new[] { call.argument } : dynamicArguments;
                // The stub finds the public method by the runtime types of the arguments and falls
                // back to one with no parameters. Unity instead resolves the method from the mode
                // and argument type stored with the persistent call.
                var method = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public, null,
                    Array.ConvertAll(arguments, a => a.GetType()), null);
                if (method == null)
                {
                    method = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                    arguments = new object[0];
                }
                try
                {
                    method.Invoke(call.target, arguments);
                }
                catch (TargetInvocationException e)
                {
                    PlayerLoop.Report(e.InnerException);
                }
            }
        }

        protected static void InvokeListener(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                PlayerLoop.Report(e);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var listener in _listeners.ToArray())
            {
                InvokeListener(() => listener());
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var listener in _listeners.ToArray())
            {
                InvokeListener(() => listener(arg0));
            }
        }
    }
}
