/*
 * Holds the state of the main controller window: fixed process and child-window name keys,
 * language-file paths, per-port display, sender and redundancy collections, and child-window
 * references that start as null, along with counters, flags and lock objects. The constructor
 * first starts a background task that asks ChipUIMaker for the DecodeType9 control and logs any
 * exception instead of letting it escape. It then starts the stopwatch and builds the designer
 * controls. The task is neither stored nor awaited, so InitializeComponent can run and finish
 * while the chip load is still in progress, and nothing in the constructor depends on that load.
 */
using QuateRel.UI;
using System;
using System.Collections;
using System.Configuration;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using BaseDataManager;
using BaseDataManager.Common;
using BaseDataManager.Mode.Screen;
using ControllerMessage.Client;
using DataManager.Mode.MonitorDisplay;
using DataManager.Mode.PointDetectData;
using DistributeLoadProgram;
using EDIDStudio;
using Helpers;
using ImagequalityEngine;
using ImagequalityEngine.ImageQulity;
using LightspotCorrectionTool;
using LocalizeResource;
using Agent.Protocol.Model.Config;
using Agent.TLV.Model;
using Nova.Agent.AgentHost;
using Nova.Agent.AgentHost.Model;
using Nova.ControlSystems.Configuration;
using Nova.ControlSystems.Model;
using Nova.ControlSystems.Service;
using Nova.Controls;
using Nova.Drawing;
using Nova.FuncCard.UI;
using Nova.LCT.Agent;
using Nova.LCT.GigabitSystem;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Common.DirectoryStructure;
using Nova.LCT.GigabitSystem.Common.Global;
using Nova.LCT.GigabitSystem.Common.HardwareInfo;
using Nova.LCT.GigabitSystem.Common.LED;
using Nova.LCT.GigabitSystem.Common.LEDHardwareInfo;
using Nova.LCT.GigabitSystem.Common.ReadFromScanner;
using Nova.LCT.GigabitSystem.Common.WriteToScanner;
using Nova.LCT.GigabitSystem.CommonInfoAccessor;
using Nova.LCT.GigabitSystem.CommunicationStyle;
using Nova.LCT.GigabitSystem.ConfigDisplay;
using Nova.LCT.GigabitSystem.Control;
using Nova.LCT.GigabitSystem.CorrectionConfig;
using Nova.LCT.GigabitSystem.DAO;
using Nova.LCT.GigabitSystem.DataBase;
using Nova.LCT.GigabitSystem.DataBase.BLL;
using Nova.LCT.GigabitSystem.DataManager.Mode.ChipTable;
using Nova.LCT.GigabitSystem.DataManager.Mode.ScanBoard;
using Nova.LCT.GigabitSystem.DataManager.Mode.SenderCardConfig;
using Nova.LCT.GigabitSystem.DataManager.Mode.SenderCardConfig.Wire4914;
using Nova.LCT.GigabitSystem.DataManager.Mode.SenderCardConfig.Wire5813;
using Nova.LCT.GigabitSystem.DataParser;
using Nova.LCT.GigabitSystem.EDID;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.GigabitSystem.HWPointDetect;
using Nova.LCT.GigabitSystem.LEDConfigAccessor;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.MonitorInterface;
using Nova.LCT.GigabitSystem.ProtocolEnum;
using Nova.LCT.GigabitSystem.ScreenControl;
using Nova.LCT.GigabitSystem.SerialPortManagerNameSpace;
using Nova.LCT.GigabitSystem.SpecialProtocol.Tpc160;
using Nova.LCT.GigabitSystem.SystemConfig;
using Nova.LCT.GigabitSystem.SystemConfig.Configuration;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.GigabitSystem.UI.BitErrorRateDetection;
using Nova.LCT.GigabitSystem.UI.Models;
using Nova.LCT.GigabitSystem.UI.src.service;
using Nova.LCT.GigabitSystem.UI.src.viewmodel.screencontrol.item;
using Nova.LCT.GigabitSystem.UI.WuhanFactory;
using Nova.LCT.Ncp.Manager;
using Nova.LCT.Ncp.Model.Constant;
using Nova.LCT.Ncp.Model.Constant.ScannerCommand;
using Nova.LCT.Ncp.Model.Constant.SpareCardInformation;
using Nova.LCT.Ncp.Model.Constant.WireScanBoardManager;
using Nova.LCT.Ncp.Model.Entity;
using Nova.LCT.Ncp.Model.Entity.ServerInfo;
using Nova.LCT.Ncp.Service;
using Nova.LCT.Ncp.UI;
using Nova.LCT.Ncp.Util;
using Nova.Monitoring.Common;
using Nova.Net.Mail.MailSender;
using Nova.Xml;
using Testtools.Common;
using Testtools.Entity;
using Testtools.Service;
using Testtools.Util.Extension;
using static Nova.LCT.GigabitSystem.Common.ExceptionHelper;
using IOException = System.IO.IOException;
using Timer = System.Threading.Timer;
using SystemType = SelveTra.SystemType;
using Nova.LCT.Ncp.Model.Constant.SenderCardInformation;
using Nova.LCT.GigabitSystem.DataManager.Mode.MessageDisplay;
using Nova.LCT.Ncp.Model.Constant.Global;
using Nova.LCT.Ncp.Component;
using Nova.LCT.GigabitSystem.DataManager.Mode.CombineDisplay;
using Nova.LCT.Ncp.Model.Request;
using Nova.LCT.Ncp.Distribute;
using Nova.LCT.Ncp.Distribute.Model.Request;
using Nova.LCT.Ncp.Distribute.Model.Object;
using Nova.LCT.Ncp.Distribute.Model.Response;
using Nova.LCT.Ncp.Model.Response;
using static System.Net.WebRequestMethods;
using ConstValue = Nova.LCT.GigabitSystem.Common.ConstValue;
using Nova.LCT.Ncp.Model.Constant.NcpServer;
using Nova.LCT.Ncp.Model.Constant.WebRequestConstant;
using Nova.LCT.Ncp.Model.Entity.Project.ConfigComponent;
using Nova.LCT.Ncp.Model.Entity.Project;
using Nova.LCT.GigabitSystem.DataManager.Mode.Port;
using Nova.LCT.GigabitSystem.Schedule.Model;
using Nova.LCT.GigabitSystem.Schedule.Service;
using Nova.LCT.GigabitSystem.UI.Init;
using Nova.LCT.GigabitSystem.Service;
using Nova.LCT.Message.Client;
using Nova.LCT.Ncp.Model.Constant.ProjectFactoryConstant;
using Nova.LCT.Message.Client.Constant.LCTServerConstant;
using Nova.LCT.Ncp.Model.Constant.NcpLogConstant;
using Nova.LCT.GigabitSystem.Component;
using Nova.LCT.GigabitSystem.Models.ScreenManagent;
using Nova.LCT.GigabitSystem.Models.PortDevice;
using static Nova.LCT.GigabitSystem.Common.ConstValue;

