/*
 * Thin wrapper over System.Diagnostics.Stopwatch that exposes start, stop and the raw tick count;
 * it starts out stopped.
 */
using System.Diagnostics;

namespace VALMEBEX
{
    public class ManagedStopwatch
    {
        private Stopwatch Stopwatch;

        public ManagedStopwatch()
        {
            this.Stopwatch = new Stopwatch();
        }

        /// <summary>
        /// Ticks per second: ElapsedTicks / Frequency gives seconds, so 5,000,000 ticks at
        /// 10,000,000 is 0.5 s.
        /// </summary>
        public static long Frequency
        {
            get
            {
                return Stopwatch.Frequency;
            }
        }

        public long ElapsedTicks
        {
            get
            {
                return this.Stopwatch.ElapsedTicks;
            }
        }

        public void Start()
        {
            this.Stopwatch.Start();
        }

        public void Stop()
        {
            this.Stopwatch.Stop();
        }
    }
}
