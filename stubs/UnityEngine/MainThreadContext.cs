// Stand-in for the Unity engine: its synchronization context. As in Unity, an await in the game's code comes back
// on the main thread: a continuation posted from any thread runs in the frame loop's Update, and an exception that
// an async void method leaves is logged there instead of ending the program.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        internal static readonly MainThreadContext Instance = new MainThreadContext();
        readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        // Runs what was posted before this call; what those post in turn waits for the next frame.
        internal void Run()
        {
            for (int count = posted.Count; count > 0 && posted.TryDequeue(out var item); count--)
            {
                try { item.callback(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear() => posted.Clear();
    }
}