namespace Nova.GigabitController
{
    public partial class FormMain : Form, ILCTFunctionForm
    {
        /// <summary>
        /// Created by its field initializer, so it already exists when the constructor body begins.
        /// C# runs all field initializers before the constructor body.
        /// </summary>
        SaveDataToHWInfo _saveDataToHWInfo = new SaveDataToHWInfo();
        /// <summary>
        /// Stays null until a scan-board card version is assigned, so any read of it before that
        /// point has to handle null.
        /// </summary>
        private BaseDataManager.Mode.ScanBorad.ScanBoardCardVer scanBoardCardVer = null;

        /// <summary>
        /// Readonly instance strings fixed when the form is constructed. The form-name value is an
        /// opaque identifier, kept as a literal and not derived from anything.
        /// </summary>
        private readonly string SERVER_NAME = "MarsServerProvider";
        private readonly string SERVER_FORM_NAME = "A7F89E4D-04F4-46a6-9754-A334B3E8FEE5";
        /// <summary>
        /// The two executable names are separate literals. NEWPLUGNAME holds the second one without
        /// its .exe suffix.
        /// </summary>
        readonly string PLUG_IN_NAME = "NovaTestTool.exe";
        readonly string NEWPLUG_IN_NAME = "TestTool.exe";
        private readonly string NEWPLUGNAME = "TestTool";
        /// <summary>
        /// Unlike the two executable names above, these process names carry no file extension.
        /// </summary>
        private readonly string MONITORMANAGER_IN_NAME = "MonitorManager";
        private readonly string MONITOR_DAEMON_NAME = "MonitorDaemon";
        private readonly string BRIGHTTOOL_IN_NAME = "BrightAdjustTool";
        private readonly string AUTOUPDATE_IN_NAME = "Nova.LCT.AutoUpdater";

