using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, from this component's Update;
/// an action with a delay runs on the first frame at least that many seconds later.
/// The host component is created on the first QueueOnMainThread call.
/// </summary>
public class Loom : MonoSingleton<Loom>
{
    private struct DelayedAction
    {
        public float time;
        public Action action;
    }

    private static readonly List<Action> mActions = new List<Action>();
    private static readonly List<DelayedAction> mDelayed = new List<DelayedAction>();
    private readonly List<Action> mRunNow = new List<Action>();

    public static void QueueOnMainThread(Action action)
    {
        QueueOnMainThread(action, 0f);
    }

    public static void QueueOnMainThread(Action action, float delay)
    {
        lock (mActions)
        {
            if (delay > 0f)
            {
                mDelayed.Add(new DelayedAction { time = Time.time + delay, action = action });
            }
            else
            {
                mActions.Add(action);
            }
        }
        Loom host = Instance;
    }

    private void Update()
    {
        lock (mActions)
        {
            mRunNow.AddRange(mActions);
            mActions.Clear();
            float now = Time.time;
            for (int i = 0; i < mDelayed.Count; i++)
            {
                if (mDelayed[i].time <= now)
                {
                    mRunNow.Add(mDelayed[i].action);
                    mDelayed.RemoveAt(i--);
                }
            }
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
