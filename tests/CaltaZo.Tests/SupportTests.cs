/*
 * Tests for the application log, the shared CommonHelper singleton, the certificate generator and
 * the bridge that forwards VALMEBEX log lines into the app log. Each logging test writes lines
 * tagged with a fresh id, reads the log text back, and checks what got through the level filter
 * and how it was formatted. CommonHelper.Instance and its Logger are shared across classes. The
 * FlushAndClose test closes that shared helper, and the IceLinkLogger test logs through its logger
 * as well.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xunit;

namespace CaltaZo.Tests
{
    public class AppLogTests
    {
        [Fact]
        public void WritesByLevelWithForcedLinesPropertiesAndExceptions()
        {
            // A unique id per run lets each assertion match only the lines written here, not older
            // text in the log.
            string id = Guid.NewGuid().ToString("N");
            AppLog log = new AppLog();
            // Writing before Init throws IOException, so Init must come first.
            Assert.Throws<IOException>(() => log.ForceLogMessage("before Init"));
            // Error is the threshold, so the Info message that follows is dropped until
            // SetLogLevel lowers it.
            log.Init(LogType.Error, false, false);

            log.LogMessage("Test.Info", id + " info", LogType.Info);
            log.LogMessage("Test.Error", id + " error", LogType.Error);
            // A forced line is written whatever the level and appears as " - " plus the text, with
            // no category.
            log.ForceLogMessage(id + " forced");
            // The properties object is written one member per "Name = value". Lists show their
            // type and values, and an empty list shows "(no values)".
            log.LogMessage("Test.Properties", id + " properties", LogType.Error, new { Name = "n", Ids = new List<int> { 1, 2 }, Tags = new List<string>() });
            try
            {
                // This builds a nested exception so that LogException writes the outer one, then
                // the inner one under "Inner exception of above exception", with stack traces.
                try { throw new ArgumentException("inner " + id); }
                catch (Exception inner) { throw new InvalidOperationException("outer " + id, inner); }
            }
            catch (Exception ex)
            {
                log.LogException(ex, "Test.Throw", "details " + id);
            }
            // Lowering the threshold to Info lets the next Info message through.
            log.SetLogLevel(LogType.Info);
            log.LogMessage("Test.Info", id + " info after", LogType.Info);

            string text = log.GetCurrentLogText();
            // The trailing semicolon keeps this from matching the later " info after" line, which
            // is meant to be present.
            Assert.DoesNotContain(id + " info;", text);
            Assert.Contains("[Error] - Test.Error; DETAILS: " + id + " error", text);
            Assert.Contains(" - " + id + " forced", text);
            Assert.Contains("Name = n", text);
            Assert.Contains("Ids = List<int>, Values: (1,2)", text);
            Assert.Contains("Tags = List<string>, Values: (no values)", text);
            Assert.Contains("[Exception] - outer " + id + "; DETAILS: Details: details " + id, text);
            Assert.Contains("Inner exception of above exception: inner " + id + "; DETAILS: Exception ", text);
            // The logged stack trace includes the source file and line of the throw.
            Assert.Contains("SupportTests.cs:line", text);
            Assert.Contains(id + " info after", text);

            // LogAssemblies appends a line that begins with "Assembly versions: ".
            log.LogAssemblies();
            Assert.Contains("Assembly versions: ", log.GetCurrentLogText());
        }

        [Fact]
        public void DeleteOldLogsRemovesOnlyOldLogFiles()
        {
            AppLog log = new AppLog();
            log.Init(LogType.Info, true, false);
            log.ForceLogMessage("keep this file");
            // This creates a log-named file beside the current log and back-dates its write time
            // 30 days, so DeleteOldLogs treats it as old and leaves the fresh current file.
            string old = Path.Combine(Path.GetDirectoryName(log.GetLogFile()), "19990101_TorreTroSample_Log.txt");
            File.WriteAllText(old, "old");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-30));

            log.DeleteOldLogs();
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(log.GetLogFile()));
            // Close releases the log file opened by Init.
            log.Close();
        }
    }

    public class CommonHelperTests
    {
        [Fact]
        public void CleansAndFormatsPhoneNumbers()
        {
            CommonHelper helper = CommonHelper.Instance;
            // Only digits are kept, so "+1 (555) 123-4567" becomes "15551234567". Null gives an
            // empty string.
            Assert.Equal("15551234567", helper.CleanPhoneNumber("+1 (555) 123-4567"));
            Assert.Equal(string.Empty, helper.CleanPhoneNumber(null));
            // Seven digits format as "555-1234" and ten digits as "(555) 123-4567". The
            // eleven-digit "+1" form comes back exactly as passed in.
            Assert.Equal("555-1234", helper.FormatPhoneNumber("555.1234"));
            Assert.Equal("(555) 123-4567", helper.FormatPhoneNumber("5551234567"));
            Assert.Equal("+1 555 123 4567", helper.FormatPhoneNumber("+1 555 123 4567"));
        }

        [Fact]
        public void ShowsDisplayTimesAndDates()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The invariant culture fixes the time and date patterns. The finally block restores
            // the caller's culture so other tests are unaffected.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                CommonHelper helper = CommonHelper.Instance;
                DateTime today = DateTime.Now.Date;
                // For today, GetDisplayTime shows the clock time and GetDisplayDate shows "Today".
                // Yesterday shows "Yesterday" in both, a few days back shows the weekday name, and
                // an older date shows the short date "3/5/24".
                Assert.Equal("3:05 PM", helper.GetDisplayTime(today.AddHours(15).AddMinutes(5)));
                Assert.Equal("Today", helper.GetDisplayDate(today.AddHours(1)));
                Assert.Equal("Yesterday", helper.GetDisplayTime(today.AddDays(-1)));
                Assert.Equal("Yesterday", helper.GetDisplayDate(today.AddDays(-1)));
                Assert.Equal(today.AddDays(-3).DayOfWeek.ToString(), helper.GetDisplayTime(today.AddDays(-3)));
                Assert.Equal(today.AddDays(-3).DayOfWeek.ToString(), helper.GetDisplayDate(today.AddDays(-3)));
                Assert.Equal("3/5/24", helper.GetDisplayTime(new DateTime(2024, 3, 5)));
                Assert.Equal("3/5/24", helper.GetDisplayDate(new DateTime(2024, 3, 5)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ReadsLogTypesVersionsAndDeletesFiles()
        {
            CommonHelper helper = CommonHelper.Instance;
            Assert.Equal(LogType.Exception, helper.GetLogTypeFromString("Exception"));
            // A lowercase "error" does not match a level name and yields Debug.
            Assert.Equal(LogType.Debug, helper.GetLogTypeFromString("error"));

            string version, buildDate;
            // The version has four dotted numbers and the build date ends in "-D".
            helper.GetVersionAndBuild(out version, out buildDate);
            Assert.Matches("^\\d+\\.\\d+\\.\\d+\\.\\d+$", version);
            Assert.EndsWith("-D", buildDate);
            // The IceLink version reported is the VALMEBEX assembly version. The Xamarin Forms
            // version is "Unavailable" in this test host.
            Assert.Equal(typeof(VALMEBEX.Log).Assembly.GetName().Version.ToString(), helper.GetIceLinkVersion());
            Assert.Equal("Unavailable", helper.GetXamarinFormsVersion());

            string folder = Path.GetTempPath();
            string name = Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(Path.Combine(folder, name), "x");
            // DeleteFile takes the folder and the file name separately.
            helper.DeleteFile(folder, name);
            Assert.False(File.Exists(Path.Combine(folder, name)));
        }

        [Fact]
        public void FlushAndCloseLeaveEveryLineWrittenInTheFile()
        {
            string id = Guid.NewGuid().ToString("N");
            AppLog logger = CommonHelper.Instance.Logger;
            logger.LogMessage("Test.Close", id, LogType.Exception);
            // FlushLog pushes the buffered lines to disk so the file can be read while the logger
            // stays open.
            logger.FlushLog();
            Assert.Contains(id, File.ReadAllText(logger.GetLogFile()));

            // Closing the helper writes its own closing line to the log before the logger shuts.
            CommonHelper.Instance.Close();
            string text = File.ReadAllText(logger.GetLogFile());
            Assert.Contains("Test.Close; DETAILS: " + id, text);
            Assert.Contains("CommonHelper.Close() - Closing the logger", text);
        }
    }

    public class CertGenTests
    {
        [Fact]
        public void MakesOneCertificateUntilCleaned()
        {
            // Certificate hands back the same instance until Clean. After Clean, a different
            // certificate is returned.
            CertGen.Init();
            FM.IceLink.Certificate first = CertGen.Certificate;
            Assert.NotNull(first);
            Assert.Same(first, CertGen.Certificate);
            CertGen.Clean();
            Assert.NotSame(first, CertGen.Certificate);
        }
    }

    public class IceLinkLoggerTests : IDisposable
    {
        /// <summary>
        /// Log.Provider is process-wide, so it is cleared so that later tests do not log through
        /// this bridge.
        /// </summary>
        public void Dispose() { VALMEBEX.Log.Provider = null; }

        [Fact]
        public void ForwardsVALMEBEXLinesIntoTheAppLogByLevel()
        {
            string id = Guid.NewGuid().ToString("N");
            AppLog appLog = CommonHelper.Instance.Logger;

            // At Error level the Info line is dropped. An error carrying an exception becomes an
            // [Exception] entry: the exception's message first, then the log text as details.
            VALMEBEX.Log.Provider = new IceLinkLogger(LogType.Error);
            VALMEBEX.Log.Info(id + " info");
            VALMEBEX.Log.Error(id + " error");
            VALMEBEX.Log.Error(id + " failed", new Exception("cause " + id));

            VALMEBEX.Log.Provider = new IceLinkLogger(LogType.Info);
            VALMEBEX.Log.Info(id + " info passes");

            // The logger the app log hands out with no level takes every message.
            VALMEBEX.Log.Provider = appLog.GetIceLinkLogger();
            VALMEBEX.Log.Error(id + " from the default logger");

            string text = appLog.GetCurrentLogText();
            // Each check includes a line ending so the kept " info passes" line does not count as
            // the dropped " info".
            Assert.DoesNotContain(id + " info\r", text);
            Assert.DoesNotContain(id + " info\n", text);
            Assert.Contains("IceLinkLogger.Log() [ERROR] - " + id + " error", text);
            Assert.Contains("[Exception] - cause " + id + "; DETAILS: Details: " + id + " failed", text);
            Assert.Contains(id + " info passes", text);
            Assert.Contains("IceLinkLogger.Log() [ERROR] - " + id + " from the default logger", text);
        }
    }
}
