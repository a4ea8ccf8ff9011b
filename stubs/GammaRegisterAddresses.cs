// Stand-in for the gamma register addresses of the absent protocol library (Nova.Equipment.Protocol.TGProtocol.
// AddressMapping) and of the receiving-card address table (LCT.DataManager.TGDataManager.AddressMappingScanner).
// The values are this stand-in's own. Part 020 writes each table three times (R, G, B) from its address and part 012
// reads R, G and B back from the same place, so the read-back layouts of 012 sit on the addresses 020 writes.
namespace Nova.Equipment.Protocol.TGProtocol
{
    public static partial class AddressMapping
    {
        /// <summary>Brightest level of the tables (2 bytes, little-endian).</summary>
        public const uint ScannerGammaMaxAddr = 0x03000000;
        /// <summary>Video source format (1 byte; low nibble 0 = 8-bit, 1 = 10-bit).</summary>
        public const uint ScannerVideoSourceFormatAddr = 0x03000010;
        /// <summary>8-bit source, 16-bit values (2 bytes a level).</summary>
        public const uint Scanner8BitVideoSource16BitGammaAddr = 0x03100000;
        /// <summary>8-bit source, 18-bit values: low 16 bits here, the rest at the Exp address.</summary>
        public const uint Scanner8BitVideoSource18BitGammaAddr = 0x03200000;
        public const uint Scanner8BitVideoSource18BitGammaExpAddr = 0x03300000;
        /// <summary>8-bit source, 24-bit values (4 bytes a level), 22-bit precision off / on.</summary>
        public const uint Scanner8BitVideoSource24BitGammaAddr = 0x03400000;
        public const uint Scanner8BitVideoSource22BitOpen24BitGammaAddr = 0x03500000;
        /// <summary>10-bit source (4 bytes a level), 22-bit precision off / on, and 10-bit HDR.</summary>
        public const uint Scanner10BitVideoSource16BitOr24BitGammaAddr = 0x03600000;
        public const uint Scanner10BitVideoSource22BitOpen18Or24BitGammaAddr = 0x03700000;
        public const uint Scanner10BitHDRVideoSource18Or24BitGammaAddr = 0x03800000;
    }
}

namespace LCT.DataManager.TGDataManager
{
    using Nova.Equipment.Protocol.TGProtocol;

    public static partial class AddressMappingScanner
    {
        /// <summary>8-bit tables: 256 levels of 2 bytes; with 22-bit precision the high parts at the Ex addresses.</summary>
        public const int Scanner_Gamma_8Bit_Len = 512;
        public const uint Scanner_GammaBase_R_Addr = AddressMapping.Scanner8BitVideoSource16BitGammaAddr;
        public const uint Scanner_GammaBase_G_Addr = Scanner_GammaBase_R_Addr + Scanner_Gamma_8Bit_Len;
        public const uint Scanner_GammaBase_B_Addr = Scanner_GammaBase_G_Addr + Scanner_Gamma_8Bit_Len;
        public const uint Scanner_XbitOpenGammaBase_R_Addr = AddressMapping.Scanner8BitVideoSource18BitGammaAddr;
        public const uint Scanner_XbitOpenGammaBase_G_Addr = Scanner_XbitOpenGammaBase_R_Addr + Scanner_Gamma_8Bit_Len;
        public const uint Scanner_XbitOpenGammaBase_B_Addr = Scanner_XbitOpenGammaBase_G_Addr + Scanner_Gamma_8Bit_Len;
        public const uint Scanner_XbitOpenGammaBase_REx_Addr = AddressMapping.Scanner8BitVideoSource18BitGammaExpAddr;
        public const uint Scanner_XbitOpenGammaBase_GEx_Addr = Scanner_XbitOpenGammaBase_REx_Addr + Scanner_Gamma_8Bit_Len;
        public const uint Scanner_XbitOpenGammaBase_BEx_Addr = Scanner_XbitOpenGammaBase_GEx_Addr + Scanner_Gamma_8Bit_Len;

        /// <summary>TBS 8-bit tables: 256 levels of 4 bytes.</summary>
        public const int Scanner_Gamma_TBS_Bit8_Len = 1024;
        public const uint Scanner_TBS_Bit8GammaBase_R_Addr = AddressMapping.Scanner8BitVideoSource24BitGammaAddr;
        public const uint Scanner_TBS_Bit8GammaBase_G_Addr = Scanner_TBS_Bit8GammaBase_R_Addr + Scanner_Gamma_TBS_Bit8_Len;
        public const uint Scanner_TBS_Bit8GammaBase_B_Addr = Scanner_TBS_Bit8GammaBase_G_Addr + Scanner_Gamma_TBS_Bit8_Len;
        public const uint Scanner_TBS_XbitOpenBit8GammaBase_R_Addr = AddressMapping.Scanner8BitVideoSource22BitOpen24BitGammaAddr;
        public const uint Scanner_TBS_XbitOpenBit8GammaBase_G_Addr = Scanner_TBS_XbitOpenBit8GammaBase_R_Addr + Scanner_Gamma_TBS_Bit8_Len;
        public const uint Scanner_TBS_XbitOpenBit8GammaBase_B_Addr = Scanner_TBS_XbitOpenBit8GammaBase_G_Addr + Scanner_Gamma_TBS_Bit8_Len;

        /// <summary>10-bit tables: 1024 levels of 4 bytes.</summary>
        public const int Scanner_Gamma_10Bit_Len = 4096;
        public const uint Scanner_Bit10GammaBase_R_Addr = AddressMapping.Scanner10BitVideoSource16BitOr24BitGammaAddr;
        public const uint Scanner_Bit10GammaBase_G_Addr = Scanner_Bit10GammaBase_R_Addr + Scanner_Gamma_10Bit_Len;
        public const uint Scanner_Bit10GammaBase_B_Addr = Scanner_Bit10GammaBase_G_Addr + Scanner_Gamma_10Bit_Len;
        public const uint Scanner_XbitOpenBit10GammaBase_R_Addr = AddressMapping.Scanner10BitVideoSource22BitOpen18Or24BitGammaAddr;
        public const uint Scanner_XbitOpenBit10GammaBase_G_Addr = Scanner_XbitOpenBit10GammaBase_R_Addr + Scanner_Gamma_10Bit_Len;
        public const uint Scanner_XbitOpenBit10GammaBase_B_Addr = Scanner_XbitOpenBit10GammaBase_G_Addr + Scanner_Gamma_10Bit_Len;
    }
}
