/*
 * Writes communication-proxy diagnostics through one MarsProxyLog instance that is constructed at
 * type initialization under the startup folder. Every static method locks that instance, resolves
 * today's dated path and appends via BaseLog, and exceptions are caught and dropped. None of the
 * levels is gated by configuration, so Debug is written as freely as Info. LogException writes an
 * Excep line with the message and then the unprefixed stack trace.
 */
using SelveTra.Config;
using System;
using System.Windows.Forms;

namespace SelveTra.Log
{
    public class MarsProxyLog : BaseLog
    {
        #region 单例模式
        /// <summary>
        /// The base constructor appends the folder name again, so daily files go to
        /// StartupPath\LctLog\MarsProxyLog\MarsProxyLog.
        /// </summary>
        private static MarsProxyLog s_instance = new MarsProxyLog(Application.StartupPath + "\\LctLog\\MarsProxyLog");
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="rootPath"></param>
        public MarsProxyLog(string rootPath) : base(rootPath, "MarsProxyLog")
        {
        }
        #endregion

        public static void LogInfo(string content)
        {
            // Serializes concurrent writers to this log, so each call's output reaches the file in
            // one piece.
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
                      // No IsShowDebugLog check is made here, so every Debug call produces a line.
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
                    // A shared path keeps the trace beside its message even at midnight; a null ex
                    // throws inside the try and leaves no entry.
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
