/*
 * Handles the main window's toolbar and menu clicks that open tool windows, change the login level
 * or demo mode, and save the window position. Several handlers keep one form in a field and
 * rebuild it only when it is null or disposed. Others build a modal dialog on each click inside a
 * using block. Many module handlers share _stripBtLockState as a single-entry guard and
 * _isColseDisplayAdjustment as a one-shot skip flag, and they show their form only when
 * HideOtherModules returns true. Language files, _softwareFont and usually _proxy are pushed into
 * each form before it is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Nova.Control;
using Nova.Control.ExternalProgram;
using Nova.Drawing;
using Nova.LCT.GigabitSystem.Business;
using Nova.LCT.GigabitSystem.CloudServerManager;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Common.ComplexScanBoard;
using Nova.LCT.GigabitSystem.CorrectionSystem;
using Nova.LCT.GigabitSystem.CorrectionSystem.class_Point;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.MASystem;
using Nova.LCT.GigabitSystem.Monitoring;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.GigabitSystem.UI.Frm_ReadFrameToDisplay;
using Nova.LCT.Message.DataClass;
using SelveTra;
using Nova.Lct.Framework.Definitions.ProgramUpdate;
using Nova.Net.Mail;
using Nova.Windows.Forms;
using Nova.Xml.Serialization;
using CommPortLedDisplayDic = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Nova.LCT.GigabitSystem.Common.LEDDisplayInfo>>;
namespace Nova.GigabitController
{
    public partial class FormMain : ILCTFunctionForm
    {
        /// <summary>
        /// ToolStripButton_globalSetting的Click方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton_globalControl_Click(object sender, EventArgs e)
        {
            // Interlocked.Exchange writes 1 and returns the old value, so only a click that finds
            // 0 gets in. A click arriving while this one is still inside, for example from a
            // message loop pumped by a dialog, sees 1 and does nothing. Both branches below write
            // 0 back before leaving.
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                //初始化全屏设置界面
                if (_frmGlobalSetting == null || _frmGlobalSetting.IsDisposed)
                {
                    // The form is built once and kept in the field, and its language is applied
                    // only here. A language change therefore reaches it only after it has been
                    // disposed and rebuilt, while IsDemoMode below is refreshed on every click.
                    _frmGlobalSetting = new Frm_GlobalSetting(_ledDisplayInfoList, _proxy, _selectedPortName);
                    _frmGlobalSetting.UpdateLanguage(_frmGlobalLangFile, _protocalLangFile);
                }

                ////是否是演示模式
                _frmGlobalSetting.IsDemoMode = _isNoHardware;

                ////隐藏其他显示模块
                bool isSuc = HideOtherModules(CurDisplayModule.GlobalSetting);

                // When _isColseDisplayAdjustment is false, this click only flips it to true and
                // releases the lock without showing the form.
                if (!_isColseDisplayAdjustment)
                {
                    _isColseDisplayAdjustment = !_isColseDisplayAdjustment;//修改判断窗口关闭bool值
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
                else
                {
                    //显示
                    if (isSuc)
                    {
                        SetChildFrmShowCenter(this, _frmGlobalSetting);
                    }

                    // The lock is also released on this path, so a click where HideOtherModules
                    // failed still leaves the guard at 0 for the next click.
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }

        #region 工具设置下拉菜单

        /// <summary>
        /// 硬件信息
        /// </summary>
        private void ToolStripMenuItem_hwInfo_Click(object sender, EventArgs e)
        {
            // The dialog is both the using variable and the _frmHwInfo field. After ShowDialog
            // returns, the using block disposes it, and the field keeps pointing at that disposed
            // instance until the next click replaces it.
            using (var hwInfo = _frmHwInfo = new Frm_HWInfo(_proxy, _selectedPortName, _userLoginInfo))
            {
                ShenceDataTransfer.TransferData("硬件信息", new Hashtable());

                _frmHwInfo.HWInfoLangFile = _hwInfoFile;
                _frmHwInfo.UpdateLanguage(_frmHWInfoLangFile, _protocalLangFile);
                _frmHwInfo.UpdateFont(_softwareFont);

                _frmHwInfo.SenderModulationInfoDic = SenderModulationInfoDic;
                _frmHwInfo.StartPosition = FormStartPosition.CenterParent;
                _frmHwInfo.ShowInTaskbar = false;
                // Unlike most forms here, IsDemoMode comes from _isDemoMode, while _isNoHardware
                // goes to the separate IsNoHardware property.
                _frmHwInfo.IsDemoMode = _isDemoMode;
                _frmHwInfo.IsNoHardware = _isNoHardware;
                _frmHwInfo.ShowDialog();
            }
        }

        /// <summary>
        /// 组合显示
        /// </summary>
        private void ToolStripMenuItem_combineManager_Click(object sender, EventArgs e)
        {
            // Same single-entry guard and _isColseDisplayAdjustment handshake as the global
            // control button; see that handler for the flag.
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                ShenceDataTransfer.TransferData("多屏管理", new Hashtable());
                //初始化多屏录入界面
                if (_frmCombineManager == null || _frmCombineManager.IsDisposed)
                {
                    List<SupperDisplayInfo> supperDisplayInfoList;
                    // The super-display list is read from its config file only when the form is
                    // built. A reused form keeps the list it was created with, while the language
                    // and font below are reapplied on every click.
                    SupperDisplayConfigFile.LoadAllSupperDisplayInfo(ConfigFile.SUPPERDISPLAY_CONFIGSNFILE,
                                                                                              out supperDisplayInfoList);
                    _frmCombineManager = new Frm_ConfigCombineDisplay(_proxy,
                        AllCommPortLedDisplayDic, supperDisplayInfoList, _commPortSNDic);
                }
                _frmCombineManager.UpdateLanguage(_frmScreenManagerLangFile, _protocalLangFile);
                _frmCombineManager.UpdateFont(_softwareFont);

                //当前显示模块               
                bool isSuc = HideOtherModules(CurDisplayModule.CombineManager);
                if (!_isColseDisplayAdjustment)
                {
                    _isColseDisplayAdjustment = !_isColseDisplayAdjustment;//修改判断窗口关闭bool值
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
                else
                {
                    //显示
                    if (isSuc)
                    {
                        SetChildFrmShowCenter(this, _frmCombineManager);
                    }

                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }

        /// <summary>
        /// 高级登录
        /// </summary>
        private void ToolStripMenuItem_AdvanceLogin_Click(object sender, EventArgs e)
        {
            // The dialog gets the current ADVANCED_USER_PW, so a password changed through the
            // password menu applies to the next login. Any result other than OK leaves the login
            // type unchanged.
            using (var loginDialog = new Frm_UserLogin(ADVANCED_USER_PW))
            {
                loginDialog.UpdateLanguage(_frmUserLoginLangFile, _protocalLangFile);
                // Only the advanced login and password dialogs are attached to _fontAdjust; the
                // debug login dialog is not.
                _fontAdjust.Attach(loginDialog);
                if (loginDialog.ShowDialog(this) == DialogResult.OK)
                {
                    _userLoginInfo.UserLoginType = UserLoginType.Advanced;

                    // Advanced login also switches the system type to Serial before the toolbar is
                    // refreshed. ChangeToolStripStatus therefore sees the new type. Demo and
                    // network systems keep the type their proxy was created for.
                    if (_curSystemType != SystemType.Demo && _curSystemType != SystemType.Asynchronouss)
                    {
                        _curSystemType = SystemType.Serial;
                    }
                    ChangeToolStripStatus(_userLoginInfo.UserLoginType);

                    // _displayAdjustment may not exist yet, so custom gamma is hidden only when it
                    // does.
                    if (_displayAdjustment != null)
                    {
                        _displayAdjustment.HideCustomGamma(true);
                    }

                    // This runs after ChangeToolStripStatus, so the LED button, screen config
                    // item, screen info label, registration image and relay item end up in the
                    // state Hide1600ProConfigFunction picks.
                    Hide1600ProConfigFunction();
                    DeviceDetail.IsSyncDevice = false;
                }
            }
        }

        /// <summary>
        /// Enables or disables the LED button, the screen config item and the screen info label.
        /// When a listed device model is connected, they are enabled only under zh-CN; with none
        /// connected they are always enabled. The registration image and relay item visibility are
        /// then set. Example: a device with ModuleID 0x1105 and UI culture en-US disables all
        /// three.
        /// </summary>
        private void Hide1600ProConfigFunction()
        {
            if (IsHasQ600ProModelID())
            {
                // The zh-CN test needs both parts: the program's language flag, compared
                // case-sensitively with ==, and the UI culture name, compared ignoring case. The
                // same test picks the registration image below.
                if (_curLangFlag == "zh-CN" &&
                    Thread.CurrentThread.CurrentUICulture.Name.Equals("zh-CN",
                        StringComparison.CurrentCultureIgnoreCase))
                {
                    toolStripButton_LED.Enabled = true;
                    ToolStripMenuItem_screenConfig.Enabled = true;
                    label_noScreenInfo.Enabled = true;
                }
                else
                {
                    toolStripButton_LED.Enabled = false;
                    ToolStripMenuItem_screenConfig.Enabled = false;
                    label_noScreenInfo.Enabled = false;
                }
            }
            else
            {
                toolStripButton_LED.Enabled = true;
                ToolStripMenuItem_screenConfig.Enabled = true;
                label_noScreenInfo.Enabled = true;
            }

            if (_curLangFlag == "zh-CN" &&
                Thread.CurrentThread.CurrentUICulture.Name.Equals("zh-CN", StringComparison.CurrentCultureIgnoreCase))
            {
                toolStripButton_CareRegistration.Image = Properties.Resources.注册;

            }
            else
            {
                toolStripButton_CareRegistration.Image = Properties.Resources.注册_eng;
            }
            SenderRelayToolStripMenuItem.Visible = isVisibleSenderRelayToolStripMenuItem();
        }

        /// <summary>
        /// Scans every entry of _proxy.EquipmentTable for a fixed set of module IDs. Any exception
        /// during the scan, such as one caused by a null _proxy, is swallowed and gives false.
        /// </summary>
        private bool IsHasQ600ProModelID()
        {
            try
            {
                foreach (var item in _proxy.EquipmentTable)
                {
                    // Nine ModuleID values are matched, and the first equipment entry with any of
                    // them ends the scan with true.
                    if (item.Value.ModuleID == 0x1105 ||
                        item.Value.ModuleID == 0x110D ||
                        item.Value.ModuleID == 0x130C ||
                        item.Value.ModuleID == 0x1115 ||
                        item.Value.ModuleID == 0x1302 ||
                        item.Value.ModuleID == 0x963E ||
                        item.Value.ModuleID == 0x9641 ||
                        item.Value.ModuleID == 0x963F || item.Value.ModuleID == 0x9642)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {

            }
            // This line is reached only after the loop threw, so an exception counts as no match.
            return false;

        }

        /// <summary>
        /// 高级密码设置
        /// </summary>
        private void ToolStripMenuItem_UpdatePassWord_Click(object sender, EventArgs e)
        {
            using (var updatePwd = new Frm_UserPwdUpdate(ADVANCED_USER_PW))
            {
                updatePwd.UpdateLanguage(_frmUserLoginLangFile, _protocalLangFile);
                _fontAdjust.Attach(updatePwd);
                if (updatePwd.ShowDialog(this) == DialogResult.OK)
                {
                    // Only an OK result replaces the password held in ADVANCED_USER_PW; cancelling
                    // keeps the old one.
                    ADVANCED_USER_PW = updatePwd.Password;
                }
            }
        }

        /// <summary>
        /// 调试登录
        /// </summary>
        private void ToolStripMenuItem_debugerLogin_Click(object sender, EventArgs e)
        {
            // Debug login only sets the login type, refreshes the toolbar and updates an open
            // screen config form. Unlike advanced login, it leaves _curSystemType, custom gamma
            // and DeviceDetail.IsSyncDevice untouched.
            using (var loginDialog = new Frm_UserLogin(DEBUGER_USER_PW))
            {
                loginDialog.UpdateLanguage(_frmUserLoginLangFile, _protocalLangFile);
                if (loginDialog.ShowDialog(this) == DialogResult.OK)
                {
                    _userLoginInfo.UserLoginType = UserLoginType.Debuger;

                    ChangeToolStripStatus(_userLoginInfo.UserLoginType);

                    // An open screen configuration form gets the new login type at once; a null or
                    // disposed one is skipped.
                    if (_ledScreenConfig != null && !_ledScreenConfig.IsDisposed)
                    {
                        _ledScreenConfig.CurUserLoginType = _userLoginInfo.UserLoginType;
                    }
                }
            }
        }

        /// <summary>
        /// 调试界面
        /// </summary>

        private void ToolStripMenuItem_debugPage_Click(object sender, EventArgs e)
        {
            // The debugger window is cached and reused. The display dictionary is handed over only
            // when a new instance is built, so a reused window keeps the reference it got then.
            if (_frmDebuger == null || _frmDebuger.IsDisposed)
            {
                _frmDebuger = new FrmDebuger(_proxy, _selectedPortName, _scanBoardProp);
                _frmDebuger.AllCommPortLedDisplayDic = _allCommPortLedDisplayDic;
            }

            _frmDebuger.Owner = this;
            _frmDebuger.StartPosition = FormStartPosition.CenterScreen;
            // Show with an owner is modeless, so this handler returns at once and both windows
            // stay usable.
            _frmDebuger.Show(this);
        }
        #endregion

        #region SFP显示
        /// <summary>
        /// A left click pops up the connection info window beside the link. A right click pops up
        /// the scan board list and starts its refresh timer. A null argument or any other mouse
        /// button does nothing.
        /// </summary>
        private void linkLabel_DetailInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (_frmConnectInfo == null || _frmConnectInfo.IsDisposed)
                    {
                        _frmConnectInfo = new FrmConnectInfo();
                    }

                    // The link's Location is relative to its parent, so the parent converts it to
                    // screen coordinates. With the link at (100, 40) in a parent whose client
                    // origin is at (200, 300) on screen, the popup lands at (305, 360).
                    var pos = linkLabel_DetailInfo.Parent.PointToScreen(linkLabel_DetailInfo.Location);
                    var x = pos.X + 5;
                    var y = pos.Y + 20;
                    _frmConnectInfo.Location = new Point(x, y);
                    //隐藏窗体可以消除连接信息卡顿
                    _frmConnectInfo.Opacity = 0;
                    _frmConnectInfo.Show();
                    // The window is first shown fully transparent and then made 95 percent opaque.
                    _frmConnectInfo.Opacity = 0.95;


                    // Setting TopMost to true and back to false lifts the popup above other
                    // windows once without keeping it permanently on top.
                    _frmConnectInfo.TopMost = true;
                    _frmConnectInfo.BringToFront();
                    _frmConnectInfo.TopMost = false;
                    _frmConnectInfo.Activate();

                    _frmConnectInfo.SetFrmRegion();
                    _frmConnectInfo.ServerProxy = _proxy;
                    _frmConnectInfo.isDemoMode = _curSystemType == SystemType.Demo;
                    _frmConnectInfo.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
                    _fontAdjust.Attach(_frmConnectInfo);
                    _frmConnectInfo.InitializationDataGridView();

                    // The popup takes the main form's font, and then _fontAdjust.UpdateFont runs
                    // with _softwareFont after the popup was attached above.
                    _frmConnectInfo.Font = Font;
                    _fontAdjust.UpdateFont(_softwareFont);

                    // Without a proxy, the popup is still filled, but with a null equipment table.
                    if (_proxy != null)
                    {
                        //获取连接信息
                        _frmConnectInfo.UpdateConnectInfo(_proxy.EquipmentTable);
                    }
                    else
                    {
                        _frmConnectInfo.UpdateConnectInfo(null);
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // The scan board list needs at least one connected port, and the first key of
                    // EquipmentTable becomes SelectedPortNameDefault. With no proxy or no entries,
                    // the handler returns before the timer starts or the list opens.
                    if (_proxy != null && _proxy.EquipmentTable != null && _proxy.EquipmentTable.Keys != null && _proxy.EquipmentTable.Keys.Count > 0)
                    {
                        SelectedPortNameDefault = _proxy.EquipmentTable.Keys.First();
                    }
                    else
                    {
                        return;
                    }
                    // The refresh timer runs while the list is open, and
                    // _frm_ComplexScanBoardList_FormClosed stops it.
                    timerRefrshScanCard.Interval = RefreshInterval;
                    timerRefrshScanCard.Start();

                    if (_frm_ComplexScanBoardList == null || _frm_ComplexScanBoardList.IsDisposed)
                    {
                        _frm_ComplexScanBoardList = new Form_ComplexScanBoardList();
                        // FormClosed is subscribed only when a new list window is built, so each
                        // instance has a single subscription.
                        _frm_ComplexScanBoardList.FormClosed += _frm_ComplexScanBoardList_FormClosed;
                        _frm_ComplexScanBoardList.UpdateLanguage(Form_LEDScreenConfig.LanguageFileName,
                                                                 Form_LEDScreenConfig.ProxyLangName);
                    }

                    var pos = linkLabel_DetailInfo.Parent.PointToScreen(linkLabel_DetailInfo.Location);
                    var x = pos.X + 5;
                    var y = pos.Y + 30;
                    // The list is pulled back so it fits inside the working area's width and
                    // height, with a 5-pixel margin. Example: with a 1920 by 1040 area, a
                    // 600-pixel-wide list and x at 1500, 1500 + 600 exceeds 1920, so x becomes
                    // 1920 - 600 - 5 = 1315.
                    var workingRectangle = Screen.GetWorkingArea(this);
                    var areaSize = new Point(workingRectangle.Width, workingRectangle.Height);

                    if (x + _frm_ComplexScanBoardList.Width > areaSize.X)
                    { x = areaSize.X - _frm_ComplexScanBoardList.Width - 5; }

                    if (y + _frm_ComplexScanBoardList.Height > areaSize.Y)
                    { y = areaSize.Y - _frm_ComplexScanBoardList.Height - 5; }

                    _frm_ComplexScanBoardList.Location = new Point(x, y);
                    _frm_ComplexScanBoardList.Opacity = 0;
                    _frm_ComplexScanBoardList.Opacity = 0.95;

                    // Unlike the connection popup, TopMost is left true here, so the list stays
                    // above other windows.
                    _frm_ComplexScanBoardList.TopMost = true;
                    _frm_ComplexScanBoardList.BringToFront();
                    _frm_ComplexScanBoardList.Activate();

                    _frm_ComplexScanBoardList.SetFrmRegion();
                    // The grid is filled from _portListInfo and the last auto-refresh finish time
                    // before the window is shown.
                    _frm_ComplexScanBoardList.InitGridData(_portListInfo, LastAutoRefreshScanCardFinishDate);
                    _frm_ComplexScanBoardList.Show();
                }
            }
        }

        /// <summary>
        /// Closing the list stops the timer, marks the auto refresh finished and resets
        /// CurrentRefreshCount, so a later opening starts counting from 0.
        /// </summary>
        void _frm_ComplexScanBoardList_FormClosed(object sender, FormClosedEventArgs e)
        {
            timerRefrshScanCard.Stop();
            AutoRefreshIsFinish = true;
            CurrentRefreshCount = 0;
        }

        #endregion

        /// <summary>
        /// 菜单栏打点检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_pointDetect_Click(object sender, EventArgs e)
        {
            // This reuses the toolbar button's handler and passes null for both sender and event
            // args.
            toolStripButton_pointDetect_Click(null, null);
        }

        #region 预存画面设置

        /// <summary>
        /// 预存画面设置菜单的Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripMenuItem_prestorePicture_Click(object sender, EventArgs e)
        {
            // The Load and FormClosed handlers are attached only when the form is built, so each
            // instance triggers them on its own load and close.
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                ShenceDataTransfer.TransferData("预存画面", new Hashtable());
                //初始化预存画面界面
                if (_frmStoreSetting == null || _frmStoreSetting.IsDisposed)
                {
                    _frmStoreSetting = new FrmStoreSetting();
                    _frmStoreSetting.Load += OnOpenUIStopMonitor;
                    _frmStoreSetting.FormClosed += OnClosedUIResumeMonitor;
                    _frmStoreSetting.ServerProxy = _proxy;
                    // The config dictionary is created when it is missing, so the form never
                    // receives null.
                    if (_programConfig.PicturePrestoreConfigDict == null)
                    {
                        _programConfig.PicturePrestoreConfigDict = new SerializableDictionary<string, PicturePrestoreConfig>();
                    }
                    _frmStoreSetting.PicturePrestoreConfigDict = _programConfig.PicturePrestoreConfigDict;
                    _frmStoreSetting.AllCommPortLedDisplayDic = _allCommPortLedDisplayDic;
                }

                // IsDemoMode, language and font are set on every click, so a reused form follows
                // the current hardware state and settings.
                _frmStoreSetting.IsDemoMode = _isNoHardware;
                _frmStoreSetting.UpdateLanguage(_frmStoreSettingFile, _protocalLangFile);
                _frmStoreSetting.UpdateFont(_softwareFont);

                //当前显示模块
                bool isSuc = HideOtherModules(CurDisplayModule.PicturePrestore);
                if (!_isColseDisplayAdjustment)
                {
                    _isColseDisplayAdjustment = !_isColseDisplayAdjustment;//修改判断窗口关闭bool值
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
                else
                {
                    //显示
                    if (isSuc)
                    {
                        SetChildFrmShowCenter(this, _frmStoreSetting);
                    }

                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }

        #endregion

        /// <summary>
        /// 进入演示
        /// </summary>
        private void ToolStripMenuItem_enterDemo_Click(object sender, EventArgs e)
        {
            // If any open module refuses to close, nothing else changes. Otherwise the old proxy
            // is torn down before a new one is built for the target system type.
            if (!CloseAllModule())
            {
                return;
            }

            TerminateServerProxy();

            bool bResult = false;
            string strNotify = "";
            //如果当前是正式系统 则修改为演示系统
            if (_curSystemType != SystemType.Demo)
            {
                // _lastSystemType remembers the real system type, so leaving demo mode can rebuild
                // the proxy for it. The menu then shows the exit label, because the item now
                // offers to leave demo mode.
                _lastSystemType = _curSystemType;
                InitalizeServerProxy(SystemType.Demo);
                bResult = RegisterToServer(SystemType.Demo);
                //退出演示模式提示
                if (!CustomTransform.GetLanguageString("ExitDemoMode", _hsLangTable, out strNotify))
                {
                    strNotify = "退出演示模式";
                }
            }
            //演示修改为正式系统
            else
            {
                // Leaving demo mode restores the remembered type, shows the enter label for the
                // next click and resets the window title to _windowsName.
                InitalizeServerProxy(_lastSystemType);
                bResult = RegisterToServer(_lastSystemType);
                //进入演示模式提示
                if (!CustomTransform.GetLanguageString("EnterDemoMode", _hsLangTable, out strNotify))
                {
                    strNotify = "进入演示模式";
                }
                Text = _windowsName;
            }

            // After the switch, the reconnect handler and then the equipment change handler run
            // with null arguments against the new proxy.
            toolStripMenuItem_Reconnect_Click(null, null);

            ToolStripMenuItem_enterDemo.Text = strNotify;

            OnEquipmentChangeEvent(null, null);

        }

        private void linkLabel_LastCtrlInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        private void ToolStripMenuItem_colorRestore_Click(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                ShenceDataTransfer.TransferData("高级颜色配置", new Hashtable());

                //初始化高级配置界面
                if (_frmProfessor == null || _frmProfessor.IsDisposed)
                {
                    // The form is built inside a delegate that BeginInvoke queues on this form's
                    // message loop instead of running it inline. The progress form is shown
                    // meanwhile, and FrmProfessor_ReadDataFinishEvent closes it.
                    Action action = () =>
                    {
                        _frmProfessor = new Form_ProfessorSetting(_senderRedundancyDic);
                        _frmProfessor.ReadDataFinishEvent += FrmProfessor_ReadDataFinishEvent;
                        //配置信息界面接口
                        _frmProfessor.IsDemoMode = _isNoHardware;
                        _frmProfessor.UpdateLanguage(_frmProfessorFile, _protocalLangFile);
                        _frmProfessor.UpdateFont(_softwareFont);
                        _frmProfessor.SaveInfoToHW = _saveDataToHWInfo;

                        _frmProfessor.ServerProxy = _proxy;
                        _frmProfessor.ScreenGainStepInfoDict = _chipInherentPropertyDict;
                        _frmProfessor.PhysicalDisplayInfoList = _phyDisplayInfoList;
                    };
                    BeginInvoke(action);
                    //提示文字
                    string notice = CustomTransform.GetLanguageStringDefault("Loading", _hsLangTable, "正在读取...");

                    // The progress form appears only when a new settings form is built; a reused
                    // form opens without it.
                    ShowProcessForm(notice, true);
                }

                bool isSuc = HideOtherModules(CurDisplayModule.ProfessorSetting);
                if (!_isColseDisplayAdjustment)
                {
                    _isColseDisplayAdjustment = !_isColseDisplayAdjustment;//修改判断窗口关闭bool值
                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
                else
                {
                    //显示
                    if (isSuc)
                    {
                        // This module opens as a modal dialog, so the lock stays at 1 until the
                        // dialog closes.
                        _frmProfessor.ShowDialog();
                    }

                    Interlocked.Exchange(ref _stripBtLockState, 0);
                }
            }
        }

        /// <summary>
        /// The settings form raises this when its data read finishes; it only closes the loading
        /// progress form.
        /// </summary>
        private void FrmProfessor_ReadDataFinishEvent()
        {
            CloseProcessForm();
        }

        private void ToolStripMenuItem_screenEffectAdjust_Click(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                ShenceDataTransfer.TransferData("显示屏效果调节", new Hashtable());

                // A fresh dialog is built and initialised on each click and disposed by the using
                // block. The early return below still disposes it, and it has already released the
                // lock.
                using (var form_ScreenEffectAdjust = new Form_ScreenEffectAdjust())
                {
                    form_ScreenEffectAdjust.UpdateLanguage(_form_ScreenEffectAdjustLangFile, _protocalLangFile);
                    form_ScreenEffectAdjust.SetReLoadFileStr(_frmProfessorFile, _protocalLangFile, _testToolsLangFlag);
                    form_ScreenEffectAdjust.UpdateFont(_softwareFont);
                    form_ScreenEffectAdjust.Initialize(_proxy, _phyDisplayInfoList, _sysCOMSenderDict);

                    bool isSuc = HideOtherModules(CurDisplayModule.ScreenEffectAdjust);
                    if (!_isColseDisplayAdjustment)
                    {
                        _isColseDisplayAdjustment = !_isColseDisplayAdjustment;//修改判断窗口关闭bool值
                        Interlocked.Exchange(ref _stripBtLockState, 0);
                        return;
                    }

                    //显示
                    if (isSuc)
                    {
                        // The dialog is modal with this form as owner, so the lock is released
                        // only after it closes.
                        form_ScreenEffectAdjust.ShowDialog(this);
                    }
                }
                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        private void ToolStripMenuItem_MyNovaiCare_Click(object sender, EventArgs e)
        {
            toolStripButton_CareRegistration_Click(null, null);
        }

        private void EToolStripMenuItem_externalProgram_Click(object sender, EventArgs e)
        {
            // This form is disposed once its dialog has closed and its programs are saved.
            Form_ExternalContaner form = new Form_ExternalContaner();
            // defaultStr holds the default page name here and is reused later for the save error
            // text.
            string defaultStr = "";
            if (!CustomTransform.GetLanguageString("ExternalProgramDefPageName", _hsLangTable, out defaultStr))
            {
                defaultStr = "常用程序";
            }
            form.StartPosition = FormStartPosition.CenterParent;
            form.DefaultPageName = defaultStr;
            form.IsUsedDefaultName = true;
            // Programs are loaded from the external program config file and, on OK, written back
            // to that same file. Any other result discards the edits.
            form.InitializeForm(ConstValue.External_Program_CONFIG_FILE);
            form.UpdateLanguage(_frmExternalProgramLangFile, _protocalLangFile);
            form.UpdateFont(_softwareFont);
            form.ClickRunExternalProgramEvent += form_ClickRunExternalProgramEvent;

            if (form.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    form.SaveAsConfigurationFile(ConstValue.External_Program_CONFIG_FILE);
                }
                catch (Exception ex)
                {
                    if (!CustomTransform.GetLanguageString("ExternalProgramSaveError", _hsLangTable, out defaultStr))
                    {
                        defaultStr = "保存外部程序发生异常!";
                    }
                    SystemLogCtrl.Info("保存外部程序发生异常:" + ex.ToString());
                    // A save failure is logged with the full exception and shown to the user, and
                    // the form is still disposed below.
                    CustomMessageBox.ShowCustomMessageBox(this, defaultStr, "", MessageBoxButtons.OK, MessageBoxIconType.Error);
                }
            }
            form.Dispose();
        }

        private void form_ClickRunExternalProgramEvent(object sender, UC_ExternalProgram.RunExternalEventArgs e)
        {
            // The event may arrive off the UI thread. Invoke reruns this handler on the UI thread,
            // where InvokeRequired is false, and waits for it to finish.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                    {
                        form_ClickRunExternalProgramEvent(sender, e);
                    }));
            }
            else if (e != null && !e.IsResult)
            {
                // Only failed runs, where IsResult is false, are reported; the message appends the
                // run exception's text to the localised prefix.
                string defaultStr = "";
                if (!CustomTransform.GetLanguageString("ExternalProgramOpenError", _hsLangTable, out defaultStr))
                {
                    defaultStr = "打开程序发生了异常,可能原因:";
                }
                CustomMessageBox.ShowCustomMessageBox(this, defaultStr + e.RunException.Message, "", MessageBoxButtons.OK, MessageBoxIconType.Error);

            }
        }

        #region 帮助
        private void toolStripMenuItem_help_Click(object sender, EventArgs e)
        {
        }
        #endregion

        #region 视频芯片继电器数据编辑
        private void ToolStripMenuItem_ScanBoardRelay_Click(object sender, EventArgs e)
        {
            // This follows the hardware info pattern: the field holds the dialog during ShowDialog
            // and a disposed instance afterwards.
            using (var frmScanBdRly = _frmScanBdRelay = new Frm_ScanBdRelay())
            {
                _frmScanBdRelay.StartPosition = FormStartPosition.CenterParent;
                _frmScanBdRelay.UpdateLanguage(_frmScanBdRelayLangFile, _protocalLangFile);
                _frmScanBdRelay.UpdateFont(_softwareFont);
                _frmScanBdRelay.ShowInTaskbar = false;
                _frmScanBdRelay.AllCommPortLedDisplayDic = _allCommPortLedDisplayDic;
                _frmScanBdRelay.ServerProxy = _proxy;
                _frmScanBdRelay.ShowDialog();
            }
        }
        #endregion

        #region 660配置文件导入
        private void ToolStripMenuItem_settingSender660_Click(object sender, EventArgs e)
        {
            using (var frmSender660Setting = _frmSender660Setting = new Frm_Sender660Setting())
            {
                ShenceDataTransfer.TransferData("控制器箱体配置文件导入", new Hashtable());
                _frmSender660Setting.ServerProxy = _proxy;
                _frmSender660Setting.UpdateLanguage(_frmSender660LangFile, _protocalLangFile);
                _frmSender660Setting.UpdateFont(_softwareFont);
                _frmSender660Setting.StartPosition = FormStartPosition.CenterParent;
                _frmSender660Setting.ShowInTaskbar = false;
                // IsDemoMode again comes from _isNoHardware.
                _frmSender660Setting.IsDemoMode = _isNoHardware;
                _frmSender660Setting.ShowDialog();
            }
        }
        #endregion

        private void toolStripMenuItem_LoadProgram_Click(object sender, EventArgs e)
        {

        }

        private void MultiBatch_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Multi-batch control uses the lock but not the _isColseDisplayAdjustment skip, so
            // each click that gets the lock shows the form when HideOtherModules succeeds. Proxy,
            // port and dictionary are set only on creation, while language and font are set on
            // each click.
            if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
            {
                ShenceDataTransfer.TransferData("多批次调节", new Hashtable());

                //初始化模组批次
                if (_multiBatchControl == null || _multiBatchControl.IsDisposed)
                {
                    _multiBatchControl = new Frm_MultiBatchControl();
                    _multiBatchControl.StartPosition = FormStartPosition.CenterScreen;
                    _multiBatchControl.ShowInTaskbar = false;
                    _multiBatchControl.ServerProxy = _proxy;
                    _multiBatchControl.SelectedPortName = _selectedPortName;
                    _multiBatchControl.AllCommPortLedDisplayDic = _allCommPortLedDisplayDic;

                }
                _multiBatchControl.UpdateLanguage(_multiBatchControlFile, _protocalLangFile);

                _multiBatchControl.UpdateFont(_softwareFont);

                bool isSuc = HideOtherModules(CurDisplayModule.MultiBatchControl);
                //显示
                if (isSuc)
                {
                    SetChildFrmShowCenter(this, _multiBatchControl);
                }

                Interlocked.Exchange(ref _stripBtLockState, 0);
            }
        }

        private void ToolStripMenuItem_SetStart_Click(object sender, EventArgs e)
        {
            // The dialog is seeded with the window's current position, and only OK moves the
            // window to the entered coordinates.
            var dlg = new Frm_SetMainPosition();
            dlg.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
            dlg.Font = this.Font;
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.ShowInTaskbar = false;
            dlg.StartX = Location.X;
            dlg.StartY = Location.Y;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Location = new Point(dlg.StartX, dlg.StartY);
            }
        }

        private void ToolStripMenuItem_ConfigImpExp_Click(object sender, EventArgs e)
        {
            using (var dlg = new Frm_ImportExportAllConfig())
            {
                dlg.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
                dlg.Font = this.Font;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ShowInTaskbar = false;
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Writes the window's current position as X and Y attributes of /AppConfig/StartPosition
        /// in NovaLCTexeconfig.xml, creating the elements when they are missing. Example: a window
        /// at (120, 80) saves X as 120 and Y as 80.
        /// </summary>
        private void FormMain_LocationUpdateChanged(object sender, EventArgs e)
        {
            try
            {
                XmlDocument xd = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities that
                // the file refers to.
                xd.XmlResolver = null;
                // A missing or malformed file makes Load throw, and the catch below only logs it,
                // so the position is not saved.
                xd.Load(ConstValue.CONFIG_FOLDER + "NovaLCTexeconfig.xml");

                var xn = (XmlElement)xd.SelectSingleNode("/AppConfig");
                // The created AppConfig root is kept in xn, so StartPosition goes under it. A file
                // whose root is another element refuses a second root; that is only logged below.
                if (xn == null)
                {
                    xn = xd.CreateElement("AppConfig");
                    xd.AppendChild(xn);
                }

                var node = (XmlElement)xd.SelectSingleNode("/AppConfig/StartPosition");
                if (node == null)
                {
                    node = xd.CreateElement("StartPosition");
                    // The new StartPosition node goes under AppConfig, so it is saved with it.
                    xn?.AppendChild(node);
                }

                // Attributes already present are overwritten, so the file keeps only the latest
                // position.
                node.SetAttribute("X", Location.X.ToString());
                node.SetAttribute("Y", Location.Y.ToString());
                xd.Save(ConstValue.CONFIG_FOLDER + "NovaLCTexeconfig.xml");
            }
            catch (Exception ex)
            {
                SystemLogCtrl.Error("Error:" + ex.ToString());
            }
        }

    }
}
