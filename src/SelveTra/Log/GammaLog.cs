/*
 * Routes Gamma-related log calls through one GammaLog instance that is created eagerly when the
 * type is first used. Each static method takes a lock on that instance, asks BaseLog for today's
 * dated path, and appends a single entry, with any exception swallowed. Debug output is filtered
 * by the IsShowDebugLog setting, where only "0" turns it off. Info, Warn and Error are never
 * filtered. LogException writes the exception message and then its stack trace, unprefixed, to the
 * same file.
 */
using SelveTra.Config;
using System;
using System.Windows.Forms;

namespace SelveTra.Log
{
    public class GammaLog : BaseLog
    {
        #region 单例模式
        /// <summary>
        /// Files end up in StartupPath\LctLog\GammaLog\GammaLog because the base constructor
        /// appends the folder name to this root.
        /// </summary>
        private static GammaLog s_instance = new GammaLog(Application.StartupPath + "\\LctLog\\GammaLog");

        public GammaLog(string rootPath) : base(rootPath, "GammaLog")
        {
        }
        #endregion

        public static void LogInfo(string content)
        {
            // One lock per log class: entries from concurrent threads are written one call at a
            // time, which keeps each line intact.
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
                    // Only an exact "0" suppresses Debug entries; any other value, null included,
                    // writes them, and a failure in the lookup drops the entry inside the catch.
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
                   
                    // The path is captured once, so the Excep line and the stack trace cannot be
                    // split across two day files at midnight; passing null ex writes nothing.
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
