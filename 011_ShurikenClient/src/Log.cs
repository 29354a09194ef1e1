/*
 * Collects log entries at or above a minimum level into an observable list on the dispatcher's
 * thread, and can mirror each entry to a text file. AddLog filters by level, re-posts itself to
 * the dispatcher when called from another thread, appends a timestamped entry to Logs, writes it
 * to the open file if any, then trims old entries. StartLiveLog and StopLiveLog manage the writer
 * that AddLog checks for null.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;

namespace ShurikenClient
{
    /// <summary>
    /// ログ
    /// </summary>
    public class Log
    {
        /// <summary>
        /// When Logs grows past this count, the oldest entries are removed in one batch down to
        /// MAX_LOGS minus PURGE_LOGS.
        /// </summary>
        const int MAX_LOGS = 5000;
        const int PURGE_LOGS = 1000;

        readonly LogLevel FilterLevel;
        readonly Dispatcher Dispatcher;

        public readonly ObservableCollection<LogMessage> Logs;

        /// <summary>
        /// Null when no live log file is open, and AddLog then skips file output.
        /// </summary>
        StreamWriter LogFileWriter;

        public Log(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
            Logs = new ObservableCollection<LogMessage>();

            FilterLevel = LogLevel.Info;
        }

        public Log(Dispatcher dispatcher, int filter)
        {
            Dispatcher = dispatcher;
            Logs = new ObservableCollection<LogMessage>();

            // Maps the number to a minimum level: 0 or below is Debug, 1 is Verbose, 2 is Info, 3
            // is Warning, and 4 or above is Error.
            if (filter <= 0)
            {
                FilterLevel = LogLevel.Debug;
            }
            else if (filter <= 1)
            {
                FilterLevel = LogLevel.Verbose;
            }
            else if (filter <= 2)
            {
                FilterLevel = LogLevel.Info;
            }
            else if (filter <= 3)
            {
                FilterLevel = LogLevel.Warning;
            }
            else
            {
                FilterLevel = LogLevel.Error;
            }
        }

        public void StartLiveLog(string filepath)
        {
            // Closes any open file first so only one writer is held. If creation fails, the writer
            // stays null and entries are kept in memory only.
            StopLiveLog();
            try
            {
                LogFileWriter = File.CreateText(filepath);
            }
            catch
            {
                // logのために握りつぶす
            }
        }

        public void StopLiveLog()
        {
            if (LogFileWriter != null)
            {
                LogFileWriter.Close();
                LogFileWriter.Dispose();
                LogFileWriter = null;
            }
        }

        public void AddLog(LogLevel level, string tag, string message)
        {
            // Relies on the enum's declaration order, with Debug lowest and Error highest.
            if (level < FilterLevel)
            {
                return;
            }

            // The call is queued asynchronously, so the entry may appear after this method
            // returns.
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                        (System.Action)(() =>
                        {
                            AddLog(level, tag, message);
                        })
                        );
                return;
            }

            string strLevel;
            switch (level)
            {
                case LogLevel.Debug:
                    strLevel = "D";
                    break;
                case LogLevel.Verbose:
                    strLevel = "V";
                    break;
                case LogLevel.Info:
                    strLevel = "I";
                    break;
                case LogLevel.Warning:
                    strLevel = "W";
                    break;
                case LogLevel.Error:
                default:
                    strLevel = "E";
                    break;
            }

            var logMessage = new LogMessage();
            logMessage.Time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            logMessage.Level = strLevel;
            logMessage.Tag = tag;
            logMessage.Message = message;

            Logs.Add(logMessage);
            if (LogFileWriter != null)
            {
                try
                {
                    LogFileWriter.WriteLine("[{0}][{1}][{2}] {3}", logMessage.Time, logMessage.Level, logMessage.Tag, logMessage.Message);
                    LogFileWriter.Flush();
                }
                catch
                {
                    // logのために握りつぶす
                }
            }

            // Example: adding the 5001st entry removes the 1001 oldest entries, which leaves 4000.
            if (Logs.Count > MAX_LOGS)
            {
                while (Logs.Count > MAX_LOGS - PURGE_LOGS)
                {
                    Logs.RemoveAt(0);
                }
            }
        }

        public class LogMessage
        {
            public string Time { get; set; }
            public string Level { get; set; }
            public string Tag { get; set; }
            public string Message { get; set; }
        }

        public enum LogLevel
        {
            Debug,
            Verbose,
            Info,
            Warning,
            Error
        }
    }
}
