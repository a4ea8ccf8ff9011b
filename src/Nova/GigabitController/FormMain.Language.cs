/*
 * Switches the main window and its open child windows between display languages, and holds several
 * event handlers. Each folder under APPLICATION_LANG_PATH becomes a language menu item. Clicking
 * one first requires CloseAllModule to succeed, then records the choice and rebuilds every
 * module's .resources path under that folder. It pushes those paths to the open forms and shared
 * globals, picks a font for the culture, and saves the tag to Lang.txt. The other handlers pause
 * and resume monitoring, toggle the proxy's auto-connect, copy correction switches into
 * _scanBoardProp, and read the product name and version for the window title from an XML file.
 */
namespace Nova.GigabitController
{
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using Nova.Drawing;
    using CommonBusinessController;
    using Nova.LCT.ChipToolCore;
    using Nova.LCT.GigabitSystem.AsyncDeviceLogin;
    using Nova.LCT.GigabitSystem.CommonInfoAccessor;
    using Nova.LCT.GigabitSystem.Common;
    using Nova.LCT.GigabitSystem.Common.HardwareInfo;
    using Nova.LCT.GigabitSystem.CombineDisplayFileWatcher;
    using Nova.LCT.GigabitSystem.Control;
    using Nova.LCT.GigabitSystem.DataClass;
    using DistributeLoadProgram;
    using Nova.LCT.GigabitSystem.DHCPServer;
    using Nova.LCT.GigabitSystem.DisplayPointDetect;
    using Nova.LCT.GigabitSystem.EDID;
    using Nova.FuncCard.DataClass;
    using Nova.FuncCard.UI;
    using Nova.LCT.GigabitSystem.HardwareFiles;
    using Nova.LCT.GigabitSystem.HWPointDetect;
    using Nova.LCT.GigabitSystem.Interface;
    using Nova.LCT.GigabitSystem.Log;
    using Nova.LCT.GigabitSystem.ModuleCabinetControl;
    using ModuleHardwareInfoModule;
    using Nova.LCT.GigabitSystem.DataManager;
    using Nova.LCT.GigabitSystem.DCMParameter;
    using Nova.LCT.GigabitSystem.Message.Client;
    using Nova.LCT.GigabitSystem.Message.Common;
    using Nova.LCT.GigabitSystem.MonitorClientManager;
    using Nova.LCT.GigabitSystem.MonitorErrData;
    using Nova.LCT.GigabitSystem.PicturePrestore;
    using Nova.LCT.GigabitSystem.SerialPortHelper;
    using Nova.LCT.GigabitSystem.UI;
    using Nova.FuncCard.Common;
    using Nova.LCT.GigabitSystem.BlackScreenSleep;
    using Nova.LCT.GigabitSystem.AsyncDeviceSetting;
    using Nova.LCT.GigabitSystem.Monitoring.Common;
    using MultiLanguageUtils = Resource.Language.MultiLanguageUtils;
    using Models;
    using NcpManager;
    using Nova.LCT.GigabitSystem.SystemConfig;
    using ImagequalityEngine;
    using Nova.LCT.GigabitSystem.ProfessorCfg;
    using Nova.LCT.GigabitSystem.UI;
    using Nova.LCT.GigabitSystem.DistributedStorage;
    using Nova.LCT.GigabitSystem.Sender3D;
    using CommunicationMessageForm = Nova.LCT.GigabitSystem.UI.Form_CommunicationMessage;
    using LightspotCorrectionTool;
    using Nova.LCT.GigabitSystem.BoxDehumidification;
    using Nova.Windows.Forms;
    using Global = QuateRel.Global;
    /// <summary>
    /// 主窗体
    /// </summary>
    public partial class FormMain : Form, ILCTFunctionForm
    {
        #region 公共方法

