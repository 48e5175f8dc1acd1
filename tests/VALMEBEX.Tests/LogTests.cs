/*
 * Tests for the VALMEBEX log facade and its providers. These tests set the process-wide
 * Log.Provider, so they run in a non-parallel collection and clear the provider in Dispose.
 * ListProvider records formatted lines and can be told to throw, which shows that logging swallows
 * provider failures. The tests also cover level thresholds, TextLogProvider's collected text and
 * callback, and DebugLogProvider output reaching trace listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xunit;

namespace VALMEBEX.Tests
{
    /// <summary>
    /// Tests that set the process-wide Log.Provider run one at a time.
    /// </summary>
    [CollectionDefinition("Log", DisableParallelization = true)]
    public class LogCollection { }

    [Collection("Log")]
    public class LogTests : IDisposable
    {
        public void Dispose() { Log.Provider = null; }

        /// <summary>
        /// A provider that keeps each written line in Lines. Throw makes every write fail.
        /// </summary>
        private class ListProvider : LogProvider
        {
            public readonly List<string> Lines = new List<string>();
            public bool Throw;

            public override void WriteLine(string text)
            {
                if (Throw) throw new InvalidOperationException("provider failed");
                Lines.Add(text);
            }

            /// <summary>
            /// Level prefixes are padded to a fixed width, so INFO gets an extra space and the line
            /// is "INFO  i".
            /// </summary>
            protected override void Log(LogLevel level, string message) { WriteLine(GetPrefixLevel(level) + " " + message); }
            protected override void Log(LogLevel level, string message, Exception ex) { WriteLine(GetPrefixLevel(level) + " " + message + " / " + ex.Message); }
        }

        [Fact]
        public void FacadeReachesProviderAndBareProviderLogsEveryLevel()
        {
            ListProvider provider = new ListProvider();
            Log.Provider = provider;
            Log.Debug("d");
            Log.Info("i");
            // With no Level set, even Debug is logged.
            Assert.Equal(new[] { "DEBUG d", "INFO  i" }, provider.Lines);
        }

        [Fact]
        public void LevelsFilterInOrder()
        {
            // Warning turns Info off but keeps Warn. Verbose lets Info through but not Debug.
            // Exception turns Error off while Fatal stays on.
            ListProvider provider = new ListProvider { Level = LogLevel.Warning };
            Assert.False(provider.IsInfoEnabled);
            Assert.True(provider.IsWarnEnabled);
            provider.Level = LogLevel.Verbose;
            Assert.False(provider.IsDebugEnabled);
            Assert.True(provider.IsInfoEnabled);
            provider.Level = LogLevel.Exception;
            Assert.False(provider.IsErrorEnabled);
            Assert.True(provider.IsFatalEnabled);
        }

        [Fact]
        public void FailingProviderNeverThrows()
        {
            Log.Provider = new ListProvider { Throw = true };
            Log.Error("lost", new Exception("x"));
            // The format string needs two arguments but gets one, and the failure is swallowed
            // like a provider throw.
            new ListProvider { Throw = true }.ErrorFormat("{0} {1}", "only one");
        }

        [Fact]
        public void TextProviderCollectsAtItsLevel()
        {
            TextLogProvider provider = new TextLogProvider();
            List<string> seen = new List<string>();
            // At the default level Info is dropped and Error is kept. The exception follows on a
            // new line as its type and message.
            provider.Info("dropped");
            provider.Error("kept", new Exception("boom"));
            // Assigning Callback hands it the text collected so far, in a single call.
            provider.Callback = seen.Add;
            Assert.Contains("ERROR", provider.Text);
            Assert.Contains("kept\nSystem.Exception: boom", provider.Text);
            Assert.DoesNotContain("dropped", provider.Text);
            Assert.Single(seen);
            provider.Callback = null;
            // With the callback cleared, new lines only go to Text.
            provider.Error("detached");
            Assert.Single(seen);
            // Clear returns the collected text and empties it.
            Assert.Equal(provider.Text, provider.Clear());
            Assert.Equal(string.Empty, provider.Text);
        }

        /// <summary>
        /// A listener that records only WriteLine calls.
        /// </summary>
        private class ListListener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { Lines.Add(message); }
        }

        [Fact]
        public void DebugProviderWritesToDebugOutput()
        {
            ListListener listener = new ListListener();
            // Debug output goes through the shared trace listeners, so this listener is removed in
            // finally to keep it from outliving the test.
            Trace.Listeners.Add(listener);
            try
            {
                new DebugLogProvider(LogLevel.Info).Warn("to the debugger");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // Only the start and end of the line are checked: "WARN " and the message.
            Assert.Contains(listener.Lines, (line) => line.StartsWith("WARN ") && line.EndsWith(" to the debugger"));
        }
    }
}
