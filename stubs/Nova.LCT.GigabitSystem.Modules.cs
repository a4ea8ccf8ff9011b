// Stand-in for the other modules' services and small types that FormMain only starts, holds or passes on
// (module-cabinet database, combined-display files, serial-port matching, point detection, dehumidifying, mail
// error notice, chip maker, PingBoss settings, the Mars-service message adapter, the upgrade check).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.Common
{
    public class AsyncDeviceInfo { }
    /// <summary>级联扫描板列表的一行：发送卡、输出口与其后的接收卡数</summary>
    public class EquipmentStateInfo
    {
        public int SenderIndex { get; set; }
        public int PortIndex { get; set; }
        public int ScannerCount { get; set; }
    }

    public enum ScannerFunctionListEnum { None }
    public class TimePointDetectInfo { }
    public class PointDetectConfig { }
    public class CombineDisplayFileWatcher { }
    public class SerialPortMatch { }
    public class ReceiveFromSenderService { }
    public class EMailSendError { }
    public class DetectPointPerformer { public DetectPointPerformer(string ramTableFile) { } }
    public enum MonitorDisplayType { None }
    public class LEDDisplayInfo { }
    public class SupperDisplayInfo { }

    public class SaveDataToHWInfo
    {
        public bool IsSaveBrightAdjustInfo { get; set; }
    }

    /// <summary>模组箱体数据库</summary>
    public class ModuleCabinetDataBase
    {
        public bool IsOpenDataBase { get; set; }
        public void Close() { IsOpenDataBase = false; }
    }

    public class UpdateProgramArgs : EventArgs { public string Comport { get; set; } }

    public class ScreenInfoChangedEventArgs : EventArgs
    {
        public bool IsSuccessful { get; set; }
        public List<ILEDDisplayInfo> LEDDisplayInfoList { get; set; }
        public string CommPortName { get; set; }
    }

    public class SenderModulationInfoChangedEventArgs : EventArgs
    {
        public bool IsSuccessful { get; set; }
        public List<SenderModulationInfo> SenderModulationInfoList { get; set; }
        public string CommPortName { get; set; }
    }

    public class CorrectionSwitchChangeEventArgs : EventArgs
    {
        public bool IsEnable { get; set; }
        public bool IsChromaCorrentionLowGray { get; set; }
        public int CorrectionMode { get; set; }
        public bool IsEnableBrightDarkLine { get; set; }
        public bool IsEnableTotalGrayScale { get; set; }
        public bool IsEnableBlueAndWhite { get; set; }
    }

    public class AutoCorrectLightUploadEventArgs : EventArgs
    {
        public bool AutoCorrectLightUpload { get; set; }
    }

    public static class ConfigFile
    {
        public static readonly string SUPPERDISPLAY_CONFIGSNFILE = ConstValue.CONFIG_FOLDER + "SupperDisplayConfig.xml";
    }

    /// <summary>多屏（组合屏）配置文件</summary>
    public static class SupperDisplayConfigFile
    {
        public static bool LoadAllSupperDisplayInfo(string path, out List<SupperDisplayInfo> list)
        {
            list = new List<SupperDisplayInfo>();
            return File.Exists(path);
        }
    }

    public static class ConstructPhysicalDisplaynInfo
    {
        /// <summary>由各端口的屏体和组合屏配置得到物理屏（组合屏之外每个屏体一个）</summary>
        public static List<PhysicalDisplayInfo> ConstructPhysicalDisplay(Dictionary<string, List<ILEDDisplayInfo>> ledDisplayDic,
            List<SupperDisplayInfo> supperDisplayInfo, Dictionary<string, string> commPortSNDic)
        {
            List<PhysicalDisplayInfo> list = new List<PhysicalDisplayInfo>();
            if (ledDisplayDic != null)
            {
                foreach (List<ILEDDisplayInfo> displays in ledDisplayDic.Values)
                {
                    foreach (ILEDDisplayInfo display in displays)
                    {
                        list.Add(new PhysicalDisplayInfo());
                    }
                }
            }
            return list;
        }
    }

    /// <summary>模组时序（延时）配置</summary>
    public static class DelayTimeOperation
    {
        public static class ConfigOperation
        {
            public static readonly string ProgramDataPath = ConstValue.CONFIG_FOLDER + "DelayTimeConfig.xml";
            public static List<int> _delayTimeList = new List<int>();

            public static bool ReadScanBordInfoFromFile(string path, out List<int> list)
            {
                list = new List<int>();
                try
                {
                    if (!File.Exists(path))
                    {
                        return false;
                    }
                    using (FileStream fs = File.OpenRead(path))
                    {
                        list = (List<int>)new XmlSerializer(typeof(List<int>)).Deserialize(fs);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }

    /// <summary>系统配置（PingBoss 私有化开关取自 ZalranexConfig\Config.xml 的 PingBossPrivatization）</summary>
    public static class SystemConfigHelper
    {
        public static bool PingBossPrivatizationSwitch { get; private set; }

        public static void Init()
        {
            PingBossPrivatizationSwitch = SelveTra.Config.Config.GetSetting("PingBossPrivatization") == "1";
        }
    }

    /// <summary>PingBoss 显示设置（ZalranexConfig\Config.xml 的 PingBossShow）</summary>
    public class PingBossConfig
    {
        public static PingBossConfig GetInstance { get; } = new PingBossConfig();
        public bool PingBossShow { get { return SelveTra.Config.Config.GetSetting("PingBossShow") == "1"; } }
    }

    public static class PingBossHelper
    {
        public static string Language { get; private set; }
        public static void UpdateLanguage(string lang) { Language = lang; }
    }

    public static class DeviceStateQuerier
    {
        public static Func<int, bool> VerifyModelIDIsAsync { get; set; }
    }

    public static class AsyncProgramUpdateHelper
    {
        public static void StartScanBoardProgramUpdate(string sn) { }
        public static void EndScanBoardProgramUpdate(string sn) { }
    }

    public static class AsyncDeviceDetail
    {
        public static bool IsDemoLogined { get; set; }
        public static bool IsLogined { get; set; }
    }

    public static class DataEngine
    {
        public static void StartService() { }
        public static void StopService() { }
    }

    /// <summary>设备连上后的升级检查</summary>
    public class UpgradeDeviceCheck
    {
        private static readonly UpgradeDeviceCheck _instance = new UpgradeDeviceCheck();
        public static UpgradeDeviceCheck GetInstance() { return _instance; }
        public void OnDeviceChangeEvent(object sender, EventArgs e) { }
    }

    /// <summary>Mars 服务的窗口消息适配器：按软件系统类型保存服务代理</summary>
    public partial class MarsServiceCommunicationWindowsMessageAdapter
    {
        private static readonly MarsServiceCommunicationWindowsMessageAdapter _instance = new MarsServiceCommunicationWindowsMessageAdapter();
        private readonly Dictionary<SelveTra.SoftwareSystemType, ILCTServerBaseProxy> _proxyDic = new Dictionary<SelveTra.SoftwareSystemType, ILCTServerBaseProxy>();
        public static MarsServiceCommunicationWindowsMessageAdapter Instance() { return _instance; }
        public void SetServerProxyDic(SelveTra.SoftwareSystemType type, ILCTServerBaseProxy proxy) { _proxyDic[type] = proxy; }
    }

    public partial class ApplicationService
    {
        private static readonly ApplicationService _instance = new ApplicationService();
        public static ApplicationService Instance() { return _instance; }
        public MarsServiceCommunicationWindowsMessageAdapter Adapter { get; private set; }
        public void SetMarsServiceCommunicationAdapter(MarsServiceCommunicationWindowsMessageAdapter adapter) { Adapter = adapter; }
    }
}

namespace Nova.LCT.GigabitSystem.ModuleCabinetDataBase
{
    public static class ModuleCabinetDB { }
}

namespace Nova.Control.ModuleCabinetControl.Common
{
    public enum DataOfMonitoringModuleType { DeviceModule = 1, SmartModule = 2 }
}

namespace Nova.LCT.GigabitSystem.ChipMaker
{
    public static class ChipUIMaker
    {
        public static System.Windows.Forms.Control GetDecodeTypeBaseControl(DecodeType decodeType) { return null; }
    }

    public static partial class ChipDataMaker
    {
        public static Type[] GetExtendPropertyTypeArr() { return new Type[0]; }
    }
}

namespace Nova.LCT.ChipToolCore
{
    public static class DataManipulation
    {
        public static void UpdateLanguage() { }
    }
}

namespace Nova.LCT.LctCommon
{
    public static class Global
    {
        public static bool IsDemoMode { get; set; }
    }
}
