/*
 * Static facade over a single DVILog instance that is built when the type initializes. Each public
 * method locks that instance, gets today's file path and appends through BaseLog, discarding any
 * exception. Info, Warn and Error entries are written on every call. Debug entries are written
 * only when the IsShowDebugLog setting differs from "0". Text entries carry no time or level.
 * LogException records the message as an Excep line and places the stack trace beneath it.
 */
using SelveTra.Config;
using System;
using System.Windows.Forms;

namespace SelveTra.Log
{
    public class DVILog : BaseLog
    {
        #region 单例模式
        /// <summary>
        /// BaseLog appends the folder name again, so one file per day is written to
        /// StartupPath\LctLog\DVILog\DVILog.
        /// </summary>
        private static DVILog s_instance = new DVILog(Application.StartupPath + "\\LctLog\\DVILog");

        public DVILog(string rootPath) : base(rootPath, "DVILog")
        {
        }
        #endregion

        public static void LogInfo(string content)
        {
            // The lock serializes writers across threads so each call's lines stay together; it
            // does not coordinate with the other log classes.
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
                    // The setting is read on every Debug call; a null result counts as enabled,
                    // because only the exact string "0" suppresses the entry.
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
                   
                    // Both writes share one path so the stack trace always follows its message in
                    // the same day's file; a null exception fails here and is silently dropped.
                    string path = s_instance.GetLogPath();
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
