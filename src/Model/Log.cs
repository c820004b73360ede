/*
 * Holds one application log entry: timestamp, type, level, text and detail, all fixed at
 * construction. Each entry starts with IsNew set, and ClearNewFlag is the only way to reset it.
 */
using System;
using DML2.Enums;

namespace DML2.Model
{
    /// <summary>
    /// データロガーアプリケーションで発生したイベントをログ記録する
    /// </summary>
    public class Log
    {
        public DateTime Timestamp { get; private set; }
        public LogType LogType { get; private set; }
        public LogLevel LogLevel { get; private set; }
        public string Text { get; private set; }
        public string Detail { get; private set; }
        public bool IsNew { get; private set; }

        public Log(DateTime timestamp, LogType type, LogLevel lv, string text, string detail)
        {
            this.Timestamp = timestamp;
            this.LogType = type;
            this.LogLevel = lv;
            this.Text = text;
            this.Detail = detail;
            this.IsNew = true;
        }
        /// <summary>
        /// Stamps the entry with the local clock through DateTime.Now.
        /// </summary>
        public Log(LogType type, LogLevel lv, string text, string detail):
            this(DateTime.Now, type, lv, text, detail)
        {
        }
        public void ClearNewFlag() { this.IsNew = false; }
    }
}
