/*
 * Writes timestamped log lines to a per-day text file in the UWP app's local folder and copies
 * each line to the debug output. Init must run first: it fixes the file path and settings, and
 * each public logging method checks for it before writing. The private LogMessage overload is the
 * single write path: it filters by level, writes under a lock through a writer that
 * GetOpenedWriter opens lazily by blocking on an asynchronous storage open, flushes, and
 * optionally closes the file. CloseFile tears down writer and stream, so DeleteOldLogs,
 * GetCurrentLogText and Dispose release the file, and the next write reopens it for appending.
 */
using System;
using System.IO;
using System.Text;
using FM.IceLink;
using System.Reflection;
using System.Diagnostics;
using System.Threading.Tasks;
using FM.IceLink.WebRTC;
using Windows.Storage;
using sm = System.Runtime;
using System.Threading;
using System.Collections.Generic;

namespace CaltaZo
{
    /// <summary>
    /// Implements IDisposable with a finalizer as well; both paths end in CloseFile.
    /// </summary>
    public class AppLog : IDisposable
    {
        /// <summary>
        /// Signalled by FlushLogInternal when it finishes, whether or not the flush threw.
        /// </summary>
        private ManualResetEvent m_FlushLogMRE = new ManualResetEvent(false);
        /// <summary>
        /// Lets GetOpenedWriter block until OpenWriterInternal, running on the thread pool, has
        /// finished; it is Set in a finally block so that a failed open does not leave the caller
        /// waiting.
        /// </summary>
        private ManualResetEvent m_OpenWriterMRE = new ManualResetEvent(false);
        public AppLog()
        {
            m_threadLocker = new Object();
        }

        public void Init(LogType logLevel, bool keepFileOpen, bool supressExceptions)
        {
            // A second call is ignored, so the level, file mode and exception settings from the
            // first call stay in force; only SetLogLevel can change the level afterwards.
            if (m_initialized)
                return;

            m_supressExceptions = supressExceptions;
            m_disposed = false;
            m_keepFileOpen = keepFileOpen;
            m_logLevel = logLevel;
            m_initialized = true;
            string localFolderPath = ApplicationData.Current.LocalFolder.Path;
            // The date is taken once here, so a process that runs past midnight keeps writing to
            // the file named for the day Init ran; the suffix must match the search pattern in
            // DeleteOldLogs.
            string fileName = $"{DateTime.Now.ToString("yyyyMMdd")}_TorreTroSample_Log.txt";
            m_fullFileName = Path.Combine(localFolderPath, fileName);
        }
        ~AppLog()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // m_disposed makes a repeated Dispose skip closing the file again.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // dispose managed resources
                }

