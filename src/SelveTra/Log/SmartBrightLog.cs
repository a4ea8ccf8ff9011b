/*
 * Static logger for smart brightness entries that writes through one BaseLog instance rooted at
 * LctLog\SmartBrightLog in the application startup folder. Each method locks that shared instance
 * so writes from several threads do not interleave, and catches every exception so a logging
 * failure never reaches the caller. Info, Debug, Warn, Error and exception entries are written
 * only while the IsShowSmartBrightLog setting is anything other than "0", whereas LogText always
 * attempts its write. Entries go through WriteLine with a five-character level tag, and raw text
 * through WriteText.
 */
using System;
using System.Windows.Forms;
using SelveTra.Config;

namespace SelveTra.Log
{
    public class SmartBrightLog : BaseLog
    {

        /// <summary>
        /// Built once by the static field initializer from Application.StartupPath and used both
        /// for writing and as the lock object.
        /// </summary>
        private static SmartBrightLog s_instance = new SmartBrightLog(Application.StartupPath + "\\LctLog\\SmartBrightLog");

        public SmartBrightLog(string rootPath)
            : base(rootPath, "SmartBrightLog")
        {
        }

        /// <summary>
        /// 重写SmartBrightLog LogInfo函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogInfo(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // Any value of IsShowSmartBrightLog except exactly "0" lets the entry through;
                    // the setting is read on every call and a failing read drops the entry
                    // silently.
                    if (Config.Config.GetSetting("IsShowSmartBrightLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Info ", content);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写SmartBrightLog LogDebug函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogDebug(string content)
        {
            lock (s_instance)
            {
                try
                {
                    if (Config.Config.GetSetting("IsShowSmartBrightLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Debug", content);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写SmartBrightLog LogWarning函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogWarning(string content)
        {
            lock (s_instance)
            {
                try
                {
                    if (Config.Config.GetSetting("IsShowSmartBrightLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Warn ", content);
                }
                catch
                {
                }

            }
        }


        /// <summary>
        /// 重写SmartBrightLog LogError函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogError(string content)
        {
            lock (s_instance)
            {
                try
                {
                    if (Config.Config.GetSetting("IsShowSmartBrightLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Error", content);
                }
                catch
                {
                }

            }

        }

        /// <summary>
        /// 重写SmartBrightLog LogException函数
        /// </summary>
        /// <param name="ex"></param>
        public static void LogException(Exception ex)
        {
            lock (s_instance)
            {
                try
                {
                    // Inside the check, the path is fetched once so the Excep line and the stack
                    // trace land at the same path; a null ex throws at ex.Message and is
                    // swallowed.
                    if (Config.Config.GetSetting("IsShowSmartBrightLog") != "0")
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
        /// 重写SmartBrightLog LogText函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogText(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // No level tag is passed here; the content goes straight to WriteText.
                    s_instance.WriteText(s_instance.GetLogPath(), content);
                }
                catch
                {
                }

            }
        }
    }
}
