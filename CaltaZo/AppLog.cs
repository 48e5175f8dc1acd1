/*
 * Writes timestamped lines to a per-day text file in the user's Documents folder, filters them by
 * a minimum LogType, and echoes each written line to the console. Init must run before logging,
 * because it sets the file path, level and flags, and the public logging methods call
 * CheckForInitialized, which throws an IOException until then. Every public overload ends in the
 * private LogMessage. That method takes the shared lock, opens the writer lazily through
 * GetOpenedWriter, and writes. It then either flushes or marks the log unflushed, and closes the
 * file after each write unless keepFileOpen was set. IceLinkLogger passes VALMEBEX.LogProvider
 * callbacks to the shared AppLog reached through CommonHelper.Instance.Logger.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.Diagnostics;


namespace CaltaZo
{
    /// <summary>
    /// Owns one append-mode file stream and writer pair, opened on demand and closed on Close,
    /// Dispose, DeleteOldLogs, GetCurrentLogText, or after every write when the file is not kept
    /// open.
    /// </summary>
    public class AppLog : IDisposable
    {
        #region MEMBERS

        /// <summary>
        /// The stream and the writer are opened together by GetOpenedWriter and cleared together by
        /// CloseFile; when both are non-null, the file counts as open.
        /// </summary>
        private FileStream              m_stream;
        private StreamWriter            m_writer;

        /// <summary>
        /// Guards the stream, writer and m_flushed. It is static and assigned by the constructor,
        /// and lock statements on it may nest, as CloseFile does inside LogMessage.
        /// </summary>
        private static Object           m_threadLocker;
        /// <summary>
        /// When true, the private LogMessage swallows failures to open, write or close instead of
        /// rethrowing them as IOException.
        /// </summary>
        private bool                    m_supressExceptions;
        /// <summary>
        /// When false, the private LogMessage closes the file after every message, so each write
        /// reopens it in append mode.
        /// </summary>
        private bool                    m_keepFileOpen;
        private string                  m_fullFileName;
        private bool                    m_disposed = false;
        private bool                    m_initialized = false;

        /// <summary>
        /// Minimum level a message needs to be written; ShouldLog compares it using LogType's
        /// numeric order.
        /// </summary>
        private LogType                 m_logLevel = LogType.Info;
        /// <summary>
        /// False after a write that was not flushed; FlushLog uses it to skip work when nothing is
        /// pending.
        /// </summary>
        private bool                    m_flushed = true;

        /// <summary>
        /// Created lazily by GetIceLinkLogger and reused on later calls.
        /// </summary>
        private IceLinkLogger           m_textFileLogger = null;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Only creates the lock object; Init must still be called before logging.
        /// </summary>
        public AppLog()
        {
            m_threadLocker = new Object();  
        }

        /// <summary>
        /// Runs once per instance, and later calls return without changing anything, so the level
        /// must be changed through SetLogLevel instead.
        /// </summary>
        public void Init(LogType logLevel, bool keepFileOpen, bool supressExceptions)
        {
            if (m_initialized)
                return;

            m_supressExceptions = supressExceptions;
            m_disposed = false;

            m_keepFileOpen = keepFileOpen;

            m_logLevel = logLevel;

            m_initialized = true;

            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The yyyyMMdd prefix is fixed when Init runs, so the process keeps writing to that
            // day's file even after midnight.
            string file = string.Format("{0}_TorreTroSample_Log.txt", DateTime.Now.ToString("yyyyMMdd"));
            
            m_fullFileName = System.IO.Path.Combine(folder, file);
        }

        ~AppLog()
        {
            // The finalizer takes the same close path as Dispose, closing the file if it is still
            // open.
            Dispose(false);
        }

        #endregion

        #region METHODS

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Only the first call closes the file; after that m_disposed stays true and later
            // calls do nothing.
            if (!m_disposed)
            {
                // Dispose of unmanaged resources
                CloseFile();
            }

           m_disposed = true;
        }

        /// <summary>
        /// Closes the file without marking the log disposed, so the next message reopens it through
        /// GetOpenedWriter.
        /// </summary>
        public void Close()
        {
            CloseFile();
        }

        /// <summary>
        /// Closes the current file first so that it is not held open while matching logs in the
        /// same folder are checked. A file is deleted when its LastWriteTime is earlier than now
        /// minus days; with days = 7, a file last written eight days ago is removed. A negative
        /// value puts the cutoff in the future and removes every match. All errors are swallowed,
        /// so a failure part-way leaves the remaining files in place.
        /// </summary>
        public void DeleteOldLogs(int days)
        {
            CheckForInitialized();

            try
            {
                CloseFile();

                string local = System.IO.Path.GetDirectoryName(m_fullFileName);
                string[] logFiles = System.IO.Directory.GetFiles(local, "*_TorreTroSample_Log.txt");
                foreach (string file in logFiles)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    if (fileInfo.LastWriteTime < DateTime.Now.AddDays(-days))
                        fileInfo.Delete();
                }
            }
            catch { }
        }

        public void DeleteOldLogs()
        {
            DeleteOldLogs(7);
        }

        /// <summary>
        /// The confirmation line is written at Info level, so it only appears if the new level lets
        /// Info messages through.
        /// </summary>
        public void SetLogLevel(LogType logLevel)
        {
            m_logLevel = logLevel;
            LogMessage("CommonHelper.SetLogLevel()", "New Log Level: " + logLevel, LogType.Info);
        }

        public LogType GetLogLevel()
        {
            return m_logLevel;
        }

        public void FlushLog()
        {
            // Errors are swallowed, so a failed flush leaves m_flushed false and a later call
            // tries again.
            try
            {
                lock (m_threadLocker)
                {
                    if (m_flushed)
                        return;

                    StreamWriter writer = GetOpenedWriter();
                    writer.Flush();

                    m_flushed = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Closing first flushes buffered text to disk and releases the file before it is read; the
        /// next message reopens it. Read errors come back as text rather than an exception.
        /// </summary>
        public string GetCurrentLogText()
        {
            CloseFile();

            try
            {
                return System.IO.File.ReadAllText(m_fullFileName);
            }
            catch (Exception ex)
            {
                return "Could not load current log file " + m_fullFileName + "; ex - " + ex.Message;
            }
        }

        public string GetLogFile()
        {
            return m_fullFileName;
        }

        public void LogAssemblies()
        {
            string buildDate = "";
            string appVersion = "";
            CommonHelper.Instance.GetVersionAndBuild(out appVersion, out buildDate);

            string icelinkVersion = CommonHelper.Instance.GetIceLinkVersion();
            string xamarinFormsVersion = CommonHelper.Instance.GetXamarinFormsVersion();
            // Uses ForceLogMessage, so the version block is written whatever the current level is.
            ForceLogMessage("Assembly versions: \r\n" +
                            "      Version: " + appVersion + "\r\n" +
                            "      BuildDate: " + buildDate + "\r\n" +
                            "      IceLink: " + icelinkVersion + "\r\n" +
                            "      Xamarin: " + xamarinFormsVersion);
        }

        /// <summary>
        /// The first call creates the logger at its default Error level; later calls return that
        /// same instance without changing its level.
        /// </summary>
        public IceLinkLogger GetIceLinkLogger()
        {
            if (m_textFileLogger == null)
                m_textFileLogger = new IceLinkLogger();

            return m_textFileLogger;
        }

        /// <summary>
        /// Creates the logger at the given level, or changes the level of the existing one.
        /// </summary>
        public IceLinkLogger GetIceLinkLogger(LogType logLevel)
        {
            if (m_textFileLogger == null)
                m_textFileLogger = new IceLinkLogger(logLevel);
            else
                m_textFileLogger.SetLogLevel(logLevel);

            return m_textFileLogger;
        }

        /// <summary>
        /// Logs the message.  If the file stream cannot be accessed then an 
        /// exception will occur.
        /// </summary>
        /// <param name="callingMethod">Log message that should be logged.  (REQUIRED)</param>
        public void LogMessage(string callingMethod, LogType logLevel)
        {
            CheckForInitialized();
            LogMessage(logLevel, callingMethod, String.Empty, false, false);
        }

        /// <summary>
        /// Logs the message, including some detailed message.  If the file stream cannot be accessed then an 
        /// exception will occur.
        /// </summary>
        /// <param name="callingMethod">Log message that should be logged.  (REQUIRED)</param>
        /// <param name="details">Details about log message that should be logged (OPTIONAL)</param>
        public void LogMessage(string callingMethod, string details, LogType logLevel)
        {
            CheckForInitialized();
            LogMessage(logLevel, callingMethod, details, false, false);
        }

        /// <summary>
        /// With forceWrite set, the level filter is bypassed, and the line holds only the timestamp
        /// and the message, without level or calling method.
        /// </summary>
        public void ForceLogMessage(string message)
        {
            CheckForInitialized();
            LogMessage(LogType.Info, string.Empty, message, false, true);
        }

        /// <summary>
        /// Logs the message regardless of the log level, followed by the public properties of the detail class.  If the file stream cannot be accessed then an 
        /// exception will occur.
        /// </summary>
        /// <param name="message">Log message that should be logged.  (REQUIRED)</param>
        public void ForceLogMessage(string message, object detailClass)
        {
            CheckForInitialized();

            string msg = message + "\r\n" + GetClassPublicProperties(detailClass);

            LogMessage(LogType.Info, string.Empty, msg, false, true);
        }

        /// <summary>
        /// The level check comes before CheckForInitialized, so a message that is filtered out
        /// returns silently, even before Init, and skips the reflection over detailClass.
        /// </summary>
        public void LogMessage(string callingMethod, string details, LogType logLevel, object detailClass)
        {
            if (!ShouldLog(logLevel))
                return;

            CheckForInitialized();

            string msg = details + "\r\n" + GetClassPublicProperties(detailClass);

            LogMessage(logLevel, callingMethod, msg, false, false);
        }

        public void LogException(Exception exception, string callingMethod, string details)
        {
            // Logs the full stack trace by default.
            LogException(exception, callingMethod, details, true);
        }

        public void LogException(Exception exception, string callingMethod, string details, object detailClass)
        {
            string msg = details + "\r\n" + GetClassPublicProperties(detailClass);
            LogException(exception, callingMethod, msg, true);
        }

        /// <summary>
        /// Logs an exception occurrence.
        /// </summary>
        /// <param name="exception">The exception occurrence (REQUIRED)</param>
        /// <param name="callingMethod">The method in which exception occured (REQUIRED)</param>
        /// <param name="details">the specific details about the exception to be logged.  Include any vars (OPTIONAL)></param>  
        /// <param name="logFullStackTrace">set to true to log the full stack trace, false to just log the source code lines of the stack trace (REQUIRED)</param>
        public void LogException(Exception exception, string callingMethod, string details, bool logFullStackTrace)
        {
            CheckForInitialized();

            string sourceCodeLine = "";
            // With false, only the frames that carry source locations are kept, through
            // GetAllSoureCodeLines.
            if (logFullStackTrace)
                sourceCodeLine = exception.StackTrace;
            else
                sourceCodeLine = GetAllSoureCodeLines(callingMethod, exception.StackTrace);

            details = string.Format("Details: {0}\r\n{1}", details, sourceCodeLine);

            // The exception's message goes into the callingMethod slot of the line. Exception
            // entries are flushed immediately, so they are on disk even if the file is kept open.
            LogMessage(LogType.Exception, exception.Message, details, true, false);

            // Only the immediate inner exception is logged. Its details always come from
            // GetAllSoureCodeLines, whatever logFullStackTrace says.
            if (exception.InnerException != null)
            {
                Exception innerException = exception.InnerException;
                string innerMessage = string.Format("Inner exception of above exception: {0}", innerException.Message);
                details = GetAllSoureCodeLines(callingMethod, innerException.StackTrace);
                LogMessage(LogType.Exception, innerMessage, details, true, false);
            }
        }
                
        #endregion

        #region Private

        private bool ShouldLog(LogType logLevel)
        {
            // A message is written when its level is at or above the configured minimum.
            return (logLevel >= m_logLevel);
        }

        /// <summary>
        /// Normal lines look like "timestamp - [Error] - X.Y()", with "; DETAILS: ..." added when
        /// details are not blank. Forced lines are "timestamp - details". Both use the yyyyMMdd
        /// HH:mm:ss.ff timestamp format.
        /// </summary>
        private void LogMessage(LogType logLevel, string callingMethod, string details, bool forceFlush, bool forceWrite)
        {
            if (!ShouldLog(logLevel) && !forceWrite)
                return;

            lock (m_threadLocker)
            {
                try
                {
                    // A failure to open is handled like a failure to write, so m_supressExceptions
                    // covers it too.
                    StreamWriter writer = GetOpenedWriter();

                    if (forceWrite)
                    {
                        writer.WriteLine(string.Format("{0} - {1}", DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ff"), details));
                    }
                    else
                    {
                        if (details == null || details.Trim() == String.Empty)
                        {
                            writer.WriteLine(string.Format("{0} - [{1}] - {2}", DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ff"), logLevel.ToString(), callingMethod));
                        }
                        else
                        {
                            writer.WriteLine(string.Format("{0} - [{1}] - {2}; DETAILS: {3}", DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ff"), logLevel.ToString(), callingMethod, details));
                        }
                    }

                    // Unflushed writes stay buffered until FlushLog, CloseFile or a later forced
                    // flush.
                    if (forceFlush)
                        writer.Flush();
                    else
                        m_flushed = false;

                    // The console echo happens only after the file write succeeded, because a
                    // write failure jumps to the catch block first.
                    if (details != null && details.Trim() != String.Empty)
                        Console.WriteLine(logLevel.ToString() + " - " + callingMethod + "; DETAILS: " + details);
                    else
                        Console.WriteLine(logLevel.ToString() + " - " + callingMethod);
                }
                catch (Exception ex)
                {
                    if (m_supressExceptions)
                        return;

                    throw new System.IO.IOException("Cannot log message.  (Log file: " + m_fullFileName + ") Exception: " + ex.Message);
                }

                // Closing has its own try block, so a close failure is reported separately from a
                // write failure, after the message was already written.
                try
                {
                    if (!m_keepFileOpen)
                        CloseFile();
                }
                catch (Exception ex)
                {
                    if (m_supressExceptions)
                        return;

                    throw new System.IO.IOException("Message was logged but file cannot be closed.  (Log file: " + m_fullFileName + ") Exception: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Callers hold m_threadLocker. FileMode.Append creates the file if it is missing and
        /// positions writes at its end.
        /// </summary>
        private StreamWriter GetOpenedWriter()
        {
            if (m_writer != null && m_stream != null)
                return m_writer;

            try
            {
                m_stream = new FileStream(m_fullFileName, FileMode.Append, FileAccess.Write);
                m_writer = new StreamWriter(m_stream);
            }
            catch (Exception ex)
            {
                throw new System.IO.IOException("Cannot write open log file stream. (Log file: " + m_fullFileName + ") Exception: " + ex.Message);
            }

            return m_writer;
        }

        /// <summary>
        /// The writer is disposed before the stream so that its buffered text is flushed into the
        /// stream before the stream closes.
        /// </summary>
        private void CloseFile()
        {
            lock (m_threadLocker)
            {
                DisposeWriter();
                DisposeStream();
            }
        }

        private void DisposeStream()
        {
            try
            {
                if (m_stream != null)
                {
                    m_stream.Close();
                    m_stream = null;
                }
            }
            catch (ObjectDisposedException) { m_stream = null; }
            catch (Exception ex)
            {
                throw new System.IO.IOException("Could not close log stream: " + ex.Message);
            }
        }

        /// <summary>
        /// An ObjectDisposedException means the writer is already closed, so only the field is
        /// cleared.
        /// </summary>
        private void DisposeWriter()
        {
            try
            {
                if (m_writer != null)
                {
                    m_writer.Flush();
                    m_writer.Close();
                    m_writer = null;
                }
            }
            catch (ObjectDisposedException) { m_writer = null; }
            catch (Exception ex)
            {
                throw new System.IO.IOException("Could not close log writer: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes one "Name = value" line per public instance property. Lists of int, long or
        /// string are expanded instead. For example, Ids holding 1 and 2 gives "Ids =
        /// List&lt;int&gt;, Values: (1,2)", and an empty list gives "Ids = List&lt;int&gt;, Values:
        /// (no values)", because the last character is then "(" and no comma is removed. If any
        /// getter throws, the whole result is replaced by a placeholder message.
        /// </summary>
        public string GetClassPublicProperties(Object detailClass)
        {
            if (detailClass == null)
                return string.Empty;

            try
            {
                StringBuilder builder = new StringBuilder();

                Type type = detailClass.GetType();
                PropertyInfo[] infos = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);

                foreach (PropertyInfo info in infos)
                {
                    object obj = info.GetValue(detailClass, null);

                    if (obj != null && (obj is List<int> || obj is List<long> || obj is List<string>))
                    {
                        StringBuilder sbValues = new StringBuilder();
                        sbValues.Append(info.Name + " = List");

                        bool hasValues = false;
                        if (obj is List<long>)
                        {
                            sbValues.Append("<long>, Values: (");
                            foreach (long i in (obj as List<long>))
                            {
                                hasValues = true;
                                sbValues.Append(i.ToString() + ",");
                            }
                        }
                        else if (obj is List<int>)
                        {
                            sbValues.Append("<int>, Values: (");
                            foreach (int i in (obj as List<int>))
                            {
                                hasValues = true;
                                sbValues.Append(i.ToString() + ",");
                            }
                        }
                        else
                        {
                            sbValues.Append("<string>, Values: (");
                            foreach (string s in (obj as List<string>))
                            {
                                hasValues = true;
                                sbValues.Append(s + ",");
                            }
                        }

                        //remove the final comma
                        if (sbValues[sbValues.Length - 1] == ',')
                            sbValues.Remove(sbValues.Length - 1, 1);

                        if (hasValues)
                            sbValues.Append(")");
                        else
                            sbValues.Append("no values)");

                        builder.AppendLine(sbValues.ToString());
                    }
                    else
                        builder.AppendLine(info.Name + " = " + obj);
                }

                return builder.ToString();
            }
            catch (Exception ex)
            {
                return "<Class public properties not parsed.  Exception thrown during parsing: " + ex.Message + " >";
            }
        }

        protected void CheckForInitialized()
        {
            // The logging methods call this before writing; an instance that was never initialized
            // has no file path.
            if (!m_initialized)
                throw new System.IO.IOException("Class has not been initialized.  Cannot log message.");
        }

        /// <summary>
        /// Scans the stack trace from its end and returns the last line that has a ":line" source
        /// location. A null or empty trace, or one with no such line, gives a fallback message
        /// naming the method.
        /// </summary>
        protected string GetLastSourceCodeLine(string method, string stackTrace)
        {
            try
            {
                if (stackTrace != null && stackTrace != "")
                {
                    string[] lines = stackTrace.Split('\n');
                    for (int i = lines.Length - 1; i >= 0; i--)
                    {
                        if (lines[i] != null && lines[i].Contains(":line"))
                            return string.Format("Exception {0}", lines[i].Trim());
                    }
                }
            }
            catch { }
            
            return string.Format("Exception in method {0} (no source code call in stack trace)", method);
        }

        /// <summary>
        /// Collects every stack trace line containing ":line" and returns them after the prefix
        /// "Exception ", ending each with CRLF. A null trace makes Split throw, which is caught, so
        /// the fallback message naming the method is returned.
        /// </summary>
        protected string GetAllSoureCodeLines(string method, string stackTrace)
        {
            List<string> sourceLines = new List<string>();

            try
            {
                string[] lines = stackTrace.Split('\n');
                foreach (string line in lines)
                {
                    if (line != null && line.Contains(":line"))
                        sourceLines.Add(line.Trim());
                }
            }
            catch { }

            if (sourceLines.Count > 0)
            {
                string allLines = "Exception ";
                foreach (string line in sourceLines)
                {
                    allLines = allLines + line.Trim() + "\r\n";
                }
                return allLines;
            }

            return string.Format("Exception in method {0} (no source code call in stack trace)", method);
        }
        #endregion
    }

    /// <summary>
    /// Passes VALMEBEX.LogProvider output to the shared AppLog. Every write goes through
    /// ForceLogMessage or LogException, so AppLog's own level does not filter it; only this class's
    /// m_logLevel does.
    /// </summary>
    public class IceLinkLogger : VALMEBEX.LogProvider
    {
        #region Members

        /// <summary>
        /// Defaults to Error; the parameterless constructor leaves it, and the base Level,
        /// unchanged.
        /// </summary>
        private LogType m_logLevel = LogType.Error;

        #endregion

        #region Constructors

        public IceLinkLogger()
        {
            
        }

        public IceLinkLogger(LogType logLevel)
        {
            SetLogLevel(logLevel);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Logs a line only when the level actually changes, and does so before storing it. The
        /// provider's Level is then mapped to the matching value; any other LogType leaves Level as
        /// it was.
        /// </summary>
        public void SetLogLevel(LogType logLevel)
        {
            if (m_logLevel != logLevel)
            {
                CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.SetLogLevel() - changing log level to " + logLevel);
                m_logLevel = logLevel;
            }

            switch (logLevel)
            {
                case LogType.Debug:
                    Level = VALMEBEX.LogLevel.Trace;
                    break;
                case LogType.Info:
                    Level = VALMEBEX.LogLevel.Verbose;
                    break;
                case LogType.Error:
                    Level = VALMEBEX.LogLevel.Error;
                    break;
                case LogType.Exception:
                    Level = VALMEBEX.LogLevel.Exception;
                    break;
                default:
                    break;

            }

        }

        /// <summary>
        /// Trace messages are written only when m_logLevel is at or below Debug. Verbose, Warning
        /// and Content are written only when it is at or below Info. Every other level is always
        /// written. With m_logLevel Error, for example, a Warning is dropped.
        /// </summary>
        protected override void Log(VALMEBEX.LogLevel level, string message)
        {
            switch (level)
            {
                case VALMEBEX.LogLevel.Trace:
                    if (!(LogType.Debug < m_logLevel))
                        CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.Log() [DEBUG] -" + message);
                    break;
                case VALMEBEX.LogLevel.Verbose:
                case VALMEBEX.LogLevel.Warning:
                case VALMEBEX.LogLevel.Content:
                    if (!(LogType.Info < m_logLevel))
                        CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.Log() [INFO]  - " + message);
                    break;
                default:
                    CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.Log() [ERROR] - " + message);
                    break;
            }
        }

        protected override void Log(VALMEBEX.LogLevel level, string message, Exception ex)
        {
            // Exceptions are always logged, with the full stack trace that the three-argument
            // LogException uses.
            CommonHelper.Instance.Logger.LogException(ex, "IceLinkLogger.Log()", message);
        }

        public override void WriteLine(string text)
        {
            // Raw text is always written, with no level check.
            CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.WriteLine() - " + text);
        }

        #endregion
    }
}
