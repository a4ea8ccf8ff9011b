// Stand-in for what FormMain's tool menus (FormMain.Menus) get back from other modules' windows: the advanced
// colour window reads the parameter block of a receiving card on the main window's selected port through its
// proxy and reports when a card has answered (none answering: no report, FormMain's progress box waits for its
// Cancel), the connection-info popup lists the equipment it is handed, and the external-program window keeps a
// list of programs in a config file and runs the one the user picks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.GigabitController;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.UI
{
    public partial class Form_ProfessorSetting
    {
        /// <summary>读取数据（界面消息循环中）：经 ServerProxy 读主窗口所选端口接收卡的参数块，有卡应答才发出 ReadDataFinishEvent</summary>
        private void StartReading()
        {
            Timer reading = new Timer { Interval = 100 };
            reading.Tick += (s, e) =>
            {
                reading.Dispose();
                FormMain main = Application.OpenForms.OfType<FormMain>().FirstOrDefault();
                ScanBoardPositionNew anyScanner = new ScanBoardPositionNew { SelectedPortName = main?.SelectedPortName, SenderIndex = 0xFF, PortIndex = 0xFF, ScanBdIndex = 0xFFFF };
                if (MarsDataSend.ReceiveCommandByScanner(ServerProxy, anyScanner, AddressMappingScanner.Scanner_ParamAddr, "ProfessorSetting", AddressMappingScanner.Scanner_ParamAddr_length) != null)
                {
                    ReadDataFinishEvent?.Invoke();
                }
            };
            reading.Start();
        }
    }

    public partial class FrmConnectInfo
    {
        private readonly ListBox _ports = new ListBox { Dock = DockStyle.Fill };

        /// <summary>显示的设备表（端口 → 设备）</summary>
        public Dictionary<string, EquipmentInfo> EquipmentTable { get; private set; }

        private void ShowConnectInfo(Dictionary<string, EquipmentInfo> equipmentTable)
        {
            EquipmentTable = equipmentTable;
            if (!Controls.Contains(_ports))
            {
                Controls.Add(_ports);
            }
            _ports.Items.Clear();
            if (equipmentTable != null)
            {
                _ports.Items.AddRange(equipmentTable.Select(p => (object)(p.Key + "  0x" + p.Value.ModuleID.ToString("X4"))).ToArray());
            }
        }
    }
}

namespace Nova.Control.ExternalProgram
{
    /// <summary>外部程序：列表（配置文件中每个 Program 的 Path），添加、运行所选、确定保存</summary>
    public class Form_ExternalContaner : Nova.LCT.GigabitSystem.UI.ModuleForm
    {
        public readonly ListBox Programs = new ListBox { Dock = DockStyle.Fill };
        public readonly TextBox NewPath = new TextBox { Dock = DockStyle.Top };

        public Form_ExternalContaner()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            Button add = new Button { Text = "Add" };
            Button run = new Button { Text = "Run" };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            add.Click += (s, e) =>
            {
                if (NewPath.Text.Length > 0)
                {
                    Programs.SelectedIndex = Programs.Items.Add(NewPath.Text);
                }
            };
            run.Click += (s, e) => RunSelected();
            buttons.Controls.AddRange(new System.Windows.Forms.Control[] { add, run, ok });
            Controls.Add(Programs);
            Controls.Add(NewPath);
            Controls.Add(buttons);
            AcceptButton = ok;
        }

        public string DefaultPageName { get; set; }
        public bool IsUsedDefaultName { get; set; }
        public event EventHandler<UC_ExternalProgram.RunExternalEventArgs> ClickRunExternalProgramEvent;

        public void InitializeForm(string configFile)
        {
            Text = DefaultPageName;
            Programs.Items.Clear();
            if (File.Exists(configFile))
            {
                Programs.Items.AddRange(XDocument.Load(configFile).Root.Elements("Program").Select(p => (object)(string)p.Attribute("Path")).ToArray());
            }
        }

        public void SaveAsConfigurationFile(string configFile)
        {
            new XElement("ExternalPrograms", Programs.Items.Cast<string>().Select(p => new XElement("Program", new XAttribute("Path", p)))).Save(configFile);
        }

        private void RunSelected()
        {
            UC_ExternalProgram.RunExternalEventArgs args = new UC_ExternalProgram.RunExternalEventArgs { IsResult = true };
            try
            {
                Process.Start((string)Programs.SelectedItem);
            }
            catch (Exception ex)
            {
                args.IsResult = false;
                args.RunException = ex;
            }
            ClickRunExternalProgramEvent?.Invoke(this, args);
        }
    }
}
