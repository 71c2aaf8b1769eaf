using UnityEngine;

/// <summary>
/// Logging behind TIN: messages go to the Unity log, and to the console log while
/// ConsoleTool.PrintToLog is on.
/// </summary>
public static class TinBug
{
    public static void Log(Object context, params object[] msg)
    {
        string s = msg.StringFromArray();
        Debug.Log(s, context);
        if (Tin.ConsoleTool.PrintToLog)
            Tin.ConsoleTool.Print(s);
    }

    public static void InfoLog(Object context, params object[] msg)
    {
        Log(context, msg);
    }

    public static void LogError(Object context, params object[] msg)
    {
        string s = msg.StringFromArray();
        Debug.LogError(s, context);
        if (Tin.ConsoleTool.PrintToLog)
            Tin.ConsoleTool.Print(s);
    }
}
