/// <summary>
/// The events of the global EventDispatcher; one bit each, so HasEnum can test them.
/// </summary>
[System.Flags]
public enum GameEvent
{
    HideAll = 1
    , PageTouched = 2
    , PageTurned = 4
    , PageBookmarked = 8
    , ShowMap = 16
}

public delegate void EventListener(GameEvent gameEvent);