        /// <summary>
        /// Built by plain concatenation with APPLICATION_LANG_PATH, which comes from the static
        /// import of ConstValue. No separator is inserted, so that constant must end with a path
        /// separator for the result to point inside its folder. The field is not readonly, so it
        /// can be reassigned after construction.
        /// </summary>
        private string LANG_CONFIG_FILE = APPLICATION_LANG_PATH + @"LanguageConfig.xml";
        /// <summary>
        /// Culture-name literals for the Chinese and Korean languages. Any other language falls
        /// under the English font below.
        /// </summary>
        private readonly string STR_LANG_ZHCN = "zh-CN";
        private readonly string STR_LANG_KOKR = "ko-KR";
        /// <summary>
        /// One font per language. Chinese uses a 9 pt face, while Korean and English share Arial at
        /// 8.5 pt. Each Font is a GDI object created once per form instance.
        /// </summary>
        private Font _zhchFont = new Font("宋体", 9f);
        private Font _kokrFont = new Font("Arial", 8.5f);
        private Font _enFont = new Font("Arial", 8.5f);
        /// <summary>
        /// String keys for child windows and modules. Several of them equal a class name used as a
        /// field type further down, for example Frm_ScanBdRelay and Form_ProfessorSetting.
        /// </summary>
        private readonly string STR_SCREEN_CONFIG = "LEDScreenConfig";
        private readonly string STR_PingBossReload_CONFIG = "FrmLEDScreenReload";
        private readonly string STR_QUICK_SCREEN_CONFIG = "LEDQuickScreenConfig";
        private readonly string STR_PROHD_LOADP = "Frm_NovaProHD";
        private readonly string STR_DISPLAY_ADJUST = "Frm_DisplayAdjustment";
        private readonly string STR_DATABASE = "Form_ModuleCabinet";
        private readonly string STR_PROTOCAL = "Protocal";
        private readonly string STR_CORRECTION = "Correction";
        private readonly string STR_SCREEN_CONTROL = "ScreenControl";
        private readonly string STR_MONITOR = "Frm_MonitorStatusDisplay";
        private readonly string STR_FUNC_CARD = "Frm_FuncCardManagement";
        private readonly string STR_FORMMAIN = "FormMain";
        private readonly string STR_HWINFO = "Frm_HWInfo";
        private readonly string STR_COMMUNICATION = "CommunicationMessageForm";
        private readonly string STR_EDID = "EDID";
        private readonly string STR_SCREENMANAGER = "Frm_ConfigCombineDisplay";
        private readonly string STR_POINTDETECT = "PointDetect";
        private readonly string STR_STORESETTING = "FrmStoreSetting";
        private readonly string STR_PROFESSOR = "Form_ProfessorSetting";
        private readonly string STR_EXTERNALPROGRAM = "Form_ExternalProgram";
        private readonly string STR_LIGHTPLANKFLASH = "Frm_LightPlankFlash";
        private readonly string STR_VIRTUALMODE = "Frm_VirtualMode";
        private readonly string STR_SCANBDRELAY = "Frm_ScanBdRelay";
        private readonly string STR_SENDER660_CFG = "Frm_Sender660Setting";
        private readonly string STR_MULTIBATCHCONTROL = "Frm_MultiBatchControl";
        private readonly string STR_LIGHTSPOT_CORRECTION = "LightspotCorrectionTool";
        private readonly string STR_ADJUSTLINES = "Form_AdjustLines";
        private readonly string STR_FRMLOADPROGRAM = "Frm_LoadProgram";
        private readonly string STR_VIDEOCONTROL = "VideoControl";
        private readonly string STR_SCREENEFFECT_ADJUST = "Form_ScreenEffectAdjust";
        private readonly string STR_BITRATEDETECTION = "BitErrorRateDetection";
        private readonly string STR_HWVERINFO = "CommonBusinessController";
        private readonly string STR_DISTRIBUTOR = "ProgramLoaderDistributor";
        private readonly string STR_SENDER3D = "ProgramLoaderSender3D";
        private readonly string STR_BOX_DEHUMID = "Frm_Dehumid";
        private readonly string STR_BLACKSCREENSLEEP = "Frm_BlackScreenSleep";
        private readonly string STR_CABINETSMAIN = "Frm_CabinetsMaintenance";
        /// <summary>
        /// Language-file paths start as empty strings rather than null, so string methods and
        /// Length can be used on them before they are assigned without throwing.
        /// </summary>
        private string _ledScreenConfigLangFile = "";
        private string _pingBossReloadLangFile = "";
        private string _quickScreenConfigLangFile = "";
        private string _proHDLangFile = "";
        private string _displayAdjustLangFile = "";
        private string _databaseLangFile = "";
        private string _protocalLangFile = "";
        private string _correctionLangFile = "";
        private string _screenCtrlLangFile = "";
        private string _frmScreenManagerLangFile = "";
        private string _frmMainLangFile = "";
        private string _monitorStatusLangFile = "";
        private string _frmFuncCardLangFile = "";
        private string _frmUserLoginLangFile = "";
        private string _frmAsyncLoginLangFile = "";
        private string _frmHWInfoLangFile = "";
        private string _frmGlobalLangFile = "";
        private string _frmCommunicationLangFile = "";
        private string _frmWriteEDIDLangFile = "";
        private string _frmPointDetectLangFile = "";
        private string _frmStoreSettingFile = "";
        private string _frmProfessorFile = "";
        private string _frmExternalProgramLangFile = "";
        private string _frmLightPlankFlashLangFile = "";
        private string _frmVirtualModeLangFile = "";
        private string _frmScanBdRelayLangFile = "";
        private string _frmSender660LangFile = "";