        /// <summary>
        /// 更新界面显示语言
        /// </summary>
        /// <param name="langFlag">以Culture(zh-CN,en-US)格式表示的语言标志</param>
        private void UpdateLanguage(string langFlag)
        {
            // The trailing backslash matters because every resource path below is built by
            // appending the file name straight onto langDir. With langFlag "en-US", the EDID file
            // becomes APPLICATION_LANG_PATH + "en-US\" + STR_EDID + ".en-US.resources".
            string langDir = APPLICATION_LANG_PATH + langFlag + @"\";
            string languageCultureName = langFlag;
           // The flag is stored in two fields and in the static ConstValue.LangType. Code that
           // reads any of them sees the new language before the child forms are updated.
           _curLangFlag = langFlag;
           _testToolsLangFlag = langFlag;
           Nova.LCT.GigabitSystem.Common.ConstValue.LangType = _curLangFlag;

           //扩展适配器
           _distributorLangFile = langDir + STR_DISTRIBUTOR + "." + languageCultureName + ".resources";
           //3D配置
           _sender3DLangFile = langDir + STR_SENDER3D + "." + languageCultureName + ".resources";
            // Every module follows the same pattern, "<module name>.<culture>.resources", inside
            // the culture folder. Renaming a folder without renaming its files leaves these paths
            // pointing at nothing.
            _ledScreenConfigLangFile = langDir + STR_SCREEN_CONFIG + "." + languageCultureName + ".resources";
            _pingBossReloadLangFile = langDir + STR_PingBossReload_CONFIG + "." + languageCultureName + ".resources";
            _quickScreenConfigLangFile = langDir + STR_QUICK_SCREEN_CONFIG + "." + languageCultureName + ".resources";
            _proHDLangFile = langDir + STR_PROHD_LOADP + "." + languageCultureName + ".resources";
            _displayAdjustLangFile = langDir + STR_DISPLAY_ADJUST + "." + languageCultureName + ".resources";
            _databaseLangFile = langDir + STR_DATABASE + "." + languageCultureName + ".resources";
            _protocalLangFile = langDir + STR_PROTOCAL + "." + languageCultureName + ".resources";
            _correctionLangFile = langDir + STR_CORRECTION + "." + languageCultureName + ".resources";
            _screenCtrlLangFile = langDir + STR_SCREEN_CONTROL + "." + languageCultureName + ".resources";
            _frmMainLangFile = langDir + STR_FORMMAIN + "." + languageCultureName + ".resources";
            _monitorStatusLangFile = langDir + STR_MONITOR + "." + languageCultureName + ".resources";
            _frmFuncCardLangFile = langDir + STR_FUNC_CARD + "." + languageCultureName + ".resources";
            // The PingDr login, user login, async login and global-setting forms have no file of
            // their own. They read their strings from the main form's resource file.
            _frmPingDrLoginLangFile = _frmMainLangFile;
            _frmUserLoginLangFile = _frmMainLangFile;
            _frmAsyncLoginLangFile = _frmMainLangFile;
            _frmGlobalLangFile = _frmMainLangFile;
            _frmHWInfoLangFile = langDir + STR_HWINFO + "." + languageCultureName + ".resources";
            _frmCommunicationLangFile = langDir + STR_COMMUNICATION + "." + languageCultureName + ".resources";
            _frmWriteEDIDLangFile = langDir + STR_EDID + "." + languageCultureName + ".resources";
            _frmScreenManagerLangFile = langDir + STR_SCREENMANAGER + "." + languageCultureName + ".resources";
            _frmPointDetectLangFile = langDir + STR_POINTDETECT + "." + languageCultureName + ".resources";
            _frmStoreSettingFile = langDir + STR_STORESETTING + "." + languageCultureName + ".resources";
            _frmProfessorFile = langDir + STR_PROFESSOR + "." + languageCultureName + ".resources";
            _frmExternalProgramLangFile = langDir + STR_EXTERNALPROGRAM + "." + languageCultureName + ".resources";
            _frmLightPlankFlashLangFile = langDir + STR_LIGHTPLANKFLASH + "." + languageCultureName + ".resources";
            _frmVirtualModeLangFile = langDir + STR_VIRTUALMODE + "." + languageCultureName + ".resources";
            _frmScanBdRelayLangFile = langDir + STR_SCANBDRELAY + "." + languageCultureName + ".resources";
            _frmSender660LangFile = langDir + STR_SENDER660_CFG + "." + languageCultureName + ".resources";
            _multiBatchControlFile = langDir + STR_MULTIBATCHCONTROL + "." + languageCultureName + ".resources";
            _frm_LightspotCorrectionFile = langDir + STR_LIGHTSPOT_CORRECTION + "." + languageCultureName + ".resources";
            _frm_AdjustLinesFile = langDir + STR_ADJUSTLINES + "." + languageCultureName + ".resources";
            _frmLoadProgram = langDir + STR_FRMLOADPROGRAM + "." + languageCultureName + ".resources";
            _frm_VideoControl = langDir + STR_VIDEOCONTROL + "." + languageCultureName + ".resources";
            _form_ScreenEffectAdjustLangFile = langDir + STR_SCREENEFFECT_ADJUST + "." + languageCultureName + ".resources";
            _hwInfoFile = langDir + STR_HWVERINFO + "." + languageCultureName + ".resources";
            _bitErrorRateDetectionLangFile = langDir + STR_BITRATEDETECTION + "." + languageCultureName + ".resources";
            //除湿
            _boxDehumidLangFile = langDir + STR_BOX_DEHUMID + "." + languageCultureName + ".resources";
            //电源管理
            _blackScreenSleepLangFile = langDir + STR_BLACKSCREENSLEEP + "." + languageCultureName + ".resources";
            //模组柜维护
            _frmCabinetsMaintenanceFile = langDir + STR_CABINETSMAIN + "." + languageCultureName + ".resources";

            // These paths are also published on CommonGlobal, so code outside this form can find
            // the current distributor, 3D, screen-config, ProHD, protocol and hardware-info
            // resource files.
            global::LCT.Global.Global.CommonGlobal.DistributorLangFile = _distributorLangFile;
            global::LCT.Global.Global.CommonGlobal.Sender3DLangFile = _sender3DLangFile;
            global::LCT.Global.Global.CommonGlobal.LedScreenConfigLangFile = _ledScreenConfigLangFile;
            global::LCT.Global.Global.CommonGlobal.ProHDLangFile = _proHDLangFile;
            global::LCT.Global.Global.CommonGlobal.ProtocalLangFile = _protocalLangFile;
            global::LCT.Global.Global.CommonGlobal.HwInfoFile = _hwInfoFile;

            // A form is only updated when it exists and is not disposed. Forms opened later get
            // their language some other way.
            if (_ledScreenConfig != null && !_ledScreenConfig.IsDisposed)
            {
                _ledScreenConfig.UpdateLanguage(_ledScreenConfigLangFile, _protocalLangFile);
            }
            else
            {
                // When no live LED screen config form exists, the same two files go to the static
                // UpdateStaticLanguage on Form_LEDScreenConfig instead.
                Form_LEDScreenConfig.UpdateStaticLanguage(_ledScreenConfigLangFile, _protocalLangFile);
            }
            if (_ledScreenReload != null && !_ledScreenReload.IsDisposed)
            {
                // The reload form takes its own resource file, _pingBossReloadLangFile, together
                // with the protocol file.
                _ledScreenReload.UpdateLanguage(_pingBossReloadLangFile, _protocalLangFile);
            }
            if (_quickScreenConfig != null && !_quickScreenConfig.IsDisposed)
            {
                // The quick screen config form reads the same resource file as the LED screen
                // config form, not _quickScreenConfigLangFile.
                _quickScreenConfig.UpdateLanguage(_ledScreenConfigLangFile, _protocalLangFile);
            }
            else
            {
                Form_LEDScreenConfig.UpdateStaticLanguage(_ledScreenConfigLangFile, _protocalLangFile);
            }
            if (_displayAdjustment != null && !_displayAdjustment.IsDisposed)
            {
                _displayAdjustment.UpdateLanguage(_displayAdjustLangFile, _protocalLangFile);
            }
            if (_screenCtrl != null && !_screenCtrl.IsDisposed)
            {
                _screenCtrl.UpdateLanguage(_screenCtrlLangFile, _protocalLangFile);
            }
            if (_frmFuncCard != null && !_frmFuncCard.IsDisposed)
            {
                _frmFuncCard.UpdateLanguage(_frmFuncCardLangFile, _protocalLangFile);
            }
            if (_frmGlobalSetting != null && !_frmGlobalSetting.IsDisposed)
            {
                _frmGlobalSetting.UpdateLanguage(_frmGlobalLangFile, _protocalLangFile);
            }
            if (_correctionFrm != null && !_correctionFrm.IsDisposed)
            {
                _correctionFrm.UpdateLanguage(_correctionLangFile, _protocalLangFile);
            }

            // _commuMessageForm is called without a null check, so it must already exist whenever
            // the language changes. Its resource file also becomes the processing dialog's
            // language file through Global.Form_ProcessingEx_LangFileName.
            _commuMessageForm.UpdateLanguage(_frmCommunicationLangFile, _protocalLangFile);
            Global.Form_ProcessingEx_LangFileName = _frmCommunicationLangFile;

            if (_dataBaseManager != null && !_dataBaseManager.IsDisposed)
            {
                _dataBaseManager.UpdateLanguage(_databaseLangFile, _protocalLangFile);
            }
            if (_frmWriteEDID != null && !_frmWriteEDID.IsDisposed)
            {
                _frmWriteEDID.UpdateLanguage(_frmWriteEDIDLangFile, _protocalLangFile);
            }
            if (_frmHwInfo != null && !_frmHwInfo.IsDisposed)
            {
                _frmHwInfo.UpdateLanguage(_frmHWInfoLangFile, _protocalLangFile);
            }
            if (_frmCombineManager != null && !_frmCombineManager.IsDisposed)
            {
                _frmCombineManager.UpdateLanguage(_frmScreenManagerLangFile, _protocalLangFile);
            }
            if (_frmPointDetect != null && !_frmPointDetect.IsDisposed)
            {
                _frmPointDetect.UpdateLanguage(_frmPointDetectLangFile, _protocalLangFile);
            }
            if (_frmStoreSetting != null && !_frmStoreSetting.IsDisposed)
            {
                _frmStoreSetting.UpdateLanguage(_frmStoreSettingFile, _protocalLangFile);
            }
            if (_frmProfessor != null && !_frmProfessor.IsDisposed)
            {
                _frmProfessor.UpdateLanguage(_frmProfessorFile, _protocalLangFile);
            }

            if (_frmScanBdRelay != null && !_frmScanBdRelay.IsDisposed)
            {
                _frmScanBdRelay.UpdateLanguage(_frmScanBdRelayLangFile, _protocalLangFile);
            }
            if (_frmSender660Setting != null && !_frmSender660Setting.IsDisposed)
            {
                _frmSender660Setting.UpdateLanguage(_frmSender660LangFile, _protocalLangFile);
            }
            if (_multiBatchControl != null && !_multiBatchControl.IsDisposed)
            {
                _multiBatchControl.UpdateLanguage(_multiBatchControlFile, _protocalLangFile);
            }
            if (_loadProgram != null && !_loadProgram.IsDisposed)
            {
                _loadProgram.UpdateLanguage(_frmLoadProgram, _protocalLangFile);
            }
            if (_frm_AdjustLines != null && !_frm_AdjustLines.IsDisposed)
            {
                _frm_AdjustLines.UpdateLanguage(_frm_AdjustLinesFile, _protocalLangFile);
            }
            if (_lightspotCorrectionFrm != null && !_lightspotCorrectionFrm.IsDisposed)
            {
                _lightspotCorrectionFrm.UpdateLanguage(_frm_LightspotCorrectionFile, _protocalLangFile);
            }
            if (uC_HWInfo != null && !uC_HWInfo.IsDisposed)
            {
                uC_HWInfo.UpdateLanguage(_hwInfoFile, _protocalLangFile);
            }
            // This calls the two-argument overload with the main form's own file. The title text
            // further down looks up its strings in _hsLangTable after this call.
            UpdateLanguage(_frmMainLangFile, _protocalLangFile);
            // The comparison ignores case, so "zh-cn" still matches STR_LANG_ZHCN. Any flag that
            // matches neither the Chinese nor the Korean constant falls through to _enFont.
            if (langFlag.ToLower() == STR_LANG_ZHCN.ToLower())
            {
                _softwareFont = _zhchFont;
            }
            else if (langFlag.ToLower() == STR_LANG_KOKR.ToLower())
            {
                _softwareFont = _kokrFont;
            }
            else
            {
                _softwareFont = _enFont;
            }
            // The chosen font is stored on CommonGlobal first and then applied to this form and
            // its open children through UpdateFont.
            global::LCT.Global.Global.CommonGlobal.SoftwareFont = _softwareFont;
            UpdateFont(_softwareFont);
            // Reads the "Form_ErrorNotice" section of the main resource file into
            // _errorFrmHashTable, so error notices follow the new language.
            MultiLanguageUtils.ReadLanguageResource(_frmMainLangFile, "Form_ErrorNotice", out _errorFrmHashTable);
            // The title is rebuilt from _windowsName on every switch. If a lookup key is missing,
            // the built-in Chinese text is used instead. With no hardware in demo mode, the title
            // becomes _windowsName + "(" + no-hardware text + ")--" + demo text.
            if (_isNoHardware)
            {
                string noHardware = "";
                if (!CustomTransform.GetLanguageString("NoHardware", _hsLangTable, out noHardware))
                {
                    noHardware = "未检测到发送卡";
                }
                Text = _windowsName + @"(" + noHardware + @")";
            }
            else
            {
                Text = _windowsName;
            }
            if (_curSystemType == SelveTra.SystemType.DisplayDemo) // 演示模式
            {
                string displayDemoMode = "";
                if (!CustomTransform.GetLanguageString("DisplayDemoMode", _hsLangTable, out displayDemoMode))
                {
                    displayDemoMode = "演示模式";
                }
                Text = Text + "--" + displayDemoMode;
            }
            // PingBossHelper receives the culture name itself, such as "en-US", rather than a
            // resource file path.
            PingBossHelper.UpdateLanguage(languageCultureName);
        }

