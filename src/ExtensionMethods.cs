using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Extension methods for counters and for background tasks whose results go back to the game.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// Counts i up to max and then back to 0: with max 2 it runs 0, 1, 2, 0, ...
    /// </summary>
    public static int IncreaseIndexLoop(this int i, int max)
    {
        return i + 1 > max ? 0 : i + 1;
    }

    /// <summary>
    /// When the task ends, onDone (or onError with the task's exception) runs on the main thread
    /// during a later frame, so the callbacks may touch the scene. Call it from the main thread.
    /// </summary>
    public static void Await(this Task task, Action onDone, Action<Exception> onError)
    {
        MainThreadQueue.EnsureRunner();
        Interlocked.Increment(ref running);
        task.ContinueWith(t =>
        {
            MainThreadQueue.actions.Enqueue(() =>
            {
                if (t.IsFaulted)
                    onError(t.Exception.GetBaseException());
                else
                    onDone();
            });
            Interlocked.Decrement(ref running);
        });
    }

    /// <summary>
    /// Tasks given to Await that have not ended yet (their callbacks are queued once it drops).
    /// </summary>
    public static int running;

    /// <summary>
    /// Hidden object kept across scene loads that runs the queued callbacks every frame.
    /// </summary>
    class MainThreadQueue : MonoBehaviour
    {
        public static readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        static MainThreadQueue runner;

        public static void EnsureRunner()
        {
            if (runner != null) return;
            GameObject go = new GameObject(nameof(MainThreadQueue));
            DontDestroyOnLoad(go);
            runner = go.AddComponent<MainThreadQueue>();
        }

        void Update()
        {
            while (actions.TryDequeue(out Action action))
            {
                action();
            }
        }
    }
}
