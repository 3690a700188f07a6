using System;
using System.Threading;

namespace EvlaLia.Threads
{
    /// <summary>
    /// Runs Action on a thread-pool thread every TimeSpan while IsActive is set. The next run is
    /// scheduled only after the previous one has finished, so runs never overlap. The first run
    /// comes one TimeSpan after activation.
    /// </summary>
    public class BackgroundTimer : IDisposable
    {
        public Action Action;
        public TimeSpan TimeSpan;

        private Timer Timer;
        private bool _isActive;
        private bool Disposed;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                lock (this)
                {
                    if (Disposed || _isActive == value) return;
                    _isActive = value;
                    if (value)
                    {
                        if (Timer == null) Timer = new Timer(OnTimer, null, TimeSpan, Timeout.InfiniteTimeSpan);
                        else Timer.Change(TimeSpan, Timeout.InfiniteTimeSpan);
                    }
                    else if (Timer != null)
                    {
                        Timer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
            }
        }

        private void OnTimer(object state)
        {
            if (!_isActive) return;
            try
            {
                Action?.Invoke();
            }
            finally
            {
                lock (this)
                {
                    if (_isActive && !Disposed) Timer.Change(TimeSpan, Timeout.InfiniteTimeSpan);
                }
            }
        }

        /// <summary>
        /// Stops the timer for good; a run already under way is not interrupted.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                IsActive = false;
                Disposed = true;
                if (Timer != null) Timer.Dispose();
                Timer = null;
            }
        }
    }
}
