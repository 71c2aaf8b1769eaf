using Tin.Events;
using UnityEngine.Events;

/// <summary>
/// Tin's flag events under the same name: files in the global namespace reach this class before
/// Tin.Events.EventDispatcher, so these forward to it.
/// </summary>
public static partial class EventDispatcher
{
    public static TinEvent AddEvent(EventFlag flag, UnityAction action) { return Tin.Events.EventDispatcher.AddEvent(flag, action); }
    public static TinEvent AddTempReceiver(EventFlag flag, UnityAction action) { return Tin.Events.EventDispatcher.AddTempReceiver(flag, action); }
    public static void AddReceiver(TinEvent e) { Tin.Events.EventDispatcher.AddReceiver(e); }
    public static void RemoveReceiver(TinEvent e) { Tin.Events.EventDispatcher.RemoveReceiver(e); }
    public static void Post(EventFlag flag) { Tin.Events.EventDispatcher.Post(flag); }
}
