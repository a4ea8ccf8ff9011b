/*
 * Holds main-window members shared across the partial class: path and key-sequence fields, wait
 * constants, and properties that read and write their backing fields directly. At run time it
 * applies language text to the whole control and menu tree, restores a saved window position,
 * starts external programs into a tracked process list, sets menus by login level, and opens tool
 * windows lazily, rebuilding them once disposed. Scanner-card counts take two steps in order: a
 * broadcast write makes every sender card count, and a later read per sender fetches two bytes per
 * output port. Closing is guarded so only the first request runs cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BaseDataManager.DataManager;
using BaseDataManager.Mode.ScanBorad;
using LCT.Utils.Helpers;
using Nova.LCT.GigabitSystem.CloudServerManager;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.MonitorClientManager;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using Nova.Resource.Language;
using Nova.Windows.Forms;
using SystemType = SelveTra.SystemType;
using ScanBdShowType = Nova.LCT.Ncp.Manager.NcpFileModel.ScanBdShowType;

namespace Nova.GigabitController
{
    /// <summary>
    /// FormMain 中各分部文件用到、但没有哪个分部声明的成员
    /// </summary>
    public partial class FormMain : Form, ILCTFunctionForm
    {
        #region 字段与常量

        private ScanBoardProperty _scanBoardProp = null;
        private ScanBdShowType _curScanBdState = ScanBdShowType.Show;
        /// <summary>
        /// Language flag handed to external programs: the test tools copy it in SetTestLang, and
        /// the registration program receives it as its command line.
        /// </summary>
        private string _curLangFlag = "zh-CN";
        private ScanBoardCardVer _scanBoardVersionInfo = null;
        private NetworkInterfaceChangeTracker netChangeTracker = null;

        /// <summary>高级用户密码：默认值，启动时由 GetPassWord 从密码文件读出</summary>
        private string ADVANCED_USER_PW = "666";
        /// <summary>调试用户与高级用户同一密码</summary>
        private string DEBUGER_USER_PW { get { return ADVANCED_USER_PW; } }

        /// <summary>
        /// These paths all start empty; an empty path fails File.Exists, so StartOutsideProgram
        /// shows its file-not-found message instead of starting anything.
        /// </summary>
        private string SERVER_PATH = string.Empty;
        private string PLUG_IN_PATH = string.Empty;
        private string NEWPLUG_IN_PATH_64 = string.Empty;
        private string NEWPLUG_IN_PATH_32 = string.Empty;
        private string CACULATOR_PATH = string.Empty;
        private string HELP_FILE_PATH = string.Empty;
        private string MANUAL_FILE_NAME_EN = string.Empty;
        private string MANUAL_FILE_NAME_ZHCN = string.Empty;
        private string NOTE_FILE_NAME_EN = string.Empty;
        private string NOTE_FILE_NAME_ZHCH = string.Empty;

        // 键入后解锁隐藏功能的按键序列
        private readonly string _password = "selftest";
        private readonly string _passwordP = "protocol";
        private readonly string _passwordP1 = "protocol1";
        private readonly string _passwordP2 = "protocol2";
        private readonly string _passwordSID = "loaddis";
        private readonly string _edidPW = "writeedid";
        private readonly string _correcPW = "correction";
        private readonly string _pwdPingBossConfig = "pingboss";
        private readonly string _pwdPingBossConfigAll = "pingbossall";

        /// <summary>等待服务连接的最多轮数（每轮约 1 秒）</summary>
        private const int DELAYCYCTIME = 30;
        /// <summary>连上服务后等待设备信息的毫秒数</summary>
        private const int DELAYTIME = 500;
        /// <summary>重连服务的间隔（毫秒）</summary>
        private const int REGISTER_TO_SERVER_INTERVAL = 5000;

        /// <summary>
        /// Win32 TerminateProcess ends the process behind the handle at once with the given exit
        /// code, without letting it run its own shutdown.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool TerminateProcess(int hProcess, uint exitCode);

        #endregion

        #region 字段之上的属性

        /// <summary>
        /// These accessors pass values straight through with no checks; setting a list or
        /// dictionary stores the given reference, so the caller and the form share one object.
        /// </summary>
        public ILCTServerBaseProxy Proxy
        {
            get { return _proxy; }
            set { _proxy = value; }
        }

        public ScanBoardProperty ScanBoardProp
        {
            get { return _scanBoardProp; }
            set { _scanBoardProp = value; }
        }

        public string SelectedPortName
        {
            get { return _selectedPortName; }
            set { _selectedPortName = value; }
        }

        public NSCardType HWCardType
        {
            get { return _hwCardType; }
            set { _hwCardType = value; }
        }

        public List<SenderRedundancyInfo> SenderReduInfoList
        {
            get { return _senderReduInfoList; }
            set { _senderReduInfoList = value; }
        }

        public List<SenderModulationInfo> SenderModulationInfoList
        {
            get { return _senderModulationInfoList; }
            set { _senderModulationInfoList = value; }
        }

        public Dictionary<string, List<ILEDDisplayInfo>> AllCommPortLedDisplayDic
        {
            get { return _allCommPortLedDisplayDic; }
            set { _allCommPortLedDisplayDic = value; }
        }

        public Dictionary<string, List<SenderRedundancyInfo>> SenderReduInfoDic
        {
            get { return _senderRedundancyDic; }
            set { _senderRedundancyDic = value; }
        }

        public Dictionary<string, List<SenderModulationInfo>> SenderModulationInfoDic
        {
            get { return _senderModulationDict; }
            set { _senderModulationDict = value; }
        }

        public List<ILEDDisplayInfo> LEDDisplayInfoList
        {
            get { return _ledDisplayInfoList; }
            set { _ledDisplayInfoList = value; }
        }

        public List<PhysicalDisplayInfo> PhyDisplayInfoList
        {
            get { return _phyDisplayInfoList; }
            set { _phyDisplayInfoList = value; }
        }

        /// <summary>
        /// Static, so one list serves every FormMain instance and is reachable without one.
        /// </summary>
        public static List<OEDiscriptionItem> OEDiscriptionItemList
        {
            get { return _oeDiscriptionItemList; }
            set { _oeDiscriptionItemList = value; }
        }

        #endregion

        #region 语言

        /// <summary>
        /// 按主界面语言文件给本窗口的控件换文字（[FormMain] 节：控件名=文字），重读语言串表，再刷新连接信息面板
        /// </summary>
        public void UpdateLanguage(string langFile, string protocalFile)
        {
            Hashtable controlTexts;
            // Three tables are read: control captions keyed by control name, the form's message
            // strings into _hsLangTable (StartOutsideProgram looks up FileNotExist there), and the
            // protocol strings.
            MultiLanguageUtils.ReadLanguageResource(langFile, STR_FORMMAIN, out controlTexts);
            MultiLanguageUtils.ReadLanguageResource(langFile, STR_FORMMAIN + "_String", out _hsLangTable);
            MultiLanguageUtils.ReadLanguageResource(protocalFile, "Protocal_String", out _hsProtocalTable);
            // Starts at the form's top-level controls; the overloads below reach nested controls
            // and menu items.
            ApplyLanguage(Controls, controlTexts);
            // the connection panel and the demo menu text come from the string table
            ChangeSystemDisplay();
        }

        /// <summary>
        /// Walks depth-first: a control whose Name is a key gets that text, and others keep theirs.
        /// A ToolStrip's Items are walked separately because items are not child controls. A value
        /// that is not a string makes the cast throw, and a null table throws on ContainsKey.
        /// </summary>
        private static void ApplyLanguage(System.Windows.Forms.Control.ControlCollection controls, Hashtable texts)
        {
            foreach (System.Windows.Forms.Control c in controls)
            {
                if (texts.ContainsKey(c.Name))
                {
                    c.Text = (string)texts[c.Name];
                }
                ToolStrip strip = c as ToolStrip;
                if (strip != null)
                {
                    ApplyLanguage(strip.Items, texts);
                }
                ApplyLanguage(c.Controls, texts);
            }
        }

        /// <summary>
        /// Recurses into DropDownItems, so submenus of any depth get their text; items without
        /// drop-downs, such as buttons and separators, end the recursion. Example: File &gt; Recent
        /// &gt; Clear is reached in three levels.
        /// </summary>
        private static void ApplyLanguage(ToolStripItemCollection items, Hashtable texts)
        {
            foreach (ToolStripItem item in items)
            {
                if (texts.ContainsKey(item.Name))
                {
                    item.Text = (string)texts[item.Name];
                }
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                {
                    ApplyLanguage(dropDown.DropDownItems, texts);
                }
            }
        }

        /// <summary>测试工具的语言跟随主界面</summary>
        private void SetTestLang()
        {
            _testToolsLangFlag = _curLangFlag;
        }

        /// <summary>窗口名先取设计器里的标题，读到产品信息后再换</summary>
        private void LoadStr()
        {
            _windowsName = Text;
        }

        #endregion

        #region 启动

        /// <summary>把窗口放到 NovaLCTexeconfig.xml 里保存的位置</summary>
        private void MainStartPosition()
        {
            try
            {
                string file = ConstValue.CONFIG_FOLDER + "NovaLCTexeconfig.xml";
                // Without the saved file, the designer's start position stays.
                if (!File.Exists(file))
                {
                    return;
                }
                XmlDocument xd = new XmlDocument();
                // A null resolver keeps the loader from fetching external DTDs or entities the
                // file refers to.
                xd.XmlResolver = null;
                xd.Load(file);
                XmlElement node = (XmlElement)xd.SelectSingleNode("/AppConfig/StartPosition");
                int x, y;
                // Both attributes must parse as integers, or nothing changes. Example:
                // <StartPosition X="100" Y="50"/> under AppConfig puts the window's top-left
                // corner at (100, 50).
                if (node != null && int.TryParse(node.GetAttribute("X"), out x) && int.TryParse(node.GetAttribute("Y"), out y))
                {
                    // Manual must be set, otherwise WinForms replaces Location with its own
                    // placement when the form is shown.
                    StartPosition = FormStartPosition.Manual;
                    Location = new Point(x, y);
                }
            }
            catch (Exception ex)
            {
                // A load or parse failure is only logged, and start-up continues with the default
                // position.
                SystemLogCtrl.Error("Error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Callable from a worker thread: it re-posts itself to the UI thread with BeginInvoke and
        /// returns without waiting. On the UI thread it shows the item red when an update exists
        /// and in the normal text colour otherwise.
        /// </summary>
        private void DisplayIsUpdateInfo(ToolStripMenuItem item, bool hasUpdate)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => DisplayIsUpdateInfo(item, hasUpdate)));
                return;
            }
            item.ForeColor = hasUpdate ? Color.Red : SystemColors.ControlText;
        }

        private void StartCombineDisplayFileMonitor()
        {
            _combineFileMonitorWatcher = new CombineDisplayFileWatcher();
        }

        private void StartSerialPortMatch()
        {
            _serialPortMatch = new SerialPortMatch();
        }

        private void FormMain_ReRegisterMonitorEvent(object sender, EventArgs e)
        {
            // Reopens monitoring with display false, whereas the system-monitor button opens it
            // with true.
            MonitorClient.Instance().OpenMonitor(false);
        }

        private void FormMain_GetErrorMonitorDataEvent(object sender, EventArgs e)
        {
            SystemLogCtrl.Info("GetErrorMonitorDataEvent");
        }

        /// <summary>埋点：把一次操作发给分析服务</summary>
        private void HandleShenceData(string operation, Hashtable data)
        {
            CloudBuryPointManager.ShenceCommand.SendMessageBySC(operation, new List<object> { data });
        }

        private void AsyncOpenMonitor(bool isDisplay, string commandText)
        {
            // The delegate's BeginInvoke runs these steps on a thread-pool thread, so the UI stays
            // responsive. They run in order, so the wait box closes only after the command has
            // been sent.
            AsyncOpenMonitorDel dele = (display, text) =>
            {
                MonitorClient.Instance().OpenMonitor(display);
                // Command id 1 carries the text, for example OpenMonitoring from the
                // system-monitor button.
                MonitorClient.Instance().SendCommand(1, text, null);
                // 监控已通知：关掉点击故障信息时弹出的等待框
                CloseProcessForm();
            };
            dele.BeginInvoke(isDisplay, commandText, null, null);
        }

        private void WriteText(string text)
        {
            SystemLogCtrl.Info(text);
        }

        private void FormMain_OnAsyncDeviceLoginStateChange(object sender, EventArgs e)
        {
            OnEquipmentChangeEvent(sender, e);
        }

        #endregion

        #region 用户与菜单

        /// <summary>按登录级别显示登录、注销、修改密码和调试页菜单</summary>
        private void ChangeToolStripStatus(UserLoginType loginType)
        {
            // Any level other than Default counts as logged in: the login items hide and logout
            // shows. Password change appears only for Advanced, and the debug page only for
            // Debuger or Development. Example: Debuger shows logout and the debug page but not
            // password change.
            bool isLogin = loginType != UserLoginType.UserLogin_Default;
            ToolStripMenuItem_AdvanceLogin.Visible = !isLogin;
            ToolStripMenuItem_debugerLogin.Visible = !isLogin;
            ToolStripMenuItem_AdvanceLogout.Visible = isLogin;
            ToolStripMenuItem_UpdatePassWord.Visible = loginType == UserLoginType.Advanced;
            ToolStripMenuItem_debugPage.Visible = loginType == UserLoginType.Debuger || loginType == UserLoginType.Development;
        }

        /// <summary>注销后按连接状态恢复各功能</summary>
        private void EnableFunction()
        {
            EnabledControl(_isConnectServer);
        }

        private bool SelectDataBase(Frm_SelectDataBase.CreateType createType)
        {
            // Returns true only for OK with a non-null database. Cancel leaves _moduleCabinetDB as
            // it was, while OK without a database sets it to null and returns false. The dialog is
            // disposed after its result is read.
            using (Frm_SelectDataBase frm = new Frm_SelectDataBase(createType))
            {
                if (frm.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                _moduleCabinetDB = frm.DataBase;
                return _moduleCabinetDB != null;
            }
        }

        private void UserDefineClick(object sender, EventArgs e)
        {
            // The cast needs a ToolStripMenuItem sender. Its Tag holds the program path, and
            // Convert.ToString turns a null Tag into an empty string, which StartOutsideProgram
            // reports as missing.
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            ShenceDataTransfer.TransferData(item.Text, new Hashtable());
            StartOutsideProgram(Convert.ToString(item.Tag), string.Empty);
        }

        private void OpenLoadDISProgram()
        {
            StartOutsideProgram(Path.Combine(Application.StartupPath, "LoadDIS", "LoadDIS.exe"), string.Empty);
        }

        /// <summary>启动外部程序；找不到文件时提示</summary>
        private void StartOutsideProgram(string path, string args)
        {
            if (!File.Exists(path))
            {
                string strInfo;
                // The message is the FileNotExist entry of the language table, or a built-in
                // Chinese fallback, with the path appended directly after it.
                if (!CustomTransform.GetLanguageString("FileNotExist", _hsLangTable, out strInfo))
                {
                    strInfo = "文件不存在！";
                }
                CustomMessageBox.ShowCustomMessageBox(this, strInfo + path, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
                return;
            }
            // Process.Start returns null when no new process is started, so the list may hold null
            // entries.
            _myStartProcessList.Add(Process.Start(path, args));
        }

        private void toolStripButtonTestTool_Click(object sender, EventArgs e)
        {
            // Picks the tool build by the bitness of this process, not of Windows; the language
            // flag is the whole command line.
            string path = Environment.Is64BitProcess ? NEWPLUG_IN_PATH_64 : NEWPLUG_IN_PATH_32;
            StartOutsideProgram(path, _testToolsLangFlag);
        }

        private void toolStripButton_sysMonitor_Click(object sender, EventArgs e)
        {
            ShenceDataTransfer.TransferData("监控", new Hashtable());
            AsyncOpenMonitor(true, "OpenMonitoring");
        }

        private void toolStripButton_functionCard_Click(object sender, EventArgs e)
        {
            // Interlocked.Exchange sets the flag to 1 and returns the old value, so a click
            // arriving while another is being handled returns at once. The finally block clears
            // the flag even when opening throws.
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 1)
            {
                return;
            }
            try
            {
                // The window is reused until it is disposed, e.g. after the user closes it; a new
                // one gets its language files before use.
                if (_frmFuncCard == null || _frmFuncCard.IsDisposed)
                {
                    _frmFuncCard = new Frm_FuncCardManagement(_proxy as LCTServerMessageProxy);
                    _frmFuncCard.UpdateLanguage(_frmFuncCardLangFile, _protocalLangFile);
                }
                // Centring and the font update happen only when HideOtherModules returns true for
                // the function-card module.
                if (HideOtherModules(CurDisplayModule.FuncCard))
                {
                    SetChildFrmShowCenter(this, _frmFuncCard);
                    _frmFuncCard.UpdateFont(_softwareFont);
                }
            }
            finally
            {
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        private void toolStripButton_pointDetect_Click(object sender, EventArgs e)
        {
            if (_frmPointDetect == null || _frmPointDetect.IsDisposed)
            {
                _frmPointDetect = new FrmPointDetect();
                _frmPointDetect.UpdateLanguage(_frmPointDetectLangFile, _protocalLangFile);
            }
            // The demo and no-hardware flags are copied on every click, so a reused window follows
            // the current state.
            _frmPointDetect.IsDemoMode = _isDemoMode;
            _frmPointDetect.IsNoHardWare = _isNoHardware;
            _frmPointDetect.Show(this);
        }

        private void toolStripButton_CareRegistration_Click(object sender, EventArgs e)
        {
            ShenceDataTransfer.TransferData("注册", new Hashtable());
            StartOutsideProgram(Path.Combine(Application.StartupPath, "iCare", "iCare.exe"), _curLangFlag);
        }

        /// <summary>
        /// 让所选端口的每张发送卡（广播）统计各输出口后的接收卡数，之后的读取取回结果
        /// </summary>
        private void WriteSenderCardToGetScanerCount()
        {
            SystemLogCtrl.Info(WriteSenderCardToGetScanerCountTag);
            // All-ones indexes address every sender card, port and scanner at once. Writing the
            // single byte 1 to the count address starts counting, and ReadScanerCountOfSenderCard
            // fetches the results afterwards.
            ScanBoardPosition allSenders = new ScanBoardPosition { SenderIndex = 0xFF, PortIndex = 0xFF, ScanBdIndex = 0xFFFF };
            CommonMarsTransportOperate.CommonSendCommand(_proxy, SelectedPortNameDefault, DeviceTypes.Sender, allSenders,
                (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.Sender_CountScannerAddr, WriteSenderCardToGetScanerCountTag, new byte[] { 1 });
        }

        /// <summary>
        /// 读所选端口每张发送卡各输出口的接收卡数（每口 2 字节）到 _portListInfo；本轮最后一次读记下完成时间并刷新列表
        /// </summary>
        private void ReadScanerCountOfSenderCard()
        {
            SystemLogCtrl.Info(ReadScanerCountOfSenderCardTag);
            // The proxy is read once, so the whole loop uses the same one even if the field is
            // replaced meanwhile.
            ILCTServerBaseProxy proxy = _proxy;
            List<EquipmentStateInfo> portList = new List<EquipmentStateInfo>();
            EquipmentInfo info;
            // A null proxy or an unknown port leaves portList empty, and that empty list still
            // replaces _portListInfo.
            if (proxy != null && proxy.EquipmentTable.TryGetValue(SelectedPortNameDefault, out info))
            {
                for (int sender = 0; sender < info.EquipmentInfoList.Count; sender++)
                {
                    // The number of output ports follows from the sender's module ID; two bytes
                    // are read per port.
                    int outputCount = CustomTransform.GetPortNumber(info.EquipmentInfoList[sender].ModuleID);
                    byte[] counts = CommonMarsTransportOperate.CommonReceiveCommand(proxy, SelectedPortNameDefault, DeviceTypes.Sender, new ScanBoardPosition { SenderIndex = sender },
                        (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.Sender_ScannerCountAddr, ReadScanerCountOfSenderCardTag, outputCount * 2);
                    // A failed read (null) skips that sender and moves on to the next. A reply
                    // shorter than outputCount * 2 bytes throws IndexOutOfRangeException.
                    for (int output = 0; counts != null && output < outputCount; output++)
                    {
                        // Low byte first; << binds tighter than |. Example: bytes 0x2C, 0x01 give
                        // 0x2C | 0x100 = 300 scanner cards.
                        portList.Add(new EquipmentStateInfo { SenderIndex = sender, PortIndex = output, ScannerCount = counts[output * 2] | counts[output * 2 + 1] << 8 });
                    }
                }
            }
            _portListInfo = portList;
            // Only the round where CurrentRefreshCount equals AutoRefreshMaxCount stamps the
            // finish time and fills the list window; earlier rounds just replace _portListInfo.
            if (CurrentRefreshCount == AutoRefreshMaxCount)
            {
                LastAutoRefreshScanCardFinishDate = DateTime.Now;
                _frm_ComplexScanBoardList.InitGridData(_portListInfo, LastAutoRefreshScanCardFinishDate);
            }
        }

        #endregion

        #region 关闭

        /// <summary>
        /// 正常关闭：关闭各模块、注销代理、保存配置。由设置服务器改变（sender 为 null）进入时随后重启程序。
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the first call runs. The flag is not reset, so any later close request returns
            // at once without running cleanup again.
            if (Interlocked.Exchange(ref _closeFormLockState, 1) == 1)
            {
                return;
            }
            CloseAllModule();
            FinallyClearResource();
            // A null sender means a direct call from code; WinForms passes the form itself when
            // raising the event.
            if (sender == null)
            {
                Application.Restart();
            }
        }

        #endregion
    }
}
