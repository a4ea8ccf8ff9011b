using ScanBoardConfig;
using System;
using System.Collections.Generic;

namespace MultiProgramUpdating.Model
{
    /// <summary>
    /// Holds three raw version strings; the shown code does not read them.
    /// </summary>
    public class FieldFreqAdaps
    {
        public string V1 { get; set; }
        public string V2 { get; set; }
        public string V3 { get; set; }

    }

    /// <summary>
    /// FieldFreqAdaps is nullable, so readers must allow for it being absent.
    /// </summary>
    public class ChipSupportsItem
    {
        public string ChipCode { get; set; }
        public int ChipType { get; set; }
        public string ChipName { get; set; }
        public FieldFreqAdaps? FieldFreqAdaps { get; set; }

    }

    /// <summary>
    /// ModuleID is kept as a string here, while the scan board lookup compares an int ModuleID.
    /// </summary>
    public class ScannerConfigItem
    {
        public string Name { get; set; }
        public string ModuleID { get; set; }
        public string PackagePath { get; set; }
        public List<ChipSupportsItem> ChipSupports { get; set; }
    }

    /// <summary>
    /// 多版本功能——升级文件实体
    /// </summary>
    public class MultiPackage
    {
        /// <summary>
        /// Describes a multi-version package, which the shown code does not populate.
        /// </summary>
        public string ProductName { get; set; }
        public string PackAccount { get; set; }
        public string PackTime { get; set; }
        public string Version { get; set; }
        public List<ScannerConfigItem> ScannerConfig { get; set; }
    }
}