        /// <summary>
        /// Starts empty, like the language-file paths above it.
        /// </summary>
        private string _multiBatchControlFile = "";

        /// <summary>
        /// Also starts as an empty string.
        /// </summary>
        private string _frmLoadProgram = "";
        private string _testToolsLangFlag = "";
        private string _frm_AdjustLinesFile = "";
        private string _frm_LightspotCorrectionFile = "";
        private string _frm_VideoControl = "";
        private string _form_ScreenEffectAdjustLangFile = "";
        private string _hwInfoFile = "";
        private string _bitErrorRateDetectionLangFile = "";
        private string _distributorLangFile = "";
        private string _sender3DLangFile = "";
        private string _boxDehumidLangFile = "";
        private string _blackScreenSleepLangFile = "";
        private string _frmCabinetsMaintenanceFile = "";
        private string _frmPingDrLoginLangFile = "";

        //存储芯片信息 key：Enum value:芯片固有属性（加载一次）
        private Dictionary<ChipType, ChipInfo> _chipInherentPropertyDict = new Dictionary<ChipType, ChipInfo>();

        /// <summary>
        /// Off by default until set elsewhere in the form.
        /// </summary>
        private bool _bShowMessageForm = false;


        /// <summary>
        /// Resolved against Application.StartupPath, the executable's folder, so the path does not
        /// change with the process's current working directory.
        /// </summary>
        private readonly string PRODUCT_INFOFILE = Application.StartupPath + @"\Resource\CopyRight.xml";
        /// <summary>
        /// Self-test windows start as null, so each must be created before it is shown.
        /// </summary>
        private SelfTest _selfTestFrm = null;
        private SoftSpaceTest _softSpaceTestFrm = null;
        private readonly string ABOUT_BOX_PIC = Application.StartupPath + @"\Resource\AboutImage.png";
        private FrmPingBossHWConfig _PingBossConfig = null;
        private FrmSystemConfig _PingBossConfigAll;
        private FrmPingBossServerCfg frmPingBossServerCfg;
        /// <summary>
        /// Holds a width-and-height pair that starts at 1024 by 768. It is a Size value, not a
        /// dots-per-inch figure.
        /// </summary>
        private Size _lastDPI = new Size(1024, 768);
        /// <summary>
        /// TOTAL_COUNTDOWN is 5 and is not readonly, so it can be changed at run time. The counter
        /// below starts at 0.
        /// </summary>
        private int TOTAL_COUNTDOWN = 5;
        private int _currentCount = 0;
        /// <summary>
        /// The countdown message box is constructed along with the form, so it already exists
        /// before any countdown starts.
        /// </summary>
        private Nova.Windows.Forms.CustomMessageBox _countdownForm = new Nova.Windows.Forms.CustomMessageBox();
        /// <summary>
        /// DateTime.Now records local time at the moment the form is constructed.
        /// </summary>
        private DateTime _curCtrlTime = DateTime.Now;
        /// <summary>
        /// Starts true.
        /// </summary>
        private bool _isColseDisplayAdjustment = true;
        private Form_ProcessingEx _processForm = null;

        /// <summary>
        /// The window name starts empty and every index below starts at zero.
        /// </summary>
        private string _windowsName = string.Empty;
        private int _curIndexPingConfig = 0;
        private int _curIndexPingConfigAll = 0;
        private int _currentIndex = 0;
        private int _currentIndexP = 0;
        private int _currentIndexP2 = 0;
        private int _currentIndexProgram = 0;
        private int _currentIndexP1 = 0;
        private int _currentCorrect = 0;
        private bool _isCurShowSelfTest = false;
        private int _curEdidPWIndex = 0;
        /// <summary>
        /// Starts true until the first data arrival clears it.
        /// </summary>
        private bool _bIsFirstDataCome = true;
        /// <summary>
        /// A string-to-string map that starts empty.
        /// </summary>
        private Dictionary<string, string> _commPortSNDic = new Dictionary<string, string>();
        /// <summary>
        /// This is System.Threading.Timer through the alias above. Its callbacks run on thread-pool
        /// threads, so any work on form controls from them has to be marshalled back to the UI
        /// thread.
        /// </summary>
        private Timer _reRegisterTimer = null;
        private ILCTServerBaseProxy _proxy = null;
        /// <summary>
        /// Both fields start as MERCURY, so comparing them reports no system change until one of
        /// them is reassigned.
        /// </summary>
        private SystemType _curSystemType = SystemType.MERCURY;
        private SystemType _lastSystemType = SystemType.MERCURY;
        /// <summary>
        /// The IP starts empty and the port defaults to 9966.
        /// </summary>
        private string _asySystemIP = "";
        private int _asySystemPort = 9966;

        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        private List<ILEDDisplayInfo> _ledDisplayInfoList = new List<ILEDDisplayInfo>();

