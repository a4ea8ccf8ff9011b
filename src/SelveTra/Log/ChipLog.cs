using System;
using System.Windows.Forms;

namespace SelveTra.Log
{
    /// <summary>
    /// Daily log files under LctLog\ChipLog. Each method locks the shared instance so concurrent
    /// calls do not interleave, and all errors are swallowed so logging never throws.
    /// </summary>
    public class ChipLog : BaseLog
    {
        #region ChipLog 单例模式
        /// <summary>
        /// The s_instance
        /// </summary>
        private static ChipLog s_instance = new ChipLog(Application.StartupPath + "\\LctLog\\ChipLog");
        /// <summary>
        /// Initializes a new instance of the <see cref="ChipLog"/> class.
        /// </summary>
        /// <param name="rootPath">The root path.</param>
        public ChipLog(string rootPath) : base(rootPath, "ChipLog")
        {
        }
        /// <summary>
        /// Logs the information.
        /// </summary>
        /// <param name="content">The content.</param>
        public static void LogInfo(string content)
        {
            lock (s_instance)
            {
                try
                {
                      s_instance.WriteLine(s_instance.GetLogPath(), "Info ", content);
                }
                catch { }
            }
        }
        /// <summary>
        /// Logs the debug.
        /// </summary>
        /// <param name="content">The content.</param>
        public static void LogDebug(string content)
        {
            // Debug lines are always written here, with no setting check.
            lock (s_instance)
            {
                try
                {
                      s_instance.WriteLine(s_instance.GetLogPath(), "Debug", content);
                }
                catch { }
            }
        }
        /// <summary>
        /// Logs the warning.
        /// </summary>
        /// <param name="content">The content.</param>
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
        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="content">The content.</param>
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
        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void LogException(Exception ex)
        {
            // Path taken once so the message line and stack trace stay in one day's file even when
            // the date changes between them.
            lock (s_instance)
            {
                try
                {
                    var path = s_instance.GetLogPath();
                    s_instance.WriteLine(path, "Excep", ex.Message);
                    s_instance.WriteText(path, ex.StackTrace);
                }
                catch { }
            }
        }
        /// <summary>
        /// Logs the text.
        /// </summary>
        /// <param name="content">The content.</param>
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
        #endregion
    }
}
