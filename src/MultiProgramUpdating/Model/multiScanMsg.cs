/*
 * Plain property holders. A chip name may carry a FieldFreqAdaps, which is nullable and holds
 * three strings. MultiPackage records a product name, a pack account and a pack time, all as
 * strings.
 */
using ScanBoardConfig;
using System;
using System.Collections.Generic;

namespace MultiProgramUpdating.Model
{
    public class FieldFreqAdaps
    {
        public string V1 { get; set; }
        public string V2 { get; set; }
        public string V3 { get; set; }

    }

    public partial class ChipSupportsItem
    {
        public string ChipName { get; set; }
        public FieldFreqAdaps? FieldFreqAdaps { get; set; }

    }

    /// <summary>
    /// 多版本功能——升级文件实体
    /// </summary>
    public partial class MultiPackage
    {
        public string ProductName { get; set; }
        public string PackAccount { get; set; }
        public string PackTime { get; set; }
    }
}
