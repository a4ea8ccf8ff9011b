/*
 * Immutable event data for one request to read a scan board's parameters. It holds the serial port
 * and the sender, port and scan board indexes that address the board, plus the callback to run
 * when that single board's read completes. The single constructor sets every value, and the
 * properties only expose them, so a handler cannot change the request it receives.
 */
using System;

namespace GammaCoreProcess
{
    using Nova.LCT.GigabitSystem.Common;
    using Nova.LCT.GigabitSystem.GAMMA_FrameEncoder;
    using Nova.Message.Common;

    public class BeginReadScanBoardParametersArgs : EventArgs
    {
        #region Variables
        /// <summary>
        /// 显控所插入的串口。
        /// </summary>
        private readonly string _commPort;

        /// <summary>
        /// 读取全状态参数数据包的发送者索引
        /// </summary>
        private readonly byte _senderIndex = 0X00;

        /// <summary>
        /// 读取全状态参数数据包的端口号
        /// </summary>
        private readonly byte _portIndex = 0X00;

        /// <summary>
        /// 读取全状态参数数据包的扫描板索引
        /// </summary>
        private readonly ushort _scanBoardIndex = 0;
        /// <summary>
        /// 读取单个扫描板参数完毕时的处理函数。由调用BeginReadScanBoardParameters()者指定。
        /// </summary>
        private readonly CompletePackageRequestEventHandler _readOneScanBoardCompleteEvent = null;
        #endregion

        #region Properties
        /// <summary>
        /// 显控端的串口的端口号。
        /// </summary>
        public string CommPort
        {
            get { return _commPort; }
        }
        /// <summary>
        /// 读取扫描板的发送者索引
        /// </summary>
        public byte SenderIndex
        {
            get { return _senderIndex; }
        }
        /// <summary>
        /// 读取扫描板的端口号
        /// </summary>
        public byte PortIndex
        {
            get { return _portIndex; }
        }
        /// <summary>
        /// 扫描板索引。
        /// </summary>
        public ushort ScanBoardIndex
        {
            get { return _scanBoardIndex; }
        }
        /// <summary>
        /// 读取单个扫描板参数完毕时的处理函数。由调用BeginReadScanBoardParameters()者指定。
        /// </summary>
        public CompletePackageRequestEventHandler ReadOneScanBoardCompleteEvent
        {
            get
            {
                // The class only carries this delegate and never invokes it, so whoever handles
                // the event decides when, and whether, to call it.
                return _readOneScanBoardCompleteEvent;
            }
        }
        #endregion

        /// <summary>
        /// Values are stored exactly as given, with no null or range checks. Because this is the
        /// sole constructor, the 0x00 and 0 field initializers are always overwritten, and a null
        /// port name or callback passes straight through.
        /// </summary>
        public BeginReadScanBoardParametersArgs(string commPort, byte senderIndex,  byte portIndex, 
            ushort scanBoardIndex, CompletePackageRequestEventHandler readOneScanBoardCompleteEvent)
        {
            _commPort = commPort;
            _senderIndex = senderIndex;
            _portIndex = portIndex;
            _scanBoardIndex = scanBoardIndex;
            _readOneScanBoardCompleteEvent = readOneScanBoardCompleteEvent;
        }
    }
}
