namespace VALMEBEX
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Debug
        /// </summary>
        Debug = 1,

        /// <summary>
        /// Info
        /// </summary>
        Info,

        /// <summary>
        /// Warn
        /// </summary>
        Warn,

        /// <summary>
        /// Error
        /// </summary>
        Error,

        /// <summary>
        /// Fatal
        /// </summary>
        Fatal,

        /// <summary>
        /// 不打印日志
        /// </summary>
        None
    }
}
