/*
 * Fetches receiving-card firmware packages from the cloud and orders them for display.
 * GetUpgradeFile serializes a CloudRequestParam, sends it through the HTTP client and maps each
 * returned CloudFileInfo into an UpgradeFileInfo. GetDataSourse groups those files by type, puts
 * files whose ModelId equals the ModelId property first, and within each name prefix lists
 * versions highest first (by CompareVersion) as ProgramInfo rows. SelectBest picks one file by the
 * same version rule. GetScanBoardNameByModuleID maps a scan-chip hardware or module ID to a board
 * name. ModelId is the only state kept between calls, and GetDataSourse reads it, so set it first.
 */
using MultiProgramUpdating.Common;
using MultiProgramUpdating.Model;
using Nova.LCT.GigabitSystem.CloudServerManager;
using Nova.LCT.GigabitSystem.Log;
using Newtonsoft.Json;
using ScanBoardConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MultiProgramUpdating.BLL
{
    public class CloudUpgradeContext
    {
        /// <summary>
        /// Supplies the version comparison and sorting used by SelectBest and SortUpgradeFile.
        /// </summary>
        readonly CommonFunction _commonFunction = new CommonFunction();
        readonly BackupRestoreHttpClient _httpClient = new BackupRestoreHttpClient();
        /// <summary>
        /// 接收卡型号标识符
        /// </summary>
        public int ModelId { get; set; } = 0;

        /// <summary>
        /// These are scan-chip hardware IDs. GetScanBoardNameByModuleID compares them with
        /// scanHardwareID, not moduleID, and answers them with DEFNAME without reading the board
        /// list.
        /// </summary>
        const int NV7508 = 1;//NV7508
        const int NV7512 = 2;//NV7512
        const int NV7516 = 4;//NV7516
        private const string DEFNAME = "_NV_V";

        /// <summary>
        /// 云端请求接收卡固件升级包
        /// </summary>
        /// <param name="cloudRequestParam"></param>
        /// <param name="node"></param>
        /// <param name="upgradeFiles"></param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool GetUpgradeFile(CloudRequestParam cloudRequestParam, string node, out List<UpgradeFileInfo> upgradeFiles)
        {
            // The out list is created before anything can fail, so callers never get null. If an
            // exception is thrown mid-loop, the list keeps the files added so far while the method
            // returns false.
            upgradeFiles = new List<UpgradeFileInfo>();
            string upgradeJsonString = string.Empty;
            try
            {
                string requestParam = Newtonsoft.Json.JsonConvert.SerializeObject(cloudRequestParam);
                upgradeJsonString = _httpClient.GetUpgradeFile(node, requestParam);
                if (string.IsNullOrEmpty(upgradeJsonString))
                {
                    SystemLogCtrl.Error($"CloudUpgradeContext >> GetUpgradeFile >> 获取接收卡固件包失败：云端请求失败！");
                    return false;
                }
                CloudResultModel cloudResultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<CloudResultModel>(upgradeJsonString);
                // An empty reply above counts as failure, but no reply object or a total of 0
                // counts as success with an empty list. Only total is checked, so entries in a
                // reply whose total is 0 are never read.
                if (cloudResultModel == null || cloudResultModel.FileCount == 0)
                {
                    SystemLogCtrl.Info($"CloudUpgradeContext >> GetUpgradeFile >> 云端未匹配到固件包！" + upgradeJsonString);
                    return true;
                }
                foreach (var file in cloudResultModel.CloudFileList)
                {
                    UpgradeFileInfo upgradeFile = new UpgradeFileInfo();

                    upgradeFile.FileType = (VersionType)file.VersionType;
                    upgradeFile.FileName = file.FileName;
                    upgradeFile.DownloadUrl = file.FilePath;
                    upgradeFile.DecodeIcList = file.DecodeIcList;
                    upgradeFile.DriveIcList = file.DriveIcList;
                    // A file without a receiving card gets ModelId 0 and keeps its default
                    // FunctionId of -1. When there are several cards, only the first card's IDs
                    // are kept.
                    if (file.ReceiveCardList == null || file.ReceiveCardList.Count == 0)
                    {
                        SystemLogCtrl.Error($"CloudUpgradeContext >> GetUpgradeFile >> 匹配到云端固件包，但未匹配到接收卡型号！");
                        upgradeFile.ModelId = 0;
                    }
                    else
                    {
                        upgradeFile.ModelId = file.ReceiveCardList[0].ModelId;
                        upgradeFile.FunctionId = file.ReceiveCardList[0].FunctionId;
                    }
                    upgradeFiles.Add(upgradeFile);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A parse error ends here, and so does a null file list with a nonzero total,
                // because the foreach throws. The raw reply is logged as well.
                SystemLogCtrl.Error($"CloudUpgradeContext >> GetUpgradeFile >> " + ex.Message);
                SystemLogCtrl.Error($"CloudUpgradeContext >> GetUpgradeFile >> 云端返回数据：" + upgradeJsonString);
                return false;
            }
        }

        /// <summary>
        /// 优选匹配文件 多版本功能使用
        /// </summary>
        /// <param name="matchFile"></param>
        /// <returns></returns>
        public UpgradeFileInfo SelectBest(List<UpgradeFileInfo> matchFile)
        {
            //出现多个匹配项，优选V数值高，也就是序号最靠前的一个
            var version0 = matchFile[0].FileName.Split('_');
            // Replacing V with a space turns "128_NV_V1.6.26.0.upk" into " 1.6.26.0.upk", and
            // int.Parse in CompareVersion accepts the leading space. matchFile must hold at least
            // one entry, since index 0 is read unchecked.
            string version0V = version0[version0.Length - 1].Replace('V', ' ');
            int k = 0;
            for (int j = 1; j < matchFile.Count; j++)
            {
                var version = matchFile[j].FileName.Split('_');
                string versionV = version[version.Length - 1].Replace('V', ' ');

                var rs = _commonFunction.CompareVersion(version0V, versionV);
                // CompareVersion returns one of its own arguments, so a changed string means file
                // j wins. On a tie it returns version2, which has the same value as version0V, so
                // the earliest of equal files is kept.
                if (rs != version0V)
                {
                    version0V = rs;
                    k = j;
                }
            }

            return matchFile[k];
        }

        /// <summary>
        /// 生成数据源 多版本功能使用
        /// </summary>
        /// <returns>返回程序信息列表</returns>
        public List<ProgramInfo> GetDataSourse(List<UpgradeFileInfo> matchFile)
        {
            List<ProgramInfo> _dataSource = new List<ProgramInfo>();
            if (matchFile.Count == 0)
                return _dataSource;

            List<UpgradeFileInfo> upgradefiles = new List<UpgradeFileInfo>();
            // Type groups are visited in ascending VersionType order, so every file of a lower
            // type comes before any file of a higher type.
            var groupByFileType = matchFile.GroupBy(s => s.FileType).OrderBy(s => s.Key).ToList();
            foreach (var groupFileTypeItem in groupByFileType)
            {
                //根据FileType排序后（升级文件类型,0--4排序, 是ordered by level）
                //分层：Type---Files
                SortByScanBdModelID(groupFileTypeItem.ToList(), out List<UpgradeFileInfo> hasModuleID, out List<UpgradeFileInfo> noModuleID);
                if (hasModuleID.Count > 0)
                {
                    upgradefiles.AddRange(SortUpgradeFile(hasModuleID));
                }
                if (noModuleID.Count > 0)
                {
                    upgradefiles.AddRange(SortUpgradeFile(noModuleID));
                }
            }
            foreach (var upgradefile in upgradefiles)
            {
                ProgramInfo info1 = new ProgramInfo();
                info1.ProgramName = upgradefile.FileName;
                info1.ProgramPath = upgradefile.DownloadUrl;
                _dataSource.Add(info1);
            }
            return _dataSource;
        }

        /// <summary>
        /// 排序UpgradeFileInfo
        /// </summary>
        /// <param name="groupFileTypeItem"></param>
        /// <returns></returns>
        private List<UpgradeFileInfo> SortUpgradeFile(List<UpgradeFileInfo> groupFileTypeItem)
        {
            // 按特定规则进行分组，第一个V左右两边,逐组进行排序。
            var groupByPrefix = groupFileTypeItem.GroupBy(s => ExtractPrefix(s.FileName)).OrderBy(s => s.Key).ToList();
            List<UpgradeFileInfo> list = new();
            foreach (var group in groupByPrefix)
            {
                // SortVersionCloud sorts this copy lowest first, and Reverse makes it highest
                // first. Prefixes are ordered as strings, not numbers, so "128_NV" comes before
                // "64_NV".
                List<UpgradeFileInfo> item = _commonFunction.SortVersionCloud(group.ToList());
                item.Reverse();
                list.AddRange(item);
            }
            return list;
        }

        /// <summary>
        /// 过滤扫描芯片
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        private void SortByScanBdModelID(List<UpgradeFileInfo> group, out List<UpgradeFileInfo> hasModuleID, out List<UpgradeFileInfo> noModuleID)
        {
            hasModuleID = new();
            noModuleID = new();

            foreach (var ss in group)
            {
                if (ss.ModelId == ModelId)
                {
                    hasModuleID.Add(ss);
                }
                else
                {
                    noModuleID.Add(ss);
                }
            }
        }

        /// <summary>
        /// 分离字符串前缀
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string ExtractPrefix(string input)
        {
            // For example, "98_NV_V1.3.30.0.upk" gives "98_NV". A name without "_V" forms its own
            // group under its full name.
            int index = input.IndexOf("_V");
            return index >= 0 ? input.Substring(0, index) : input;
        }

        /// <summary>
        /// 获取扫描芯片型号标识:NV7508 = 1;NV7512 = 2;NV7516 = 4;
        /// </summary>
        public string GetScanBoardNameByModuleID(int moduleID, int scanHardwareID)
        {
            switch (scanHardwareID)
            {
                case NV7508:
                case NV7512:
                case NV7516:
                    //考虑到下面这种升级包，文件名字里全部没有NV的字样，只能赋予一个通用文件名_NV_V。
                    //100_NV_V1.4.34.0.upk
                    //128_NV_V1.6.26.0.upk
                    //192_NV_V1.7.32.0.upk
                    //50_NV_V1.5.30.0.upk
                    //256_NV_V1.8.36.0.upk
                    //64_NV_V1.6.24.0.upk
                    //98_NV_V1.3.30.0.upk
                    return DEFNAME;
                default:
                    List<ScanBordInfo> scanBordList;
                    // Any other hardware ID reads ScanBordInfo.xml from the program data path on
                    // every call. A missing or empty list gives an empty string.
                    ConfiginfoFile.ReadScanBordInfoFromFile(ConfiginfoFile.ProgramDataPath + "ScanBordInfo.xml", out scanBordList);
                    if (scanBordList == null || scanBordList.Count == 0)
                        return string.Empty;

                    foreach (var scanBord in scanBordList)
                    {
                        if (scanBord.ModuleID != moduleID)
                            continue;

                        // For module IDs this helper accepts, the entry must also match
                        // scanHardwareID, and otherwise the search goes on. For other module IDs,
                        // the first entry with that module ID wins.
                        if (LCT.Utils.Helpers.CommonHelper.NVScanBordMouleID(moduleID))
                        {
                            if (scanBord.HardWareID == scanHardwareID)
                            {
                                return scanBord.ScanBordName;
                            }
                        }
                        else
                        {
                            return scanBord.ScanBordName;
                        }
                    }
                    return string.Empty;
            }
        }
    }
}