        /// <summary>
        /// Per-port displays keyed by string. The permanent map starts empty and can be read at
        /// once, but the temp map is null and must be assigned before it is used.
        /// </summary>
        private Dictionary<string, List<ILEDDisplayInfo>> _allCommPortLedDisplayDic = new Dictionary<string, List<ILEDDisplayInfo>>();
        private Dictionary<string, List<ILEDDisplayInfo>> _tempCommPortLedDisplayDict = null;
        private List<PhysicalDisplayInfo> _phyDisplayInfoList = new List<PhysicalDisplayInfo>();
        private SenderProperty _senderProp = new SenderProperty();
        /// <summary>
        /// The old and current redundancy maps are separate empty instances, so changing one never
        /// affects the other.
        /// </summary>
        private Dictionary<string, List<SenderRedundancyInfo>> _oldSenderRedundancyDic = new Dictionary<string, List<SenderRedundancyInfo>>();
        private Dictionary<string, List<SenderRedundancyInfo>> _senderRedundancyDic = new Dictionary<string, List<SenderRedundancyInfo>>();
        private Dictionary<string, List<SenderRedundancyInfo>> _tempRedundancyDict = null;
        /// <summary>
        /// The same pattern applies here: the permanent modulation map is empty and the temp one is
        /// null until assigned.
        /// </summary>
        private Dictionary<string, List<SenderModulationInfo>> _senderModulationDict = new Dictionary<string, List<SenderModulationInfo>>();
        private Dictionary<string, List<SenderModulationInfo>> _tempSenderModulationDict = null;

        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        private List<SenderModulationInfo> _senderModulationInfoList = new List<SenderModulationInfo>();

        /// <summary>
        /// All three serial-port collections are null until a read fills them.
        /// </summary>
        private List<ReadSysCOMInfo> _sysCOMReadList = null;
        private Dictionary<string, SenderProperty> _sysCOMSenderDict = null;
        private List<string> _sysCOMNameList = null;
        /// <summary>
        /// Read cursors over senders, ports and modulation entries, all starting at zero.
        /// </summary>
        private int _curReadSenderIndex = 0;
        private int _curReadComIndex = 0;
        private int _curReadModulationIndex = 0;

        /// <summary>
        /// A public field that starts null, so any code reading it from outside the form must check
        /// for null.
        /// </summary>
        public AsyncDeviceInfo SelectDeviceInfo = null;

        private List<SenderRedundancyInfo> _senderReduInfoList = new List<SenderRedundancyInfo>();

        /// <summary>
        /// The module-cabinet database is null until it is opened.
        /// </summary>
        private ModuleCabinetDataBase _moduleCabinetDB = null;
        //当前图形界面的DVI信息
        private GraphicsDVIPortInfo _graphicsDVIPortInfo = new GraphicsDVIPortInfo();
        //当前连接的服务器的版本
        private string _serverVersion = "";
        /// <summary>
        /// False until a connection to the server is established.
        /// </summary>
        private bool _isConnectServer = false;
        /// <summary>
        /// Process objects hold operating-system handles. Disposing one releases only the handle
        /// and does not end the process.
        /// </summary>
        private List<Process> _myStartProcessList = new List<Process>();
        /// <summary>
        /// The accessors below start as null.
        /// </summary>
        private ScreenInfoAccessor _screenInfoAccessor = null;

        private SenderPropertyAccessor _senderPropAccessor = null;
        private SenderModulationInfoAccessor _senderModulationInfoAccessor = null;

        /// <summary>
        /// _lastDeviceSN starts as "SS" while _curDeviceSN starts empty, so the two differ at
        /// startup and a comparison between them reports a change on the first check.
        /// </summary>
        private string _lastDeviceSN = "SS";
        private string _curDeviceSN = string.Empty;

        /// <summary>
        /// Demo mode is off by default.
        /// </summary>
        private bool _isDemoMode = false;
        /// <summary>
        /// The file watcher is null until it is created.
        /// </summary>
        private CombineDisplayFileWatcher _combineFileMonitorWatcher = null;

        /// <summary>
        /// Null until it is created.
        /// </summary>
        private SerialPortMatch _serialPortMatch = null;

