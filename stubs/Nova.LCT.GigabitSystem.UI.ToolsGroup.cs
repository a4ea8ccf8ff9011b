// Stand-in for what the user does in other modules' windows that FormMain's tool jobs open: starting and leaving the
// bright-spot correction tool and setting a screen's brightness there, going from quick (one-key) screen configuration
// to the advanced one and back, and the context the voltage/black-field dialogs get.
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

