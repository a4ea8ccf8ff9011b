// Stand-in for the gamma-related types of Nova.LCT.GigabitSystem.Common (absent rest of the program) that parts 012
// and 020 use: gamma source and mode enums, the table-to-bytes helper, the command time-out, and the application
// service's read of one card register through the proxy registered for a software system.
// (Also the marker of the namespace GAMMA_FrameEncoder that 012 imports.)
using System.IO;
using System.Linq;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>Video source of a table (Bit8 … Bit10HDR, Max = none) or where a read-back table comes from (box or module board).</summary>
    public enum GammaSource
    {
        Bit8 = 0,
        Bit10,
        Bit10HDR,
        GetBoxGamma,
        GetMBGetGamma,
        Max
    }

    /// <summary>High-depth mode of the sending card: which table layout a read-back uses.</summary>
    public enum HDEnableMode
    {
        HD8Bit = 0,
        HD12Bit,
        ReadScanGamma90,
        ReadScanGamma120
    }

    /// <summary>
    /// How gamma data travels: inside the receiving card (parallel) or through the sending card (serial). Part 012
    /// names them Parall_Send / Serial_Send, part 020 Inner / Sender; both give serial the new data path and 24-bit
    /// tables, so the names are one value each.
    /// </summary>
    public enum DistrubutedModel
    {
        Inner = 0,
        Parall_Send = Inner,
        Sender = 1,
        Serial_Send = Sender
    }

    /// <summary>Time-outs of one request, in ms.</summary>
    public static class CommandTimeOut
    {
        public const int SENDER_SIMPLYCOMMAND_TIMEOUT = 200;
    }

    /// <summary>Kind of value a register read carries.</summary>
    public enum DataType
    {
        FloatValue
    }

    /// <summary>Gamma tables as register bytes.</summary>
    public static class GammaTableInfo
    {
        /// <summary>One 16-bit little-endian word a level (the 8-bit table layout).</summary>
        public static byte[] GetGammaTableValue(int[] table)
        {
            return table.SelectMany(v => new[] { (byte)v, (byte)(v >> 8) }).ToArray();
        }

        /// <summary>The integers of a table file (one value a line, as the chip library writes it).</summary>
        public static int[] GetGammaIntArray(string file)
        {
            return File.ReadAllText(file).Split(new[] { ' ', '\t', '\r', '\n', ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(int.Parse).ToArray();
        }
    }

    public partial class MarsServiceCommunicationWindowsMessageAdapter
    {
        /// <summary>The proxy set for a software system; null when none.</summary>
        public ILCTServerBaseProxy GetServerProxy(SelveTra.SoftwareSystemType type)
        {
            ILCTServerBaseProxy proxy;
            return _proxyDic.TryGetValue(type, out proxy) ? proxy : null;
        }
    }

    public partial class ApplicationService
    {
        /// <summary>
        /// Reads length bytes at addr of one card through the proxy the adapter holds for systemType; null when no
        /// proxy is set or the card does not answer.
        /// </summary>
        public byte[] CommonReceiveCommand(SelveTra.SoftwareSystemType systemType, DataType dataType, string portName, DeviceTypes deviceType,
            byte senderIndex, byte portIndex, ushort scanBoardIndex, int addr, int timeout, string tag, int length, string helpInfo, int retryCount)
        {
            ILCTServerBaseProxy proxy = Adapter == null ? null : Adapter.GetServerProxy(systemType);
            var pos = new ScanBoardPositionNew { SelectedPortName = portName, SenderIndex = senderIndex, PortIndex = portIndex, ScanBdIndex = scanBoardIndex };
            return global::LCT.DataManager.TGDataManager.MarsDataSend.Receive(proxy, pos, (byte)deviceType, (uint)addr, tag, length, timeout);
        }
    }
}

// Namespace of an absent assembly that 012's event-args files only import (one marker type, so the using lines bind).
namespace Nova.LCT.GigabitSystem.GAMMA_FrameEncoder { internal static class ImportedNamespace { } }
