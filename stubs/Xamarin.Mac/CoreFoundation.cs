// Stand-in for AppKit: the main dispatch queue, served by the stand-in's one main thread and its run loop.
using System;
using AppKit;

namespace CoreFoundation
{
    public sealed class DispatchQueue
    {
        private DispatchQueue()
        {
        }

        public static DispatchQueue MainQueue { get; } = new DispatchQueue();

        /// <summary>Queues the action for the main thread's run loop.</summary>
        public void DispatchAsync(Action action)
        {
            WindowServer.Enqueue(action, false);
        }

        /// <summary>Runs the action at once on the main thread; from another thread it queues and waits.</summary>
        public void DispatchSync(Action action)
        {
            if (WindowServer.IsMainThread)
            {
                action();
            }
            else
            {
                WindowServer.Enqueue(action, true);
            }
        }
    }
}
