// Stand-in for the windows of the other modules that FormMain opens (Nova.LCT.GigabitSystem.UI and the few other
// namespaces the code names): plain forms with the constructors, members and events FormMain uses. Values FormMain
// hands in are kept; nothing is read from or sent to hardware.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BaseDataManager.Mode.ScanBorad;
using Nova.GigabitController;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Nova.Xml.Serialization;
using CabinetDataBase = Nova.LCT.GigabitSystem.Common.ModuleCabinetDataBase;
using LedDisplayDic = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Nova.LCT.GigabitSystem.Common.ILEDDisplayInfo>>;
using RedundancyDic = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Nova.LCT.GigabitSystem.Common.SenderRedundancyInfo>>;
using ModulationDic = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Nova.LCT.GigabitSystem.Common.SenderModulationInfo>>;
using ChipDic = System.Collections.Generic.Dictionary<Nova.LCT.GigabitSystem.Common.ChipType, Nova.LCT.GigabitSystem.Common.ChipInfo>;

namespace Nova.LCT.GigabitSystem.UI
{
    /// <summary>模块窗口的共同部分：换语言、换字体、演示模式、服务代理</summary>
    public class ModuleForm : Form
    {
        public bool IsDemoMode { get; set; }
        public ILCTServerBaseProxy ServerProxy { get; set; }
        public virtual void UpdateLanguage(string langFile, string protocalFile) { }
        public virtual void UpdateLanguage(string langFile) { }
        public virtual bool UpdateFont(Font font) { if (font != null) { Font = font; } return true; }
    }

    public delegate void ScreenInfoChangedEventHandler(object sender, ScreenInfoChangedEventArgs e);
    public delegate void SenderModulationInfoChangedEventHandler(object sender, SenderModulationInfoChangedEventArgs e);
    public delegate void ReturnToQuickConfigModeEventHandler(object sender, ScanBoardProperty scanBoard);
    public delegate void CorrectionSwitchChangeEventHandler(object sender, CorrectionSwitchChangeEventArgs e);
    public delegate void CorrectionAutoLightUploadEventHandler(object sender, AutoCorrectLightUploadEventArgs e);

    public class FrmInitial : Form
    {
    }

    public class Form_CommunicationMessage : ModuleForm
    {
        public Form_CommunicationMessage(ILCTServerBaseProxy proxy) { ServerProxy = proxy; }
    }

    public class Form_ErrorNotice : ModuleForm
    {
        public bool bAlert { get; set; }
        public string ExceptionMsg { get; set; }
        public string SoftwareName { get; set; }
        public string SoftVersion { get; set; }
        public List<string> RecipientEmailList { get; } = new List<string>();
        public List<string> RecipientEmailListDeveloper { get; } = new List<string>();
        public void LoadLanguageResource(Hashtable table) { }
    }

    /// <summary>高级配屏窗口</summary>
    public partial class Form_LEDScreenConfig : ModuleForm
    {
        public static bool IsOnlineCheck { get; set; }
        public static string LanguageFileName { get; set; } = string.Empty;
        public static string ProxyLangName { get; set; } = string.Empty;
        public static void UpdateStaticLanguage(string langFile, string protocalFile) { LanguageFileName = langFile; ProxyLangName = protocalFile; }
        /// <summary>备份机型文件（保留 count 份）</summary>
        public static void UploadBakFile(string reason, int count) { }

        public Form_LEDScreenConfig(ILCTServerBaseProxy proxy, SenderProperty senderProp, ScanBoardProperty scanBoardProp, CabinetDataBase db,
            GraphicsDVIPortInfo dviInfo, List<ILEDDisplayInfo> ledDisplayInfo, ChipDic chipDict, NSCardType cardType, string portName,
            ProgramConfig programConfig, bool isAsynchronous, Dictionary<int, int> senderModeH)
        {
            ServerProxy = proxy; SenderProp = senderProp; ScanBoardProp = scanBoardProp; ModuleCabinetDB = db; GraphicsDVIInfo = dviInfo;
            LEDDisplayInfo = ledDisplayInfo; HWCardType = cardType; SelectedPortName = portName; isTheAsynchronous = isAsynchronous; SenderMode_H = senderModeH;
        }

