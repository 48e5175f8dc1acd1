/*
 * Log provider that writes to the console and, like DebugLogProvider, defaults to level Warn.
 */
using System;

namespace VALMEBEX
{
    public class NSLogProvider : LogProvider
    {
        public NSLogProvider()
            : this(LogLevel.Warn)
        {
        }

        public NSLogProvider(LogLevel level)
        {
            this.Level = level;
        }

        public override void WriteLine(string text)
        {
            // Adds a newline before Console.WriteLine adds its own, so a blank line follows each
            // entry.
            Console.WriteLine($"{text}\n");
        }

        protected override void Log(LogLevel level, string message)
        {
            this.WriteLine($"{GetPrefixLevel(level)} {message}");
        }

        /// <summary>
        /// Appends only ex.Message, without the stack trace.
        /// </summary>
        protected override void Log(LogLevel level, string message, Exception ex)
        {
            this.Log(level, $"{message}\n{ex.Message}");
        }
    }
}
