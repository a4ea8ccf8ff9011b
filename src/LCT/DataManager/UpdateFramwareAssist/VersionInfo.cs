using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.DataFormat.Receive.SendCard;
using Nova.LCT.GigabitSystem.DataFormat.Receive.ScanBoard;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using Nova.LCT.GigabitSystem.Log;
using System.Collections.Generic;

namespace LCT.DataManager.UpdateFramwareAssist
{
    /// <summary>
    /// 发卡应用程序版本
    /// </summary>
    public class XmlAboutProgramFiles
    {
        /// <summary>
        /// 发送卡型号
        /// </summary>
        public string SenderModel { get; set; }
        /// <summary>
        /// Files expected for this sender model, each with its version.
        /// </summary>
        public List<ProgramFilesProperty> ProgramFilesList { get; set; }
    }

    /// <summary>
    /// 文件属性
    /// </summary>
    public class ProgramFilesProperty
    {
        public string StrFileName { get; set; }
        public string StrFileVersion { get; set; }
    }


    /// <summary>
    /// 保存文件夹的路径
    /// </summary>
    public class XmlSaveFolderPath
    {
        public string StrFolderPath { get; set; }
    }

    /// <summary>
    /// 比较硬件版本与设置的环境版本
    /// </summary>
    public class CompareHardwareAndFileVersion
    {
       
        /// <summary>
        /// 1，应用程序版本信息。
        /// </summary>
        public int GetHardwareAppVersion { get; set; }

        /// <summary>
        /// 2，图片硬件版本信息(在线升级文件头中的版本)。
        /// </summary>
        public int GetImageHardwareHeaderVersion { get; set; }

        /// <summary>
        /// 3，图片硬件版本信息(在线升级文件尾版本信息)。
        /// </summary>
        public int GetImageHardwareTailVersion { get; set; }

        /// <summary>
        /// 4，网页硬件版本信息(在线升级文件头中的版本)。
        /// </summary>
        public int GetWebHardwareHeaderVersion { get; set; }

        /// <summary>
        /// 5，网页硬件版本信息(在线升级文件尾版本信息)。
        /// </summary>
        public int GetWebHardwareTailVersion { get; set; }

        /// <summary>
        /// 6，字库硬件版本信息(在线升级文件头版本信息)。
        /// </summary>
        public int GetWordStockHardwareHeaderVersion { get; set; }

        /// <summary>
        /// 7，字库硬件版本信息(在线升级文件尾版本信息)。
        /// </summary>
        public int GetWordStockHardwareTailVersion { get; set; }

        /// <summary>
        /// 读取文件的版本--图片
        /// </summary>
        public int ReadImageFileVersion { get; set; }

        /// <summary>
        /// 读取文件的版本--网页
        /// </summary>
        public int ReadWebFileVersion { get; set; }

        /// <summary>
        /// 读取文件的版本--字库
        /// </summary>
        public int ReadWordStockFileVersion { get; set; }
    }
}
