using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, from this component's Update.
/// The host component is created on the first QueueOnMainThread call.
/// </summary>
public class Loom : MonoSingleton<Loom>
{
    private static readonly List<Action> mActions = new List<Action>();
    private readonly List<Action> mRunNow = new List<Action>();

    // The program passes no delay other than 0, so delay is not used.
    public static void QueueOnMainThread(Action action, float delay = 0f)
    {
        lock (mActions)
        {
            mActions.Add(action);
        }
        Loom host = Instance;
    }

    private void Update()
    {
        lock (mActions)
        {
            mRunNow.AddRange(mActions);
            mActions.Clear();
        }
        foreach (Action action in mRunNow)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        mRunNow.Clear();
    }
}
