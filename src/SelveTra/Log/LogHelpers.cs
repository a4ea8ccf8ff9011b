/*
 * Static file helpers that work relative to the current working directory. The two RecordErrorInfo
 * overloads append error banners, by default to Log\ErrLog.txt, but only when the ResLogEnable
 * setting converts to true. RecordInfo_JSON and ReadFileContext write and read arbitrary text
 * files. WriteLog and WriteLogNew write timestamped entries into a log\yyyy-MM-dd folder for the
 * current day. ClearHistoryLog prunes those day folders and removes an ErrLog.txt of 5 MB or more.
 * Failures in the other helpers are passed into RecordErrorInfo, whose own I/O failures are
 * discarded.
 */
using Newtonsoft.Json;
using SelveTra.Config;
using System;
using System.IO;
using System.Text;

namespace SelveTra.Log
{
    public class LogHelpers
    {
        #region  错误输出信息
        /// <summary>
        /// 输出错误信息
        /// </summary>
        /// <param name="content"></param>
        /// <param name="fileName"></param>
        /// <param name="firstFolderName"></param>
        public static void RecordErrorInfo(string content, string fileName = "ErrLog.txt", string firstFolderName = "Log")
        {
            //增加配置参数是否要输出FLCT NLCT错误信息
            if (Convert.ToBoolean(Config.Config.GetSetting("ResLogEnable")))
            {
                // A null setting converts to false and disables output; inside this try, errors
                // from creating the folder or writing the file are discarded.
                try
                {
                    // Both paths are relative, so the folder is created under whatever the current
                    // working directory is at the time of the call.
                    if (!Directory.Exists(firstFolderName))//判断存放错误信息的目录文件夹是否存在
                    {
                        Directory.CreateDirectory(firstFolderName);
                    }
                    // With the default arguments the target is Log\ErrLog.txt, opened in append
                    // mode with UTF-8 encoding.
                    using (StreamWriter sw = new StreamWriter((firstFolderName.IsNullOrEmpty() ? "" : firstFolderName + "\\") + fileName, append: true, Encoding.UTF8))
                    {
                        // One banner line holds the local date-time and, when content is
                        // non-empty, the labelled message; the appended NewLine and the empty
                        // WriteLine that follows leave two blank lines after it.
                        sw.WriteLine("/----" + DateTime.Now + (string.IsNullOrEmpty(content) ? "" : "错误信息:" + content) + "------------------------------------/" + Environment.NewLine);
                        sw.WriteLine();
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Exception overload: it writes ex.ToString(), so the type, message and stack trace are
        /// all included, and a null ex produces a banner with only the timestamp.
        /// </summary>
        public static void RecordErrorInfo(Exception ex, string fileName = "ErrLog.txt", string firstFolderName = "Log")
        {
            //增加配置参数是否要输出FLCT NLCT错误信息
            if (Convert.ToBoolean(Config.Config.GetSetting("ResLogEnable")))
            {
                try
                {
                    if (!Directory.Exists(firstFolderName))//判断存放错误信息的目录文件夹是否存在
                    {
                        Directory.CreateDirectory(firstFolderName);
                    }
                    // Unlike the string overload, this writer is given no encoding, so
                    // StreamWriter's default UTF-8 without a byte-order mark is used.
                    using (StreamWriter sw = new StreamWriter((firstFolderName.IsNullOrEmpty() ? "" : firstFolderName + "\\") + fileName, append: true))
                    {
                        sw.WriteLine("/----" + DateTime.Now + (ex == null ? "" : "  错误信息:::" + ex.ToString()) + "-----------------------/" + Environment.NewLine);
                        sw.WriteLine();
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (Exception e)
                {

                }
            }
        }
        #endregion
        #region 写入日志
        /// <summary>
        /// Writes content verbatim as one line with no serialization; clearAll true (the default)
        /// replaces the file, false appends to it.
        /// </summary>
        public static void RecordInfo_JSON(string content, string fileName, string firstFolderName = "", bool clearAll = true)
        {
            try
            {
                // An empty folder name skips creation, and the file then goes straight into the
                // working directory.
                if (!string.IsNullOrEmpty(firstFolderName) && !Directory.Exists(firstFolderName))//判断存放错误信息的目录文件夹是否存在
                {
                    Directory.CreateDirectory(firstFolderName);
                }
                using (StreamWriter sw = new StreamWriter((firstFolderName.IsNullOrEmpty() ? "" : firstFolderName + "\\") + fileName, append: !clearAll))
                {
                    sw.WriteLine(content);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Write failures are recorded through RecordErrorInfo, so they appear only when
                // ResLogEnable is on.
                RecordErrorInfo("ReadFileContext Error: firstFolderName = " + firstFolderName + " ,fileName = " + fileName + ",ErrorInfo:" + ex.Message, "ErrLog.txt", "Log");
            }
        }
        #endregion
        #region 读取日志
        /// <summary>
        /// Returns the whole file as text, or "" when the named folder is missing or the read
        /// fails; an empty file and a missing file therefore look the same to the caller.
        /// </summary>
        public static string ReadFileContext(string fileName, string firstFolderName = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(firstFolderName) && !Directory.Exists(firstFolderName))//判断存放错误信息的目录文件夹是否存在
                {
                    return "";
                }
                return File.ReadAllText((firstFolderName.IsNullOrEmpty() ? "" : firstFolderName + "\\") + fileName);
            }
            catch (Exception ex)
            {
                RecordErrorInfo("ReadFileContext Error: firstFolderName = " + firstFolderName + " ,fileName = " + fileName + ",ErrorInfo:" + ex.Message, "ErrLog.txt", "Log");
            }
            return "";
        }
        #endregion
        /// <summary>
        /// Appends to log\&lt;today as yyyy-MM-dd&gt;\&lt;LogAddress&gt;.log under the current
        /// directory; for example, LogAddress "Comm" writes Comm.log in today's folder, and null or
        /// "" gives a file named just .log.
        /// </summary>
        public static void WriteLog(string ex, string LogAddress = "")
        {

            try
            {
                if (LogAddress == null)
                    LogAddress = "";
                if (Directory.Exists(Environment.CurrentDirectory + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\") == false)
                    Directory.CreateDirectory(Environment.CurrentDirectory + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\");
                LogAddress = Environment.CurrentDirectory + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\" + LogAddress + ".log";
                System.IO.StreamWriter writer = new StreamWriter(LogAddress, true);
                // Date and time are separated by a non-breaking space (U+00A0) rather than an
                // ordinary space, and milliseconds follow a colon, which matters to anything that
                // parses these lines.
                writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd\u00A0HH:mm:ss:fff") + "@" + ex);
                writer.WriteLine();
                writer.Close();
            }
            catch (System.Exception exp)
            {
                RecordErrorInfo(exp.ToString());
            }
        }
        /// <summary>
        /// Same path and format as WriteLog, but the writer opens with append set to false.
        /// </summary>
        public static void WriteLogNew(string ex, string LogAddress = "")
        {

            try
            {
                if (LogAddress == null)
                    LogAddress = "";
                if (Directory.Exists(Environment.CurrentDirectory + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\") == false)
                    Directory.CreateDirectory(Environment.CurrentDirectory + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\");
                LogAddress = Environment.CurrentDirectory + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + "\\" + LogAddress + ".log";
                // Append false truncates the file, so it holds only the entry from the latest
                // call.
                System.IO.StreamWriter writer = new StreamWriter(LogAddress, false);
                writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd\u00A0HH:mm:ss:fff") + "@" + ex);
                writer.WriteLine();
                writer.Close();
            }
            catch (System.Exception exp)
            {
                RecordErrorInfo(exp.ToString());
            }
        }
        /// <summary>
        /// 清理数据
        /// </summary>
        public static void ClearHistoryLog(int maxRemainDay = 5)
        {
            try
            {
                // Works on the relative log folder that WriteLog fills, where each subfolder is
                // named yyyy-MM-dd.
                if (Directory.Exists("log"))
                {
                    DirectoryInfo di = new DirectoryInfo("log");
                    DirectoryInfo[] dis = di.GetDirectories();
                    if (dis != null && dis.Length > 0)
                    {
                        foreach (DirectoryInfo item in dis)
                        {
                            try
                            {
                                // Removing the dashes turns a folder name into a yyyyMMdd integer,
                                // so dates compare numerically; a non-numeric name throws, is
                                // logged, and that folder is left in place.
                                int folderDate = Convert.ToInt32(item.Name.Replace("-", ""));
                                DateTime time = DateTime.Now;
                                time = time.AddDays(-maxRemainDay);
                                // With maxRemainDay 5 the cutoff is today minus five days, and any
                                // folder dated on or before it is deleted recursively, so today
                                // and the four days before it survive.
                                if (folderDate <= Convert.ToInt32(time.ToString("yyyyMMdd")))
                                {
                                    // Deletes the folder that was listed (under the current
                                    // directory).
                                    Directory.Delete(item.FullName, true);
                                }
                            }
                            catch (Exception ex)
                            {
                                RecordErrorInfo(ex.ToString());
                            }
                        }
                    }
                    // Only files directly inside log are examined; files inside the day folders
                    // are not.
                    FileInfo[] fis = di.GetFiles();
                    foreach (FileInfo item in fis)
                    {
                        try
                        {
                            //大于5M
                            if (item.FullName.Contains("ErrLog.txt"))
                            {
                                // The threshold is 1024*1024*5 = 5,242,880 bytes, and it applies
                                // to any file whose path contains ErrLog.txt.
                                if (item.Length >= (1024 * 1024 * 5))
                                {
                                    File.Delete(item.FullName);
                                    // The loop ends after the first deletion, so at most one file
                                    // is removed per call.
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            RecordErrorInfo(ex.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error while listing the folder is recorded with the exception overload.
                RecordErrorInfo(ex);
            }
        }
    }
}
