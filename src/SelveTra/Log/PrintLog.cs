/*
 * Records print-related activity through one PrintLog instance that is created eagerly under the
 * startup folder. Every static method locks that instance, gets today's file and appends one entry
 * through BaseLog, discarding exceptions. Debug lines are written only when IsShowDebugLog is not
 * "0". Info, Warn and Error are written every time. LogException pairs an Excep message line with
 * the raw stack trace below it in the same file.
 */
using SelveTra.Config;
using System;
using System.Windows.Forms;

namespace SelveTra.Log
{
    public class PrintLog : BaseLog
    {
        #region 单例模式
        /// <summary>
        /// Because BaseLog appends the folder name, the effective directory is
        /// StartupPath\LctLog\PrintLog\PrintLog, with one file per day.
        /// </summary>
        private static PrintLog s_instance = new PrintLog(Application.StartupPath + "\\LctLog\\PrintLog");
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="rootPath"></param>
        public PrintLog(string rootPath) : base(rootPath, "PrintLog")
        {
        }
        #endregion

        public static void LogInfo(string content)
        {
            // The per-class lock stops two threads from appending to today's file at once through
            // PrintLog.
            lock (s_instance)
            {
                try
                {
                    
                      s_instance.WriteLine(s_instance.GetLogPath(), "Info ", content);
                    
                }
                catch { }
            }
        }

        public static void LogDebug(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // An exact "0" turns Debug off; null or any other value turns it on, and a
                    // throwing lookup silently drops the entry.
                    if (Config.Config.GetSetting("IsShowDebugLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Debug", content);
                }
                catch { }
            }
        }

        public static void LogWarning(string content)
        {
            lock (s_instance)
            {
                try
                {
                   
                      s_instance.WriteLine(s_instance.GetLogPath(), "Warn ", content);
                   
                }
                catch { }
            }
        }

        public static void LogError(string content)
        {
            lock (s_instance)
            {
                try
                {
                      s_instance.WriteLine(s_instance.GetLogPath(), "Error", content);
                }
                catch { }
            }
        }

        public static void LogException(Exception ex)
        {
            lock (s_instance)
            {
                try
                {
                    // Reading the path once keeps the message and trace in one file across
                    // midnight; a null exception means nothing is written.
                    var path = s_instance.GetLogPath();
                    s_instance.WriteLine(path, "Excep", ex.Message);
                    s_instance.WriteText(path, ex.StackTrace);
                }
                catch { }
            }
        }

        public static void LogText(string content)
        {
            lock (s_instance)
            {
                try
                {
                      s_instance.WriteText(s_instance.GetLogPath(), content);
                }
                catch { }
            }
        }
    }
}
