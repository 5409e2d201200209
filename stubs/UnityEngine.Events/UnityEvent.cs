// Stand-in for UnityEngine.Events (engine not available here): UnityAction, UnityEvent and UnityEvent<T0>.
// Persistent calls (what the inspector sets) are serialized data, called by method name on their target
// (public or not, with the stored argument or the event's own), then the runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Unity's enum also has an Object mode, for a UnityEngine.Object argument; there is none in
    /// this stub.
    /// </summary>
    public enum PersistentListenerMode { EventDefined, Void, Int, Float, String, Bool }

    [Serializable]
    internal class PersistentCall
    {
        public UnityEngine.Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        public object Argument => mode switch
        {
            PersistentListenerMode.Int => intArgument,
            PersistentListenerMode.Float => floatArgument,
            PersistentListenerMode.String => stringArgument,
            _ => boolArgument
        };

        public Type[] Types(Type[] eventTypes) => mode switch
        {
            PersistentListenerMode.EventDefined => eventTypes,
            PersistentListenerMode.Void => Type.EmptyTypes,
            PersistentListenerMode.String => new[] { typeof(string) },
            _ => new[] { Argument.GetType() }
        };
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_Calls;

        private List<Delegate> Calls => m_Calls ??= new List<Delegate>();
        internal virtual Type[] ArgTypes => Type.EmptyTypes;

        /// <summary>
        /// Unity's events have no such method; persistent calls come from serialized data or the
        /// editor's UnityEventTools. This one checks up front that the target type has a matching
        /// method and throws ArgumentException if not.
        /// </summary>
        public void AddPersistentListener(UnityEngine.Object target, string methodName, object argument = null)
        {
            var c = new PersistentCall { target = target, methodName = methodName };
            switch (argument)
            {
                case null:
                    c.mode = ArgTypes.Length > 0 && FindMethod(target.GetType(), methodName, ArgTypes) != null
                        ? PersistentListenerMode.EventDefined : PersistentListenerMode.Void;
                    break;
                case int i: c.mode = PersistentListenerMode.Int; c.intArgument = i; break;
                case float f: c.mode = PersistentListenerMode.Float; c.floatArgument = f; break;
                case string s: c.mode = PersistentListenerMode.String; c.stringArgument = s; break;
                case bool b: c.mode = PersistentListenerMode.Bool; c.boolArgument = b; break;
                default: throw new ArgumentException("unsupported argument type " + argument.GetType());
            }
            if (FindMethod(target.GetType(), methodName, c.Types(ArgTypes)) == null)
                throw new ArgumentException(target.GetType() + " has no method " + methodName + " for this call");
            m_PersistentCalls.Add(c);
        }

        private protected void AddCall(Delegate call) => Calls.Add(call);

        private protected void RemoveCall(Delegate call) => Calls.RemoveAll(d => d.Equals(call));

        // Calls the persistent calls, then returns the runtime listeners as they were at the start of the call.
        private protected Delegate[] PrepareInvoke(object[] args)
        {
            var runtime = Calls.ToArray();
            foreach (var c in m_PersistentCalls.ToArray())
            {
                if (c.target == null)
                    continue;
                var m = FindMethod(c.target.GetType(), c.methodName, c.Types(ArgTypes));
                object[] a = c.mode == PersistentListenerMode.EventDefined ? args
                    : c.mode == PersistentListenerMode.Void ? null : new[] { c.Argument };
                m.Invoke(c.target, BindingFlags.DoNotWrapExceptions, null, a, null);
            }
            return runtime;
        }

        private static MethodInfo FindMethod(Type type, string name, Type[] types)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null; type = type.BaseType)
            {
                var m = type.GetMethod(name, flags, null, types, null);
                if (m != null)
                    return m;
            }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in PrepareInvoke(Array.Empty<object>()))
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        internal override Type[] ArgTypes => new[] { typeof(T0) };

        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in PrepareInvoke(new object[] { arg0 }))
                call(arg0);
        }
    }
}
