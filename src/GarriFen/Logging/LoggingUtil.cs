/*
 * Wraps the Enterprise Library Logger with static Write overloads, each of which builds one
 * LogEntry with a fixed EventId of 100, a single category and the given priority. The overload
 * taking EmTraceEventType maps it to a TraceEventType and forwards to the overload that also sets
 * Severity. The overload taking only an int priority leaves Severity at LogEntry's default.
 */
namespace GarriFen.Logging
{
    using Microsoft.Practices.EnterpriseLibrary.Logging;
    using System.Diagnostics;

    public class LoggingUtil
    {
        /// <summary>
        /// 日志级别
        /// </summary>
        public enum EmTraceEventType
        {
            /// <summary>
            /// 信息
            /// </summary>
            TraceEventTypeInformation,
            /// <summary>
            /// 错误
            /// </summary>
            TraceEventTypeError
        }

        /// <summary>
        /// 根据类别与级别记录日志信息(一般优先级)
        /// </summary>
        /// <param name="message">日志信息</param>
        /// <param name="category">日志分类</param>
        /// <param name="eventtype">日志级别</param>
        public static void Write(string message, string category, EmTraceEventType eventtype)
        {
            // Error maps to TraceEventType.Error and any other value maps to Information, always
            // at LoggingPriority.Normal, which is 2.
            Write(message, category, LoggingPriority.Normal,
                eventtype == EmTraceEventType.TraceEventTypeError ? TraceEventType.Error : TraceEventType.Information);
        }

        /// <summary>
        /// 根据类别记录日志信息
        /// </summary>
        /// <param name="message">日志信息</param>
        /// <param name="category">日志分类</param>
        /// <param name="priority">日志优先级</param>
        public static void Write(string message, string category, int priority)
        {
            // Categories = { category } adds to the collection LogEntry already holds instead of
            // replacing it.
            Logger.Write(new LogEntry
            {
                EventId = 100,
                Message = message,
                Categories = { category },
                Priority = priority
            });
        }

        /// <summary>
        /// 根据类别记录日志信息
        /// </summary>
        /// <param name="message">日志信息</param>
        /// <param name="category">日志分类</param>
        /// <param name="priority">日志优先级</param>
        /// <param name="traceeventtype">日志级别</param>
        public static void Write(string message, string category, int priority, TraceEventType traceeventtype)
        {
            Logger.Write(new LogEntry
            {
                EventId = 100,
                Message = message,
                Categories = { category },
                Severity = traceeventtype,
                Priority = priority
            });
        }
    }
}
