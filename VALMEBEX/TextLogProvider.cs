using System;
using System.Text;

namespace VALMEBEX
{
    /// <summary>
    /// A log provider that keeps all the output in a text string.
    /// </summary>
    public class TextLogProvider : LogProvider
    {
        /// <summary>
        /// Defaults to Warn, so Debug and Info messages are not collected unless a lower level is
        /// passed.
        /// </summary>
        public TextLogProvider() : this(LogLevel.Warn)
        {
        }

        private StringBuilder _Text = new StringBuilder();
        private Object _TextLock = new Object();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="level">The level that determines which log messages are logged.</param>
        public TextLogProvider(LogLevel level)
        {
            Level = level;
        }

        public string Text
        {
            get
            {
                lock (_TextLock)
                {
                    return _Text.ToString();
                }
            }
        }

        private SingleAction<string> _Callback;
        public SingleAction<string> Callback
        {
            get
            {
                return _Callback;
            }
            set
            {
                // The text gathered so far is replayed once, under the same lock as WriteLine, so
                // no line is missed or delivered twice. The trailing newline is dropped to match
                // the per-line callback format. Setting null detaches the callback.
                lock (_TextLock)
                {
                    string initialText = _Text.ToString();
                    if (value != null && string.IsNullOrEmpty(initialText) == false)
                    {
                        if (initialText.EndsWith("\n"))
                        {
                            initialText = initialText.Substring(0, initialText.Length - 1);
                        }
                        value(initialText);
                    }
                    
                    _Callback = value;
                }
            }
        }

        /// <summary>
        /// Returns the text gathered so far and starts a fresh buffer. The callback is kept.
        /// </summary>
        public string Clear()
        {
            string previousText;

            lock (_TextLock)
            {
                previousText = _Text.ToString();
                _Text = new StringBuilder();
            }

            return previousText;
        }

        public override void WriteLine(string text)
        {
            lock (_TextLock)
            {
                // The callback runs inside the lock. A callback that writes to this log again on
                // another thread and waits for it would deadlock.
                _Text.Append(text + "\n");
                if (_Callback != null)
                {
                    _Callback(text);
                }
            }

        }

        protected override void Log(LogLevel level, string message, Exception ex)
        {
            // The exception text goes on the line after the message and is logged as part of the
            // same entry.
            Log(level, string.Format("{0}\n{1}", message, ex));
        }

        protected override void Log(LogLevel level, string message)
        {
            WriteLine(string.Format("{0} {1}", GetPrefix(level, true), message));
        }
    }
}
