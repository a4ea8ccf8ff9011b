/*
 * Logs screen-configuration activity through one LEDScreenConfigLog instance that is created
 * during static initialization under the application's startup folder. Every static method locks
 * that instance, resolves today's file and appends through BaseLog, and any exception is caught
 * and ignored. Debug entries pass through only when the IsShowDebugLog setting is not "0". Info,
 * Warn and Error are written unconditionally. LogException emits the message as an Excep line
 * followed by the raw stack trace.
 */
using SelveTra.Config;
using System;
using System.Windows.Forms;

namespace SelveTra.Log
{
    public class LEDScreenConfigLog : BaseLog
    {
        #region 单例模式
        /// <summary>
        /// Because the base class appends the folder name once more, the daily files are written to
        /// StartupPath\LctLog\LEDScreenConfigLog\LEDScreenConfigLog.
        /// </summary>
        private static LEDScreenConfigLog s_instance = new LEDScreenConfigLog(Application.StartupPath + "\\LctLog\\LEDScreenConfigLog");

        public LEDScreenConfigLog(string rootPath) : base(rootPath, "LEDScreenConfigLog")
        {
        }
        #endregion Methods

        public static void LogInfo(string content)
        {
            // The lock on the shared instance orders concurrent writers, so two threads never
            // append to today's file at the same moment through this class.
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
                    // The comparison is against the string "0" only: a null or any other value
                    // enables Debug output, and a lookup that throws discards the entry.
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
                   
                    // A single path serves both writes so the stack trace lands directly under its
                    // message even across midnight; a null exception makes ex.Message throw and
                    // nothing is logged.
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