        /// <summary>
        /// 更新字体
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public bool UpdateFont(Font font)
        {
            // _fontAdjust and the static CustomMessageBox.WindowFont are set before the child
            // forms. Message boxes shown afterwards use the new font.
            _fontAdjust.UpdateFont(font);
            CustomMessageBox.WindowFont = font;
            if (_ledScreenConfig != null && !_ledScreenConfig.IsDisposed)
            {
                 _ledScreenConfig.UpdateFont(font);
            }
            if (_ledScreenReload != null && !_ledScreenReload.IsDisposed)
            {
                _ledScreenReload.UpdateFont(font);
            }
            if (_quickScreenConfig != null && !_quickScreenConfig.IsDisposed)
            {
                _quickScreenConfig.UpdateFont(font);
            }
            if (_displayAdjustment != null && !_displayAdjustment.IsDisposed)
            {
                _displayAdjustment.UpdateFont(font);
            }
            if (_screenCtrl != null && !_screenCtrl.IsDisposed)
            {
                _screenCtrl.UpdateFont(font);
            }
            if (_frmFuncCard != null && !_frmFuncCard.IsDisposed)
            {
                _frmFuncCard.UpdateFont(font);
            }
            if (_correctionFrm != null && !_correctionFrm.IsDisposed)
            {
                _correctionFrm.UpdateFont(font);
            }
            // Like UpdateLanguage, this expects _commuMessageForm to be non-null. The other forms
            // are only touched while open.
            _commuMessageForm.UpdateFont(font);
            if (_dataBaseManager != null && !_dataBaseManager.IsDisposed)
            {
                _dataBaseManager.UpdateFont(font);
            }
            if (_frmWriteEDID != null && !_frmWriteEDID.IsDisposed)
            {
                _frmWriteEDID.UpdateFont(font);
            }
            if (_frmHwInfo != null && !_frmHwInfo.IsDisposed)
            {
                _frmHwInfo.UpdateFont(font);
            }
            if (_frmCombineManager != null && !_frmCombineManager.IsDisposed)
            {
                _frmCombineManager.UpdateFont(font);
            }
            if (_frmPointDetect != null && !_frmPointDetect.IsDisposed)
            {
                _frmPointDetect.UpdateFont(font);
            }
            if (_frmStoreSetting != null && !_frmStoreSetting.IsDisposed)
            {
                _frmStoreSetting.UpdateFont(font);
            }
            if (_frmProfessor != null && !_frmProfessor.IsDisposed)
            {
                _frmProfessor.UpdateFont(font);
            }
            if (_frmSender660Setting != null && !_frmSender660Setting.IsDisposed)
            {
                _frmSender660Setting.UpdateFont(font);
            }
            if (_loadProgram != null && !_loadProgram.IsDisposed)
            {
                _loadProgram.UpdateFont(font);
            }
            if (_multiBatchControl != null && !_multiBatchControl.IsDisposed)
            {
                _multiBatchControl.UpdateFont(font);
            }
            if (uC_HWInfo != null && !uC_HWInfo.IsDisposed)
            {
                uC_HWInfo.UpdateFont(font);
            }
            // Nothing in this method reports failure, so it returns true every time.
            return true;
        }
        #endregion

