/*
 * Packs files and folders into zip archives and unpacks archives onto disk using SharpZipLib
 * streams. Packing methods walk the source, create one ZipEntry per file and copy its bytes into a
 * ZipOutputStream. Unpacking methods read entries from a ZipInputStream and pass each target path
 * through EnsureInsideFolder before writing. Several helpers share the instance buffer _buffer of
 * _bufSize bytes, so one instance should not run two operations at the same time. Most public
 * methods catch exceptions from the packing or unpacking work, log them and return false, while
 * CreateZip and UnZipfile let exceptions reach the caller.
 */
using ICSharpCode.SharpZipLib.Checksums;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Nova.LCT.GigabitSystem.Log;
using System;
using System.Collections.Generic;
using System.IO;

namespace LCT.Utils.Helpers
{
    public class ZipInfoHelper
    {
        /// <summary>
        /// Shared scratch buffer used by ZipfileFunc, ZipFolderFunc, ZipMoreFilesFunc,
        /// FileStreamWrite and UnZipfile; reads always ask for _bufSize bytes, so the two must stay
        /// the same size.
        /// </summary>
        private byte[] _buffer;
        private readonly int _bufSize;
        private const int _iZero = 0;
        /// <summary>
        /// Backslash separator used to join unzip target paths and to find the first folder segment
        /// of an entry's directory.
        /// </summary>
        private readonly string _pathStr = @"\";
        public ZipInfoHelper(int bufSize = 4096)
        {
            this._bufSize = bufSize;
            _buffer = new byte[bufSize];
        }