        public event EventHandler DataBaseChangeEvent;
        public event ScreenInfoChangedEventHandler ScreenInfoChangedEvent;
        public event SenderModulationInfoChangedEventHandler SenderModulationInfoChangedEvent;
        public event EventHandler ReduInformationChangeEvent;
        public event ReturnToQuickConfigModeEventHandler ReturnToQuickConfigModeEvent;
        public bool IsTestMode { get; set; }
        public bool IsFileLoad { get; set; }
        public bool IsSendScreenInfo { get; set; }
        public bool IsSentReduInfo { get; set; }
        public bool isRefreshForm { get; set; }
        public bool isTheAsynchronous { get; set; }
        public string NcpLangFileName { get; set; }
        public string SelectedPortName { get; set; }
        public NSCardType HWCardType { get; set; }
        public UserLoginType CurUserLoginType { get; set; }
        public CabinetDataBase ModuleCabinetDB { get; set; }
        public GraphicsDVIPortInfo GraphicsDVIInfo { get; set; }
        public List<ILEDDisplayInfo> LEDDisplayInfo { get; set; }
        public RedundancyDic CurSenderRedundancyDic { get; set; }
        public List<SenderRedundancyInfo> SenderReduInfoList { get; set; }
        public List<SenderModulationInfo> SenderModulationInfoList { get; set; }
        public SenderProperty SenderProp { get; set; }
        public ScanBoardProperty ScanBoardProp { get; set; }
        public ScanBoardCardVer ScanBoardInfo { get; set; }
        public SaveDataToHWInfo SaveDataToHW { get; set; }
        public Dictionary<int, int> SenderMode_H { get; set; }
        public Nova.LCT.Ncp.Manager.NcpFileModel.ScanBdShowType ScanBdShow { get; set; }
        public void SetCloseWindow(bool isClose) { }
        public void SetHWSolidifyStata(bool isSolidify, bool isEnable) { }
        public void SetQuickConfigButtonVisible(bool visible) { }
        public void UpdateLEDScreenConfigSelectedTab() { }
        public void CloseFormWhenUseScreenReload() { Close(); }
        public void SaveToHardware(Form owner) { }
    }

    /// <summary>机型文件重新加载窗口</summary>
    public class FrmLEDScreenReload : ModuleForm
    {
        public FrmLEDScreenReload(ILCTServerBaseProxy proxy, SenderProperty senderProp, ScanBoardProperty scanBoardProp, CabinetDataBase db,
            GraphicsDVIPortInfo dviInfo, List<ILEDDisplayInfo> ledDisplayInfo, ChipDic chipDict, NSCardType cardType, string portName,
            object versionConfigInfo, object dirScannerPropertyGroupInfo, bool existSenderCfgFile, bool existScanCfgFile, bool existScreenCfgFile)
        {
            ServerProxy = proxy;
        }

        public event EventHandler WhenCloseCall;
        public string FilePath { get; set; }
        public bool IsFromWeb { get; set; }
        public string NodeStr { get; set; }
        public SaveDataToHWInfo SaveDataToHW { get; set; }
        public List<SenderRedundancyInfo> SenderReduInfoList { get; set; }
        public List<SenderModulationInfo> SenderModulationInfoList { get; set; }
        public void SetNCPTipVisible(bool visible) { }
    }

    /// <summary>一键配屏窗口</summary>
    public partial class Frm_SmartConfigScreen : ModuleForm
    {
        public Frm_SmartConfigScreen(ILCTServerBaseProxy proxy, SenderProperty senderProp, ScanBoardProperty scanBoardProp, CabinetDataBase db,
            ChipDic chipDict, NSCardType cardType, string portName, ProgramConfig programConfig, bool isAsynchronous)
        {
            ServerProxy = proxy; HWCardType = cardType; SelectedPortName = portName;
        }

        public event EventHandler<EnterAdvancedConfigModeEventArgs> EnterAdvancedConfigModeEvent;
        public NSCardType HWCardType { get; set; }
        public string SelectedPortName { get; set; }
        public List<ILEDDisplayInfo> LEDDisplayInfo { get; set; }
        public List<SenderRedundancyInfo> SenderReduInfoList { get; set; }
        public ScanBoardCardVer ScanBoardVersionInfo { get; set; }
        public void SetCloseWindow(bool isClose) { }
    }

    public class EnterAdvancedConfigModeEventArgs : EventArgs
    {
        public bool IsLoadConfigFileSuccess { get; set; }
        public ScanBoardProperty ScanBoardProp { get; set; }
        public ScanBoardCardVer ScanBoardVersionInfo { get; set; }
    }

