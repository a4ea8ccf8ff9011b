// Stand-in for the parts of the TG protocol library that only FormMain uses: the receiving card's global brightness
// register and the parser of the controller model ID (register 0, two bytes, little-endian).
using Nova.Message.Common;

namespace Nova.Equipment.Protocol.TGProtocol
{
    public static partial class AddressMapping
    {
        /// <summary>Global brightness of the receiving card, one byte 0..255.</summary>
        public const uint GlobalBrightnessAddr = 0x02000001;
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
