/*
 * Holds a parsed upgrade package: header text plus a list of ScannerConfigItem entries. Matching
 * takes file names from the last backslash segment of each PackagePath and compares ModuleID with
 * the board's model ID. Each ChipSupports entry names a chip by ChipType and a hex ChipCode that
 * the IC matchers test.
 */
using System;
using System.Collections.Generic;

namespace MultiProgramUpdating.Model
{
    public partial class MultiPackage
    {
        public string Name { get; set; }
        public string FileOtherName { get; set; }
        public string Version { get; set; }
        public string VersionDate { get; set; }
        public string FileCreated { get; set; }
        public string Description { get; set; }
        public List<ScannerConfigItem> ScannerConfig { get; set; }
    }

    public class ScannerConfigItem
    {
        /// <summary>
        /// Compared as lower-case hex text without padding.
        /// </summary>
        public string ModuleID { get; set; }
        /// <summary>
        /// Backslash-separated path: its last segment is the file name, its second segment is
        /// checked against the board remark, and the part after its last underscore is the version.
        /// </summary>
        public string PackagePath { get; set; }
        /// <summary>
        /// 解析升级包获得<Driver_FPGA_CPLD_PCLogic_HC-Username>节点的信息用于逻辑文件匹配扫描板
        /// </summary>
        public string OperScope { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Length { get; set; }
        public List<ChipSupportsItem> ChipSupports { get; set; }
    }

    public partial class ChipSupportsItem
    {
        /// <summary>
        /// 0 marks a driver IC and 1 a decode IC in the matching code.
        /// </summary>
        public int ChipType { get; set; }
        /// <summary>
        /// Hex text parsed with base 16, so it must hold only hex digits.
        /// </summary>
        public string ChipCode { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
