/*
 * Adapts the VALMEBEX LogProvider to the app's AppLog. Each message the library emits is checked
 * against the local threshold in m_logLevel and forwarded through CommonHelper.Instance.Logger.
 * SetLogLevel keeps that threshold and the base Level in step. Error-level output, exceptions and
 * WriteLine text are forwarded without filtering.
 */
using System;
using VALMEBEX;



namespace CaltaZo
{
    public class IceLinkLogger : LogProvider
    {
        /// <summary>
        /// This is the forwarding threshold and defaults to Error; the parameterless constructor
        /// leaves the base Level as LogProvider sets it.
        /// </summary>
        private LogType m_logLevel = LogType.Error;

        #region Constructors

        public IceLinkLogger()
        {
        }

        public IceLinkLogger(LogType logLevel)
        {
            SetLogLevel(logLevel);
        }

        #endregion  // Constructors

        public void SetLogLevel(LogType logLevel)
        {
            // The change is logged only when the level differs, but the switch below still runs.
            // So new IceLinkLogger(LogType.Error) sets the base Level to Error without writing a
            // message.
            if (m_logLevel != logLevel)
            {
                CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.SetLogLevel() - changing log level to " + logLevel);
                m_logLevel = logLevel;
            }

            switch (logLevel)
            {
                case LogType.Debug:
                    Level = VALMEBEX.LogLevel.Debug;
                    break;

                case LogType.Info:
                    Level = VALMEBEX.LogLevel.Info;
                    break;

                case LogType.Error:
                    Level = VALMEBEX.LogLevel.Error;
                    break;

                case LogType.Exception:
                    Level = VALMEBEX.LogLevel.Exception;
                    break;
            }
        }

        #region LogProvider Override Methods

        protected override void Log(VALMEBEX.LogLevel level, string message)
        {
            // Filtering relies on the ordering of LogType values. With m_logLevel at Info, Debug
            // messages are dropped, while Info, Warning and Trace pass under an [INFO] tag.
            switch (level)
            {
                case VALMEBEX.LogLevel.Debug:
                    if (m_logLevel <= LogType.Debug)
                        CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.Log() [DEBUG] -" + message);
                    break;

                case VALMEBEX.LogLevel.Info:
                case VALMEBEX.LogLevel.Warning:
                case VALMEBEX.LogLevel.Trace:
                    if (m_logLevel <= LogType.Info)
                        CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.Log() [INFO]  - " + message);
                    break;

                // Any other library level is forwarded whatever the threshold.
                default:
                    CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.Log() [ERROR] - " + message);
                    break;
            }
        }

        protected override void Log(VALMEBEX.LogLevel level, string message, Exception ex)
        {
            // Exceptions bypass the threshold and go straight to LogException.
            CommonHelper.Instance.Logger.LogException(ex, "IceLinkLogger.Log()", message);
        }

        public override void WriteLine(string text)
        {
            CommonHelper.Instance.Logger.ForceLogMessage("IceLinkLogger.WriteLine() - " + text);
        }

        #endregion
    }
}