                // dispose unmanaged resources
                CloseFile();
            }

            m_disposed = true;
        }

        public void Close()
        {
            CloseFile();
        }

        /// <summary>
        /// Deletes log files whose last write time is more than the given number of days before
        /// now; with days = 7, a file last written eight days ago is deleted and one written six
        /// days ago is kept.
        /// </summary>
        public void DeleteOldLogs(int days)
        {
            CheckForInitialized();

            // Any failure silently ends the whole pass, so files after the one that failed are not
            // examined.
            try
            {
                // The current file is closed first so that it can be deleted if it is old; the
                // next logged message reopens it.
                CloseFile();

                string folderName = Path.GetDirectoryName(m_fullFileName);
                string[] allFiles = Directory.GetFiles(folderName, "*_TorreTroSample_Log.txt");
                foreach (string logFile in allFiles)
                {
                    FileInfo info = new FileInfo(logFile);
                    if (info.LastWriteTime < DateTime.Now.AddDays(-days))
                        info.Delete();
                }
            }
            catch
            {
                /* don't care */
            }
        }

        public void DeleteOldLogs()
        {
            DeleteOldLogs(7);
        }

        public void SetLogLevel(LogType logLevel)
        {
            m_logLevel = logLevel;
            // The change is logged at Info level, so it reaches the file only if Info passes the
            // new threshold; the level is stored before LogMessage checks initialization, which
            // throws if Init has not run.
            LogMessage("CommonHelper.SetLogLevel()", "New Log Level: " + logLevel.ToString(), LogType.Info);
        }

        public LogType GetLogLevel()
        {
            return m_logLevel;
        }

        /// <summary>
        /// Flushes asynchronously and always sets m_FlushLogMRE in finally, logging any error to
        /// debug output instead of throwing.
        /// </summary>
        private async Task FlushLogInternal()
        {
            try
            {
                StreamWriter writer = GetOpenedWriter();
                await writer.FlushAsync();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception : " + ex.Message);
            }
            finally
            {
                m_FlushLogMRE.Set();
            }
        }

        /// <summary>
        /// Flushes only when something was written since the last flush, as tracked by m_flushed.
        /// The lock is reentrant, so calls from LogMessage and DisposeWriter, which already hold
        /// it, do not block. Errors, including a failure to open the file, are swallowed.
        /// </summary>
        public void FlushLog()
        {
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
            catch
            {
                /* don't care */
            }
        }

        public string GetCurrentLogText()
        {
            // Closing flushes pending lines and releases the write handle before reading; the next
            // log call reopens the file for appending. A read failure returns a description
            // instead of throwing.
            CloseFile();
            try
            {
                return File.ReadAllText(@m_fullFileName);
            }
            catch (Exception ex)
            {
                return $"Could not load current log file {m_fullFileName}; ex - {ex.Message}";
            }

        }

        public string GetLogFile()
        {
            return m_fullFileName;
        }

        public void LogAssemblies()
        {

            string version;
            string buildDate;
            CommonHelper.Instance.GetVersionAndBuild(out version, out buildDate);
            string iceLinkVersion = CommonHelper.Instance.GetIceLinkVersion();
            string xamarinFormsVersion = CommonHelper.Instance.GetXamarinFormsVersion();

            ForceLogMessage($"Assembly versions: \r\n" +
                            $"      Version: {version}\r\n" +
                            $"      BuildDate: {buildDate}\r\n" +
                            $"      IceLink: {iceLinkVersion}\r\n" +
                            $"      Xamarin: {xamarinFormsVersion}");
        }

        public IceLinkLogger GetIceLinkLogger()
        {
            // One IceLinkLogger is created on first request and returned again on later calls.
            if (m_textFileLogger == null)
                m_textFileLogger = new IceLinkLogger();
            return m_textFileLogger;
        }

        public IceLinkLogger GetIceLinkLogger(LogType logLevel)
        {
            // An existing logger is kept and only has its level changed.
            if (m_textFileLogger == null)
                m_textFileLogger = new IceLinkLogger(logLevel);
            else
                m_textFileLogger.SetLogLevel(logLevel);
            return m_textFileLogger;
        }

        /// <summary>
        /// Written whatever the current level is; the line carries only the timestamp and the text,
        /// with no level or method name.
        /// </summary>
        public void ForceLogMessage(string message)
        {
            CheckForInitialized();
            LogMessage(LogType.Info, String.Empty, message, false, true);
        }

        public void ForceLogMessage(string message, object detailClass)
        {
            CheckForInitialized();
            string details = $"{message}\r\n{GetClassPublicProperties(detailClass)}";
            LogMessage(LogType.Info, String.Empty, details, false, true);
        }

        public void LogMessage(string callingMethod, LogType logLevel)
        {
            CheckForInitialized();
            LogMessage(logLevel, callingMethod, String.Empty, false, false);
        }

        public void LogMessage(string callingMethod, string details, LogType logLevel)
        {
            CheckForInitialized();
            LogMessage(logLevel, callingMethod, details, false, false);
        }

        public void LogMessage(string callingMethod, string details, LogType logLevel, object detailClass)
        {
            // The level is tested before the initialization check and the reflection dump, so a
            // filtered message costs no property reads and does not throw even before Init.
            if (!ShouldLog(logLevel))
                return;
            CheckForInitialized();
            details = $"{details}\r\n{GetClassPublicProperties(detailClass)}";
            LogMessage(logLevel, callingMethod, details, false, false);
        }


        /// <summary>
        /// This overload and the one taking detailClass both log the full stack trace.
        /// </summary>
        public void LogException(Exception exception, string callingMethod, string details)
        {
            LogException(exception, callingMethod, details, true);
        }

        public void LogException(Exception exception, string callingMethod, string details, object detailClass)
        {
            details = $"{details}\r\n{GetClassPublicProperties(detailClass)}";
            LogException(exception, callingMethod, details, true);
        }

        /// <summary>
        /// Logs at Exception level, putting the exception message in the calling-method slot and
        /// asking for a flush. For an exception that was never thrown, StackTrace is null: the
        /// full-trace path writes an empty trace, while the filtered path falls back to the text
        /// saying no source code call was found.
        /// </summary>
        public void LogException(Exception exception, string callingMethod, string details, bool logFullStackTrace)
        {
            CheckForInitialized();

            string sourceCodeLine = "";
            if (logFullStackTrace)
                sourceCodeLine = exception.StackTrace;                                                        // get whole stacktrace
            else
                sourceCodeLine = GetAllSoureCodeLines(callingMethod, exception.StackTrace);          // get only exception lines

            details = $"Details: {details}\r\n{sourceCodeLine}";
            LogMessage(LogType.Exception, exception.Message, details, true, false);
            // Only the first inner exception is logged, and its trace is always reduced to source
            // lines, whatever logFullStackTrace says.
            if (exception.InnerException != null)
            {
                Exception iex = exception.InnerException;
                string innerMessage = $"Inner exception of above exception: {iex.Message}";
                details = GetAllSoureCodeLines(callingMethod, iex.StackTrace);
                LogMessage(LogType.Exception, innerMessage, details, true, false);
            }
        }

        private bool ShouldLog(LogType logLevel)
        {
            // A message passes when its level is at or above the configured one, by the numeric
            // order of LogType.
            return (logLevel >= m_logLevel);
        }

        /// <summary>
        /// Single write path behind every public logging method; forceWrite bypasses the level
        /// filter, and all file access happens under m_threadLocker.
        /// </summary>
        private void LogMessage(LogType logLevel, string callingMethod, string details, bool forceFlush, bool forceWrite)
        {
            if (!ShouldLog(logLevel) && !forceWrite)
                return;

            lock (m_threadLocker)
            {
                try
                {
                    StreamWriter writer = GetOpenedWriter();
                    if (forceWrite)
                    {
                        // Forced lines, as from ForceLogMessage, carry only the timestamp and the
                        // details; the level and calling method are left out.
                        writer.WriteLine($"{DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ff")} - {details}");
                    }
                    else
                    {
                        // Null, empty or whitespace-only details give the short form: the
                        // timestamp, the level in brackets and the calling method, with no DETAILS
                        // part.
                        if (details == null || details.Trim() == String.Empty)
                        {
                            writer.WriteLine($"{DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ff")} - [{logLevel.ToString()}] - {callingMethod}");
                        }
                        else
                        {
                            writer.WriteLine($"{DateTime.Now.ToString("yyyyMMdd HH:mm:ss.ff")} - [{logLevel.ToString()}] - {callingMethod}; DETAILS: {details}");
                        }
                    }

                    // m_flushed is cleared so that FlushLog does not skip; since forceFlush is set
                    // just before the test, each message is flushed right after it is written,
                    // whatever the caller passed.
                    m_flushed = false;
                    forceFlush = true;
                    if (forceFlush)
                        FlushLog();
                    else
                        m_flushed = false;

                    // The debug copy omits the timestamp and uses the same short form when details
                    // are blank.
                    if (details != null && details.Trim() != String.Empty)
                        Debug.WriteLine($"{logLevel.ToString()} - {callingMethod}; DETAILS: {details}");
                    else
                        Debug.WriteLine($"{logLevel.ToString()} - {callingMethod}");
                }
                catch (Exception ex)
                {
                    // With suppression on, a write failure returns before the close step below, so
                    // the file is left as it was; otherwise it is rethrown as an IOException
                    // carrying only the original message text.
                    if (m_supressExceptions)
                        return;
                    throw new IOException($"Cannot log message.  (Log file: {m_fullFileName}) Exception: {ex.Message}");
                }

                try
                {
                    // When files are not kept open, each message opens, writes, flushes and closes
                    // the file, paying for a reopen on every line.
                    if (!m_keepFileOpen)
                        CloseFile();
                }
                catch (Exception ex)
                {
                    if (m_supressExceptions)
                        return;
                    throw new IOException($"Message was logged but file cannot be closed.  (Log file: {m_fullFileName}) Exception: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Opens or creates the log file and stores its write stream in m_stream; on failure
        /// m_stream keeps its previous value, and the event is set either way.
        /// </summary>
        private async Task OpenWriterInternal()
        {
            try
            {
                StorageFolder folder = ApplicationData.Current.LocalFolder;
                // With OpenIfExists, later opens on the same day append to the existing file
                // instead of replacing it. The folder takes the bare file name of m_fullFileName,
                // which Init placed in the app's LocalFolder.
                m_StorageFile = await folder.CreateFileAsync(Path.GetFileName(m_fullFileName), CreationCollisionOption.OpenIfExists);

                m_stream = await m_StorageFile.OpenStreamForWriteAsync();
                // The seek moves to the end so that new lines follow the existing content instead
                // of overwriting it from the start.
                m_stream.Seek(0, SeekOrigin.End);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception : " + ex.Message);
            }
            finally
            {
                m_OpenWriterMRE.Set();
            }

        }

        private StreamWriter GetOpenedWriter()
        {
            // Both writer and stream must exist for the cached writer to be reused; after
            // CloseFile both are null and the file is reopened.
            if (m_writer != null && m_stream != null)
                return m_writer;

            try
            {
                m_OpenWriterMRE.Reset();
                // Task.Run starts the asynchronous open on the thread pool, so its awaits do not
                // need to resume on the calling thread, which is blocked in WaitOne until the
                // event is set.
                Task.Run(() => OpenWriterInternal());
                m_OpenWriterMRE.WaitOne();

                // If the open failed, m_stream is still null, the StreamWriter constructor throws
                // ArgumentNullException, and the caller receives an IOException instead.
                m_writer = new StreamWriter(m_stream);
            }
            catch (Exception ex)
            {
                throw new IOException($"Cannot write open log file stream. (Log file: {m_fullFileName}) Exception: {ex.Message}");
            }

            return m_writer;
        }


        private StorageFile m_StorageFile;
        private Stream m_stream;
        private StreamWriter m_writer;
        /// <summary>
        /// Guards writer, stream and m_flushed; being static, it is shared by every AppLog and
        /// assigned again by each constructor.
        /// </summary>
        private static object m_threadLocker;
        private bool m_initialized = false;
        private bool m_supressExceptions;
        private bool m_keepFileOpen;
        private string m_fullFileName;
        private LogType m_logLevel = LogType.Info;
        /// <summary>
        /// True when nothing has been written since the last flush; it starts true so that FlushLog
        /// does nothing before the first write.
        /// </summary>
        private bool m_flushed = true;
        private bool m_disposed;

        private IceLinkLogger m_textFileLogger = null;

        /// <summary>
        /// The writer is disposed before the stream so that its buffered lines are flushed into a
        /// stream that is still open.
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
                // StreamWriter.Dispose in DisposeWriter already closes this stream by default;
                // disposing it again is tolerated, and an ObjectDisposedException still clears the
                // field.
                if (m_stream != null)
                {
                    m_stream.Dispose();
                    m_stream = null;
                }
            }
            catch (ObjectDisposedException)
            {
                m_stream = null;
            }
            catch (Exception ex)
            {
                throw new IOException($"Could not close log stream: {ex.Message}");
            }
        }

        private void DisposeWriter()
        {
            try
            {
                if (m_writer != null)
                {
                    // Pending lines are flushed before the writer is disposed; FlushLog swallows
                    // its own errors, so a failed flush does not stop the dispose.
                    FlushLog();
                    m_writer.Dispose();
                    m_writer = null;
                }
            }
            catch (ObjectDisposedException)
            {
                m_writer = null;
            }
            catch (Exception ex)
            {
                throw new IOException($"Could not close log writer: {ex.Message}");
            }
        }

        /// <summary>
        /// Lists each public instance property as "Name = value" on its own line; a null object
        /// gives an empty string.
        /// </summary>
        public string GetClassPublicProperties(object detailClass)
        {
            if (detailClass == null)
                return String.Empty;

            try
            {
                StringBuilder sb = new StringBuilder("");
                Type t = detailClass.GetType();
                PropertyInfo[] propinfos = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (PropertyInfo propinfo in propinfos)
                {
                    object value = propinfo.GetValue(detailClass, null);

                    // Lists of int, long or string are expanded element by element; for example, a
                    // List<int> property Ids holding 1 and 2 becomes "Ids = List<int>, Values:
                    // (1,2)". Other collections fall through to their plain string form.
                    if (value != null && ((value is List<int>) || (value is List<long>) || (value is List<string>)))
                    {
                        StringBuilder sbValues = new StringBuilder("");
                        sbValues.Append(propinfo.Name + " = List");
                        bool hasValues = false;

                        if (value is List<long>)
                        {
                            sbValues.Append("<long>, Values: (");
                            foreach (long l in value as List<long>)
                            {
                                hasValues = true;
                                sbValues.Append(l.ToString() + ",");
                            }
                        }
                        else if (value is List<int>)
                        {
                            sbValues.Append("<int>, Values: (");
                            foreach (int i in value as List<int>)
                            {
                                hasValues = true;
                                sbValues.Append(i.ToString() + ",");
                            }
                        }
                        else
                        {
                            sbValues.Append("<string>, Values: (");
                            foreach (string s in value as List<string>)
                            {
                                hasValues = true;
                                sbValues.Append(s + ",");
                            }
                        }

                        // Removes the trailing comma after the last element; for an empty list the
                        // last character is the opening parenthesis, so nothing is removed and "no
                        // values)" is appended.
                        if (sbValues[sbValues.Length - 1] == ',')
                            sbValues.Remove(sbValues.Length - 1, 1);

                        if (hasValues)
                            sbValues.Append(")");
                        else
                            sbValues.Append("no values)");

                        sb.AppendLine(sbValues.ToString());
                    }
                    else
                        sb.AppendLine(propinfo.Name + " = " + value);
                }
                return sb.ToString();

            }
            catch (Exception ex)
            {
                // Any getter that throws, or an indexer property, whose GetValue without index
                // arguments fails, replaces the whole dump with this text.
                return "<Class public properties not parsed.  Exception thrown during parsing: " + ex.Message + " >";
            }

        }

        protected void CheckForInitialized()
        {
            if (!m_initialized)
                throw new IOException("Class has not been initialized.  Cannot log message.");
        }

        /// <summary>
        /// Scans the trace from the last line upward and returns the first line containing ":line",
        /// which is the outermost frame with source information; a null or empty trace, or one
        /// without such a line, gives the fallback that names the method.
        /// </summary>
        protected string GetLastSourceCodeLine(string method, string stackTrace)
        {
            try
            {
                if (stackTrace != null && stackTrace != "")
                {
                    string[] allSrcCodeLines = stackTrace.Split(new char[] { '\n' });
                    for (int i = allSrcCodeLines.Length - 1; i >= 0; i--)
                    {
                        if (allSrcCodeLines[i] != null && allSrcCodeLines[i].Contains((":line")))
                            return $"Exception {allSrcCodeLines[i].Trim()}";
                    }
                }
            }
            catch
            {
                /* dont care */
            }

            return $"Exception in method {method} (no source code call in stack trace)";
        }

        /// <summary>
        /// Keeps every trace line that contains ":line", in order; for a trace with three frames
        /// where two have line numbers, the result is "Exception " followed by those two trimmed
        /// lines, each ending in CRLF. A null trace makes Split throw, which is caught, so the
        /// fallback text is returned.
        /// </summary>
        protected string GetAllSoureCodeLines(string method, string stackTrace)
        {
            List<string> aList = new List<string>();
            try
            {
                string[] allSrcCodeLines = stackTrace.Split(new char[] { '\n' });
                foreach (string scline in allSrcCodeLines)
                {
                    if (scline != null && scline.Contains((":line")))
                        aList.Add(scline.Trim());
                }
            }
            catch
            {
                /* dont care */
            }

            if (aList.Count > 0)
            {
                string result = "Exception ";
                foreach (string s in aList)
                {
                    result = result + s.Trim() + "\r\n";
                }
                return result;
            }

            return $"Exception in method {method} (no source code call in stack trace)";
        }

    }
}
