/*
 * Log provider that writes each line to standard output and defaults to the Warn level. A message
 * that has an exception is first joined with it, then takes the same prefix-and-write path as a
 * plain message.
 */
using System;

namespace VALMEBEX
{
    public class ConsoleLogProvider : LogProvider
    {
        public ConsoleLogProvider()
            : this(LogLevel.Warn)
        { }

        public ConsoleLogProvider(LogLevel level)
        {
            Level = level;
        }

        public override void WriteLine(string text)
        {
            Console.WriteLine(text);
        }

        protected override void Log(LogLevel level, string message, Exception ex)
        {
            // The exception is formatted with ToString, so its type, message and stack trace
            // follow the message on a new line.
            Log(level, string.Format("{0}\n{1}", message, ex));
        }

        protected override void Log(LogLevel level, string message)
        {
            var text = string.Format("{0} {1}", GetPrefix(level, true), message);
            WriteLine(text);
        }
    }
}
