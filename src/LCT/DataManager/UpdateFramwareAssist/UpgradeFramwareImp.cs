/*
 * Drives a firmware upgrade from a WinForms host form for the device on one port, or for several
 * ports in turn in batch mode. HardwareUpdateProcessor resolves the package folder, fills a shared
 * HWUpdateProcessorParam, starts HardwareUpdateProcessorStep on a thread-pool thread and then
 * opens a modal progress dialog. The worker reports each stage through
 * HardwareUpdateResultCallBack. That method moves the call onto the host form's thread and
 * dispatches it by StepResultType through a table built in the constructor. Stage handlers either
 * change the progress text or end the run: they close the dialog, show a message, raise
 * EndUpdateProgramEvent and clean up the temporary hardware directory. In batch mode, Complete and
 * Fail instead restart the same step object for the next unfinished port.
 */
using LCT.Config;
using LCT.Controls.CommonForm;
using LCT.DataManager;
using LCT.Utils.Enumerate;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using Nova.LCT.GigabitSystem.ProtocolForCIE;
using Nova.LCT.Message.Client;
using Nova.LCT.Message.Common;
using QuateRel.UI;
using Nova.Lct.Global.UI;
using Nova.Resource.Language;
using Nova.Windows.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace LCT.DataManager.UpdateFramwareAssist
{
    public class UpgradeFramwareImp
    {
        #region 属性

        /// <summary>
        /// Language file name, used here to load _hsTable and passed on to the scanner selection
        /// form so it shows the same language.
        /// </summary>
        private string _languageFileName { get; set; }
        private Font _currentFont { get; set; }
        /// <summary>
        /// Host form: every callback is marshalled onto its thread, it owns every message box, and
        /// the success paths close it.
        /// </summary>
        private Form _formImpl { get; set; }
        /// <summary>
        /// Port chosen by the caller. It is the starting port, it is reported in both events even
        /// in batch mode, and single-device runs force it onto the scanner request.
        /// </summary>
        private string _selectedPortName { get; set; }
        //批量更新标志
        private bool _isBatch = false;
        /// <summary>
        /// Batch device list. Each entry's IsEnd and IsSuccessed flags record that port's outcome,
        /// and entries are looked up by PortName against _param.PortName.
        /// </summary>
        private List<DevicePortInfo> _devices = new List<DevicePortInfo>();
        /// <summary>
        /// Shared between the host thread and the worker. Its PortName is rewritten on the host
        /// thread before each batch restart.
        /// </summary>
        private HWUpdateProcessorParam _param = null;
        /// <summary>
        /// Replaced at the start of every run, so SelectDeviceAddrEvent is subscribed on exactly
        /// one step object per run.
        /// </summary>
        HardwareUpdateProcessorStep _updateStep = new HardwareUpdateProcessorStep();
        /// <summary>
        /// Cleared at each run and set once the scanner dialog is confirmed, so that dialog appears
        /// at most once per run unless it is cancelled.
        /// </summary>
        private bool haveSelectScanner = false;
        /// <summary>
        /// Addresses confirmed in the scanner dialog, copied onto later address requests in batch
        /// mode.
        /// </summary>
        private ScannerInfo _scannerInfo = new ScannerInfo();
        private readonly ILCTServerBaseProxy _serverProxy = null;
        /// <summary>
        /// Language table filled in InitUpdateSource. GetLanguageInfo looks entries up by
        /// lower-cased key.
        /// </summary>
        private Hashtable _hsTable = null;

        // 进度面板;
        private Form_ProcessingEx _processForm = null;

        /// <summary>
        /// Filled once by the constructor. Result types with no entry here are silently ignored by
        /// HardwareUpdateResultCallBack.
        /// </summary>
        private readonly Dictionary<StepResultType, HardwareUpdateCompeletCallBack> _updateSateFuncMapping =
            new Dictionary<StepResultType, HardwareUpdateCompeletCallBack>();

        /// <summary>
        /// Label texts resolved once in the constructor and reused in every progress line that
        /// Step_Going builds.
        /// </summary>
        private string _CURRUNTPROGRESS_STR = "";
        private string _DEVICEINDEX_STR = "";
        private string _CURRUNTPORT_STR = "";
        private string _ALLDEVICE_STR = "";
        private string _SENDERINDEX_STR = "";
        private string _PORTINDEX_STR = "";
        private string _SCANNERINDEX_STR = "";
        #endregion

        #region 事件

        /// <summary>
        /// Raised on the host thread just before the worker is queued. The sender is the host form
        /// and Comport is the selected port.
        /// </summary>
        public event UpdateProgramChangeEventHandle BegainUpdateProgramEvent;

        /// <summary>
        /// Raised once on each path that ends a run, with IsSuccess telling success from failure.
        /// </summary>
        public event UpdateProgramChangeEventHandle EndUpdateProgramEvent;

        #endregion

        /// <summary>
        /// The dispatch table and the language strings are both ready before any run can start,
        /// because both are built here.
        /// </summary>
        public UpgradeFramwareImp(Form formImpl, ILCTServerBaseProxy serverProxy, string selectedPortName, string languageFileName, Font currentFont)
        {
            _formImpl = formImpl;
            _selectedPortName = selectedPortName;
            _serverProxy = serverProxy;
            _languageFileName = languageFileName;
            _currentFont = currentFont;
            InitFucRes();
            InitUpdateSource();
        }

        /// <summary>
        /// Must be called before HardwareUpdateProcessor to affect a run. The list is kept by
        /// reference, and its entries' flags are reset and overwritten by each batch run.
        /// </summary>
        public void SetLargeDevice(bool isBatch, List<DevicePortInfo> devices)
        {
            _isBatch = isBatch;
            _devices = devices;
        }

        /// <summary>
        /// 硬件更新入口 
        /// </summary>
        /// <param name="firmwareDir"></param>
        public void HardwareUpdateProcessor(string firmwareDir)
        {
            // Cleared so that a new run asks for the scanner target again instead of reusing the
            // previous run's choice.
            haveSelectScanner = false;
            // The dialog is used here only as a holder for the path handed to MatchingChipModel;
            // this method never calls ShowDialog on it.
            FolderBrowserDialog openDialog = new FolderBrowserDialog();
            openDialog.SelectedPath = firmwareDir;
            List<HWFileInfo> hwFileInfos;
            var isCheck = MatchingChipModel.MatchingChipProgramPath(openDialog, out hwFileInfos);
            // A failed check aborts only when a path remains in the dialog; a failed check with an
            // empty path falls through to the matching-chip branch.
            if (!isCheck && !String.IsNullOrEmpty(openDialog.SelectedPath))
            {
                ShowMessageInfo(GetLanguageStringTip("ParseFilError", "文件解析出错:"), MessageBoxIconType.Warning);
                return;
            }
            else
            {
                if (MatchingChipModel.IsMatchingChipProgram)
                {
                    // For a matching-chip package, MatchingChipPath is appended to the folder, or
                    // replaces it entirely when IsAllMatchingPath is set. The result must exist as
                    // a directory.
                    openDialog.SelectedPath += MatchingChipModel.MatchingChipPath;
                    if (MatchingChipModel.IsAllMatchingPath)
                    {
                        openDialog.SelectedPath = MatchingChipModel.MatchingChipPath;
                    }

                    if (!Directory.Exists(openDialog.SelectedPath))
                    {
                        ShowMessageInfo(GetLanguageStringTip("ParseFilError", "文件解析出错:"), MessageBoxIconType.Warning);
                        return;
                    }
                }
            }

            // A fresh step object per run, so the address-selection handler is attached to it once
            // and no handler from an earlier run remains.
            _updateStep = new HardwareUpdateProcessorStep();
            _updateStep.SelectDeviceAddrEvent += SelectDeviceAddrEvent;
            _param = new HWUpdateProcessorParam();
            _param.PackPath = openDialog.SelectedPath;
            _param.PortName = _selectedPortName;
            _param.ServerProxy = _serverProxy;
            _param.UnSendFileList = null;

            // If the selected port is not in the batch list, the run starts on the first listed
            // port. Either way _param.PortName names a list entry, which the Find calls in
            // Step_Complete and Step_Fail rely on.
            if (_isBatch && _devices?.Count > 0)
            {
                DevicePortInfo info = _devices.Find(c => c.PortName == _selectedPortName);
                if (info == null)
                {
                    _param.PortName = _devices[0].PortName;
                }

                // Clears every entry's flags, so that the end-of-batch summary counts only this
                // run.
                InitDevicePort();
            }

            // Order matters. The begin event fires first, then the worker is queued, then the
            // modal dialog opens. ShowDialog keeps this method from returning until the dialog
            // closes, and the worker's Invoke calls are served by that dialog's message loop.
            OnBeginUpdateProgram();
            ThreadPool.QueueUserWorkItem((s) => { _updateStep.StartUpdateStep(_param, HardwareUpdateResultCallBack); });
            ProcessFrmShow(ShowType.IsShow, GetLanguageStringTip("StartUpdate","开始更新程序..."));
        }

        /// <summary>
        /// Called on the worker thread. The synchronous Invoke makes the worker wait until the
        /// handler has run, and results that arrive after the host form is disposed are dropped.
        /// </summary>
        private void HardwareUpdateResultCallBack(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { HardwareUpdateResultCallBack(ResultBase); }));
            }
            else
            {
                if (this._formImpl.IsDisposed)
                    return;
                StepResultType type = ResultBase.StepResultType;
                // A type with no registered handler, or a null handler, is ignored without any
                // message.
                if (this._updateSateFuncMapping.ContainsKey(type) && this._updateSateFuncMapping[type] != null)
                {
                    this._updateSateFuncMapping[type](ResultBase);
                }
            }
        }

        /// <summary>
        /// 将回调按枚举类型注册到集合;
        /// </summary>
        private void InitFucRes()
        {
            // Dictionary.Add throws on a repeated key, so this registration must run only once per
            // instance, as the constructor does.
            this._updateSateFuncMapping.Add(StepResultType.ParseFileError, Step_ParseFileError);
            this._updateSateFuncMapping.Add(StepResultType.NoFile, Step_NoFile);
            this._updateSateFuncMapping.Add(StepResultType.DecryptError, Step_DecryptError);
            this._updateSateFuncMapping.Add(StepResultType.HaveNoneEquipment, Step_HaveNoneEquipment);
            this._updateSateFuncMapping.Add(StepResultType.CreateSetpError, Step_CreateStepError);
            this._updateSateFuncMapping.Add(StepResultType.ServerEixt, Step_ServerEixt);
            this._updateSateFuncMapping.Add(StepResultType.PortConfilError, Step_PortConfilError);
            this._updateSateFuncMapping.Add(StepResultType.MatchingSenderModuleIDError, Step_MatchingSenderModuleIDError);
            this._updateSateFuncMapping.Add(StepResultType.BeginMatch, Step_BeginMatch);
            this._updateSateFuncMapping.Add(StepResultType.Mismatching, Step_Mismatching);
            this._updateSateFuncMapping.Add(StepResultType.TurnToStartUpdate, Step_TurnToStartUpdate);
            this._updateSateFuncMapping.Add(StepResultType.StartUpdate, Step_StartUpdate);
            this._updateSateFuncMapping.Add(StepResultType.Fail, Step_Fail);
            this._updateSateFuncMapping.Add(StepResultType.Complete, Step_Complete);
            this._updateSateFuncMapping.Add(StepResultType.Going, Step_Going);
            this._updateSateFuncMapping.Add(StepResultType.BeginDeviceReload, Step_BeginDeviceReload);
            this._updateSateFuncMapping.Add(StepResultType.BeginDeviceSave, Step_BeginDeviceSave);
            this._updateSateFuncMapping.Add(StepResultType.BeginDeviceRestart, Step_BeginDeviceRestart);
            this._updateSateFuncMapping.Add(StepResultType.BeginSoftwareHandshake, Step_BeginSoftwareHandshake);
        }

        private void InitUpdateSource()
        {
            // Fills _hsTable (out). Keys it lacks fall back to the given
            // default text.
            MultiLanguageUtils.ReadLanguageResource(_languageFileName, "Form_LEDScreenConfig_String", out _hsTable);

            // Each label uses the language table when it has the key, otherwise the built-in
            // default text.
            _CURRUNTPROGRESS_STR = GetLanguageStringTip("CurruntUpdateProgressStr", "当前更新进度：");
            _DEVICEINDEX_STR = GetLanguageStringTip("DeviceIndxStr", "当前设备序号：");
            _CURRUNTPORT_STR = GetLanguageStringTip("CurruntUpdatePortStr", "当前通讯口：");
            _ALLDEVICE_STR = GetLanguageStringTip("AllDeviceStr", "所有设备");
            _SENDERINDEX_STR = GetLanguageStringTip("ToolTipInfoTag_0", "发送卡");
            _PORTINDEX_STR = GetLanguageStringTip("ToolTipInfoTag_1", "输出口");
            _SCANNERINDEX_STR = GetLanguageStringTip("ToolTipInfoTag_2", "接收卡");

        }

        /// <summary>
        /// 进行中;
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_Going(StepResultBase ResultBase)
        {
            // Each handler repeats the InvokeRequired check so that it also works when called
            // directly. When reached through HardwareUpdateResultCallBack it is already on the
            // host thread.
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_Going(ResultBase); }));
            }
            else
            {
                // Progress results are expected to be FileSendStepResult, which carries the
                // percentage and the file counters.
                FileSendStepResult sendResult = ResultBase as FileSendStepResult;
                string strInfo = string.Empty;
                // The percentage is rounded by Convert.ToInt32 and turned into a string before
                // formatting. The F specifier therefore has no effect on it, and the text reads
                // like "43 %".
                string sentPercent = new StringBuilder()
                    .AppendFormat("{0:F} %", Convert.ToInt32(sendResult.SentPercent).ToString()).ToString();
                string writePosition = string.Empty;
                string portInfo = ResultBase.DeviceAddr.PortName;

                // Device types other than Sender and ScanBoard leave writePosition empty, so the
                // single-device line ends with an empty position.
                switch (ResultBase.DeviceTypes)
                {
                    case DeviceTypes.Sender:
                        // Addresses are shown 1-based: a SenderAddr of 0 prints as "1". The
                        // broadcast address prints as the all-devices label instead.
                        writePosition = ResultBase.DeviceAddr.SenderAddr == SystemAddress.SENDER_BROADCAST_ADDRESS
                            ? this._ALLDEVICE_STR
                            : (ResultBase.DeviceAddr.SenderAddr + 1).ToString();
                        break;
                    case DeviceTypes.ScanBoard:
                        string sender = ResultBase.DeviceAddr.SenderAddr == SystemAddress.SENDER_BROADCAST_ADDRESS
                            ? this._ALLDEVICE_STR
                            : (ResultBase.DeviceAddr.SenderAddr + 1).ToString();
                        string port = ResultBase.DeviceAddr.PortAddr == SystemAddress.PORT_BROADCAST_ADDRESS
                            ? this._ALLDEVICE_STR
                            : (ResultBase.DeviceAddr.PortAddr + 1).ToString();
                        string scan = ResultBase.DeviceAddr.ScanBoardAddr == SystemAddress.SCANBOARD_BROADCAST_ADDRESS
                            ? this._ALLDEVICE_STR
                            : (ResultBase.DeviceAddr.ScanBoardAddr + 1).ToString();
                        // For example, sender 0, port 1 and a broadcast scanner address produce
                        // "<sender label>:1  <port label>:2  <receiver label>:<all devices
                        // label>".
                        writePosition = new StringBuilder()
                            .AppendFormat(_SENDERINDEX_STR + ":{0}  " + _PORTINDEX_STR + ":{1}  " + _SCANNERINDEX_STR + ":{2}", sender, port,
                                scan)
                            .ToString();
                        break;
                }

                // Batch lines name the port being written, while single-device lines name the
                // device position. For example, 43 %, file 2 of 5 on port COM3 reads "<progress
                // label>43 % (2/5) <port label>COM3".
                if (this._isBatch)
                {
                    strInfo = new StringBuilder()
                        .AppendFormat(this._CURRUNTPROGRESS_STR + "{0} ({1}/{2}) {3}{4}", sentPercent,
                            sendResult.CurrntFileIndex, sendResult.FileCount, this._CURRUNTPORT_STR, portInfo)
                        .ToString();
                }
                else
                {
                    strInfo = new StringBuilder()
                        .AppendFormat(this._CURRUNTPROGRESS_STR + "{0} ({1}/{2}) {3}{4}", sentPercent,
                            sendResult.CurrntFileIndex, sendResult.FileCount, this._DEVICEINDEX_STR, writePosition)
                        .ToString();
                }

            
                // Set directly, without the GetLanguageInfo lookup that ProcessFrmShow applies.
                this.ResetProcessFormText(strInfo);
            }
        }

        /// <summary>
        /// 等待连接设备;
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_BeginSoftwareHandshake(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_BeginSoftwareHandshake(ResultBase); }));
            }
            else
            {
                // IsChangeInfo only replaces the text of the open dialog; the worker carries on as
                // soon as this returns.
                ProcessFrmShow(ShowType.IsChangeInfo, GetLanguageStringTip("BeginSoftwareHandshake","正在重新连接设备，请稍候..."));
            }
        }

        /// <summary>
        /// 设备正在重启;
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_BeginDeviceRestart(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_BeginDeviceRestart(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsChangeInfo, GetLanguageStringTip("BeginDeviceRestart","设备正在重启，请稍候..."));
            }
        }
        
        /// <summary>
        /// 设备正在固化数据;
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_BeginDeviceSave(StepResultBase ResultBase)
        {

            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_BeginDeviceSave(ResultBase); }));
            }
            else
            {
                // Runs on the host thread, so the UI freezes for five seconds. The worker, waiting
                // in Invoke, is held for the same time before the text changes.
                Thread.Sleep(5000);
                ProcessFrmShow(ShowType.IsChangeInfo, GetLanguageStringTip("BeginDeviceSave","设备正在固化数据，请稍候..."));
            }
        }
        /// <summary>
        /// 设备正在重新加载器件;
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_BeginDeviceReload(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_BeginDeviceReload(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsChangeInfo, GetLanguageStringTip("BeginDeviceReload","设备器件正在重新加载，请稍候..."));
            }
        }



        /// <summary>
        /// 完成;
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_Complete(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_Complete(ResultBase); }));
            }
            else
            {
                // In batch mode a finished port does not end the run. It is marked done and
                // successful, and the next unfinished port is started.
                if (this._isBatch && _devices?.Count > 0)
                {
                    // Finds the entry for the port just updated; the start-up port choice
                    // guarantees _param.PortName is in the list.
                    DevicePortInfo devicePort = _devices.Find(c => c.PortName == _param.PortName);
                    devicePort.IsEnd = true;
                    devicePort.IsSuccessed = true;
                    // The next port is the first unfinished entry in list order. _param and
                    // _updateStep are reused and the progress dialog stays open.
                    List<DevicePortInfo> listDevice = _devices.FindAll(c => !c.IsEnd);
                    if (listDevice != null && listDevice.Count > 0)
                    {
                        _param.PortName = listDevice[0].PortName;
                        // Queued rather than run inline because this handler is on the host
                        // thread, and the previous worker stays blocked in Invoke until the
                        // handler returns.
                        ThreadPool.QueueUserWorkItem((s) =>
                        {
                            _updateStep.StartUpdateStep(_param, HardwareUpdateResultCallBack);
                        });
                    }
                    else
                    {
                        // All ports have ended, so the summary replaces the single-device success
                        // message.
                        UpdateDevicesInfo();
                    }
                }
                else
                {
                    UpdateSuccess();
                }
            }
        }

        private void UpdateSuccess()
        {
            CustomTransform.Delay(2000,50);
            // Order: close the progress dialog, show the modal success box, raise the end event,
            // remove the temporary directory, then close the host form.
            ProcessFrmShow(ShowType.IsClose, "");
            CustomMessageBox.ShowCustomMessageBox(_formImpl,
                GetLanguageStringTip("FrimwareUpdateSuccess","升级成功！"), "", MessageBoxButtons.OK, MessageBoxIconType.Information);
            OnEndUpdateProgram(true);
            HardwareFileHandle.DeleteHardwareTampDirectory();
            // Once the host form is closed it is disposed, and HardwareUpdateResultCallBack drops
            // any result that arrives later.
            _formImpl.Close();
        }

        private void UpdateDevicesInfo()
        {
            CustomTransform.Delay(2000, 50);
            ProcessFrmShow(ShowType.IsClose, "");
            // Successes are ports both ended and marked successful. Every other port counts as
            // failed.
            List<DevicePortInfo> listDevice = _devices.FindAll(c => c.IsSuccessed && c.IsEnd);
            int successCount = 0;
            if (listDevice?.Count > 0)
            {
                successCount = listDevice.Count;
            }

            // For example, with three ports of which two succeeded, the arguments are 3, 2 and 1.
            string msg = string.Format(GetLanguageStringTip("UpgradeportStr", "更新通讯口共{0}个，成功{1}个，失败{2}个"),
                _devices.Count, successCount, _devices.Count - successCount);

            CustomMessageBox.ShowCustomMessageBox(_formImpl,
                msg, "", MessageBoxButtons.OK, MessageBoxIconType.Information);

            // Reported as success even when some ports failed; the per-port outcome appears only
            // in the message text.
            OnEndUpdateProgram(true);
            HardwareFileHandle.DeleteHardwareTampDirectory();
            _formImpl.Close();
        }

        /// <summary>
        /// 更新失败;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_Fail(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_Fail(ResultBase); }));
            }
            else
            {
                // A failed port is recorded as ended and unsuccessful, and the batch carries on
                // with the next unfinished port instead of stopping.
                if (this._isBatch && _devices?.Count > 0)
                {
                    DevicePortInfo devicePort = _devices.Find(c => c.PortName == _param.PortName);
                    devicePort.IsEnd = true;
                    devicePort.IsSuccessed = false;
                    List<DevicePortInfo> listDevice = _devices.FindAll(c => !c.IsEnd);
                    if (listDevice != null && listDevice.Count > 0)
                    {
                        _param.PortName = listDevice[0].PortName;
                        ThreadPool.QueueUserWorkItem((s) =>
                        {
                            _updateStep.StartUpdateStep(_param, HardwareUpdateResultCallBack);
                        });
                    }
                    else
                    {
                        UpdateDevicesInfo();
                    }
                }
                else
                {
                    UpdateFail();
                }
            }
        }

        /// <summary>
        /// Unlike UpdateSuccess, the message appears while the progress dialog is still open, and
        /// the host form stays open afterwards.
        /// </summary>
        private void UpdateFail()
        {
            CustomMessageBox.ShowCustomMessageBox(_formImpl,
                GetLanguageStringTip("FrimwareUpdateFail","升级失败！"), "", MessageBoxButtons.OK, MessageBoxIconType.Information);

            ProcessFrmShow(ShowType.IsClose, "");
            OnEndUpdateProgram(false);
            HardwareFileHandle.DeleteHardwareTampDirectory();
        }

        /// <summary>
        /// 开始更新;
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_StartUpdate(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_StartUpdate(ResultBase); }));
            }
            else
            {
                // The progress dialog opened at the start is still up and the worker waits in Invoke,
                // so only its text changes; a new modal dialog here would hold the worker until closed.
                ProcessFrmShow(ShowType.IsChangeInfo, GetLanguageStringTip("StartUpdate", "开始更新程序..."));
            }
        }

        /// <summary>
        /// Shows the same text as Step_StartUpdate.
        /// </summary>
        private void Step_TurnToStartUpdate(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_TurnToStartUpdate(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsChangeInfo, GetLanguageStringTip("StartUpdate", "开始更新程序..."));
            }
        }

        /// <summary>
        /// 级联不匹配;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_Mismatching(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_Mismatching(ResultBase); }));
            }
            else
            {
                // Terminal handlers share one order: close the progress dialog so that its modal
                // loop in HardwareUpdateProcessor can return, warn, raise the end event with
                // failure, and remove the temporary directory.
                ProcessFrmShow(ShowType.IsClose, "");
                ShowMessageInfo(GetLanguageStringTip("DifferentSenderModuleID","级联设备的ModuleID不匹配！"), MessageBoxIconType.Warning);

                OnEndUpdateProgram(false);
                HardwareFileHandle.DeleteHardwareTampDirectory();
            }
        }


        /// <summary>
        /// 正在匹配级联设备;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_BeginMatch(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_BeginMatch(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsChangeInfo, GetLanguageStringTip("ShowMatchingModuleIDState","正在匹配级联设备..."));
            }
        }

        /// <summary>
        /// 程序包ID与级联ID不匹配
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_MatchingSenderModuleIDError(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_MatchingSenderModuleIDError(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsClose, "");
                // The run stops here because the package's configured ID does not match the
                // device's ID.
                ShowMessageInfo(GetLanguageStringTip("MatchingSenderModuleIDError", "程序包配置文件ID与设备ID不匹配！"), MessageBoxIconType.Warning);
                OnEndUpdateProgram(false);
                HardwareFileHandle.DeleteHardwareTampDirectory();
            }
        }

        /// <summary>
        /// 更新程序ID与输出口ID配置加载出错;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_PortConfilError(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_PortConfilError(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsClose, "");
                ShowMessageInfo(GetLanguageStringTip("PortConfilError", "程序包配置文件ID与设备ID不匹配串口配置出错!"), MessageBoxIconType.Warning);
                OnEndUpdateProgram(false);
                HardwareFileHandle.DeleteHardwareTampDirectory();
            }
        }

        /// <summary>
        /// 服务器没有启动或已经退出
        /// </summary>
        /// <param name="ResultBase"></param>
        private void Step_ServerEixt(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_ServerEixt(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsClose, "");
                ShowMessageInfo(GetLanguageStringTip("ServerEixt", "LCT服务未正确启动或已经退出，无法执行此操作!"), MessageBoxIconType.Warning);
                OnEndUpdateProgram(false);
                HardwareFileHandle.DeleteHardwareTampDirectory();
            }
        }
        
        /// <summary>
        /// 创建步骤失败;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_CreateStepError(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_CreateStepError(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsClose, "");
                ShowMessageInfo(GetLanguageStringTip("CreateStepError", "创建更新流程失败！"), MessageBoxIconType.Warning);

                OnEndUpdateProgram(false);
                HardwareFileHandle.DeleteHardwareTampDirectory();
            }
        }

        /// <summary>
        /// 没有连接设备;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_HaveNoneEquipment(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_HaveNoneEquipment(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsClose, "");
                ShowMessageInfo(GetLanguageStringTip("HaveNoneEquipment", "没有连接设备，请连接设备！"), MessageBoxIconType.Warning);

                OnEndUpdateProgram(false);
                HardwareFileHandle.DeleteHardwareTampDirectory();
            }
        }

        /// <summary>
        /// 解密出错;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_DecryptError(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_DecryptError(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsClose, "");
                ShowMessageInfo(GetLanguageStringTip("ParseFilError", "文件解析出错:"), MessageBoxIconType.Warning);

                OnEndUpdateProgram(false);
                HardwareFileHandle.DeleteHardwareTampDirectory();
            }
        }

        /// <summary>
        /// 没有选择更新文件;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_NoFile(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_NoFile(ResultBase); }));
            }
            else
            {
                // This terminal handler ends the run without removing the temporary hardware
                // directory.
                ProcessFrmShow(ShowType.IsClose, "");
                ShowMessageInfo(GetLanguageStringTip("ReadRightLoadFile", "请选择正确的程序文件!"), MessageBoxIconType.Warning);

                OnEndUpdateProgram(false);
            }
        }

        /// <summary>
        /// 解析文件失败;
        /// </summary>
        /// <param name="ResultBase"></param>
        private  void Step_ParseFileError(StepResultBase ResultBase)
        {
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.Invoke(new MethodInvoker(() => { Step_ParseFileError(ResultBase); }));
            }
            else
            {
                ProcessFrmShow(ShowType.IsClose, "");
                ShowMessageInfo(GetLanguageStringTip("ParseFilError", "文件解析出错:"), MessageBoxIconType.Warning);
                OnEndUpdateProgram(false);
                HardwareFileHandle.DeleteHardwareTampDirectory();
            }
        }


        
        /// <summary>
        /// Callers pass already-localized text. GetLanguageInfo then leaves it unchanged unless the
        /// text itself equals a table key.
        /// </summary>
        private void ShowMessageInfo(string info, MessageBoxIconType messageBoxIconType)
        {
            CustomMessageBox.ShowCustomMessageBox(_formImpl, GetLanguageInfo(info), "", MessageBoxButtons.OK, messageBoxIconType);
        }

        #region 进度面板相关操作

        /// <summary>
        /// 重置进度面板文本;
        /// </summary>
        /// <param name="msg">进度文本信息</param>
        protected virtual void ResetProcessFormText(string msg)
        {
            // Off the host thread the update is posted with BeginInvoke and the caller does not
            // wait. If the dialog is gone, the text is dropped.
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.BeginInvoke(new MethodInvoker(() => { ResetProcessFormText(msg); }));
            }
            else if (this._processForm != null && !this._processForm.IsDisposed)
            {
                this._processForm.ProcessText = msg;
            }
        }

        /// <summary>
        /// 显示进度框;
        /// </summary>
        /// <param name="msg">进度文本信息</param>
        /// <param name="isShowCancelButton">是否显示取消按钮</param>
        public void ShowProcessForm(string msg, bool isShowCancelButton = false)
        {
            // When called off the host thread the dialog is opened asynchronously, so the caller
            // is not held by the modal dialog.
            if (this._formImpl.InvokeRequired)
            {
                this._formImpl.BeginInvoke(new MethodInvoker(() => { ShowProcessForm(msg, isShowCancelButton); }));

            }
            else
            {
                if (_processForm == null || _processForm.IsDisposed)
                {
                    _processForm = new Form_ProcessingEx();
                }
                else
                {
                    // An existing live dialog is disposed first, so only one progress dialog is
                    // tracked at a time.
                    _processForm.Dispose();
                }
                // A new dialog is built on every call, whichever branch ran above.
                _processForm = new Form_ProcessingEx();
                _processForm.IsShowCancelButton = isShowCancelButton;
                _processForm.ProcessText = msg;

                //调整窗口大小，使其居中;
                int x_1 = _formImpl.Location.X;
                int y_1 = _formImpl.Location.Y;
                int w_1 = _formImpl.Size.Width;
                int h_1 = _formImpl.Size.Height;
                int w_2 = _processForm.Size.Width;
                int h_2 = _processForm.Size.Height;
                // Centers the dialog over the host. A host at (100, 50), sized 800 by 600, with a
                // 300 by 120 dialog gives (350, 290).
                int x = x_1 + w_1 / 2 - w_2 / 2;
                int y = y_1 + h_1 / 2 - h_2 / 2;

                _processForm.Location = new Point(x, y);
                // Modal: this call returns only after CloseProcessForm closes the dialog.
                // Meanwhile its message loop serves the worker's Invoke calls.
                _processForm.ShowDialog();
            }
        }

        private void ProcessFrmShow(ShowType showType, string info)
        {
            //显示进度框
            if (showType == ShowType.IsShow)
            {
                // IsShow text is shown as given, IsChangeInfo text goes through GetLanguageInfo,
                // and any other value closes the dialog.
                ShowProcessForm(info);
            }
            else if (showType == ShowType.IsChangeInfo)
            {
                ResetProcessFormText(GetLanguageInfo(info));
            }
            else
            {
                CloseProcessForm();
            }
        }

        private string GetLanguageInfo(string mark)
        {
            // The lookup is case-insensitive only on the caller's side, through ToLower. A stored
            // value that is not a string yields null.
            if (_hsTable != null && _hsTable.Contains(mark.ToLower()))
            {
                return _hsTable[mark.ToLower()] as string;
            }
            else
            {
                return mark;
            }
        }

        /// <summary>
        /// 关闭进度
        /// </summary>
        public void CloseProcessForm()
        {
            // Off the host thread the close is posted asynchronously. Calling it again after the
            // dialog is disposed does nothing.
            if (_formImpl.InvokeRequired)
            {
                _formImpl.BeginInvoke(new MethodInvoker(() => { CloseProcessForm(); }));
            }
            else if (_processForm != null && !_processForm.IsDisposed)
            {
                _processForm.Close();
                _processForm.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// 发布开始更改程序包事件
        /// </summary>
        private void OnBeginUpdateProgram()
        {
            if (BegainUpdateProgramEvent != null)
            {
                // Comport is always the selected port, even when batch mode starts on another
                // port.
                BegainUpdateProgramEvent(_formImpl, new UpdateProgramNewEventArgs()
                {
                    Comport = _selectedPortName
                });
            }
        }

        /// <summary>
        /// 发布结束更改程序包事件
        /// </summary>
        private void OnEndUpdateProgram(bool isSuccess = false)
        {
            if (EndUpdateProgramEvent != null)
            {
                // Comport is again the originally selected port, not the last port updated in a
                // batch.
                EndUpdateProgramEvent(_formImpl, new UpdateProgramNewEventArgs()
                {
                    Comport = _selectedPortName,
                    IsSuccess = isSuccess
                });
            }
        }

        private void InitDevicePort()
        {
            // With a null list the comparison with a null count is false, so the loop does not
            // run.
            for (int i = 0; i < _devices?.Count; i++)
            {
                _devices[i].IsEnd = false;
                _devices[i].IsSuccessed = false;
            }
        }
        #region 硬件更新界面,选择接收卡事件

        private bool SelectDeviceAddrEvent(object sender, SelectIndexEventArgs args)
        {
            // The worker needs the answer, so a synchronous Invoke carries the bool back to it.
            // Returning false tells it the user cancelled.
            if (this._formImpl.InvokeRequired)
                return (bool)this._formImpl.Invoke(new Func<bool>(() => SelectDeviceAddrEvent(sender, args)));
            else
            {
                if (!_isBatch)
                {//一次更新单个卡时才从参数传入使用参数;
                    // Single-device runs force the selected port onto the request. Batch runs keep
                    // whatever port the worker supplied.
                    args.ScannerInfo.PortName = _selectedPortName;
                }

                if (!haveSelectScanner)
                {
                    using (Frm_SpecifyScanner sc = new Frm_SpecifyScanner())
                    {
                        sc.UpdateLanguage(_languageFileName,_currentFont);
                        sc.StartPosition = FormStartPosition.CenterParent;
                        // Cancelling closes the progress dialog and leaves haveSelectScanner
                        // false, so any later request in this run asks again.
                        if (sc.ShowDialog(_formImpl) == DialogResult.Cancel)
                        {
                            ProcessFrmShow(ShowType.IsClose, "");
                            return false;
                        }

                        // Any send type other than these two leaves the addresses as the worker
                        // supplied them, but they are still stored for batch reuse.
                        if (sc.SendDataType == Frm_SpecifyScanner.ScannerDataPackageSendType.WriteSpecifyScanner)
                        {
                            // The form's indexes are narrowed to byte and ushort to fit the
                            // address fields.
                            args.ScannerInfo.SenderAddr = (byte)sc.SendIndex;
                            args.ScannerInfo.PortAddr = (byte)sc.PortIndex;
                            args.ScannerInfo.ScanBoardAddr = (ushort)sc.ScannerIndex;
                        }
                        else if (sc.SendDataType == Frm_SpecifyScanner.ScannerDataPackageSendType.WriteBradcasePackage)
                        {
                            args.ScannerInfo.SenderAddr = SystemAddress.SENDER_BROADCAST_ADDRESS;
                            args.ScannerInfo.PortAddr = SystemAddress.PORT_BROADCAST_ADDRESS;
                            args.ScannerInfo.ScanBoardAddr = SystemAddress.SCANBOARD_BROADCAST_ADDRESS;
                        }

                        haveSelectScanner = true;

                        _scannerInfo.SenderAddr = args.ScannerInfo.SenderAddr;
                        _scannerInfo.PortAddr = args.ScannerInfo.PortAddr;
                        _scannerInfo.ScanBoardAddr = args.ScannerInfo.ScanBoardAddr;
                    }
                }

                // Batch requests for later ports receive the stored addresses. In single-device
                // mode, requests after the first keep the worker's own values.
                if (_isBatch && haveSelectScanner)
                {
                    args.ScannerInfo.SenderAddr = _scannerInfo.SenderAddr;
                    args.ScannerInfo.PortAddr = _scannerInfo.PortAddr;
                    args.ScannerInfo.ScanBoardAddr = _scannerInfo.ScanBoardAddr;
                }
                return true;
            }

        }
        #endregion

        /// <summary>
        /// 得到语言表提示语;
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaul"></param>
        /// <returns></returns>
        private string GetLanguageStringTip(string key, string defaul)
        {
            string msg = "";
            // Falls back to the supplied default text when the key is not found in the table.
            if (!CustomTransform.GetLanguageString(key, this._hsTable, out msg))
            {
                msg = defaul;
            }
            return msg;
        }
    }
}
