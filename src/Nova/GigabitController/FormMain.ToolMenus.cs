/*
 * Menu and toolbar handlers of the main form that open tool dialogs and windows for the connected
 * controller, plus a timer that drives repeated scan card count refreshes. The lightspot
 * correction and quick screen config paths first take _stripBtLockState with Interlocked.Exchange,
 * so a click while one of them is in progress is ignored, and set it back to 0 when they finish.
 * The quick config form and the advanced LED screen config form hand control back and forth:
 * EnterAdvancedConfigModeEvent leads to ShowAdvancedConfigUI, and OnReturnToQuickConfigScreenMode
 * rebuilds the quick form from the advanced form's current data. Shared fields such as _proxy,
 * _senderProp, _scanBoardProp and the display info lists are passed into these forms and read back
 * from them after they close. Menu visibility for the relay and light tools is decided from the
 * module IDs in _proxy.EquipmentTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Nova.Control;
using Nova.Drawing;
using Nova.Log;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.SocketSession;
using Nova.LCT.GigabitSystem.ProgramSetting;
using TCPServer.Serializer;
using TCPServer.PacketDefines;
using System.Threading;
using System.Net.Sockets;
using Nova.LCT.GigabitSystem.ModuleCabinetDataBase;
using Nova.LCT.GigabitSystem.Common;
using BaseDataManager.Mode.ScanBorad;
using BaseDataManager.Mode.DataSource;
using Nova.LCT.GigabitSystem.AsyncDeviceSetting;
using InFile = System.IO.File;
using Nova.LCT.GigabitSystem.TVScreenConfig.Module;
using System.Threading.Tasks;

namespace Nova.GigabitController
{
    public partial class FormMain : Form, ILCTFunctionForm
    {
        /// <summary>
        /// 亮点拆分一些 菜单功能
        /// -Start-
        /// </summary>
        #region 菜单功能按钮
        /// <summary>
        /// 亮点修正工具弹窗
        /// </summary>
        private void ToolStripMenuItem_LightspotCorrection_Click(object sender, EventArgs e)
        {
            try
            {
                // Runs only when _hwCardType is a system controller; for any other card type the
                // click does nothing.
                if (Nova.LCT.GigabitSystem.Common.CustomTransform.IsSystemController(_hwCardType))
                {
                    // Exchange sets _stripBtLockState to 1 and returns the old value, so only a
                    // caller that saw 0 goes on; a click that arrives while another config path
                    // holds the gate is ignored without a message. Each early return below sets it
                    // back to 0, otherwise later clicks would be ignored for good.
                    if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
                    {
                        // HideOtherModules is told which module is about to show, and its result
                        // decides below whether the dialog may open at all.
                        bool isEnabled = HideOtherModules(CurDisplayModule.ScreenConfig);
                        // When display adjustment was not closed, the flag is flipped and the
                        // method releases _stripBtLockState and returns.
                        if (!_isColseDisplayAdjustment)
                        {
                            _isColseDisplayAdjustment = !_isColseDisplayAdjustment;
                            Interlocked.Exchange(ref _stripBtLockState, 0);
                            return;
                        }
                        // HideOtherModules returned false, so nothing opens and the gate is
                        // released.
                        if (!isEnabled)
                        {
                            Interlocked.Exchange(ref _stripBtLockState, 0);
                            return;
                        }
                        // Only SelectedPortName is read back from this dialog here; the dialog is
                        // disposed at the end of the using block while the correction tool created
                        // from that port stays open.
                        using (FrmSysConfigMode frmConfig = new FrmSysConfigMode(false, true))
                        {
                            // An exception while filling the dialog is caught here, so the dialog
                            // is still shown with the properties set before it.
                            try
                            {
                                frmConfig.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
                                _fontAdjust.Attach(frmConfig);
                                frmConfig.ServerProxy = _proxy;
                                frmConfig.SenderProp = _senderProp;
                                frmConfig.SenderPropDict = _sysCOMSenderDict;
                                frmConfig.ScanBoardProp = _scanBoardProp;
                                frmConfig.LEDDisplayInfo = _ledDisplayInfoList;
                                frmConfig.SenderReduInfoList = _senderReduInfoList;
                                // The modulation list here and the modulation dictionary below get
                                // the result of DeepClone rather than the fields themselves,
                                // whereas the quick config handler passes the same objects it
                                // holds.
                                frmConfig.SenderModulationInfoList = Nova.LCT.GigabitSystem.SystemConfig.SerializeHelper.DeepClone<List<SenderModulationInfo>>(_senderModulationInfoList);
                                frmConfig.ChipBuildInAttributeDict = _chipInherentPropertyDict;
                                frmConfig.SenderReduInfoDic = _senderRedundancyDic;
                                frmConfig.SenderModulationInfoDic = Nova.LCT.GigabitSystem.SystemConfig.SerializeHelper.DeepClone<Dictionary<string, List<SenderModulationInfo>>>(_senderModulationDict);
                                frmConfig.AllCommPortLedDisplayDic = _allCommPortLedDisplayDic;
                                frmConfig.ScreenConfigType = ScreenConfigType.AdvancedScreenConfig;
                                frmConfig.StartPosition = FormStartPosition.CenterParent;
                            }
                            catch (Exception)
                            { }
                            // Modal, so the main form is blocked until the dialog closes. Any
                            // result other than Cancel, not only OK, counts as a confirmation in
                            // the two checks below.
                            DialogResult ret = frmConfig.ShowDialog(this);
                            if (ret != DialogResult.Cancel)
                            {
                                // A correction tool made for another port is closed while the
                                // old port is still selected, so its close restores that port.
                                if (_lightspotCorrectionFrm != null && !_lightspotCorrectionFrm.IsDisposed && _lightspotCorrectionPort != frmConfig.SelectedPortName)
                                {
                                    _lightspotCorrectionFrm.Close();
                                }
                                // This form's SelectedPortName is updated to the dialog's choice
                                // before the correction tool is built from the same name.
                                SelectedPortName = frmConfig.SelectedPortName;
                            }
                            // Records a usage event, then sets the shared SenderProp on
                            // Frm_CorrectionConfig before any correction form is created.
                            if (ret != DialogResult.Cancel)
                            {
                                //代码埋点：亮点修正
                                Nova.LCT.GigabitSystem.CloudServerManager.ShenceDataTransfer.TransferData("亮点修正", new Hashtable());

                                // 初始化窗体
                                Nova.LCT.GigabitSystem.UI.Frm_CorrectionConfig.SenderProp = _senderProp;
                                // The correction tool is a modeless form that is reused while
                                // alive. It is recreated after it has been disposed, which is also
                                // the case when another port was chosen (closed above).
                                if (_lightspotCorrectionFrm == null || _lightspotCorrectionFrm.IsDisposed)
                                {
                                    // The form is bound to this port and to the current
                                    // _allCommPortLedDisplayDic and _phyDisplayInfoList;
                                    // _lightspotCorrectionPort remembers the port so the next
                                    // confirmation can tell whether this instance still fits.
                                    _lightspotCorrectionFrm = new LightspotCorrectionTool.Form_LightspotCorrection(_proxy, _allCommPortLedDisplayDic, _phyDisplayInfoList, frmConfig.SelectedPortName);
                                    _lightspotCorrectionPort = frmConfig.SelectedPortName;

                                    // The correction tool calls back into this form's SetScreenLum
                                    // through this delegate; it is assigned only when a new
                                    // instance is made, as a reused one keeps it.
                                    _lightspotCorrectionFrm.setScreenLum = new LightspotCorrectionTool.Form_LightspotCorrection.SetScreenLum(SetScreenLum);
                                }
                                // Font and language are reapplied on every open, whether the form
                                // is new or reused, so settings changed since the previous open
                                // take effect.
                                _lightspotCorrectionFrm.UpdateFont(_softwareFont);
                                _lightspotCorrectionFrm.UpdateLanguage(_frm_LightspotCorrectionFile, _protocalLangFile);
                                // Removing the handlers before adding them keeps exactly one
                                // subscription on a reused form; without it each confirmation
                                // would add another copy and StartLightspotCorrection and
                                // CloseLightspotCorrection would run once per earlier open.
                                // Removing a handler that is not subscribed does nothing, so a new
                                // form goes through the same steps.
                                _lightspotCorrectionFrm.StartCorrectionhandle -= StartLightspotCorrection;
                                _lightspotCorrectionFrm.CloseCorrectionhandle -= CloseLightspotCorrection;
                                _lightspotCorrectionFrm.StartCorrectionhandle += new LightspotCorrectionTool.Form_LightspotCorrection.StartLightspotCorrection(StartLightspotCorrection);
                                _lightspotCorrectionFrm.CloseCorrectionhandle += new LightspotCorrectionTool.Form_LightspotCorrection.CloseLightspotCorrection(CloseLightspotCorrection);
                                // Show is modeless, so this handler returns while the correction
                                // tool stays open.
                                _lightspotCorrectionFrm.Show();
                            }
                        }
                        // This point is skipped if an exception escapes above. In that case the
                        // outer catch logs the error and releases the lock.
                        Interlocked.Exchange(ref _stripBtLockState, 0);
                    }
                }
            }
            catch (Exception err)
            {
                Nova.LCT.GigabitSystem.Log.SystemLogCtrl.Error("Error:" + err.ToString());
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }
        /// <summary>
        /// 点击选项菜单弹出全局设置窗口
        /// </summary>
        private void ToolStripMenuItem_option_Click(object sender, EventArgs e)
        {
            //代码埋点：液晶清零
            Nova.LCT.GigabitSystem.CloudServerManager.ShenceDataTransfer.TransferData("液晶清零", new Hashtable());

            // A new option form is built on every click from the current proxy, port, display and
            // redundancy data, language files and font, and is shown modally over this form.
            Form_option frmOption = new Form_option(_proxy, _selectedPortName, _allCommPortLedDisplayDic, _senderRedundancyDic, _frmMainLangFile, _protocalLangFile, _softwareFont);
            frmOption.ShowInTaskbar = false;
            frmOption.StartPosition = FormStartPosition.CenterScreen;
            if (frmOption.WindowState == FormWindowState.Minimized)
            {
                frmOption.WindowState = FormWindowState.Normal;
            }
            frmOption.BringToFront();
            frmOption.ShowDialog(this);
        }

        private void ToolStripMenuItem_DHCP_Click(object sender, EventArgs e)
        {
            // The DHCP server form is created once and kept in DHCPServer; later clicks reuse it,
            // and only its language and font are refreshed before it is shown modally again.
            if (DHCPServer == null)
            {
                DHCPServer = new Nova.LCT.GigabitSystem.UI.Form_DHCPServer(netChangeTracker);
            }
            DHCPServer.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
            DHCPServer.UpdateFont(_softwareFont);
            DHCPServer.ShowInTaskbar = false;
            this.DHCPServer.StartPosition = FormStartPosition.CenterScreen;
            if (DHCPServer.WindowState == FormWindowState.Minimized)
            {
                DHCPServer.WindowState = FormWindowState.Normal;
            }
            DHCPServer.BringToFront();
            DHCPServer.ShowDialog(this);
        }

        private void SenderRelayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each click builds a fresh relay form on _proxy and shows it modally.
            KT8RelaySwitch.RelayForm _relayForm = new KT8RelaySwitch.RelayForm(_proxy);
            _relayForm.UpdateFont(_softwareFont);
            _relayForm.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
            _relayForm.ShowInTaskbar = false;
            _relayForm.StartPosition = FormStartPosition.CenterScreen;
            _relayForm.ShowDialog(this);
        }

        private bool isVisibleSenderRelayToolStripMenuItem()
        {
            // Without a proxy there is no equipment table to inspect, so the relay menu counts as
            // not visible.
            if (_proxy != null)
            {
                int SenderRelayModuleCount = 0;
                // The keys are copied into an array and each entry is then looked up by key. For
                // example, with three entries of which one has the KT8 module ID, the count ends
                // at 1 and the method returns true.
                string[] keys = new string[_proxy.EquipmentTable.Keys.Count];
                _proxy.EquipmentTable.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                {
                    if (_proxy.EquipmentTable[keys[i]].ModuleID == Convert.ToUInt16(NSCardType.KT8))
                    {
                        SenderRelayModuleCount++;
                    }
                }
                if (SenderRelayModuleCount > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else return false;
        }

        private bool isVisibleLightToolStripMenuItem()
        {
            // Same counting as isVisibleSenderRelayToolStripMenuItem, but an entry counts when its
            // ModuleID matches any of six card types; one match is enough to make the light menu
            // visible. VisibleLightTool uses this result.
            if (_proxy != null)
            {
                int LightModuleCount = 0;
                string[] keys = new string[_proxy.EquipmentTable.Keys.Count];
                _proxy.EquipmentTable.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                {
                    if (_proxy.EquipmentTable[keys[i]].ModuleID == Convert.ToUInt16(NSCardType.KU4_WB) ||
                        _proxy.EquipmentTable[keys[i]].ModuleID == Convert.ToUInt16(NSCardType.KU4_WD) ||
                        _proxy.EquipmentTable[keys[i]].ModuleID == Convert.ToUInt16(NSCardType.KX1S_WD) ||
                        _proxy.EquipmentTable[keys[i]].ModuleID == Convert.ToUInt16(NSCardType.KU4_B) ||
                        _proxy.EquipmentTable[keys[i]].ModuleID == Convert.ToUInt16(NSCardType.KU4_C) ||
                        _proxy.EquipmentTable[keys[i]].ModuleID == Convert.ToUInt16(NSCardType.KU8P_WD))
                    {
                        LightModuleCount++;
                    }
                }
                if (LightModuleCount > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else return false;
        }

        //自动更新
        private void ToolStripMenuItem_AutoUpdate_Click(object sender, EventArgs e)
        {
            string filepath;
            // svcType is 1 when QuateRel.Global.IsInnerTest() reports true, otherwise 2, so in the
            // normal case the argument string reads "0 <product name> <product version> 2".
            int svcType = QuateRel.Global.IsInnerTest() ? 1 : 2;
            string para = string.Format("0 {0} {1} {2}", ConstValue._productName, ConstValue._productVersion, svcType);
            // The updater is expected at AutoUpgrade\AutoUpgrade.exe under the application's
            // startup folder.
            filepath = Path.Combine(Application.StartupPath, @"AutoUpgrade\AutoUpgrade.exe");
            QuateRel.Global.StartProcess(filepath, para, false);
        }

        /// <summary>
        /// 用于关闭画质引擎
        /// </summary>
        private async void toolStripButton_ImagequalityEngine_Click(object sender, EventArgs e)
        {
            // The button stays disabled until the engine has started, is found already running, or
            // an error has been handled, which keeps a second click from launching another copy in
            // that time.
            this.toolStripButton_ImagequalityEngine.Enabled = false;
            try
            {
                // The process scan and the wait for exit run on a worker task so the UI thread is
                // never blocked. The task is awaited, so an exception inside it (a missing exe)
                // reaches the catch below on the UI thread.
                await Task.Factory.StartNew(() =>
                {
                    // If a process named ImageQualityWindow is already running, the button is
                    // re-enabled on the UI thread through Invoke and the task ends without
                    // starting another one; this return leaves only the lambda.
                    Process[] processes = Process.GetProcesses();
                    foreach (Process process in processes)
                    {
                        if (process.ProcessName == "ImageQualityWindow")
                        {
                            this.Invoke((MethodInvoker)(() =>
                            {
                                this.toolStripButton_ImagequalityEngine.Enabled = true;
                            }));
                            return;
                        }
                    }
                    string filePath = Path.Combine(Application.StartupPath, "LCTQuality\\NewQualityAdjust\\ImageQualityWindow.exe");
                    // Monitor data sending for "ImagequalityEdit" is paused and proxy auto-connect
                    // is turned off while the engine runs; both are restored after the process
                    // exits, and also in the catch if starting fails.
                    Nova.LCT.GigabitSystem.MonitorClientManager.MonitorClient.Instance().StopMonitorDataSend("ImagequalityEdit");
                    _proxy.SetAutoConnectSwitch(false);
                    // Arguments are "LCT", the language type, the selected port or "Unknown" when
                    // it is null or empty, and "Demo" only for the Demo system type. For example,
                    // with no port selected outside Demo mode they end as "LCT <lang> Unknown "
                    // with an empty last part.
                    Process p = new System.Diagnostics.Process()
                    {
                        StartInfo = new ProcessStartInfo()
                        {
                            WorkingDirectory = new FileInfo(filePath).Directory.FullName,
                            FileName = filePath,
                            Arguments = "LCT " + ConstValue.LangType + " " + (string.IsNullOrEmpty(_selectedPortName) ? "Unknown" : _selectedPortName) + " " + (_curSystemType == SelveTra.SystemType.Demo ? "Demo" : ""),
                        },
                    };
                    // Logs the same argument string that is passed to the process.
                    Nova.LCT.GigabitSystem.Log.SystemLogCtrl.Info("LCT " + ConstValue.LangType + " " + (string.IsNullOrEmpty(_selectedPortName) ? "Unknown" : _selectedPortName) + " " + (_curSystemType == SelveTra.SystemType.Demo ? "Demo" : ""));
                    p.Start();
                    // The started process ID is published in QuateRel.Global.ImagequalityEditPID
                    // and set back to 0 once the engine has exited.
                    QuateRel.Global.ImagequalityEditPID = p.Id;
                    // After a one-second pause the button is re-enabled while the engine keeps
                    // running; a later click then finds the running process and only re-enables
                    // the button.
                    Thread.Sleep(1000);
                    this.Invoke((MethodInvoker)(() =>
                    {
                        this.toolStripButton_ImagequalityEngine.Enabled = true;
                    }));
                    // The worker task polls once a second until the engine exits, so the awaited
                    // task, and with it this handler, completes only after the engine closes.
                    while (!p.HasExited)
                    {
                        Thread.Sleep(1000);
                    }
                    Nova.LCT.GigabitSystem.MonitorClientManager.MonitorClient.Instance().ResumeMonitorDataSend("ImagequalityEdit");
                    _proxy.SetAutoConnectSwitch(true);
                    QuateRel.Global.ImagequalityEditPID = 0;
                });
            }
            catch (Exception ex)
            {
                // Shows and logs the error, then undoes the same state as the normal exit path:
                // monitor sending resumed, auto-connect on, PID reset to 0 and the button enabled.
                // This also runs when the failure came before monitor sending was paused.
                Nova.Windows.Forms.CustomMessageBox.ShowCustomMessageBox(this, ex.Message, "", MessageBoxButtons.OK, Windows.Forms.MessageBoxIconType.Error);
                Nova.LCT.GigabitSystem.Log.SystemLogCtrl.Error("画质引擎启动异常：" + ex.Message + " : " + ex.Message + ex.StackTrace);
                Nova.LCT.GigabitSystem.MonitorClientManager.MonitorClient.Instance().ResumeMonitorDataSend("ImagequalityEdit");
                _proxy.SetAutoConnectSwitch(true);
                QuateRel.Global.ImagequalityEditPID = 0;
                this.toolStripButton_ImagequalityEngine.Enabled = true;
            }
            finally
            {
            }
        }
        /// <summary>
        /// 关闭画质弹框
        /// </summary>
        public void CloseImagequality()
        {
            // Clears the Imagequality reference only; nothing is closed or disposed here.
            Imagequality = null;
        }
        /// <summary>
        /// 浏览快速屏体配置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_QuickScreenConfig_Click(object sender, EventArgs e)
        {
            // The usage event is recorded before the card type check, so it is sent even when
            // nothing opens.
            Nova.LCT.GigabitSystem.CloudServerManager.ShenceDataTransfer.TransferData("一键配置", new Hashtable());
            if (Nova.LCT.GigabitSystem.Common.CustomTransform.IsSystemController(_hwCardType))
            {
                // Same strip-button gate as the lightspot correction handler; a click while it is
                // held is ignored.
                if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
                {
                    bool isEnabled = HideOtherModules(CurDisplayModule.QuickScreenConfig);
                    if (!_isColseDisplayAdjustment)
                    {
                        _isColseDisplayAdjustment = !_isColseDisplayAdjustment;
                        Interlocked.Exchange(ref _stripBtLockState, 0);
                        return;
                    }

                    if (!isEnabled)
                    {
                        Interlocked.Exchange(ref _stripBtLockState, 0);
                        return;
                    }
                    // Built with the flag pair (true, false) instead of the lightspot path's
                    // (false, true), and given the shared fields directly rather than clones.
                    using (FrmSysConfigMode frmConfig = new FrmSysConfigMode(true, false))
                    {
                        frmConfig.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
                        _fontAdjust.Attach(frmConfig);
                        frmConfig.ServerProxy = _proxy;
                        frmConfig.SenderProp = _senderProp;
                        frmConfig.SenderPropDict = _sysCOMSenderDict; // 发送卡属性字典
                        frmConfig.ScanBoardProp = _scanBoardProp;
                        frmConfig.LEDDisplayInfo = _ledDisplayInfoList;
                        frmConfig.SenderReduInfoList = _senderReduInfoList;
                        frmConfig.SenderModulationInfoList = _senderModulationInfoList;
                        frmConfig.ChipBuildInAttributeDict = _chipInherentPropertyDict;
                        frmConfig.SenderReduInfoDic = _senderRedundancyDic;
                        frmConfig.SenderModulationInfoDic = _senderModulationDict;
                        frmConfig.AllCommPortLedDisplayDic = _allCommPortLedDisplayDic;
                        frmConfig.StartPosition = FormStartPosition.CenterParent;
                        frmConfig.ScreenConfigType = ScreenConfigType.QuickScreenConfig;
                        // Three outcomes: Cancel releases the gate and changes nothing; OK applies
                        // the results and builds a fresh quick config form; any other result falls
                        // through to the adoption and showing code below.
                        DialogResult ret = frmConfig.ShowDialog(this);
                        if (ret == DialogResult.Cancel)
                        {
                            Interlocked.Exchange(ref _stripBtLockState, 0);
                            return;
                        }
                        else if (ret == DialogResult.OK)
                        {
                            // Results are copied back only when SendSysCfgRes is Success; on any
                            // other value the shared data stays as it was and no new form is
                            // built, but the gate is still released.
                            if (frmConfig.SendSysCfgRes == FrmSysConfigMode.SendSysConfigRes.Success)
                            {
                                LEDDisplayInfoList = frmConfig.LEDDisplayInfo;

                                if (frmConfig.ScanBoardProp != null)
                                {
                                    this.ScanBoardProp = frmConfig.ScanBoardProp;
                                }

                                // The all-port display dictionary and the redundancy dictionary
                                // are taken over only when the dialog reports that they changed.
                                if (frmConfig.IsAllCommInfoChanged)
                                {
                                    AllCommPortLedDisplayDic = frmConfig.AllCommPortLedDisplayDic;
                                    SenderReduInfoDic = frmConfig.SenderReduInfoDic;
                                }

                                // Any live quick config form is disposed first, since
                                // CreateQuickScreenConfigDialog overwrites _quickScreenConfig with
                                // a new instance.
                                if (_quickScreenConfig != null && !_quickScreenConfig.IsDisposed)
                                {
                                    _quickScreenConfig.Dispose();
                                }
                                CreateQuickScreenConfigDialog(frmConfig.LEDDisplayInfo, frmConfig.SenderReduInfoList, frmConfig.SelectedPortName, frmConfig.ScanBoardInfo, false);
                            }
                            Interlocked.Exchange(ref _stripBtLockState, 0);
                            return;
                        }
                        // Reached only for a result that is neither Cancel nor OK; the dialog's
                        // card type, port, redundancy list and sender properties replace this
                        // form's own.
                        HWCardType = frmConfig.HWCardType;
                        _selectedPortName = frmConfig.SelectedPortName;
                        _senderReduInfoList = frmConfig.SenderReduInfoList;
                        //快速屏体配置修改后同步到LED全局配置界面
                        _senderProp = frmConfig.SenderProp;
                        // The message form is hidden while the quick config form is up;
                        // _bShowMessageForm records that it was visible, and the new form's
                        // VisibleChanged is wired to OnReShowMessageForm.
                        if (this._commuMessageForm.Visible)
                        {
                            _bShowMessageForm = true;
                            this._commuMessageForm.Hide();
                        }
                        if (_quickScreenConfig != null && !_quickScreenConfig.IsDisposed)
                        {
                            _quickScreenConfig.Dispose();
                        }
                        // The new form is built from the dialog's data, restored if minimized,
                        // raised and centred over this form by SetChildFrmShowCenter.
                        CreateQuickScreenConfigDialog(frmConfig.LEDDisplayInfo, frmConfig.SenderReduInfoList, frmConfig.SelectedPortName, frmConfig.ScanBoardInfo, false);

                        if (_quickScreenConfig.WindowState == FormWindowState.Minimized)
                        {
                            _quickScreenConfig.WindowState = FormWindowState.Normal;
                        }
                        _quickScreenConfig.BringToFront();
                        SetChildFrmShowCenter(this, _quickScreenConfig);
                    }
                    // Released after the using block has disposed the dialog.
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }

        private void CreateQuickScreenConfigDialog(List<ILEDDisplayInfo> ledDisplayInfoList, List<SenderRedundancyInfo> senderReduList, string selectPortName, ScanBoardCardVer scanBoardVersionInfo, bool isAsynchronous)
        {
            // Creates a new quick config form on every call and overwrites _quickScreenConfig
            // without disposing the old one, so callers dispose any live instance first. The form
            // receives the current proxy, sender and scan board properties, module cabinet
            // database, chip property dictionary, card type, port and program config.
            _quickScreenConfig = new Nova.LCT.GigabitSystem.UI.Frm_SmartConfigScreen(_proxy, _senderProp, _scanBoardProp, _moduleCabinetDB, _chipInherentPropertyDict, _hwCardType, selectPortName, _programConfig, isAsynchronous);
            _quickScreenConfig.UpdateLanguage(_ledScreenConfigLangFile, _protocalLangFile);
            _quickScreenConfig.UpdateFont(_softwareFont);
            _quickScreenConfig.SenderReduInfoList = senderReduList;
            _quickScreenConfig.LEDDisplayInfo = ledDisplayInfoList;
            _quickScreenConfig.ScanBoardVersionInfo = scanBoardVersionInfo;
            // The handlers are attached to the new instance only. The form is not shown here; each
            // caller decides how to show it.
            _quickScreenConfig.VisibleChanged += OnReShowMessageForm;
            _quickScreenConfig.EnterAdvancedConfigModeEvent += OnEnterAdvancedMode;
        }

        // 当进入高级模式触发的事件处理函数
        private void OnEnterAdvancedMode(object sender, Nova.LCT.GigabitSystem.UI.EnterAdvancedConfigModeEventArgs args)
        {
            // Scan board properties and version info from the quick config form are adopted only
            // when its config file loaded; otherwise the current ones are kept. The advanced UI is
            // shown in either case.
            if (args.IsLoadConfigFileSuccess)
            {
                _scanBoardProp = args.ScanBoardProp;
                _scanBoardVersionInfo = args.ScanBoardVersionInfo;
            }

            ShowAdvancedConfigUI();
        }

        private void ShowAdvancedConfigUI()
        {
            // For a system controller the advanced LED screen config form is shown; for TD15 a TV
            // screen config dialog is used instead; any other card type does nothing.
            if (Nova.LCT.GigabitSystem.Common.CustomTransform.IsSystemController(_hwCardType))
            {
                // For KU10 the field rate is forced to 60 and both graphics dimensions to
                // UInt16.MaxValue (65535) before they are handed to the screen config form.
                if (_hwCardType == NSCardType.KU10)
                {
                    _senderProp.FieldRate = 60;
                    _graphicsDVIPortInfo.GraphicsWidth = UInt16.MaxValue;
                    _graphicsDVIPortInfo.GraphicsHeight = UInt16.MaxValue;
                }

                if (this._commuMessageForm.Visible)
                {
                    _bShowMessageForm = true;
                    this._commuMessageForm.Hide();
                }
                // The advanced form is created on first use or after it was disposed, from the
                // quick form's display info, port and redundancy list.
                if (_ledScreenConfig == null || _ledScreenConfig.IsDisposed)
                {
                    CreateScreenConfigDialog(_quickScreenConfig.LEDDisplayInfo, _quickScreenConfig.SelectedPortName, _quickScreenConfig.SenderReduInfoList, false);
                }
                // The form is refilled when it is hidden or when the quick form now has a
                // different port; if it is already visible on the same port it is only restored
                // and raised.
                if (!_ledScreenConfig.Visible || _ledScreenConfig.SelectedPortName != _quickScreenConfig.SelectedPortName)
                {
                    _ledScreenConfig.SelectedPortName = _quickScreenConfig.SelectedPortName;
                    _ledScreenConfig.SenderModulationInfoList = _senderModulationInfoList;
                    // Display info for the port comes from _allCommPortLedDisplayDic when it has
                    // an entry for it; otherwise the quick form's list is used.
                    if (_allCommPortLedDisplayDic.ContainsKey(_quickScreenConfig.SelectedPortName))
                    {
                        _ledScreenConfig.LEDDisplayInfo = _allCommPortLedDisplayDic[_quickScreenConfig.SelectedPortName];
                    }
                    else
                    {
                        _ledScreenConfig.LEDDisplayInfo = _quickScreenConfig.LEDDisplayInfo;
                    }
                    _ledScreenConfig.HWCardType = _quickScreenConfig.HWCardType;
                    _ledScreenConfig.SenderReduInfoList = _senderReduInfoList;
                    _ledScreenConfig.ScanBoardProp = _scanBoardProp;
                    // ModalID of the shared sender properties is set to the numeric card type
                    // before that same object is handed to the form.
                    _senderProp.ModalID = (int)_hwCardType;
                    _ledScreenConfig.SenderProp = _senderProp;
                    _ledScreenConfig.ModuleCabinetDB = _moduleCabinetDB;
                    _ledScreenConfig.GraphicsDVIInfo = _graphicsDVIPortInfo;
                    _ledScreenConfig.CurUserLoginType = _userLoginInfo.UserLoginType;
                    _ledScreenConfig.SaveDataToHW = _saveDataToHWInfo;
                    _ledScreenConfig.IsDemoMode = _isNoHardware;
                    _ledScreenConfig.IsTestMode = _isDemoMode;
                    _ledScreenConfig.ScanBoardInfo = _scanBoardVersionInfo;
                    // isTheAsynchronous is derived from the port's module ID in the equipment
                    // table. An empty port or an exception gives false; a port that is not in the
                    // table leaves the previous value.
                    if (!string.IsNullOrEmpty(_quickScreenConfig.SelectedPortName))
                    {
                        try
                        {
                            if (_quickScreenConfig.ServerProxy.EquipmentTable.ContainsKey(_quickScreenConfig.SelectedPortName))
                            {
                                int moduleID = _quickScreenConfig.ServerProxy.EquipmentTable[_quickScreenConfig.SelectedPortName].ModuleID;
                                if (Nova.LCT.GigabitSystem.Common.HardwareInfo.HardwareInfoList.IsAsynchronous(moduleID))
                                {
                                    _ledScreenConfig.isTheAsynchronous = true;
                                }
                                else { _ledScreenConfig.isTheAsynchronous = false; }
                            }
                        }
                        catch (Exception ex)
                        {
                            Nova.LCT.GigabitSystem.Log.SystemLogCtrl.Error("Exception" + ex.Message + ":" + ex.StackTrace);
                            _ledScreenConfig.isTheAsynchronous = false;
                        }
                    }
                    else
                    {
                        _ledScreenConfig.isTheAsynchronous = false;
                    }
                    _ledScreenConfig.SetQuickConfigButtonVisible(true);
                    SetChildFrmShowCenter(this, _ledScreenConfig);
                    _ledScreenConfig.isRefreshForm = true;
                }
                else
                {
                    if (_ledScreenConfig.WindowState == FormWindowState.Minimized)
                    {
                        _ledScreenConfig.WindowState = FormWindowState.Normal;
                    }
                    _ledScreenConfig.BringToFront();
                }
                //解决LED修总菜单栏切换后状态反馈问题
                _ledScreenConfig.UpdateLEDScreenConfigSelectedTab();
            }
            else if (_hwCardType == NSCardType.TD15)
            {
                // The TV config needs exactly one display info, and it must be a
                // ComplexLEDDisplayInfo; the dialog is shown modally with the selected port, proxy
                // and chip properties.
                if (_ledDisplayInfoList != null && _ledDisplayInfoList.Count == 1 && _ledDisplayInfoList[0] is ComplexLEDDisplayInfo)
                {
                    Nova.LCT.GigabitSystem.UI.Frm_TVScreenConfig tvScreenConfigForm = new
                        Nova.LCT.GigabitSystem.UI.Frm_TVScreenConfig(_selectedPortName,
                        _proxy, (ComplexLEDDisplayInfo)_ledDisplayInfoList[0], _chipInherentPropertyDict, 60);
                    tvScreenConfigForm.ShowDialog();
                }
                else
                {
                    string showInfo = string.Empty;
                    // When _hsLangTable has no localized text for "TVCardScreenInfoError", the
                    // built-in text is shown instead.
                    if (!Nova.LCT.GigabitSystem.Common.CustomTransform.GetLanguageString("TVCardScreenInfoError", _hsLangTable, out showInfo))
                    {
                        showInfo = "电视卡屏体信息不正确！";
                    }
                    Nova.Windows.Forms.CustomMessageBox.ShowCustomMessageBox(this, showInfo, "", MessageBoxButtons.OK, Nova.Windows.Forms.MessageBoxIconType.Warning);
                    return;
                }
            }
        }

        //生成快速配置界面的委托方法
        private void OnReturnToQuickConfigScreenMode(object sender, ScanBoardProperty scanBoard)
        {
            // A null scanBoard keeps the current _scanBoardProp; otherwise the result of its
            // Clone() is stored. The quick config form is then rebuilt.
            if (scanBoard != null)
            {
                _scanBoardProp = (ScanBoardProperty)scanBoard.Clone();
            }
            ShowQuickConfigUI();
        }

        //生成快速屏体配置界面
        private void ShowQuickConfigUI()
        {
            if (Nova.LCT.GigabitSystem.Common.CustomTransform.IsSystemController(_hwCardType))
            {
                // Takes the same strip-button gate as the other config paths. The new quick config
                // form is built from the advanced form's current display info, redundancy list,
                // port and scan board info, so _ledScreenConfig must already exist.
                if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
                {
                    bool isEnabled = HideOtherModules(CurDisplayModule.QuickScreenConfig);
                    if (_quickScreenConfig != null && !_quickScreenConfig.IsDisposed)
                    {
                        _quickScreenConfig.Dispose();
                    }
                    CreateQuickScreenConfigDialog(_ledScreenConfig.LEDDisplayInfo, _ledScreenConfig.SenderReduInfoList, _ledScreenConfig.SelectedPortName, _ledScreenConfig.ScanBoardInfo, false);
                    if (_quickScreenConfig.WindowState == FormWindowState.Minimized)
                    {
                        _quickScreenConfig.WindowState = FormWindowState.Normal;
                    }
                    _quickScreenConfig.BringToFront();
                    SetChildFrmShowCenter(this, _quickScreenConfig);
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }
        private void EquiSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The state form is disposed when the using block ends, after the modal dialog closes.
            using (Nova.GigabitController.StateSetting.SenderStateForm _stateForm = new Nova.GigabitController.StateSetting.SenderStateForm(_proxy))
            {
                _stateForm.UpdateFont(_softwareFont);
                _stateForm.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
                _stateForm.ShowInTaskbar = false;
                _stateForm.StartPosition = FormStartPosition.CenterScreen;
                _stateForm.ShowDialog(this);
            }
        }

        //高卡继电器
        private void LightToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A fresh light form on _proxy is created for each click and shown modally.
            KT8RelaySwitch.LightForm _lightForm = new KT8RelaySwitch.LightForm(_proxy);
            _lightForm.UpdateFont(_softwareFont);
            _lightForm.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
            _lightForm.ShowInTaskbar = false;
            _lightForm.StartPosition = FormStartPosition.CenterScreen;
            _lightForm.ShowDialog(this);
        }

        //更新高卡继电器菜单状态
        private void VisibleLightTool()
        {
            // A call from another thread is marshalled to the UI thread by Invoke, which runs this
            // method again there; only then is the menu visibility set from the equipment table.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    VisibleLightTool();
                }));
            }
            else
                LightToolStripMenuItem.Visible = isVisibleLightToolStripMenuItem();
        }

        //高卡阈值设置菜单
        private void ThresholdToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A fresh threshold form on _proxy is created for each click and shown modally.
            KT8RelaySwitch.ThresholdtForm _thresholdForm = new KT8RelaySwitch.ThresholdtForm(_proxy);
            _thresholdForm.UpdateFont(_softwareFont);
            _thresholdForm.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
            _thresholdForm.ShowInTaskbar = false;
            _thresholdForm.StartPosition = FormStartPosition.CenterScreen;
            _thresholdForm.ShowDialog(this);
        }
        #endregion
        #region 自动刷新相关功能
        /// <summary>
        /// 计时器函数，确定自动刷新是否结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerRefrshScanCard_Tick(object sender, EventArgs e)
        {
            // A cycle starts on a tick that finds AutoRefreshIsFinish true: the flag is cleared,
            // the count set to 1 and WriteSenderCardToGetScanerCount is called. Later ticks call
            // ReadScanerCountOfSenderCard while CurrentRefreshCount is at most
            // AutoRefreshMaxCount.
            if (!AutoRefreshIsFinish)
            {
                if (CurrentRefreshCount <= AutoRefreshMaxCount)
                {
                    ReadScanerCountOfSenderCard();
                }
                else
                {
                    // With AutoRefreshMaxCount 3, the start tick writes, the ticks at counts 1, 2
                    // and 3 read, and the tick at 4 marks the cycle finished, leaving the count at
                    // 1 after the increment below; the next tick starts a new cycle. Each cycle is
                    // one write, three reads and one idle tick.
                    AutoRefreshIsFinish = true;
                    CurrentRefreshCount = 0;
                }
                CurrentRefreshCount++;
            }
            else
            {
                AutoRefreshIsFinish = false;
                CurrentRefreshCount = 1;
                WriteSenderCardToGetScanerCount();
            }
        }

        #endregion

        /// <summary>
        /// 亮点拆分-End-
        /// </summary>
    }
}
