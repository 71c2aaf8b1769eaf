// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): listeners wired while the host builds stand for the inspector's persistent calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners added while Host.Building are the persistent ones that Instantiate copies; the rest are runtime ones.
    public class UnityEvent
    {
        List<UnityAction> persistent = new List<UnityAction>();
        [NonSerialized]
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            (Host.Building ? persistent : calls).Add(call);
        }

        // As Unity: only the runtime listeners go.
        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in persistent.ToArray())
                call();
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public abstract class UnityEvent<T0>
    {
        List<UnityAction<T0>> persistent = new List<UnityAction<T0>>();
        [NonSerialized]
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            (Host.Building ? persistent : calls).Add(call);
        }

        // As Unity: only the runtime listeners go.
        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in persistent.ToArray())
                call(arg0);
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}
