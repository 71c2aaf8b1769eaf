/*
 * HasEnum is true when every bit of otherEvent is also set in thisEvent, so a zero otherEvent
 * always matches.
 */
using UnityEngine;

public static class ExtensionMethods {
    public static bool HasEnum(this GameEvent thisEvent, GameEvent otherEvent) {
        return (thisEvent & otherEvent) == otherEvent;
    }
}
