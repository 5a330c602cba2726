namespace GarriFen.Logging
{

    /// <summary>
    /// 日志的优先级
    /// </summary>
    public struct LoggingPriority
    {
        /// <summary>
        /// 最底的级别
        /// </summary>
        public const int Lowest = 0;

        /// <summary>
        /// 低级别
        /// </summary>
        public const int Low = 1;

        /// <summary>
        /// 一般
        /// </summary>
        public const int Normal = 2;

        /// <summary>
        /// 高
        /// </summary>
        public const int High = 3;

        /// <summary>
        /// 最高
        /// </summary>
        public const int Highest = 4;

    }

}
