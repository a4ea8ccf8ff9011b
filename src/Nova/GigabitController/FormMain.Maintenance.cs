/*
 * Menu handlers on the main form open modal tool dialogs, handing them the shared server proxy,
 * language files, font and selected port. Log export copies the application-data log folder, with
 * its subfolders, into a folder the user picks. SetDHCP starts a network-interface change tracker
 * on a background task, but only when the IsOpenDHCP setting is 1. The Ping DR login dialog
 * switches the session to development login and then adjusts the toolbar and related windows.
 * Dispose releases the form's components and then stops the data engine service.
 */
using LCT.ProjectFileEncryption.Common;
using LCT.Utils.Common;
using LCT.Utils.Helpers;
using LCT.Utils.Mail;
using Nova.Control;
using Nova.Databases.Constants;
using Nova.Drawing;
using Nova.GigabitController.Bll;
using Nova.GigabitController.Bll.Common;
using Nova.GigabitController.Bll.Configuration;
using Nova.GigabitController.Bll.Device;
using Nova.GigabitController.Bll.GammaSet;
using Nova.GigabitController.Bll.HardwareDataCapture;
using Nova.GigabitController.Bll.Hardwares;
using Nova.GigabitController.Bll.Interface;
using Nova.GigabitController.Bll.MultiBatchControl;
using Nova.GigabitController.Bll.Persistence;
using Nova.GigabitController.Bll.Profile;
using Nova.GigabitController.Bll.Program;
using Nova.GigabitController.Bll.Protocol.Command;
using Nova.GigabitController.Bll.Renting;
using Nova.GigabitController.Bll.Security;
using Nova.GigabitController.Bll.SendingHardware;
using Nova.GigabitController.Bll.Services;
using Nova.GigabitController.Bll.SystemConfig;
using Nova.GigabitController.Common.CommonService;
using Nova.GigabitController.Common.EnumHelper;
using Nova.GigabitController.Common.ProfessorMode;
using Nova.GigabitController.Common.Protocol.Am335x;
using Nova.GigabitController.Core.Common;
using Nova.GigabitController.Database;
using Nova.GigabitController.InnerData.Screen;
using Nova.GigabitController.InnerData.Window;
using Nova.GigabitController.UI;
using Nova.GigabitController.UI.BaseForm;
using Nova.GigabitController.UI.Firmware;
using Nova.GigabitController.UI.QuicklyTest;
using Nova.LCT.AMCOM.BLL.Models.Proxy;
using Nova.LCT.Communication.DataModel;
using Nova.LCT.Communication.DataModel.Model.Screen;
using Nova.LCT.Communication.DataModel.Model.SenderHardware;
using Nova.LCT.Communication.DataModel.Model.Tcp.Response;
using Nova.LCT.Communication.TcpChannelClient;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Control;
using Nova.LCT.GigabitSystem.Control.FlashRunInfoDisplay;
using Nova.LCT.GigabitSystem.Correction;
using Nova.LCT.GigabitSystem.CTConfigFile;
using Nova.LCT.GigabitSystem.DataAccessor;
using Nova.LCT.GigabitSystem.DHCPServer;
using Nova.LCT.GigabitSystem.EDIDGenerator;
using Nova.LCT.GigabitSystem.Entities;
using Nova.LCT.GigabitSystem.FirmwareUpgrade;
using Nova.LCT.GigabitSystem.HardwareFiles;
using Nova.LCT.GigabitSystem.HWPointDetect;
using Nova.LCT.GigabitSystem.ImageQuality;
using Nova.LCT.GigabitSystem.LEDConfigAccessor;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.Login;
using Nova.LCT.GigabitSystem.Message.Client;
using Nova.LCT.GigabitSystem.ModuleCabinetDataBase;
using Nova.LCT.GigabitSystem.MonitorClientManager;
using Nova.LCT.GigabitSystem.Networks;
using Nova.LCT.GigabitSystem.PicturePrestore;
using Nova.LCT.GigabitSystem.ProtocolEnum;
using Nova.LCT.GigabitSystem.RunningInfoDisplay;
using Nova.LCT.GigabitSystem.RunningInfoDisplay.BitErrorRateReport;
using Nova.LCT.GigabitSystem.RunningInfoDisplay.MonitorErrDisplay;
using Nova.LCT.GigabitSystem.SendingCardAuthorize;
using Nova.LCT.GigabitSystem.SerialPortMatch;
using Nova.LCT.GigabitSystem.Serial;
using Nova.LCT.GigabitSystem.SupperDisplayConstruct;
using Nova.LCT.GigabitSystem.SystemConfig;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.GigabitSystem.UI.Common;
using Nova.LCT.GigabitSystem.UI.Configuration;
using Nova.LCT.GigabitSystem.UI.DisplayDetection;
using Nova.LCT.GigabitSystem.UI.Firmware;
using Nova.LCT.GigabitSystem.UI.ImageQuality;
using Nova.LCT.GigabitSystem.UI.MultiBatchControls;
using Nova.LCT.GigabitSystem.UI.Protocol;
using Nova.LCT.GigabitSystem.UI.Protocol.ConfigCommands;
using Nova.LCT.GigabitSystem.UI.ScreenControler;
using Nova.LCT.GigabitSystem.UI.SenderHardware.Model;
using Nova.LCT.GigabitSystem.UI.SenderHardware.View;
using Nova.LCT.GigabitSystem.UI.SupperDisplay;
using Nova.LCT.GigabitSystem.UI.SupperDisplay.DataAccessor;
using Nova.LCT.GigabitSystem.UI.SupperDisplay.Model;
using Nova.LCT.GigabitSystem.UI.Tcp;
using Nova.LCT.GigabitSystem.UI.Tcp.DeviceManage.View.One;
using Nova.LCT.GigabitSystem.UI.TestTool;
using Nova.LCT.GigabitSystem.UI.TestTool.Czech;
using Nova.LCT.GigabitSystem.UI.View;
using Nova.LCT.GigabitSystem.UI.View.BlackScreenSleep;
using Nova.LCT.GigabitSystem.UI.View.Screen;
using Nova.LCT.GigabitSystem.UI.VoltageDetection;
using Nova.LCT.GigabitSystem.UserManageUI;
using Nova.LCT.Message;
using Nova.LCT.Message.Client;
using Nova.LCT.Monitoring;
using Nova.LCT.Protocol.Functions.Modules1280;
using Nova.LCT.SenderHardware.BaseData;
using Nova.LCT.SenderHardware.Model.Common;
using Nova.LCT.SystemConfig;
using Nova.LCT.TVConfig;
using Nova.LCT.TVConfig.UI.TVView;
using Nova.LCT.Utils;
using Nova.LCTTest.Engine;
using Nova.LCTTest.Engine.Services;
using Nova.LCTTest.Model.Bean;
using Nova.LCTTest.Model.Protocol;
using Nova.LCTTest.Model.State;
using Nova.Lct.Commu;
using Nova.Lct.Communication.Common.DataChange;
using SelveTra;
using SelveTra.Common;
using SelveTra.Config;
using Nova.LCT.NZCardConfiguration.Common;
using Nova.Losti5p.Framework;
using Nova.Monitoring;
using Nova.Monitoring.Common;
using Nova.Monitoring.Device.Model;
using Nova.Monitoring.Function.Mgr;
using Nova.Windows.Forms;
using System;
using System.IO;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nova.GigabitController.Bll.Serial;
using Nova.Monitoring.Common.Models;

