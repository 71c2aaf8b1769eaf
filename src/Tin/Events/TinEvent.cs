using UnityEngine.Events;

namespace Tin.Events
{
    /// <summary>
    /// An action waiting on a flag. Init (or EventDispatcher.AddReceiver) hands it to the
    /// dispatcher.
    /// </summary>
    public class TinEvent
    {
        public EventFlag Flag;
        public UnityAction Action;
        public bool Temporary;

        public TinEvent(EventFlag flag, UnityAction action)
        {
            Flag = flag ?? EventFlag.None;
            Action = action;
        }

        public void Init()
        {
            EventDispatcher.AddReceiver(this);
        }
    }
}
