/*
 * Log provider that sends formatted lines to System.Diagnostics.Debug, with Warn as the default
 * level.
 */
using System;

namespace VALMEBEX
{
    public class DebugLogProvider : LogProvider
    {
        public DebugLogProvider()
            : this(LogLevel.Warn)
        {
        }

        public DebugLogProvider(LogLevel level)
        {
            this.Level = level;
        }

        public override void WriteLine(string text)
        {
            System.Diagnostics.Debug.WriteLine(text);
        }

        /// <summary>
        /// Folds the exception's ToString text, stack trace included, into the message and sends it
        /// through the two-argument Log, so the prefix is added only once.
        /// </summary>
        protected override void Log(LogLevel level, string message, Exception ex)
        {
            this.Log(level, $"{message}\n{ex}");
        }

        protected override void Log(LogLevel level, string message)
        {
            string text = $"{GetPrefix(level, true)} {message}";
            this.WriteLine(text);
        }
    }
}
