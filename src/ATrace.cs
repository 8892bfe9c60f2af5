using UnityEngine;

/// <summary>
/// The program's trace log: it goes to the engine's log, with the tag in front when one is given.
/// </summary>
public static class ATrace
{
    public static void Log(string msg, string tag = null)
    {
        Debug.Log(string.IsNullOrEmpty(tag) ? msg : "[" + tag + "] " + msg);
    }

    public static void LogError(string msg)
    {
        Debug.LogError(msg);
    }
}
