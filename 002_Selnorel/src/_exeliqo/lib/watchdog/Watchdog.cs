/*
 * Wraps a Stopwatch as a timer that callers feed back to zero while it keeps running. The
 * constructor only sets Enabled and does not start timing, so start, restart or feed must be
 * called first.
 */
using System.Diagnostics;

namespace _exeliqo.lib.watchdog
{
    public class Watchdog
    {
        Stopwatch sw = new Stopwatch();

        private bool _enabled = false;

        public Watchdog()
        {
            _enabled = true;
        }

        /// <summary>
        /// Enabled is only stored and returned here and does not start or stop the stopwatch.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public long ElapsedMilliseconds { get { return sw.ElapsedMilliseconds; } }



        /// <summary>
        /// Stops and zeroes the stopwatch, unlike feed, so start is needed before time is counted
        /// again.
        /// </summary>
        public void reset()
        {
            sw.Reset();
        }

        public void start()
        {
            sw.Start();
        }

        public void restart()
        {
            sw.Restart();
        }

        public void stop()
        {
            sw.Stop();
        }

        public void feed()
        {
            sw.Restart();
        }
    }
}
