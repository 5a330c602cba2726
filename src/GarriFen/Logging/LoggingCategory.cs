namespace GarriFen.Logging
{

    /// <summary>
    /// 日志分类
    /// </summary>
    public struct LoggingCategory
    {
        /// <summary>
        /// 一般
        /// </summary>
        public const string General = "General";

        /// <summary>
        /// 跟踪
        /// </summary>
        public const string Trace = "Trace";

    }

}
