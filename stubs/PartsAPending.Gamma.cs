// TEMPORARY, drop when partsA's 019 work (stubs/Nova.LCT.GigabitSystem.Common.ScanBoardProperty.FormatPainter.cs) is
// merged: the ScanBoardProperty members and LS99xx data classes that partsA defines there and 012 also reads.
using System.Xml.Serialization;

namespace Nova.LCT.GigabitSystem.Common
{
    public partial class ScanBoardProperty
    {
        public bool IsSupportIC
        {
            get { return StandardLedModuleProp.DriverChipType != null && StandardLedModuleProp.DriverChipType != ChipType.Unknown; }
        }
        public byte LowGrayXbitClose { get; set; }
        public byte LowGrayXbitOpen { get; set; }
        public byte LowPayXbitClose { get; set; }
        public byte LowPayXbitOpen { get; set; }
        public byte[] RedGammaTable { get; set; } = new byte[512];
        public byte[] GreenGammaTable { get; set; } = new byte[512];
        public byte[] BlueGammaTable { get; set; } = new byte[512];
        [XmlIgnore]
        public LS9960Data LS9960Data { get; set; } = new LS9960Data();
        [XmlIgnore]
        public LS9918Data LS9918Data { get; set; } = new LS9918Data();
    }

    public partial class LS9918Data
    {
        public byte[] PmData { get; set; }
    }

    public partial class LS9960Data
    {
        public byte[] PmData { get; set; }
    }
}
