/*
 * Shares one Randomizer among all callers and wraps each call in a lock on a single object, so
 * concurrent threads never use it at the same time.
 */
namespace VALMEBEX
{
    public static class LockedRandomizer
    {
        /// <summary>
        /// Static and readonly, so it is created once with the type and never replaced.
        /// </summary>
        private static readonly Randomizer Randomizer = new Randomizer();
        private static readonly object RandomLock = new object();

        public static int Next()
        {
            lock (RandomLock)
            {
                return Randomizer.Next();
            }
        }

        /// <summary>
        /// Scales NextDouble by long.MaxValue and truncates toward zero: 0.5 yields about 4.6e18,
        /// and the range follows that of NextDouble.
        /// </summary>
        public static long NextLong()
        {
            lock (RandomLock)
            {
                return (long)(Randomizer.NextDouble() * long.MaxValue);
            }
        }

        public static int Next(int maxValue)
        {
            lock (RandomLock)
            {
                return Randomizer.Next(maxValue);
            }
        }

        public static int Next(int minValue, int maxValue)
        {
            lock (RandomLock)
            {
                return Randomizer.Next(minValue, maxValue);
            }
        }

        public static void NextBytes(byte[] buffer)
        {
            lock (RandomLock)
            {
                Randomizer.NextBytes(buffer);
            }
        }

        public static double NextDouble()
        {
            lock (RandomLock)
            {
                return Randomizer.NextDouble();
            }
        }

        /// <summary>
        /// The whole string is built while the lock is held, so a long string keeps other callers
        /// waiting until it is finished.
        /// </summary>
        public static string RandomString(int size)
        {
            lock (RandomLock)
            {
                return Randomizer.RandomString(size);
            }
        }
    }
}