        /// <summary>
        /// Created eagerly with the form.
        /// </summary>
        private FontAdjuster _fontAdjust = new FontAdjuster();

        /// <summary>
        /// The child forms below all start as null. Any code that shows one must create it first,
        /// or recreate it if it has been closed and disposed.
        /// </summary>
        private Nova.Control.ModuleCabinetControl.Form_ModuleCabinet _dataBaseManager = null;
        /// <summary>
        /// Unlike its neighbours this field is public, so code outside the form can read or replace
        /// it.
        /// </summary>
        public Form_LEDScreenConfig _ledScreenConfig = null;
        private FrmLEDScreenReload _ledScreenReload = null;
        private Form_CommunicationMessage _commuMessageForm = null;
        private Form_AdjustLines _frm_AdjustLines = null;
        private FrmMain_DisplayAdjustment _displayAdjustment = null;

        /// <summary>
        /// Null until it is assigned.
        /// </summary>
        private ScannerFunctionManagmentAccessor _scannnerFunction = null;


        /// <summary>
        /// These child forms also start as null.
        /// </summary>
        private Frm_CorrectionConfig _correctionFrm = null;
        private Frm_ScreenCtrl _screenCtrl = null;
        private Frm_FuncCardManagement _frmFuncCard = null;
        private Frm_SmartConfigScreen _quickScreenConfig = null; //快喵屏配置界面
        private UC_ErrInfo _uc_MonitorInfo = null;
        private Frm_GlobalSetting _frmGlobalSetting = null;
        private FrmPointDetect _frmPointDetect = null;
        private FrmStoreSetting _frmStoreSetting = null;
        private FrmDebuger _frmDebuger = null;


        // EDID优化
        private Form_WriteEDID _frmWriteEDID = null;
        /// <summary>
        /// These child forms also start as null.
        /// </summary>
        private Frm_HWInfo _frmHwInfo = null;
        private Frm_ConfigCombineDisplay _frmCombineManager = null;
        private Form_ProfessorSetting _frmProfessor = null;
        private Frm_ScanBdRelay _frmScanBdRelay = null;
        private Frm_Sender660Setting _frmSender660Setting = null;
        private Frm_MultiBatchControl _multiBatchControl = null;
        private Frm_LoadProgram _loadProgram = null;
        private UC_HWVersionInfo uC_HWInfo = null;

        /// <summary>
        /// Null until the image-quality editor is created.
        /// </summary>
        private ImagequalityEdit Imagequality = null;//增加图像质量管理



        //本地缓存软件语言的配置

        private Hashtable _hsLangTable = null;
        /// <summary>
        /// A non-generic Hashtable, so every value comes back typed as object and must be cast. It
        /// starts null.
        /// </summary>
        private Hashtable _hsProtocalTable = null;

        /// <summary>
        /// Opens the executable's own configuration when the form is constructed, before the
        /// constructor body runs, so any failure to open it surfaces from the construction of the
        /// form.
        /// </summary>
        private Configuration _appConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        /// <summary>
        /// Created eagerly with an empty login record.
        /// </summary>
        private UserLoginInfo _userLoginInfo = new UserLoginInfo();
        private string _productCompany = "Sample Vendor Inc.";
        private string _productCopyRight = "CopyRight (C) 2015 Sample Vendor.All rights reserved.";
        private string _companyURLAddress = "www.vendor.example";
        /// <summary>
        /// Lock states are held as ints rather than bools because Interlocked.Exchange and
        /// CompareExchange accept int and have no bool overload. _interlocked starts at 1 while the
        /// other two start at 0.
        /// </summary>
        private int _stripBtLockState = 0;
        private int _closeFormLockState = 0;
        private int _interlocked = 1;
         
        /// <summary>
        /// Null until a current child form is set.
        /// </summary>
        Form _curForm = null;
        /// <summary>
        /// The flag starts false and both counts start at zero.
        /// </summary>
        private bool _isMainDeactivated = false;
        private int _controlSystemCount = 0;
        private int _otherDeviceCount = 0;
        /// <summary>
        /// The connection-info window is constructed along with the form.
        /// </summary>
        private FrmConnectInfo _frmConnectInfo = new FrmConnectInfo();
        /// <summary>
        /// Both start as null.
        /// </summary>
        private Font _softwareFont = null;
        private Hashtable _errorFrmHashTable = null;


        private bool _isNoHardware = false;//用于判断软件中没有关于硬件的连接方式


        //换修线
        private NewAdjustLines _newAdjustLines = new NewAdjustLines();

        //切换主系统
        private bool _bManualChangeSys = false;
        /// <summary>
        /// 批量使能
        /// </summary>       
        private Form_PlutoDisplayTest _displayTest = null;


