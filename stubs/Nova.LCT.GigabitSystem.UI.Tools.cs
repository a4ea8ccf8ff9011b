// Stand-in for the small tool windows of other modules that FormMain opens from its menus (login and password dialogs,
// program loading, relay and light tools, cabinet maintenance, external programs …): plain forms with the members
// FormMain uses. The user-login dialog accepts only the password it was given, the Ping DR login (no password) only when
// the selected port's sending card answers; the password dialog hands back what the user typed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.GigabitController;
using Nova.GigabitController.Bll;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using LedDisplayDic = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Nova.LCT.GigabitSystem.Common.ILEDDisplayInfo>>;
using RedundancyDic = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Nova.LCT.GigabitSystem.Common.SenderRedundancyInfo>>;

namespace Nova.LCT.GigabitSystem.UI
{
    /// <summary>带确定、取消按钮的对话框</summary>
    public class OkCancelDialog : ModuleForm
    {
        public OkCancelDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(260, 70);
            Button ok = new Button { Text = "OK", Dock = DockStyle.Left };
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => OnOk();
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected virtual void OnOk()
        {
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>带一个密码框和确定、取消按钮的对话框</summary>
    public class PasswordDialog : OkCancelDialog
    {
        protected readonly TextBox PasswordBox = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Top };

        public PasswordDialog()
        {
            Controls.Add(PasswordBox);
        }
    }

    public class Frm_UserLogin : PasswordDialog
    {
        private readonly string _password;

        public Frm_UserLogin(string password)
        {
            _password = password;
        }

        protected override void OnOk()
        {
            if (PasswordBox.Text == _password)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                PasswordBox.SelectAll();
            }
        }
    }

    public class Frm_UserPwdUpdate : PasswordDialog
    {
        public Frm_UserPwdUpdate(string password)
        {
            PasswordBox.Text = password;
        }

        public string Password { get { return PasswordBox.Text; } }
    }

    /// <summary>Ping DR 登录（Ping DR + 登录桢 + 版信息桢）：确定时经主窗口的代理读所选端口的发送卡，应答才确定</summary>
    public class Form_PingDrLogin : OkCancelDialog
    {
        protected override void OnOk()
        {
            FormMain main = Owner as FormMain;
            if (main != null && MarsDataSend.ReceiveCommandBySender(main.Proxy, new ScanBoardPositionNew { SelectedPortName = main.SelectedPortName }, 0, "PingDrLogin", 2) != null)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }

    /// <summary>主窗口启动位置：两个数值框，确定后交回输入的 X、Y</summary>
    public class Frm_SetMainPosition : ModuleForm
    {
        private readonly NumericUpDown _x = new NumericUpDown { Minimum = -10000, Maximum = 10000, Dock = DockStyle.Top };
        private readonly NumericUpDown _y = new NumericUpDown { Minimum = -10000, Maximum = 10000, Dock = DockStyle.Top };

        public Frm_SetMainPosition()
        {
            ClientSize = new Size(200, 90);
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(ok);
            Controls.Add(_y);
            Controls.Add(_x);
            AcceptButton = ok;
        }

        public int StartX { get { return (int)_x.Value; } set { _x.Value = value; } }
        public int StartY { get { return (int)_y.Value; } set { _y.Value = value; } }
    }

    public class Frm_ImportExportAllConfig : ModuleForm { }
    public class Frm_TestToolSet : ModuleForm { }

    public class Frm_LanMode : ModuleForm
    {
        public string FrmMainLangFile { get; set; }
    }

    /// <summary>选择端口：列出各端口，确定后交回选中的端口和它的屏体</summary>
    public class Frm_COMSelect : ModuleForm
    {
        private readonly ComboBox _ports = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly LedDisplayDic _ledDisplayDic;

        public Frm_COMSelect(ILCTServerBaseProxy proxy, LedDisplayDic ledDisplayDic)
        {
            ServerProxy = proxy;
            _ledDisplayDic = ledDisplayDic ?? new LedDisplayDic();
            ClientSize = new Size(200, 60);
            if (proxy != null)
            {
                _ports.Items.AddRange(proxy.EquipmentTable.Keys.ToArray());
            }
            if (_ports.Items.Count > 0)
            {
                _ports.SelectedIndex = 0;
            }
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(ok);
            Controls.Add(_ports);
            AcceptButton = ok;
        }

        public string SelectedPortName { get { return (string)_ports.SelectedItem; } }

        public List<ILEDDisplayInfo> LEDDisplayInfo
        {
            get
            {
                List<ILEDDisplayInfo> list;
                return SelectedPortName != null && _ledDisplayDic.TryGetValue(SelectedPortName, out list) ? list : new List<ILEDDisplayInfo>();
            }
        }
    }

    public class Frm_CabinetsMaintenance : ModuleForm
    {
        public Frm_CabinetsMaintenance(ILCTServerBaseProxy proxy, List<ILEDDisplayInfo> ledDisplayInfo, string portName) { ServerProxy = proxy; }
    }

    public class Form_ScreenEffectAdjust : ModuleForm
    {
        public void SetReLoadFileStr(string professorFile, string protocalFile, string langFlag) { }
        public void Initialize(ILCTServerBaseProxy proxy, List<PhysicalDisplayInfo> phyDisplayInfo, Dictionary<string, SenderProperty> senderDict) { ServerProxy = proxy; }
    }

    public partial class LoadProgramsForm : ModuleForm
    {
        public LoadProgramsForm(ILCTServerBaseProxy proxy, int senderIndex, int portIndex, string portName) { ServerProxy = proxy; }
        public string DistributorLangFile { get; set; }
        public string Sender3DLangFile { get; set; }
        public string HWInfoLangFileName { get; set; }
        public bool IsEnableSender { get; set; }
        public event EventHandler UpdateHardwareFromClosed;
        public event EventHandler UpdateHardwareFromLoad;
        public event EventHandler<UpdateProgramArgs> BegainUpdateProgramEvent;
        public event EventHandler<UpdateProgramArgs> EndUpdateProgramEvent;
    }

    public partial class Frm_VoltageDetectionSet : ModuleForm
    {
        public Frm_VoltageDetectionSet(VoltageDetectionContext context) { Context = context; }
    }

    public partial class Frm_BlackFieldDebug : ModuleForm
    {
        public Frm_BlackFieldDebug(VoltageDetectionContext context) { Context = context; }
    }
}

namespace KT8RelaySwitch
{
    public class RelayForm : Nova.LCT.GigabitSystem.UI.ModuleForm { public RelayForm(ILCTServerBaseProxy proxy) { ServerProxy = proxy; } }
    public class LightForm : Nova.LCT.GigabitSystem.UI.ModuleForm { public LightForm(ILCTServerBaseProxy proxy) { ServerProxy = proxy; } }
    public class ThresholdtForm : Nova.LCT.GigabitSystem.UI.ModuleForm { public ThresholdtForm(ILCTServerBaseProxy proxy) { ServerProxy = proxy; } }
}

namespace Nova.GigabitController.StateSetting
{
    public class SenderStateForm : Nova.LCT.GigabitSystem.UI.ModuleForm { public SenderStateForm(ILCTServerBaseProxy proxy) { ServerProxy = proxy; } }
}

namespace Nova.LCT.GigabitSystem.ProgramSetting
{
    public class Form_option : Nova.LCT.GigabitSystem.UI.ModuleForm
    {
        public Form_option(ILCTServerBaseProxy proxy, string portName, LedDisplayDic ledDisplayDic, RedundancyDic redundancyDic,
            string langFile, string protocalFile, Font font)
        {
            ServerProxy = proxy;
        }
    }
}
