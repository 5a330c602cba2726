// 代替 Enterprise Library Logging 的 Logger 与 LogEntry: 这里没有任何源提供 Enterprise Library.
// 每条日志追加为日志文件中的一行(时间, 级别, 优先级, 分类, 信息); 文件取自环境变量 GARRIFEN_LOG,
// 默认为程序目录下的 garrifen.log. 只有 src/ 调用的成员.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>
    /// 日志条目
    /// </summary>
    public class LogEntry
    {
        #region 私有属性
        private int _eventId;
        private string _message = string.Empty;
        private ICollection<string> _categories = new List<string>();
        private int _priority;
        private TraceEventType _severity = TraceEventType.Information;
        #endregion

        #region 公共属性
        /// <summary>
        /// 事件编号
        /// </summary>
        public int EventId
        {
            get { return _eventId; }
            set { _eventId = value; }
        }
        /// <summary>
        /// 日志信息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        /// <summary>
        /// 日志分类
        /// </summary>
        public ICollection<string> Categories
        {
            get { return _categories; }
        }
        /// <summary>
        /// 日志优先级
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        /// <summary>
        /// 日志级别
        /// </summary>
        public TraceEventType Severity
        {
            get { return _severity; }
            set { _severity = value; }
        }
        #endregion
    }

    /// <summary>
    /// 写日志
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// 把日志条目追加到日志文件
        /// </summary>
        /// <param name="log">日志条目</param>
        public static void Write(LogEntry log)
        {
            string file = Environment.GetEnvironmentVariable("GARRIFEN_LOG")
                ?? Path.Combine(AppContext.BaseDirectory, "garrifen.log");
            string line = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), log.Severity, log.Priority,
                string.Join(",", log.Categories), log.Message.Replace("\r", " ").Replace("\n", " "));
            lock (_lock)
            {
                File.AppendAllText(file, line + Environment.NewLine);
            }
        }
    }
}
