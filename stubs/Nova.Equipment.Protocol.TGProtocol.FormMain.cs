// Stand-in for the parts of the TG protocol library that only FormMain uses: the receiving card's global brightness
// register, the sending card's receiving-card count registers and the parser of the controller model ID (register 0,
// two bytes, little-endian).
using Nova.Message.Common;

namespace Nova.Equipment.Protocol.TGProtocol
{
    public static partial class AddressMapping
    {
        /// <summary>Global brightness of the receiving card, one byte 0..255.</summary>
        public const uint GlobalBrightnessAddr = 0x02000001;
        /// <summary>Writing 1 here asks the sending card to count the receiving cards behind each output (address chosen).</summary>
        public const uint Sender_CountScannerAddr = 0x02000300;
        /// <summary>The sending card's count of receiving cards per output, 2 bytes each (little-endian), output i at +2i (address chosen).</summary>
        public const uint Sender_ScannerCountAddr = 0x02000310;
    }

    public static class TGProtocolParser
    {
        public static bool ParseControllerModelId(PackageRequestReadData pack, out int modelId)
        {
            modelId = 0;
            if (pack == null || pack.Data == null || pack.Data.Length < 2)
            {
                return false;
            }
            modelId = pack.Data[0] | (pack.Data[1] << 8);
            return true;
        }
    }
}