        /// <summary>
        /// Hardware info is null, both enable flags start true and the card type starts as Unknown.
        /// </summary>
        private Nova.LCT.GigabitSystem.Common.HardwareInfo.HardwareInfo _hardwareInfo = null;
        private bool _isEnableAutoAdjust = true;
        private bool _isSenderEnable = true;
        private NSCardType _hwCardType = NSCardType.Unknown;
        #region Constructors

        /// <summary>
        /// Starts the chip preload, starts the stopwatch, and then builds the controls, in that
        /// order.
        /// </summary>
        public FormMain()
        {
            // StartNew returns a task that is not kept, so the constructor continues at once. The
            // try and catch inside keep a load failure from becoming an unobserved faulted task.
            Task.Factory.StartNew(() => {
                try
                {
                    // The returned control is discarded, so the call matters only for its side
                    // effects.
                    Nova.LCT.GigabitSystem.ChipMaker.ChipUIMaker.GetDecodeTypeBaseControl(DecodeType.DecodeType9);
                }
                catch (Exception ex)
                {
                    // ex.ToString() includes the exception type, message, stack trace and any
                    // inner exceptions in the log entry.
                    SystemLogCtrl.Error("LCT加载芯片失败" + ex.ToString());
                }
            });
            // stopwatch is declared further down, but its initializer has already run by this
            // point, so it is not null. Timing therefore starts before InitializeComponent.
            stopwatch.Start();
            // Builds the designer controls. This happens after the preload task has been started,
            // so the two can overlap.
            InitializeComponent();
        }

        #endregion

        #region Programming port

        /// <summary>
        /// Starts empty, meaning no port is selected.
        /// </summary>
        string _selectedPortName = string.Empty;

        #endregion

        #region 外部程序启动
        //关闭与外部程序的通信（外部程序的程序名字）
        public List<string> _notifyList = new List<string>();
        /// <summary>
        /// A public field that starts as an empty string.
        /// </summary>
        public string FormTitle = string.Empty;

        public Dictionary<int, int> SenderMode_H = new Dictionary<int, int>();//key=启用ModeH参数的20口序号，value=0告知，1系统启用，2.发送卡支持
        
        //计时工具（测试用）
        Stopwatch stopwatch = new Stopwatch();
        ///
        /// 异常提示信息
        /// 
        private volatile bool loadExistError = false;
        /// <summary>
        /// Starts null. The volatile flag above it makes writes to that flag visible to reads on
        /// other threads.
        /// </summary>
        private Exception exceptionWhenLoad = null;

        //并行执行任务列表

        volatile int taskFormLoadIndex = 0;
        /// <summary>
        /// Ten fixed slots that all start null. An index of 10 or more throws
        /// IndexOutOfRangeException, so the volatile index above must stay between 0 and 9.
        /// </summary>
        Task[] tasksFormLoad = new Task[10];
        /// <summary>
        /// Starts unsignalled, so WaitOne blocks until Set is called. Each Set releases one waiter
        /// and then resets automatically.
        /// </summary>
        readonly AutoResetEvent _programConfigAutoResetEvent = new AutoResetEvent(false);


        #endregion

        /// <summary>
        /// Null until it is created.
        /// </summary>
        private DataFromScannerForNcp _readFromScannerForNcp = null;

        #region
        /// <summary>
        ///BZ读写器列表
        /// </summary>
        private List<string> _DeviceList =new  List<string>();
        #endregion 

        #region 工具自动检测模式
        /// <summary>
        /// Starts at 1.
        /// </summary>
        int TestToolSetType = 1;
        #endregion


     #region 加载程序配置

       /// <summary>
       /// The program config is null and the retry count starts at zero.
       /// </summary>
       ProgramConfig _programConfig = null;
        #endregion
      int tryCount = 0;
       

        #region 主动读取底层数据
        /// <summary>
        /// 实例化执行点检的类
        /// </summary>
        DetectPointPerformer _detectPerformer = new DetectPointPerformer(ConstValue.CHIP_RAMTABLE_FILENAME);

        /// <summary>
        /// Built by concatenation with CONFIG_FOLDER and no separator inserted, so that constant
        /// must end with a path separator.
        /// </summary>
        readonly string FILENAME = ConstValue.CONFIG_FOLDER + "TimePointDetectInfo.xml";//点检存储配置文件

        /// <summary>
        /// Null until it is loaded.
        /// </summary>
        private TimePointDetectInfo _timePointDetectInfo = null;
        #endregion

        #region//点检功能
        /// <summary>
        /// 一个屏体
        /// </summary>
        private ILEDDisplayInfo _oneLedDisplayInfo =null;

