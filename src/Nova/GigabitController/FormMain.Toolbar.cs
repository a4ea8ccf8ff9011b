/*
 * Handles the main window's toolbar and menu clicks, the completion of hardware requests, the
 * reads for each communication port, and the final cleanup of resources. Most toolbar handlers
 * share one guard, _stripBtLockState, which they claim with Interlocked.Exchange. A handler then
 * creates its child form or reuses a live one, calls HideOtherModules for its module, and centres
 * the form with SetChildFrmShowCenter only when that call succeeds. The _isColseDisplayAdjustment
 * flag is set by the display adjustment window's close event, and it can make the next library,
 * correction or screen control click release the guard without showing anything. Menu items
 * forward to the matching toolbar handler with null arguments. User-facing text comes from
 * _hsLangTable through CustomTransform.GetLanguageString, with built-in fallback text used
 * whenever the key lookup returns false.
 */
using LCT.Global;

using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Collections; 
using System.Threading;
using System.Diagnostics;

using Nova.LCT.GigabitSystem.UI;

using Nova.LCT.GigabitSystem.Common;
using SelveTra;
using Nova.LCT.Message.Client;
using Nova.IO.Port;
using Nova.Message.Common;
using Nova.Windows.Forms;
using System.Drawing;
using System.IO;
using Nova.Control;
using Nova.LCT.GigabitSystem.Common.Define;
using Nova.LCT.GigabitSystem.Control;
using Nova.LCT.GigabitSystem.CommonInfoAccessor;
using Nova.LCT.GigabitSystem.ComprehensiveLib;
using Nova.FuncCard.Management.COMMON;
using Nova.LCT.GigabitSystem.EDIDGenerator;
using CloudBuryPointManager;
using CloudBuryPointManager.ShenceData;
using CloudBuryPointManager.Mode;
using CloudBuryPointManager.Logic;
using CloudBuryPoint;
using Nova.LCT.GigabitSystem.CloudServerManager;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.ModuleCabinetDataBase;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.GigabitSystem.HWDataModel;
using Nova.LCT.GigabitSystem.CommunicationMessageForm;
using Nova.LCT.GigabitSystem.ModuleCabinetDataBase.Accessor;
using Nova.LCT.GigabitSystem.HardwareFiles;
using Nova.GigabitController.ProgramInnerData;
using Nova.LCT.GigabitSystem.LEDConfigAccessor;
using Nova.LCT.GigabitSystem.MonitorClientManager;
using Nova.LCT.GigabitSystem.UILanguage;
using Nova.LCT.GigabitSystem.AsyncDeviceLogin;
using Nova.LCT.GigabitSystem.HardwareFiles.Services;
using LCT.Global.UIEnum;
using Nova.LCT.LctCommon.LctCommonUtil;
using Nova.LCT.GigabitSystem.CombineDisplayFileWatcher;
using Nova.LCT.GigabitSystem.UI.Colake;
using Nova.LCT.LctCommon;
using LCT.Global.UIEnum.WindowTitle;

