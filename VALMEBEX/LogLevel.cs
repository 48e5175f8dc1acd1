namespace VALMEBEX
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// 最低级别: a provider at None logs every message
        /// </summary>
        None = 0,

        /// <summary>
        /// Trace
        /// </summary>
        Trace,

        /// <summary>
        /// Debug
        /// </summary>
        Debug,

        /// <summary>
        /// Verbose
        /// </summary>
        Verbose,

        /// <summary>
        /// Content
        /// </summary>
        Content,

        /// <summary>
        /// Info
        /// </summary>
        Info,

        /// <summary>
        /// Warn
        /// </summary>
        Warn,

        /// <summary>
        /// Warning: Warn under another name
        /// </summary>
        Warning = Warn,

        /// <summary>
        /// Error
        /// </summary>
        Error,

        /// <summary>
        /// Exception
        /// </summary>
        Exception,

        /// <summary>
        /// Fatal
        /// </summary>
        Fatal
    }
}
