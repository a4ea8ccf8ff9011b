/*
 * Appends timestamped, level-tagged lines to one file per calendar day inside a log directory that
 * the constructor builds and creates if it is absent. Subclasses call GetLogPath for today's file
 * and pass that path to WriteLine or WriteText. When a write creates a new file, the whole
 * directory tree is swept and dated .log files that are 30 or more days old are deleted. Both
 * write methods discard every exception. No locking happens here, so callers must serialize access
 * themselves.
 */
using Nova.LCT.GigabitSystem.Log;
using System;
using System.IO;
using System.Linq;

namespace SelveTra.Log
{
    public abstract class BaseLog
    {
        /// <summary>
        /// Retention threshold handed to ClearLogFiles: a file whose name date lies this many whole
        /// days or more in the past is deleted.
        /// </summary>
        private readonly int C_MaxLogFileDays = 30;
        private string m_logFileDir = string.Empty;
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="rootPath"></param>
        /// <param name="logFolderName"></param>
        protected BaseLog(string rootPath, string logFolderName)
        {
            // The folder name is appended with a backslash, so a rootPath of X\LctLog\DVILog with
            // folder DVILog gives X\LctLog\DVILog\DVILog.
            m_logFileDir = rootPath + "\\" + logFolderName;
            if (!Directory.Exists(m_logFileDir))
            {
                Directory.CreateDirectory(m_logFileDir);
            }
        }
        #endregion
                
        protected string GetLogPath()
        {
            // Today's local date as eight digits (yyyyMMdd.log) starts a new file at midnight, and
            // this is the exact name shape that ClearLogFiles parses back.
            return string.Format("{0}\\{1}.log", m_logFileDir, DateTime.Now.ToString("yyyyMMdd"));
        }

        protected void WriteLine(string filePath, string level, string content)
        {
            try
            {
                bool isNewFile = false;
                FileInfo fileInfo = new FileInfo(filePath);
                // Existence is tested before opening because FileMode.Append creates the file, and
                // a check made afterwards could not tell a fresh day's file from an existing one.
                if (!fileInfo.Exists)
                {
                    isNewFile = true;
                }
                using (var fileStream = new FileStream(filePath, FileMode.Append, FileAccess.Write))
                {
                    using (var streamWriter = new StreamWriter(fileStream))
                    {
                        // Each entry is the time, then the level in brackets, then the content;
                        // subclasses pad their level strings to five characters so the columns
                        // line up.
                        streamWriter.WriteLine(System.DateTime.Now.ToString("HH:mm:ss")+ @" ["+level+@"] " + content);
                    }
                    fileStream.Close();
                }

                // Cleanup runs only when this call created the file, so the directory scan happens
                // roughly once per day rather than on every write.
                if (isNewFile)
                {
                    ClearLogFiles(m_logFileDir, C_MaxLogFileDays);
                }
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// Works like WriteLine but writes the content raw with no time or level prefix; subclasses
        /// use it for stack traces that follow an Excep line.
        /// </summary>
        protected void WriteText(string filePath, string content)
        {
            try
            {
                bool isNewFile = false;
                FileInfo fileInfo = new FileInfo(filePath);
                if (!fileInfo.Exists)
                {
                    isNewFile = true;
                }
                using (var fileStream = new FileStream(filePath, FileMode.Append, FileAccess.Write))
                {
                    using (var streamWriter = new StreamWriter(fileStream))
                    {
                        streamWriter.WriteLine(content);
                    }
                    fileStream.Close();
                }
                if (isNewFile)
                {
                    ClearLogFiles(m_logFileDir, C_MaxLogFileDays);
                }
            }
            catch { }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath"></param>
        private void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
        /// <summary>
        /// 清理文件
        /// </summary>
        /// <param name="logRootPath"></param>
        /// <param name="saveDays"></param>
        private void ClearLogFiles(string logRootPath, int saveDays)
        {
            // Subdirectories are scanned too, so any file below the log directory whose name
            // parses as a date falls under the same retention rule.
            string[] files = Directory.GetFiles(logRootPath, "*", SearchOption.AllDirectories);
            foreach (string filePath in files)
            {
                string[] paths = filePath.Split(new char[] { '\\', '/' });
                if (paths == null || paths.Length < 2)
                {
                    continue;
                }
                try
                {
                    int intervalDays = 0;
                    // Only names that are exactly eight characters once .log is removed are
                    // treated as dates; every other file is skipped.
                    string fileDate = paths.Last().Replace(".log", "");
                    if (fileDate.Length == 8)
                    {
                        // yyyyMMdd becomes yyyy-MM-dd for DateTime.Parse; a non-date name such as
                        // abcdefgh.log throws and lands in the catch, so one bad name does not
                        // stop the loop.
                        fileDate = fileDate.Substring(0, 4) + "-" + fileDate.Substring(4, 2) + "-" + fileDate.Substring(6, 2);
                        // The result is whole days since midnight of the file date: a file dated
                        // 30 days before today gives 30 at any time of day and is deleted under
                        // the default threshold.
                        intervalDays = DateTime.Now.Subtract(DateTime.Parse(fileDate)).Days;
                        if (intervalDays >= saveDays)
                            DeleteFile(filePath);
                    }
                }
                catch (Exception ex)
                {
                    // A parse or delete failure for one file is reported to the system log, and
                    // the loop moves on to the next file.
                    SystemLogCtrl.Error(ex.ToString());
                }
            }
        }
    }
}
