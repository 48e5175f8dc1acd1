using System;

namespace VALMEBEX
{
    /// <summary>
    /// Static entry point for logging. Every call goes through Provider, which is created on first
    /// use; LogProvider swallows its own failures, so logging never throws to the caller.
    /// </summary>
    public class Log
    {
        private static LogProvider _Provider;

        public static LogProvider Provider
        {
            get
            {
                if (_Provider == null)
                {
                    _Provider = GetDefault();
                }

                return _Provider;
            }
            // Assigning null restores the default instead of leaving Provider empty.
            set
            {
                if (value == null)
                {
                    value = GetDefault();
                }

                _Provider = value;
            }
        }

        /// <summary>
        /// The default discards every message until a real provider is assigned.
        /// </summary>
        private static LogProvider GetDefault()
        {
            return new NullLogProvider();
        }

        public static void Debug(string message) { Provider.Debug(message); }
        public static void Info(string message) { Provider.Info(message); }
        public static void Warn(string message) { Provider.Warn(message); }
        public static void Error(string message) { Provider.Error(message); }

        public static void Debug(string message, Exception ex) { Provider.Debug(message, ex); }
        public static void Error(string message, Exception ex) { Provider.Error(message, ex); }
    }
}
