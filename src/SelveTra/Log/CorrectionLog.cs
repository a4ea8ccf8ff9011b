/*
 * Exposes one shared CorrectionLog instance, created during type initialization under the startup
 * folder, through static methods. Each method locks that instance and writes one entry to today's
 * file. Info, Warn and Error write whenever they are called. Debug writes only when the
 * IsShowDebugLog setting is anything other than "0". LogException writes the message line and then
 * the raw stack trace. Every method discards exceptions, so a logging failure never reaches the
 * caller.
 */
using SelveTra.Config;
using System;
using System.Windows.Forms;

namespace SelveTra.Log
{
    public class CorrectionLog : BaseLog
    {
        #region 单例模式
        /// <summary>
        /// Because BaseLog appends the folder name a second time, the daily files land in
        /// StartupPath\LctLog\CorrectionLog\CorrectionLog.
        /// </summary>
        private static CorrectionLog s_instance = new CorrectionLog(Application.StartupPath + "\\LctLog\\CorrectionLog");

        public CorrectionLog(string rootPath) : base(rootPath, "CorrectionLog")
        {
        }

        #endregion Methods

        public static void LogInfo(string content)
        {
            // Locking the shared instance keeps concurrent entries from interleaving within this
            // log; the other log classes lock their own instances.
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
                    // Any returned value other than "0", null included, lets the entry through; if
                    // the lookup throws, the catch drops the entry.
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
                    // The path is read once so the message and its stack trace go to the same file
                    // even if midnight passes between the two writes; a null ex throws here and
                    // nothing is written.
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