    public class Frm_TVScreenConfig : ModuleForm
    {
        public Frm_TVScreenConfig(string portName, ILCTServerBaseProxy proxy, ComplexLEDDisplayInfo displayInfo, ChipDic chipDict, int fieldRate)
        {
            ServerProxy = proxy;
        }
    }

    /// <summary>亮度调节窗口</summary>
    public class FrmMain_DisplayAdjustment : ModuleForm
    {
        public FrmMain_DisplayAdjustment(ILCTServerBaseProxy proxy, ScanBoardProperty scanBoardProp, SenderProperty senderProp, NSCardType cardType,
            List<PhysicalDisplayInfo> phyDisplayInfo, ChipDic chipDict, RedundancyDic redundancyDict, Dictionary<string, SenderProperty> senderDict)
        {
            ServerProxy = proxy;
        }

        public event EventHandler ColseDisplayAdjustFormEvent;
        public SelveTra.SystemType CurSystemType { get; set; }
        public bool IsLogin { get; set; }
        public bool IsEnableAutoAdjust { get; set; }
        public SaveDataToHWInfo SaveDataToHW { get; set; }
        public void HideCustomGamma(bool hide) { }
    }

    /// <summary>校正窗口</summary>
    public class Frm_CorrectionConfig : ModuleForm
    {
        public static string PRODUCT_INFOFILE { get; set; }
        public static ChipDic ChipBuildInAttributeDict { get; set; }
        public static SenderProperty SenderProp { get; set; }

        public Frm_CorrectionConfig(ILCTServerBaseProxy proxy, List<ILEDDisplayInfo> ledDisplayInfo, NSCardType cardType, string portName)
        {
            ServerProxy = proxy;
        }

        public event CorrectionSwitchChangeEventHandler CorrectionSwitchChangeEvent;
        public event CorrectionAutoLightUploadEventHandler CorrectionAutoCorrectLightUploadEvent;
        public bool IsInitialize { get; set; }
        public LedDisplayDic AllCommPortLedDisplayDic { get; set; }
        public List<PhysicalDisplayInfo> PhyDisplayInfoList { get; set; }
        public void InitialForm() { IsInitialize = true; }
    }

    public class Frm_ScreenCtrl : ModuleForm
    {
        public Frm_ScreenCtrl(ILCTServerBaseProxy proxy, NSCardType cardType, List<PhysicalDisplayInfo> phyDisplayInfo, RedundancyDic redundancyDict)
        {
            ServerProxy = proxy;
        }

        public void ReLoadUI() { }
    }

    public class Frm_FuncCardManagement : ModuleForm
    {
        public Frm_FuncCardManagement(LCTServerMessageProxy proxy) { }
        public bool IsCloseFrm { get; set; }
        public bool IsAllowCloseFrm { get; set; } = true;
        public void StartCustomPowerThread() { }
        public void StopCustomPowerThread() { }
    }

    public class Frm_GlobalSetting : ModuleForm
    {
        public Frm_GlobalSetting(List<ILEDDisplayInfo> ledDisplayInfo, ILCTServerBaseProxy proxy, string portName) { ServerProxy = proxy; }
    }

    public class Frm_HWInfo : ModuleForm
    {
        public Frm_HWInfo(ILCTServerBaseProxy proxy, string portName, UserLoginInfo loginInfo) { ServerProxy = proxy; }
        public string HWInfoLangFile { get; set; }
        public bool IsNoHardware { get; set; }
        public ModulationDic SenderModulationInfoDic { get; set; }
    }

    public class Frm_ConfigCombineDisplay : ModuleForm
    {
        public Frm_ConfigCombineDisplay(ILCTServerBaseProxy proxy, object a, object b, object c) { ServerProxy = proxy; }
    }

    public class FrmPointDetect : ModuleForm
    {
        public bool IsNoHardWare { get; set; }
        public bool IsAllowCloseWin { get; set; } = true;
        public bool IsCloseWindow { get; set; }
    }

    public class FrmStoreSetting : ModuleForm
    {
        public bool IsAllowCloseWin { get; set; } = true;
        public LedDisplayDic AllCommPortLedDisplayDic { get; set; }
        public SerializableDictionary<string, PicturePrestoreConfig> PicturePrestoreConfigDict { get; set; }
    }

