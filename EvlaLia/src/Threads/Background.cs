using System;
using System.Threading;

namespace EvlaLia.Threads
{
    /// <summary>
    /// Runs work on a background thread, which does not keep the process alive.
    /// </summary>
    public static class Background
    {
        /// <summary>
        /// onDone gets null after success or the exception the work threw. It runs on the
        /// synchronization context of the calling thread when there is one (the UI thread of a
        /// form), otherwise on the background thread.
        /// </summary>
        public static void Run(Action action, Action<Exception> onDone)
        {
            var context = SynchronizationContext.Current;
            var thread = new Thread(() =>
            {
                Exception error = null;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                if (onDone == null) return;
                if (context != null) context.Post(state => onDone(error), null);
                else onDone(error);
            })
            {
                IsBackground = true,
                Name = "Background"
            };
            thread.Start();
        }
    }
}
