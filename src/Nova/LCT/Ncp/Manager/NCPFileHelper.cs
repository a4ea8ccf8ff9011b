/*
 * Wraps scanner-card transfers used when sending NCP files and adjusting parameters: single
 * parameters, whole files, cabinet or mode bins, an address probe, and a lookup of the first live
 * card. Each call builds or takes a position and hands it to a send or receive routine, with a tag
 * naming the operation. Results come back as bool, except for the live-card lookup.
 */
using System.IO;
using LCT.DataManager.CommonDataManager;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.Message.Client;

namespace Nova.LCT.Ncp.Manager
{
    /// <summary>
    /// NCP 文件与参数写入接收卡（只含 NcpSendHelper 与 NcpArgsAdjustHelper 用到的部分）
    /// </summary>
    public static class NCPFileHelper
    {
        /// <summary>
        /// 箱体 bin 与模式文件写入接收卡参数区的地址
        /// </summary>
        private const uint NcpBinAddr = 0x02000000;

        /// <summary>
        /// 发送卡广播、网口广播时查到的在线接收卡
        /// </summary>
        public static ScanBoardPosition BoardPosition_sendr;
        public static ScanBoardPosition BoardPosition_port;

        /// <summary>
        /// 单条参数写入一张（或广播地址下所有）接收卡；waitTime 为等待应答的时间
        /// </summary>
        public static bool WriteParamFromScanBorad(ILCTServerBaseProxy serverProxy, string comPort, byte senderIndex, byte portIndex, ushort scanBdIndex,
            uint address, byte[] data, int length, int offset, int waitTime, int retry)
        {
            // Copies length bytes starting at offset. An offset plus length beyond data throws
            // ArgumentException, and negative values throw ArgumentOutOfRangeException.
            byte[] sendData = new byte[length];
            System.Array.Copy(data, offset, sendData, 0, length);
            ScanBoardPositionNew pos = new ScanBoardPositionNew { SelectedPortName = comPort, SenderIndex = senderIndex, PortIndex = portIndex, ScanBdIndex = scanBdIndex };
            return MarsDataSend.SendCommandByScanner(serverProxy, pos, address, "WriteParamFromScanBorad", sendData);
        }

        /// <summary>
        /// 文件参数写入：文件不存在返回 false
        /// </summary>
        public static bool WriteParamFromScanBorad_File(ILCTServerBaseProxy serverProxy, string comPort, byte senderIndex, byte portIndex, ushort scanBdIndex,
            uint address, string filePath, int offset, int waitTime, int retry)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            byte[] data = File.ReadAllBytes(filePath);
            // Sends from offset to the end of the file. Example: a 1024-byte file with offset 16
            // writes 1008 bytes, taken from index 16.
            return WriteParamFromScanBorad(serverProxy, comPort, senderIndex, portIndex, scanBdIndex, address, data, data.Length - offset, offset, waitTime, retry);
        }

        /// <summary>
        /// 箱体 bin（isMode 为 false）或模式文件写入接收卡
        /// </summary>
        public static bool ScannerBinFileSend(bool isMode, ILCTServerBaseProxy serverProxy, string comPort, ScanBoardPosition pos, byte[] data)
        {
            // Null or empty data is refused before any transfer.
            if (data == null || data.Length == 0)
            {
                return false;
            }
            // isMode only selects the tag; both kinds of file go to NcpBinAddr.
            return CommonMarsTransportOperate.CommonSendCommand(serverProxy, comPort, DeviceTypes.Scanner, pos, (int)NcpBinAddr, isMode ? "NcpModeFileSend" : "NcpBinFileSend", data);
        }

        /// <summary>
        /// 广播地址下发前查询接收卡地址并下发配置；模拟设备无需配置数组，只查询地址处是否有接收卡应答
        /// </summary>
        public static bool GetScannerAddrAllAndSendConfigArray(bool isCheck, ILCTServerBaseProxy serverProxy, string comPort, ScanBoardPosition pos, byte[] configArray, bool isNcp)
        {
            // Success means a read of the model-ID area returned data; a null reply gives false.
            return CommonMarsTransportOperate.CommonReceiveCommand(serverProxy, comPort, DeviceTypes.Scanner, pos, (int)AddressMappingScanner.Scanner_ModelIdAddr, "GetScannerAddrAll", AddressMappingScanner.Scanner_ModelIdAddr_length) != null;
        }

        /// <summary>
        /// 显示屏中第一张在线的接收卡
        /// </summary>
        public static PollingScannerRegisterAccessor.PackInfo GetAliveScan(LCTServerMessageProxy serverProxy, string comPort, ILEDDisplayInfo ledDisplayInfo)
        {
            return HardWareFirstLink.GetAliveScan(serverProxy, comPort, ledDisplayInfo);
        }
    }
}
