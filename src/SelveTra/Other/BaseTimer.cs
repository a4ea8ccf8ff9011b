/*
 * Wraps a System.Threading.Timer that calls the abstract Run on the thread pool, first after one
 * interval and then at each interval. Start on an existing timer only changes its timing. Stop
 * disables and disposes the timer.
 */
using System.Threading;

namespace SelveTra.Other
{
    public abstract class BaseTimer
    {
        private Timer _timer;

        private bool _isStopped = true;

        protected abstract void Run(object o);
        public bool IsStopped()
        {
            return _isStopped;
        }

        public void Start(int intervalSeconds)
        {
            if (_timer != null)
            {
                // Seconds are converted to milliseconds, so 5 gives a 5000 ms due time and period.
                _timer.Change(intervalSeconds * 1000, intervalSeconds * 1000);
            }
            else
            {
                _timer = new Timer(Run, null, intervalSeconds * 1000, intervalSeconds * 1000);
            }
            _isStopped = false;
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Change(-1, -1);
                _timer.Dispose();
                _timer = null;
            }
            _isStopped = true;
        }
    }
}
