/*
 * Keeps the main window in step with the hardware that is detected and with the software mode.
 * Calls from worker threads are sent to the UI thread through Invoke. ChangeDeviceList rebuilds
 * the port-to-serial map and counts controllers, and calls ChangeSoftwareMode(false) when at least
 * one controller exists. ChangeSoftwareMode sets _isDemoMode and _isNoHardware and passes them to
 * every child form that is open. The other methods close those child forms, stop the image quality
 * process, show and close a modal progress form, handle screen configuration events, and start or
 * stop the function card power control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Nova.FuncCard.UI;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.SystemConfig;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using SelveTra;
using QuateRel;
using QuateRel.UI;
using Nova.Windows.Forms;

namespace Nova.GigabitController
{
    public partial class FormMain : Form, ILCTFunctionForm
    {
        #region ILCTFunctionForm

        /// <summary>
        /// Writes a status message to the server status label. When called off the UI thread it
        /// calls itself again through Invoke, so the label is only touched on its owning thread,
        /// and the caller blocks until the text is set.
        /// </summary>
        private void ChangeProcessStatus(string strMsg)
        {
            if (!InvokeRequired)
            {
                toolStripStatusLabel_ServerStatus.Text = strMsg;
            }
            else
            {
                ChangeProcessStatusDele dele = ChangeProcessStatus;

                Invoke(dele, new object[] { strMsg });
            }
        }

        /// <summary>
        /// 激活/禁用相应的菜单
        /// </summary>
        /// <param name="enable"></param>
        private void EnabledControl(bool enable)
        {
            // Only these toolbar buttons and the control menu are switched. There is no
            // InvokeRequired check here, so callers must already be on the UI thread.
            toolStripButton_Brightness.Enabled = enable;
            toolStripButton_LED.Enabled = enable;
            toolStripButton_dataBaseManager.Enabled = enable;
            toolStripButton_correction.Enabled = enable;
            toolStripButton_screenCotrol.Enabled = enable;
            toolStripMenuItem_control.Enabled = enable;
            toolStripButton_globalControl.Enabled = enable;
            toolStripButton_ProgramUpgrade.Enabled = enable;
        }

        /// <summary>
        /// Recomputes both mode flags, the window caption and the flags of the open child forms.
        /// The one input is whether a sending card is missing; demo mode comes only from the
        /// current system type.
        /// </summary>
        private void ChangeSoftwareMode(bool isNoHardware)
        {
            if (!InvokeRequired)
            {
                // Demo flags are reset first, so demo mode ends up off for every system type
                // except CICSoftware.
                _isDemoMode = false;
                Global.ImagequityIsDemo = " ";
                _isNoHardware = isNoHardware;
                if (isNoHardware)
                {
                    string strNoHardware = "";

                    if (!CustomTransform.GetLanguageString("NoHardware", _hsLangTable, out strNoHardware))
                    {
                        strNoHardware = "未检测到发送卡";
                    }


                    Text = _windowsName + "(" + strNoHardware + ")";
                }
                else
                {
                    Text = _windowsName;
                }

                // Example: CICSoftware with isNoHardware true first sets the caption to name(no
                // sending card), then replaces it with name--demo mode and sets _isDemoMode true.
                if (_curSystemType == SystemType.CICSoftware)
                {
                    string strMsg_demo = "";
                    if (!CustomTransform.GetLanguageString("DisplayDemoMode", _hsLangTable, out strMsg_demo))
                    {
                        strMsg_demo = "演示模式";
                    }

                    Text = _windowsName + "--" + strMsg_demo;

                    _isDemoMode = true;
                    Global.ImagequityIsDemo = "Demo";
                }
                // Copies the demo flag into the shared common global so code reading IsTest sees
                // the same state.
                global::LCT.Global.Global.CommonGlobal.IsTest = _isDemoMode;

                if (_ledScreenConfig != null)
                {
                    // When devices exist but no port is selected yet, the first key of the
                    // equipment table becomes the selected port. The Count check keeps
                    // FirstOrDefault from returning null.
                    if (_proxy.EquipmentTable.Count > 0 && SelectedPortName == "")
                    {
                        SelectedPortName = _proxy.EquipmentTable.Keys.FirstOrDefault();
                    }

                    // The screen config receives the no-hardware flag as IsDemoMode and the demo
                    // flag as IsTestMode. The forms below differ in which flag they receive as
                    // IsDemoMode, so keep each mapping as it is when editing.
                    _ledScreenConfig.IsDemoMode = _isNoHardware;
                    _ledScreenConfig.IsTestMode = _isDemoMode;
                }

                if (_frmGlobalSetting != null)
                {
                    _frmGlobalSetting.IsDemoMode = isNoHardware;
                }

                if (_correctionFrm != null)
                {
                    _correctionFrm.IsDemoMode = isNoHardware;
                }

                // Hardware info and point detection are the forms that take both flags separately.
                if (_frmHwInfo!= null)
                {
                    _frmHwInfo.IsDemoMode = _isDemoMode;
                    _frmHwInfo.IsNoHardware = isNoHardware;
                }

                if (_frmPointDetect != null)
                {
                    _frmPointDetect.IsDemoMode = _isDemoMode;
                    _frmPointDetect.IsNoHardWare = isNoHardware;
                }

                if (_frmStoreSetting != null)
                {
                    _frmStoreSetting.IsDemoMode = isNoHardware;
                }

                if (_frmProfessor != null)
                {
                    _frmProfessor.IsDemoMode = isNoHardware;
                }

                if (_frmSender660Setting != null)
                {
                    _frmSender660Setting.IsDemoMode = isNoHardware;
                }

                if (_displayAdjustment != null)
                {
                    _displayAdjustment.IsDemoMode = _isDemoMode;
                }
            }
            else
            {
                // From a worker thread the call is repeated on the UI thread through a blocking
                // Invoke with the same argument.
                ChangeSoftwareModeDele dele = ChangeSoftwareMode;

                Invoke(dele, new object[] { isNoHardware });
            }
        }

        /// <summary>
        /// Closes child windows in a fixed order and always returns true. The screen config,
        /// reload, quick config, display adjustment, database, correction, screen control and
        /// display test fields are set to null. The remaining forms are closed but keep their
        /// references, and the communication message form is only hidden.
        /// </summary>
        private bool CloseAllModule()
        {
            if (_ledScreenConfig != null)
            {
                // SetCloseWindow(true) is called before Close on both screen config forms, and the
                // function card gets IsCloseFrm before its Close.
                _ledScreenConfig.SetCloseWindow(true);
                _ledScreenConfig.Close();
                _ledScreenConfig = null;
            }

            if(_ledScreenReload!=null)
            {
                _ledScreenReload.Close();
                _ledScreenReload = null;
            }

            if (_quickScreenConfig != null)
            {
                _quickScreenConfig.SetCloseWindow(true);
                _quickScreenConfig.Close();
                _quickScreenConfig = null;
            }

            if (_displayAdjustment != null)
            {
                _displayAdjustment.Close();
                _displayAdjustment = null;
            }  
                        
            if (_dataBaseManager != null)
            {
                _dataBaseManager.Close();
                _dataBaseManager = null;
            }
            if (_correctionFrm != null)
            {
                _correctionFrm.Close();
                _correctionFrm = null;
            }

            if (_screenCtrl != null)
            {
                _screenCtrl.Close();
                _screenCtrl = null;
            }

            if (_commuMessageForm != null)
            {
                _commuMessageForm.Hide();
            }

            if (_frmFuncCard != null)
            {
                _frmFuncCard.IsCloseFrm = true;
                _frmFuncCard.Close();
            }

            if (_displayTest != null)
            {
                _displayTest.Close();
                _displayTest = null;
            }

            if (_frmPointDetect != null)
            {
                _frmPointDetect.Close();
            }

            if (_frmStoreSetting != null)
            {
                _frmStoreSetting.Close();
            }
            ///线条调节
            if (_frm_AdjustLines != null)
            {
                _frm_AdjustLines.Close();
            }

            //光斑校正
            if(_lightspotCorrectionFrm != null)
            {
                _lightspotCorrectionFrm.Close();
            }

            if (_frmProfessor != null)
            {
                _frmProfessor.Close();
            }
            if (_frm_DisplayModuleId != null)
            {
                _frm_DisplayModuleId.Close();
            }

            // The image quality engine is offered for closing only when its edit PID is nonzero
            // and the privatization switch is off. The result of CloseImageQuilty is not used
            // here.
            if (Global.ImagequalityEditPID != 0)
            {
                if (!SystemConfigHelper.PingBossPrivatizationSwitch)
                {
                    CloseImageQuilty();
                }
            }
            this.BringToFront();
            return true;

        }
        /// <summary>
        /// Searches the running processes for the first one named ImageQualityWindow. The user is
        /// asked to confirm: No returns false, Yes kills the process. Returns true when no such
        /// process exists, and false on any exception.
        /// </summary>
        private bool CloseImageQuilty()
        {
            try
            {
                Process[] myProc = Process.GetProcesses();
                foreach (Process aProc in myProc)
                {
                    if (aProc.ProcessName == "ImageQualityWindow")
                    {
                        string strMsg = string.Empty;
                        if (!CustomTransform.GetLanguageString("ExitimagequalityEngine", _hsLangTable, out strMsg))
                        {
                            strMsg = "是否退出画质引擎？";
                        }
                        DialogResult dr = CustomMessageBox.ShowCustomMessageBox(
                                        this,
                                        strMsg,
                                        "",
                                        MessageBoxButtons.YesNo,
                                        MessageBoxIconType.Warning);
                        if (dr != DialogResult.Yes)
                        {
                            return false;
                        }
                        // After the kill, the code waits once and then polls IsCloseImagequality
                        // with short delays. The loop exits only when it reports true;
                        // Imagequality is then cleared.
                        aProc.Kill();
                        CustomTransform.Delay(1000, 20);

                        while (true)
                        {
                            if (IsCloseImagequality())
                            {
                                Imagequality = null;
                                return true;
                            }
                            CustomTransform.Delay(100, 20);
                        }

                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Rebuilds the port-to-serial dictionary and the controller and other-device counts from
        /// the equipment table. It updates the count labels, the caption and the card type, and
        /// marshals onto the UI thread the same way as the other handlers.
        /// </summary>
        private void ChangeDeviceList(Dictionary<string, EquipmentInfo> equipmentTable)
        {
            if (!InvokeRequired)
            {
                // Counters are reset on every call, so the labels always reflect just the table
                // passed in.
                _controlSystemCount = 0;
                _otherDeviceCount = 0;

                // Only Gigabit and CICSoftware systems are processed; any other system type only
                // writes an error log.
                if (_curSystemType == SystemType.Gigabit || _curSystemType == SystemType.CICSoftware)
                {
                    _commPortSNDic.Clear();
                    // With a null table only an error is logged. Both counts stay at zero, so the
                    // labels show 0 and the caption becomes the no-sending-card text.
                    if (equipmentTable == null)
                    {
                        SystemLogCtrl.Error("ChangeDeviceList:equipmentTable为空，这样会导致异常");
                    }
                    else
                    {
                        SystemLogCtrl.Error("equipmentTable.count:"+equipmentTable.Count.ToString());
                        SystemLogCtrl.Info("FromMain===_commPortSNDic===开始");
                        foreach (string commPortName in equipmentTable.Keys)
                        {
                            EquipmentInfo tempInfo = equipmentTable[commPortName];
                            if (_commPortSNDic.ContainsKey(commPortName))
                            {
                                _commPortSNDic[commPortName] = tempInfo.FirstSenderSN;
                            }
                            else
                            {
                                _commPortSNDic.Add(commPortName, tempInfo.FirstSenderSN);
                            }

                            SystemLogCtrl.Info(string.Format("FromMain===_commPortSNDic===key:{0}===value:{1}", commPortName, tempInfo.FirstSenderSN));

                            // Any device reporting module ID 25091 disables and hides the video
                            // control menu. Nothing in this method shows it again.
                            if (equipmentTable[commPortName].ModuleID == 25091)
                            {
                                ToolStripMenuItem_VideoControl.Enabled = false;
                                ToolStripMenuItem_VideoControl.Visible = false;
                            }
                            // Each device counts as either a system controller or another device.
                            // Example: two controllers and one other device give labels 2 and 1.
                            if (CustomTransform.IsSystemController((int)tempInfo.ModuleID))
                            {
                                _controlSystemCount++;
                            }
                            else
                            {
                                _otherDeviceCount++;
                            }
                        }
                        SystemLogCtrl.Info("FromMain===_commPortSNDic===结束");
                    }

                    label_ControlSystemCount.Text = _controlSystemCount.ToString();
                    label_OtherDeviceCount.Text = _otherDeviceCount.ToString();
                    Hide1600ProConfigFunction();
                    // With at least one controller, no-hardware mode is turned off. HWCardType is
                    // then synced from the selected port's module ID; if that port is not in the
                    // table, HWCardType stays unchanged.
                    if (_controlSystemCount > 0)
                    {
                        ChangeSoftwareMode(false);
                        // The proxy's equipment lock is held across the ContainsKey check and the
                        // indexer, so the reads are serialized with any other code that takes the
                        // same lock.
                        lock (_proxy.EquimentObject)
                        {
                            if (_proxy.EquipmentTable.ContainsKey(_selectedPortName))
                            {
                                NSCardType cardType = CustomTransform.ModelIdToNSCarType((int)_proxy.EquipmentTable[_selectedPortName].ModuleID);
                                // The HWCardType setter is only called when the type actually
                                // changes.
                                if (cardType != HWCardType)
                                {
                                    HWCardType = cardType;
                                }
                            }
                        }
                    }
                    // Repeats the caption logic from ChangeSoftwareMode. Zero controllers marks
                    // the title as having no sending card, but the software mode itself is left as
                    // it was. With controllers, the demo caption ChangeSoftwareMode set stays.
                    if (!(_controlSystemCount > 0))
                    {
                        string strNoHardware = "";

                        if (!CustomTransform.GetLanguageString("NoHardware", _hsLangTable, out strNoHardware))
                        {
                            strNoHardware = "未检测到发送卡";
                        }
                        this.Text = _windowsName + "(" + strNoHardware + ")";
                    }
                    else if (!_isDemoMode)
                    {
                        this.Text = _windowsName;
                    }

                    WriteText("  5555  " + label_ControlSystemCount.Text);
                }
                else
                {
                    SystemLogCtrl.Error("FromMain===ChangeDeviceList===设备识别异常！");
                }
            }
            else
            {
                ChangeDeviceListDele dele = ChangeDeviceList;
                Invoke(dele, new object[] { equipmentTable });
            }
        }

        /// <summary>
        /// Maps a card type to its localized display name. Gigabit, CarrierBoard and Vconvertercard
        /// share the controller system text, and any other value gets the unknown text. Each lookup
        /// falls back to built-in Chinese text when the language table lacks the key.
        /// </summary>
        private string NSCardTypeToString(NSCardType cardType)
        {
            string strMsg = string.Empty;
            switch (cardType)
            {
                case NSCardType.Gigabit:
                case NSCardType.CarrierBoard:
                case NSCardType.Vconvertercard:
                    if (!CustomTransform.GetLanguageString("ControllerSystem", _hsLangTable, out strMsg))
                    {
                        strMsg = "控制系统";
                    }
                    break;

                case NSCardType.TVCard:
                    if (!CustomTransform.GetLanguageString("TVCard", _hsLangTable, out strMsg))
                    {
                        strMsg = "电视卡";
                    }
                    break;

                case NSCardType.FunctionCard:
                    if (!CustomTransform.GetLanguageString("FunctionCard", _hsLangTable, out strMsg))
                    {
                        strMsg = "多功能卡";
                    }
                    break;

                default:

                    if (!CustomTransform.GetLanguageString("Unknown", _hsLangTable, out strMsg))
                    {
                        strMsg = "未知";
                    }
                    break;
            }
            return strMsg;
        }

        /// <summary>
        /// A null or empty port name becomes the localized "none" text; any other name is returned
        /// unchanged.
        /// </summary>
        private string PortNameToString(string portName)
        {
            string strMsg = string.Empty;
            if (portName == null || portName == string.Empty)
            {
                if (!CustomTransform.GetLanguageString("HaveNone", _hsLangTable, out strMsg))
                {
                    strMsg = "无";
                }
            }
            else
            {
                strMsg = portName;
            }
            return strMsg;
        }

        /// <summary>
        /// A count of zero is shown as the localized unknown text rather than 0; any other value,
        /// negative included, is printed as it is.
        /// </summary>
        private string EquipmentCountToString(int equipmentCount)
        {
            string strMsg = string.Empty;
            if (equipmentCount == 0)
            {
                if (!CustomTransform.GetLanguageString("Unknown", _hsLangTable, out strMsg))
                {
                    strMsg = "未知";
                }
            }
            else
            {
                strMsg = equipmentCount.ToString();
            }
            return strMsg;
        }
        #endregion

        #region ScreenConfig

        /// <summary>
        /// Takes the cabinet database from the screen config, so _ledScreenConfig must be set
        /// whenever this event is raised.
        /// </summary>
        private void OnDataBaseChangeEvent(object sender, EventArgs e)
        {
            _moduleCabinetDB = _ledScreenConfig.ModuleCabinetDB;
        }

        /// <summary>
        /// Only successful updates are applied. The list is stored and also cached per port through
        /// ResetCommDisplayInfoList.
        /// </summary>
        private void OnScreenInfoChangedEvent(object sender, ScreenInfoChangedEventArgs e)
        {
            if (e.IsSuccessful)
            {
                _ledDisplayInfoList = e.LEDDisplayInfoList;
                ResetCommDisplayInfoList(e.CommPortName, e.LEDDisplayInfoList);
                bool isHaveHwScreenList = false;
                // The no-screen panel is shown only when this update is empty and no port in
                // AllCommPortLedDisplayDic holds a non-empty list. Example: the current port
                // reports 0 screens and another port has 2, so the panel stays hidden.
                if (_ledDisplayInfoList == null || _ledDisplayInfoList.Count == 0)
                {
                    if (AllCommPortLedDisplayDic.Count > 0)
                    {
                        foreach (string strPortName in AllCommPortLedDisplayDic.Keys)
                        {
                            if (AllCommPortLedDisplayDic[strPortName] != null && AllCommPortLedDisplayDic[strPortName].Count != 0)
                            {
                                isHaveHwScreenList = true;
                                break;
                            }
                        }
                    }
                }


                if (_ledDisplayInfoList == null || _ledDisplayInfoList.Count <= 0)
                {
                    if (isHaveHwScreenList)
                    {
                        panel_noScreenInfo.Visible = false;
                    }
                    else
                    {
                        panel_noScreenInfo.Visible = true;
                    }
                }
                else
                {
                    panel_noScreenInfo.Visible = false;
                }
            }
        }
        /// <summary>
        /// Failed updates are ignored, so the previous modulation list stays in place.
        /// </summary>
        private void OnSenderModulationInfoChangedEvent(object sender, SenderModulationInfoChangedEventArgs e)
        {
            if (e.IsSuccessful)
            {
                SenderModulationInfoList = e.SenderModulationInfoList;
                ResetCommSenderModulationInfoList(e.CommPortName, e.SenderModulationInfoList);
            }
        }
        /// <summary>
        /// Redundancy info is read from the screen config and cached under the screen config's own
        /// selected port, not the port selected on this form.
        /// </summary>
        private void OnReduInformationChangeEvent(object sender, EventArgs e)
        {
            SenderReduInfoList = _ledScreenConfig.SenderReduInfoList;
            ResetCommReduInfo(_ledScreenConfig.SelectedPortName, _ledScreenConfig.SenderReduInfoList);
        }


        /// <summary>
        /// Saves only when a proxy exists, hardware is present and the screen config is open. The
        /// solidify state is set before SaveToHardware, with this form as the owner.
        /// </summary>
        private void SaveHWParameters()
        {
            if (_proxy != null)
            {
                if (!_isNoHardware && _ledScreenConfig != null)
                {
                    _ledScreenConfig.SetHWSolidifyStata(true, true);
                    _ledScreenConfig.SaveToHardware(this);
                }
            }
        }

        #endregion

        #region ProcessForm

        /// <summary>
        /// Shows the custom message box on the UI thread. When called from a worker thread, the
        /// DialogResult returned by Invoke is cast back and passed to that thread.
        /// </summary>
        private DialogResult ShowCustomMessageBox(Form parent, string sMsg, string sTitle, MessageBoxButtons Button, MessageBoxIconType messageType)
        {
            if (!InvokeRequired)
            {
                return CustomMessageBox.ShowCustomMessageBox(parent, sMsg, sTitle, Button, messageType);
            }

            ShowCustomMessageBoxDele dele = ShowCustomMessageBox;

            return (DialogResult)Invoke(dele, new object[] { parent, sMsg, sTitle, Button, messageType });
        }
        /// <summary>
        /// Always ends by showing a new Form_ProcessingEx; a still-live previous one is disposed
        /// first. ShowDialog blocks until the form closes, and through Invoke a worker caller stays
        /// blocked as well.
        /// </summary>
        private void ShowProcessForm(string msg, bool isShowCancelButton)
        {
            if (!InvokeRequired)
            {
                if (_processForm == null || _processForm.IsDisposed)
                {
                    _processForm = new Form_ProcessingEx();
                }
                else
                {
                    _processForm.Dispose();
                }
                _processForm = new Form_ProcessingEx();
                _processForm.StartPosition = FormStartPosition.CenterParent;
                _processForm.IsShowCancelButton = isShowCancelButton;
                _processForm.ProcessText = msg;
                _processForm.ShowDialog();
            }
            else
            {
                ShowProcessFormDele dele = ShowProcessForm;

                Invoke(dele, new object[] { msg, isShowCancelButton });
            }
        }

        /// <summary>
        /// Closes and disposes the progress form only if it is still alive; otherwise nothing
        /// happens. The reference is kept, and ShowProcessForm checks IsDisposed.
        /// </summary>
        private void CloseProcessForm()
        {
            if (!InvokeRequired)
            {
                if (_processForm != null && !_processForm.IsDisposed)
                {
                    _processForm.Close();
                    _processForm.Dispose();
                }
            }
            else
            {
                CloseProcessFormDele dele = CloseProcessForm;
                Invoke(dele);
            }
        }
        #endregion

        #region EventHandle
        /// <summary>
        /// The monitor start is queued with BeginInvoke before the modal progress form is shown.
        /// ShowDialog keeps pumping messages, so the queued action runs while the progress form is
        /// up.
        /// </summary>
        private void OnOneErrInfoFrm_ClickErrInfoEvent(string displayName, MonitorDisplayType curType)
        {
            Action action = () =>
            {
                CustomTransform.Delay(100, 20);
                // Builds the command as the display name and the integer type value. Example:
                // display Screen1 with type value 2 gives OpenMonitoring|Screen1,2.
                AsyncOpenMonitor(true, "OpenMonitoring|" + displayName + "," + (int)curType);
            };
            string strMsg = string.Empty;
            BeginInvoke(action);
            if (!CustomTransform.GetLanguageString("OpenMonitorFunc", _hsLangTable, out strMsg))
            {
                strMsg = "正在启动监控功能，请稍候...";
            }
            ShowProcessForm(strMsg, false);
        }
        #endregion

        #region 检测工具上下电控制
        // 上下电线程
        private void StartPowerThread()
        {
            // Polls _isConnectServer with a delay per pass, for at most DELAYCYCTIME passes. After
            // that, StartCustomPowerControl(false) is invoked on the UI thread whether or not the
            // server connected, and the loop ends.
            int loop = 0;
            while (true)
            {
                if (!_isConnectServer && loop < DELAYCYCTIME)
                {
                    loop++;
                    CustomTransform.Delay(1000, 5);
                }
                else
                {
                    StartPowerForm Dele = StartCustomPowerControl;
                    Invoke(Dele, new object[] { false });
                    break;
                }
            }
        }
        private void StartCustomPowerControl(bool isShowFrm = false)
        {
            // Power control needs the LCTServerMessageProxy; with any other proxy this returns
            // without doing anything.
            if (!(_proxy is LCTServerMessageProxy))
            {
                return;
            }
            // The function card form is created only when it is missing or disposed, and its power
            // thread starts only at creation; an existing form is reused. Language files and font
            // are refreshed on every call.
            if (_frmFuncCard == null || _frmFuncCard.IsDisposed)
            {
                _frmFuncCard = new Frm_FuncCardManagement((LCTServerMessageProxy)_proxy);
                _frmFuncCard.StartCustomPowerThread();
            }
            _frmFuncCard.UpdateLanguage(_frmFuncCardLangFile, _protocalLangFile);
            _frmFuncCard.UpdateFont(_softwareFont);
            // The form is shown only when asked and not already visible. StartPowerThread passes
            // false, so from there the form stays hidden.
            if (isShowFrm && !_frmFuncCard.Visible)
            {
                _frmFuncCard.Show();
            }
        }

        private void StopCustomPowerControl()
        {
            // The power thread is stopped before the form closes. The reference is then cleared,
            // so the next StartCustomPowerControl builds a new form and starts its thread again.
            if (_frmFuncCard != null)
            {
                _frmFuncCard.StopCustomPowerThread();
                _frmFuncCard.IsCloseFrm = true;
                _frmFuncCard.Close();
                _frmFuncCard = null;
            }
        }
        #endregion
    }
}
