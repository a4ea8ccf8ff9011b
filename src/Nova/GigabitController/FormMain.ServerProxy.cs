/*
 * Connects the main form to its back-end service through one of three proxy kinds (synchronous,
 * demo or network-based asynchronous), chosen by system type. createProxy tears down any old proxy
 * and builds a new one, initalizeProxy wires its events on the UI thread, and RegisterToServer
 * registers with the service and drives the _reRegisterTimer retry loop, whose callback rebuilds
 * the proxy on every tick. When devices change, OnEquipmentChangeEvent rebuilds the lists of
 * system-controller ports and starts reading screen, sender and modulation data from the first of
 * them. The file also switches module windows, refreshes the connection panel, replaces per-port
 * dictionaries and saves scan board properties as XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Nova.Control;
using Nova.LCT.GigabitSystem.AsyncDeviceSetting;
using Nova.LCT.GigabitSystem.CloudServerManager;
using Nova.LCT.GigabitSystem.CorrectionConfig;
using Nova.LCT.GigabitSystem.DHCPServer;
using Nova.LCT.GigabitSystem.DistributeLoadProgram;
using Nova.LCT.GigabitSystem.DisplayAdjustment;
using Nova.LCT.GigabitSystem.LEDConfigAccessor;
using Nova.LCT.GigabitSystem.LEDScreenConfig;
using Nova.LCT.GigabitSystem.MonitorClientManager;
using Nova.LCT.GigabitSystem.MonitorErrDisplay;
using Nova.LCT.GigabitSystem.PicturePrestore;
using Nova.LCT.GigabitSystem.ProtocolEnum;
using Nova.LCT.GigabitSystem.ProtocolInnerData.ProtocolSystemConfig;
using Nova.LCT.GigabitSystem.SerialPortMatch;
using Nova.LCT.GigabitSystem.Test;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.GigabitSystem.HWFileManager;
using Nova.Message.Common;
using Nova.LCT.GigabitSystem.GlobalSettingsAccessor;
using Nova.LCT.GigabitSystem.GlobalSetting;
using Nova.Windows.Forms.CustomerMessageBox;
using Nova.LCT.GigabitSystem.PonitDetect;
using Nova.LCT.GigabitSystem.ProStrategyConfig;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.SerialPortMatch.ComSerialMatch;
using System.Xml;
using Nova.FuncCard;
using Nova.LCT.GigabitSystem.SIHandler;
using Nova.LCT.GigabitSystem.UI.Sender660;
using Nova.LCT.GigabitSystem.Control.FlashRunInfoCountModule;
using Nova.LCT.GigabitSystem.MultiBatch;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.UI.Asynchronous;
using Nova.LCT.GigabitSystem.UI.Calibrate;
using Nova.LCT.GigabitSystem.UI.HardwarePointDetect;
using Nova.LCT.GigabitSystem.UI.About;
using Nova.LCT.GigabitSystem.UI.SelfSwitch;
using LCTServerBaseProxy;
using SelveTra;
using QuateRel;
using Nova.LCT.GigabitSystem.HWConfigAccessor.SI;
using Nova.LCT.GigabitSystem.HWConfigAccessor.SI.MarsServiceCommunication;
using Nova.LCT.GigabitSystem.HWConfigAccessor.PD;
using Nova.LCT.GigabitSystem.HWConfigAccessor.PD.Interface.MarsServiceCommunication;
using SelveTra.ManageSystem;
using Nova.LCT.GigabitSystem.SystemConfig;
using Nova.LCT.GigabitSystem.SystemConfig.Base;
using Nova.LCT.Message.Client;
using Nova.Monitoring.Common.ManageSystem;
using Nova.LCT.GigabitSystem.ProfessorSetting;
using DistributeLoadProgram;
using CommonBusinessController;
using ImagequalityEngine;

namespace Nova.GigabitController
{
    public partial class FormMain : Form, ILCTFunctionForm
    {

        /// <summary>
        /// Makes curDisplayModule the only module on show by hiding or closing every other module
        /// window. It returns false if any closed form reports that it would not allow closing, or
        /// if closing the image quality editor fails, and true otherwise.
        /// </summary>
        private bool HideOtherModules(CurDisplayModule curDisplayModule)
        {
            // Forces a full, blocking garbage collection on every module switch, before any window
            // is touched.
            GC.Collect();
            bool isAllowClose = true;
            // The first four module forms are only hidden, so their instances stay alive and can
            // be shown again. The forms further down are closed instead.
            if (curDisplayModule != CurDisplayModule.ScreenConfig)
            {
                if (_ledScreenConfig != null && !_ledScreenConfig.IsDisposed)
                {
                    _ledScreenConfig.Visible = false;
                }
            }
            if (curDisplayModule != CurDisplayModule.PingBossReload)
            {
                if (_ledScreenReload != null && !_ledScreenReload.IsDisposed)
                {
                    _ledScreenReload.Visible = false;
                }
            }
            if (curDisplayModule != CurDisplayModule.PingBossConfig)
            {
                if (_PingBossConfig != null && !_PingBossConfig.IsDisposed)
                {
                    _PingBossConfig.Visible = false;
                }
            }
            if (curDisplayModule != CurDisplayModule.QuickScreenConfig)
            {
                if (_quickScreenConfig != null && !_quickScreenConfig.IsDisposed)
                {
                    _quickScreenConfig.Visible = false;
                }
            }
            // From here on, forms are closed rather than hidden. The IsDisposed check skips forms
            // that are already gone.
            if (curDisplayModule != CurDisplayModule.Brightness)
            {
                if (_displayAdjustment != null && !_displayAdjustment.IsDisposed)
                {
                    _displayAdjustment.Close();
                }
            }
            if (curDisplayModule != CurDisplayModule.DisplayCtrl)
            {
                if (_screenCtrl != null && !_screenCtrl.IsDisposed)
                {
                    _screenCtrl.Close();
                }
            }
            if (curDisplayModule != CurDisplayModule.ModelId)
            {
                if (_frm_DisplayModuleId != null && !_frm_DisplayModuleId.IsDisposed)
                {
                    _frm_DisplayModuleId.Close();
                }
            }
            if (curDisplayModule != CurDisplayModule.FuncCard)
            {
                if (_frmFuncCard != null && !_frmFuncCard.IsDisposed)
                {
                    // isAllowClose is combined, not overwritten. When several of these forms are
                    // open, a refusal from any one of them decides the result.
                    isAllowClose &= _frmFuncCard.IsAllowCloseFrm;
                    _frmFuncCard.Close();
                }
            }
            if (curDisplayModule != CurDisplayModule.GlobalSetting)
            {
                if (_frmGlobalSetting != null && !_frmGlobalSetting.IsDisposed)
                {
                    _frmGlobalSetting.Close();
                }
            }
            if (curDisplayModule != CurDisplayModule.Correction)
            {
                if (_correctionFrm != null && !_correctionFrm.IsDisposed)
                {
                    _correctionFrm.Close();
                }
            }
            // This form has no null check, so it must exist before any module switch. It is hidden
            // whatever module is chosen, including the current one.
            _commuMessageForm.Visible = false;

            //设备物料管理工具

            if (curDisplayModule != CurDisplayModule.LibraryManager)
            {
                if (_dataBaseManager != null && !_dataBaseManager.IsDisposed)
                {
                    _dataBaseManager.Close();
                }
            }


            #region 多画面合成界面
            if (curDisplayModule != CurDisplayModule.CombineManager)
            {
                if (_frmCombineManager != null && !_frmCombineManager.IsDisposed)
                {
                    _frmCombineManager.Close();
                }
            }
            #endregion

            //ScreenConfig display point detect
            if (curDisplayModule != CurDisplayModule.PointDetect)
            {
                if (_frmPointDetect != null && !_frmPointDetect.IsDisposed)
                {
                    _frmPointDetect.Close();
                    // Here the flag is read after Close returns, unlike the function card form
                    // above, which is read before Close. Any value the form sets while closing is
                    // what counts.
                    isAllowClose &= _frmPointDetect.IsAllowCloseWin;
                }
            }

            // Picture Prestore
            if (curDisplayModule != CurDisplayModule.PicturePrestore)
            {
                if (_frmStoreSetting != null && !_frmStoreSetting.IsDisposed)
                {
                    _frmStoreSetting.Close();
                    // Same order as the point detect form: close first, then read the flag.
                    isAllowClose &= _frmStoreSetting.IsAllowCloseWin;
                }
            }


            //微调配置/
            if (curDisplayModule != CurDisplayModule.ProfessorSetting)
            {
                if (_frmProfessor != null && !_frmProfessor.IsDisposed)
                {
                    _frmProfessor.Close();
                }
            }

            if (curDisplayModule != CurDisplayModule.MultiBatchControl)
            {
                if (_multiBatchControl != null && !_multiBatchControl.IsDisposed)
                {
                    _multiBatchControl.Close();
                    // Like the other checks, this one can only clear isAllowClose and never sets
                    // it back to true.
                    if (!_multiBatchControl.IsMainFormOkClose)
                    {
                        isAllowClose = false;
                    }
                }
            }

            if (curDisplayModule != CurDisplayModule.ErrorBitTest)
            {
                if (_bitErrorFrm != null && !_bitErrorFrm.IsDisposed)
                {
                    _bitErrorFrm.Close();
                }
            }

            // Switching to any module in this list also closes the external image quality editor.
            // Its result is combined with isAllowClose. ScreenConfig and the PingBoss config modules
            // are not in the list.
            if (curDisplayModule == CurDisplayModule.PingBossReload ||
               curDisplayModule == CurDisplayModule.LibraryManager || curDisplayModule == CurDisplayModule.DisplayCtrl ||
               curDisplayModule == CurDisplayModule.Brightness || curDisplayModule == CurDisplayModule.Correction ||
               curDisplayModule == CurDisplayModule.ModelId || curDisplayModule == CurDisplayModule.PicturePrestore ||
               curDisplayModule == CurDisplayModule.QuickScreenConfig || curDisplayModule == CurDisplayModule.FuncCard ||
               curDisplayModule == CurDisplayModule.GlobalSetting || curDisplayModule == CurDisplayModule.CombineManager ||
               curDisplayModule == CurDisplayModule.PointDetect || curDisplayModule == CurDisplayModule.ProfessorSetting ||
               curDisplayModule == CurDisplayModule.ErrorBitTest || curDisplayModule == CurDisplayModule.MultiBatchControl ||
               curDisplayModule == CurDisplayModule.ScreenEffectAdjust)
            {
                // A non-zero process id is taken to mean the editor is running. With a zero id the
                // editor is not touched and isAllowClose is left as it is.
                if (Global.ImagequalityEditPID != 0)
                {
                    isAllowClose &= CloseImageQuilty();
                }
            }

            // True only if no closed form refused and no editor close failed. For example, if the
            // function card form refuses, the result is false even when every later check passes.
            return isAllowClose;
        }
        /// <summary>
        /// 是否关闭了ImgeQaulityWindow
        /// </summary>
        /// <returns></returns>
        private bool IsCloseImagequality()
        {
            // Walks every running process and compares names exactly. The first match is killed
            // and the method returns false at once, so at most one process is killed per call. It
            // returns true only when no process of that name was found.
            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                if (p.ProcessName == "ImageQualityWindow")
                {
                    p.Kill();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 居中显示子窗体
        /// </summary>
        /// <param name="parent">父窗体</param>
        /// <param name="child">要显示的子窗体</param>
        private void SetChildFrmShowCenter(Form parent, Form child)
        {
            // parent is used only in this guard; the child is centred on the screen, not on the
            // parent. If either form is null or disposed, nothing is shown and _curForm keeps its
            // old value.
            if (parent == null || parent.IsDisposed || child == null || child.IsDisposed)
                return;
            child.ShowInTaskbar = false;
            child.StartPosition = FormStartPosition.CenterScreen;
            child.Show();

            // A minimized child would stay minimized after Show, so it is restored before being
            // brought to the front.
            if (child.WindowState == FormWindowState.Minimized)
            {
                child.WindowState = FormWindowState.Normal;
            }
            child.BringToFront();
            // _curForm is set only after the child has been shown.
            _curForm = child;
        }

        /// <summary>
        /// 更新异步Proxy
        /// </summary>
        /// <param name="enable"></param>
        private void UpdateAsynControl(bool enable)
        {
            // When called from a worker thread, the method re-invokes itself on the UI thread
            // through Invoke, which blocks until the UI call finishes.
            if (!this.InvokeRequired)
            {
                // Only the asynchronous system has this counter and status text; in other modes
                // the call changes nothing.
                if (_curSystemType == SystemType.Asynchronouss)
                {
                    label_AsynTypeCountInfo.Text = @"0";

                    string strMsg = "";
                    // Each UI text is looked up in the language table first. When the key is
                    // missing, the built-in Chinese fallback is used.
                    if (!CustomTransform.GetLanguageString(@"UnconnectedToServer", _hsLangTable, out strMsg))
                    {
                        strMsg = @"未连接到底层服务，请打开服务！";
                    }
                    ChangeProcessStatus(strMsg);
                }
            }
            else
            {
                UpdateAsynControlDele dele = UpdateAsynControl;
                Invoke(dele, enable);
            }
        }

        private void ChangeSystemDisplay()
        {
            // Marshals to the UI thread in the same way as UpdateAsynControl before changing any
            // control.
            if (!this.InvokeRequired)
            {
                string connectInfo = string.Empty;
                string sysType = string.Empty;
                string connectStatus = string.Empty;
                string unKown = string.Empty;
                // The synchronous and demo modes share the local panel. They differ only in the
                // demo menu item's text.
                if (_curSystemType == SystemType.Synchronous || _curSystemType == SystemType.Demo)
                {
                    if (!CustomTransform.GetLanguageString(@"SynSystemConnectInfo", _hsLangTable, out connectInfo))
                    {
                        connectInfo = @"本地系统连接信息";
                    }

                    if (!CustomTransform.GetLanguageString(@"LocalSystem", _hsLangTable, out sysType))
                    {
                        sysType = @"本地系统";
                    }
                    panel_Syn.Visible = true;
                    panel_Asyn.Visible = false;
                    string strMsg = "";
                    // The menu item offers the opposite of the current state: "exit demo" while in
                    // demo mode, "enter demo" otherwise.
                    if (_curSystemType == SystemType.Demo)
                    {
                        if (!CustomTransform.GetLanguageString(@"ExitDemoMode", _hsLangTable, out strMsg))
                        {
                            strMsg = @"退出演示模式";
                        }
                        ToolStripMenuItem_enterDemo.Text = strMsg;
                    }
                    else
                    {
                        if (!CustomTransform.GetLanguageString(@"EnterDemoMode", _hsLangTable, out strMsg))
                        {
                            strMsg = @"进入演示模式";
                        }
                        ToolStripMenuItem_enterDemo.Text = strMsg;
                    }
                }
                else if (_curSystemType == SystemType.Asynchronouss)
                {
                    if (!CustomTransform.GetLanguageString(@"AsynSystemConnectInfo", _hsLangTable, out connectInfo))
                    {
                        connectInfo = @"异步系统连接信息";
                    }

                    if (!CustomTransform.GetLanguageString(@"AsynchronousSystem", _hsLangTable, out sysType))
                    {
                        sysType = @"异步系统";
                    }

                    if (_isConnectServer)
                    {
                        if (!CustomTransform.GetLanguageString(@"HasConnected", _hsLangTable, out connectStatus))
                        {
                            connectStatus = @"已连接";
                        }
                    }
                    else
                    {
                        if (!CustomTransform.GetLanguageString(@"Unconnected", _hsLangTable, out connectStatus))
                        {
                            connectStatus = @"未连接";
                        }
                    }

                    // An empty IP shows the "unknown" text. This text comes from _hsProtocalTable,
                    // not from _hsLangTable like the others.
                    if (_asySystemIP == "")
                    {
                        if (!CustomTransform.GetLanguageString(@"Unknown", _hsProtocalTable, out unKown))
                        {
                            unKown = @"未知";
                        }
                        label_remoteAddr.Text = unKown;
                    }
                    else
                    {
                        // A known server is shown as IP, a colon and then the port, for example
                        // "<ip>:5000".
                        label_remoteAddr.Text = _asySystemIP + @":" + _asySystemPort.ToString();
                    }

                    label_connectedStatus.Text = connectStatus;
                    panel_Syn.Visible = false;
                    panel_Asyn.Visible = true;
                }
                // For any other system type, connectInfo and sysType are still empty strings here,
                // so the group box and label are cleared.
                groupBox_connectInfo.Text = connectInfo;
                label_sysTpey.Text = sysType;
            }
            else
            {
                ChangeSystemDisplayDele dele = ChangeSystemDisplay;
                Invoke(dele);
            }
        }

        /// <summary>
        /// 重置长光模块数据
        /// </summary>
        /// <param name="senderModulationInfoList"></param>
        private void ResetCommSenderModulationInfoList(string commPortName, List<SenderModulationInfo> senderModulationInfoList)
        {
            #region 重新复制一份 m_sendModulationDict 以便覆盖
            // Builds a new dictionary instead of editing _senderModulationDict in place. Only the
            // dictionary is new; the lists of the other ports are the same list objects as in the
            // old dictionary.
            Dictionary<string, List<SenderModulationInfo>> newSendModulationDict = new Dictionary<string, List<SenderModulationInfo>>();
            foreach (string key in _senderModulationDict.Keys)
            {
                List<Nova.LCT.GigabitSystem.Common.SenderModulationInfo> orgSenderModulationInfoList = _senderModulationDict[key];
                newSendModulationDict.Add(key, orgSenderModulationInfoList);
            }
            // With keys {"COM3", "COM4"}, passing "COM3" replaces that entry and keeps two keys,
            // while passing "COM5" adds a third.
            if (newSendModulationDict.ContainsKey(commPortName))
            {
                newSendModulationDict[commPortName] = senderModulationInfoList;
            }
            else
            {
                newSendModulationDict.Add(commPortName, senderModulationInfoList);
            }

            #endregion
            // The whole dictionary is swapped in through the property. Anyone still holding the
            // old dictionary keeps seeing the unchanged contents.
            SenderModulationInfoDic = newSendModulationDict;
        }
        private void ResetCommDisplayInfoList(string commPortName, List<ILEDDisplayInfo> ledDisplayInfoList)
        {
            // Same copy-then-replace pattern as ResetCommSenderModulationInfoList, for the LED
            // display lists. Lists of other ports are shared, not copied.
            Dictionary<string, List<ILEDDisplayInfo>> newCommPortLedDisplayDic = new Dictionary<string, List<ILEDDisplayInfo>>();
            foreach (string key in _allCommPortLedDisplayDic.Keys)
            {
                List<ILEDDisplayInfo> led = _allCommPortLedDisplayDic[key];
                newCommPortLedDisplayDic.Add(key, led);
            }
            if (newCommPortLedDisplayDic.ContainsKey(commPortName))
            {
                newCommPortLedDisplayDic[commPortName] = ledDisplayInfoList;
            }
            else
            {
                newCommPortLedDisplayDic.Add(commPortName, ledDisplayInfoList);
            }
            AllCommPortLedDisplayDic = newCommPortLedDisplayDic;
        }
        private void ResetCommReduInfo(string commPortName, List<SenderRedundancyInfo> senderReduInfoList)
        {
            #region 重新复制一份 m_senderRedundancyDic 以便覆盖
            Dictionary<string, List<SenderRedundancyInfo>> newCommPortSenReduDic = new Dictionary<string, List<SenderRedundancyInfo>>();
            foreach (string key in _senderRedundancyDic.Keys)
            {
                // Unlike the other two Reset methods, this one clones every item of every other
                // port. The new dictionary therefore holds copies that are independent of
                // _senderRedundancyDic, while the list passed in is stored as it is.
                List<Nova.LCT.GigabitSystem.Common.SenderRedundancyInfo> orgSenderRedundancyList = new List<SenderRedundancyInfo>();
                for (int i = 0; i < _senderRedundancyDic[key].Count; i++)
                {
                    SenderRedundancyInfo senInfo = (SenderRedundancyInfo)_senderRedundancyDic[key][i].Clone();
                    orgSenderRedundancyList.Add(senInfo);
                }
                newCommPortSenReduDic.Add(key, orgSenderRedundancyList);
            }
            if (newCommPortSenReduDic.ContainsKey(commPortName))
            {
                newCommPortSenReduDic[commPortName] = senderReduInfoList;
            }
            else
            {
                newCommPortSenReduDic.Add(commPortName, senderReduInfoList);
            }

            #endregion
            SenderReduInfoDic = newCommPortSenReduDic;
        }

        /// <summary>
        /// Writes the scan board properties to fileName as XML, creating the directory when it is
        /// missing. It returns true on success; on any exception it logs the error and returns
        /// false.
        /// </summary>
        private bool SaveScanProFile(string fileName, ScanBoardProperty _scanBdProp)
        {
            // Works on a copy, so stamping ProgramVersion and filling ChipPropey change only the
            // copy and never the caller's object.
            ScanBoardProperty propCopy = new ScanBoardProperty();
            _scanBdProp.CopyTo(propCopy);//没有扩展.可以这样直接 copy.
            propCopy.ProgramVersion = "V2.0";
            // Chip properties are derived from the driver chip type only when they are missing and
            // a standard module property exists. When both are null, the copy is written without
            // chip properties.
            if (propCopy.ChipPropey == null && propCopy.StandardLedModuleProp != null)
            {
                propCopy.ChipPropey = ScanBoardProperty.GetChipPropeyByChipType(propCopy.StandardLedModuleProp.DriverChipType);
            }
            bool isSucceed = true;
            XmlSerializer serializer = null;
            StreamWriter writer = null;
            string strTmp = string.Empty;
            try
            {
                string directory = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // The extra types let XmlSerializer handle the derived extended-property types
                // that may appear inside ScanBoardProperty.
                List<Type> managedTypes = new List<Type>(Nova.LCT.GigabitSystem.ChipMaker.ChipDataMaker.GetExtendPropertyTypeArr());
                serializer = new XmlSerializer(typeof(ScanBoardProperty), managedTypes.ToArray());

                // StreamWriter(path) overwrites an existing file instead of appending.
                writer = new StreamWriter(fileName);
                XmlWriter writes = XmlWriter.Create(writer);
                serializer.Serialize(writer, propCopy);
                writer.Close();
                isSucceed = true;
                return isSucceed;
            }
            catch (Exception ex)
            {
                // Any failure, from directory creation through serialization, ends here. The
                // finally block still closes the writer.
                SystemLogCtrl.Error(ex.ToString());
                isSucceed = false;
                return isSucceed;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
        }
        /// <summary>
        /// Builds the proxy first and then wires it. initalizeProxy uses _proxy, so the order
        /// cannot be reversed.
        /// </summary>
        private void InitalizeServerProxy(SystemType sysType)
        {
            createProxy(sysType);
            initalizeProxy(sysType);
        }
        private void createProxy(SystemType sysType)
        {
            // The old proxy is torn down before _curSystemType is overwritten.
            // TerminateServerProxy reads _curSystemType to decide which proxy cast and which
            // unsubscription to apply, so it has to see the old type.
            if (_proxy != null)
            {
                TerminateServerProxy();
            }
            if (sysType == SystemType.Synchronous)
            {
                // Only the synchronous proxy gets the login-state and server-process handlers;
                // demo and asynchronous proxies get none here.
                Proxy = new LCTServerMessageProxyAsyncDevice();
                _curSystemType = SystemType.Synchronous;
                ((LCTServerMessageProxyAsyncDevice)Proxy).OnAsyncDeviceLoginStateChange += FormMain_OnAsyncDeviceLoginStateChange;
                ((Nova.LCT.Message.Client.LCTServerMessageProxy)Proxy).ServerProcessChanged += FormMain_ServerProcessChanged;

            }
            else if (sysType == SystemType.Demo)
            {
                Proxy = new LCTServerProxyTest();
                _curSystemType = SystemType.Demo;
            }
            else if (sysType == SystemType.Asynchronouss)
            {
                Proxy = new LCTServerNetProxy();
                _curSystemType = SystemType.Asynchronouss;
            }
            // The chosen type is copied to the global setting after the branches. An unknown
            // sysType leaves _curSystemType unchanged and copies that.
            Global.G_SystemType = _curSystemType;
        }
        private void initalizeProxy(SystemType sysType)
        {
            // Re-enters itself on the UI thread so proxy setup and event wiring always happen
            // there.
            if (this.InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    initalizeProxy(sysType);
                });

            }
            else
            {
                // Initalize runs before the handshake interval is set and before any handler is
                // attached.
                _proxy.Initalize();
                _proxy.HandshakeServerProviderInterval = REGISTER_TO_SERVER_INTERVAL;
                _proxy.NotifyRegisterErrEvent += OnNotifyRegisterErrEvent;
                _proxy.CompleteConnectAllController += OnCompleteConnectAllController;
                _proxy.CompleteConnectEquipment += OnCompleteConnectEquipment;
                _proxy.EquipmentChangeEvent += OnEquipmentChangeEvent;
                // CompleteConnectAllController gets a second handler. Multicast delegates run in
                // subscription order, so OnCompleteConnectAllController runs before the upgrade
                // check.
                _proxy.CompleteConnectAllController += UpgradeDeviceCheck.GetInstance().OnDeviceChangeEvent;
                // The new proxy is registered with the adapter under the Monitoring key, and the
                // adapter is then handed to the application service.
                MarsServiceCommunicationWindowsMessageAdapter.Instance().SetServerProxyDic(SelveTra.SoftwareSystemType.Monitoring, _proxy);
                ApplicationService.Instance().SetMarsServiceCommunicationAdapter(
                        MarsServiceCommunicationWindowsMessageAdapter.Instance());
            }
        }
        private void TerminateServerProxy()
        {
            // Any exception during teardown is swallowed, so callers such as createProxy always
            // carry on and build the new proxy.
            try
            {
                if (_proxy == null)
                {
                    return;
                }
                // _curSystemType still holds the type of the proxy being torn down, which is why
                // the synchronous-only unsubscription can rely on it.
                if (_curSystemType == SystemType.Synchronous)
                {
                    ((Nova.LCT.Message.Client.LCTServerMessageProxy)Proxy).ServerProcessChanged -=
                        FormMain_ServerProcessChanged;
                }
                _proxy.NotifyRegisterErrEvent -= OnNotifyRegisterErrEvent;
                _proxy.CompleteConnectAllController -= OnCompleteConnectAllController;
                _proxy.CompleteConnectEquipment -= OnCompleteConnectEquipment;
                _proxy.EquipmentChangeEvent -= OnEquipmentChangeEvent;
                // After Terminate, the field is cleared and the adapter entry is overwritten with
                // null, so it no longer points at the dead proxy.
                _proxy.Terminate();
                _proxy = null;
                MarsServiceCommunicationWindowsMessageAdapter.Instance().SetServerProxyDic(SelveTra.SoftwareSystemType.Monitoring, _proxy);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 连接服务器，成功返回true，false失败
        /// </summary>
        /// <param name="sysType"></param>
        /// <returns></returns>
        private bool RegisterToServer(SystemType sysType)
        {
            // From a worker thread the call is marshalled with Invoke, and the boxed bool result
            // is unboxed and returned to the caller.
            if (!this.InvokeRequired)
            {
                string connectStatus = string.Empty;
                if (!CustomTransform.GetLanguageString(@"ConnectingToServer", _hsLangTable, out connectStatus))
                {
                    connectStatus = @"正在连接服务底层...";
                }
                ChangeProcessStatus(connectStatus);
                bool isConnect = false;
                if (sysType == SystemType.Synchronous)
                {
                    // The synchronous and demo proxies return the server version through out; the
                    // asynchronous proxy registers by IP and port and exposes its version only
                    // after success.
                    isConnect = ((Nova.LCT.Message.Client.LCTServerMessageProxy)_proxy).Register(SERVER_FORM_NAME, out _serverVersion);
                }
                else if (sysType == SystemType.Demo)
                {
                    isConnect = ((Nova.LCT.Message.Client.LCTServerMessageProxy)((LCTServerProxyTest)_proxy)).Register(SERVER_FORM_NAME, out _serverVersion);
                }
                else if (sysType == SystemType.Asynchronouss)
                {
                    isConnect = ((Nova.LCT.Message.Client.LCTServerNetProxy)(_proxy)).Register(_asySystemIP, _asySystemPort);
                }
                connectStatus = @"连接服务结果：" + isConnect.ToString();
                SystemLogCtrl.Info(connectStatus);
                if (!isConnect)
                {
                    EnabledControl(false);
                    _isConnectServer = false;
                    if (!CustomTransform.GetLanguageString(@"UnconnectedToServer", _hsLangTable, out connectStatus))
                    {
                        connectStatus = @"未连接到底层服务，请打开服务！";
                    }
                    // On failure the timer is started at the registration interval, and each tick
                    // calls TimerRegisterToServerCallBack to try again.
                    _reRegisterTimer.Change(REGISTER_TO_SERVER_INTERVAL, REGISTER_TO_SERVER_INTERVAL);
                    ChangeSoftwareMode(true);
                    SystemLogCtrl.Error("未连接到底层服务，请打开服务！");
                    ChangeSystemDisplay();
                }
                else
                {
                    if (sysType == SystemType.Asynchronouss)
                    {
                        // For the asynchronous proxy, the version is read from ServerVer after a
                        // successful register, because Register gives no version there.
                        _serverVersion = ((Nova.LCT.Message.Client.LCTServerNetProxy)_proxy).ServerVer;
                    }
                    EnabledControl(true);
                    _isConnectServer = true;
                    if (!CustomTransform.GetLanguageString(@"ConnectedToServer", _hsLangTable, out connectStatus))
                    {
                        connectStatus = @"连接到底层服务,服务版本:";
                    }
                    connectStatus += _serverVersion;
                    // This stops further retries once connected.
                    _reRegisterTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    CustomTransform.Delay(DELAYTIME, 5);
                    ChangeSystemDisplay();
                }
                // The status bar ends with either the failure text or the connected text followed
                // by the server version.
                ChangeProcessStatus(connectStatus);
                return isConnect;
            }
            else
            {
                RegisterToServerDele dele = RegisterToServer;
                return (bool)Invoke(dele, sysType);
            }
        }

        /// <summary>
        /// Runs when the proxy reports a registration error. It marshals to the UI thread the same
        /// way the other handlers do.
        /// </summary>
        private void OnNotifyRegisterErrEvent(object sender, NotifyRegisterErrorEventArgs e)
        {
            if (!this.InvokeRequired)
            {
                // 此处是由于主动连接异步服务设备的会引起服务重启，此时客户端会得到一个通知
                // 稍后客户端会再次去连接异步服务。此次连接目的是获得服务启动完成的通知，
                // 从而不需要不断重连服务和轮询是否可以连接上了。
                if (_bManualChangeSys)
                {
                    // The flag is consumed by the first error notification. That expected notice
                    // is ignored, and a later one starts the retry path.
                    _bManualChangeSys = false;
                }
                else
                {
                    UpdateAsynControl(false);
                    // Restarts the countdown from its full value before the countdown timer begins
                    // ticking.
                    _currentCount = TOTAL_COUNTDOWN;
                    timer_countDown.Start();
                    // The first re-register attempt comes after 7000 ms, and later attempts come
                    // every REGISTER_TO_SERVER_INTERVAL milliseconds.
                    _reRegisterTimer.Change(7000, REGISTER_TO_SERVER_INTERVAL);
                }
            }
            else
            {
                NotifyRegisterErrEventHandler dele = OnNotifyRegisterErrEvent;
                Invoke(dele, sender, e);
            }
        }

        private void TimerRegisterToServerCallBack(Object state)
        {
            // Works as a gate: only the callback that swaps a 1 for a 0 gets through. An
            // overlapping tick sees 0 and returns without doing anything, and the gate opens again
            // after the attempt.
            if (Interlocked.Exchange(ref _interlocked, 0) == 1)
            {
                // Every attempt builds a fresh proxy, which also tears down the one from the
                // previous attempt.
                InitalizeServerProxy(_curSystemType);
                bool isSucceed = RegisterToServer(_curSystemType);
                // The equipment handler runs whether or not registration succeeded, so the device
                // list and software mode always reflect the latest attempt.
                OnEquipmentChangeEvent(null, null);
                Interlocked.Exchange(ref _interlocked, 1);
            }
        }
        private void OnCompleteConnectAllController(object sender, EventArgs e)
        {
            SystemLogCtrl.Error("所有设备完成重新连接");
            // Refreshes the device list from the proxy's equipment table each time all controllers
            // have finished reconnecting.
            ChangeDeviceList(_proxy.EquipmentTable);
            #region shence数据：重启(实际为发送连屏指令)
            // Reports analytics events through reportShenCeData and ShenceDataTransfer; the second
            // call sends an empty property table.
            reportShenCeData("连屏");
            ShenceDataTransfer.TransferData("启动", new Hashtable());//和旧软件保持一致 启动 
            #endregion
        }
        public void OnEquipmentChangeEvent(object sender, EventArgs e)
        {
            SystemLogCtrl.Error("设备变更事件的响应");
            // The device list is refreshed before the counts below are checked.
            ChangeDeviceList(_proxy.EquipmentTable);
            // With no control system and no other device, the software switches mode and the
            // per-port display dictionary is replaced with an empty one.
            if (_controlSystemCount == 0 && _otherDeviceCount == 0)
            {
                ChangeSoftwareMode(true);
                SystemLogCtrl.Error("设备变更,数量为0!!!");
                // The empty dictionary is kept in _tempCommPortLedDisplayDict as well as being
                // published through AllCommPortLedDisplayDic.
                _tempCommPortLedDisplayDict = new Dictionary<string, List<ILEDDisplayInfo>>();
                AllCommPortLedDisplayDic = _tempCommPortLedDisplayDict;
            }
            else
            {
                ChangeSoftwareMode(false);
                if (_proxy.IsRegisted)
                {
                    // All read state is rebuilt from scratch, and both read indexes go back to 0
                    // so reading starts over at the first port.
                    _sysCOMReadList = new List<ReadSysCOMInfo>();
                    _sysCOMSenderDict = new Dictionary<string, SenderProperty>();
                    _sysCOMNameList = new List<string>();
                    _curReadComIndex = 0;
                    _curReadSenderIndex = 0;
                    // The equipment table is enumerated under the proxy's own lock object, so it
                    // is read while that lock is held.
                    lock (_proxy.EquimentObject)
                    {
                        foreach (string portName in _proxy.EquipmentTable.Keys)
                        {
                            EquipmentInfo info = _proxy.EquipmentTable[portName];
                            NSCardType cardType = CustomTransform.ModelIdToNSCarType(info.ModuleID);
                            // Only ports whose module id maps to a system controller card type are
                            // kept. The three collections gain one entry per such port, in the
                            // same order.
                            if (CustomTransform.IsSystemController(cardType))
                            {
                                _sysCOMReadList.Add(new ReadSysCOMInfo(portName, cardType));
                                _sysCOMSenderDict.Add(portName, new SenderProperty());
                                _sysCOMNameList.Add(portName);
                            }
                        }
                    }
                    // Only the first port is read here, with fresh temporary dictionaries; the
                    // read indexes were reset to 0 above.
                    if (_sysCOMReadList.Count > 0)
                    {
                        string port = _sysCOMReadList[0].PortName;
                        NSCardType ncard_type = _sysCOMReadList[0].HWCardType;
                        _tempCommPortLedDisplayDict = new Dictionary<string, List<ILEDDisplayInfo>>();
                        _tempRedundancyDict = new Dictionary<string, List<SenderRedundancyInfo>>();
                        ReadOneCommPortScreenInfo(port, ncard_type);
                    }
                    if (_sysCOMNameList.Count > 0)
                    {
                        ReadOneCommPortSenderInherent(_sysCOMNameList[0]);
                    }
                    // _sysCOMReadList is indexed under a check on _sysCOMNameList. This holds
                    // because both lists are filled together and always have the same count.
                    if (_sysCOMNameList.Count > 0)
                    {
                        _tempSenderModulationDict = new Dictionary<string, List<SenderModulationInfo>>();
                        ReadOneCommPortSenderModulation(_sysCOMNameList[0], _sysCOMReadList[0].HWCardType);
                    }
                }
                ResetSendDVIEnableTimer();
                // With a null login info, the null-conditional yields null, neither comparison
                // matches, and the light tool is not shown.
                if (_userLoginInfo?.UserLoginType == UserLoginType.OnLine ||
                    _userLoginInfo?.UserLoginType == UserLoginType.LightOnly)
                {
                    //设计工具只读
                    VisibleLightTool();
                }
            }
        }

        private void FormMain_ServerProcessChanged(object sender, EventArgs e)
        {
            //没有设备登陆进程会断开, 相当于RegisterToServer 方法开始初始化.
            SystemLogCtrl.Info(@"服务重启......");
            // Treats a restart of the service process like a registration error and passes null
            // event args. The unmanual path then starts the countdown and the retry timer.
            OnNotifyRegisterErrEvent(sender, null);
            ResetSendDVIEnableTimer();
        }

        /// <summary>
        /// 重置发送DVI设置值的定时器
        /// </summary>
        private void ResetSendDVIEnableTimer()
        {
        }

        private void OnCompleteConnectEquipment(object sender, ConnectEquipmentEventArgs e)
        {
            // Only a connection completed on the currently selected port refreshes the device
            // list; events for other ports are ignored.
            if (e.PortName == _selectedPortName)
            {
                SystemLogCtrl.Error("OnCompleteConnectEquipment");
                ChangeDeviceList(_proxy.EquipmentTable);
            }
        }

        //请求处理开始
        private void BeginRequestDealing(object sender, BeginPackageRequestEventArgs e)
        {
        }

        private void CompleteRequestDealing(object sender, CompletePackageRequestEventArgs e)
        {
            if (!this.InvokeRequired)
            {
                // Completions without help info are dropped. Otherwise the pack result,
                // communication result, ack code and tag are passed to RequestComplete, with the
                // raw ack code cast to AckResults.
                if (e.Help_Info != null)
                {
                    string tag = e.Help_Info.Tag;
                    RequestComplete(e.Help_Info.PackResult, e.Help_Info.CommResult, (AckResults)e.Help_Info.AckCode, tag, e.Help_Info);
                }
            }
            else
            {
                CompletePackageRequestEventHandler dele = CompleteRequestDealing;
                Invoke(dele, sender, e);
            }
        }
    }

}
