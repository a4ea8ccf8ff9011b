/*
 * General-purpose log that writes through one Log instance, created during type initialization,
 * into dated files under the startup folder. Every static method locks that instance, gets today's
 * path and appends one entry via BaseLog, swallowing any exception. Unlike several sibling logs,
 * Debug here is not gated by any setting, so every Debug call is written. LogException writes the
 * message line followed by the stack trace with no prefix.
 */
using System;
using System.Windows.Forms;

namespace SelveTra.Log
{
    public class Log : BaseLog
    {
        #region 单例模式
        /// <summary>
        /// The base constructor appends "Log" to this root, so files go to
        /// StartupPath\LctLog\Log\Log, one per day.
        /// </summary>
        private static Log s_instance = new Log(Application.StartupPath + "\\LctLog\\Log");

        public Log(string rootPath) : base(rootPath, "Log")
        {
        }
        #endregion

        public static void LogInfo(string content)
        {
            // Locking the single instance serializes concurrent callers of this class; the
            // retention sweep in BaseLog also runs under this lock.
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
                   
                    // Written on every call with no configuration check, so Debug volume here
                    // depends only on how often callers invoke it.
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
                    
                    // Both writes use the same path so the message and its trace stay together
                    // even if the date changes; a null ex aborts before anything is written.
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
