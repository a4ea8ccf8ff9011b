// Stand-in for the types of Nova.LCT.GigabitSystem.Common (absent rest of the program) that the firmware update of
// part 021 uses: the address of the card an update writes to, the broadcast addresses, the chip named in ChipID.cfg,
// a version record; and the namespaces its usings name (ProtocolForCIE's SystemAddress is Common's).
namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>Port, sending card, output port and receiving card an update writes to (0xFF / 0xFFFF: all).</summary>
    public class ScannerInfo
    {
        public string PortName { get; set; }
        public byte SenderAddr { get; set; }
        public byte PortAddr { get; set; }
        public ushort ScanBoardAddr { get; set; }
    }

    public static partial class SystemAddress
    {
        public const int SENDER_BROADCAST_ADDRESS = 0xFF;
        public const int PORT_BROADCAST_ADDRESS = 0xFF;
    }

    public class VersionDetailInfo
    {
    }
}

namespace Nova.LCT.GigabitSystem.Common.ChipData
{
    /// <summary>The connected chip, as ChipID.cfg names it (JSON).</summary>
    public class MatchingChip
    {
        public int ChipType { get; set; }
        public string ChipName { get; set; }
    }
}

namespace Nova.LCT.GigabitSystem.ProtocolForCIE { internal static class ImportedNamespace { } }
namespace Nova.LCT.GigabitSystem.DataFormat.Receive.SendCard { internal static class ImportedNamespace { } }
namespace Nova.LCT.GigabitSystem.DataFormat.Receive.ScanBoard { internal static class ImportedNamespace { } }