namespace Nova.GigabitController
{
    /// <summary>
    /// 定义主窗体类。
    /// </summary>
    public partial class FormMain : Form, ILCTFunctionForm
    {
        #region 菜单点击响应相关函数

        /// <summary>
        /// 测试工具点击响应函数
        /// </summary>
        /// <param name="sender">被点击的菜单项</param>
        /// <param name="e">菜单点击事件对象</param>
        private void ToolStripMenuItem_TestToolSet_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once ShowDialog returns. A form shown with
            // ShowDialog is hidden, not disposed, when it closes, so without this its resources
            // would stay allocated.
            using (Frm_TestToolSet fTool = new Frm_TestToolSet())
            {
                // The language files are applied before the dialog is shown, so its first paint
                // already uses the localized texts.
                fTool.UpdateLanguage(this._frmMainLangFile, this._protocalLangFile);
                fTool.StartPosition = FormStartPosition.CenterParent;
                fTool.ShowDialog(this);
            }
        }

        /// <summary>
        /// 日志导出
        /// </summary>
        private void toolStripMenuItem_logExport_Click(object sender, EventArgs e)
        {
            // This is the source root for the export: the roaming ApplicationData folder combined
            // with a fixed relative path. Only its contents are copied; the LogInfo folder itself
            // is not recreated under the target.
            string folderPath = Path.Combine(
                   Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                   @"NovaLCT 2012\Config\LogInfo");

            // RootFolder set to Desktop makes the browse tree start at the desktop.
            // ShowNewFolderButton lets the user create a fresh target folder from inside the
            // dialog.
            FolderBrowserDialog selectFolderDialog = new FolderBrowserDialog();
            selectFolderDialog.RootFolder = Environment.SpecialFolder.Desktop;
            selectFolderDialog.ShowNewFolderButton = true;

            //弹出文件夹选择对话框
            if (selectFolderDialog.ShowDialog() != DialogResult.OK)
            {
                // If the user cancels or closes the dialog, the handler returns without copying
                // anything.
                return;
            }

            // This guards the case where the dialog returns OK but no usable path was chosen. The
            // user gets a warning and the copy is skipped.
            if (string.IsNullOrEmpty(selectFolderDialog.SelectedPath))
            {
                // The warning text is looked up by key in _hsLangTable. The literal passed as the
                // third argument serves as the default text.
                string msgStr = CustomTransform.GetLanguageStringDefault("FolderPathCannotNull", _hsLangTable, "文件夹路径不能为空");

                this.ShowCustomMessageBox(
                    this.ParentForm,
                    msgStr,
                    "",
                    MessageBoxButtons.OK,
                    Nova.Windows.Forms.MessageBoxIconType.Warning);

                return;
            }
            // Files in the target that have the same names as log files are overwritten. Other
            // files already in the target are left in place.
            CopyFilesAndDirs(folderPath, selectFolderDialog.SelectedPath);
        }

