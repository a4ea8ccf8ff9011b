/*
 * Finds the firmware package folder to use under a folder the user picked and publishes the
 * outcome through static properties. If the folder holds GroupPackConfig.ini, that file is read as
 * JSON and its ScannerConfig entries become package-path and chip-tuple records. The first record,
 * searching from the end, with a tuple matching the chip from ChipID.cfg supplies
 * MatchingChipPath. Without that file, the folder tree is searched for a hardware config that
 * deserializes into a DataPackage listing files. All state is static and overwritten by each call,
 * so callers should read the properties right after MatchingChipProgramPath returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json.Linq;
using Nova.LCT.GigabitSystem.Log;
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.Common.ChipData;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using SyveTra.FloorTileScreen.Common;

namespace LCT.DataManager.UpdateFramwareAssist
{
    public static class MatchingChipModel
    {
        public static bool IsMatchingChipProgram { get; set; }

        public static string MatchingChipName { get; set; }

        public static string MatchingChipPath { get; set; }

        private static string MatchingFileNamePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChipID.cfg");

        private static string GroupPackConfigName = "GroupPackConfig.ini";

        public static bool IsAllMatchingPath { get; set; }

        /// <summary>
        /// Reused for every candidate config rather than created per call.
        /// </summary>
        private static DataPackage dataPack = new DataPackage();
        /// <summary>
        /// Returns false for a null dialog, a logged exception, no chip match, or a package found
        /// among several subfolders. Returns true for a chip match, a config directly in the
        /// folder, no subfolders, a package under a single subfolder, or no package found at all.
        /// _fileInfoList is filled only by the folder-tree search.
        /// </summary>
        public static bool MatchingChipProgramPath(System.Windows.Forms.FolderBrowserDialog openFolder, out List<HWFileInfo> _fileInfoList)
        {
            _fileInfoList = new List<HWFileInfo>();
            if (openFolder == null) return false;

            MatchingChipPath = openFolder.SelectedPath;
            IsAllMatchingPath = false;

            string json_file_name = Path.Combine(openFolder.SelectedPath, GroupPackConfigName);
            List<MatchResult> results = new List<MatchResult>();
            int num = 0;

            //有整包版本配置文件
            if (File.Exists(json_file_name))
            {
                try
                {
                    var objectInfo = (Newtonsoft.Json.JsonConvert.DeserializeObject(File.ReadAllText(json_file_name, Encoding.UTF8)) as Newtonsoft.Json.Linq.JToken).ToObject<dynamic>();
                    Newtonsoft.Json.Linq.JObject[] targets = (objectInfo?.ScannerConfig as Newtonsoft.Json.Linq.JToken).ToObject<Newtonsoft.Json.Linq.JObject[]>();

                    //2.获取第一级节点的字段
                    ParseProgramFile(results, targets);

                    //3.匹配ChipID
                    string matchItem = String.Empty;
                    num = 0;
                    // An empty list matches nothing, as when every entry has been checked.
                    if (results.Count == 0) return false;
                    // Walks the records from last to first, so later ScannerConfig entries take
                    // precedence. A record matches when one of its tuples has ChipType 0 and a
                    // ChipCode equal to LoadMatchingChip's return, which rereads ChipID.cfg for
                    // each tuple tested. If every record misses, false is returned and
                    // IsMatchingChipProgram is left unchanged.
                    for (int i = results.Count - 1; i >= 0; i--)
                    {
                        var result = results[i].ChipTuples.Where(item => item.Item2 == 0&& item.Item1 == LoadMatchingChip(MatchingFileNamePath));
                        matchItem = result.Count() > 0 ? results[i].PackagePath : string.Empty;
                        if (!string.IsNullOrEmpty(matchItem))
                        {
                            break; ;
                        }
                        num++;
                        if (num >= results.Count) return false;
                    }

                    // Stores the PackagePath text exactly as written in the JSON, not combined
                    // with the selected folder.
                    MatchingChipPath = matchItem;
                    IsMatchingChipProgram = true;
                    return true;
                }
                catch (Exception ex)
                {
                    SystemLogCtrl.Error(ex.ToString());
                    return false;
                }
            }
            else
            {
                try
                {
                    //无整版本配置文件
                    IsMatchingChipProgram = false;

                    // A hardware config directly in the chosen folder means the folder itself is
                    // the package. True is returned with an empty file list, and MatchingChipPath
                    // stays as that folder.
                    string fileName = HardwareFileHandle.GetHardwareConfigFilePath(openFolder.SelectedPath);
                    if (File.Exists(fileName))
                    {
                        return true;
                    }

                    //获取files路径下的文件夹目录
                    List<string> pathFiles = new List<string>();
                    DirectoryInfo theFolder = new DirectoryInfo(openFolder.SelectedPath);
                    foreach (DirectoryInfo nextFolder in theFolder.GetDirectories())
                    {
                        pathFiles.Add(openFolder.SelectedPath + "\\" + nextFolder.Name);
                    }

                    //未找到文件
                    if (pathFiles.Count == 0)
                    {
                        return true;
                    }
                    //只有一级目录
                    else if (pathFiles.Count == 1)
                    {
                        // With one subfolder, the whole tree from the selected folder down is
                        // tried, deepest folders first and the selected folder last. The first
                        // config that deserializes and lists files wins. A config that
                        // deserializes but lists no files leaves _fileInfoList null, and the
                        // search goes on.
                        List<string> filesPath = getFilesPath(openFolder.SelectedPath);
                        for (int i = 0; i < filesPath.Count; i++)
                        {
                            string fileConfigPathName = HardwareFileHandle.GetHardwareConfigFilePath(filesPath[i]);
                            if (HardwareFileHandle.ParamDeSerializedXmlFromFile<DataPackage>(fileConfigPathName, ref dataPack) && CommonMethod.GetFileInfoListFromDataPack(dataPack, out _fileInfoList))
                            {
                                IsAllMatchingPath = true;
                                MatchingChipPath = filesPath[i];
                                IsMatchingChipProgram = true;
                                return true;
                            }

                        }

                    }
                    //逻辑1：如果files路径下有多个子文件夹
                    else if (pathFiles.Count > 1)
                    {
                        // With several subfolders, each is searched in turn. A hit records
                        // MatchingChipPath and fills the list but returns false, and
                        // IsMatchingChipProgram stays false.
                        List<string> filesPath = new List<string>();
                        for (int i = 0; i < pathFiles.Count; i++)
                        {
                            filesPath = getFilesPath(pathFiles[i]);
                            for (int j = 0; j < filesPath.Count; j++)
                            {
                                string fileConfigPathName = HardwareFileHandle.GetHardwareConfigFilePath(filesPath[j]);
                                if (HardwareFileHandle.ParamDeSerializedXmlFromFile<DataPackage>(fileConfigPathName, ref dataPack) && CommonMethod.GetFileInfoListFromDataPack(dataPack, out _fileInfoList))
                                {
                                    MatchingChipPath = filesPath[j];
                                    return false;
                                }

                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    SystemLogCtrl.Error(ex.ToString());
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Each target needs ChipSupports and PackagePath properties, or the dictionary lookup
        /// throws. One record is added per ChipSupports element, each with the target's PackagePath
        /// and all its chip tuples, so three supports give three identical records. ChipCode and
        /// ChipType are parsed as hexadecimal, so "1A" gives 26. The tuple query is lazy and runs
        /// again each time it is enumerated.
        /// </summary>
        private static void ParseProgramFile(List<MatchResult> results, JObject[] targets)
        {
            if (targets != null)
            {
                var search = from x in targets
                             select x.Properties().ToDictionary(k => k.Name);
                foreach (var fields in search)
                {
                    var inner = from y in fields["ChipSupports"].Value.Cast<Newtonsoft.Json.Linq.JToken>()
                                select y.ToObject<Newtonsoft.Json.Linq.JObject>();

                    //第一层 至少一个 总包目录
                    if ((inner.Any() && inner.Count() > 0))
                    {
                        results.AddRange(from x in inner
                                         select new MatchResult
                                         {
                                             PackagePath = ((string)fields["PackagePath"].Value),
                                             ChipTuples = from k in fields["ChipSupports"].Value.ToObject<JObject[]>()
                                                          select new Tuple<int, int>
                                                          (Convert.ToInt32((string)k.Property("ChipCode").Value, 16),
                                                           Convert.ToInt32((string)k.Property("ChipType").Value, 16))
                                         });


                    }
                }

            }

        }

        /// <summary>
        /// Existence is checked on MatchingFileNamePath, while sections are read from fileNamePath.
        /// A missing file returns 0, so the matcher then looks for ChipCode 0. If the ChipID
        /// section does not hold exactly one item, MatchingChipName gets the fallback text and 0 is
        /// returned. Otherwise the MatchingChip item is deserialized from JSON, its ChipName is
        /// stored and its ChipType is returned.
        /// </summary>
        public static int LoadMatchingChip(string fileNamePath)
        {

            string section = "ChipID";

            ConfigIni configIni = new ConfigIni(65535);

            if (!File.Exists(MatchingFileNamePath))
            {
                return 0; ;
            }
            IEnumerable<ConfigIni.Item> chipIDItems = configIni.GetSections(fileNamePath)
                .FirstOrDefault(x => x.Name == section)?.Items;

            IEnumerable<ConfigIni.Item> items = chipIDItems ?? Enumerable.Empty<ConfigIni.Item>();
            if (items != null && items.Count() == 1)
            {
                MatchingChip matchingChip = (MatchingChip)Newtonsoft.Json.JsonConvert.DeserializeObject(items.FirstOrDefault(item => item.Key == "MatchingChip").Value, new MatchingChip().GetType());
                MatchingChipName = matchingChip.ChipName;
                return matchingChip.ChipType;
            }

            MatchingChipName = "获取异常";
            return 0;
        }

        /// <summary>
        /// Returns pathName and every folder beneath it, deepest first and pathName last, with
        /// direct children listed twice. For example, root holding A (with A1) and B gives A1, A1,
        /// A, B, A, B, root.
        /// </summary>
        private static List<string> getFilesPath(string pathName)
        {
            List<string> filesPath = new List<string>();

            string[] files = Directory.GetDirectories(pathName);
            for (int i = 0; i < files.Length; i++)
            {
                filesPath.AddRange(getFilesPath(files[i]));
            }

            filesPath.AddRange(files);
            filesPath.AddRange(new string[] { pathName });

            return filesPath;
        }

        internal struct MatchResult
        {
            public string PackagePath { get; set; }
            public IEnumerable<Tuple<int, int>> ChipTuples { get; set; }
        }


    }
}
