/*
 * Provides a process-wide singleton, created lazily with double-checked locking, that owns the
 * shared AppLog and offers formatting and version helpers. The Logger property builds and
 * initializes the AppLog on first access. Close shuts the logger and clears the singleton, so the
 * next Instance access builds a new one. The other methods format phone numbers and relative
 * dates, map level names to LogType, and read version and link-time data from assemblies.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace CaltaZo
{
    public sealed class CommonHelper
    {
        #region Members

        private AppLog m_logger;

        /// <summary>
        /// Volatile, so the unlocked null check in Instance sees a fully built object.
        /// </summary>
        private static volatile CommonHelper instance;
        /// <summary>
        /// The same lock guards both singleton creation and logger creation.
        /// </summary>
        private static object syncRoot = new Object();

        #endregion

        #region Properties

        public AppLog Logger
        {
            get
            {
                // The logger is created on first use. It keeps its file open between writes and
                // throws on write failures. Logs older than seven days are pruned once per
                // creation. The lock lets only one thread create it.
                lock (syncRoot)
                {
                    if (m_logger == null)
                    {
                        m_logger = new AppLog();
                        // With level Exception, only entries whose LogType is at least Exception,
                        // plus forced messages, are written until SetLogLevel changes it.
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

        #endregion

        #region Constructors

        private CommonHelper()
        {   
        }

        public void Close()
        {
            // Logs first, which creates the logger if none exists yet. Close errors are swallowed,
            // and the singleton is cleared so the next access starts fresh.
            Instance.Logger.ForceLogMessage("CommonHelper.Close() - Closing the logger and clearing instance");
            try
            {
                if (m_logger != null)
                {
                    m_logger.Close();
                    m_logger = null;
                }
                instance = null;
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Keeps only the digits, so "(123) 456-7890" becomes "1234567890"; null gives an empty
        /// string.
        /// </summary>
        public string CleanPhoneNumber(string number)
        {
            if (number == null)
                return String.Empty;
            else
                return Regex.Replace(number, "[^0-9]", "");
        }

        /// <summary>
        /// Four to seven digits become "123-4567". Eight to ten digits become "(123) 456-7890", so
        /// "12345678" becomes "(123) 456-78". Any other count returns the input unchanged,
        /// including null.
        /// </summary>
        public string FormatPhoneNumber(string number)
        {
            string formattedPhone = CleanPhoneNumber(number);

            if (formattedPhone.Length <= 7 && formattedPhone.Length > 3)
            {
                return string.Format("{0}-{1}", formattedPhone.Substring(0, 3), formattedPhone.Substring(3, formattedPhone.Length - 3));
            }
            else if (formattedPhone.Length > 7 && formattedPhone.Length <= 10)
            {
                return string.Format("({0}) {1}-{2}", formattedPhone.Substring(0, 3), formattedPhone.Substring(3, 3), formattedPhone.Substring(6, formattedPhone.Length - 6));
            }

            return number;
        }

        /// <summary>
        /// A missing file is skipped; failures are logged, not thrown.
        /// </summary>
        public void DeleteFile(string path, string fileName)
        {
            try
            {
                string filePath = Path.Combine(path, fileName);
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch (Exception ex)
            {
                Instance.Logger.LogException(ex, "CommonHelper.DeleteFile()", "Could not delete file " + fileName + " in path " + path);
            }
        }

        /// <summary>
        /// Today shows the clock time, such as "3:05 PM". Yesterday shows "Yesterday". A date
        /// within the last six days shows the weekday name, and older dates show M/d/yy. A future
        /// date also falls into the weekday case.
        /// </summary>
        public string GetDisplayTime(DateTime callTime)
        {
            if (callTime.Date == DateTime.Now.Date)
                return callTime.ToString("h:mm tt");

            if (callTime.Date == DateTime.Now.Date.AddDays(-1))
                return "Yesterday";

            if (callTime.Date > DateTime.Now.Date.AddDays(-7))
            {
                return callTime.DayOfWeek.ToString();
            }

            return callTime.ToString("M/d/yy");
        }

        public string GetDisplayDate(DateTime callTime)
        {
            // Same rules as GetDisplayTime, except that today shows "Today".
            if (callTime.Date == DateTime.Now.Date)
                return "Today";

            if (callTime.Date == DateTime.Now.Date.AddDays(-1))
                return "Yesterday";

            if (callTime.Date > DateTime.Now.Date.AddDays(-7))
            {
                return callTime.DayOfWeek.ToString();
            }

            return callTime.ToString("M/d/yy");
        }

        public LogType GetLogTypeFromString(string logLevel)
        {
            // The match is case-sensitive; null or an unknown name falls through to Debug.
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
            }

            return LogType.Debug;
        }

        public void GetVersionAndBuild(out string version, out string buildDate)
        {
            // These defaults are what the caller gets if anything below fails.
            version = "0.0.0.0";
            buildDate = "(N/A)";

            try
            {
                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                if (thisAssembly != null)
                {
                    version = GetAssemblyVersion(thisAssembly);
                    DateTime linkTimestamp = Instance.RetrieveLinkerTimestamp(thisAssembly.Location);
                    buildDate = linkTimestamp.ToString("yyyyMMdd-HH:mm") + "-D";
                }
            }
            catch { }
        }

        public string GetIceLinkVersion()
        {
            // Reports the version of the assembly that contains VALMEBEX.Log.
            return GetAssemblyVersion(Assembly.GetAssembly(typeof(VALMEBEX.Log)));
        }

        public string GetXamarinFormsVersion()
        {
            // Returns "Unavailable" when the type cannot be resolved from its name.
            Type contentViewType = Type.GetType("Xamarin.Forms.ContentView");
            if (contentViewType == null)
                return "Unavailable";
            else
                return GetAssemblyVersion(Assembly.GetAssembly(contentViewType));
        }

        /// <summary>
        /// Reads the first 2048 bytes of the PE file. The 32-bit value at offset 60 gives where the
        /// PE header starts, and the link time is stored 8 bytes after that start as seconds since
        /// 1970. The result is shifted by the local UTC offset. An unreadable file gives
        /// default(DateTime).
        /// </summary>
        private DateTime RetrieveLinkerTimestamp(string filePath)
        {
            byte[] b = new byte[2048];
            System.IO.FileStream s = null;

            try
            {
                s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                s.Read(b, 0, 2048);
            }
            catch
            {
                return default(DateTime);
            }
            finally
            {
                if (s != null)
                    s.Close();
            }

            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
            DateTime linkTimeStamp = epoch.AddSeconds(BitConverter.ToInt32(b, BitConverter.ToInt32(b, 60) + 8));

            return linkTimeStamp.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(linkTimeStamp).TotalHours);
        }

        private string GetAssemblyVersion(Assembly assembly)
        {
            if (assembly == null)
                return "0.0.0.0";
            else
            {
                Version version = assembly.GetName().Version;
                if (version != null)
                    return version.ToString();
                else
                    return "0.0.0.0";
            }
        }

        #endregion
    }
}
