// Stand-in for the hardware accessors of the absent rest of the program (Nova.LCT.GigabitSystem.
// HWConfigAccessor, .PollingScannerRegister, .LEDConfigAccessor): the link state of a sending card's
// outputs, polling a receiving card's FPGA state and finding the first live receiving card of a display.
// They read the cards' registers through MarsDataSend.
using System;
using System.Collections.Generic;
using System.Threading;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using RSG;

namespace Nova.LCT.GigabitSystem.HWConfigAccessor
{
    /// <summary>Connection type of a sending card's outputs; the default (0) is the ordinary one.</summary>
    public enum CoaxialType
    {
        Traditional_3469_Coaxial_1 = 1
    }

    /// <summary>Link state of one sending card; LinkList index is the output port.</summary>
    public partial class SenderPortStatus
    {
        public string Com { get; set; }
        public int SenderIndex { get; set; }
        public List<bool> LinkList { get; set; } = new List<bool>();
    }

    public partial class SenderPortLinkStatusAccessor
    {
        /// <summary>Link bytes of outputs 0-15 in the sending card (4 per byte, low nibble); more at 0x02010000.</summary>
        private static readonly uint[] LinkAddr = { 0x0200001F, 0x0200009F, 0x02000126, 0x02000127 };
        private const uint LinkAddrExtend = 0x02010000;
        private readonly ILCTServerBaseProxy _proxy;

        public SenderPortLinkStatusAccessor(ILCTServerBaseProxy proxy)
        {
            _proxy = proxy;
        }

        /// <summary>Reads the link state of every output of one sending card; the callback is not called when the card does not answer.</summary>
        public void GetSenderPortLinkStateByComSenderIndex(string com, int senderIndex, Action<List<SenderPortStatus>> onResult)
        {
            EquipmentInfo info;
            if (_proxy == null || _proxy.EquipmentTable == null || com == null || !_proxy.EquipmentTable.TryGetValue(com, out info))
            {
                return;
            }
            ushort moduleId = senderIndex >= 0 && senderIndex < info.EquipmentInfoList.Count ? info.EquipmentInfoList[senderIndex].ModuleID : info.ModuleID;
            int portCount = CustomTransform.GetPortNumber(moduleId);
            var pos = new ScanBoardPositionNew { SelectedPortName = com, SenderIndex = senderIndex };
            var status = new SenderPortStatus { Com = com, SenderIndex = senderIndex };
            for (int group = 0; group * 4 < portCount; group++)
            {
                uint addr = group < 4 ? LinkAddr[group] : LinkAddrExtend + (uint)group - 4;
                byte[] data = MarsDataSend.ReceiveCommandBySender(_proxy, pos, addr, "GetSenderPortLinkState", 1);
                if (data == null || data.Length != 1)
                {
                    return;
                }
                for (int i = 0; i < 4 && status.LinkList.Count < portCount; i++)
                {
                    status.LinkList.Add((data[0] >> i & 1) == 1);
                }
            }
            onResult?.Invoke(new List<SenderPortStatus> { status });
        }
    }
}

namespace Nova.LCT.GigabitSystem.PollingScannerRegister
{
    public enum CheckResult
    {
        Success,
        Fail
    }

    public partial class PollingScannerRegisterAccessor
    {
        /// <summary>FPGA state of the receiving card: 0 when idle.</summary>
        private const uint FpgaStateAddr = 0x0A000000;
        private readonly ILCTServerBaseProxy _proxy;

        public PollingScannerRegisterAccessor(ILCTServerBaseProxy proxy)
        {
            _proxy = proxy;
        }

        public partial class PackInfo
        {
            public string Com { get; set; }
            public byte Sender { get; set; }
            public byte Port { get; set; }
            public ushort Scanner { get; set; }
        }

        /// <summary>
        /// Reads the card's FPGA state up to count times, interval ms apart, until it is 0; resolves Success
        /// when the last read gives 0, else Fail; rejects when the card does not answer.
        /// </summary>
        public Promise<CheckResult> ExcuteCheck(ILCTServerBaseProxy proxy, PackInfo info, int interval, int count)
        {
            var promise = new Promise<CheckResult>();
            var pos = new ScanBoardPositionNew { SelectedPortName = info.Com, SenderIndex = info.Sender, PortIndex = info.Port, ScanBdIndex = info.Scanner };
            ThreadPool.QueueUserWorkItem(_ =>
            {
                byte[] state = null;
                for (int i = 0; i < count; i++)
                {
                    if (i > 0) Thread.Sleep(interval);
                    state = MarsDataSend.ReceiveCommandByScanner(proxy, pos, FpgaStateAddr, "CheckScannerIsFree", 1);
                    if (state == null || state.Length != 1)
                    {
                        promise.Reject(new Exception("No answer from scanner " + info.Com + "-" + info.Sender + "-" + info.Port + "-" + info.Scanner));
                        return;
                    }
                    if (state[0] == 0) break;
                }
                promise.Resolve(state != null && state[0] == 0 ? CheckResult.Success : CheckResult.Fail);
            });
            return promise;
        }

        /// <summary>Resolves with the first card (card 0 of each output the display uses) that answers, or null.</summary>
        public IPromise<PackInfo> GetFirstAliveScan(string com, ILEDDisplayInfo ledDisplay)
        {
            var promise = new Promise<PackInfo>();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                ledDisplay.GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> ports);
                foreach (ScreenPortAddrInfo port in ports ?? new List<ScreenPortAddrInfo>())
                {
                    var pos = new ScanBoardPositionNew { SelectedPortName = com, SenderIndex = port.SenderIndex, PortIndex = port.PortIndex, ScanBdIndex = 0 };
                    if (MarsDataSend.ReceiveCommandByScanner(_proxy, pos, 0, "GetFirstAliveScan", 2) != null)
                    {
                        promise.Resolve(new PackInfo { Com = com, Sender = port.SenderIndex, Port = port.PortIndex, Scanner = 0 });
                        return;
                    }
                }
                promise.Resolve(null);
            });
            return promise;
        }
    }
}

namespace Nova.LCT.GigabitSystem.LEDConfigAccessor
{
    /// <summary>Link LED settings; only imported (using static) by 004.</summary>
    public static partial class LinkLedConfig
    {
    }
}
