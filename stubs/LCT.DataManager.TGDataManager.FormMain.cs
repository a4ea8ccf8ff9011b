// Stand-in for the parts of LCT.DataManager.TGDataManager that only part 003 uses: the broadcast addresses of a
// request and the receiving card's save-parameters-to-flash register.
namespace LCT.DataManager.TGDataManager
{
    /// <summary>Broadcast indexes: every sending card, every output port, every receiving card.</summary>
    public enum SendSystemAddress : uint
    {
        SENDER_BROADCAST_ADDRESS = 0xFF,
        PORT_BROADCAST_ADDRESS = 0xFF,
        SCANBOARD_BROADCAST_ADDRESS = 0xFFFF
    }

    public static partial class AddressMappingScanner
    {
        /// <summary>Writing one byte here saves the parameter block to flash.</summary>
        public const uint Scanner_ParameterSolidFlashAddr = 0x02000200;
    }
}
