// Stand-in for the parts of Nova.LCT.GigabitSystem.Common (absent rest of the program) that parts 014 and 015 use:
// version items of a card or package, the intelligent-query result and the first card of a display.
using System.Linq;

namespace Nova.LCT.GigabitSystem.Common
{
    public enum EVersionType
    {
        MCU,
        FPGA
    }

    /// <summary>One program version of a card or of a firmware package.</summary>
    public partial class VersionItem
    {
        public string VersionName { get; set; }
        public string Remark { get; set; }
        public EVersionType VersionType { get; set; }
        public string SendName { get; set; }
        public string NetName { get; set; }
        public string ScannerName { get; set; }
        public bool IsMainVersion { get; set; }
    }

    /// <summary>FPGA and MCU versions of one receiving card.</summary>
    public partial class ReceiveCardList
    {
        public string FpgaVersion { get; set; }
        public string McuVersion { get; set; }
    }

    public partial interface ILEDDisplayInfo
    {
        void GetFirstScanBoardInList(out ScanBoardRegionInfo scanBoardRegionInfo);
    }

    public partial class ComplexLEDDisplayInfo
    {
        public void GetFirstScanBoardInList(out ScanBoardRegionInfo scanBoardRegionInfo)
        {
            scanBoardRegionInfo = ScanBoardInfoList.FirstOrDefault() ?? new ScanBoardRegionInfo();
        }
    }
}

namespace Nova.LCT.GigabitSystem.SystemConfig
{
    public static class JSONHelper
    {
        public static string ToJson(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }
}

namespace QuateRel
{
    // 017's Global lacks the flag that 015 sets during an NCP firmware update.
    public static partial class Global
    {
        public static bool IsNCPUpdate { get; set; }
    }
}