    public class FrmDebuger : ModuleForm
    {
        public FrmDebuger(ILCTServerBaseProxy proxy, string portName, ScanBoardProperty scanBoardProp) { ServerProxy = proxy; }
        public LedDisplayDic AllCommPortLedDisplayDic { get; set; }
    }

    public class Form_WriteEDID : ModuleForm
    {
        public static string DefaultEDIDFilePath { get; set; }
        public ILCTServerBaseProxy LCTServerProxy { get; set; }
        public void UpdateSerialPortComBox() { }
    }

    public partial class Form_ProfessorSetting : ModuleForm
    {
        public Form_ProfessorSetting(RedundancyDic redundancyDict) { StartReading(); }
        public event Action ReadDataFinishEvent;
        public SaveDataToHWInfo SaveInfoToHW { get; set; }
        public ChipDic ScreenGainStepInfoDict { get; set; }
        public List<PhysicalDisplayInfo> PhysicalDisplayInfoList { get; set; }
    }

    public class Frm_ScanBdRelay : ModuleForm
    {
        public LedDisplayDic AllCommPortLedDisplayDic { get; set; }
    }

    public class Frm_Sender660Setting : ModuleForm
    {
    }

    public class Frm_MultiBatchControl : ModuleForm
    {
        public bool IsMainFormOkClose { get; set; } = true;
        public string SelectedPortName { get; set; }
        public LedDisplayDic AllCommPortLedDisplayDic { get; set; }
    }

    public class Frm_LoadProgram : ModuleForm { }
    public class Frm_DisplayModuleID : ModuleForm { }
    public class Frm_BlackScreenSleep : ModuleForm { }
    public class Form_AdjustLines : ModuleForm { }
    public class Form_BitErrorRateMain : ModuleForm { }
    public class Form_PlutoDisplayTest : ModuleForm { }
    public class SoftSpaceTest : ModuleForm { }
    public class ImagequalityEdit : ModuleForm { }
    public class FrmPingBossServerCfg : ModuleForm { public static bool ChangeServerOK { get; set; } }

    public class Form_DHCPServer : ModuleForm
    {
        public Form_DHCPServer(global::LCT.Utils.Helpers.NetworkInterfaceChangeTracker tracker) { }
    }

    public class SelfTest : ModuleForm
    {
        public SelfTest(ILCTServerBaseProxy proxy, string portName, bool isDemoMode) { ServerProxy = proxy; IsDemoMode = isDemoMode; }
        public LedDisplayDic AllLedDisplayDic { get; set; }
    }

    public partial class FrmConnectInfo : ModuleForm
    {
        public bool isDemoMode { get; set; }
        public void SetFrmRegion() { }
        public void InitializationDataGridView() { }
        public void UpdateConnectInfo(Dictionary<string, EquipmentInfo> equipmentTable) { ShowConnectInfo(equipmentTable); }
    }

    /// <summary>级联扫描板列表：每行一张发送卡的一个输出口及其接收卡数，下方为上次刷新时间</summary>
    public class Form_ComplexScanBoardList : ModuleForm
    {
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };
        private readonly Label _lastRefresh = new Label { Dock = DockStyle.Bottom };

        public Form_ComplexScanBoardList()
        {
            _grid.Columns.Add("Sender", "发送卡");
            _grid.Columns.Add("Port", "输出口");
            _grid.Columns.Add("ScannerCount", "接收卡数");
            Controls.Add(_grid);
            Controls.Add(_lastRefresh);
        }

        public void SetFrmRegion() { }

        public void InitGridData(List<EquipmentStateInfo> portList, DateTime? lastRefresh)
        {
            _grid.Rows.Clear();
            portList.ForEach(p => _grid.Rows.Add(p.SenderIndex + 1, p.PortIndex + 1, p.ScannerCount));
            _lastRefresh.Text = "刷新时间：" + (lastRefresh.HasValue ? lastRefresh.Value.ToString("yyyy-MM-dd HH:mm:ss") : "-");
        }
    }

    public class Frm_SelectDataBase : ModuleForm
    {
        public enum CreateType { Both_OpenByFile }

        public Frm_SelectDataBase(CreateType createType)
        {
        }

        public CabinetDataBase DataBase { get; set; }
    }

    public static class DeviceDetail
    {
        public static bool IsSyncDevice { get; set; }
    }

    public class OneErrInfoFrm
    {
        public event Action<string, MonitorDisplayType> ClickFaultOrAlarmInfoEvent;
    }

    public class UC_ErrInfo : UserControl
    {
        public OneErrInfoFrm OneErrInfoFrm { get; } = new OneErrInfoFrm();
    }

    public class UC_HWVersionInfo : UserControl
    {
        public void UpdateLanguage(string langFile, string protocalFile) { }
        public bool UpdateFont(Font font) { return true; }
    }

    public class NewAdjustLines
    {
        public event Action<string> OnResumeMonitorDataSend;
        public event Action<string> OnStopMonitorDataSend;
    }
}

