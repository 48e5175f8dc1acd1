using System;
using System.Text;

namespace VALMEBEX
{
    /// <summary>
    /// Pseudo-random numbers over System.Random. One instance is not safe for concurrent use;
    /// LockedRandomizer shares one behind a lock.
    /// </summary>
    public class Randomizer
    {
        private const string RandomStringCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        private Random _Random;

        public Randomizer()
        {
            _Random = new Random();
        }

        /// <summary>
        /// A non-negative value below int.MaxValue.
        /// </summary>
        public int Next()
        {
            return _Random.Next();
        }

        /// <summary>
        /// A value from 0 up to, but not including, maxValue.
        /// </summary>
        public int Next(int maxValue)
        {
            return _Random.Next(maxValue);
        }

        /// <summary>
        /// A value from minValue up to, but not including, maxValue.
        /// </summary>
        public int Next(int minValue, int maxValue)
        {
            return _Random.Next(minValue, maxValue);
        }

        public void NextBytes(byte[] buffer)
        {
            _Random.NextBytes(buffer);
        }

        /// <summary>
        /// A value in [0, 1).
        /// </summary>
        public double NextDouble()
        {
            return _Random.NextDouble();
        }

        /// <summary>
        /// size letters and digits, e.g. RandomString(4) may give "q7Zb".
        /// </summary>
        public string RandomString(int size)
        {
            StringBuilder sb = new StringBuilder(size);
            for (int i = 0; i < size; i++)
            {
                sb.Append(RandomStringCharacters[_Random.Next(RandomStringCharacters.Length)]);
            }
            return sb.ToString();
        }
    }
}
