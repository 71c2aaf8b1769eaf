using System.Collections.Generic;
using UnityEngine.Events;

namespace Tin.Events
{
    /// <summary>
    /// Hands each posted flag to every receiver sharing a bit with it, in the order they were
    /// added. Temporary receivers are dropped after their first call, and receivers whose
    /// behaviour has been destroyed are dropped without a call.
    /// </summary>
    public static class EventDispatcher
    {
        static List<TinEvent> receivers = new List<TinEvent>();

        public static TinEvent AddEvent(EventFlag flag, UnityAction action)
        {
            TinEvent e = new TinEvent(flag, action);
            AddReceiver(e);
            return e;
        }

        public static TinEvent AddTempReceiver(EventFlag flag, UnityAction action)
        {
            TinEvent e = new TinEvent(flag, action);
            e.Temporary = true;
            AddReceiver(e);
            return e;
        }

        public static void AddReceiver(TinEvent e)
        {
            if (!receivers.Contains(e))
                receivers.Add(e);
        }

        public static TinEvent AddReceiver(UnityAction action, EventFlag flag)
        {
            return AddEvent(flag, action);
        }

        public static void RemoveReceiver(TinEvent e)
        {
            receivers.Remove(e);
        }

        public static void Post(EventFlag flag)
        {
            // A copy, so receivers may add and remove receivers while they run.
            foreach (TinEvent e in receivers.ToArray())
            {
                if (!e.Flag.Matches(flag) || !receivers.Contains(e))
                    continue;

                UnityEngine.Object owner = e.Action.Target as UnityEngine.Object;
                if (!ReferenceEquals(owner, null) && owner == null)
                {
                    receivers.Remove(e);
                    continue;
                }

                if (e.Temporary)
                    receivers.Remove(e);
                e.Action();
            }
        }
    }
}
