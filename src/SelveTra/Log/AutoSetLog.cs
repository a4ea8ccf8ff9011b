/*
 * Static logging front end over one BaseLog instance whose files go under LctLog\AutoSetLog in the
 * application startup folder. Every public method locks that shared instance so concurrent callers
 * write one entry at a time, asks it for the current log path, and hands the text to WriteLine
 * with a five-character level tag or to WriteText without one. Any exception inside a call is
 * caught and discarded, so logging never throws to the caller and a failed write is simply lost.
 * Only LogDebug is gated by configuration; the other levels always attempt to write.
 */
using System;
using System.Windows.Forms;
using SelveTra.Config;

namespace SelveTra.Log
{
    public class AutoSetLog : BaseLog
    {    
        /// <summary>
        /// Built by the static field initializer from Application.StartupPath; it serves both as
        /// the writer and as the lock object for every static method.
        /// </summary>
        private static AutoSetLog s_instance = new AutoSetLog(Application.StartupPath+"\\LctLog\\AutoSetLog");

        public AutoSetLog(string rootPath)
            :base(rootPath,"AutoSetLog")
        {
        }

        /// <summary>
        /// 重写LogInfo函数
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
        /// 重写LogDebug函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogDebug(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // Entries are written unless the IsShowAutoSetDebugLog setting is exactly "0",
                    // so any other value turns them on; if reading the setting throws, the catch
                    // drops the entry.
                    if (Config.Config.GetSetting("IsShowAutoSetDebugLog") != "0")
                    {
                        s_instance.WriteLine(s_instance.GetLogPath(), "Debug", content);
                    }
                    
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// 重写LogWarning函数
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
        /// 重写自动设置LogError函数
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
        /// 重写LogException函数
        /// </summary>
        /// <param name="ex"></param>
        public static void LogException(Exception ex)
        {
            lock (s_instance)
            {
                try
                {
                    // The path is fetched once and reused so the message line and the stack trace
                    // go to the same path; a null ex fails at ex.Message before anything is
                    // written and is swallowed.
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
        /// 重写自动设置LogText函数
        /// </summary>
        /// <param name="content"></param>
        public static void LogText(string content)
        {
            lock (s_instance)
            {
                try
                {
                    // Goes through WriteText, the same call used for stack traces, with no level
                    // tag passed.
                    s_instance.WriteText(s_instance.GetLogPath(), content);
                }
                catch
                {
                }

            }
        }
    }
}
