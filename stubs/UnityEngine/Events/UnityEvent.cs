// Stand-in for UnityEngine.Events (plain headless engine replacement): UnityAction delegates and
// UnityEvent with runtime listeners (AddListener/RemoveListener/Invoke) and persistent calls (the
// listeners a prefab wires in the inspector: a target object and a method name, called first, with
// the event's argument when the method takes one).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> _listeners = new List<Delegate>();
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal List<Delegate> Listeners => _listeners ?? (_listeners = new List<Delegate>());
        internal void AddPersistentCall(Object target, string methodName) => m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        protected void Add(Delegate d) { if (d != null) Listeners.Add(d); }
        protected void Remove(Delegate d) { Listeners.Remove(d); }
        protected void Fire(params object[] args)
        {
            if (m_PersistentCalls != null)
                foreach (var call in m_PersistentCalls.ToArray())
                {
                    // Each call's exception is reported and the remaining calls still run, while
                    // in Unity an exception from a listener leaves Invoke and the later listeners
                    // are not called.
                    try { call.Invoke(args); }
                    catch (System.Reflection.TargetInvocationException e) { EngineLoop.Report(e.InnerException); }
                    catch (Exception e) { EngineLoop.Report(e); }
                }
            foreach (var d in Listeners.ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }
    }

    [Serializable]
    public class PersistentCall
    {
        /// <summary>
        /// Unity's persistent calls also carry a call state and an argument set in the inspector,
        /// while here a method gets the event's argument or its parameter's default value.
        /// </summary>
        public Object m_Target;
        public string m_MethodName;

        // The target's method of that name (public or not) taking no argument or the event's one.
        internal void Invoke(object[] args)
        {
            if (!Object.Alive(m_Target) || string.IsNullOrEmpty(m_MethodName)) return;
            const System.Reflection.BindingFlags F = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            for (var t = m_Target.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(F | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (m.Name != m_MethodName) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) { m.Invoke(m_Target, null); return; }
                    if (ps.Length == args.Length && args.Length > 0) { m.Invoke(m_Target, args); return; }
                    if (ps.Length == 1 && ps[0].HasDefaultValue) { m.Invoke(m_Target, new[] { ps[0].DefaultValue }); return; }
                }
            Debug.LogError("Persistent call: " + m_Target.GetType().Name + " has no method " + m_MethodName);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's UnityEvent, this one has no RemoveListener.
        /// </summary>
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Fire();
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Fire(arg0);
    }
}