        /// <summary>
        /// This map is a separate instance from _allCommPortLedDisplayDic even though both have the
        /// same type, so filling one leaves the other empty.
        /// </summary>
        string _portName = string.Empty;
        Dictionary<string, List<ILEDDisplayInfo>> _allLedDisplayDic = new Dictionary<string, List<ILEDDisplayInfo>>();

        /// <summary>
        /// Starts as Unknown until a screen's chip type is known.
        /// </summary>
        private ChipType _curScreenChipType =ChipType.Unknown;

        /// <summary>
        /// Starts at zero.
        /// </summary>
        private int _screenIndex = 0;

        /// <summary>
        /// Null until it is loaded.
        /// </summary>
        private PointDetectConfig _pointDetectConfig = null;

        #region 邮件发送
        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        List<EmailPointDetectInfo> _emailPointDetectInfoList = new List<EmailPointDetectInfo>();

        /// <summary>
        /// A private readonly object suitable as a lock target. Because it is readonly, it cannot
        /// be replaced while a lock on it is held.
        /// </summary>
        readonly object _sendObj = new object();

        /// <summary>
        /// The sender is null, and the file name comes from the EMAIL_NOTIFY_CONFIG_FILE constant.
        /// </summary>
        private EMailSendError _emailSender = null;
        private string _saveFileName = ConstValue.EMAIL_NOTIFY_CONFIG_FILE;
        #endregion

        #region 邮箱错误提示
        /// <summary>
        /// Starts at -1, which lies outside the 0 to 59 range of a clock minute.
        /// </summary>
        private int _pointDetectMinute = -1;
        /// <summary>
        /// Another plain object. Unlike _sendObj it is not readonly.
        /// </summary>
        Object _obj = new Object();

        #endregion

        #endregion

        #region  bit告警功能

        /// <summary>
        /// Null until the bit-error window is created.
        /// </summary>
        private Form_BitErrorRateMain _bitErrorFrm = null;
        #endregion//bit告警功能

        #region 模组ID显示功能


        /// <summary>
        /// 模组ID 功能子窗体
        /// </summary>
        Frm_DisplayModuleID _frm_DisplayModuleId = null;

        #endregion 模组ID显示功能


        #region 亮点校正功能

        /// <summary>
        /// Both start null, including the port string, so code reading the port has to allow for
        /// null.
        /// </summary>
        private Form_LightspotCorrection _lightspotCorrectionFrm = null;//新亮点校正
        private string _lightspotCorrectionPort = null;//亮点校正工具所属端口

        #endregion

        #region DHCP

        /// <summary>
        /// Null until the DHCP server window is created.
        /// </summary>
        private Form_DHCPServer DHCPServer = null;


        #endregion DHCP

        #region 三代功能视图

        #region 三代功能视图
        /// <summary>
        /// 当前各种功能对象数组信息
        /// </summary>
        public Dictionary<ScannerFunctionListEnum, bool> func = null;

        #endregion

        #endregion

        #region 级联控制

        //强制获取级联扫描板列表（并行获取存在问题，时序有问题）
        Form_ComplexScanBoardList _frm_ComplexScanBoardList = null;


        #endregion 级联控制

        /// <summary>
        /// Starts empty.
        /// </summary>
        private string SelectedPortNameDefault = "";
        /// <summary>
        /// Tag strings, distinct so that the two operations can be told apart.
        /// </summary>
        private string WriteSenderCardToGetScanerCountTag = "WriteSenderCardToGetScanerCount";
        private string ReadScanerCountOfSenderCardTag = "ReadScanerCountOfSenderCard";
        /// <summary>
        /// Null means no finish time has been stored yet.
        /// </summary>
        private DateTime? LastAutoRefreshScanCardFinishDate = null;
        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        private List<EquipmentStateInfo> _portListInfo = new List<EquipmentStateInfo>();
        /// <summary>
        /// Starts true. At most 3 attempts, counted from 0, spaced 3000 apart; three attempts at
        /// that spacing cover 9000 in the same unit.
        /// </summary>
        private bool AutoRefreshIsFinish = true;
        private int AutoRefreshMaxCount = 3;
        private int CurrentRefreshCount = 0;
        private int RefreshInterval = 3000;

        /// <summary>
        /// A public auto-property with an empty dictionary. Its public setter lets callers replace
        /// the whole map, not just its entries.
        /// </summary>
        public Dictionary<string, bool> IsSupportDehumid { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Both start as null.
        /// </summary>
        private ReceiveFromSenderService _dehumidReceiveService = null;
        private Frm_BlackScreenSleep frmBlackScreenSleep = null;
        /// <summary>
        /// Starts as null.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// An int-to-int map that starts empty.
        /// </summary>
        private Dictionary<int, int> lastscreenLum = new Dictionary<int, int>();
    }
}
