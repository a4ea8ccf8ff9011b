// Stand-in for receiving-card addresses of LCT.DataManager.TGDataManager.AddressMappingScanner (absent protocol
// library) that part 014 reads: model ID, the FPGA program-info block holding the remark, and the function byte
// whose bit 0x10 flags NCP isolation.
namespace LCT.DataManager.TGDataManager
{
    public static partial class AddressMappingScanner
    {
        public const uint Scanner_ModelIdAddr = 0x00000000;
        public const int Scanner_ModelIdAddr_length = 2;
        public const uint Scanner_RemarkAddr = Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_FPGAProgramInfoAddr;
        public const int Scanner_RemarkAddr_length = Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_FPGAProgramInfoOccupancy;
        public const uint NcpIsolateAddr = 0x08000100;
        public const int NcpIsolateAddr_length = 1;
    }
}
