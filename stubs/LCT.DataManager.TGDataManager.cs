// Stand-in for LCT.DataManager.TGDataManager of the absent rest of the program: MarsDataSend, the
// blocking read/write of one card's registers through the server proxy, and the receiving-card
// address table with its time-out constants.
using System.Threading;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;
using Nova.Message.Common;

namespace LCT.DataManager.TGDataManager
{
    /// <summary>Receiving-card register addresses.</summary>
    public static partial class AddressMappingScanner
    {
        /// <summary>Parameter block of the receiving card.</summary>
        public const uint Scanner_ParamAddr = 0x02000000;
        public const int Scanner_ParamAddr_length = 512;
        /// <summary>Mapping dot: position byte, then colour/on-off byte.</summary>
        public const uint Scanner_MappingDotScreenAddr = 0x0A000010;
    }

    /// <summary>Base wait of a request in ms.</summary>
    public enum SendTimeOut
    {
        SENDER_SIMPLYCOMMAND_TIMEOUT = 200
    }

    /// <summary>Factor applied to SendTimeOut.</summary>
    public enum SendTimeOutMulyiple
    {
        TIMEOUT_MULTIPLE_TEN = 10
    }

    public static partial class MarsDataSend
    {
        private const int DefaultTimeout = 1000;

        /// <summary>Reads length bytes at addr of a receiving card; null when it does not answer.</summary>
        public static byte[] ReceiveCommandByScanner(ILCTServerBaseProxy proxy, ScanBoardPositionNew pos, uint addr, string tag, int length)
        {
            return Receive(proxy, pos, 1, addr, tag, length, DefaultTimeout);
        }

        /// <summary>Reads length bytes at addr of the sending card; null when it does not answer.</summary>
        public static byte[] ReceiveCommandBySender(ILCTServerBaseProxy proxy, ScanBoardPositionNew pos, uint addr, string tag, int length)
        {
            return Receive(proxy, pos, 0, addr, tag, length, DefaultTimeout);
        }

        public static byte[] ReceiveCommandBySender(ILCTServerBaseProxy proxy, ScanBoardPositionNew pos, uint addr, string tag, int length,
            SendTimeOut timeout, SendTimeOutMulyiple multiple)
        {
            return Receive(proxy, pos, 0, addr, tag, length, (int)timeout * (int)multiple);
        }

        /// <summary>Writes data at addr of the receiving card(s); false when none took it.</summary>
        public static bool SendCommandByScanner(ILCTServerBaseProxy proxy, ScanBoardPositionNew pos, uint addr, string tag, byte[] data)
        {
            return Send(proxy, pos, 1, addr, tag, data);
        }

        internal static byte[] Receive(ILCTServerBaseProxy proxy, ScanBoardPositionNew pos, byte deviceType, uint addr, string tag, int length, int timeout)
        {
            if (proxy == null || pos == null)
            {
                return null;
            }
            byte[] result = null;
            var done = new ManualResetEvent(false);
            var request = new PackageRequestReadData(pos.SelectedPortName, 0xFE, (byte)pos.SenderIndex, deviceType, (byte)pos.PortIndex, (ushort)pos.ScanBdIndex,
                (ushort)(addr >> 16), (ushort)addr, 0, timeout, tag, length, null, (sender, e) =>
                {
                    var answer = (PackageRequestReadData)e.Request;
                    if (answer.CommResult == CommResults.Ok && answer.PackResult == PackageResults.Ok && answer.AckCode == 0)
                    {
                        result = answer.Data;
                    }
                    done.Set();
                });
            return proxy.SendRequestReadData(request) && done.WaitOne(timeout) ? result : null;
        }

        internal static bool Send(ILCTServerBaseProxy proxy, ScanBoardPositionNew pos, byte deviceType, uint addr, string tag, byte[] data)
        {
            if (proxy == null || pos == null)
            {
                return false;
            }
            bool result = false;
            var done = new ManualResetEvent(false);
            var request = new PackageRequestWriteData(pos.SelectedPortName, 0xFE, (byte)pos.SenderIndex, deviceType, (byte)pos.PortIndex, (ushort)pos.ScanBdIndex,
                (ushort)(addr >> 16), (ushort)addr, 0, DefaultTimeout, tag, data, null, (sender, e) =>
                {
                    result = e.Request.CommResult == CommResults.Ok && e.Request.PackResult == PackageResults.Ok && e.Request.AckCode == 0;
                    done.Set();
                });
            return proxy.SendRequestWriteData(request) && done.WaitOne(DefaultTimeout) && result;
        }
    }
}