namespace Nova.GigabitController
{
    public partial class FormMain : Form, ILCTFunctionForm
    {
          #region 绑定事件相关方法
        /// <summary>
        /// Callback for hardware requests, which branches on strTag. A failure is any result among
        /// packageRes, comRes and ackType that is not Ok. Tags not handled in the branch taken are
        /// ignored. For example, a successful "SetSender_SoftwareSpace" shows nothing, and a failed
        /// "SetEthernetPortScannerXY_Complete" shows nothing.
        /// </summary>
        private void RequestComplete(PackageResults packageRes, CommResults comRes,
                                           AckResults ackType, string strTag, PackageBase pack)
        {
            // All three results must be Ok to reach the success branch, so one failing layer is
            // enough to count the request as failed.
            if (AckResults.Ok != ackType || CommResults.Ok != comRes || PackageResults.Ok != packageRes)
            {
                if ("SetSender_SoftwareSpace" == strTag)
                {
                    string strInfo = string.Empty;
                    // GetLanguageString returns false when the key cannot be resolved, and the
                    // hard-coded text is used instead. The same pattern appears throughout this
                    // file.
                    if (!CustomTransform.GetLanguageString("SaveScreenInfoFault", _hsLangTable, out strInfo))
                    {
                        strInfo = "屏体信息存储到硬件失败！";
                    }
                    CustomMessageBox.ShowCustomMessageBox(this, strInfo, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
                }
                else if ("ReadControllerModelId" == strTag)
                {
                    string strInfo = string.Empty;
                    if (!CustomTransform.GetLanguageString("UnknownDeviceType", _hsLangTable, out strInfo))
                    {
                        strInfo = "读取硬件类型失败，无法判断硬件种类！";
                    }
                    CustomMessageBox.ShowCustomMessageBox(this, strInfo, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
                    // With no known hardware type, further operations are blocked by disabling the
                    // controls.
                    EnabledControl(false);
                }
            }
            else
            {
                if ("SetEthernetPortScannerXY_Complete" == strTag)
                {
                    string strInfo = string.Empty;
                    if (!CustomTransform.GetLanguageString("SendScreenInfoSuccessful", _hsLangTable, out strInfo))
                    {
                        strInfo = "发送屏体信息到硬件成功！";
                    }
                    CustomMessageBox.ShowCustomMessageBox(this, strInfo, "", MessageBoxButtons.OK, MessageBoxIconType.Information);
                }
                else if ("ReadControllerModelId" == strTag)
                {
                    int bModuleId;
                    // The ack package is cast to PackageRequestReadData. This cast holds only for
                    // the ReadControllerModelId request that produced this tag.
                    TGProtocolParser.ParseControllerModelId((PackageRequestReadData)pack, out bModuleId);
                    // The model id is mapped to a card type through the HWCardType property. The
                    // log line and the check below read the _hwCardType field after this
                    // assignment.
                    HWCardType = CustomTransform.ModelIdToNSCarType(bModuleId);
                    SystemLogCtrl.Info("读取到设备类型:" + _hwCardType.ToString());
                    // The code treats the mapped value 0xffff as unrecognised hardware. It shows
                    // the NoModuleID error and disables the controls, just as the failed read
                    // does.
                    if ((int)_hwCardType == 0xffff)
                    {
                        string strInfo = string.Empty;
                        if (!CustomTransform.GetLanguageString("NoModuleID", _hsLangTable, out strInfo))
                        {
                            strInfo = "设备类型未知，无法继续操作！";
                        }
                        CustomMessageBox.ShowCustomMessageBox(this, strInfo, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
                        EnabledControl(false);
                    }
                }
            }
        }

        /// <summary>
        /// 读取某个通讯端口对应的屏体信息
        /// </summary>
        private void ReadOneCommPortScreenInfo(string commPort, NSCardType cardType)
        {
            // Replaces the shared _screenInfoAccessor with one bound to this port and card type.
            // The loaded screen info is delivered to OnReadScreenInfoCompelete.
            _screenInfoAccessor = new ScreenInfoAccessor(_proxy, cardType, commPort);
            HWSoftwareSpaceRes res = _screenInfoAccessor.LoadDviScreenInfoFromHW(OnReadScreenInfoCompelete);
        }

        /// <summary>
        /// 读取某个通讯端口对应的冗余信息
        /// </summary>
        private void ReadOneCommPortRedundancyInfo(string commPort, NSCardType cardType)
        {
            // Uses a local accessor, so nothing else holds it. Results arrive only through
            // OnReadReduInfoComplete.
            RedundancyInfoAccessor reduInfoAccessor = new RedundancyInfoAccessor(_proxy, cardType, commPort);
            reduInfoAccessor.LoadReduInfoFromHW(OnReadReduInfoComplete);
        }
        
        /// <summary>
        /// 读取某个通讯端口对应的发送卡固有信息
        /// </summary>
        private void ReadOneCommPortSenderInherent(string commPort)
        {
            //输出发送卡固有属性
            _senderPropAccessor = new SenderPropertyAccessor(_proxy, commPort);
            // Assigns the _senderPropAccessor field, and ReadOneCommPortHDMIInfo later uses that
            // same field. For this reason this method must run before the HDMI read for a port.
            // The commPort is passed again as the callback's context so the completion can tell
            // which port answered.
            _senderPropAccessor.GetInherentSetting(0, OnCompleteReadSenderInherent, commPort);
        }

        /// <summary>
        /// Reuses _senderPropAccessor rather than creating one. If no inherent read has run first,
        /// the field has not been assigned by this file's code.
        /// </summary>
        private void ReadOneCommPortHDMIInfo(string commPort)
        {
            //输出发送卡HDMI配置信息
            _senderPropAccessor.GetHDMISetting(0, OnCompleteReadHDMISetting, commPort);
        }

        private void ReadOneCommPortSenderModulation(string commPort, NSCardType cardType)
        {
            // Replaces the shared _senderModulationInfoAccessor for this port. Completion is
            // reported to OnReadSenderModulationInfoComplete.
            _senderModulationInfoAccessor = new SenderModulationInfoAccessor(_proxy, cardType, commPort);
            _senderModulationInfoAccessor.LoadSenderModulationInfoFromHW(OnReadSenderModulationInfoComplete);
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Builds a call chain string from the current stack. Frames from index 1 onward are
        /// walked, so this method itself is skipped, and each caller is prepended. The result
        /// therefore reads outermost first, for example "Outer()-&gt;Inner()".
        /// </summary>
        private static string GetStackTraceModelName()
        {
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
            var frames = trace.GetFrames();
            string stopstr = "ResponseWrite,ResponseWriteError,";
            string retStr = string.Empty;
            string method = string.Empty;
            // The walk stops at the first frame whose GetILOffset is -1. Frames past that point
            // are not included.
            for (int i = 1; i < frames.Length; i++)
            {
                if (-1 == frames[i].GetILOffset())
                {
                    break;
                }
                method = frames[i].GetMethod().Name;
                // Methods named in stopstr are left out of the chain, but the walk continues past
                // them.
                if (stopstr.Contains(method))
                {
                    continue;
                }
                retStr = method + "()->" + retStr;
            }
            trace = null;
            frames = null;
            method = null;
            stopstr = null;
            // Strips the trailing "->" that the last prepend leaves behind. TrimEnd removes any
            // run of '-' and '>' characters at the end.
            return retStr.TrimEnd(new char[] { '-', '>' });
        }
        /// <summary>
        /// 最后清除主窗体资源
        /// </summary>
        private void FinallyClearResource()
        {
            // Teardown runs in a fixed order inside one try block. An exception at any step logs
            // the error and skips every step after it, including saving the config and closing the
            // started processes.
            try
            {
                if (null != _uc_MonitorInfo)
                {
                    // Unsubscribes before the proxy goes away, so the monitor's fault and alarm
                    // clicks no longer reach this form.
                    _uc_MonitorInfo.OneErrInfoFrm.ClickFaultOrAlarmInfoEvent -= OnOneErrInfoFrm_ClickErrInfoEvent;
                }
                if (null != _proxy)
                {
                    // The proxy is cast to the concrete type that matches _curSystemType to
                    // unregister it. Other system types go straight to Terminate without
                    // unregistering.
                    if (SystemType.RectifierCard == _curSystemType)
                    {
                        (_proxy as LCTServerMessageProxy).UnRegister();
                        
                    }
                    else if (_curSystemType == SystemType.NetcardGigabit)
                    {
                        (_proxy as LCTServerNetProxy).UnRegister();
                    }
                    _proxy.Terminate();
                }
                if (null != _moduleCabinetDB)
                {
                    _moduleCabinetDB.Close();
                }

                if (null != _reRegisterTimer)
                {
                    // Stops the re-register timer so it cannot fire against the terminated proxy.
                    _reRegisterTimer.Dispose();
                }

                // 保存配置选项
                bool isSuc = ProgramConfig.SaveConfigFile(ConstValue.APPLICATION_CONFIG_FILE, _programConfig);

                // 关闭通过主页面打开的文件
                if (null != _myStartProcessList)
                {
                    // CloseMainWindow asks each started process, such as the calculator opened
                    // from the menu, to close its window. Processes that have already exited are
                    // skipped.
                    for (int i = 0; i < _myStartProcessList.Count; i++)
                    {
                        if (!_myStartProcessList[i].HasExited)
                        {
                            _myStartProcessList[i].CloseMainWindow();
                        }
                    }
                }

                //关闭Protocol进程
                KillProgramProc(NEWPLUGNAME);

                if (null != _frmPointDetect && !_frmPointDetect.IsDisposed)
                {
                    // The point-detect form is only flagged here. How it reacts to the flag is
                    // left to that form.
                    _frmPointDetect.IsCloseWindow = true;
                }
            }
            catch (Exception e)
            {
                SystemLogCtrl.Error("Error:" + e.ToString());
            }
        }
        #endregion 

        #region  帮助菜单子项的事件处理

        /// <summary>
        /// 菜单，连接
        /// </summary>
        private void toolStripMenuItem_Reconnect_Click(object sender, EventArgs e)
        {
            // Passes the action label to ShenceDataTransfer.TransferData with an empty Hashtable
            // before any mode check, so Demo clicks are passed on as well.
            ShenceDataTransfer.TransferData("重新连接", new Hashtable());
            // Demo mode has no controller to reconnect to. The status labels keep their current
            // text.
            if (_curSystemType == SystemType.Demo)
            {
                return;
            }

            string strInfo = "";
            if (!CustomTransform.GetLanguageString("Unknown", _hsLangTable, out strInfo))
            {
                strInfo = "未知";
            }
            // The five status labels all show the Unknown text until fresh data comes back after
            // the reconnect.
            label_ControlSystemCount.Text = strInfo;
            label_AsynComInfo.Text = strInfo;
            label_OtherDeviceCount.Text = strInfo;
            label_AsynTypeInfo.Text = strInfo;
            label_AsynTypeCountInfo.Text = strInfo;
            if (_curSystemType == SystemType.RectifierCard)
            {
                _proxy.ConnectController();
                try
                {
                    // Waits before sending the update command to MonitorClient after
                    // ConnectController.
                    CustomTransform.Delay(1000, 20);
                    Action onAsynMethod = new Action(
                        delegate()
                    {
                        MonitorClient.Instance().SendCommand(2, "Update", null);
                    });

                    // BeginInvoke is followed at once by EndInvoke, so the UI thread blocks until
                    // SendCommand finishes. Any exception from the delegate is rethrown by
                    // EndInvoke and logged by the catch.
                    IAsyncResult asyncResult = onAsynMethod.BeginInvoke(null, null);
                    onAsynMethod.EndInvoke(asyncResult);
                }
                catch (Exception ex)
                {
                    SystemLogCtrl.Error(ex.ToString());
                }
                
            }
            else if (_curSystemType == SystemType.NetcardGigabit)
            {
                // Network gigabit systems only reconnect the proxy. No update command is sent.
                _proxy.ConnectController();
            }
        }

        #region 　菜单，通讯信息(去除了“设置”菜单项)
        /// <summary>
        /// Reuses the one _commuMessageForm instance and shows it without a taskbar button.
        /// </summary>
        private void toolStripMenuItem_CommuMessageList_Click(object sender, EventArgs e)
        {
            _commuMessageForm.ShowInTaskbar = false;
            _commuMessageForm.Show();
        }

        /// <summary>
        /// The message form is shown again only once per time _bShowMessageForm is set, because the
        /// flag is cleared after the Show. Otherwise the main form is brought to the front.
        /// </summary>
        private void OnReShowMessageForm(object sender, EventArgs e)
        {
            if (_bShowMessageForm)
            {
                _commuMessageForm.Show();
                _bShowMessageForm = false;
            }
            else
                this.BringToFront();
        }
        #endregion

        

        /// <summary>
        /// 菜单栏 库管理相关按钮
        /// </summary>
        private void toolStripButton_dataBaseManager_Click(object sender, EventArgs e)
        {
            //数据库被删除后，打开库管理界面，跳出来重新选择/创建数据库界面
            if (_moduleCabinetDB == null || !_moduleCabinetDB.IsOpenDataBase)//数据库为空或禁用
            {
                // Without an open database the user must select or create one first. Cancelling or
                // failing that choice aborts the click before the guard is taken.
                bool b_dbRes = false;
                b_dbRes = SelectDataBase(Frm_SelectDataBase.CreateType.Both_OpenByFile);
                if (!b_dbRes)
                {
                    return;
                }
            }
            // Exchange returns the previous value. Only the caller that finds 0 proceeds, and a
            // click made while another module is opening, with the value at 1, does nothing.
            if (0 == Interlocked.Exchange(ref _stripBtLockState, 1))
            {
                if ((null == _dataBaseManager) || (_dataBaseManager.IsDisposed))
                {
                    // The library form is built once and reused until it is disposed. The
                    // database, language files and font are given to it only at construction.
                    _dataBaseManager = new Nova.Control.ModuleCabinetControl.Form_ModuleCabinet();
                    _dataBaseManager.ModuleCabinetDataBse = _moduleCabinetDB;
                    _dataBaseManager.UpdateLanguage(_databaseLangFile, _protocalLangFile);
                    _dataBaseManager.UpdateFont(_softwareFont);

                }
                bool isSuc = HideOtherModules(CurDisplayModule.LibraryManager);
                // When the display-adjust window turned down the switch, the flag is reset and the
                // lock is released without showing the window.
                if (!_isColseDisplayAdjustment)
                {
                    _isColseDisplayAdjustment = !_isColseDisplayAdjustment;
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
                else
                {
                    if (isSuc)
                    {
                        SetChildFrmShowCenter(this, _dataBaseManager);
                    }
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }

        /// <summary>
        /// 亮度
        /// </summary>
        private void toolStripButton_Brightness_Click(object sender, EventArgs e)
        {
            // Passes the label to ShenceDataTransfer.TransferData before checking the hardware
            // type, so the click is passed on even when neither branch runs.
            ShenceDataTransfer.TransferData("亮度", new Hashtable());
            if (CustomTransform.IsSystemController(_hwCardType))
            {
                if (0 == Interlocked.Exchange(ref _stripBtLockState, 1))
                {
                    if ((null == _displayAdjustment) || (_displayAdjustment.IsDisposed))
                    {
                        // Created only when no live instance exists. The same dictionaries and
                        // lists are passed by reference to a new window each time one is built.
                        _displayAdjustment = new FrmMain_DisplayAdjustment(_proxy,
                            _scanBoardProp, _senderProp, _hwCardType, _phyDisplayInfoList,
                            _chipInherentPropertyDict, _senderRedundancyDic, _sysCOMSenderDict);

                        // Removing the handler before adding it leaves exactly one subscription to
                        // the close event.
                        _displayAdjustment.ColseDisplayAdjustFormEvent -= _displayAdjustment_ColseDisplayAdjustFormEvent;
                        _displayAdjustment.ColseDisplayAdjustFormEvent += _displayAdjustment_ColseDisplayAdjustFormEvent;
                    }
                    if (null != _userLoginInfo)
                    {
                        // A cloud login always presents the window as NetcardGigabit, whatever the
                        // local system type is. Any login type other than UserLogin_Default counts
                        // as logged in.
                        _displayAdjustment.CurSystemType = (_userLoginInfo.UserLoginType == UserLoginType.UserLogin_Cloud
                            ? SystemType.NetcardGigabit
                            : _curSystemType);
                        _displayAdjustment.IsLogin = (UserLoginType.UserLogin_Default == _userLoginInfo.UserLoginType
                            ? false
                            : true);
                    }
                    // Font, save-to-hardware info, demo flag, language and auto-adjust are
                    // reapplied on every click, so changes made in the main form reach a reused
                    // window.
                    _displayAdjustment.Font = this.Font;
                    _displayAdjustment.SaveDataToHW = _saveDataToHWInfo;
                    _displayAdjustment.IsDemoMode = _isDemoMode;
                    _displayAdjustment.UpdateLanguage(_displayAdjustLangFile, _protocalLangFile);
                    _displayAdjustment.IsEnableAutoAdjust = _isEnableAutoAdjust;
                    bool isSuc = HideOtherModules(CurDisplayModule.Brightness);
                    if (isSuc)
                    {
                        SetChildFrmShowCenter(this, _displayAdjustment);
                        _displayAdjustment.UpdateFont(_softwareFont);
                    }
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
            else if (HWType.NovaLsvLedCtrSystem == _hwCardType)
            {
                // This hardware type gets a fresh modal window on each click, which is disposed as
                // soon as the dialog returns. It does not use the shared guard or the reused
                // _displayAdjustment instance.
                FrmMain_DisplayAdjustment frmDisplayAdjustment = new FrmMain_DisplayAdjustment(_proxy,
                            _scanBoardProp, _senderProp, _hwCardType, _phyDisplayInfoList,
                            _chipInherentPropertyDict, _senderRedundancyDic, _sysCOMSenderDict);
                frmDisplayAdjustment.IsDemoMode = _isDemoMode;
                frmDisplayAdjustment.ShowDialog();
                frmDisplayAdjustment.Dispose();
            }
        }

        /// <summary>
        /// 关闭显示调节窗口
        /// </summary>
        private void _displayAdjustment_ColseDisplayAdjustFormEvent(object sender, EventArgs e)
        {
            // Only acts while the window is still alive. The event from a disposed window leaves
            // the flag and the guard as they are.
            if (null != _displayAdjustment && !_displayAdjustment.IsDisposed)
            {
                if (sender is bool)
                {
                    // The sender carries a boxed bool, and it is converted back through its string
                    // form. A sender of true leaves module switching normal.
                    _isColseDisplayAdjustment = Boolean.Parse(sender.ToString());
                }
                else
                {
                    // A non-bool sender sets the flag to false. The next library, correction or
                    // screen control click then only resets the flag and releases the guard,
                    // without showing its window.
                    _isColseDisplayAdjustment = false;
                }
                // Releases the toolbar guard, in case the close happened while a handler had it
                // claimed.
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        /// <summary>
        /// 断电保护定时器事件
        /// </summary>
        private void timer_countDown_Tick(object sender, EventArgs e)
        {
            // One countdown box is reused across ticks and recreated only if it has been disposed.
            if (null == _countdownForm || _countdownForm.IsDisposed)
            {
                _countdownForm = new CustomMessageBox();
            }
            string strInfo = string.Empty;
            string strMessage = string.Empty;
            if (!CustomTransform.GetLanguageString("CloseAllWindows", _hsLangTable, out strInfo))
            {
                strInfo = "底层服务已经退出，需要关闭所有操作窗口！";
            }
            strMessage = strInfo + " \r\n\r\n";
            if (!CustomTransform.GetLanguageString("CountDown", _hsLangTable, out strInfo))
            {
                strInfo = "            倒计时：";
            }
            // The countdown number is appended to the localized text on every tick, so the box
            // always shows the current value of _currentCount.
            strMessage += (strInfo + _currentCount.ToString() + " s");
            _countdownForm.Message = strMessage;
            // On the first tick the box is made invisible, placed centred over the main form and
            // then shown. For example, a main form at Left 100 and Width 800 with a box of Width
            // 400 gives Left 100 + (800 - 400) / 2 = 300.
            if (_currentCount == TOTAL_COUNTDOWN)
            {
                _countdownForm.Opacity = 0;
                _countdownForm.StartPosition = FormStartPosition.Manual;
                _countdownForm.Left = this.Left + (this.Width - _countdownForm.Width) / 2;
                _countdownForm.Top = this.Top + (this.Height - _countdownForm.Height) / 2;
                if (!_countdownForm.Visible)
                {
                    _countdownForm.Show(this);
                }
                _countdownForm.Opacity = 1;
            }
            // Counting from 3 shows 3, 2, 1, 0. The tick that shows 0 stops the timer, closes
            // every module and hides the box. The decrement below then leaves _currentCount at -1,
            // but the stopped timer fires no further ticks.
            if (0 == _currentCount)
            {
                timer_countDown.Enabled = false;
                CloseAllModule();
                _countdownForm.Opacity = 0;
                _countdownForm.Hide();
            }
            _currentCount--;
        }

        /// <summary>
        /// 修正按钮点击事件
        /// </summary>
        private void toolStripButton_correction_Click(object sender, EventArgs e)
        {
            ShenceDataTransfer.TransferData("校正", new Hashtable());
            // The guard is claimed before the coefficient width is changed, so a second click made
            // while this one runs does not touch the width.
            if (0 == Interlocked.Exchange(ref _stripBtLockState, 1))
            {
                #region 设置新的系数位宽
                // ConstValue.CorrectionCoefsBitLength is global. The chip type of the scan board
                // selects it: SCL8081 gives 16, TBS5367 gives 4, and the listed XM chips and all
                // other chips give 8. If the board or its chip property is null, the previous
                // value is kept.
                if (null != _scanBoardProp && null != _scanBoardProp.ChipPropey)
                {
                    if (_scanBoardProp.ChipPropey.ChipType == ChipType.Chip_SCL8081)
                    {
                        ConstValue.CorrectionCoefsBitLength = 0x10;
                    }
                    else if (_scanBoardProp.ChipPropey.ChipType == ChipType.Chip_XM11202G ||
                        _scanBoardProp.ChipPropey.ChipType == ChipType.Chip_XM11203 ||
                        _scanBoardProp.ChipPropey.ChipType == ChipType.Chip_XM10480G ||
                        _scanBoardProp.ChipPropey.ChipType == ChipType.Chip_XM10500G ||
                        _scanBoardProp.ChipPropey.ChipType == ChipType.Chip_XM10550G)
                    {
                        ConstValue.CorrectionCoefsBitLength = 0x8;
                    }
                    else if (_scanBoardProp.ChipPropey.ChipType == ChipType.Chip_TBS5367)
                    {
                        ConstValue.CorrectionCoefsBitLength = 0x4;
                    }
                    else
                    {
                        ConstValue.CorrectionCoefsBitLength = 0x8;
                    }
                }
                #endregion 设置新的系数位宽
                if (null == _correctionFrm || _correctionFrm.IsDisposed)
                {
                    // These are static members, so they apply to all Frm_CorrectionConfig
                    // instances. They are assigned before the instance is constructed.
                    Frm_CorrectionConfig.ChipBuildInAttributeDict = _chipInherentPropertyDict;
                    Frm_CorrectionConfig.SenderProp = _senderProp;
                    _correctionFrm = new Frm_CorrectionConfig(_proxy,
                        new List<Nova.LCT.GigabitSystem.Common.ILEDDisplayInfo>(), _hwCardType, _selectedPortName);
                    _correctionFrm.FormClosing += new FormClosingEventHandler(OnCorrectionFrm_FormClosing);
                    _correctionFrm.CorrectionSwitchChangeEvent += new CorrectionSwitchChangeEventHandler(OncorrectionFrm_CorrectionSwitchChangeEvent);
                    _correctionFrm.CorrectionAutoCorrectLightUploadEvent += new CorrectionAutoLightUploadEventHandler(OncorrectionFrm_CorrectionAutoCoefUploadEvent);
                    // IsInitialize stays false while the language is set and InitialForm runs, and
                    // it is set to true only after setup is complete.
                    _correctionFrm.IsInitialize = false;
                    _correctionFrm.UpdateLanguage(_correctionLangFile, _protocalLangFile);
                    _correctionFrm.UpdateFont(_softwareFont);
                    _correctionFrm.InitialForm();
                    _correctionFrm.IsInitialize = true;
                    _correctionFrm.AllCommPortLedDisplayDic = _allCommPortLedDisplayDic;
                }
                // The display list, demo flag, language and font are refreshed on every click,
                // including for a reused form. The demo flag here comes from _isNoHardware rather
                // than _isDemoMode.
                _correctionFrm.PhyDisplayInfoList = _phyDisplayInfoList;
                _correctionFrm.IsDemoMode = _isNoHardware;
                _correctionFrm.UpdateLanguage(_correctionLangFile, _protocalLangFile);
                _correctionFrm.UpdateFont(_softwareFont);
                bool isSuc = HideOtherModules(CurDisplayModule.Correction);
                // The display adjustment window's close event set the flag to false, so this click
                // only resets the flag and releases the guard. The correction form is not shown.
                if (!_isColseDisplayAdjustment)
                {
                    _isColseDisplayAdjustment = !_isColseDisplayAdjustment;
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
                else
                {
                    if (isSuc)
                    {
                        SetChildFrmShowCenter(this, _correctionFrm);
                    }
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
         
        }

        /// <summary>
        /// 设计拼控
        /// </summary>
        private void toolStripButton_screenCotrol_Click(object sender, EventArgs e)
        {
            // Passes the label to ShenceDataTransfer.TransferData on every click. The rest of the
            // handler runs only for system controller hardware.
            ShenceDataTransfer.TransferData("画面控制", new Hashtable());
            if (CustomTransform.IsSystemController(_hwCardType))
            {
                if (0 == Interlocked.Exchange(ref _stripBtLockState, 1))
                {
                    if ((null == _screenCtrl) || (_screenCtrl.IsDisposed))
                    {
                        _screenCtrl = new Frm_ScreenCtrl(_proxy, _hwCardType, _phyDisplayInfoList,
                            _senderRedundancyDic);
                        _screenCtrl.UpdateLanguage(_screenCtrlLangFile, _protocalLangFile);
                        _screenCtrl.UpdateFont(_softwareFont);
                    }
                    bool isSuc = HideOtherModules(CurDisplayModule.DisplayCtrl);
                    // Same flag handling as the library and correction handlers. The early return
                    // skips the centring and ReLoadUI.
                    if (!_isColseDisplayAdjustment)
                    {
                        _isColseDisplayAdjustment = !_isColseDisplayAdjustment;
                        Interlocked.Exchange(ref _stripBtLockState, 0);
                        return;
                    }
                    if (isSuc)
                    {
                        SetChildFrmShowCenter(this, _screenCtrl);
                        // ReLoadUI runs on every successful show, so a reused form redraws its
                        // content as well as the newly built one.
                        _screenCtrl.ReLoadUI();
                    }
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }

        #region 　菜单，插件
        private void toolStripMenuItem_plugIn_Click(object sender, EventArgs e)
        {

        }
        #endregion

        #region 　帮助菜单，库管理
        private void ToolStripMenuItem_managerLib_Click(object sender, EventArgs e)
        {
            // Both library menu entries forward to the toolbar handler. The null sender and args
            // are not read there.
            toolStripButton_dataBaseManager_Click(null, null);
        }

        private void ToolStripMenuItem_libManage_Click(object sender, EventArgs e)
        {
            toolStripButton_dataBaseManager_Click(null, null);
        }
        #endregion


        /// <summary>
        /// 自检菜单项处理
        /// </summary>
        private void toolStripButton_selfTest_Click(object sender, System.EventArgs e)
        {
            // Three cases are handled. A missing or disposed form is created and shown. A live but
            // hidden form is shown again. A visible form is restored if minimized and brought to
            // the front. Every case refreshes AllLedDisplayDic first.
            if (_selfTestFrm == null || _selfTestFrm.IsDisposed)
            {
                _selfTestFrm = new SelfTest(_proxy, _selectedPortName, _isDemoMode);
                _selfTestFrm.StartPosition = FormStartPosition.CenterParent;
                _selfTestFrm.AllLedDisplayDic = _allCommPortLedDisplayDic;
                _selfTestFrm.Show(this);
            }
            else if (!_selfTestFrm.IsDisposed && !_selfTestFrm.Visible)
            {
                _selfTestFrm.StartPosition = FormStartPosition.CenterParent;
                _selfTestFrm.AllLedDisplayDic = _allCommPortLedDisplayDic;
                _selfTestFrm.Show(this);
            }
            else if (!_selfTestFrm.IsDisposed && _selfTestFrm.Visible)
            {
                if (_selfTestFrm.WindowState == FormWindowState.Minimized)
                {
                    _selfTestFrm.WindowState = FormWindowState.Normal;
                }
                _selfTestFrm.AllLedDisplayDic = _allCommPortLedDisplayDic;
                _selfTestFrm.BringToFront();
            }

        }


        private void toolStripButton_selfConfig_Click(object sender, EventArgs e)
        {
            // A new modal dialog is built on each click. Its PiontHashtable is read only after
            // ShowDialog returns.
            _PingBossConfig = new global::Nova.LCT.GigabitSystem.SystemConfig.FrmPingBossHWConfig();
            _PingBossConfig.ShowInTaskbar = false;
            _PingBossConfig.StartPosition = FormStartPosition.CenterParent;
            _PingBossConfig.MaximizeBox = false;
            _PingBossConfig.MinimizeBox = false;
            _PingBossConfig.ShowDialog();
            // A null table means the dialog produced no result to pass on, so no FixedConfig is
            // built.
            if (null != _PingBossConfig.PiontHashtable)
            {
                FixedConfig fixedConfig = new FixedConfig();
                fixedConfig.MacVar = ShenceDataConfig.Instance().GetMac();
                fixedConfig.OsVar = ShenceDataConfig.Instance().GetOSVersion();
                fixedConfig.VersionVar = ShenceDataConfig.Instance().GetLCTVersion();
                // Demo state is written as the text "是" or "否". The operation and result values
                // are taken from the dialog's table by the keys "operation_type_var" and
                // "result_var".
                fixedConfig.IsDemoVar = (SystemType.Demo == _curSystemType ? "是" : "否");
                fixedConfig.OperationVar = _PingBossConfig.PiontHashtable["operation_type_var"].ToString();
                fixedConfig.ResultVar = _PingBossConfig.PiontHashtable["result_var"].ToString();
                BuryPointLogic.CloseFixedConfig(fixedConfig);
            }
           
        }

        private void ToolStripMenuItem_PingBossPrivatization_Click(object sender,EventArgs e)
        {
            //新增的PingBoss私有化配置界面
            if (frmPingBossServerCfg == null || frmPingBossServerCfg.IsDisposed)
            {
                frmPingBossServerCfg = new FrmPingBossServerCfg();
            }

            // The dialog is shown only when HideOtherModules succeeds. Otherwise the newly created
            // form stays unshown.
            bool isSuc = HideOtherModules(CurDisplayModule.PingBossPrivatization);
            if (isSuc)
            {
                frmPingBossServerCfg.UpdateLanguage("", "");
                frmPingBossServerCfg.ShowDialog();
                
                // ChangeServerOK is static on FrmPingBossServerCfg. When it is true, the main form
                // is disabled and its closing handler is invoked directly with UserClosing, as if
                // the user had closed the window.
                if (FrmPingBossServerCfg.ChangeServerOK)
                {
                    this.Enabled = false;
                    FormClosingEventArgs f = new FormClosingEventArgs(CloseReason.UserClosing, false);
                    FormMain_FormClosing(null, f);
                }
            }
        }

        private void ToolStripMenuItem_HWSaveCfg_Click(object sender, EventArgs e)
        {
            // Forwards to the toolbar handler, which opens a new hardware config dialog each time.
            toolStripButton_selfConfig_Click(null, null);
        }

        private void toolStripButton_SysCfg_Click(object sender, EventArgs e)
        {
            // A new system config form is created on each click and shown centred through
            // SetChildFrmShowCenter, without HideOtherModules or the toolbar guard.
            _PingBossConfigAll = new global::Nova.LCT.GigabitSystem.SystemConfig.FrmSystemConfig();
            _PingBossConfigAll.StartPosition = FormStartPosition.CenterParent;
            SetChildFrmShowCenter(this, _PingBossConfigAll);
        }

        private void ToolStripMenuItem_caculator_Click(object sender, EventArgs e)
        {
            // Checks CACULATOR_PATH first, so a missing executable shows an error instead of
            // Process.Start failing.
            if (!File.Exists(CACULATOR_PATH))
            {
                string strInfo = string.Empty;
                if (!CustomTransform.GetLanguageString("NotFileCacls", _hsLangTable, out strInfo))
                {
                    strInfo = "在系统目录下找不到计算器！";
                }
                CustomMessageBox.ShowCustomMessageBox(this, strInfo, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
                return;
            }
            Process theProcess = Process.Start(CACULATOR_PATH);
            // The started process is tracked so that FinallyClearResource can close its window
            // when the main form shuts down.
            _myStartProcessList.Add(theProcess);
        }
        private void ToolStripMenuItem_testTool_Click(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from the test tool handler are logged with their stack traces and are
                // not passed up to the menu.
                toolStripButtonTestTool_Click(null, null);
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("Exception----ToolStripMenuItem_testTool_Click:" + ex.Message + ":" + ex.StackTrace);
            }
        }

        // 退出高级登录
        private void ToolStripMenuItem_AdvanceLogout_Click(object sender, EventArgs e)
        {
            // Clears the static login and sync flags before the login type is reset. The controls
            // that EnableFunction refreshes then see the logged-out state.
            AsyncDeviceDetail.IsDemoLogined = false;
            AsyncDeviceDetail.IsLogined = false;
            DeviceDetail.IsSyncDevice = false;
            Nova.LCT.LctCommon.Global.IsDemoMode = false;
            if (UserLoginType.UserLogin_Cloud == _userLoginInfo.UserLoginType)
            {
                // The proxy is cast with as, so a proxy of another type yields null and is not
                // told to log out.
                LCTServerMessageProxyAsyncDevice cloudProxy = _proxy as LCTServerMessageProxyAsyncDevice;
                if (null != cloudProxy)
                {
                    cloudProxy.LogOut();
                }
            }
            // The user is put back on the default login type, and the toolbar is refreshed to
            // match it.
            _userLoginInfo.UserLoginType = UserLoginType.UserLogin_Default;
            ChangeToolStripStatus(_userLoginInfo.UserLoginType);
            EnableFunction();
            if (SystemType.Demo == _curSystemType)
            {
                // In Demo mode the demo entry handler runs again after the logout.
                ToolStripMenuItem_enterDemo_Click(null, null);
            }
            if (null != _displayAdjustment)
            {
                // Only called when a display adjustment window exists, whether or not it has been
                // disposed.
                _displayAdjustment.HideCustomGamma(false);
            }
            if (global::LCT.Global.Global.CommonGlobal.IsPingDrLogin)
            {
                global::LCT.Global.Global.CommonGlobal.IsPingDrLogin = false;
            }
        }
        #endregion

        #region 菜单栏事件处理函数
        private void ToolStripMenuItem_screenConfig_Click(object sender, EventArgs e)
        {
            try
            {
                // Screen configuration forwards to the LED toolbar handler, and any exception it
                // throws is logged here rather than passed up.
                toolStripButton_LED_Click(null, null);
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("Exception:" + ex.Message + ":" + ex.StackTrace);
            }
        }

        private void ToolStripMenuItem_brightness_Click(object sender, EventArgs e)
        {
            // The brightness, calibration, monitor, function card and global parameter menu items
            // each forward to their toolbar handler with null arguments, so menu and toolbar
            // behave the same.
            toolStripButton_Brightness_Click(null, null);
        }

        private void ToolStripMenuItem_calibration_Click(object sender, EventArgs e)
        {
            toolStripButton_correction_Click(null, null);
        }

        private void ToolStripMenuItem_monitor_Click(object sender, EventArgs e)
        {
            toolStripButton_sysMonitor_Click(null, null);
        }

        private void ToolStripMenuItem_funcCard_Click(object sender, EventArgs e)
        {
            toolStripButton_functionCard_Click(null, null);
        }

        private void ToolStripMenuItem_globalParams_Click(object sender, EventArgs e)
        {
            toolStripButton_globalControl_Click(null, null);
        }

        private void menuStrip_Main_MouseMove(object sender, MouseEventArgs e)
        {
        }
        #endregion

    }
}
