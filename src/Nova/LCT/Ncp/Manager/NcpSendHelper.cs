/*
 * Sends firmware packages, cabinet bin data, mode files and register writes to LED receiving cards
 * over one named port through the server proxy, and reads card versions back. Each blocking send
 * starts its work on a pool thread or task, opens a modal progress dialog on the calling thread,
 * and then waits on the shared lockerUpdate event. That event is set either by a task continuation
 * or by one of the terminal handlers that HardwareUpdateResultCallBack dispatches to from the step
 * mapping. Per-card loops must assign curScanBdPosListForNCP before each send, because
 * SelectDeviceAddrEvent reads that field to build the target address. A separate group walks
 * senders, ports and cards to compare card versions against a package, or to collect card IDs,
 * version strings and the first card that answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SelveTra;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using Nova.LCT.Ncp.Manager;
using System.Threading.Tasks;
using Nova.Message.Common;
using Nova.IO.Port;
using System.Drawing;
using static Nova.LCT.GigabitSystem.PollingScannerRegister.PollingScannerRegisterAccessor;
using Nova.Windows.Forms;
using System.Threading;
using System.Text;
using System.Collections;
using LCT.DataManager.UpdateFramwareAssist;
using LCT.Utils.Helpers;
using LCT.Utils.Enumerate;
using Form_ProcessingEx = QuateRel.UI.Form_ProcessingEx;

namespace Nova.LCT.Ncp.Manager
{
    /// <summary>
    /// One instance serves one port. Its fields carry state from one call to the next: the card
    /// position being sent, the last update step result, the shared wait event, the query flags and
    /// the query results. Calls that overlap on one instance would share all of this state.
    /// </summary>
    public class NcpSendHelper
    {
        /// <summary>
        /// Read only by GetScanboardVersionNew. When true, the smart query sets the stop flag after
        /// the first card whose ID, FPGA and MCU reads all succeed, so SenderAllSendNew then
        /// returns false.
        /// </summary>
        public bool IsProgarmUpdate { get; set; } = false;

        /// <summary>
        /// Number of bytes read from card address 0 to form the card ID. A reply shorter than this
        /// counts as a failed read for that card.
        /// </summary>
        private const int _scannIdInfoLen = 2;

        /// <summary>
        /// The owner form is used for thread marshalling, for centring the dialog, as the owner of
        /// message boxes and as the sender of both update events. Every step handler and dialog
        /// helper dereferences it, so it has to be set before any update or send starts. It is a
        /// public setter, so it can also be assigned after the two-argument constructor.
        /// </summary>
        public Form _frmSendToHW{ get; set; }
        /// <summary>
        /// Holds the current modal progress dialog. It is replaced each time a dialog is opened and
        /// disposed on close, so every helper that touches it checks IsDisposed first.
        /// </summary>
        private Form_ProcessingEx _processForm = null;
        private readonly ILCTServerBaseProxy _serverProxy;
        private readonly string _portName;
        private readonly NcpFileModel.NcpOptType ncpOptType = NcpFileModel.NcpOptType.NCPBinSend;
        /// <summary>
        /// Stores only the proxy and the port. The version query, compare and smart query methods
        /// use only _serverProxy and _portName, so this instance is enough for them.
        /// </summary>
        public NcpSendHelper(ILCTServerBaseProxy serverProxy, string portName)
        {
            _serverProxy = serverProxy;
            _portName = portName;
        }

        //Ncp下发或者参数调整时候获取第一块接收卡的地址
        private ScanBoardPosition _firstAliveAddr = new ScanBoardPosition() { SenderIndex = -1, PortIndex = -1, ScanBdIndex = -1 };
        /// <summary>
        /// 查询到在线的接收卡
        /// </summary>
        public ScanBoardPosition FisrstAliveAddr => _firstAliveAddr;

        /// <summary>
        /// ProgramUpdate sets this to the card's list index, and ProcessFrmShow uses it to prefix
        /// the dialog text. No other method sets it, so the bin, mode and adjust sends reuse
        /// whatever value the last firmware update left behind.
        /// </summary>
        private int _curIndex = 0;

        //智能查询时候判断是否需要校验某范围全亮的标记
        private bool ArgsAdjustNeedCheckFree = false;

        //智能查询设备
        private ScanBoardPosition curScanBdPosListForNCP = new ScanBoardPosition();
        /// <summary>
        /// 智能查询扫描卡编号
        /// </summary>
        private readonly List<int> _scannerId = new List<int>();
        /// <summary>
        /// Exposes the live list that the smart query fills. SenderAllSendNew does not clear it, so
        /// IDs from an earlier query stay in it and take part in the next query's ID check.
        /// </summary>
        public List<int> ScannerIdList => _scannerId;
        /// <summary>
        /// 智能查询时候，点亮接收卡的版本信息
        /// </summary>
        private readonly List<ReceiveCardList> _scannVersionInfo = new List<ReceiveCardList>();
        /// <summary>
        /// One entry is added for each card whose ID, FPGA and MCU reads all succeed, in scan
        /// order. The list is also never cleared here.
        /// </summary>
        public List<ReceiveCardList> ScannVersionInfo => _scannVersionInfo;

        /// <summary>
        /// Maps each step result type to its handler. InitFucRes fills it once, and result types
        /// that have no entry are only logged by the dispatcher.
        /// </summary>
        private readonly Dictionary<StepResultType, HardwareUpdateCompeletCallBack> _updateSateFuncMapping = new Dictionary<StepResultType, HardwareUpdateCompeletCallBack>();

        /// <summary>
        /// These texts are set by InitUpdateSource from the language table. They stay empty when
        /// the two-argument constructor is used, so the handlers would then show empty messages.
        /// </summary>
        string _curruntprogress_str = "";
        string _deviceindex_str = "";
        string _alldevice_str = "";
        string _senderindex_str = "";
        string _portindex_str = "";
        string _scannerindex_str = "";
        string BeginSoftwareHandshake = "";
        string BeginDeviceRestart = "";
        string BeginDeviceSave = "";
        string BeginDeviceReload = "";
        string StartUpdate = "";
        string ShowMatchingModuleIDState = "";
        string SendingScannerParams = "";
        string UpdateFailed = "";
        string DifferentSenderModuleID = "";
        string MatchingSenderModuleIDError = "";
        string PortConfilError = "";
        string CreateStepError = "";
        string HaveNoneEquipment = "";
        string ParseFilError = "";
        string ReadRightLoadFile = "";
        string ServerEixt = "";
        private string _strSupportNCP = "";

        /// <summary>
        /// Auto-reset and initially unsignalled, so each Set releases exactly one WaitOne and then
        /// resets. ProgramUpdate, SendBinFile, SendModeFile and SendFactorySolidify all wait on it
        /// after opening the dialog. A Set that arrives with no thread waiting stays pending and
        /// lets the next WaitOne through at once.
        /// </summary>
        private readonly AutoResetEvent lockerUpdate = new AutoResetEvent(false);

        public NcpSendHelper(ILCTServerBaseProxy serverProxy, string portName, Form frmSendToHW, Hashtable hsLangTable)
        {
            _serverProxy = serverProxy;
            _portName = portName;
            _frmSendToHW = frmSendToHW;
            // The step handlers display these strings, so they are loaded before the handler table
            // is built.
            InitUpdateSource(hsLangTable);

            // The mapping starts empty in each instance, so this check always passes. The
            // two-argument constructor never fills it and leaves _frmSendToHW null, so only this
            // constructor can run the update flow.
            if (_updateSateFuncMapping.Count == 0)
            {
                InitFucRes();
            }
        }

        /// <summary>
        /// Succeeds only when the firmware package config and its file list both parse and the
        /// cabinet bin file is non-empty. On any failure the out values may be null.
        /// </summary>
        public bool ParseFile(NcpFileModel.NCPFileModel_Cabinet curCabinetInfo, out List<HWFileInfo> fileInfoList, out byte[] binArray)
        {
            DataPackage curDataPackage = new DataPackage();
            fileInfoList = null;
            binArray = null;
            // The config file path is derived from the firmware package path. The file list comes
            // from that config, and the cabinet bin comes from a separate path on the same cabinet
            // model.
            string filePath = HardwareFileHandle.GetHardwareConfigFilePath(curCabinetInfo.firmwareFilePath);
            if (!HardwareFileHandle.ParamDeSerializedXmlFromFile(filePath, ref curDataPackage))
                return false;
            if (!CommonMethod.GetFileInfoListFromDataPack(curDataPackage, out fileInfoList))
                return false;

            // This reads the cabinet bin only after the package config has parsed. A config
            // failure therefore returns with binArray still null.
            binArray = CommonHelper.ReadBinFromFile(curCabinetInfo.cabinetBinFilePath);
            if (binArray == null || binArray.Length == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Performs the same two config steps as ParseFile but does not read the cabinet bin. On an
        /// XML failure fileInfoList stays null.
        /// </summary>
        public bool ParseUpdateFile(NcpFileModel.NCPFileModel_Cabinet curCabinetInfo, out List<HWFileInfo> fileInfoList)
        {
            DataPackage curDataPackage = new DataPackage();
            fileInfoList = null;
            string filePath = HardwareFileHandle.GetHardwareConfigFilePath(curCabinetInfo.firmwareFilePath);
            if (!HardwareFileHandle.ParamDeSerializedXmlFromFile(filePath, ref curDataPackage))
                return false;
            if (!CommonMethod.GetFileInfoListFromDataPack(curDataPackage, out fileInfoList))
                return false;

            return true;
        }

        /// <summary>
        /// Reads only the cabinet bin. A missing or empty file gives false.
        /// </summary>
        public bool ParseBinFile(NcpFileModel.NCPFileModel_Cabinet curCabinetInfo, out byte[] binArray)
        {
            binArray = CommonHelper.ReadBinFromFile(curCabinetInfo.cabinetBinFilePath);
            if (binArray == null || binArray.Length == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Picks the first entry whose modeName equals modeName, using string.Equals, which is
        /// ordinal and case-sensitive. A found entry whose file reads back null or empty returns
        /// false.
        /// </summary>
        public bool ParseModeFile(NcpFileModel.NCPFileModel_Cabinet curCabinetInfo, string modeName, out byte[] modeArray)
        {
            var fileModel = curCabinetInfo.modelFileInfoList.FirstOrDefault(m => m.modeName.Equals(modeName));

            modeArray = null;
            if (fileModel != null)
            {
                modeArray = CommonHelper.ReadBinFromFile(fileModel.modeBinFilePath);
            }
            else {
                // A missing mode entry counts as success, with modeArray left null.
                return true;
            }

            if (modeArray == null || modeArray.Length == 0)
                return false;
            return true;
        }
        /// <summary>
        /// Each call passes a lookup key, the table and a Chinese default text. The keys must match
        /// the table's keys exactly.
        /// </summary>
        private void InitUpdateSource(System.Collections.Hashtable _hsLangTable)
        {
            _curruntprogress_str = CustomTransform.GetLanguageStringDefault("Curruntprogress_str", _hsLangTable, "当前更新进度：");
            _deviceindex_str = CustomTransform.GetLanguageStringDefault("Deviceindex_str", _hsLangTable, "当前设备序号：");
            _alldevice_str = CustomTransform.GetLanguageStringDefault("Alldevice_str", _hsLangTable, "所有设备");
            _senderindex_str = CustomTransform.GetLanguageStringDefault("Senderindex_str", _hsLangTable, "发送卡");
            _portindex_str = CustomTransform.GetLanguageStringDefault("Portindex_str", _hsLangTable, "输出口");
            _scannerindex_str = CustomTransform.GetLanguageStringDefault("Scannerindex_str", _hsLangTable, "接收卡");

            BeginSoftwareHandshake = CustomTransform.GetLanguageStringDefault("BeginSoftwareHandshake", _hsLangTable, "正在重新连接设备，请稍候...");
            BeginDeviceRestart = CustomTransform.GetLanguageStringDefault("BeginDeviceRestart", _hsLangTable, "设备正在重启，请稍候...");
            BeginDeviceSave = CustomTransform.GetLanguageStringDefault("BeginDeviceSave", _hsLangTable, "设备正在固化数据，请稍候...");
            BeginDeviceReload = CustomTransform.GetLanguageStringDefault("BeginDeviceReload", _hsLangTable, "设备器件正在重新加载，请稍候...");
            StartUpdate = CustomTransform.GetLanguageStringDefault("StartUpdate", _hsLangTable, "开始更新程序...");
            ShowMatchingModuleIDState = CustomTransform.GetLanguageStringDefault("ShowMatchingModuleIDState", _hsLangTable, "正在匹配级联设备...");
            SendingScannerParams = CustomTransform.GetLanguageStringDefault("SendingScannerParams", _hsLangTable, "正在准备接收卡参数，请稍后...");
            UpdateFailed = CustomTransform.GetLanguageStringDefault("UpdateFailed", _hsLangTable, "更新程序失败，请确保程序包正常或设备连接正常后再次尝试");
            DifferentSenderModuleID = CustomTransform.GetLanguageStringDefault("DifferentSenderModuleID", _hsLangTable, "级联设备的ModuleID不匹配！");
            MatchingSenderModuleIDError = CustomTransform.GetLanguageStringDefault("MatchingSenderModuleIDError", _hsLangTable, "程序包配置文件ID与设备ID不匹配！");
            PortConfilError = CustomTransform.GetLanguageStringDefault("PortConfilError", _hsLangTable, "串口配置出错!");
            CreateStepError = CustomTransform.GetLanguageStringDefault("CreateStepError", _hsLangTable, "创建更新流程失败！");
            HaveNoneEquipment = CustomTransform.GetLanguageStringDefault("HaveNoneEquipment", _hsLangTable, "没有连接设备，请连接设备！");
            ParseFilError = CustomTransform.GetLanguageStringDefault("ParseFilError", _hsLangTable, "文件解析出错");
            ReadRightLoadFile = CustomTransform.GetLanguageStringDefault("ReadRightLoadFile", _hsLangTable, "请选择正确的程序文件");
            ServerEixt = CustomTransform.GetLanguageStringDefault("ServerEixt", _hsLangTable, "服务未正确启动或已经退出，无法执行此操作!");
            // This reuses the "UpdateFailed" language key, so a translated table shows the general
            // failure text instead of the rcfgx-support default.
            _strSupportNCP = CustomTransform.GetLanguageStringDefault("UpdateFailed", _hsLangTable, "存在接收卡程序版本不支持rcfgx配置，无法在此更新程序");
        }




        #region ncp下发流程

        /// <summary>
        /// BegainUpdateProgramEvent is raised by ProgramUpdate before the worker starts.
        /// EndUpdateProgramEvent is raised by each terminal step handler. Both receive the owner
        /// form as sender and the port name in the args. Bin, mode and adjust sends raise neither
        /// event.
        /// </summary>
        public event UpdateProgramChangeEventHandle BegainUpdateProgramEvent;
        public event UpdateProgramChangeEventHandle EndUpdateProgramEvent;

        /// <summary>
        /// Every step result is re-posted to the form's thread before dispatch. Results that arrive
        /// after the form is disposed are dropped, and the waiting thread is not released by them.
        /// </summary>
        private void HardwareUpdateResultCallBack(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                // Invoke is synchronous, so the update worker stays blocked until the handler
                // returns. That includes any message box the handler shows.
                _frmSendToHW.Invoke(new MethodInvoker(() => HardwareUpdateResultCallBack(ResultBase)));
                return;
            }
            if (_frmSendToHW.IsDisposed) return;
            // Every step type is stored here, progress steps included. The terminal handler runs
            // after this assignment and sets the event, so the value ProgramUpdate reads is that
            // terminal type.
            result = ResultBase.StepResultType;
            // Each progress report, for example every Send step, adds its own log line with the
            // enum name.
            SystemLogCtrl.Info(result.ToString());
            
            // Step types with no mapped handler are logged and ignored, and they do not end the
            // wait.
            if (_updateSateFuncMapping.ContainsKey(result) && _updateSateFuncMapping[result] != null)
                _updateSateFuncMapping[result](ResultBase);
        }
        /// <summary>
        /// Starts as Fail. Each dispatched step overwrites it, and it is not reset between updates.
        /// </summary>
        private StepResultType result = StepResultType.Fail;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this must run only once per instance, and
        /// the constructor's Count check ensures that. Of the twenty entries, twelve handlers end
        /// the wait by setting lockerUpdate. The other eight, which are Send, StartUpdate,
        /// TurnToStartUpdate, BeginMatch and the four Begin device or handshake steps, only change
        /// the dialog text.
        /// </summary>
        private void InitFucRes()
        {
            _updateSateFuncMapping.Add(StepResultType.ParseFileError, Step_ParseFileError);
            _updateSateFuncMapping.Add(StepResultType.NoFile, Step_NoFile);
            _updateSateFuncMapping.Add(StepResultType.DecryptError, Step_DecryptError);
            _updateSateFuncMapping.Add(StepResultType.HaveNoneEquipment, Step_HaveNoneEquipment);
            _updateSateFuncMapping.Add(StepResultType.CreateStepError, Step_CreateStepError);
            _updateSateFuncMapping.Add(StepResultType.ServerExit, Step_ServerEixt);
            _updateSateFuncMapping.Add(StepResultType.PortConfilError, Step_PortConfilError);
            _updateSateFuncMapping.Add(StepResultType.MatchingSenderModuleIDError, Step_MatchingSenderModuleIDError);
            _updateSateFuncMapping.Add(StepResultType.BeginMatch, Step_BeginMatch);
            _updateSateFuncMapping.Add(StepResultType.Mismatching, Step_Mismatching);
            _updateSateFuncMapping.Add(StepResultType.TurnToStartUpdate, Step_TurnToStartUpdate);
            _updateSateFuncMapping.Add(StepResultType.StartUpdate, Step_StartUpdate);
            _updateSateFuncMapping.Add(StepResultType.Fail, Step_Fail);
            _updateSateFuncMapping.Add(StepResultType.Complete, Step_Complete);
            _updateSateFuncMapping.Add(StepResultType.Send, Step_Going);
            _updateSateFuncMapping.Add(StepResultType.BeginDeviceReload, Step_BeginDeviceReload);
            _updateSateFuncMapping.Add(StepResultType.BeginDeviceSave, Step_BeginDeviceSave);
            _updateSateFuncMapping.Add(StepResultType.BeginDeviceRestart, Step_BeginDeviceRestart);
            _updateSateFuncMapping.Add(StepResultType.BeginSoftwareHandshake, Step_BeginSoftwareHandshake);
            _updateSateFuncMapping.Add(StepResultType.NcpOptionError, Step_NcpSupport);
        }
        private void Step_NcpSupport(StepResultBase ResultBase)
        {
            // When the call comes through HardwareUpdateResultCallBack, this is already the form's
            // thread, so the branch matters only for a direct call from another thread. The same
            // pattern repeats in every handler below.
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_NcpSupport(ResultBase)));
                return;
            }
            // This closes the dialog directly rather than through ProcessFrmShow, and it shows the
            // message with an Error icon, whereas the other terminal handlers use Warning.
            CloseProcessForm();
            CustomMessageBox.ShowCustomMessageBox(_frmSendToHW, _strSupportNCP, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();
            lockerUpdate.Set();
        }

        private void Step_Going(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_Going(ResultBase)));
                return;
            }

            // The Send step is expected to carry a FileSendStepResult, which supplies the percent
            // and the file counters used below.
            FileSendStepResult curResultBase = ResultBase as FileSendStepResult;
            string Curruntprogress = String.Empty;
            // The {0:F} format is applied to a string, so it has no effect. For example, a
            // SentPercent of 37.6 becomes "38 %" through Convert.ToInt32's rounding.
            string CurrentValue = new StringBuilder().AppendFormat("{0:F} %", Convert.ToInt32(curResultBase.SentPercent).ToString()).ToString();

            string deviceIndex = String.Empty;
            // Device types other than Sender and Scanner leave deviceIndex empty, so the progress
            // text then ends with the device label alone.
            switch (ResultBase.DeviceTypes)
            {
                case DeviceTypes.Sender:
                    // 255 is the broadcast sender address and is shown as "all devices". Other
                    // addresses are shown 1-based, so address 0 appears as 1.
                    deviceIndex = ResultBase.DeviceAddr.SenderAddr == 255 ? _alldevice_str : (ResultBase.DeviceAddr.SenderAddr + 1).ToString();
                    break;
                case DeviceTypes.Scanner:
                    string curDevice = ResultBase.DeviceAddr.SenderAddr == 255 ? _alldevice_str : (ResultBase.DeviceAddr.SenderAddr + 1).ToString();
                    string curDevice2 = ResultBase.DeviceAddr.PortAddr == 255 ? _alldevice_str : (ResultBase.DeviceAddr.PortAddr + 1).ToString();
                    // The scan board address is 16-bit, so its broadcast value is 65535 rather
                    // than 255.
                    string curDevice3 = ResultBase.DeviceAddr.ScanBoardAddr == 65535 ? _alldevice_str : (ResultBase.DeviceAddr.ScanBoardAddr + 1).ToString();
                    // For sender 0, port 1 and scan board 65535 this gives the sender label ":1",
                    // the port label ":2" and the card label ":" followed by the all-devices text,
                    // with two spaces between the parts.
                    deviceIndex = new StringBuilder().AppendFormat(_senderindex_str + ":{0}  " + _portindex_str + ":{1}  " + _scannerindex_str + ":{2}", new object[] { curDevice, curDevice2, curDevice3 }).ToString();
                    break;
            }

            // For 37.6 percent, file 2 of 5 and sender address 0, the text is the progress label,
            // then "38 % (2/5) ", the device label and "1". ResetProcessFormText then writes it
            // without the [n] prefix that ProcessFrmShow would add.
            Curruntprogress = new StringBuilder().AppendFormat(_curruntprogress_str + "{0} ({1}/{2}) {3}{4}", new object[] { CurrentValue, curResultBase.CurrntFileIndex, curResultBase.FileCount,_deviceindex_str,deviceIndex}).ToString();
            ResetProcessFormText(Curruntprogress);
        }
        /// <summary>
        /// This handler, like the restart, save and reload handlers below, only rewrites the dialog
        /// text through Reset, keeping the [n] prefix. The update keeps running and lockerUpdate
        /// stays unset.
        /// </summary>
        private void Step_BeginSoftwareHandshake(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_BeginSoftwareHandshake(ResultBase)));
                return;
            }
            ProcessFrmShow(ShowType.Reset, BeginSoftwareHandshake);
        }
        private void Step_BeginDeviceRestart(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_BeginDeviceRestart(ResultBase)));
                return;
            }
            ProcessFrmShow(ShowType.Reset, BeginDeviceRestart);
        }
        private void Step_BeginDeviceSave(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_BeginDeviceSave(ResultBase)));
                return;
            }
            // Sleep blocks the UI thread for five seconds before the dialog text changes, which
            // freezes the window for that time.
            System.Threading.Thread.Sleep(5000);
            ProcessFrmShow(ShowType.Reset, BeginDeviceSave);
        }
        private void Step_BeginDeviceReload(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_BeginDeviceReload(ResultBase)));
                return;
            }
            ProcessFrmShow(ShowType.Reset, BeginDeviceReload);
        }
        /// <summary>
        /// Complete is the only step type that makes ProgramUpdate return true.
        /// </summary>
        private void Step_Complete(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_Complete(ResultBase)));
                return;
            }
            // Delay keeps the final progress text on screen for about two seconds before the
            // dialog closes. The 50 is presumably a polling interval.
            CustomTransform.Delay(2000, 50);

            // The info text is ignored for Close, because ProcessFrmShow only closes the dialog in
            // that case.
            ProcessFrmShow(ShowType.Close, "");
            OnEndUpdateProgram();
            // Every terminal step except NoFile removes the temporary hardware directory, and all
            // of them release lockerUpdate.
            HardwareFileHandle.DeleteHardwareTampDirectory();
            lockerUpdate.Set();
        }
        /// <summary>
        /// The order is close the dialog, show the warning, raise the end event, delete the
        /// temporary directory, then release the wait. The same sequence is used by the
        /// Mismatching, module ID, port, server, create-step, no-equipment, decrypt and parse
        /// handlers.
        /// </summary>
        private void Step_Fail(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_Fail(ResultBase)));
                return;
            }
            ProcessFrmShow(ShowType.Close, "");
            // The message box is shown after the progress dialog has closed, so it appears over
            // the owner form rather than under the modal dialog.
            ShowMessageInfo(UpdateFailed, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();

            lockerUpdate.Set();
        }
        private void Step_StartUpdate(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_StartUpdate(ResultBase)));
                return;
            }
            // ProgramUpdate has already opened the progress dialog; only its text is set here.
            ProcessFrmShow(ShowType.Reset, StartUpdate);
        }
        /// <summary>
        /// Shows the same StartUpdate text as Step_StartUpdate.
        /// </summary>
        private void Step_TurnToStartUpdate(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_TurnToStartUpdate(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Reset, StartUpdate);
        }
        /// <summary>
        /// Reports that the cascaded devices' module IDs differ, using the DifferentSenderModuleID
        /// text.
        /// </summary>
        private void Step_Mismatching(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_Mismatching(ResultBase)));
                return;
            }
            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(DifferentSenderModuleID, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();
            lockerUpdate.Set();
        }
        /// <summary>
        /// Shows the module ID matching text while the update compares devices. The wait continues.
        /// </summary>
        private void Step_BeginMatch(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_BeginMatch(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Reset, ShowMatchingModuleIDState);
        }
        /// <summary>
        /// Reports that the package config ID does not match the device ID.
        /// </summary>
        private void Step_MatchingSenderModuleIDError(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_MatchingSenderModuleIDError(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(MatchingSenderModuleIDError, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();

            lockerUpdate.Set();
        }
        private void Step_PortConfilError(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_PortConfilError(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(PortConfilError, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();

            lockerUpdate.Set();
        }
        private void Step_ServerEixt(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_ServerEixt(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(ServerEixt, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();

            lockerUpdate.Set();
        }
        private void Step_CreateStepError(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_CreateStepError(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(CreateStepError, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();

            lockerUpdate.Set();
        }
        private void Step_HaveNoneEquipment(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_HaveNoneEquipment(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(HaveNoneEquipment, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();

            lockerUpdate.Set();
        }
        /// <summary>
        /// Shows the same ParseFilError text as Step_ParseFileError, so a decrypt failure and a
        /// parse failure look the same to the user.
        /// </summary>
        private void Step_DecryptError(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_DecryptError(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(ParseFilError, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();

            lockerUpdate.Set();
        }
        /// <summary>
        /// Asks the user to select the correct program file, then ends the wait.
        /// </summary>
        private void Step_NoFile(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_NoFile(ResultBase)));
                return;
            }

            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(ReadRightLoadFile, MessageBoxIconType.Warning);
            OnEndUpdateProgram();

            lockerUpdate.Set();
        }
        private void Step_ParseFileError(StepResultBase ResultBase)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.Invoke(new MethodInvoker(() => Step_ParseFileError(ResultBase)));
                return;
            }
            ProcessFrmShow(ShowType.Close, "");
            ShowMessageInfo(ParseFilError, MessageBoxIconType.Warning);
            OnEndUpdateProgram();
            HardwareFileHandle.DeleteHardwareTampDirectory();

            lockerUpdate.Set();
        }

        /// <summary>
        /// Off the form's thread, BeginInvoke queues the call and returns at once, so the caller
        /// goes straight on to its WaitOne while the dialog opens on the form's thread.
        /// </summary>
        private void ShowProcessForm(string msg, bool isShowCancelButton)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.BeginInvoke(new MethodInvoker(() => ShowProcessForm(msg, isShowCancelButton)));
            }
            else
            {
                // Any existing dialog is disposed and a new one is always created, so the first
                // branch's instance is thrown away unused.
                if ((_processForm == null) || _processForm.IsDisposed)
                    _processForm = new Form_ProcessingEx();
                else
                {
                    _processForm.Dispose();
                }
                _processForm = new Form_ProcessingEx();
                // ProcessFrmShow always passes false, so the dialog never offers a cancel button
                // from this class.
                _processForm.IsShowCancelButton = isShowCancelButton;
                _processForm.ProcessText = msg;


                // The position is worked out from the owner's current screen location and size at
                // the moment the dialog opens.
                int X = _frmSendToHW.Location.X;
                int Y = _frmSendToHW.Location.Y;
                int width = _frmSendToHW.Size.Width;
                int height = _frmSendToHW.Size.Height;
                int tWidth = _processForm.Size.Width;
                int tHeight = _processForm.Size.Height;
                // Centres the dialog on the owner form. For example, an owner at X 100 with width
                // 800 and a dialog width 300 gives 100 + 400 - 150 = 350.
                int tX = X + width / 2 - tWidth / 2;
                int tY = Y + height / 2 - tHeight / 2;
                _processForm.Location = new Point(tX, tY);

                // ShowDialog blocks here until CloseProcessForm closes the dialog. Callers that
                // open the dialog therefore continue only after the worker has finished.
                _processForm.ShowDialog();
            }
        }
        /// <summary>
        /// Open creates a new modal dialog, and Reset changes the text of the current one. Any
        /// other ShowType, Close included, closes the dialog. With _curIndex 3 and info "X", both
        /// Open and Reset show "[3]X".
        /// </summary>
        public void ProcessFrmShow(ShowType showType, string info)
        {
            if (showType == ShowType.Open)
            {
                // A non-zero _curIndex prefixes the text with "[n]". The first item, at index 0,
                // gets no prefix.
                this.ShowProcessForm((_curIndex == 0 ? "" : string.Format("[{0}]", _curIndex)) + info, false);
            }
            else if (showType == ShowType.Reset)
            {
                this.ResetProcessFormText((_curIndex == 0 ? "" : string.Format("[{0}]", _curIndex)) + info);
            }
            else
            {
                CloseProcessForm();
            }
        }
        /// <summary>
        /// Does nothing when no live dialog exists, so the second close calls, one from a
        /// continuation or handler and one from ProgramUpdate, have no further effect.
        /// </summary>
        private void CloseProcessForm()
        {
            if (_frmSendToHW.InvokeRequired)
            {
                // BeginInvoke does not wait, so the dialog may still be open for a moment after
                // this returns on a worker thread.
                _frmSendToHW.BeginInvoke(new MethodInvoker(() => CloseProcessForm()));
            }
            else
            {
                if ((this._processForm != null) && !this._processForm.IsDisposed)
                {
                    this._processForm.Close();
                    this._processForm.Dispose();
                }
            }
        }
        /// <summary>
        /// Text updates are dropped when no dialog is open, for example when a progress step
        /// arrives after a terminal step has closed the dialog.
        /// </summary>
        private void ResetProcessFormText(string msg)
        {
            if (_frmSendToHW.InvokeRequired)
            {
                _frmSendToHW.BeginInvoke(new MethodInvoker(() => ResetProcessFormText(msg)));
            }
            else
            {
                if ((this._processForm != null) && !this._processForm.IsDisposed)
                {
                    this._processForm.ProcessText = msg;
                }
            }
        }

        /// <summary>
        /// Shows a modal box owned by the form, with an empty caption and an OK button only. The
        /// calling handler continues only after the user dismisses it.
        /// </summary>
        private void ShowMessageInfo(string info, MessageBoxIconType messageBoxIconType)
        {
            CustomMessageBox.ShowCustomMessageBox(_frmSendToHW, info, "", MessageBoxButtons.OK, messageBoxIconType);
        }

        private void OnBeginUpdateProgram()
        {
            // The handlers run on the thread that called ProgramUpdate, before the worker is
            // queued.
            if (BegainUpdateProgramEvent != null)
                BegainUpdateProgramEvent(_frmSendToHW, new UpdateProgramArgs() { Comport = this._portName });
        }

        private void OnEndUpdateProgram()
        {
            if (EndUpdateProgramEvent != null)
                EndUpdateProgramEvent(_frmSendToHW, new UpdateProgramArgs() { Comport = this._portName });
        }
        public bool ProgramUpdate(NcpFileModel.NCPFileModel_Cabinet curCabinetInfo, int index)
        {
            bool isSuccess = false;
            // This index appears as the [n] prefix in every dialog text of this update, and it
            // stays in effect for later sends.
            _curIndex = index;
            SystemLogCtrl.Info(string.Format("【箱体】SendNCPBinFileToScannerForeach：【{0}】固件升级 ", index));

            // A new step object is created for each call, so the SelectDeviceAddrEvent
            // subscription does not pile up across cards.
            var updateStep = new HardwareUpdateProcessorStep();
            updateStep.SelectDeviceAddrEvent += (SelectDeviceAddrEvent);
            HWUpdateProcessorParam curParam = new HWUpdateProcessorParam()
            {
                PackPath = curCabinetInfo.firmwareFilePath,
                PortName = _portName,
                ServerProxy = this._serverProxy,
                UnSendFileList = null
            };

            OnBeginUpdateProgram();

            // The global flag stays set for the whole update and is cleared only after the wait.
            // An exception thrown between these two lines would leave it set.
            QuateRel.Global.IsNCPUpdate = true;
            // The update runs on a pool thread so that ProcessFrmShow can open the modal progress
            // dialog on this thread. Every result callback comes back through
            // HardwareUpdateResultCallBack, which marshals it to the form's thread.
            ThreadPool.QueueUserWorkItem(s => updateStep.StartUpdateStep(curParam, HardwareUpdateResultCallBack));
            // When this runs on the form's thread, ShowDialog returns only when the dialog closes.
            // The terminal handler closes the dialog and sets lockerUpdate while handling the same
            // message, so the wait below then passes at once. When this runs on another thread,
            // the dialog opens through BeginInvoke and the wait does the blocking.
            ProcessFrmShow(ShowType.Open, StartUpdate);

            // Blocks the calling thread until one of the terminal step handlers (Complete, Fail,
            // Mismatching, the error steps) sets lockerUpdate. The wait has no timeout, so a
            // worker that never reports a terminal step leaves this call blocked.
            lockerUpdate.WaitOne();

            // The terminal handler has normally closed the dialog already. This covers the case
            // where the dialog is still open when the wait ends.
            CloseProcessForm();

            // result holds the last StepResultType reported to HardwareUpdateResultCallBack. It is
            // read only after the wait returns, so success means the final reported step was
            // Complete.
            if (result == StepResultType.Complete)
                isSuccess = true;
            // The global flag is cleared only after result has been read, so it stays set while
            // the result is being judged.
            QuateRel.Global.IsNCPUpdate = false;
            return isSuccess;
        }
        /// <summary>
        /// This is the callback through which the update step asks for its target address. It
        /// copies the port name and curScanBdPosListForNCP into args.ScannerInfo and always returns
        /// true. The caller must have set curScanBdPosListForNCP to the card being processed.
        /// </summary>
        public bool SelectDeviceAddrEvent(object sender, SelectIndexEventArgs args)
        {
            SystemLogCtrl.Info("SelectDeviceAddrEvent：************************************* 接收卡地址选择 ");
            SystemLogCtrl.Info("SelectDeviceAddrEvent：curScanBdPosListForNCP = " + Nova.LCT.GigabitSystem.SystemConfig.JSONHelper.ToJson(curScanBdPosListForNCP) + " ");
            args.ScannerInfo.PortName = _portName;
            // The casts cut off the -1 "unset" markers. -1 becomes 255 as a byte and 65535 as a
            // ushort, which are the broadcast values the log lines describe.
            args.ScannerInfo.SenderAddr = (byte)curScanBdPosListForNCP.SenderIndex;
            args.ScannerInfo.PortAddr = (byte)curScanBdPosListForNCP.PortIndex;
            args.ScannerInfo.ScanBoardAddr = (ushort)curScanBdPosListForNCP.ScanBdIndex;
            SystemLogCtrl.Info("SelectDeviceAddrEvent：固化的地址(广播255&65535)：args.ScannerInfo = " + Nova.LCT.GigabitSystem.SystemConfig.JSONHelper.ToJson(args.ScannerInfo) + " ");
            // This position is built from the byte and ushort values, so a -1 marker shows up here
            // as 255 or 65535, not as -1.
            ScanBoardPosition ncpSendAddrSingle = new ScanBoardPosition() { SenderIndex = args.ScannerInfo.SenderAddr, PortIndex = args.ScannerInfo.PortAddr, ScanBdIndex = args.ScannerInfo.ScanBoardAddr };
            SystemLogCtrl.Info("SelectDeviceAddrEvent：NCP发送地址(广播 -1)：ncpSendAddrSingle = " + Nova.LCT.GigabitSystem.SystemConfig.JSONHelper.ToJson(ncpSendAddrSingle) + " ");
            // ncpOptType is readonly and always NCPBinSend, so the first operand is always true.
            // Any broadcast part in the address then triggers the full address query and config
            // send.
            if (ncpOptType == NcpFileModel.NcpOptType.NCPBinSend || (ncpOptType == NcpFileModel.NcpOptType.ArgsAdjust && ArgsAdjustNeedCheckFree))
            {
                // This is true when the sender or the port is a broadcast address, or when the
                // scan board is the broadcast address. In other words, it applies to anything
                // except a fully specific card.
                if (!(args.ScannerInfo.SenderAddr != SystemAddress.SENDER_BROADCAST_ADDRESS
                   && args.ScannerInfo.PortAddr != SystemAddress.PORT_BROADCAST_ADDRESS)
                   || args.ScannerInfo.ScanBoardAddr == SystemAddress.SCANBOARD_BROADCAST_ADDRESS)
                {
                    NCPFileHelper.GetScannerAddrAllAndSendConfigArray(false, _serverProxy, _portName, ncpSendAddrSingle, null, true);
                }
            }

            return true;
        }
        /// <summary>
        /// The send runs on a task and the result is collected in the continuation. The calling
        /// thread opens the modal dialog and then waits on lockerUpdate. This method does not read
        /// curScanBdPosListForNCP, so its callers need not set it.
        /// </summary>
        public bool SendBinFile(int index, ScanBoardPosition curScanBdPosListForNCP, byte[] array)
        {
            SystemLogCtrl.Info("开始下发bin");
            SystemLogCtrl.Info(string.Format("【箱体】SendNCPBinFileToScannerForeach：【{0}】 ************************************* 下发箱体Bin文件 ", index));
            bool sendResult = false;
            Task.Factory.StartNew(() =>
            {
                // The one-second pause comes before the send on the worker thread. This lets the
                // progress dialog open before the first frame goes out.
                Thread.Sleep(1000);
                return NCPFileHelper.ScannerBinFileSend(false, _serverProxy, _portName, curScanBdPosListForNCP, array);
            })
                .ContinueWith(res =>
                {
                    // A send that throws counts as failed, so the dialog still closes and
                    // lockerUpdate is still set.
                    sendResult = !res.IsFaulted && res.Result;
                    CloseProcessForm();

                    // Setting the event here releases the WaitOne below. The same event also ends
                    // ProgramUpdate, so a bin send and a firmware update must not run at the same
                    // time on one helper.
                    this.lockerUpdate.Set();
                });
            // The dialog opens after the task has started. The one-second sleep inside the task
            // gives the dialog time to appear before the continuation closes it.
            ProcessFrmShow(ShowType.Open, SendingScannerParams);
            // The modal dialog opened just above returns only when CloseProcessForm disposes it.
            // After that, this wait makes sure sendResult has been written before it is read.
            this.lockerUpdate.WaitOne();

            if (!sendResult)
                return false;
            return true;
        }

        /// <summary>
        /// 模式文件下发
        /// </summary>
        /// <param name="modeBinFilePath"></param>
        /// <param name="index"></param>
        /// <param name="curScanBdPosListForNCP"></param>
        /// <returns></returns>
        private bool SendModeFile(string modeBinFilePath,int index, ScanBoardPosition curScanBdPosListForNCP)
        {
            // The mode file is read once per card on the calling thread before the task starts.
            byte[] array = CommonHelper.ReadBinFromFile(modeBinFilePath);
            SystemLogCtrl.Info(string.Format("【多模式】ChangeModelForeach：【{0}】 多模式发送 ", index));
            bool sendResult = false;
            Task.Factory.StartNew(() =>
            {
                // SelectDeviceAddrEvent fills this fresh ScannerInfo from curScanBdPosListForNCP.
                // SendNCPModeFile sets that field to the same item it passes here as
                // curScanBdPosListForNCP.
                SelectIndexEventArgs args = new SelectIndexEventArgs();
                args.ScannerInfo = new ScannerInfo();
                args.DeviceTypes = DeviceTypes.Scanner;
                // SelectDeviceAddrEvent always returns true, so this early exit is never taken. It
                // still may trigger GetScannerAddrAllAndSendConfigArray for broadcast addresses.
                if (!SelectDeviceAddrEvent(null, args))
                {
                    CloseProcessForm();
                    return false;
                }

                Thread.Sleep(1000);
                return NCPFileHelper.ScannerBinFileSend(true,_serverProxy, _portName, curScanBdPosListForNCP, array);
            })
   .ContinueWith(res =>
   {
       sendResult = !res.IsFaulted && res.Result;
       CloseProcessForm();

       this.lockerUpdate.Set();
   });

            // The wait pattern is the same as in SendBinFile: the dialog closes in the
            // continuation, and lockerUpdate is set there too.
            ProcessFrmShow(ShowType.Open, SendingScannerParams);
            this.lockerUpdate.WaitOne();
            if (!sendResult)
                return false;
            return true;
        }

        /// <summary>
        /// 出厂固化
        /// </summary>
        /// <param name="curScanBdPosListForNCP"></param>
        /// <returns></returns>
        private bool SendFactorySolidify(ScanBoardPosition curScanBdPosListForNCP)
        {
            bool sendResult = false;
            Task.Factory.StartNew(() =>
            {
                SelectIndexEventArgs args = new SelectIndexEventArgs();
                args.ScannerInfo = new ScannerInfo();
                args.DeviceTypes = DeviceTypes.Scanner;
                if (!SelectDeviceAddrEvent(null, args))
                {
                    CloseProcessForm();
                    return false;
                }

                Thread.Sleep(1000);
                return NcpArgsAdjustHelper.ScannerFactSolidSend(_serverProxy, _portName, curScanBdPosListForNCP);
            })
                    .ContinueWith(res =>
                    {
                        sendResult = !res.IsFaulted && res.Result;
                        CloseProcessForm();

                        this.lockerUpdate.Set();
                    });

            ProcessFrmShow(ShowType.Open, SendingScannerParams);
            this.lockerUpdate.WaitOne();
            if (!sendResult)
                return false;
            return true;
        }

        /// <summary>
        /// 参数调整
        /// </summary>
        /// <param name="index"></param>
        /// <param name="argsAdjustInfoList"></param>
        /// <param name="curScanBdPosListForNCP"></param>
        /// <returns></returns>
        private bool SendArgsAdjustPara(int index, List<NcpArgsAdjustModel> argsAdjustInfoList, ScanBoardPosition curScanBdPosListForNCP)
        {
            SystemLogCtrl.Info(string.Format("【参数调整下发】SendArgsAdjustToScannerForeach：【{0}】参数调整下发", index));

            // The free check applies only when more than one register write is queued. Once set,
            // the flag is never cleared for the life of this helper.
            if (argsAdjustInfoList != null && argsAdjustInfoList.Count > 1)
            {
                // GetAdjustPara produces more than one entry whenever rotation is on, because
                // rotation alone adds three writes. Light alone adds one entry and leaves the flag
                // unchanged.
                ArgsAdjustNeedCheckFree = true;
            }

            bool sendResult = false;
            Task.Factory.StartNew(() =>
            {
                //参数调整大小屏调整//接收卡参数调整
                SelectIndexEventArgs args = new SelectIndexEventArgs();
                args.ScannerInfo = new ScannerInfo();
                args.DeviceTypes = DeviceTypes.Scanner;
                // The address resolution happens inside the task, before the one-second pause and
                // the register send.
                if (!SelectDeviceAddrEvent(null, args))
                {
                    CloseProcessForm();
                    return false;
                }

                Thread.Sleep(1000);
                return NcpArgsAdjustHelper.ScannerArgsAdjustSend(_serverProxy, _portName, curScanBdPosListForNCP, argsAdjustInfoList);
            })
                    .ContinueWith(res =>
                    {
                        sendResult = !res.IsFaulted && res.Result;
                        CloseProcessForm();
                    });

            ProcessFrmShow(ShowType.Open, SendingScannerParams);
            // Unlike the other send methods, this one does not wait on lockerUpdate. sendResult is
            // still false when it is read here unless the task has already finished, and the
            // continuation never sets the event.
            if (!sendResult)
                return false;
            return true;
        }

        /// <summary>
        /// Reads the bin once and sends it to each position in list order, stopping at the first
        /// failure, so the positions after it are not sent. An empty list returns true. Any
        /// exception is logged and returns false.
        /// </summary>
        public bool SendIntelligentNCPBinFileToScanner(List<ScanBoardPosition> scanBdPosListForNCP, string binFilePath)
        {
            try
            {
                byte[] array = CommonHelper.ReadBinFromFile(binFilePath);
                SystemLogCtrl.Info("【箱体】SendNCPBinFileToScanner：按选择地址，循环下发 START ");
                foreach (ScanBoardPosition item in scanBdPosListForNCP)
                {
                    SystemLogCtrl.Info("【箱体】SendNCPBinFileToScanner：按选择地址，循环下发 : " + Nova.LCT.GigabitSystem.SystemConfig.JSONHelper.ToJson(item) + " ");
                    // This path does not set curScanBdPosListForNCP, because SendBinFile never
                    // calls SelectDeviceAddrEvent.
                    if (!SendNCPFileToHWForeach(scanBdPosListForNCP.IndexOf(item), array, item))
                    {
                        SystemLogCtrl.Info(string.Format("{0}-{1}-{2}下发失败 ", item.SenderIndex, item.PortIndex, item.ScanBdIndex
                                            ));
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error($"发送NCP失败 Error:{ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// Wraps SendBinFile and adds a failure log line with the sender, port and card indices.
        /// </summary>
        private bool SendNCPFileToHWForeach(int index, byte[] array, ScanBoardPosition curScanBdPosListForNCP)
        {
            if (!SendBinFile(index, curScanBdPosListForNCP, array))
            {
                SystemLogCtrl.Info(string.Format("{0}-{1}-{2}下发bin失败 ", curScanBdPosListForNCP.SenderIndex, curScanBdPosListForNCP.PortIndex, curScanBdPosListForNCP.ScanBdIndex
                                        ));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The package is parsed once. Then each card gets a firmware update followed by the
        /// cabinet bin, in list order. The first failing card ends the loop, and cards that already
        /// completed stay updated. An empty list returns true once the parse has succeeded.
        /// </summary>
        public bool SendAllNCPBinFileToScanner(List<ScanBoardPosition> scanBdPosListForNCP, NcpFileModel.NCPFileModel_Cabinet curCabinetInfo)
        {
            try
            {
                List<HWFileInfo> fileInfoList;
                byte[] array;
                // A missing package config, a missing file list or an empty bin aborts before any
                // card is touched.
                if (!ParseFile(curCabinetInfo, out fileInfoList, out array))
                {
                    SystemLogCtrl.Info("程序升级或bin数据解析失败");
                    return false;
                }

                var success = true;
                foreach (ScanBoardPosition item in scanBdPosListForNCP)
                {
                    // SelectDeviceAddrEvent reads this field during ProgramUpdate, so it must be
                    // assigned before each card's update starts.
                    curScanBdPosListForNCP = item;
                    SystemLogCtrl.Info("【箱体】SendNCPBinFileToScanner：按选择地址，循环下发 : " + Nova.LCT.GigabitSystem.SystemConfig.JSONHelper.ToJson(item) + " ");
                    // IndexOf returns the first match. If the list holds the same position twice,
                    // both entries get the same index in logs and in the progress prefix.
                    if (!SendNCPBinFileToScannerForeach(scanBdPosListForNCP.IndexOf(item), array, item, curCabinetInfo))
                    {
                        SystemLogCtrl.Info(string.Format("{0}-{1}-{2}下发失败 ", item.SenderIndex, item.PortIndex, item.ScanBdIndex
                                            ));
                        return false;
                    }
                }
                return success;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error($"发送NCP失败 Error:{ex.ToString()}");
                return false;
            }
        }

        private bool SendNCPBinFileToScannerForeach(int index, byte[] array, ScanBoardPosition curScanBdPosListForNCP, NcpFileModel.NCPFileModel_Cabinet curCabinetInfo)
        {
            // ProgramUpdate blocks until a terminal step. Only Complete lets the bin send go
            // ahead.
            if (!ProgramUpdate(curCabinetInfo, index))
            {
                SystemLogCtrl.Info("发送NCP失败 原因是程序升级失败了");
                return false;
            }
            // Short pause between the firmware update finishing and the cabinet bin send to the
            // same card.
            System.Threading.Thread.Sleep(100);
            return SendNCPFileToHWForeach(index, array, curScanBdPosListForNCP);
        }
        #endregion

        #region 发送前校验Ncp文件和设备版本是否匹配

        #region 根据型号匹配参数调整帧

        /// <summary>
        /// Adds nothing unless IsRotate is set. When it is set, three writes are appended in a
        /// fixed order: the rotation code, then the packed width and height, then a final write
        /// with a 20000 waitTimelong.
        /// </summary>
        private void MakeArgsAdjustInfoList_AngleRotate(LCTServerMessageProxy serverProxy, string portName, 
            List<ILEDDisplayInfo> ledDisplayInfo,List<ScanBoardPosition> scanBdPosListForNCP,
            AdjustParamter adjustParamter,ScanBoardProperty scanBoardProperty, ref List<NcpArgsAdjustModel> argsAdjustInfoList)
        {
            if(adjustParamter.IsRotate)
            {
                // The size comes from a live card read. If no card resolves or the read fails, the
                // passed-in scanBoardProperty is used unchanged.
                var curScanBoardProperty = GetScanBoardProperty(serverProxy, portName, ledDisplayInfo, scanBdPosListForNCP, scanBoardProperty);
                int curWidth = curScanBoardProperty.Width;
                int curHeight = curScanBoardProperty.Height;
                // Width and height are packed little-endian in 16 bits each. For example, width
                // 320 and height 256 give 40 01 00 01.
                byte[] widthData = new byte[4]
                {
                    (byte)(curWidth),
                    (byte)(curWidth>>8),
                    (byte)(curHeight),
                    (byte)(curHeight>>8)
                };
                //旋转值
                byte[] rotaryAngle = new byte[1];
                // Angles are encoded as 90→1, 180→2 and 270→3. Any other value, 0 included, sends
                // 0.
                switch (adjustParamter.RatateValue)
                {
                    case 90:
                        rotaryAngle[0] = 0x01;
                        break;
                    case 180:
                        rotaryAngle[0] = 0x02;
                        break;
                    case 270:
                        rotaryAngle[0] = 0x03;
                        break;
                    default:
                        rotaryAngle[0] = 0x00;
                        break;
                }
                // The rotation write goes first, then the size write, and the final write is
                // appended after both.
                argsAdjustInfoList.Add(new NcpArgsAdjustModel()
                {
                    registerAddress = 0x0200009B,
                    registerData = rotaryAngle
                });
                argsAdjustInfoList.Add(new NcpArgsAdjustModel()
                {
                    registerAddress = 0x02000017,
                    registerData = widthData
                });
                //最后加一条让接收卡配置生效
                argsAdjustInfoList.Add(new NcpArgsAdjustModel()
                {
                    registerAddress = 0x1000012,
                    registerData = new byte[1]
                    {
                        01
                    },
                    waitTimelong = 20000
                });

            }
        }
        /// <summary>
        /// Adds a single write only when IsOpenLight is set. OpenOrClose chooses between the two
        /// byte values.
        /// </summary>
        private void MakeArgsAdjustInfoList_ScannerLight(AdjustParamter adjustParamter,ref List<NcpArgsAdjustModel> argsAdjustInfoList)
        {
            //点亮//熄灭接收卡
            if(adjustParamter.IsOpenLight)
            {
                byte[] curIsLight = new byte[1];
                if (adjustParamter.OpenOrClose)
                {
                    // 0xff turns the cards on and 0xfe turns them off.
                    curIsLight[0] = 0xff;
                }
                else
                {
                    curIsLight[0] = 0xfe;
                }
                argsAdjustInfoList.Add(new NcpArgsAdjustModel()
                {
                    registerAddress = 0x2000099,
                    registerData = curIsLight
                });
            }
        }
        /// <summary>
        /// 获取扫描卡实时宽高
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="portName"></param>
        /// <param name="ledDisplayInfo"></param>
        /// <param name="scanBdPosListForNCP"></param>
        /// <param name="scanBoardProperty"></param>
        /// <returns></returns>
        private ScanBoardProperty GetScanBoardProperty(LCTServerMessageProxy serverProxy, string portName, List<ILEDDisplayInfo> ledDisplayInfo, List<ScanBoardPosition> scanBdPosListForNCP
            , ScanBoardProperty scanBoardProperty)
        {
            var _scanBoardProperty = scanBoardProperty;
            // A card is read only when GetEffectiveInfo resolves a position. Otherwise the
            // passed-in property is returned.
            if (GetEffectiveInfo(serverProxy, portName, ledDisplayInfo, scanBdPosListForNCP, out var boardPosition))
            {
                var result = false;
                byte[] workAddr = null;
                var _locker = new AutoResetEvent(false);
                // Reads 512 bytes at 0x0200 0x0000 from the chosen card, with a 1000 setting
                // passed to the request. The wait below allows 1500 ms.
                PackageRequestReadData curPackageRequestRead = new PackageRequestReadData(portName, 0xfe, (byte)boardPosition.SenderIndex, 1, (byte)boardPosition.PortIndex, (ushort)boardPosition.ScanBdIndex, 0x0200, 0x0000, 0, 1000, "", 512
                            , null, (object sender, CompletePackageRequestEventArgs request) =>
                            {
                                PackageRequestReadData answer = request.Request as PackageRequestReadData;
                                CommResults commResult = request.Request.CommResult;
                                if (commResult == CommResults.Read && answer.PackResult == PackageResults.Success && answer.AckCode == 0)
                                {
                                    workAddr = new byte[512];
                                    Array.Copy(answer.Data, 0, workAddr, 0, 512);
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }

                                _locker.Set();
                            });

                // The reply arrives through the completion callback on another thread. The
                // callback sets result and workAddr before it sets _locker.
                serverProxy.SendRequestReadData(curPackageRequestRead);

                // A timeout makes the result false whatever the callback later writes. A reply
                // that is not a successful read with AckCode 0 also gives false.
                result = _locker.WaitOne(1500, false) && result;
                if (result)
                {
                    // A new property is built from the 512 bytes only on success, so the caller's
                    // object is never modified.
                    _scanBoardProperty = new ScanBoardProperty();
                    _scanBoardProperty.FromArray(workAddr);
                }
            }
            else
            {
                SystemLogCtrl.Info("GetEffectiveInfo:未获取到有效接收卡");
            }
            return _scanBoardProperty;
        }

        /// <summary>
        /// 判断当前点击的设备是否有效
        /// </summary>
        /// <param name="boardPosition"></param>
        /// <returns></returns>
        private bool GetEffectiveInfo(LCTServerMessageProxy serverProxy, string portName, List<ILEDDisplayInfo> ledDisplayInfoList, List<ScanBoardPosition> scanBdPosListForNCP,out ScanBoardPosition boardPosition) 
        {
            boardPosition = default(ScanBoardPosition);
            // A null or empty list gives false, and GetScanBoardProperty then falls back to the
            // passed property.
            if (scanBdPosListForNCP == null || scanBdPosListForNCP.Count == 0)
            {
                return false;
            }
           
            foreach (ScanBoardPosition pos in scanBdPosListForNCP)
            {
                // A broadcast sender resolves to the first live card found through any display. A
                // broadcast port resolves to a live card on a display whose first board is on that
                // sender.
                if (pos.SenderIndex == SystemAddress.SENDER_BROADCAST_ADDRESS)
                {
                    foreach (ILEDDisplayInfo ledDisplayInfo in ledDisplayInfoList)
                    {
                        // A null result moves on to the next display. The first display with a
                        // live card fixes the position and also stores it in
                        // NCPFileHelper.BoardPosition_sendr.
                        var packInfo = NCPFileHelper.GetAliveScan(serverProxy, portName, ledDisplayInfo);
                        if (packInfo != null)
                        {
                            boardPosition.SenderIndex = packInfo.Sender;
                            boardPosition.PortIndex = packInfo.Port;
                            boardPosition.ScanBdIndex = packInfo.Scanner;
                            NCPFileHelper.BoardPosition_sendr = boardPosition;
                            return true;
                        }
                    }
                }
                else if (pos.PortIndex == SystemAddress.PORT_BROADCAST_ADDRESS)
                {
                    foreach (ILEDDisplayInfo ledDisplayInfo in ledDisplayInfoList)
                    {
                        ledDisplayInfo.GetFirstScanBoardInList(out ScanBoardRegionInfo sbRegionInfoFirst);
                        // Only displays whose first scan board sits on this entry's sender are
                        // searched. The position found is also stored in
                        // NCPFileHelper.BoardPosition_port.
                        if (pos.SenderIndex == sbRegionInfoFirst.SenderIndex)
                        {
                            var packInfo = NCPFileHelper.GetAliveScan(serverProxy, portName, ledDisplayInfo);
                            if (packInfo != null)
                            {
                                boardPosition.SenderIndex = packInfo.Sender;
                                boardPosition.PortIndex = packInfo.Port;
                                boardPosition.ScanBdIndex = packInfo.Scanner;
                                NCPFileHelper.BoardPosition_port = boardPosition;
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // A specific port with a broadcast card resolves to card 0 on that port. A
                    // fully specific address is used as it is.
                    if (pos.ScanBdIndex == SystemAddress.SCANBOARD_BROADCAST_ADDRESS)
                    {
                        boardPosition = pos;
                        boardPosition.ScanBdIndex = 0;
                        return true;
                    }
                    else
                    {
                        boardPosition = pos;
                        return true;
                    }
                }
            }
            // The method returns as soon as the first list entry gives a position. Later entries
            // are examined only while earlier ones find no live card.
            return false;
        }
        /// <summary>
        /// 获取参数调整信息列表
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="portName"></param>
        /// <param name="ledDisplayInfo"></param>
        /// <param name="adjustParamter"></param>
        /// <param name="scanBdPosListForNCP"></param>
        /// <param name="argsAdjustInfoList"></param>
        public void GetAdjustPara(LCTServerMessageProxy serverProxy, string portName, List<ILEDDisplayInfo> ledDisplayInfo, AdjustParamter adjustParamter,
            List<ScanBoardPosition> scanBdPosListForNCP, ScanBoardProperty ScanBoardProperty, out List<NcpArgsAdjustModel> argsAdjustInfoList)
        {
            //根据类型匹配参数调整指令
            argsAdjustInfoList = new List<NcpArgsAdjustModel>();
            // Rotation entries come before the light entry. With rotation and light both on, the
            // list holds four writes, and with light alone it holds one.
            MakeArgsAdjustInfoList_AngleRotate(serverProxy, portName, ledDisplayInfo ,scanBdPosListForNCP,adjustParamter, ScanBoardProperty, ref argsAdjustInfoList);
            MakeArgsAdjustInfoList_ScannerLight(adjustParamter, ref argsAdjustInfoList);
        }

        #endregion
        /// <summary>
        /// Sends the same write list to every position in order and stops at the first failure. An
        /// empty list of positions returns true.
        /// </summary>
        public bool SendArgsAdjustToScanner(List<ScanBoardPosition> scanBdPosListForNCP, List<NcpArgsAdjustModel> argsAdjustInfoList)
        {
            try
            {
                foreach (ScanBoardPosition item in scanBdPosListForNCP)
                {
                    // SelectDeviceAddrEvent reads this field, so it must be the item being sent.
                    curScanBdPosListForNCP = item;
                    SystemLogCtrl.Info("【参数调整下发】SendArgsAdjustToScanner：按选择地址，循环下发 : " + Nova.LCT.GigabitSystem.SystemConfig.JSONHelper.ToJson(item) + " ");
                    if (!SendArgsAdjustPara(scanBdPosListForNCP.IndexOf(item), argsAdjustInfoList, item))
                    {
                        SystemLogCtrl.Info(string.Format("{0}-{1}-{2}下发失败 ", item.SenderIndex, item.PortIndex, item.ScanBdIndex
                                            ));
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error($"参数调整失败 Error:{ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// Sends the mode file at curModeFilePath to each position in order. The file is read again
        /// for every card, and the first failed card ends the loop.
        /// </summary>
        public bool SendNCPModeFile(List<ScanBoardPosition> scanBdPosListForNCP, string curModeFilePath)
        {
            try
            {
                foreach (ScanBoardPosition item in scanBdPosListForNCP)
                {
                    // SelectDeviceAddrEvent reads this field, so it must be the item being sent.
                    curScanBdPosListForNCP = item;
                    SystemLogCtrl.Info("【模式下发】SendArgsAdjustToScanner：按选择地址，循环下发 : " + Nova.LCT.GigabitSystem.SystemConfig.JSONHelper.ToJson(item) + " ");
                    if (!SendModeFile(curModeFilePath,scanBdPosListForNCP.IndexOf(item), item))
                    {
                        SystemLogCtrl.Info(string.Format("{0}-{1}-{2}下发失败 ", item.SenderIndex, item.PortIndex, item.ScanBdIndex
                                            ));
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error($"模式下发失败 Error:{ex.ToString()}");
                return false;
            }
        }

        #region 查询旧接口
        private bool SenderAllSend(List<VersionItem> ncpVersion, out bool CompareRes)
        {
            // The sender count comes from the proxy's equipment table for this port. If the port
            // has no entry there, the lookup throws.
            int sendIndex = _serverProxy.EquipmentTable[_portName].EquipTypeCount;
            CompareRes = false;
            for (int i = 0; i < sendIndex; i++)
            {
                // The first sender that fails ends the scan. CompareRes then holds the value from
                // the check that stopped it. With zero senders the method returns true while
                // CompareRes stays false.
                if (!SenderBroadcast(ncpVersion, i, out CompareRes))
                {
                    return false;
                }
            }
            return true;
        }

        private bool SenderBroadcast(List<VersionItem> ncpVersion, int senderIndex, out bool CompareRes)
        {
            // Only ports whose link flag is true are scanned. A link query that times out gives an
            // empty list, so no ports are scanned and the method returns true.
            List<bool> senderLink = GetSenderLink(senderIndex);
            CompareRes = false;
            for (int i = 0; i < senderLink.Count; i++)
            {
                if (senderLink[i])
                {
                    if (!PortBroadcast(ncpVersion, senderIndex, i, 0, out CompareRes))
                    {
                        if (!CompareRes)
                        {
                            return false;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private bool PortBroadcast(List<VersionItem> ncpVersion, int senderIndex, int portIndex, int scanBdIndex, out bool CompareRes)
        {
            int count = 0;
            CompareRes = false;
            // The link state is queried again for each port, and a sender with no linked port at
            // all fails at once.
            List<bool> _portIndexLink = GetSenderLink(senderIndex);
            if (_portIndexLink.IndexOf(true, 0) < 0)
            {
                SystemLogCtrl.Info($"发送卡{senderIndex}无Link");
                return false;
            }
            // A port index beyond the end of the link list skips this check.
            if (_portIndexLink.Count > portIndex && !_portIndexLink[portIndex])
            {
                SystemLogCtrl.Info($"网口{portIndex}无link");
                return false;
            }
            // Scanning stops at the second failed read on the port, which need not be consecutive
            // with the first. It then reports CompareRes true, which overwrites the comparison of
            // the last card read.
            for (int j = scanBdIndex; j < 65535; j++)
            {
                if (!SingleScanboard(ncpVersion, senderIndex, portIndex, j, out CompareRes))
                {
                    count++;
                    if (count > 1)
                    {
                        CompareRes = true;
                        break;
                    }
                }
                else
                {
                    // Stops at the first card that reads back but does not match the package
                    // versions.
                    if (!CompareRes)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        private bool SingleScanboard(List<VersionItem> ncpVersion, int senderIndex, int portIndex, int scanBdIndex, out bool CompareRes)
        {
            //查询接收卡版本信息
            CompareRes = false;
            bool isRead = false;
            // The card must return both an FPGA block and an MCU block of the right size to count
            // as read.
            if (!GetScanboardVersion(senderIndex, portIndex, scanBdIndex, out List<VersionItem> scanboardVersion))
            {
                SystemLogCtrl.Info($"接收卡位置 {senderIndex}-{portIndex}-{scanBdIndex}-回读false");
                return false;
            }
            isRead = true;
            // The return value says whether the card answered, and CompareRes says whether it
            // matched, so callers check both values.
            CompareRes = CompareVersion(ncpVersion, scanboardVersion);
            SystemLogCtrl.Info($"接收卡位置 {senderIndex}-{portIndex}-{scanBdIndex}-compare({CompareRes})");
            return isRead;
        }

        private List<bool> GetSenderLink(int sendindex)
        {
            // A new accessor is created for every call, and each call makes a fresh link query
            // with up to one second of waiting.
            SenderPortLinkStatusAccessor curSenderPortLinkStatusAccessor = new SenderPortLinkStatusAccessor(_serverProxy);
            List<bool> portIndexLink = new List<bool>();
            AutoResetEvent locker = new AutoResetEvent(false);
            curSenderPortLinkStatusAccessor.GetSenderPortLinkStateByComSenderIndex(_portName, sendindex, (curSenderPortStatus) =>
            {
                foreach (SenderPortStatus senderPort in curSenderPortStatus)
                {
                    // Only the last SenderPortStatus is kept. If the callback does not arrive
                    // within a second, an empty list is returned, meaning no links.
                    portIndexLink = senderPort.LinkList;
                    locker.Set();
                }

            });
            // The wait result is ignored, so a late callback can still replace portIndexLink after
            // this method has returned the earlier list.
            locker.WaitOne(1000);
            return portIndexLink;
        }

        public bool GetNcpFileVersion(string filePath, out List<VersionItem> versionList)
        {
            DataPackage curDataPackage = new DataPackage();
            // The list is created before parsing, so on failure the caller gets an empty list
            // rather than null.
            versionList = new List<VersionItem>();
            string fileName_CBI = HardwareFileHandle.GetHardwareConfigFilePath(filePath);
            if (!HardwareFileHandle.ParamDeSerializedXmlFromFile(fileName_CBI, ref curDataPackage))
                return false;
            for (int i = 0; i < curDataPackage.FileConfigInfoList.Count; i++)
            {
                // Labels are compared exactly, so only entries labelled "MCU" or "FPGA" are
                // collected. A package with none still returns true, and CompareVersion then fails
                // because the count is 0.
                if (curDataPackage.FileConfigInfoList[i].FileLabel == "MCU" || curDataPackage.FileConfigInfoList[i].FileLabel == "FPGA")
                {
                    VersionItem versionItem = new VersionItem();
                    versionItem.VersionName = curDataPackage.FileConfigInfoList[i].Version;
                    versionItem.Remark = curDataPackage.FileConfigInfoList[i].Remark;
                    versionItem.VersionType = curDataPackage.FileConfigInfoList[i].FileLabel == "MCU" ? EVersionType.MCU : EVersionType.FPGA;
                    versionList.Add(versionItem);
                }
            }
            return true;
        }
        /// <summary>
        /// Each entry is routed by which of its parts are broadcast: everything, the port and card,
        /// or only the card. Every other combination, including a broadcast sender with a specific
        /// port, is read as a single card. The loop breaks at the first entry that fails, and the
        /// answer is the CompareRes left by the last check. An empty list returns false.
        /// </summary>
        public bool CompareVerScBd(List<ScanBoardPosition> scanBdPosListForNCP, List<VersionItem> ncpVersion)
        {
            bool CompareRes = false;

            foreach (ScanBoardPosition item in scanBdPosListForNCP)
            {
                if (item.SenderIndex == SystemAddress.SENDER_BROADCAST_ADDRESS && item.PortIndex == SystemAddress.PORT_BROADCAST_ADDRESS && item.ScanBdIndex == SystemAddress.SCANBOARD_BROADCAST_ADDRESS)
                {
                    if (!SenderAllSend(ncpVersion, out CompareRes))
                    {
                        break;
                    }
                }
                else if (item.SenderIndex != SystemAddress.SENDER_BROADCAST_ADDRESS && item.PortIndex == SystemAddress.PORT_BROADCAST_ADDRESS && item.ScanBdIndex == SystemAddress.SCANBOARD_BROADCAST_ADDRESS)
                {
                    if (!SenderBroadcast(ncpVersion, item.SenderIndex, out CompareRes))
                    {
                        break;
                    }
                }
                else if ((item.SenderIndex != SystemAddress.SENDER_BROADCAST_ADDRESS && item.PortIndex != SystemAddress.PORT_BROADCAST_ADDRESS && item.ScanBdIndex == SystemAddress.SCANBOARD_BROADCAST_ADDRESS))
                {
                    if (!PortBroadcast(ncpVersion, item.SenderIndex, item.PortIndex, 0, out CompareRes))
                    {
                        break;
                    }
                }
                else
                {
                    if (!SingleScanboard(ncpVersion, item.SenderIndex, item.PortIndex, item.ScanBdIndex, out CompareRes))
                    {
                        break;
                    }
                }
            }
            if (!CompareRes)
            {
                return false;
            }
            return true;
        }
        private bool GetScanboardVersion(int senderIndex, int portIndex, int scanBdIndex, out List<VersionItem> versionList)
        {
            versionList = new List<VersionItem>();
            // The FPGA block is read first. If it fails, the MCU block is never read, so a
            // successful list always holds the FPGA item followed by the MCU item.
            byte[] by = SendReadScander_FPGAProgramInfo(senderIndex, portIndex, scanBdIndex, (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_FPGAProgramInfoAddr, "ScanBoardFPGA", Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_FPGAProgramInfoOccupancy);

            if (!ParseScanderInfo(senderIndex, portIndex, scanBdIndex, by, EVersionType.FPGA, out VersionItem fpgaItem))
            {
                return false;
            }
            else
            {
                versionList.Add(fpgaItem);
            }

            byte[] bt = SendReadScander_FPGAProgramInfo(senderIndex, portIndex, scanBdIndex, (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_McuProgramInfoAddr, "ScanBoardMCU", Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_McuProgramInfoOccupancy);
            if (!ParseScanderInfo(senderIndex, portIndex, scanBdIndex, bt, EVersionType.MCU, out VersionItem MCUItem))
            {
                return false;
            }
            else
            {
                versionList.Add(MCUItem);
            }
            return true;
        }
        /// <summary>
        /// Reads dataLength bytes at addr from one card, using tag as the request label. It serves
        /// the FPGA, MCU and ID reads alike.
        /// </summary>
        private byte[] SendReadScander_FPGAProgramInfo(int senderIndex, int portIndex, int scanBdIndex, int addr, string tag, int dataLength)
        {
            ScanBoardPosition boardPosition = new ScanBoardPosition() { SenderIndex = senderIndex, PortIndex = portIndex, ScanBdIndex = scanBdIndex };
            return CommonMarsTransportOperate.CommonReceiveCommand(_serverProxy, _portName, DeviceTypes.Scanner, boardPosition, addr, tag, dataLength);
        }
        private bool ParseScanderInfo(int senderIndex, int portIndex, int scanBdIndex, byte[] data, EVersionType eVersionType, out VersionItem versionItem)
        {
            byte[] by = new byte[4];
            versionItem = new VersionItem();
            // A version block must be exactly 256 bytes. The version word sits at offset 4 and the
            // remark text at offsets 8–129.
            if (data != null && data.Length == 256)
            {
                Array.Copy(data, 4, by, 0, by.Length);
                // Names are 1-based text, so sender index 0 is stored as "1".
                versionItem.SendName = (senderIndex + 1).ToString();
                versionItem.NetName = (portIndex + 1).ToString();
                versionItem.ScannerName = (scanBdIndex + 1).ToString();
                versionItem.VersionType = eVersionType;
                versionItem.Remark = Encoding.UTF8.GetString(data, 8, 122).Trim('\0');
                versionItem.VersionName = GetVerInfo(BytesToInt(by));
                versionItem.IsMainVersion = false;
                return true;
            }
            return false;
        }
        public string GetVerInfo(int ver)
        {
            byte[] buff = new byte[4];
            int pow = 0;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 4; i++)
            {
                buff[i] = (byte)(ver >> pow);
                pow += 8;
                if (buff[i] > 0x0f)
                {
                    sb.Append(buff[i].ToString("X2"));
                    sb.Append(".");
                }
                else
                {
                    sb.Append(buff[i].ToString("X1"));
                    sb.Append(".");
                }
            }
            string result = sb.ToString();
            if (result.Length > 0)
            {
                // The loop always appends four dots, so this always removes the trailing one.
                result = result.Remove(result.Length - 1);
            }
            return result;
        }
        /// <summary>
        /// Needs at least four bytes. For example, the bytes 05 1A 00 00 give 0x1A05, which is
        /// 6661.
        /// </summary>
        private int BytesToInt(byte[] bytesData)
        {
            int returnValue = 0;
            for (int i = 0; i < 4; i++)
            {
                // The bytes are read little-endian. A high byte of 0x80 or more makes the int
                // negative, but the shifts in GetVerInfo still recover each byte.
                returnValue += (bytesData[i] << (8 * i));
            }
            return returnValue;
        }

        private bool CompareVersion(List<VersionItem> ncpFile, List<VersionItem> scanboard)
        {
            // A one-item package needs only the matching type to agree in both version and remark.
            // A two-item package needs both MCU and FPGA to match exactly. Any other count fails.
            if (ncpFile.Count == 1)
            {
                VersionItem versionItem = ncpFile[0];
                // With a one-item package, only the card item of the same type is checked. A card
                // that lacks that type fails.
                VersionItem scanboardItem = scanboard.Find(x => x.VersionType == versionItem.VersionType);
                if (scanboardItem == null)
                {
                    return false;
                }
                else
                {
                    return versionItem.VersionName == scanboardItem.VersionName && versionItem.Remark == scanboardItem.Remark;
                }
            }
            else if (ncpFile.Count == 2)
            {
                if (scanboard.Count != 2)
                {
                    return false;
                }
                else
                {
                    // Each package item is tested against each card item on type, version and
                    // remark. Two matching pairs pass, for example the package FPGA against the
                    // card FPGA and the package MCU against the card MCU.
                    int count = 0;
                    for (int i = 0; i < ncpFile.Count; i++)
                        for (int j = 0; j < scanboard.Count; j++)
                        {
                            if ((ncpFile[i].VersionType == scanboard[j].VersionType)
                                && (ncpFile[i].VersionName == scanboard[j].VersionName)
                                && (ncpFile[i].Remark == scanboard[j].Remark))
                            {
                                count++;
                            }
                        }
                    return count == 2;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion
        #endregion

        #region 智能查询接口

        /// <summary>
        /// Shared stop flag for the smart query. SenderAllSendNew resets it only at the start. It
        /// is cleared by an ID mismatch, or by the first full read when IsProgarmUpdate is set, and
        /// every level of the scan checks it before going on.
        /// </summary>
        bool _isReadNext = true;

        /// <summary>
        /// 智能查询Sender以及下一级	IS、Text
        /// </summary>
        /// <returns></returns>
        public bool SenderAllSendNew()
        {
            // Returns the stop flag itself. True means every sender was walked without a stop, and
            // false means an ID mismatch or update mode ended the scan early. A port with no
            // senders returns true.
            _isReadNext = true;
            int sendIndex = _serverProxy.EquipmentTable[_portName].EquipTypeCount;
            for (int i = 0; i < sendIndex; i++)
            {
                if (_isReadNext)
                {
                    // A false result here only happens after the stop flag has been cleared, so
                    // the next iteration's check then returns.
                    if (!SenderBroadcastNew(i))
                    {
                        continue;
                    }
                }
                else
                {
                    return _isReadNext;
                }
            }

            return _isReadNext;
        }

        private bool SenderBroadcastNew(int senderIndex)
        {
            List<bool> senderLink = GetSenderLink(senderIndex);
            for (int i = 0; i < senderLink.Count; i++)
            {
                // The flag is checked before each port, so a stop raised inside one port also
                // skips the remaining ports of this sender.
                if (!_isReadNext)
                {
                    return false;
                }
                if (senderLink[i])
                {
                    if (!PortBroadcastNew(senderIndex, i, 0))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool PortBroadcastNew(int senderIndex, int portIndex, int scanBdIndex)
        {
            int count = 0;
            // As in PortBroadcast, the port scan ends at the second failed read. A card whose ID
            // differs also counts as a failed read, and it stops every later sender and port too.
            for (int j = scanBdIndex; j < 65535; j++)
            {
                if (!_isReadNext)
                {
                    return false;
                }
                // A failed read on one card counts toward the port's limit of two failures. It
                // does not end the sender or the overall scan unless the stop flag has been
                // cleared.
                if (!SingleScanboardNew(senderIndex, portIndex, j))
                {
                    count++;
                    if (count > 1)
                    {
                        break;
                    }
                }
            }
            return true;
        }
        private bool SingleScanboardNew(int senderIndex, int portIndex, int scanBdIndex)
        {

            //旧版查询一次
            if (!GetScanboardVersionNew(senderIndex, portIndex, scanBdIndex))
            {
                SystemLogCtrl.Info($"接收卡位置 {senderIndex}-{portIndex}-{scanBdIndex}-回读false");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取接收卡Id以及FPGA固件版本
        /// </summary>
        /// <param name="senderIndex"></param>
        /// <param name="portIndex"></param>
        /// <param name="scanBdIndex"></param>
        /// <returns></returns>
        private bool GetScanboardVersionNew(int senderIndex, int portIndex, int scanBdIndex)
        {
            ScanBoardPosition _boardPosition = new ScanBoardPosition() { SenderIndex = senderIndex, PortIndex = portIndex, ScanBdIndex = scanBdIndex };
            // Reads the ID bytes at card address 0, using the ID length defined at the top of the
            // class.
            byte[] by = SendReadScander_FPGAProgramInfo(senderIndex, portIndex, scanBdIndex, 0, "ReadScannerIDInfo", _scannIdInfoLen);

            if (by == null || by.Length < _scannIdInfoLen)
            {
                return false;
            }
            // The first two bytes at address 0 form a little-endian ID. Scanning stops entirely at
            // the first card whose ID differs from the ones already seen.
            int id = by[0] | by[1] << 8;
            // The first card that answers sets the reference ID. For example, after 0x1234 has
            // been stored, a card that reads 0x5678 stops the whole query.
            if (_scannerId.Count > 0 && !_scannerId.Contains(id))
            {
                this._isReadNext = false;
                return false;
            }
            // The ID is added again for every card, so the list can hold duplicates.
            _scannerId.Add(id);

            by = CommonMarsTransportOperate.CommonReceiveCommand(_serverProxy, _portName, DeviceTypes.Scanner, _boardPosition
                    , (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_FPGAProgramInfoAddr, "Str_Scander_FPGAEdit", Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_FPGAProgramInfoOccupancy);

            if (by == null || by.Length < Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_FPGAProgramInfoOccupancy)
            {
                return false;
            }

            string fpgaStr = "V" + GetVersion(by);

            by = CommonMarsTransportOperate.CommonReceiveCommand(_serverProxy, _portName, DeviceTypes.Scanner, _boardPosition
                    , (int)Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_McuProgramInfoAddr, "Str_Scander_MCUEdit", Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_McuProgramInfoOccupancy);

            if (by == null || by.Length < Nova.Equipment.Protocol.TGProtocol.AddressMapping.Scanner_McuProgramInfoOccupancy)
            {
                return false;
            }

            string mcuStr = "V" + GetVersion(by);

            _scannVersionInfo.Add(new ReceiveCardList { FpgaVersion = fpgaStr, McuVersion = mcuStr });

            // Only the first card read successfully is recorded. The -1 markers mean the position
            // has not been set yet.
            if (_firstAliveAddr.SenderIndex == -1 || _firstAliveAddr.PortIndex == -1 || _firstAliveAddr.ScanBdIndex == -1)
            {
                _firstAliveAddr.SenderIndex = senderIndex;
                _firstAliveAddr.PortIndex = portIndex;
                _firstAliveAddr.ScanBdIndex = scanBdIndex;
            }

            // For a program update, reading stops after the first card found.
            if (IsProgarmUpdate)
            {
                this._isReadNext = false;
            }
            return true;
        }

        private string GetVersion(byte[] data)
        {
            // Data of 8 bytes or less yields an empty version, so the stored string is just "V".
            if (data == null || data.Length <= 8)
            {
                return "";
            }
            // The word is taken from offset 4, the same place ParseScanderInfo uses. Unlike that
            // method, there is no check that the block is exactly 256 bytes long.
            byte[] by = new byte[4];
            Array.Copy(data, 4, by, 0, by.Length);
            return GetVerInfo(BytesToInt(by));
        }

        #endregion
    }
}
