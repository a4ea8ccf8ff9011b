/*
 * Runs the main window's start-up: it shows a splash form, sets menu visibility from
 * configuration, ends leftover helper processes, builds file paths, then starts background tasks
 * that load configuration, chip, hardware and language data and connect to the server and monitor
 * client. Tasks stored in tasksFormLoad are awaited before load ends, while the other started
 * tasks keep running on their own. The program-configuration task signals
 * _programConfigAutoResetEvent, and the UI thread waits on it before choosing the language. Errors
 * from the tasks are recorded in loadExistError and exceptionWhenLoad, and only errors from
 * awaited tasks are reported to the user.
 */
using Nova.Diagnostics;
using Nova.LCT.GigabitSystem.CloudServerManager;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Files;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.MonitorClientManager;
using Nova.LCT.GigabitSystem.SystemConfig;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCTTest.Engine;
using SelveTra.Config;
using QuateRel;
using Nova.Resource.Language;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ConfigInformation = SelveTra.Config;

namespace Nova.GigabitController
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class FormMain : Form, Nova.LCT.GigabitSystem.Common.ILCTFunctionForm
    {
        /// <summary>
        /// 窗口加载时的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // Any exception in the synchronous part skips the rest of the load and goes to
            // OnExceptionProcess. The elapsed time is logged after the catch, so it is logged on
            // both paths.
            try
            {
                // Both calls run before any task starts, so their effects are in place when the
                // background work begins.
                SetDHCP();

                LoadStr();

                // When the flag is false, three related menu entries are hidden.
                if (PingBossConfig.GetInstance.PingBossShow == false)
                {
                    toolStripButton_CareRegistration.Visible = false;
                    ToolStripMenuItem_PingBossPrivatization.Visible = false;
                    ToolStripMenuItem_NovaiCare.Visible = false;
                }
                // 灌上异常捕获的函数
                ExceptionHandle.InitializeNonUIUnhandledExceptionHandler();
                // The UI and non-UI handlers are attached right after the non-UI handler is set
                // up, so later failures during load reach them.
                ExceptionHandle.UIExceptionEvent += OnExceptionProcess;
                ExceptionHandle.NonUIExceptionEvent += OnExceptionProcessNonUI;

                // The splash image is kept in a local so it can be disposed only after the splash
                // form closes, because the form still draws it until then.
                FrmInitial frm = new FrmInitial();
                string bgImagepath = Application.StartupPath + @"\Resource\main.jpg";
                Image image = null;
                if (File.Exists(bgImagepath))
                {
                    image = Image.FromFile(bgImagepath);
                    frm.BackgroundImage = image;
                }

                // Load runs on the UI thread, so DoEvents lets the topmost splash paint before the
                // long synchronous steps that follow.
                frm.TopMost = true;
                frm.ShowInTaskbar = false;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.Show();
                Application.DoEvents();

                //2021-12-03 黑屏睡眠
                if (Config.GetSetting("DormancyMode") != "" && Convert.ToInt16(Config.GetSetting("DormancyMode")) == 1)
                    ToolStripMenuItem_BlackScreen.Visible = true;
                else
                    ToolStripMenuItem_BlackScreen.Visible = false;

                //2022-01-12 箱体维护
                if (Config.GetSetting("BoxMaintenance") != "" && Convert.ToInt16(Config.GetSetting("BoxMaintenance")) == 1)
                    ToolStripMenuItem_CabinetsMaintenance.Visible = true;
                else
                    ToolStripMenuItem_CabinetsMaintenance.Visible = false;

                // The two menu entries stay hidden unless their config values equal 1.
                DynamicHidingUI();

                // The error-info control is created only once. It fills groupBox_MonitorInfo, and
                // panel_noScreenInfo is raised above it so the panel is what shows at first.
                if (_uc_MonitorInfo == null)
                {
                    _uc_MonitorInfo = new UC_ErrInfo();
                    _uc_MonitorInfo.OneErrInfoFrm.ClickFaultOrAlarmInfoEvent +=
                        OnOneErrInfoFrm_ClickErrInfoEvent;

                    _uc_MonitorInfo.Parent = groupBox_MonitorInfo;
                    _uc_MonitorInfo.Dock = DockStyle.Fill;
                    panel_noScreenInfo.BringToFront();
                }
                Application.DoEvents();

                // Leftover instances of the monitor manager, brightness tool and server are ended
                // before the server is started again in FormMain_Load_AsyncBusiness_MarsStart.
                KillProgramProc(MONITORMANAGER_IN_NAME);
                KillProgramProc(BRIGHTTOOL_IN_NAME);
                KillProgramProc(SERVER_NAME);

                Version version = new Version(Application.ProductVersion);
                _windowsName = this.Text + " Ver" + version.Major.ToString() + "." + version.Minor.ToString();

                // Every path is built from Application.StartupPath, so the folders must sit next
                // to the executable. SERVER_PATH has to be set before the Mars task reads it.
                SERVER_PATH = Application.StartupPath + @"\MarsServerProvider\" + SERVER_NAME + ".exe";
                PLUG_IN_PATH = Application.StartupPath + @"\NovaTestTool\" + PLUG_IN_NAME;
                NEWPLUG_IN_PATH_64 = Application.StartupPath + @"\TestTool_64\" + NEWPLUG_IN_NAME;
                NEWPLUG_IN_PATH_32 = Application.StartupPath + @"\TestTool_32\" + NEWPLUG_IN_NAME;
                CACULATOR_PATH = Environment.GetFolderPath(Environment.SpecialFolder.System) +
                                        @"\calc.exe";
                // The product info file name is copied into a static on Frm_CorrectionConfig so
                // that form uses the same file.
                Frm_CorrectionConfig.PRODUCT_INFOFILE = PRODUCT_INFOFILE;
                HELP_FILE_PATH = Application.StartupPath + @"\help\";
                MANUAL_FILE_NAME_EN = HELP_FILE_PATH + @"Nova M3 LED Display Control System User Manual.pdf";
                MANUAL_FILE_NAME_ZHCN = HELP_FILE_PATH + @"Nova M3系列控制系统使用手册.pdf";
                NOTE_FILE_NAME_EN = HELP_FILE_PATH + @"NovaLCT-Mars Points Of Attention.pdf";
                NOTE_FILE_NAME_ZHCH = HELP_FILE_PATH + @"NovaLCT-Mars注意事项.pdf";

                {
                    FormTitle = this.Text;
                }

                // This task is not stored in tasksFormLoad, so load never waits for the server
                // registration.
                FormMain_Load_AsyncBusiness_MarsStart();

                // Together these two methods put six tasks into tasksFormLoad through
                // taskFormLoadIndex, so the array needs that many free slots.
                FormMain_Load_AsyncBusiness_Chip();
                FormMain_Load_AsyncBusiness_Common();

                // The loop scans every installed family. If both Chinese fonts are present,
                // whichever one is enumerated later becomes _zhchFont. If neither is found, the
                // field keeps its earlier value.
                InstalledFontCollection col = new InstalledFontCollection();
                foreach (FontFamily item in col.Families)
                {
                    if (item.Name == "Batang")
                    {
                        _kokrFont = new Font("Batang", 8.5f);
                    }
                    if (item.Name == "Microsoft YaHei")
                    {
                        _zhchFont = new Font("Microsoft YaHei", 9f);
                    }
                    if (item.Name == "宋体")
                    {
                        _zhchFont = new Font("宋体", 9f);
                    }
                }

                _fontAdjust.Attach(this);

                // The communication message form is created once and is given the proxy field as
                // it is at this point.
                if (_commuMessageForm == null)
                {
                    _commuMessageForm = new Form_CommunicationMessage(_proxy);
                }

                AddLanguageItem();
                string languageName = STR_LANG_ZHCN;

                int zhCNItemIdx = -1;
                bool langItemSelIsFound = false;

                // This blocks the UI thread until the configuration task calls Set in its finally
                // block, or until 15000 ms pass. After a timeout the loop reads _programConfig in
                // whatever state the task has left it.
                _programConfigAutoResetEvent.WaitOne(15000);
                // The cast needs every language item to be a ToolStripMenuItem whose Tag is a
                // string. The match with LastLangExtern ignores case, and exactly the matching
                // items are checked.
                for (int i = 0; i < ToolStripMenuItem_language.DropDownItems.Count; i++)
                {
                    ToolStripMenuItem itemTmp = (ToolStripMenuItem)ToolStripMenuItem_language.DropDownItems[i];

                    // 只关心选中imte
                    if (((string)itemTmp.Tag).ToLower() == _programConfig.LastLangExtern.ToLower())
                    {
                        itemTmp.Checked = true;
                        languageName = (string)itemTmp.Tag;
                        langItemSelIsFound = true;
                    }
                    else
                    {
                        itemTmp.Checked = false;
                    }

                    // 记录简体中文
                    if (((string)itemTmp.Tag).ToLower() == STR_LANG_ZHCN.ToLower())
                    {
                        zhCNItemIdx = i;
                    }
                }

                // If the saved language is not found, zh-CN is checked instead. If zh-CN is also
                // missing, no item is checked and languageName stays STR_LANG_ZHCN.
                if ((!langItemSelIsFound) && (zhCNItemIdx != -1))
                {
                    // 单语言版显示简体中文
                    ToolStripMenuItem item = (ToolStripMenuItem)ToolStripMenuItem_language.DropDownItems[zhCNItemIdx];
                    item.Checked = true;
                    languageName = (string)item.Tag;
                }

                // The window text is updated first, and then the chip tool core is asked to update
                // its language.
                UpdateLanguage(languageName);

                Nova.LCT.ChipToolCore.DataManipulation.UpdateLanguage();

                //PingBossPrivatization
                if (ConstValue.LangType != "zh-CN")
                {
                    toolStripButton_selfConfig.Text = "PingBoss Config";
                }

                SetAutoUpgradeEnable();

                ChangeSystemDisplay();

                MainStartPosition();
                CreateDefaultPasswordFile();

                GetPassWord();

                // The update check runs only when IsSupportOnlineUpgrade returns true.
                // SetAutoUpgradeEnable uses the same method, so the menu item and the check always
                // agree.
                if (IsSupportOnlineUpgrade())
                {
                    FormMain_Load_AutoUpdate();
                }

                // The splash closes only after language, layout and passwords are done, which is
                // before the awaited tasks finish.
                frm.Close();
                if (image != null)
                {
                    image.Dispose();
                }

                menuStrip_Main.CanOverflow = true;

                string iconPath = Application.StartupPath + @"\Resource\logo.ico";
                if (File.Exists(iconPath))
                {
                    this.Icon = new Icon(iconPath);
                }

                // Slots that were never filled are null and are left out. Each tracked task
                // catches its own exceptions, so WaitAll returns normally and the errors show up
                // only through the flags.
                Task[] tasks = tasksFormLoad.Where(m => m != null).ToArray();
                Task.WaitAll(tasks);

                // The power thread is started only after the awaited loading is complete.
                Task.Factory.StartNew(() =>
                {
                    StartPowerThread();
                });
                // exceptionWhenLoad is set only by the awaited tasks. A task that is not awaited
                // sets loadExistError alone; its error is only logged, not reported here.
                if (loadExistError && exceptionWhenLoad != null)
                {
                    // The message joins the text, the type name and the stack trace, separated by
                    // CRLF, in the same format used in the catch below.
                    string strBuf = "Exception:" + exceptionWhenLoad.Message
                                                 + "\r\n" + exceptionWhenLoad.GetType().ToString()
                                                 + "\r\nStack Trace:\r\n" + exceptionWhenLoad.StackTrace.ToString();
                    OnExceptionProcess(sender, exceptionWhenLoad, strBuf);
                }
            }
            catch (Exception err)
            {
                string strBuf = "Exception:" + err.Message
                                     + "\r\n" + err.GetType().ToString()
                                     + "\r\nStack Trace:\r\n" + err.StackTrace.ToString();
                OnExceptionProcess(sender, err, strBuf);
            }
            // stopwatch is a field that is not started in this method, so the logged milliseconds
            // cover whatever span started it before this point.
            stopwatch.Stop();
            SystemLogCtrl.Info(string.Format("FormMain_Load finished ......{0}", stopwatch.ElapsedMilliseconds));
        }

        private void DynamicHidingUI()
        {
            int showSetting;
            // Both settings default to 0, so a missing key keeps the item hidden. Only the exact
            // value 1 shows it.
            showSetting = ConfigInformation.ConfigValue.GetValueByInt(ConfigInformation.ConfigKey.DynamicHidingUI_ShowSolutionFile, 0);
            ToolStripMenuItem_VoltageDetection.Visible = (showSetting == 1);
            showSetting = ConfigInformation.ConfigValue.GetValueByInt(ConfigInformation.ConfigKey.DynamicHidingUI_ShowPanelTesting, 0);
            ToolStripMenuItem_BlackField.Visible = (showSetting == 1);
        }

        private void SetAutoUpgradeEnable()
        {
            // The menu item's visibility matches the result of the same check that FormMain_Load
            // uses before starting the update check.
            ToolStripMenuItem_AutoUpdate.Visible = IsSupportOnlineUpgrade();
        }

        private bool IsSupportOnlineUpgrade()
        {
            return false;
        }

        private void FormMain_Load_AutoUpdate()
        {
            // Old result files are deleted first so the polling loop below reacts only to files
            // written by this run of the upgrader.
            string _checkUpdateInfo = ConstValue.CONFIG_FOLDER + "UpgradeInfo.txt";
            if (File.Exists(_checkUpdateInfo))
            {
                File.Delete(_checkUpdateInfo);
            }
            string _checkICUpdateInfo = ConstValue.CONFIG_FOLDER + "ICUpdateInfo.txt";
            if (File.Exists(_checkICUpdateInfo))
            {
                File.Delete(_checkICUpdateInfo);
            }

            Task.Factory.StartNew(() =>
            {
                // The upgrader receives "4", the product name, the version and the app type, which
                // is 1 for an inner test and 2 otherwise.
                int appType = Global.IsInnerTest() ? 1 : 2;
                string path = Path.Combine(Application.StartupPath, "AutoUpgrade\\AutoUpgrade.exe");
                string args = string.Format("4 {0} {1} {2}",
                    ConstValue._productName, ConstValue._productVersion, appType);
                Global.StartProcess(path, args, false);

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                //vs双开将主界面卡住,添加一个最大执行时间.
                while ((!File.Exists(_checkUpdateInfo))
                    && (!File.Exists(_checkICUpdateInfo))
                    && stopwatch.Elapsed < TimeSpan.FromMinutes(5))
                {
                    Thread.Sleep(200);
                }
                stopwatch.Stop();

                // The general result file wins over the IC file. Only a first line equal to TRUE,
                // in any case, counts as an update. A missing file, an empty file or any other
                // text counts as no update.
                if (File.Exists(_checkUpdateInfo))
                {
                    using (StreamReader sr = new StreamReader(_checkUpdateInfo))
                    {
                        string _hasUpdate = null;
                        _hasUpdate = sr.ReadLine();
                        if (_hasUpdate != null && _hasUpdate.ToUpper() == "TRUE")
                        {
                            HasUpdateInfo(true);
                        }
                        else
                        {
                            HasUpdateInfo(false);
                        }
                    }
                }
                //如果CommonVersion没有查到IC升级包，那么就读取IC升级文件
                else if (File.Exists(_checkICUpdateInfo))
                {
                    using (StreamReader sr = new StreamReader(_checkICUpdateInfo))
                    {
                        string _hasUpdate = null;
                        _hasUpdate = sr.ReadLine();
                        if (_hasUpdate != null && _hasUpdate.ToUpper() == "TRUE")
                        {
                            HasUpdateInfo(true);
                        }
                        else
                        {
                            HasUpdateInfo(false);
                        }
                    }
                }
                else
                {
                    HasUpdateInfo(false);
                }
            });
        }

        /// <summary>
        /// 有需要升级的信息
        /// </summary>
        /// <param name="hasUpdate"></param>
        private void HasUpdateInfo(bool hasUpdate)
        {
            // The same flag is applied to both the Help menu and the AutoUpdate item.
            DisplayIsUpdateInfo(toolStripMenuItem_help, hasUpdate);
            DisplayIsUpdateInfo(ToolStripMenuItem_AutoUpdate, hasUpdate);
        }

        /// <summary>
        /// 获取产品版本号
        /// </summary>
        /// <returns></returns>
        private string getProductVersion()
        {
            // 获取当前窗体的软件版本
            string nowpath = Application.StartupPath; //获取当前窗体的根目录
            string copyrightpath = nowpath + "\\Resource\\CopyRight.xml";
            if (File.Exists(copyrightpath))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(copyrightpath);
                string version = (string)ds.Tables["CopyRightInfo"].Rows[0].ItemArray[1];

                // Before the version is returned, it is also written as a JSON record under
                // CONFIG_FOLDER\LCTMain with the key LCTVersion.
                string shencePath = Path.Combine(ConstValue.CONFIG_FOLDER, "LCTMain");
                SelveTra.Log.LogHelpers.RecordInfo_JSON(version, "LCTVersion", shencePath, true);
                return version;
            }
            else
                return "";
        }

        private void KillProgramProc(string programName)
        {
            try
            {
                Process[] arrayProcess;
                // GetProcessesByName matches the process name without the .exe extension. Each
                // match is ended through TerminateProcess with exit code 0.
                arrayProcess = Process.GetProcessesByName(programName);
                for (int i = 0; i < arrayProcess.Length; i++)
                {
                    TerminateProcess(int.Parse(arrayProcess[i].Handle.ToString()), 0);
                }
            }
            catch (Exception err)
            {
                SystemLogCtrl.Error("Error:" + err.ToString());
            }
        }

        private void FormMain_Load_AsyncBusiness_MarsStart()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The server program is started only where it is installed; the stand-in
                    // server runs in process, so the monitor client and the proxy start either way.
                    if (File.Exists(SERVER_PATH))
                    {
                        //	服务端程序启动
                        Process.Start(SERVER_PATH);
                    }
                    {

                        // The monitor client is opened on a separate task, so this task goes on to
                        // create the proxy without waiting for it.
                        CustomTransform.Delay(1500, 10);
                        Task.Factory.StartNew(() =>
                        {
                            MonitorClient.Instance().ApplicationPath = Application.StartupPath;
                            MonitorClient.Instance().ReRegisterMonitorEvent += FormMain_ReRegisterMonitorEvent;
                            MonitorClient.Instance().GetErrorMonitorDataEvent += FormMain_GetErrorMonitorDataEvent;
                            MonitorClient.Instance().OpenMonitor(false);
                        });

                        //初始化proxy
                        createProxy(SelveTra.SystemType.GigabitLCT);
                        // The timer is created with an infinite due time and period, so it does
                        // not fire until something changes it.
                        _reRegisterTimer = new System.Threading.Timer(TimerRegisterToServerCallBack, null, Timeout.Infinite, Timeout.Infinite);
                        // The model-ID check is routed to the hardware list. That list is filled
                        // by the HardwareInfo task, which may not have finished at this point.
                        DeviceStateQuerier.VerifyModelIDIsAsync = modelid => Nova.LCT.GigabitSystem.Common.HardwareInfo.HardwareInfoList.IsAsynchronous(modelid);
                        //初始化proxy事件
                        initalizeProxy(SelveTra.SystemType.GigabitLCT);
                        Application.DoEvents();
                        //向服务端注册
                        if (RegisterToServer(SelveTra.SystemType.GigabitLCT))
                        {
                            OnEquipmentChangeEvent(null, null);
                        }
                    }
                }
                catch (Exception err)
                {
                    // Errors here set only loadExistError. exceptionWhenLoad is left alone, so
                    // these errors are logged but not shown.
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });
        }

        private void FormMain_Load_AsyncBusiness_Chip()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // This task is not tracked. If the scanner file fails to load, or the loaded
                    // driver chip is not supported, the property object is passed to
                    // InitScanBDProp. Both conditions are evaluated every time.
                    _scanBoardProp = new ScanBoardProperty();
                    bool loadFailed = !CustomTransform.LoadScanProFileBySuffix(ConstValue.SCANNER_PAGE_CONFIG_FILE, null, ref _scanBoardProp, false);
                    bool chipUnsupported = !ChipInherentProperty.IsSupport(_scanBoardProp.StandardLedModuleProp.DriverChipType);
                    if (loadFailed | chipUnsupported)
                    {
                        InitScanBDProp(_scanBoardProp);
                    }
                }
                catch (Exception err)
                {
                    loadExistError = true;
                    SystemLogCtrl.Error(">Error:" + err.ToString());
                }
            });

            // The chip property dictionary is read from a fresh ChipInherentProperty and stored
            // for later use. A failure to read the chip version file is only logged, while an
            // exception is recorded for reporting.
            tasksFormLoad[taskFormLoadIndex++] = Task.Factory.StartNew(() =>
            {
                try
                {
                    ChipInherentProperty chipProperty = new ChipInherentProperty();
                    _chipInherentPropertyDict = chipProperty.ChipInherentPropertyDict;

                    //创建存放芯片公共数据目录
                    System.IO.Directory.CreateDirectory(Nova.LCT.GigabitSystem.Common.ConstValue.COMMONDATA_PATH);

                    //芯片库版本信息配置加载
                    if (!ChipVersionManagement.ReadChipLibVersionInfo(Application.StartupPath + @"\config\ChipVersionConfig.xml"))
                    {
                        SystemLogCtrl.Info("芯片库版本配置文件加载失败！");
                    }
                }
                catch (Exception err)
                {
                    exceptionWhenLoad = err;
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });
        }

        private void FormMain_Load_AsyncBusiness_Common()
        {
            // A false return from ReadFromFile means the file did not load. That case shows a
            // message box, whereas an exception is recorded for reporting instead.
            tasksFormLoad[taskFormLoadIndex++] = Task.Factory.StartNew(() =>
            {
                try
                {
                    //读HardwareInfo.xml，解析硬件功能配置项
                    if (!Nova.LCT.GigabitSystem.Common.HardwareInfo.HardwareInfoList.ReadFromFile(Application.StartupPath + @"\config\HardwareInfo.xml"))
                    {
                        // BeginInvoke does not wait: the UI thread may be parked in Task.WaitAll
                        // on this task, so the box appears once that wait ends.
                        this.BeginInvoke(new Action(() =>
                        {
                            Nova.Windows.Forms.CustomMessageBox.ShowCustomMessageBox(this, "硬件配置文件加载失败", "", MessageBoxButtons.OK, Nova.Windows.Forms.MessageBoxIconType.Error);
                        }));
                    }
                }
                catch (Exception err)
                {
                    exceptionWhenLoad = err;
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // This untracked task hooks up data-transfer and monitor-client events,
                    // records OS and product version data, and deletes the Demonstrate folder
                    // recursively if it exists.
                    ShenceDataTransfer.TransferDataEvent += this.HandleShenceData;
                    MonitorClient.Instance().OnSendAcquisitionConfig += FormMain_OnSendAcquisitionConfig;
                    MonitorClient.Instance().OnSendHWConfig += FormMain_OnSendHWConfig;

                    _newAdjustLines.OnResumeMonitorDataSend += ResumeMonitorDataSend;
                    _newAdjustLines.OnStopMonitorDataSend += StopMonitorDataSend;

                    CloudBuryPointManager.ShenceDataConfig.Instance().GetOSVersion(); //调用一次
                    CloudBuryPointManager.ShenceDataConfig.Instance().SetLCTVersion("NovaLCT " + getProductVersion());

                    reportShenCeData("安装");
                    if (Directory.Exists(ConstValue.CONFIG_FOLDER + "CommonData\\Demonstrate"))
                    {
                        Directory.Delete(ConstValue.CONFIG_FOLDER + "CommonData\\Demonstrate", true);
                    }
                }
                catch (Exception err)
                {
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });

            tasksFormLoad[taskFormLoadIndex++] = Task.Factory.StartNew(() =>
            {
                try
                {
                    // The port grid is set to 1×1, sized to the primary screen. The cast to ushort
                    // keeps only the low 16 bits of each dimension.
                    _graphicsDVIPortInfo.DviPortCols = 1;
                    _graphicsDVIPortInfo.DviPortRows = 1;
                    Size size = Screen.PrimaryScreen.Bounds.Size;
                    _graphicsDVIPortInfo.GraphicsWidth = (ushort)size.Width;
                    _graphicsDVIPortInfo.GraphicsHeight = (ushort)size.Height;

                    // defaultConfig is used only to compare how many DVI resolution entries there
                    // are.
                    ProgramConfig defaultConfig = new ProgramConfig();
                    defaultConfig.SetDefaultResolution();

                    // There are three cases. A missing file or invalid data gives a new config
                    // with default resolutions. A valid file whose resolution list has a different
                    // count keeps its other settings but has its resolutions reset.
                    if (!File.Exists(ConstValue.APPLICATION_CONFIG_FILE))
                    {
                        _programConfig = new ProgramConfig();
                        _programConfig.SetDefaultResolution();
                    }
                    else
                    {
                        bool isValidConfigData = ProgramConfig.LoadConfigFile(ConstValue.APPLICATION_CONFIG_FILE, out _programConfig);
                        if (!isValidConfigData)
                        {
                            _programConfig = new ProgramConfig();
                            _programConfig.SetDefaultResolution();
                        }
                        else
                        {
                            if (_programConfig.DviResolutionInfoList.Count != defaultConfig.DviResolutionInfoList.Count)
                            {
                                _programConfig.SetDefaultResolution();
                            }
                        }
                    }

                    {
                        //加载语言文件
                        string _defaultLang = STR_LANG_ZHCN;
                        // An empty LastLangExtern falls back to zh-CN. For a language folder named
                        // en, the file is the lang path plus en\, then STR_FORMMAIN.en.resources,
                        // read under the table name STR_FORMMAIN_String.
                        if (_programConfig.LastLangExtern != "")
                        {
                            _defaultLang = _programConfig.LastLangExtern;
                        }
                        _curLangFlag = _defaultLang;

                        ConstValue.LangType = _curLangFlag;

                        string path = APPLICATION_LANG_PATH + _defaultLang + "\\";
                        _frmMainLangFile = path + STR_FORMMAIN + "." + _defaultLang + ".resources";
                        MultiLanguageUtils.ReadLanguageResource(_frmMainLangFile, STR_FORMMAIN + "_String", out _hsLangTable);

                        SaveLanguageTag(_defaultLang);
                    }

                    LoadProductInfo();
                    SystemConfigHelper.Init();
                }
                catch (Exception err)
                {
                    exceptionWhenLoad = err;
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
                finally
                {
                    // Set runs even after an exception, so FormMain_Load's WaitOne is released
                    // without waiting out the full 15 seconds.
                    _programConfigAutoResetEvent.Set();
                }
            });
            tasksFormLoad[taskFormLoadIndex++] = Task.Factory.StartNew(() =>
            {
                try
                {
                    //2019-06-12  模组时序相关           
                    if (!DelayTimeOperation.ConfigOperation.ReadScanBordInfoFromFile(DelayTimeOperation.ConfigOperation.ProgramDataPath, out DelayTimeOperation.ConfigOperation._delayTimeList))
                    {
                        SystemLogCtrl.Info("延时配置文件加载失败");
                    }
                }
                catch (Exception err)
                {
                    exceptionWhenLoad = err;
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });

            tasksFormLoad[taskFormLoadIndex++] = Task.Factory.StartNew(() =>
            {
                try
                {
                    List<OEDiscriptionItem> itemList;
                    // A failed load stores an empty list, so OEDiscriptionItemList is not null
                    // after this path. If an exception is thrown, the property is left as it was.
                    if (OEDiscriptionFileCreator.LoadFromOEDiscriptionFile(ConstValue.NEW_OE_DISCRIPTION_FILENAME, out itemList))
                    { }
                    else
                    {
                        itemList = new List<OEDiscriptionItem>();
                    }
                    OEDiscriptionItemList = itemList;
                }
                catch (Exception err)
                {
                    exceptionWhenLoad = err;
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // This task is not tracked, so user-defined initialization may still be
                    // running when load finishes.
                    UserDefinedInit();
                }
                catch (Exception err)
                {
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });

            tasksFormLoad[taskFormLoadIndex++] = Task.Factory.StartNew(() =>
            {
                try
                {
                    //启动监视
                    StartCombineDisplayFileMonitor();
                    //启动串口监视
                    StartSerialPortMatch();
                    //添加服务
                    DataEngine.StartService();
                }
                catch (Exception err)
                {
                    exceptionWhenLoad = err;
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });

            Task.Factory.StartNew(() =>
            {
                try
                {
                    //2019-08-06 备份机型文件
                    Form_LEDScreenConfig.UploadBakFile("LCT启动", 20);

                    //2020-03-09 清理日志文件
                    ClearLogTimer(5);
                }
                catch (Exception err)
                {
                    loadExistError = true;
                    SystemLogCtrl.Error("Error:" + err.ToString());
                }
            });
        }

        private void FormMain_Click(object sender, EventArgs e)
        {
            // Clicking the form brings it in front of other windows.
            this.BringToFront();
        }
    }
}
