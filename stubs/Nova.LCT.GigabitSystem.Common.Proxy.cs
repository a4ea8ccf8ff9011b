// Stand-in for the parts of Nova.LCT.GigabitSystem.Common that sit on the LCT-server proxy: the proxy kind FormMain
// creates for the local (synchronous) system, which also forwards monitoring settings to remote controllers, the
// payloads it forwards, the sender's 2-megapixel work mode (read from the port's first sending card at 0x020001E0, an
// address chosen for the stand-in), and the readers/writers of many receiving cards at once.
// They talk to the in-process stand-in controller through Nova.LCT.Message.Client and MarsDataSend.
using System;
using System.Collections.Generic;
using System.Linq;
using LCT.DataManager.TGDataManager;
using LCT.Global.Global;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;
using Nova.Message.Common;
using RSG;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>本地系统的服务代理；另可把监控设置转给远程（异步）控制器</summary>
    public class LCTServerMessageProxyAsyncDevice : LCTServerMessageProxy
    {
        public event EventHandler OnAsyncDeviceLoginStateChange;

        /// <summary>转给远程控制器的监控设置（按 SN），本机没有远程控制器时只保存</summary>
        public Dictionary<string, HWConfig> SentHWConfigs { get; } = new Dictionary<string, HWConfig>();
        public Dictionary<string, AcquisitionConfig> SentAcquisitionConfigs { get; } = new Dictionary<string, AcquisitionConfig>();

        public void SendAsynsHWConfig(string sn, HWConfig config)
        {
            SentHWConfigs[sn ?? string.Empty] = config;
        }

        public void SendAsyncAcquisitionConfig(string sn, AcquisitionConfig config)
        {
            SentAcquisitionConfigs[sn ?? string.Empty] = config;
        }

        public void LogOut()
        {
            OnAsyncDeviceLoginStateChange?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>下发给异步控制器的监控硬件配置</summary>
    public class HWConfig
    {
        public string SN { get; set; }
        public byte MonitoringType { get; set; }
        public ParameterMonitoringConfig[] ConfigTable { get; set; }

        public class ParameterMonitoringConfig
        {
            public byte ConfigType { get; set; }
            public int GeneralParam { get; set; }
            public bool MonitoringEnable { get; set; }
            public byte ParamType { get; set; }
            public int ExtendParam { get; set; }
            public ParameterExtendedConfig[] AdvParam { get; set; }
        }

        public class ParameterExtendedConfig
        {
            public int ReceiveCardId { get; set; }
            public int ParamContent { get; set; }
        }
    }

    public class AcquisitionConfig
    {
        public int DataPeriod { get; set; }
        public bool IsAutoRefresh { get; set; }
        public int RetryCount { get; set; }
    }

    /// <summary>200 万像素发送卡的工作模式</summary>
    public class TwoMillionContext
    {
        private readonly ILCTServerBaseProxy _proxy;
        private readonly string _portName;

        public TwoMillionContext(ILCTServerBaseProxy proxy, string portName)
        {
            _proxy = proxy;
            _portName = portName;
        }

        /// <summary>工作模式在发送卡的这个地址（1 字节，01 = Mode220W，其余 = Mode65W；地址为替身所选）</summary>
        private const uint WorkModeAddr = 0x020001E0;

        /// <summary>读端口第一张发送卡的工作模式；读不到时为 Mode65W，返回 false</summary>
        public bool GetSendWorkMode(out CurWorkMode mode)
        {
            byte[] data = MarsDataSend.ReceiveCommandBySender(_proxy, new ScanBoardPositionNew { SelectedPortName = _portName }, WorkModeAddr, "GetSendWorkMode", 1);
            mode = data != null && data[0] == 1 ? CurWorkMode.Mode220W : CurWorkMode.Mode65W;
            return data != null;
        }
    }

    public class ScannerAddr
    {
        public ScannerAddr(string portName, int senderIndex, int portIndex, int scanBoardIndex)
        {
            PortName = portName;
            SenderIndex = senderIndex;
            PortIndex = portIndex;
            ScanBoardIndex = scanBoardIndex;
        }

        public string PortName { get; }
        public int SenderIndex { get; }
        public int PortIndex { get; }
        public int ScanBoardIndex { get; }
    }

    public class ReadDataStruct
    {
        public ReadDataStruct(uint addr, int length, string name, int timeout)
        {
            Addr = addr; Length = length; Name = name; Timeout = timeout;
        }

        public uint Addr { get; }
        public int Length { get; }
        public string Name { get; }
        public int Timeout { get; }
    }

    public class WriteDataStruct
    {
        public WriteDataStruct(uint addr, byte[] data, string name, int timeout)
        {
            Addr = addr; Data = data; Name = name; Timeout = timeout;
        }

        public uint Addr { get; }
        public byte[] Data { get; }
        public string Name { get; }
        public int Timeout { get; }
    }

    public class SpecifySendScannerData
    {
        public SpecifySendScannerData(ScannerAddr scanner, WriteDataStruct data)
        {
            Scanner = scanner;
            Data = data;
        }

        public ScannerAddr Scanner { get; }
        public WriteDataStruct Data { get; }
    }

    public static partial class SystemAddress
    {
        public const int SCANBOARD_BROADCAST_ADDRESS = 0xFFFF;
    }

    /// <summary>读多张接收卡的同一段寄存器；每张卡一个结果（不应答的卡 Data 为 null）</summary>
    public static class ScannerReader
    {
        public static IPromise<List<PackageRequestReadData>> ReadAllScannerData(ILCTServerBaseProxy proxy, List<ScannerAddr> scanners, ReadDataStruct read)
        {
            Promise<List<PackageRequestReadData>> promise = new Promise<List<PackageRequestReadData>>();
            List<PackageRequestReadData> results = new List<PackageRequestReadData>();
            foreach (ScannerAddr s in scanners)
            {
                PackageRequestReadData request = new PackageRequestReadData(s.PortName, 0xFE, (byte)s.SenderIndex, 1, (byte)s.PortIndex, (ushort)s.ScanBoardIndex,
                    (ushort)(read.Addr >> 16), (ushort)read.Addr, 0, read.Timeout, read.Name, read.Length, null, null);
                proxy.SendRequestReadData(request);
                results.Add(request);
            }
            promise.Resolve(results);
            return promise;
        }
    }

    /// <summary>写多张接收卡的同一段寄存器；每张卡一个是否写成</summary>
    public static class ScannerSender
    {
        public static IPromise<List<bool>> SendAllScannerData(ILCTServerBaseProxy proxy, List<ScannerAddr> scanners, WriteDataStruct write)
        {
            Promise<List<bool>> promise = new Promise<List<bool>>();
            List<bool> results = new List<bool>();
            foreach (ScannerAddr s in scanners)
            {
                bool ok = false;
                PackageRequestWriteData request = new PackageRequestWriteData(s.PortName, 0xFE, (byte)s.SenderIndex, 1, (byte)s.PortIndex, (ushort)s.ScanBoardIndex,
                    (ushort)(write.Addr >> 16), (ushort)write.Addr, 0, write.Timeout, write.Name, write.Data, null,
                    (sender, e) => ok = e.Request.CommResult == CommResults.Ok && e.Request.PackResult == PackageResults.Ok);
                proxy.SendRequestWriteData(request);
                results.Add(ok);
            }
            promise.Resolve(results);
            return promise;
        }
    }
}
