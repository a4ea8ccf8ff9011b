// Stand-in for Nova.Equipment.Protocol.TGProtocol.AddressMapping of the absent protocol library:
// the register addresses (and sizes) of the receiving-card NCP (cabinet) area.
namespace Nova.Equipment.Protocol.TGProtocol
{
    public static partial class AddressMapping
    {
        /// <summary>Cabinet information; its first byte is 0x5A when the card holds an NCP file.</summary>
        public const uint NcpCabinetInfoAddr = 0x0E000000;
        public const int NcpCabinetInfoOccupancy = 256;
        public const uint NcpCabinetIDAddr = 0x0E000100;
        public const int NcpCabinetIDOccupancy = 16;
    }
}

namespace Nova.Equipment.Protocol.TGProtocol
{
    // Program-info blocks of the receiving card (part 015): version word at offset 4, remark text at 8.
    public static partial class AddressMapping
    {
        public const uint Scanner_FPGAProgramInfoAddr = 0x08000000;
        public const int Scanner_FPGAProgramInfoOccupancy = 256;
        public const uint Scanner_McuProgramInfoAddr = 0x08000200;
        public const int Scanner_McuProgramInfoOccupancy = 256;
    }
}
