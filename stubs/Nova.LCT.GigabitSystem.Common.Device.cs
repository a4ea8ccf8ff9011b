// Stand-in for the device-addressing and display types of Nova.LCT.GigabitSystem.Common (absent rest of
// the program): card positions, device types, the common read/write of one card, the port count of a
// sending-card model, and the display description (which receiving cards a display uses).
using System.Collections.Generic;
using System.Linq;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>Position of a receiving card behind the port (-1: broadcast).</summary>
    public partial struct ScanBoardPosition
    {
        public int SenderIndex { get; set; }
        public int PortIndex { get; set; }
        public int ScanBdIndex { get; set; }
    }

    /// <summary>ScanBoard and Scanner both name the receiving card.</summary>
    public enum DeviceTypes
    {
        Sender = 0,
        Scanner = 1,
        ScanBoard = 1
    }

    public static partial class CommonMarsTransportOperate
    {
        public static byte[] CommonReceiveCommand(ILCTServerBaseProxy proxy, string portName, DeviceTypes deviceType, ScanBoardPosition pos, int addr, string tag, int length)
        {
            return MarsDataSend.Receive(proxy, ToPositionNew(portName, pos), (byte)deviceType, (uint)addr, tag, length, 1000);
        }

        public static bool CommonSendCommand(ILCTServerBaseProxy proxy, string portName, DeviceTypes deviceType, ScanBoardPosition pos, int addr, string tag, byte[] data)
        {
            return MarsDataSend.Send(proxy, ToPositionNew(portName, pos), (byte)deviceType, (uint)addr, tag, data);
        }

        private static ScanBoardPositionNew ToPositionNew(string portName, ScanBoardPosition pos)
        {
            return new ScanBoardPositionNew { SelectedPortName = portName, SenderIndex = pos.SenderIndex, PortIndex = pos.PortIndex, ScanBdIndex = pos.ScanBdIndex };
        }
    }

    public static partial class CustomTransform
    {
        /// <summary>Output (Ethernet) ports of a sending-card model: its PortNumber in config\HardwareInfo.xml, 4 where absent.</summary>
        public static int GetPortNumber(int moduleID)
        {
            return HardwareInfo.HardwareInfoList.GetPortNumber(moduleID);
        }
    }

    /// <summary>Where a receiving card of a display sits.</summary>
    public partial class ScanBoardRegionInfo
    {
        public byte SenderIndex { get; set; }
        public byte PortIndex { get; set; }
        public ushort ConnectIndex { get; set; }
    }

    /// <summary>One (sending card, output port) that a display uses.</summary>
    public partial class ScreenPortAddrInfo
    {
        public byte SenderIndex { get; set; }
        public byte PortIndex { get; set; }
    }

    /// <summary>One sending card that a display uses.</summary>
    public partial class ScreenSenderAddrInfo
    {
        public byte SenderIndex { get; set; }
    }

    public partial interface ILEDDisplayInfo
    {
        void GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> screenPortAddrInfos);
        void GetScreenSenderAddrInfo(out List<ScreenSenderAddrInfo> screenSenderAddrInfos);
    }

    /// <summary>A display made of the receiving cards in ScanBoardInfoList.</summary>
    public partial class ComplexLEDDisplayInfo : ILEDDisplayInfo
    {
        public List<ScanBoardRegionInfo> ScanBoardInfoList { get; set; } = new List<ScanBoardRegionInfo>();

        public void GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> screenPortAddrInfos)
        {
            screenPortAddrInfos = ScanBoardInfoList.Select(r => new { r.SenderIndex, r.PortIndex }).Distinct()
                .Select(a => new ScreenPortAddrInfo { SenderIndex = a.SenderIndex, PortIndex = a.PortIndex }).ToList();
        }

        public void GetScreenSenderAddrInfo(out List<ScreenSenderAddrInfo> screenSenderAddrInfos)
        {
            screenSenderAddrInfos = ScanBoardInfoList.Select(r => r.SenderIndex).Distinct()
                .Select(s => new ScreenSenderAddrInfo { SenderIndex = s }).ToList();
        }
    }

    /// <summary>A physical screen: its displays by port name.</summary>
    public partial class PhysicalDisplayInfo
    {
        public Dictionary<string, List<ILEDDisplayInfo>> LedInfoDic { get; set; } = new Dictionary<string, List<ILEDDisplayInfo>>();
    }
}

// Namespaces that 015's DataFromScannerForNcp.cs only imports.
namespace Nova.LCT.GigabitSystem.AttendanceClass { internal static class NcpImportedNamespace { } }
namespace Nova.LCT.GigabitSystem.DataClass { internal static class NcpImportedNamespace { } }