        /// <summary>
        /// 从当前指定父文件夹中拷贝下面所有文件，指定新的父文件夹
        /// </summary>
        /// <param name="srcDir">被拷贝的父文件夹路径</param>
        /// <param name="destDir">要拷贝到的目标文件夹</param>
        private void CopyFilesAndDirs(string srcDir, string destDir)
        {
            //先判断目标文件夹是否存在，如果不存在，则创建目标文件夹
            if (!Directory.Exists(destDir))
            {
                // Directory.CreateDirectory also creates any missing parent folders, so a nested
                // target path several levels deep works in one call.
                Directory.CreateDirectory(destDir);
            }
            // strPath is reused for every file as the full destination name.
            string strPath;//用来保存路径
            //拷贝文件
            string[] fileNames = Directory.GetFiles(srcDir);//获取当前父文件夹中的所有下面的文件，返回文件名称集合
            // Directory.GetFiles with no search option lists only the top level of srcDir. Nested
            // files are reached through the recursion further down.
            foreach (string fname in fileNames)
            {
                // FileInfo is used only to take the bare file name, so the file keeps its name
                // under destDir.
                FileInfo fileInfo = new FileInfo(fname);
                strPath = Path.Combine(destDir, fileInfo.Name);
                File.Copy(fname, strPath, true);//批量拷贝文件，如果目标文件夹有重名的文件，则强行覆盖
            }
            //得到子文件夹集
            string[] dirs = Directory.GetDirectories(srcDir);
            // Each subfolder is mirrored by name under destDir and copied recursively. The
            // recursion depth equals the nesting depth of the log tree. For example, srcDir\Logs\
            // is copied to destDir\Logs\. The trailing backslash added to both paths does not
            // change how Path.Combine or Directory treat them.
            foreach (string dir in dirs)
            {
                //将子文件夹dir转换为DirectoryInfo格式
                DirectoryInfo tempDir = new DirectoryInfo(dir);
                //实例化当前文件夹下的每一个自文件夹
                string tempDestDir = Path.Combine(destDir, tempDir.Name);
                //递归调用
                CopyFilesAndDirs(dir + @"\", tempDestDir + @"\");
            }
        }

        /// <summary>
        /// 设置DHCP
        /// </summary>
        private void SetDHCP()
        {
            // The empty-string check runs first so that Convert.ToInt16 is not called on an unset
            // setting. Only a value that converts to 1 enables DHCP tracking; for example, "0"
            // leaves tracking off.
            if (Config.GetSetting("IsOpenDHCP") != "" && Convert.ToInt16(Config.GetSetting("IsOpenDHCP")) == 1)
            {
                // The tracker is created and started on a thread-pool task, so the UI thread does
                // not wait for it. The netChangeTracker field is assigned from that background
                // thread.
                Task.Factory.StartNew(() =>
                {
                    netChangeTracker = new NetworkInterfaceChangeTracker();
                    netChangeTracker.StartTracking();
                });
            }
        }

        /// <summary>
        /// 控制器通讯设置菜单点击事件。
        /// </summary>
        /// <param name="sender">被点击的菜单</param>
        /// <param name="e">点击事件对象</param>
        private void ToolStripMenuItem_deviceCommu_Click(object sender, EventArgs e)
        {
            // The dialog receives the proxy and the main language file as properties.
            // UpdateLanguage also passes it the hardware protocol language file.
            using (Frm_LanMode connSet = new Frm_LanMode())
            {
                connSet.ServerProxy = _proxy;
                connSet.FrmMainLangFile = this._frmMainLangFile;
                connSet.StartPosition = FormStartPosition.CenterParent;
                connSet.UpdateLanguage(this._frmMainLangFile, this._proHDLangFile);

                connSet.ShowDialog(this);
            }
        }

        /// <summary>
        /// 维护柜菜单点击事件。
        /// </summary>
        /// <param name="sender">被点击的菜单</param>
        /// <param name="e">点击事件对象</param>
        private void ToolStripMenuItem_CabinetsMaintenance_Click(object sender, EventArgs e)
        {
            // The port-selection dialog is not in a using block. It is disposed explicitly at the
            // end, because its selection results are still read after it closes.
            Frm_COMSelect fCOM = new Frm_COMSelect(_proxy, _allCommPortLedDisplayDic);
            fCOM.StartPosition = FormStartPosition.CenterParent;
            fCOM.UpdateLanguage(_frmCabinetsMaintenanceFile);
            DialogResult dg = fCOM.ShowDialog(this);

            // Any result other than Cancel proceeds to maintenance, not only OK.
            if (dg != DialogResult.Cancel)
            {
                // The chosen port is stored on the main form, where later port-dependent work can
                // read it.
                SelectedPortName = fCOM.SelectedPortName;
                // The maintenance form is built from the display info and port read from the
                // still-undisposed selection dialog.
                Frm_CabinetsMaintenance fCM = new Frm_CabinetsMaintenance(_proxy, fCOM.LEDDisplayInfo, fCOM.SelectedPortName);
                fCM.StartPosition = FormStartPosition.CenterParent;
                fCM.UpdateFont(_softwareFont);
                fCM.UpdateLanguage(_frmCabinetsMaintenanceFile);
                fCM.ShowDialog(this);
                // The maintenance form is disposed by hand, since ShowDialog does not dispose it
                // on close.
                fCM.Dispose();

                // After maintenance ends, HideOtherModules is called with BlackScreenSleep. This
                // happens only on the non-cancel path.
                HideOtherModules(CurDisplayModule.BlackScreenSleep);
            }
            // The selection dialog is disposed on both paths, after its values are no longer
            // needed.
            fCOM.Dispose();
        }

        /// <summary>
        /// 控制器节目上传菜单点击事件。
        /// </summary>
        /// <param name="sender">被点击的菜单</param>
        /// <param name="e">点击事件对象</param>
        private void toolStripButton_ProgramUpgrade_Click(object sender, EventArgs e)
        {
            LoadPrograms();
        }

        /// <summary>
        /// 加载节目
        /// </summary>
        private void LoadPrograms()
        {
            using (LoadProgramsForm lpForm = new LoadProgramsForm(_proxy, -1, -1, ""))
            {
                // Any exception thrown during setup or while the dialog runs is logged and
                // swallowed, so a failed program load does not escape the menu handler.
                try
                {
                    // Two handlers subscribe to UpdateHardwareFromClosed. Multicast delegates run
                    // in subscription order, so OnClosedUIResumeMonitor runs before
                    // ResumeAutoConnectSwitch. StopAutoConnectSwitch on load pairs with that
                    // resume handler on close.
                    lpForm.StartPosition = FormStartPosition.CenterParent;
                    lpForm.DistributorLangFile = _distributorLangFile;
                    lpForm.Sender3DLangFile = _sender3DLangFile;
                    lpForm.HWInfoLangFileName = _hwInfoFile;
                    lpForm.UpdateLanguage(_proHDLangFile, _protocalLangFile);
                    lpForm.UpdateFont(_softwareFont);

                    // [event]         分发子窗体关闭注销不需要的事件
                    lpForm.UpdateHardwareFromClosed += this.OnClosedUIResumeMonitor;
                    // [event]         开始刷新消息循环
                    lpForm.UpdateHardwareFromLoad += this.StopAutoConnectSwitch;
                    // [event]         结束刷新消息循环
                    lpForm.UpdateHardwareFromClosed += this.ResumeAutoConnectSwitch;
                    // [event]         开始升级事件
                    lpForm.BegainUpdateProgramEvent += this.OnBegainUpdateProgram;
                    // [event]         结束升级事件
                    lpForm.EndUpdateProgramEvent += this.OnEndUpdateProgram;
                    // The sender-enable flag is set before ShowDialog, so the form already has it
                    // when it loads.
                    lpForm.IsEnableSender = _isSenderEnable;

                    lpForm.ShowDialog(this);
                }
                catch (Exception err)
                {
                    SystemLogCtrl.Error(err.ToString());
                }
            }
        }

        /// <summary>
        /// 电压检测点击事件。
        /// </summary>
        /// <param name="sender">被点击的菜单</param>
        /// <param name="e">点击事件对象</param>
        private void ToolStripMenuItem_VoltageDetection_Click(object sender, EventArgs e)
        {
            // The context carries the proxy and the currently selected port name, which the
            // detection dialog receives through its constructor.
            VoltageDetectionContext context = new VoltageDetectionContext();
            context.ServerProxy = this._proxy;
            context.SelectedPortName = this._selectedPortName;
            using (Frm_VoltageDetectionSet detection = new Frm_VoltageDetectionSet(context))
            {
                detection.StartPosition = FormStartPosition.CenterParent;
                detection.UpdateLanguage(this._frmMainLangFile, this._proHDLangFile);
                detection.ShowDialog(this);
            }
        }

        private void ToolStripMenuItem_BlackField_Click(object sender, EventArgs e)
        {
            // The black-field debug dialog is built the same way as voltage detection, from a
            // context holding the proxy and selected port.
            VoltageDetectionContext context = new VoltageDetectionContext();
            context.ServerProxy = this._proxy;
            context.SelectedPortName = this._selectedPortName;
            using (Frm_BlackFieldDebug detection = new Frm_BlackFieldDebug(context))
            {
                detection.StartPosition = FormStartPosition.CenterParent;
                detection.UpdateLanguage(this._frmMainLangFile, this._proHDLangFile);
                detection.ShowDialog(this);
            }
        }

        /// <summary>
        /// Ping DR + 登录桢 + 版信息桢 
        /// </summary>
        private void ToolStripMenuItem_PingDrLogin_Click(object sender, EventArgs e)
        {
            using (Form_PingDrLogin frm = new Form_PingDrLogin())
            {
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.UpdateLanguage(this._frmPingDrLoginLangFile, this._protocalLangFile);
                // The font adjuster is attached before showing, so the dialog opens with the
                // adjusted font.
                this._fontAdjust.Attach(frm);
                // Only an OK result changes the login state. Any other result leaves the session
                // as it was.
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    // The development login type is set first, because the steps that follow copy
                    // it or act on it.
                    this._userLoginInfo.UserLoginType = UserLoginType.Development;

                    // The new login type is pushed to the screen-config window only when that
                    // window exists and is not disposed. A closed window is skipped.
                    if (this._ledScreenConfig != null && !this._ledScreenConfig.IsDisposed)
                    {
                        this._ledScreenConfig.CurUserLoginType = this._userLoginInfo.UserLoginType;
                    }

                    // None is a name of the synchronous system (SelveTra.SystemType): the start's
                    // proxy is the only detection, so the type stays the local system's.
                    this._curSystemType = SystemType.None;

                    //Hide Device Detection
                    ChangeToolStripStatus(this._userLoginInfo.UserLoginType);

                    //Hide high refresh gamma
                    if (this._displayAdjustment != null)
                    {
                        // The custom gamma option is hidden in the display-adjustment view only
                        // when that view has been created.
                        this._displayAdjustment.HideCustomGamma(true);
                    }

                    Hide1600ProConfigFunction();

                    // 登录工具时重置本地/远程同步标记
                    Nova.LCT.GigabitSystem.UI.DeviceDetail.IsSyncDevice = false;
                }
            }
        }

        #endregion 菜单点击响应相关函数

        #region 窗体处理

        /// <summary>
        /// 释放窗体资源。
        /// </summary>
        /// <param name="disposing">true - 释放已经注册的资源；否则false。</param>
        protected override void Dispose(bool disposing)
        {
            // In the standard dispose pattern, components are released only when disposing is
            // true. On the finalizer path, other managed objects may already be gone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The location handler runs with null sender and event arguments before base.Dispose,
            // while the form is still undisposed. The handler must therefore tolerate null
            // arguments.
            this.FormMain_LocationUpdateChanged(null, null);
            base.Dispose(disposing);

            // The data engine service is stopped after the form's own disposal. This happens
            // whether disposing is true or false.
            DataEngine.StopService();
        }

        #endregion 窗体处理
    }
}
