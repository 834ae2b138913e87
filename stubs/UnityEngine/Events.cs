// Stand-in for UnityEngine.Events: UnityEvent<T0> with runtime listeners, UnityAction<T0> delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent<T0>
    {
        /// <summary>
        /// Only listeners added at runtime are kept; Unity also invokes the persistent listeners
        /// set in the inspector.
        /// </summary>
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray())
            {
                try { l(arg0); }
                catch (Exception e) { Engine.LogException(l.Method.DeclaringType?.Name + "." + l.Method.Name, e); }
            }
        }
    }
}
