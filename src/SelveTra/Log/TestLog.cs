/*
 * Static test logger that writes through one BaseLog instance rooted at LctLog\TestLog in the
 * application startup folder. Every method locks that instance so concurrent writes stay one entry
 * at a time, fetches the current log path, and swallows any exception so callers never see a
 * logging failure. Info, Warn, Error, exception and text entries are always attempted, and only
 * Debug is gated by configuration.
 */
using System;
using System.Windows.Forms;
using SelveTra.Config;

namespace SelveTra.Log
{
    public class TestLog : BaseLog
    {

        /// <summary>
        /// Created by the static field initializer; the same object is the writer and the lock
        /// target for all static methods.
        /// </summary>
        private static TestLog s_instance = new TestLog(Application.StartupPath + "\\LctLog\\TestLog");

        public TestLog(string rootPath)
            : base(rootPath, "TestLog")
        {
        }

        /// <summary>
        /// 重写TestLog LogInfo函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogInfo(string content)
        {
            lock (s_instance)
            {
                try
                {
                    s_instance.WriteLine(s_instance.GetLogPath(), "Info ", content);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写TestLog LogDebug函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogDebug(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // Debug lines are written unless the IsShowDebugLog setting is exactly "0"; a
                    // throwing lookup drops the entry through the catch.
                    if (Config.Config.GetSetting("IsShowDebugLog") != "0")
                        s_instance.WriteLine(s_instance.GetLogPath(), "Debug", content);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写TestLog LogWarning函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogWarning(string content)
        {
            lock (s_instance)
            {
                try
                {
                    s_instance.WriteLine(s_instance.GetLogPath(), "Warn ", content);
                }
                catch
                {
                }

            }
        }


        /// <summary>
        /// 重写TestLog LogError函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogError(string content)
        {
            lock (s_instance)
            {
                try
                {
                        s_instance.WriteLine(s_instance.GetLogPath(), "Error", content);
                }
                catch
                {
                }

            }

        }

        /// <summary>
        /// 重写TestLog LogException函数
        /// </summary>
        /// <param name="ex"></param>
        public static void LogException(Exception ex)
        {
            lock (s_instance)
            {
                try
                {
                    // One path serves both writes so the Excep message line and its stack trace go
                    // to the same path; a null ex fails at ex.Message and is swallowed.
                    string logPath = s_instance.GetLogPath();

                        s_instance.WriteLine(logPath, "Excep", ex.Message);
                        s_instance.WriteText(logPath, ex.StackTrace);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写TestLog LogText函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogText(string content)
        {
            lock (s_instance)
            {
                try
                {
                        // Plain text goes through WriteText with no level tag, the same call used
                        // for stack traces.
                        s_instance.WriteText(s_instance.GetLogPath(), content);
                }
                catch
                {
                }

            }
        }
    }
}
