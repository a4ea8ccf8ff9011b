/*
 * Reads the model ID of the scanner board on the first link of a port and, depending on the model,
 * either its remark or its hardware ID. It also picks upgrade package files that fit the board.
 * GetScanBdId stores the ID and remark in static properties that MatchIdAndIc, SortFile and
 * GetDataSourse read later, so it must run first, and the values are shared by every instance.
 * MatchProgram chooses among matching by model ID plus ICs, by ICs only, or by nothing, and
 * returns file names taken as the last backslash segment of each PackagePath. SelectBest then
 * picks the highest version, and GetDataSourse orders the names for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.ChipMaker;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using MultiProgramUpdating.Common;
using MultiProgramUpdating.Model;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.Common.Chip;
using Nova.LCT.Message.Client;
using LCT.Utils.Models;
using LCT.DataManager;
using LCT.DataManager.CommonDataManager;
using LCT.Utils.Helpers;

namespace MultiProgramUpdating.BLL
{
    public class Matching
    {
        /// <summary>
        /// ModelID, DH-7508
        /// </summary>
        private const int _idDh7508 = 0x4654;
        /// <summary>
        /// ModeID, DH7512
        /// </summary>
        private const int _idDh7512 = 0x4650;
        /// <summary>
        /// ModelID, MRV532
        /// </summary>
        private const int _idMrv532 = 0x4817;
        /// <summary>
        /// 解码IC类型
        /// </summary>
        private const int _decodeIcType = 1;
        /// <summary>
        /// 驱动IC类型
        /// </summary>
        private const int _driverIcType = 0;

        /// <summary>
        /// Cleared by each GetScanBdId and set only when the remark read succeeds for one of the
        /// three listed models, so a match never sees another card's remark.
        /// </summary>
        public static VersionItem ScanBdVersion { get; private set; }

        /// <summary>
        /// Stays null when the parameterless constructor is used; GetScanBdId then returns false at
        /// once.
        /// </summary>
        private readonly ILCTServerBaseProxy _serverProxy = null;

        private readonly string _selectedPortName = string.Empty;

        /// <summary>
        /// Stays -1 until a read succeeds and goes back to -1 when a read fails. Package ModuleIDs
        /// are compared as its lower-case hex text.
        /// </summary>
        public static int ModelId { get; private set; } = -1;

        private readonly CommonFunction _commonFunction = new CommonFunction();

        public Matching(ILCTServerBaseProxy serverProxy, string selectedPortName)
        {
            this._serverProxy = serverProxy;
            this._selectedPortName = selectedPortName;
        }

        /// <summary>
        /// Leaves the proxy and port unset; matching methods and IsSupNcp, which takes its own
        /// proxy, still work.
        /// </summary>
        public Matching()
        {
        }

        /// <summary>
        /// 获取扫描板的ModelID
        /// </summary>
        /// <param name="modelId"></param>
        /// <param name="hardwarID">云升级的时候读取扫描板ID</param>
        /// <returns></returns>
        public bool GetScanBdId(bool isCloudUpgrade, out int modelId, out int hardwarID)
        {
            // Both outputs start at -1, so the early returns before the link lookup report -1.
            modelId = -1;
            hardwarID = -1;
            // Cleared before any read, so a failed or non-remark run cannot leave an earlier
            // board's remark behind.
            ScanBdVersion = null;
            if (_serverProxy == null || _serverProxy.EquipmentTable == null
                || !_serverProxy.EquipmentTable.ContainsKey(this._selectedPortName))
                return false;
            // The equipment type count is passed on as the number of boards to search for the
            // first link.
            int scanBdCount = _serverProxy.EquipmentTable[this._selectedPortName].EquipTypeCount;
            HardWareFirstLink firstLink = new HardWareFirstLink();

            ScanBoardPositionNew firstLinkScanBdPos = firstLink.GetFirstLinkScanBdPos(_serverProxy, this._selectedPortName, scanBdCount);
            // After this point, a failed link or read reports modelId 0 rather than -1. A failed
            // link also leaves the static ModelId at its previous value.
            modelId = 0;
            // An empty port name on the returned position means no first link was found.
            if (string.IsNullOrEmpty(firstLinkScanBdPos.SelectedPortName))
            {
                SystemLogCtrl.Error("通信口为空，获取Link失败");
                return false;
            }
            ReadScanBdData readScanBdData = new ReadScanBdData();
            byte[] data;
            bool flag = readScanBdData.ReadScanBdId(_serverProxy, firstLinkScanBdPos, out data);
            if (flag)
            {
                //小端模式modelId
                modelId = (data[0]) + (data[1] << 8);
                // Example: bytes 0x54, 0x46 give 0x54 + 0x4600 = 0x4654, the DH-7508 ID, which
                // then leads to the remark read.
                ModelId = modelId;
                // In this branch the hardware ID is read instead of the remark, so ScanBdVersion
                // stays null for that case.
                if (isCloudUpgrade && ModelId == _idMrv532)
                {
                    hardwarID = GetHardwarID(firstLinkScanBdPos);
                }
                else
                {
                    GetScanBdRemark(firstLinkScanBdPos);
                }
                return true;
            }
            else
            {
                ModelId = -1;
                SystemLogCtrl.Error("回读ModelId失败");
                return false;
            }
        }

        /// <summary>
        /// 获取扫描板的Remark
        /// </summary>
        private void GetScanBdRemark(ScanBoardPositionNew scanBdPos)
        {
            // Boards of other models skip the read, so ScanBdVersion stays null for them.
            if (ModelId == _idDh7508 || ModelId == _idDh7512 || ModelId == _idMrv532)
            {
                ReadScanBdData readScanBdData = new ReadScanBdData();
                VersionItem versionInfo;
                bool flag = readScanBdData.ReadScanBdRemark(_serverProxy, scanBdPos, out versionInfo);
                if (flag)
                {
                    ScanBdVersion = versionInfo;
                }
            }
        }

        /// <summary>
        /// 获取硬件ID
        /// </summary>
        /// <param name="firstLinkScanBdPos"></param>
        /// <returns></returns>
        private int GetHardwarID(ScanBoardPositionNew firstLinkScanBdPos)
        {
            ReadScanBdData scanBdData = new ReadScanBdData();
            return scanBdData.GetHardwarID(_serverProxy, firstLinkScanBdPos);
        }

        /// <summary>
        /// 是否支持隔离    
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="selectedPortName"></param>
        /// <returns></returns>
        public bool IsSupNcp(ILCTServerBaseProxy serverProxy, string selectedPortName)
        {
            // Uses only its parameters, not the instance fields, so it works on an instance built
            // without a proxy.
            if (serverProxy == null || serverProxy.EquipmentTable == null || !serverProxy.EquipmentTable.ContainsKey(selectedPortName))
            {
                SystemLogCtrl.Error("服务异常");
                return false;
            }
            int scanBdCount = serverProxy.EquipmentTable[selectedPortName].EquipTypeCount;
            HardWareFirstLink firstLink = new HardWareFirstLink();
            ScanBoardPositionNew firstLinkScanBdPos = firstLink.GetFirstLinkScanBdPos(serverProxy, selectedPortName, scanBdCount);
            if (string.IsNullOrEmpty(firstLinkScanBdPos.SelectedPortName))
            {
                SystemLogCtrl.Error("通信口为空，获取Link失败");
                return false;
            }
            ReadScanBdData readScanBdData = new ReadScanBdData();
            byte[] data;
            bool flag = readScanBdData.ReadSupportNcp(serverProxy, firstLinkScanBdPos, out data);
            if (flag)
            {
                // Bit 4 of the first byte flags NCP support: 0x13 passes, 0x03 fails.
                if((data[0] & 0x10) == 0x10)
                {
                    return true;
                }
                else
                {
                    SystemLogCtrl.Error("回读成功，不支持NCP隔离");
                    return false;
                }
            }
            else
            {
                SystemLogCtrl.Error("回读功能列表失败");
                return false;
            }          
        }

        #region 用以自动查找升级程序的方法
        /// <summary>
        /// 匹配升级程序
        /// </summary>
        /// <param name="msg">返回字符串信息</param>
        /// <param name="modelId">扫描板的modelId</param>
        /// <param name="isAuto">是否采用自动匹配模式</param>
        /// <param name="driver">通过内部驱动查找的扫描板驱动IC值</param>
        /// <param name="decode">通过内部驱动查找的扫描板解码IC值</param>
        /// <param name="loadFile">解析的升级程序包文件</param>
        /// <param name="matchFile">匹配到的文件</param>
        /// <returns></returns>
        public AutoMatchResult MatchProgram(string msg, int modelId, bool isAuto, int driver, int decode, MultiPackage loadFile, out List<string> matchFile)
        {
            matchFile = new List<string>();
            if (isAuto)
            {
                // In auto mode a model ID with no package at all is reported as ModelIdFail before
                // the ICs are checked. The file list from this step is then replaced by
                // MatchIdAndIc.
                if (this.MatchModelId(modelId, loadFile, out matchFile) == 0)
                {
                    return AutoMatchResult.ModelIdFail;
                }
                // Auto mode needs both IC values; if either is -1 it stops with NoMatch and an
                // empty list.
                if (driver == -1 || decode == -1)
                {
                    return AutoMatchResult.NoMatch;
                }
                MatchIdAndIc(modelId, driver, decode, loadFile, out matchFile);
            }
            else
            {
                // In manual mode both values at -1 list every package. Otherwise MatchIc ignores
                // whichever value is -1.
                if (driver == -1 && decode == -1)
                {
                    MatchAll(loadFile, out matchFile);
                }
                else
                {
                    MatchIc(driver, decode, loadFile, out matchFile);
                }
            }
            // Whatever path was taken, an empty result is MatchFail.
            if (matchFile.Count == 0)
            {
                return AutoMatchResult.MatchFail;
            }
            return AutoMatchResult.MatchSuccess;
        }
        /// <summary>
        /// 根据ModelID和ic查找匹配程序, 著是查解码IC，从是查驱动IC
        /// </summary>
        /// <param name="modelId">输入的ModelID</param>
        /// <param name="driver">输入的Driver</param>
        /// <param name="decode">输入的Decode</param>
        /// <param name="loadFile">升级程序信息</param>
        /// <param name="matchFile">出参，匹配到的程序包文件</param>
        /// <returns></returns>
        public int MatchIdAndIc(int modelId, int driver, int decode, MultiPackage loadFile, out List<string> matchFile)
        {
            // Convert.ToString with base 16 yields lower-case hex without padding, e.g. 0x4654
            // gives "4654", so ModuleID must be written the same way.
            string moduleId = Convert.ToString(modelId, 16);
            matchFile = new List<string>();
            List<string> decodeFile = new List<string>();
            List<string> driverFile = new List<string>();
            foreach (ScannerConfigItem scannerConfig in loadFile.ScannerConfig)
            {
                // A model ID of -1 turns the filter off and every scanner configuration is
                // searched.
                if (modelId != -1 && !moduleId.Equals(scannerConfig.ModuleID))
                {
                    continue;
                }
                foreach (ChipSupportsItem icItem in scannerConfig.ChipSupports)
                {
                    // These three models also require the package folder to be named in the board
                    // remark.
                    if (modelId == _idDh7508 || modelId == _idDh7512 || modelId == _idMrv532)
                    {
                        // ScanBdVersion is null if the remark read never succeeded; an unread
                        // remark then matches no folder.
                        string remark = ScanBdVersion?.Remark ?? string.Empty;
                        MatchIcDependName(remark, decode, _decodeIcType, scannerConfig, icItem, ref decodeFile);
                        MatchIcDependName(remark, driver, _driverIcType, scannerConfig, icItem, ref driverFile);
                    }
                    else
                    {
                        MatchOneIc(decode, _decodeIcType, scannerConfig, icItem, ref decodeFile);
                        MatchOneIc(driver, _driverIcType, scannerConfig, icItem, ref driverFile);
                    }
                }
            }
            // 这样写只是为了匹配值-1时，全匹配ic名
            if (driver == -1)
            {
                matchFile = decodeFile;
            }
            else if (decode == -1)
            {
                matchFile = driverFile;
            }
            else
            {
                // When both ICs are given, a file must match on both, e.g. decode [a, b] and
                // driver [b, c] give [b].
                matchFile = FindCommonFile(decodeFile, driverFile);
            }
            return matchFile.Count;
        }

        /// <summary>
        /// 只按IC查升级包, IC值 = -1时，全匹配Ic值得到的包
        /// </summary>
        /// <param name="driver">从内部驱动查找到的driver值</param>
        /// <param name="decode">从内部驱动查找到的decode值</param>
        /// <param name="loadFile">升级包把文件</param>
        /// <param name="matchFile">匹配出来的文件</param>
        public int MatchIc(int driver, int decode, MultiPackage loadFile, out List<string> matchFile)
        {
            matchFile = new List<string>();
            List<string> decodeFile = new List<string>();
            List<string> driverFile = new List<string>();
            // Unlike MatchIdAndIc, this ignores ModuleID and searches every scanner configuration.
            foreach (ScannerConfigItem scannerConfig in loadFile.ScannerConfig)
            {
                foreach (ChipSupportsItem icItem in scannerConfig.ChipSupports)
                {
                    MatchOneIc(decode, _decodeIcType, scannerConfig, icItem, ref decodeFile);
                    MatchOneIc(driver, _driverIcType, scannerConfig, icItem, ref driverFile);
                }
            }
            // 这样写只是为了匹配值-1时，全匹配ic名
            if (driver == -1)
            {
                matchFile = decodeFile;
            }
            else if (decode == -1)
            {
                matchFile = driverFile;
            }
            else
            {
                matchFile = FindCommonFile(decodeFile, driverFile);
            }
            return matchFile.Count;
        }

        /// <summary>
        /// 都不查，得到列表里所有升级程序包文件
        /// </summary>
        /// <param name="loadFile">升级程序包文件</param>
        /// <param name="matchFile">匹配到的升级程序包文件</param>
        /// <returns></returns>
        public int MatchAll(MultiPackage loadFile, out List<string> matchFile)
        {
            // A null package gives an empty list instead of throwing.
            if (loadFile == null)
            {
                matchFile = new List<string>();
                return 0;
            }
            matchFile = new List<string>();
            foreach (ScannerConfigItem scannerConfig in loadFile.ScannerConfig)
            {
                // Paths without a backslash are kept whole here, unlike in the IC matchers, which
                // skip them.
                string[] packagePath = scannerConfig.PackagePath.Split('\\');
                matchFile.Add(packagePath[packagePath.Length - 1]);
            }
            return matchFile.Count;
        }

        /// <summary>
        /// 匹配的到IC程序包，且IC支持的扫描板类型正确，添加到文件集合中
        /// </summary>
        /// <param name="icName">要匹配的IC值</param>
        /// <param name="icType">Ic值的类型，decode或driver</param>
        /// <param name="scannerConfig">扫描板升级配置</param>
        /// <param name="icItem">支持的IC</param>
        /// <param name="matchFile">匹配出来的文件</param>
        private void MatchOneIc(int icName, int icType, ScannerConfigItem scannerConfig, ChipSupportsItem icItem, ref List<string> matchFile)
        {
            // -1 means that IC is not being matched, so nothing is added.
            if (icName != -1)
            {
                // ChipCode is read as hex, e.g. "1A" equals 26; ChipType 0 is driver and 1 is
                // decode.
                if (icItem.ChipType == icType && Convert.ToInt32(icItem.ChipCode, 16) == icName)
                {
                    // Only paths containing a backslash count; the last segment is taken as the
                    // file name.
                    if (!string.IsNullOrEmpty(scannerConfig.PackagePath) && scannerConfig.PackagePath.Contains("\\"))
                    {
                        string[] packagePath = scannerConfig.PackagePath.Split('\\');
                        matchFile.Add(packagePath[packagePath.Length - 1]);
                    }
                }
            }
        }

        /// <summary>
        /// DH-7512 和 DH-7508 扫描板的ic名称根据扫描板的类名称来匹配
        /// </summary>
        /// <param name="scanBdRemark">扫描板的类型名称</param>
        /// <param name="icName"></param>
        /// <param name="icType"></param>
        /// <param name="scannerConfig"></param>
        /// <param name="icItem"></param>
        /// <param name="matchFile"></param>
        private void MatchIcDependName(string scanBdRemark,int icName, int icType, ScannerConfigItem scannerConfig, 
            ChipSupportsItem icItem, ref List<string> matchFile)
        {
            if (icName != -1)
            {
                if (icItem.ChipType == icType && Convert.ToInt32(icItem.ChipCode, 16) == icName)
                {
                    if (!string.IsNullOrEmpty(scannerConfig.PackagePath) && scannerConfig.PackagePath.Contains("\\"))
                    {
                        string[] packagePath = scannerConfig.PackagePath.Split('\\');
                        // Example: for "pkg\X\f.bin" the segments are pkg, X and f.bin, so f.bin
                        // is added only if the remark contains "X". With exactly two segments,
                        // segment 1 is the file name itself.
                        if(packagePath.Length >= 2 && scanBdRemark.Contains(packagePath[1]) )
                        {
                            matchFile.Add(packagePath[packagePath.Length - 1]);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// 按ModeId查，得到程序包
        /// </summary>
        /// <param name="modelId">输入的ModelId</param>
        /// <param name="loadFile">升级程序包</param>
        /// <param name="matchFile">匹配到的程序包文件</param>
        /// <returns></returns>
        private int MatchModelId(int modelId, MultiPackage loadFile, out List<string> matchFile)
        {
            // Same unpadded lower-case hex comparison as MatchIdAndIc, but here -1 becomes
            // "ffffffff" and is compared like any other ID.
            string moduleId = Convert.ToString(modelId, 16);
            matchFile = new List<string>();
            foreach (ScannerConfigItem scannerConfig in loadFile.ScannerConfig)
            {
                if (moduleId.Equals(scannerConfig.ModuleID))
                {
                    string[] packagePath = scannerConfig.PackagePath.Split('\\');
                    matchFile.Add(packagePath[packagePath.Length - 1]);
                }
            }
            return matchFile.Count;
        }

        /// <summary>
        /// 查找decodeFile和driverfile中出现的共同文件，并返回
        /// </summary>
        /// <param name="decodeFile">按照decode的查找到的文件</param>
        /// <param name="driverFile">按照driver的查找到的文件</param>
        /// <returns>文件列表</returns>
        private List<string> FindCommonFile(List<string> decodeFile, List<string> driverFile)
        {
            // Order follows decodeFile, and each decode entry is added at most once per
            // occurrence. For example, decode [a, b, a] with driver [a] gives [a, a].
            List<string> matchFile = new List<string>();
            for (int i = 0; i < decodeFile.Count; i++)
            {
                for (int j = 0; j < driverFile.Count; j++)
                {
                    if (decodeFile[i] == driverFile[j])
                    {
                        matchFile.Add(decodeFile[i]);
                        break;
                    }
                }
            }
            return matchFile;
        }

        /// <summary>
        /// 将匹配到的程序包文件按照模块类型和版本排序
        /// </summary>
        /// <param name="matchFile">匹配到的文件</param>
        /// <param name="loadFile">升级报文件</param>
        /// <returns>排序后的将匹配到的程序包文件</returns>
        public string SelectBest(List<string> matchFile, MultiPackage loadFile)
        {
            // matchFile must not be empty. Each name is mapped to the first configuration whose
            // path merely contains it as a substring.
            ScannerConfigItem scannerConfig =
                loadFile.ScannerConfig.Find(a => a.PackagePath.Contains(matchFile[0]));
            string[] path = scannerConfig.PackagePath.Split('_');
            // The version is the text after the last underscore in the path, with each 'V' turned
            // into a space, e.g. "x_V1.2" gives " 1.2".
            string best = path[path.Length - 1].Replace('V', ' ');
            int bestIndex = 0;
            for (int i = 1; i < matchFile.Count; i++)
            {
                scannerConfig =
                    loadFile.ScannerConfig.Find(a => a.PackagePath.Contains(matchFile[i]));
                path = scannerConfig.PackagePath.Split('_');
                string version = path[path.Length - 1].Replace('V', ' ');
                string larger = _commonFunction.CompareVersion(best, version);
                // The index moves only when CompareVersion returns something other than the
                // current best string.
                if (larger != best)
                {
                    best = larger;
                    bestIndex = i;
                }
            }
            return matchFile[bestIndex];
        }

        /// <summary>
        /// 将匹配到的程序包文件按照模块类型和版本排序
        /// </summary>
        /// <param name="matchFile">匹配到的文件</param>
        /// <param name="loadFile">升级报文件</param>
        /// <returns>排序后的将匹配到的程序包文件</returns>
        private List<string> SortFile(List<string> matchFile, MultiPackage loadFile)
        {
            // Configurations are grouped by Name so that each module's files are collected
            // together.
            List<ScannerConfigItem> list = loadFile.ScannerConfig;
            var groups = from scannerConfigItem in list
                         group scannerConfigItem by scannerConfigItem.Name into scannerConfigs
                         select scannerConfigs;
            List<string> result = new List<string>();
            List<string> otherFiles = new List<string>();
            // 每个模块名相同的扫描板升级文件分到一组
            foreach (var group in groups)
            {
                List<string> groupFiles = new List<string>();
                // 对每个模块扫描板升级文件按照ic名称匹配
                for (int i = 0; i < group.Count(); i++)
                {
                    // 选出名称匹配的（扫描板的模块名称是由内部驱动IC名字和内部解码IC名字拼接而成）
                    SortByScanBdName(group, i, matchFile, ref groupFiles, ref result);
                }
                // Files whose ModuleID differs from the board's go through SortVersion and are
                // then reversed, group by group.
                if (groupFiles.Count > 0)
                {
                    _commonFunction.SortVersion(groupFiles);
                    groupFiles.Reverse();
                    otherFiles.AddRange(groupFiles);
                }
            }
            // Files whose ModuleID equals the board's ModelId are collected across all groups and
            // placed ahead of the per-group lists.
            if (result.Count > 0)
            {
                _commonFunction.SortVersion(result);
                result.Reverse();
            }
            result.AddRange(otherFiles);
            return result;
        }

        /// <summary>
        /// 用扫描板名称匹配
        /// </summary>
        /// <param name="group">扫描板升级列表</param>
        /// <param name="index"></param>
        /// <param name="matchFile"></param>
        /// <param name="noModuleID">名称相同的</param>
        /// <param name="hasModuleID"></param>
        private void SortByScanBdName(IGrouping<string, ScannerConfigItem> group, int index,
            List<string> matchFile, ref List<string> noModuleID, ref List<string> hasModuleID)
        {
            // A matched name is added once for every configuration whose path contains it, so one
            // name can appear several times.
            ScannerConfigItem scannerConfig = group.ElementAt(index);
            for (int j = 0; j < matchFile.Count; j++)
            {
                if (scannerConfig.PackagePath.Contains(matchFile[j]))
                {
                    // ModelId is compared as unpadded lower-case hex; at -1 it becomes "ffffffff"
                    // and every file goes to noModuleID.
                    if (scannerConfig.ModuleID == Convert.ToString(ModelId, 16))
                    {
                        hasModuleID.Add(matchFile[j]);
                    }
                    else
                    {
                        noModuleID.Add(matchFile[j]);
                    }
                }
            }
        }

        /// <summary>
        /// 填充界面列表
        /// </summary>
        /// <param name="matchFile"></param>
        /// <param name="loadFile"></param>
        /// <returns></returns>
        public List<ProgramInfo> GetDataSourse(List<string> matchFile, MultiPackage loadFile)
        {
            List<ProgramInfo> dataSourse = new List<ProgramInfo>();
            if (matchFile.Count == 0)
            {
                return dataSourse;
            }
            // Display order is the SortFile order: files for the board's model ID first, then the
            // rest by group.
            matchFile = SortFile(matchFile, loadFile);
            for (int k = 0; k < matchFile.Count; k++)
            {
                foreach (ScannerConfigItem scannerConfig in loadFile.ScannerConfig)
                {
                    string[] packagePath = scannerConfig.PackagePath.Split('\\');
                    // The first configuration whose path contains the name supplies the shown
                    // name, its last path segment. A name found in no path is dropped.
                    if (scannerConfig.PackagePath.Contains(matchFile[k]))
                    {
                        ProgramInfo program = new ProgramInfo();
                        program.ProgramName = packagePath[packagePath.Length - 1];
                        dataSourse.Add(program);
                        break;
                    }
                }
            }
            return dataSourse;
        }

        #endregion
    }
}
