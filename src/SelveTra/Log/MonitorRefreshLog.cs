/*
 * Static logger for monitor refresh entries, backed by one BaseLog instance rooted at
 * LctLog\MonitorRefreshLog under the application startup folder. Each method locks that instance,
 * so calls from different threads are written one at a time, and swallows any exception so callers
 * never see a logging failure. Info, Debug, Warn, Error and exception entries are written only
 * while the IsShowMonitorRefreshLog setting is anything other than "0"; LogText has no such check
 * and always attempts its write. Level tags passed to WriteLine are all five characters, "Info "
 * and "Warn " including a trailing space.
 */
using System;
using System.Windows.Forms;
using SelveTra.Config;

namespace SelveTra.Log
{
    public class MonitorRefreshLog : BaseLog
    {

        /// <summary>
        /// Created once by the static field initializer; the same object is the writer and the lock
        /// target for all static methods.
        /// </summary>
        private static MonitorRefreshLog s_instance = new MonitorRefreshLog(Application.StartupPath + "\\LctLog\\MonitorRefreshLog");

        public MonitorRefreshLog(string rootPath)
            : base(rootPath, "MonitorRefreshLog")
        {
        }

        /// <summary>
        /// 重写MonitorRefreshLog LogInfo函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogInfo(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // The setting is looked up on every call rather than cached here; if the
                    // lookup throws, the catch discards the entry.
                    if (Config.Config.GetSetting("IsShowMonitorRefreshLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Info ", content);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写MonitorRefreshLog LogDebug函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogDebug(string content)
        {
            lock (s_instance)
            {
                try
                {
                    if (Config.Config.GetSetting("IsShowMonitorRefreshLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Debug", content);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写MonitorRefreshLog LogWarning函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogWarning(string content)
        {
            lock (s_instance)
            {
                try
                {
                    if (Config.Config.GetSetting("IsShowMonitorRefreshLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Warn ", content);
                }
                catch
                {
                }

            }
        }


        /// <summary>
        /// 重写MonitorRefreshLog LogError函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogError(string content)
        {
            lock (s_instance)
            {
                try
                {
                    if (Config.Config.GetSetting("IsShowMonitorRefreshLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Error", content);
                }
                catch
                {
                }

            }

        }

        /// <summary>
        /// 重写MonitorRefreshLog LogException函数
        /// </summary>
        /// <param name="ex"></param>
        public static void LogException(Exception ex)
        {
            lock (s_instance)
            {
                try
                {
                    // When enabled, the message is written as an Excep line and the stack trace
                    // follows as raw text at the same path; a null ex fails at ex.Message and the
                    // catch discards it.
                    if (Config.Config.GetSetting("IsShowMonitorRefreshLog") != "0")
                    {
                        string logPath = s_instance.GetLogPath();

                        s_instance.WriteLine(logPath, "Excep", ex.Message);
                        s_instance.WriteText(logPath, ex.StackTrace);
                    }

                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写MonitorRefreshLog LogText函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogText(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // Writes through WriteText, so no level tag is passed.
                    s_instance.WriteText(s_instance.GetLogPath(), content);
                }
                catch
                {
                }

            }
        }
    }
}