        #region 内部方法

        /// <summary>
        /// 添加语言选择菜单项
        /// </summary>
        private void AddLanguageItem()
        {
            // The menu is rebuilt from scratch each time, so calling this twice produces no
            // duplicate entries.
            ToolStripMenuItem_language.DropDownItems.Clear();
            // The folder is created if missing. GetDirectories then returns an empty list instead
            // of throwing, and the "No Language File" placeholder is shown.
            if (!Directory.Exists(APPLICATION_LANG_PATH))
            {
                Directory.CreateDirectory(APPLICATION_LANG_PATH);
            }
            string[] dirList = Directory.GetDirectories(APPLICATION_LANG_PATH);
            foreach (string dir in dirList)
            {
                // Each subfolder name is taken as a culture name.
                string langFlag = Path.GetFileName(dir);
                System.Globalization.CultureInfo culture = null;
                try
                {
                    // A folder name that is not a known culture makes the CultureInfo constructor
                    // throw. That folder is logged and skipped, so stray folders do not break the
                    // menu.
                    culture = new System.Globalization.CultureInfo(langFlag);
                }
                catch (Exception ex)
                {
                    SystemLogCtrl.Error(ex.ToString());
                    continue;
                }
                // The label is the culture's native name followed by the folder name. For example,
                // "en-US" gives "English (United States)(en-US)".
                string strNativeName = culture.NativeName + "(" + langFlag + ")";
                var item = new ToolStripMenuItem(strNativeName);
                // Tag carries the culture name that OnLanguageItemClick reads back. The item's
                // font is chosen by the same case-insensitive rule UpdateLanguage uses, so each
                // entry displays in a font suited to its own script.
                item.Tag = langFlag;
                item.Click += OnLanguageItemClick;
                if (langFlag.ToLower() == STR_LANG_ZHCN.ToLower())
                {
                    item.Font = _zhchFont;
                }
                else if (langFlag.ToLower() == STR_LANG_KOKR.ToLower())
                {
                    item.Font = _kokrFont;
                }
                else
                {
                    item.Font = _enFont;
                }
                ToolStripMenuItem_language.DropDownItems.Add(item);
            }
            // The placeholder has no Tag and no click handler, so selecting it does nothing.
            if (ToolStripMenuItem_language.DropDownItems.Count == 0)
            {
                var item = new ToolStripMenuItem("No Language File");
                ToolStripMenuItem_language.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// 菜单项点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLanguageItemClick(object sender, EventArgs e)
        {
            // If any module refuses to close, the click is ignored. No setting, check mark or file
            // changes.
            if (!CloseAllModule())
            {
                return;
            }
            // The cast is valid because AddLanguageItem only adds ToolStripMenuItem entries. The
            // placeholder has no handler, so it never reaches this code.
            var item = (ToolStripMenuItem)sender;
            string langFlag = (string)item.Tag;
            Nova.LCT.GigabitSystem.Common.ConstValue.LangType = langFlag;
            Global.CurrentLanguage = langFlag;
            // All entries are unchecked first, so exactly one language shows as checked
            // afterwards.
            for (int i = 0; i < ToolStripMenuItem_language.DropDownItems.Count; i++)
            {
                ((ToolStripMenuItem) ToolStripMenuItem_language.DropDownItems[i]).Checked = false;
            }
            item.Checked = true;
            // The choice is kept in two places: _programConfig.LastLangExtern and Lang.txt, which
            // SaveLanguageTag writes after UpdateLanguage has applied the new language.
            _programConfig.LastLangExtern = langFlag;
            UpdateLanguage(langFlag);
            SaveLanguageTag(langFlag);// 将语言标记保存为文件;
            Hide1600ProConfigFunction();
            DataManipulation.UpdateLanguage();
            // Once the language is applied, monitoring is reopened asynchronously with the
            // "UpdateLanguage" tag, and the test tools' language is set last.
            AsyncOpenMonitor(false ,"UpdateLanguage");
            SetTestLang();
        }

        /// <summary>
        /// 添加用户帮助文档菜单项
        /// </summary>
        private void AddHelpDocumentItem()
        {
            // 隐藏用户使用手册菜单
            ToolStripMenuItem_userDocument.Visible = false;
        }

        /// <summary>
        /// 菜单项点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHelpDocumentItemClick(object sender, EventArgs e)
        {
            // Tag holds the full path of the document. A missing file produces a localized notice
            // with the path appended, and nothing is started.
            var item = (ToolStripMenuItem)sender;
            string filename = (string)item.Tag;
            if (!File.Exists(filename))
            {
                string tips = string.Empty;
                if (!CustomTransform.GetLanguageString("NoSuchFile", _hsLangTable, out tips))
                {
                    tips = "不存在该文档!";
                }
                tips += filename;
                CustomMessageBox.ShowCustomMessageBox(this, tips, "", MessageBoxButtons.OK, MessageBoxIconType.Info);
                return;
            }
            // Process.Start opens the document with its associated program. The returned process
            // is kept in _myStartProcessList.
            var proc = Process.Start(filename);
            _myStartProcessList.Add(proc);
        }

        /// <summary>
        /// 将语言标记保存为文件
        /// </summary>
        /// <param name="langTag"></param>
        private static void SaveLanguageTag(string langTag)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Create truncates any existing Lang.txt, so the file holds only the
                // latest tag. FileShare.Read still lets other readers open it while it is being
                // written.
                fs = new FileStream(Nova.LCT.GigabitSystem.Common.ConstValue.CONFIG_FOLDER + "Lang.txt", FileMode.Create, FileAccess.Write, FileShare.Read);
                // Encoding.Default encodes with the system's default encoding. Culture tags such
                // as "zh-CN" are plain ASCII, so the bytes are the same under common code pages.
                byte[] arLangTag = Encoding.Default.GetBytes(langTag);
                if (arLangTag != null)
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.Write(arLangTag, 0, arLangTag.Length);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. A failed save leaves the language switch in effect for
                // this session.
                SystemLogCtrl.Error("Error:" + ex);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        #region 同步通讯Proxy服务Switch控制

        /// <summary>
        /// 停止自动连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopAutoConnectSwitch(object sender, EventArgs e)
        {
            // Both auto-connect handlers do nothing until a proxy exists. Stop passes false and
            // resume passes true to SetAutoConnectSwitch.
            if (null == _proxy)
            {
                return;
            }
            _proxy.SetAutoConnectSwitch(false);
        }

        private void ResumeAutoConnectSwitch(object sender, EventArgs e)
        {
            if (null == _proxy)
            {
                return;
            }
            _proxy.SetAutoConnectSwitch(true);
        }

        #endregion

        /// <summary>
        /// 开启相应的UI时停止监控
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOpenUIStopMonitor(object sender, EventArgs e)
        {
            // Monitoring data sending is paused while a child UI is open.
            StopMonitorDataSend("FormMain->OnOpenUIStopMonitor");
        }

        private void OnClosedUIResumeMonitor(object sender, EventArgs e)
        {
            // The resume handler passes the same tag string as OnOpenUIStopMonitor to
            // ResumeMonitorDataSend.
            ResumeMonitorDataSend("FormMain->OnOpenUIStopMonitor");
        }

        //停止监控
        private void StopMonitorDataSend(string tag)
        {
            // Both helpers forward their tag to the MonitorClient singleton.
            MonitorClient.Instance().StopMonitorDataSend(tag);
        }
        //恢复监控
        private void ResumeMonitorDataSend(string tag)
        {
            MonitorClient.Instance().ResumeMonitorDataSend(tag);
        }

        private void OnBegainUpdateProgram(object sender, UpdateProgramArgs e)
        {
            // Monitoring is paused before anything else, even when the device lookup below fails.
            // OnEndUpdateProgram resumes it with the same "LoadProgramsControl" tag.
            StopMonitorDataSend("LoadProgramsControl");
            //异步处理
            if (_proxy != null && e != null && _proxy.EquipmentTable != null && _proxy.EquipmentTable.ContainsKey(e.Comport))
            {
                int moduleid = _proxy.EquipmentTable[e.Comport].ModuleID;
                string firstSenderSN = _proxy.EquipmentTable[e.Comport].FirstSenderSN;
                // Only modules that HardwareInfoList marks as asynchronous, and that have a
                // non-empty first sender serial number, get the start or end notice. Other devices
                // only get the monitor pause and resume.
                if (HardwareInfoList.IsAsynchronous(moduleid) && !string.IsNullOrEmpty(firstSenderSN))
                {
                    AsyncProgramUpdateHelper.StartScanBoardProgramUpdate(firstSenderSN);
                }
            }
        }

        private void OnEndUpdateProgram(object sender, UpdateProgramArgs e)
        {
            ResumeMonitorDataSend("LoadProgramsControl");
            //异步处理
            if (_proxy != null && e != null && _proxy.EquipmentTable != null && _proxy.EquipmentTable.ContainsKey(e.Comport))
            {
                // This mirrors OnBegainUpdateProgram for the same port and serial number, so every
                // StartScanBoardProgramUpdate is paired with an EndScanBoardProgramUpdate.
                int moduleid = _proxy.EquipmentTable[e.Comport].ModuleID;
                string firstSenderSN = _proxy.EquipmentTable[e.Comport].FirstSenderSN;
                if (HardwareInfoList.IsAsynchronous(moduleid) && !string.IsNullOrEmpty(firstSenderSN))
                {
                    AsyncProgramUpdateHelper.EndScanBoardProgramUpdate(firstSenderSN);
                }
            }
        }

        /// <summary>
        /// 校正界面开启/关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OncorrectionFrm_CorrectionSwitchChangeEvent(object sender, CorrectionSwitchChangeEventArgs e)
        {
            // The correction form's current switches are copied into _scanBoardProp. If there is
            // no scan board property object yet, the event is ignored.
            if (_scanBoardProp != null)
            {
                _scanBoardProp.IsEnableCalibration = e.IsEnable;
                _scanBoardProp.IsChromaCorrentionLowGray = e.IsChromaCorrentionLowGray;
                _scanBoardProp.CorrectionMode = e.CorrectionMode;
                _scanBoardProp.IsEnableBrightDarkLine = e.IsEnableBrightDarkLine;
                _scanBoardProp.IsEnableTotalGrayScale = e.IsEnableTotalGrayScale;
                _scanBoardProp.IsEnableBlueAndWhite = e.IsEnableBlueAndWhite;
            }
        }
        /// <summary>
        /// Led模组更换系数上传状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OncorrectionFrm_CorrectionAutoCoefUploadEvent(object sender, AutoCorrectLightUploadEventArgs e)
        {
            // Only the upload flag is copied. Nothing happens while _scanBoardProp is null.
            if (_scanBoardProp != null)
            {
                _scanBoardProp.AutoCorrectLightUpload = e.AutoCorrectLightUpload;
            }
        }
        /// <summary>
        /// 校正界面关闭时的一些处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCorrectionFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches all three handlers, this one included, when the correction form closes, so
            // the closed form keeps no delegates pointing back into FormMain.
            _correctionFrm.CorrectionSwitchChangeEvent -= OncorrectionFrm_CorrectionSwitchChangeEvent;
            _correctionFrm.CorrectionAutoCorrectLightUploadEvent -= OncorrectionFrm_CorrectionAutoCoefUploadEvent;
            _correctionFrm.FormClosing -= OnCorrectionFrm_FormClosing;
        }

        /// <summary>
        /// 读取产品信息
        /// </summary>
        private void LoadProductInfo()
        {
            try
            {
                // If the product info file is missing, nothing changes and _windowsName keeps its
                // previous value.
                if (File.Exists(PRODUCT_INFOFILE))
                {
                    DataSet productds = new DataSet();
                    productds.ReadXml(PRODUCT_INFOFILE);
                    ConstValue._productName = (string)productds.Tables["CopyRightInfo"].Rows[0].ItemArray[0];
                    ConstValue._productVersion = (string)productds.Tables["CopyRightInfo"].Rows[0].ItemArray[1];

                    // The title is the name and version separated by a space. For example, name
                    // "Tool" and version "5.0" give "Tool 5.0".
                    _windowsName = String.Format("{0} {1}", ConstValue._productName, ConstValue._productVersion);//显示软件加版本号
                    FormTitle = _windowsName;

                    _productCompany = (string)productds.Tables["CopyRightInfo"].Rows[0].ItemArray[2];
                    _productCopyRight = (string)productds.Tables["CopyRightInfo"].Rows[0].ItemArray[3];
                    _companyURLAddress = (string)productds.Tables["CopyRightInfo"].Rows[0].ItemArray[4];
                }
            }
            catch (Exception ex)
            {
                // A missing table, a short row or a non-string cell throws and is logged here.
                // Fields assigned before the failing step keep their new values.
                SystemLogCtrl.Error("Error:" + ex);
            }
        }
        #endregion

    }
}
