// Stand-in for what the user does in other modules' windows that FormMain's tool jobs open: starting and leaving the
// bright-spot correction tool and setting a screen's brightness there, going from quick (one-key) screen configuration
// to the advanced one and back, changing the screens, splitter modules, backups or cabinet database of the advanced
// screen configuration's port, and the context the voltage/black-field dialogs get.
using System;
using System.Collections.Generic;
using BaseDataManager.Mode.ScanBorad;
using Nova.GigabitController.Bll;
using Nova.LCT.GigabitSystem.Common;

namespace Nova.LCT.GigabitSystem.UI
{
    public partial class Frm_SmartConfigScreen
    {
        /// <summary>用户点“高级配置”：交出（若加载了配置文件）读到的接收卡属性</summary>
        public void EnterAdvancedConfigMode(bool isLoadConfigFileSuccess, ScanBoardProperty scanBoardProp, ScanBoardCardVer versionInfo)
        {
            EnterAdvancedConfigModeEvent?.Invoke(this, new EnterAdvancedConfigModeEventArgs
            {
                IsLoadConfigFileSuccess = isLoadConfigFileSuccess, ScanBoardProp = scanBoardProp, ScanBoardVersionInfo = versionInfo
            });
        }
    }

    public partial class Form_LEDScreenConfig
    {
        /// <summary>用户点“返回快速配置”</summary>
        public void ReturnToQuickConfigMode(ScanBoardProperty scanBoardProp)
        {
            ReturnToQuickConfigModeEvent?.Invoke(this, scanBoardProp);
        }

        /// <summary>用户改了本端口的屏幕配置</summary>
        public void ChangeScreenInfo(List<ILEDDisplayInfo> screens)
        {
            LEDDisplayInfo = screens;
            ScreenInfoChangedEvent?.Invoke(this, new ScreenInfoChangedEventArgs { IsSuccessful = true, LEDDisplayInfoList = screens, CommPortName = SelectedPortName });
        }

        /// <summary>用户改了本端口的分路模块</summary>
        public void ChangeSenderModulationInfo(List<SenderModulationInfo> modulation)
        {
            SenderModulationInfoList = modulation;
            SenderModulationInfoChangedEvent?.Invoke(this, new SenderModulationInfoChangedEventArgs { IsSuccessful = true, SenderModulationInfoList = modulation, CommPortName = SelectedPortName });
        }

        /// <summary>用户改了本端口的发送卡备份</summary>
        public void ChangeReduInfo(List<SenderRedundancyInfo> redundancy)
        {
            SenderReduInfoList = redundancy;
            ReduInformationChangeEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>用户换了箱体库</summary>
        public void ChangeDataBase(Nova.LCT.GigabitSystem.Common.ModuleCabinetDataBase db)
        {
            ModuleCabinetDB = db;
            DataBaseChangeEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace LightspotCorrectionTool
{
    public partial class Form_LightspotCorrection
    {
        /// <summary>用户点“开始修正”</summary>
        public void StartCorrection()
        {
            StartCorrectionhandle?.Invoke();
        }

        /// <summary>用户在修正中调某屏的亮度（百分比）</summary>
        public void AdjustScreenLum(int selectedScreen, int lum)
        {
            setScreenLum?.Invoke(selectedScreen, lum);
        }

        /// <summary>关闭工具即结束修正</summary>
        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
        {
            CloseCorrectionhandle?.Invoke();
            base.OnFormClosed(e);
        }
    }
}