        /// <summary>
        /// 创建压缩文件
        /// </summary>
        /// <param name="sourceFilePath">需要压缩的文件</param>
        /// <param name="destinationZipFilePath">压缩后生成的文件路径</param>
        /// <returns></returns>
        public bool CreateZip(string sourceFilePath, string destinationZipFilePath)
        {
            // Creates the destination's parent directory first, so File.Create does not fail on a
            // missing folder.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationZipFilePath));
            using (var s = new ZipOutputStream(File.Create(destinationZipFilePath)))
            {
                // Level 0 stores the files without compressing them.
                s.SetLevel(0);// 0 - store only to 9 - means best compression
                // The root path is passed unchanged through the recursion so that every entry name
                // can be made relative to it.
                Compress(sourceFilePath, s, sourceFilePath);
                s.Finish();
                s.Close();
            }
            // Success is judged only by whether the archive file exists after the stream is
            // closed.
            return File.Exists(destinationZipFilePath);
        }

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        private void Compress(string source, ZipOutputStream s, string staticfile)
        {
            string[] files = Directory.GetFileSystemEntries(source);
            foreach (string file in files)
            {
                if (Directory.Exists(file))
                {
                    // Subfolders recurse with the same output stream and root, so all files land
                    // in one flat list of entries.
                    Compress(file, s, staticfile);
                }
                else
                {
                    using (var fs = File.OpenRead(file))
                    {
                        byte[] buffer = new byte[4096];
                        //此处是为了压缩包能直接解压出文件，而不是解压出一层文件夹
                        string entryName = file.Replace(staticfile, string.Empty);
                        entryName = entryName.Replace(@"\", "/");
                        ZipEntry entry = new ZipEntry(entryName);
                        entry.DateTime = DateTime.Now;
                        s.PutNextEntry(entry);
                        int sourceBytes;
                        do
                        {
                            // The loop ends on the read that returns 0, which writes zero bytes
                            // and leaves the entry unchanged.
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            s.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                }
            }
        }

        /// <summary>
        /// 压缩文件(目前支持文件单个文件目录压缩,文件夹形式待获取。)
        /// </summary>
        /// <param name="sourceFolders">文件路径数组</param>
        /// <param name="zipFilePath">待压缩的文件路径</param>
        /// <returns></returns>
        public bool Zipfile(string[] sourceFolders, string zipFilePath)
        {
            try
            {
                using (FileStream fileStream = new FileStream(zipFilePath, FileMode.Create))
                {
                    using (ZipOutputStream zipStream = new ZipOutputStream(fileStream))
                    {
                        // Level 9 requests the strongest compression.
                        zipStream.SetLevel(9);

                        foreach (string folder in sourceFolders)
                        {
                            // Each folder's entries are prefixed with the folder's own name; for
                            // example, C:\logs\app\x.log becomes "app/x.log".
                            AddFolderToZip(zipStream, folder, Path.GetFileName(folder));
                        }
                    }
                }

                SystemLogCtrl.Debug("压缩文件完成！");
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("压缩文件出错！" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 升级文件
        /// Htpp链路升级对压缩做预留代码
        /// </summary>
        /// <param name="srcFilePath">文件路径</param>
        /// <param name="zipFilePath">待压缩文件路径</param>
        /// <returns></returns>
        public bool Zipfile(string srcFilePath, string zipFilePath)
        {
            try
            {
                // Packs a single file into an archive whose only entry is named after that file.
                ZipfileFunc(srcFilePath, zipFilePath);
                SystemLogCtrl.Debug("压缩文件完成！");
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("Http链路文件升级，压缩文件出错！" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 压缩文件夹(传文件夹绝对路径压缩出带文件夹的压缩包)
        /// </summary>
        /// <param name="strFile"></param>
        /// <param name="zipFilePath"></param>
        /// <returns></returns>
        public bool ZipFolder(string strFile, string zipFilePath)
        {
            // Appending the separator makes "C:\data\logs" into "C:\data\logs\", so ZipFolderFunc
            // cuts entry names at that final separator.
            if (strFile[strFile.Length - 1] != Path.DirectorySeparatorChar)
            {
                strFile += Path.DirectorySeparatorChar;
            }

            try
            {
                ZipFolderFunc(strFile, zipFilePath);
                SystemLogCtrl.Debug("压缩文件完成！");
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Debug("压缩文件出错！" + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// 压缩多个文件
        /// </summary>
        /// <param name="filePathList"></param>
        /// <param name="zipFilePath"></param>
        /// <returns></returns>
        public bool ZipMoreFiles(List<string> filePathList, string zipFilePath)
        {
            // Rejects the whole call if any listed file is missing or if the archive already
            // exists, so nothing is written in those cases.
            if (!CheckFile(filePathList, zipFilePath))
            {
                return false;
            }
            List<string> _filenames = new List<string>();
            for (int i = 0; i < filePathList.Count; i++)
            {
                if (filePathList[i] != "")
                {
                    _filenames.Add(filePathList[i]);
                }
            }

            try
            {
                // Entries are named by file name alone, so two sources with the same name in
                // different folders yield two entries with the same name.
                ZipMoreFilesFunc(zipFilePath, _filenames);
                SystemLogCtrl.Debug("压缩文件完成！");
                // On success the caller's list is emptied, because the list passed in is the same
                // object that gets cleared.
                filePathList.Clear();
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Debug("压缩文件出错！" + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="fileToUnZip">压缩文件位置</param>
        /// <param name="unZipDestination">解压文件根路径</param>
        /// <returns></returns>
        public bool UnZip(string fileToUnZip, string unZipDestination)
        {
            try
            {
                //创建zip输入流
                ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(fileToUnZip));
                //一个ZipEntry对象是一个压缩文件
                ZipEntry zipEntry;

                // GetNextEntry returns null after the last entry, which ends the loop; an archive
                // with no entries returns true and writes nothing.
                while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                {
                    //解压缩指定的路径
                    if (!unZipDestination.EndsWith("/"))
                    {
                        unZipDestination += "/";
                    }
                    //壓縮的文件名
                    string fileName = Path.GetFileName(zipEntry.Name);
                    // Throws IOException when an entry such as "../x.txt" resolves outside the
                    // destination; the catch then returns false, and files from earlier entries
                    // stay on disk.
                    EnsureInsideFolder(unZipDestination, unZipDestination + zipEntry.Name);
                    //解壓縮到的路徑
                    string directoryName = Path.GetDirectoryName(unZipDestination + zipEntry.Name) + "/";

                    Directory.CreateDirectory(directoryName);

                    // Directory entries (names ending in "/") have an empty file name, so for them
                    // only the folder is created.
                    if (fileName != String.Empty)
                    {
                        //创建文件输出流
                        FileStream fs = File.Create(directoryName + fileName);
                        //循环读出压缩目标文件的内容，然后复制到创建的文件中
                        int bufferLength;
                        // Read returns the bytes of the current entry only and returns 0 at the
                        // end of that entry, which breaks this loop.
                        byte[] buffer = new byte[2048];
                        while (true)
                        {
                            bufferLength = zipInputStream.Read(buffer, 0, buffer.Length);
                            if (bufferLength > 0)
                            {
                                fs.Write(buffer, 0, bufferLength);
                            }
                            else
                            {
                                break;
                            }
                        }
                        //释放此文件占用资源
                        fs.Close();
                    }
                }

                zipInputStream.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a path rejected at EnsureInsideFolder, is logged and
                // reported as false.
                SystemLogCtrl.Error("FilePathConversion >> UnZip: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 解压文件升级
        /// </summary>
        /// <param name="zipFilePath">压缩文件路径</param>
        /// <param name="entryPath">最终文件路径</param>
        /// <returns></returns>
        public bool UnZipFiles(string zipFilePath, string entryPath, bool isconvert)
        {
            try
            {
                //读取当前压缩文件
                ZipInputStream inputStream = new ZipInputStream(File.OpenRead(zipFilePath.Trim()));

                ZipEntry entry;
                while ((entry = inputStream.GetNextEntry()) != null)
                {
                    //获取根路径，为了判断是文件夹还是单个文件
                    string dirName = Path.GetDirectoryName(entry.Name);
                    // Keeps only the first folder segment plus its separator; for entry
                    // "a/b/c.txt", "a\b" becomes "a\". With no backslash, as for "a", the value
                    // stays unchanged.
                    if (dirName.IndexOf(_pathStr) >= 0)
                    { dirName = dirName.Substring(_iZero, dirName.IndexOf(_pathStr) + 1); }

                    string direct = Path.GetDirectoryName(entry.Name);
                    string fileName = Path.GetFileName(entry.Name);

                    // Checks the raw entry name against entryPath before GetUnZipPath creates any
                    // folder for it.
                    EnsureInsideFolder(entryPath + _pathStr, entryPath + _pathStr + entry.Name);
                    // GetUnZipPath also creates the entry's folder, so it must run before the file
                    // is written.
                    var entryfilepath = GetUnZipPath(entry.Name, entryPath, fileName);

                    // Equal only for entries one folder deep or at the top level; for "a/c.txt"
                    // both values are "a", so the file goes to entryPath\a.
                    if (direct == dirName)
                    {
                        entryfilepath = entryPath + _pathStr + dirName;
                    }

                    if (fileName != String.Empty)
                    {
                        // Checks the final computed path a second time, because it can differ from
                        // the raw entry name.
                        EnsureInsideFolder(entryPath + _pathStr, entryfilepath + _pathStr + fileName);
                        //这个一版存在的文件了，升级的时候覆盖时行删除掉
                        DeleteFile(entryfilepath + _pathStr + fileName, isconvert);

                        FileStreamWrite(inputStream, entryfilepath + _pathStr + fileName);
                    }

                }
                inputStream.Close();
                SystemLogCtrl.Debug("解压文件完成！");
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Debug("解压文件出错！" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Https下的压缩文件
        /// </summary>
        /// <param name="buffer">压缩字节流</param>
        /// <param name="entryPath">解压目录</param>
        /// <returns></returns>
        public bool UnZipBytes(byte[] buffer, string entryPath, bool isconvert)
        {
            try
            {
                // The whole archive is read from memory; apart from skipping directory entries,
                // the path rules match UnZipFiles.
                MemoryStream stream = new MemoryStream(buffer);
                ZipInputStream inputStream = new ZipInputStream(stream);

                ZipEntry entry;
                while ((entry = inputStream.GetNextEntry()) != null)
                {
                    //获取根路径，为了判断是文件夹还是单个文件
                    String dirName = Path.GetDirectoryName(entry.Name);
                    if (dirName.IndexOf(_pathStr) >= 0)
                    { dirName = dirName.Substring(_iZero, dirName.IndexOf(_pathStr) + 1); }

                    string direct = Path.GetDirectoryName(entry.Name);
                    String fileName = Path.GetFileName(entry.Name);

                    // Directory entries are skipped here, so folders are created only through
                    // GetUnZipPath for entries that contain files.
                    if (string.IsNullOrEmpty(fileName)) { continue; }

                    EnsureInsideFolder(entryPath + _pathStr, entryPath + _pathStr + entry.Name);
                    var entryfilepath = GetUnZipPath(entry.Name, entryPath, fileName);

                    if (direct == dirName)
                    {
                        entryfilepath = entryPath + _pathStr + dirName;
                    }

                    EnsureInsideFolder(entryPath + _pathStr, entryfilepath + _pathStr + fileName);
                    DeleteFile(entryfilepath + _pathStr + fileName, isconvert);
                    FileStreamWrite(inputStream, entryfilepath + _pathStr + fileName);
                }
                inputStream.Close();
                SystemLogCtrl.Debug("解压文件完成！");
                return true;

            }
            catch (Exception ex)
            {
                SystemLogCtrl.Debug("解压文件出错！" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 解压缩单个文件
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="entryFilePath"></param>
        public void UnZipfile(string zipFilePath, string entryFilePath)
        {
            FileStream fileStreamIn = new FileStream(zipFilePath, FileMode.Open, FileAccess.Read);
            ZipInputStream zipInStream = new ZipInputStream(fileStreamIn);
            // Only the first entry is read; any later entries in the archive are ignored.
            ZipEntry entry = zipInStream.GetNextEntry();
            // The first entry's name must resolve inside entryFilePath, or IOException is thrown
            // before any file is created.
            EnsureInsideFolder(entryFilePath + _pathStr, entryFilePath + _pathStr + entry.Name);
            FileStream fileStreamOut = new FileStream(entryFilePath + _pathStr + entry.Name, FileMode.Create, FileAccess.Write);
            int size;
            do
            {
                // The final read returns 0 and writes nothing, ending the copy of the first entry.
                size = zipInStream.Read(_buffer, 0, _bufSize);
                fileStreamOut.Write(_buffer, 0, size);
            } while (size > 0);
            zipInStream.Close();
            fileStreamOut.Close();
            fileStreamIn.Close();
        }

        private void AddFolderToZip(ZipOutputStream zipStream, string folderPath, string parentPath)
        {
            string[] files = Directory.GetFiles(folderPath);
            string[] folders = Directory.GetDirectories(folderPath);

            foreach (string file in files)
            {
                // For parentPath "app" and file sub\x.log, Path.Combine gives "app\x.log" and the
                // replacement turns it into "app/x.log".
                string entryName = Path.Combine(parentPath, Path.GetFileName(file)).Replace("\\", "/");
                ZipEntry entry = new ZipEntry(entryName);
                entry.DateTime = DateTime.Now;

                zipStream.PutNextEntry(entry);
                using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    StreamUtils.Copy(fileStream, zipStream, new byte[4096]);
                }
                // Closes the current entry before the next PutNextEntry; this is needed because
                // the recursion below continues writing into the same stream.
                zipStream.CloseEntry();
            }

            foreach (string folder in folders)
            {
                // The subfolder's path becomes the prefix for the entries found inside it.
                string subFolderPath = Path.Combine(parentPath, Path.GetFileName(folder)).Replace("\\", "/");
                AddFolderToZip(zipStream, folder, subFolderPath);
            }
        }

        /// <summary>
        /// 压缩单个文件
        /// </summary>
        /// <param name="srcFilePath"></param>
        /// <param name="zipFilePath"></param>
        private void ZipfileFunc(string srcFilePath, string zipFilePath)
        {
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipFilePath)))
            {
                // The entry takes only the file name and keeps the stream's default compression
                // level.
                ZipEntry entry = new ZipEntry(Path.GetFileName(srcFilePath));
                entry.DateTime = DateTime.Now;

                zipStream.PutNextEntry(entry);

                FileStream fs = File.OpenRead(srcFilePath);
                int sourceBytes;
                do
                {
                    sourceBytes = fs.Read(_buffer, 0, _bufSize);
                    zipStream.Write(_buffer, 0, sourceBytes);
                } while (sourceBytes > 0);

                zipStream.Finish();
                zipStream.Close();

                fs.Close();
            }
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="strFile"></param>
        /// <param name="zipFilePath"></param>
        private void ZipFolderFunc(string strFile, string zipFilePath)
        {
            Crc32 crc = new Crc32();
            // Lists files in every subfolder; the relative part of each path is kept in its entry
            // name.
            string[] filenames = Directory.GetFiles(strFile, "*", SearchOption.AllDirectories);
            using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFilePath)))
            {
                s.SetLevel(6);

                foreach (string file in filenames)
                {
                    if (Directory.Exists(file))
                    {
                        ZipFolder(file, zipFilePath);
                    }
                    else
                    {
                        FileStream fs = File.OpenRead(file);

                        // The checksum restarts for each file, so entry.Crc covers only the bytes
                        // copied for that entry.
                        crc.Reset();
                        // With strFile "C:\data\logs\", the file C:\data\logs\sub\a.txt gets the
                        // entry name "sub\a.txt", keeping backslashes and leaving out the folder's
                        // own name.
                        string entryName = file.Substring(strFile.LastIndexOf(_pathStr) + 1);
                        ZipEntry entry = new ZipEntry(entryName);
                        entry.DateTime = DateTime.Now;

                        s.PutNextEntry(entry);

                        int sourceBytes;
                        do
                        {
                            sourceBytes = fs.Read(_buffer, 0, _bufSize);
                            crc.Update(_buffer, 0, sourceBytes);
                            s.Write(_buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);

                        entry.Crc = crc.Value;

                        fs.Close();
                    }
                }
                s.Finish();
                s.Close();
            }
        }

        /// <summary>
        /// 检查文件是否存在
        /// </summary>
        /// <param name="filePathList"></param>
        /// <returns></returns>
        private bool CheckFile(List<string> filePathList, string zipFilePath)
        {
            foreach (var path in filePathList)
            {
                if (String.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    SystemLogCtrl.Debug("源文件不存在！");
                    return false;
                }
            }
            //获取目录
            string zipPath = Directory.GetParent(zipFilePath).FullName;
            if (!File.Exists(zipPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(zipPath);
                directoryInfo.Create();
            }
            FileInfo fileInfo = new FileInfo(zipFilePath);
            if (fileInfo.Exists)
            {
                SystemLogCtrl.Debug("该文件已存在！需要重新选择路径");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 压缩多个文件
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="filenames"></param>
        private void ZipMoreFilesFunc(string zipFilePath, List<string> filenames)
        {
            using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFilePath)))
            {
                s.SetLevel(9);

                foreach (string file in filenames)
                {
                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;

                    s.PutNextEntry(entry);

                    using (FileStream fs = File.OpenRead(file))
                    {
                        int sourceBytes;
                        do
                        {
                            sourceBytes = fs.Read(_buffer, 0, _bufSize);
                            s.Write(_buffer, 0, sourceBytes);

                        } while (sourceBytes > 0);
                    }
                }
                s.Finish();
                s.Close();
            }
        }

        /// <summary>
        /// Copies the current entry of zipStream to filePath; Read stops at the end of that entry,
        /// not at the end of the archive.
        /// </summary>
        private void FileStreamWrite(ZipInputStream zipStream, string filePath)
        {
            using (FileStream streamWriter = File.Create(filePath))
            {
                while (true)
                {
                    int readLength = zipStream.Read(_buffer, 0, _bufSize);
                    if (readLength > 0)
                    {
                        streamWriter.Write(_buffer, 0, readLength);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 删除已经存在的文件
        /// </summary>
        /// <param name="filePath"></param>
        private void DeleteFile(string filePath, bool isConvert)
        {
            // Deletes only when the file exists and isConvert is true.
            if (File.Exists(filePath) & isConvert)
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Throws IOException unless targetPath, once fully resolved, lies under baseFolder; the
        /// callers in this class use this to confine every extracted file.
        /// </summary>
        private static void EnsureInsideFolder(string baseFolder, string targetPath)
        {
            string basePath = Path.GetFullPath(baseFolder);
            // Adding the trailing separator means base "C:\out" does not match "C:\output\x.txt"
            // merely because it shares the same prefix.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(targetPath);
            // The comparison ignores case, so "C:\OUT\a" counts as inside "C:\out\".
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Zip entry path is outside the target folder: " + targetPath);
            }
        }

        private void CreateDir(string filePath)
        {
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
        }

        /// <summary>
        /// 获取要解压的目标文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="entryPath"></param>
        /// <returns></returns>
        private string GetUnZipPath(string entryName, string entryPath, string fileName)
        {
            // For entry "a/b/c.txt", fileDir is "a\b": the folder entryPath\a\b is created and
            // returned. For a top-level entry, fileDir is empty and entryPath is returned.
            var fileDir = Path.GetDirectoryName(entryName);

            if (fileDir != "")
            {
                CreateDir(entryPath + _pathStr + fileDir);

                // 判断文件夹是不是跟本类文件在同一个目录下
                if (fileName != "" && fileDir.IndexOf(_pathStr) > 0)
                {
                    return entryPath + _pathStr + fileDir;
                }
            }
            else
            {
                // 文件
                if (fileName != "") { return entryPath; }
            }

            return entryPath;
        }

    }
}
