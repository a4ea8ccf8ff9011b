// Stand-in for the members of LCT.DataManager.TGDataManager (absent rest of the program) that only the scan-board
// format painter (part 019) uses: the read with its own time-out and multiple, and the correction block lengths.
using LCT.Utils.Models;
using Nova.LCT.Message.Client;

namespace LCT.DataManager.TGDataManager
{
    public static partial class AddressMappingScanner
    {
        /// <summary>0x02000400 块中的校正过渡范围（第 254 字节起）</summary>
        public const int Scanner_CorrectionTranRangeAddr_length = 3;
        /// <summary>0x02000400 块中的白场阈值（第 56 字节起）</summary>
        public const int Scanner_CorrectionWhiteThresholdValueAddr_length = 16;
    }

    public static partial class MarsDataSend
    {
        /// <summary>Reads length bytes at addr of a receiving card, waiting timeout × multiple ms; null when it does not answer.</summary>
        public static byte[] ReceiveCommandByScanner(ILCTServerBaseProxy proxy, ScanBoardPositionNew pos, uint addr, string tag, int length, int timeout, int multiple)
        {
            return Receive(proxy, pos, 1, addr, tag, length, timeout * multiple);
        }
    }
}
