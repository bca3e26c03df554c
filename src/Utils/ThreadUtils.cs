using System;
using System.Threading;

namespace TriLibCore.Utils
{
    /// <summary>
    /// Thread helper class.
    /// </summary>
    public static class ThreadUtils
    {
        /// <summary>
        /// Runs an action on a new thread after a delay.
        /// </summary>
        /// <param name="action">The action to run.</param>
        /// <param name="maxStackSize">The thread's maximum stack size, or 0 for the default.</param>
        /// <param name="name">The thread name.</param>
        /// <param name="isBackground">Whether the thread is a background thread.</param>
        /// <param name="delay">The delay in milliseconds.</param>
        public static void RunThreadSimple(Action action, int maxStackSize, string name, bool isBackground, int delay)
        {
            var thread = new Thread(() =>
            {
                Thread.Sleep(delay);
                action();
            }, maxStackSize)
            {
                Name = name,
                IsBackground = isBackground
            };
            thread.Start();
        }
    }
}
