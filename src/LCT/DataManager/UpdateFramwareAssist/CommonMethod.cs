/*
 * Builds firmware file lists for automatic upgrade. HWFileInfo entries are made from a
 * DataPackage's file configuration with Check set to true. GetUnSendFileList later collects the
 * names of entries whose Check has been cleared. A separate parser reads a text config of
 * name=hex-address lines into a dictionary keyed by address. Both list methods report failure by
 * returning false and leaving the out list null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.Common;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 硬件固件信息
    /// </summary>
    public class HWFileInfo
    {
        /// <summary>
        /// Starts true for every entry built from a package; entries later set to false are the
        /// ones GetUnSendFileList reports.
        /// </summary>
        public bool Check { get; set; }
        public string FileLabel { get; set; }
        public string FileName { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// 自动升级用到的公共方法
    /// </summary>
    public static class CommonMethod
    {
        /// <summary>
        /// 从列表中获取没找到的文件列表
        /// </summary>
        public static bool GetUnSendFileList(List<HWFileInfo> fileInfoList,out List<string> unSendFileList)
        {
            // On null input the out list stays null and false is returned; an empty input gives
            // true with an empty list.
            unSendFileList = null;
            List<string> tampUnSendFileList = new List<string>();
            if (fileInfoList == null)
            {
                return false;
            }

            var unSendSearch = fileInfoList.FindAll(s => !s.Check);
            unSendSearch.ForEach(s => tampUnSendFileList.Add(s.FileName));
            unSendFileList = tampUnSendFileList;
            return true;
        }

        /// <summary>
        /// 从DataPackage整包数据中获取file文件信息（发送卡、扫描板）
        /// </summary>
        public static bool GetFileInfoListFromDataPack(DataPackage pack,out List<HWFileInfo> fileInfoList)
        {
            fileInfoList = null;
            // A package with no file configuration entries counts as failure, so the caller gets
            // false and a null list rather than an empty one.
            if (pack.FileConfigInfoList == null || pack.FileConfigInfoList.Count == 0)
            {
                return false;
            }

            fileInfoList = new List<HWFileInfo>();
            foreach (var item in pack.FileConfigInfoList)
            {
                HWFileInfo file = new HWFileInfo();
                file.Check = true;
                file.FileLabel = item.FileLabel;
                file.FileName = item.FileName;
                file.Version = item.Version;
                fileInfoList.Add(file);
            }

            return true;
        }

           
        /// <summary>
        /// 解析视频拼接配置文件
        /// </summary>
        public static Dictionary<int, string> ParseVideoControlConfig(string fileName)
        {
            Dictionary<int, string> videoDictionary = new Dictionary<int, string>();
            try
            {
                if (File.Exists(fileName))
                {
                    using (StreamReader reader = new StreamReader(fileName))
                    {
                        while (!reader.EndOfStream)
                        {
                            string tempString = reader.ReadLine().Trim();
                            // Only lines that contain '=' and do not start with '#' are parsed.
                            // For example, 'Video1 = 0x1A' gives key 26 with name 'Video1'. A
                            // later line with the same address overwrites the earlier name.
                            if (tempString.Contains(@"=") && !tempString.StartsWith(@"#"))
                            {
                                string[] strArray = tempString.Split(new char[] { '=' });
                                string strName = strArray[0].Trim();
                                int intAddress = int.Parse(strArray[1].ToUpper().Replace("0X", ""), System.Globalization.NumberStyles.HexNumber);
                                videoDictionary[intAddress] = strName;
                            }
                        }

                    }
                }
                // A missing file gives an empty dictionary, but any read or parse error is logged
                // and gives null, so callers must handle both.
                return videoDictionary;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error(ex.Message);
                SystemLogCtrl.Error(@"解析视频配置文件失败");
                return null;
            }
        }
    }
}
