// Stand-in for ScanBoardConfig of the absent rest of the program: the receiving-card name table
// ScanBordInfo.xml (model ID, hardware ID, name), read from the program folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ScanBoardConfig
{
    public partial class ScanBordInfo
    {
        public int ModuleID { get; set; }
        /// <summary>-1 where the model has no hardware variants.</summary>
        public int HardWareID { get; set; } = -1;
        public string ScanBordName { get; set; }
    }

    public static partial class ConfiginfoFile
    {
        /// <summary>Folder of the program data files, ending with a separator.</summary>
        public static string ProgramDataPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>Reads &lt;ScanBordInfo ModuleID HardWareID ScanBordName/&gt; entries; false (and null) when the file is missing or bad.</summary>
        public static bool ReadScanBordInfoFromFile(string path, out List<ScanBordInfo> scanBordInfos)
        {
            scanBordInfos = null;
            try
            {
                if (!File.Exists(path)) return false;
                scanBordInfos = XDocument.Load(path).Root.Elements("ScanBordInfo").Select(e => new ScanBordInfo
                {
                    ModuleID = (int)e.Attribute("ModuleID"),
                    HardWareID = (int?)e.Attribute("HardWareID") ?? -1,
                    ScanBordName = (string)e.Attribute("ScanBordName")
                }).ToList();
                return true;
            }
            catch (Exception)
            {
                scanBordInfos = null;
                return false;
            }
        }
    }
}
