// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData: plain values set by the host.
namespace UnityEngine.EventSystems
{
    public abstract class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
