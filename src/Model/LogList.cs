/*
 * Keeps the application's log entries in insertion order and stores them in _AppLogs.xml under the
 * data directory. Both public Add overloads build a Log and pass it to the private Add. That
 * method raises LogAdded and then drops the oldest entries past MaxNums, raising LogRemoved for
 * each one. The constructor loads the file at once. Add never saves, so callers decide when to
 * call Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DML2.Enums;
using DML2.IO.LogIO;

namespace DML2.Model
{
    /// <summary>
    /// <see cref="Log">Logのリストクラス</see>
    /// </summary>
    public class LogList
    {
        public class LogListEventArgs : EventArgs
        {
            public LogListEventArgs(Log log)
            {
                this.Log = log;
            }
            public Log Log { get; }
        }

        private readonly List<Log> logs;

        public string FileName { get; }
        /// <summary>
        /// The cap on kept entries, so the 10001st entry pushes out the oldest one.
        /// </summary>
        public int MaxNums => 10000; 

        public LogList(string dataDir)
        {
            this.logs = new List<Log>();
            this.FileName = System.IO.Path.Combine(dataDir, "_AppLogs.xml");

            this.Load();
        }

        //--------------------------------------------------------------------
        public Log Add(DateTime timestamp, LogType type, LogLevel lv, string text, string detail)
        {
            Log item = new Log(timestamp, type, lv, text, detail);
            return this.Add(item);
        }

        public Log Add(LogType type, LogLevel lv, string text, string detail)
        {
            Log item = new Log(type, lv, text, detail);
            return this.Add(item);
        }

        private Log Add(Log log)
        {
            this.logs.Add(log);
            // LogAdded fires before trimming. With 10000 entries, adding one raises LogAdded and
            // then LogRemoved for the first entry.
            this.OnLogAdded(log);

            while (this.logs.Count > this.MaxNums)
            {
                Log item = this.logs[0];
                this.logs.Remove(item);
                this.OnLogRemoved(item);
            }
            return log;
        }

        //--------------------------------------------------------------------
        public IEnumerable<Log> GetEnum()
        {
            // Returns the live list, not a copy.
            return this.logs;
        }

        public IEnumerable<Log> GetNewLogs()
        {
            // The filter is lazy: it runs when the result is enumerated, so it reflects the flags
            // at that time, not at the call.
            return this.logs.Where(x => x.IsNew);
        }

        public void ClearNewFlag()
        {
            // Each flag is cleared, and then a single NewFlagCleared event fires for the whole
            // list.
            foreach (var log in this.logs) { log.ClearNewFlag(); }
            OnNewFlagCleared();
        }

        //--------------------------------------------------------------------
        public event EventHandler<LogListEventArgs> LogAdded;
        protected void OnLogAdded(Log log)
        {
            LogAdded?.Invoke(this, new LogListEventArgs(log));
        }

        public event EventHandler<LogListEventArgs> LogRemoved;
        protected void OnLogRemoved(Log log)
        {
            LogRemoved?.Invoke(this, new LogListEventArgs(log));
        }

        public event EventHandler NewFlagCleared;
        protected void OnNewFlagCleared()
        {
            NewFlagCleared?.Invoke(this, EventArgs.Empty);
        }
        //--------------------------------------------------------------------
        public void Load()
        {
            var reader = new FileReader(this);

            reader.Read();
            // The read entries replace the list without raising LogAdded or LogRemoved and without
            // applying the MaxNums cap.
            this.logs.Clear();
            this.logs.AddRange(reader.ReadedItems);
        }

        public void Save()
        {
            var writer = new FileWriter(this);
            writer.Write();
        }
    }
}
