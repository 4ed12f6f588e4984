// Stand-in for UnityEngine.Events (Unity engine): UnityEvent with runtime listeners and editor-wired (persistent) listeners, UnityAction delegates.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Persistent calls keep no call state, so each one runs on every Invoke, unlike Unity,
        /// where a persistent listener set to Off is skipped.
        /// </summary>
        internal sealed class PersistentCall
        {
            public Object Target;
            public string MethodName;
            public object[] Args;
        }

        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Stand-in for a listener wired in the editor: calls methodName on target by reflection (public or not),
        // with args if given, else with the event's argument if the method takes one, else with none.
        public void AddPersistentListener(Object target, string methodName, params object[] args)
        {
            m_PersistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName, Args = args ?? new object[0] });
        }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].Target; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].MethodName; }

        public abstract void RemoveAllListeners();

        // Instantiate: a new event of the same type with the persistent listeners repointed by remap; runtime listeners dropped.
        internal UnityEventBase CloneWithRemap(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall c in m_PersistentCalls)
            {
                object[] args = new object[c.Args.Length];
                for (int i = 0; i < args.Length; i++)
                    args[i] = c.Args[i] is Object o ? remap(o) : c.Args[i];
                copy.m_PersistentCalls.Add(new PersistentCall { Target = remap(c.Target), MethodName = c.MethodName, Args = args });
            }
            return copy;
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
            {
                if (c.Target == null) continue;
                // The method and its arguments are chosen again on each Invoke: first with the
                // event's argument, then with none. In Unity, a persistent listener's argument
                // mode is fixed when the listener is wired.
                object[] args = c.Args.Length > 0 ? c.Args : eventArgs;
                MethodInfo m = Find(c.Target.GetType(), c.MethodName, args);
                if (m == null && args.Length > 0 && c.Args.Length == 0)
                {
                    args = new object[0];
                    m = Find(c.Target.GetType(), c.MethodName, args);
                }
                if (m == null)
                {
                    Debug.LogError("UnityEvent: no method " + c.MethodName + " on " + c.Target.GetType().Name);
                    continue;
                }
                try { m.Invoke(c.Target, args.Length > 0 ? args : null); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        static MethodInfo Find(Type type, string name, object[] args)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++)
                        ok = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                    if (ok) return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public override void RemoveAllListeners() { m_Calls.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public override void RemoveAllListeners() { m_Calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }
}
