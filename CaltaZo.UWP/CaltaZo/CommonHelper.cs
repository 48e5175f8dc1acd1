/*
 * Provides one shared helper, reached through Instance, that lazily builds a single AppLog; the
 * rest of the code writes to that log through Instance.Logger. Besides logging, it strips and
 * formats phone numbers, turns call timestamps into short labels for call history, maps level
 * names to LogType, and reads assembly version strings. Close tears down both the logger and the
 * helper, so the next Instance or Logger access builds fresh ones. Failures in file deletion and
 * version lookup are logged or swallowed rather than thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Windows.Foundation;
using Windows.Storage;
using System.Diagnostics;





namespace CaltaZo
{
    public sealed class CommonHelper
    {
        /// <summary>
        /// Volatile so that the unlocked null check in Instance sees a fully constructed object
        /// written by another thread.
        /// </summary>
        private static volatile CommonHelper instance;
        /// <summary>
        /// One lock object guards both creation of the helper and lazy creation of the logger.
        /// </summary>
        private static object syncRoot = new Object();
        private AppLog m_logger = null;

        public AppLog Logger
        {
            get
            {
                // The logger is created lazily on first use, under the lock, so two threads
                // touching it first at the same moment share one.
                lock (syncRoot)
                {
                    if (m_logger == null)
                    {
                        // On first creation the log is initialized and old log files are deleted
                        // once; later reads return the same AppLog until Close clears it.
                        m_logger = new AppLog();
                        m_logger.Init(LogType.Exception, true, false);
                        m_logger.DeleteOldLogs();
                    }
                    return m_logger;
                }
            }
        }

        public static CommonHelper Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the helper exists,
                // and the inner check stops two threads that both saw null from each creating a
                // helper.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new CommonHelper();
                    }
                }
                return instance;
            }
        }

        #region Constructors

        private CommonHelper() {}

        #endregion Constructors

        public void Close()
        {
            // Logging through Instance.Logger creates a logger if none exists yet, so this message
            // is written even when no logger existed before.
            Instance.Logger.ForceLogMessage("CommonHelper.Close() - Closing the logger and clearing instance");

            try
            {
                if (m_logger != null)
                {
                    m_logger.Close();
                    m_logger = null;
                }
                // Clearing the shared instance means the next Instance access constructs a new
                // helper with no logger.
                instance = null;
            }
            catch (Exception)
            {
                // Couldn't log error
            }
        }

        public string CleanPhoneNumber(string number)
        {
            // Null yields an empty string instead of throwing; every non-digit character is
            // removed, so "(555) 123-4567" becomes "5551234567".
            if (number == null)
                return string.Empty;
            return Regex.Replace(number, "[^0-9]", "");
        }

        public string FormatPhoneNumber(string number)
        {
            // Worked cases: "555.1234" gives 7 digits and returns "555-1234"; "800 555 1212" gives
            // 10 digits and returns "(800) 555-1212"; "12345678" gives "(123) 456-78". With 3 or
            // fewer digits, or more than 10, the original input is returned unchanged, including
            // null.
            string digits = CleanPhoneNumber(number);
            if (digits.Length > 3 && digits.Length <= 7)
                return string.Format("{0}-{1}", digits.Substring(0, 3), digits.Substring(3, (digits.Length - 3)));
            else if (digits.Length > 7 && digits.Length <= 10)
                return string.Format("({0}) {1}-{2}", digits.Substring(0, 3), digits.Substring(3, 3), digits.Substring(6, (digits.Length - 6)));
            else
                return number;
        }

        public void DeleteFile(string path, string fileName)
        {
            try
            {
                string fullPath = Path.Combine(path, fileName);
                // A missing file is not treated as an error; any failure from building the path or
                // deleting the file is logged and not rethrown.
                if (File.Exists(fullPath))
                    File.Delete(fullPath);
            }
            catch (Exception ex)
            {
                Instance.Logger.LogException(ex, "CommonHelper.DeleteFile()", "Could not delete file " + fileName + " in path " + path);
            }
        }

        /// <summary>
        /// Compares calendar dates against today in local time. Today shows a clock time such as
        /// "3:05 PM", and the day before shows "Yesterday". Dates later than seven days ago show
        /// the weekday name, which covers two to six days back and also any future date. Anything
        /// older shows a short month/day/year date.
        /// </summary>
        public string GetDisplayTime(DateTime callTime)
        {
            // For use on call history page
            if (callTime.Date == DateTime.Now.Date)
                return callTime.ToString("h:mm tt");
            else if (callTime.Date == DateTime.Now.Date.AddDays(-1.0))
                return "Yesterday";
            else if (callTime.Date > DateTime.Now.Date.AddDays(-7.0))
                return callTime.DayOfWeek.ToString();
            else
                return callTime.ToString("M/d/yy");
        }

        /// <summary>
        /// Uses the same buckets as GetDisplayTime, except that today reads "Today" instead of a
        /// clock time.
        /// </summary>
        public string GetDisplayDate(DateTime callTime)
        {
            // For use on call history page
            if (callTime.Date == DateTime.Now.Date)
                return "Today";
            else if (callTime.Date == DateTime.Now.Date.AddDays(-1.0))
                return "Yesterday";
            else if (callTime.Date > DateTime.Now.Date.AddDays(-7.0))
                return callTime.DayOfWeek.ToString();
            else
                return callTime.ToString("M/d/yy");
        }

        public LogType GetLogTypeFromString(string logLevel)
        {
            // Matching is exact and case-sensitive, so null, "debug" or any other unrecognized
            // name falls back to Debug.
            switch (logLevel)
            {
                case "Debug":
                    return LogType.Debug;
                case "Info":
                    return LogType.Info;
                case "Error":
                    return LogType.Error;
                case "Exception":
                    return LogType.Exception;
                default:
                    return LogType.Debug;
            }
        }

        public void GetVersionAndBuild(out string version, out string buildDate)
        {
            // Defaults are set first so callers still get values if the lookup below throws,
            // because the catch discards the exception.
            version = "0.0.0.0";
            buildDate = "(N/A)";

            try
            {
                // The version is read from the assembly that contains this class.
                var app = typeof(CommonHelper).GetTypeInfo().Assembly;
                if (app != null)
                {
                    version = GetAssemblyVersion(app);
                    buildDate = DateTime.MinValue.ToString("yyyyMMdd-HH:mm") + "-D";
                }
            }
            catch
            {
            }
        }

        public string GetIceLinkVersion()
        {
            // Reports the version of the assembly that holds VALMEBEX.Log.
            return GetAssemblyVersion(typeof(VALMEBEX.Log).GetTypeInfo().Assembly);
        }

        public string GetXamarinFormsVersion()
        {
            Type type = Type.GetType("Xamarin.Forms.ContentView");

            // When the type cannot be resolved, a text marker is returned instead of a version
            // number.
            if (type == null)
                return "Unavailable";

            return GetAssemblyVersion(type.GetTypeInfo().Assembly);
        }

        private DateTime RetrieveLinkerTimestamp(string filePath)
        {
            byte[] array = new byte[2048];
            FileStream fileStream = null;
            DateTime result;
            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                fileStream.Read(array, 0, 2048);
            }
            catch
            {
                return default(DateTime);
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            }
            result = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(BitConverter.ToInt32(array, BitConverter.ToInt32(array, 60) + 8));
            result = result.AddHours(TimeZoneInfo.Local.BaseUtcOffset.TotalHours);
            return result;
        }

        private string GetAssemblyVersion(Assembly assembly)
        {
            if (assembly == null)
                return "0.0.0.0";

            Version version = assembly.GetName().Version;
            if (version != null)
                return version.ToString();
            else
                return "0.0.0.0";
        }
    }
}