namespace Nova.LCT.GigabitSystem.SystemConfig
{
    public class FrmPingBossHWConfig : Nova.LCT.GigabitSystem.UI.ModuleForm
    {
        public Hashtable PiontHashtable { get; set; }
    }

    public class FrmSystemConfig : Nova.LCT.GigabitSystem.UI.ModuleForm
    {
    }
}

namespace Nova.Control.ModuleCabinetControl
{
    public class Form_ModuleCabinet : Nova.LCT.GigabitSystem.UI.ModuleForm
    {
        public CabinetDataBase ModuleCabinetDataBse { get; set; }
    }
}

namespace LightspotCorrectionTool
{
    public partial class Form_LightspotCorrection : Nova.LCT.GigabitSystem.UI.ModuleForm
    {
        public delegate void SetScreenLum(int selectedScreen, int lum);
        public delegate void StartLightspotCorrection();
        public delegate void CloseLightspotCorrection();

        public Form_LightspotCorrection(ILCTServerBaseProxy proxy, LedDisplayDic ledDisplayDic, List<PhysicalDisplayInfo> phyDisplayInfo, string portName)
        {
            ServerProxy = proxy;
        }

        public SetScreenLum setScreenLum;
        public event StartLightspotCorrection StartCorrectionhandle;
        public event CloseLightspotCorrection CloseCorrectionhandle;
    }
}

namespace Nova.Control.ExternalProgram
{
    public class UC_ExternalProgram : UserControl
    {
        public class RunExternalEventArgs : EventArgs
        {
            public bool IsResult { get; set; }
            public Exception RunException { get; set; }
        }
    }
}

namespace Nova.LCT.GigabitSystem.DataClass
{
    /// <summary>选择系统配置方式（本地文件或硬件）的窗口</summary>
    public class FrmSysConfigMode : Nova.LCT.GigabitSystem.UI.ModuleForm
    {
        public enum SendSysConfigRes { Success, Failed, Cancel }

        public FrmSysConfigMode() { }
        public FrmSysConfigMode(bool isQuickConfig, bool isImport) { }

        public SendSysConfigRes SendSysCfgRes { get; set; } = SendSysConfigRes.Cancel;
        public bool IsAllCommInfoChanged { get; set; }
        public ScreenConfigType ScreenConfigType { get; set; }
        public string SelectedPortName { get; set; }
        public NSCardType HWCardType { get; set; }
        public bool loadFileFromPingBoss { get; set; }
        public bool NCPTipVisble { get; set; }
        public SenderProperty SenderProp { get; set; }
        public Dictionary<string, SenderProperty> SenderPropDict { get; set; }
        public ScanBoardProperty ScanBoardProp { get; set; }
        public ScanBoardCardVer ScanBoardInfo { get; set; }
        public List<ILEDDisplayInfo> LEDDisplayInfo { get; set; }
        public LedDisplayDic AllCommPortLedDisplayDic { get; set; }
        public List<SenderRedundancyInfo> SenderReduInfoList { get; set; }
        public RedundancyDic SenderReduInfoDic { get; set; }
        public List<SenderModulationInfo> SenderModulationInfoList { get; set; }
        public ModulationDic SenderModulationInfoDic { get; set; }
        public ChipDic ChipBuildInAttributeDict { get; set; }
        public GraphicsDVIPortInfo GraphicsDVIInfo { get; set; }
        public object VersionConfigInfo { get; set; }
        public object DirScannerPropertyGroupInfo { get; set; }
        public bool ExistSenderCfgFile { get; set; }
        public bool ExistScanCfgFile { get; set; }
        public bool ExistScreenCfgFile { get; set; }
        public bool IsFromWeb { get; set; }
        public string NodeStr { get; set; }
        public string FilePath { get; set; }
        public bool GetRadioButton_LocalCfgFileState() { return false; }
    }
}
