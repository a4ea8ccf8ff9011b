/*
 * Appends every file path under a folder, subfolders included, to the caller's list; a missing
 * folder adds nothing.
 */
using System.Collections.Generic;
using System.IO;

namespace SelveTra.Helper
{
    public static class FileHelper
    {
        /// <summary>
        /// 取目录下所有文件（含子目录）的完整路径，追加到 files
        /// </summary>
        public static void GetPathFiles(string path, ref List<string> files)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            files.AddRange(Directory.GetFiles(path, "*", SearchOption.AllDirectories));
        }
    }
}
