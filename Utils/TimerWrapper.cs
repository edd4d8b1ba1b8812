/*
 * Raises the Tick event periodically with the state given to Start, on thread-pool threads, until
 * disposed.
 */
using System;
using System.Threading;

namespace Utils
{
    public interface ITimer : IDisposable
    {
        event Action<object> Tick;
        void Start(object state);
    }

    /// <summary>
    /// Периодический таймер поверх System.Threading.Timer.
    /// </summary>
    public class TimerWrapper : ITimer
    {
        private readonly int _periodMs;
        private Timer _timer;

        public TimerWrapper(int periodMs)
        {
            _periodMs = periodMs;
        }

        public event Action<object> Tick;

        public void Start(object state)
        {
            // The first tick comes after one period; the handler is copied to a local so that an
            // unsubscribe between the check and the call cannot cause a null invocation.
            _timer = new Timer(s => { var handler = Tick; if (handler != null) handler(s); }, state, _periodMs, _periodMs);
        }

        public void Dispose()
        {
            if (_timer != null) _timer.Dispose();
            _timer = null;
        }
    }
}
