/*
 * Checks the menu and toolbar entries of FormMain that open tool windows. WithOwnDialogs runs the
 * main window on its own STA thread with no timer closing modal windows, so each test answers its
 * own dialogs. Dialog polls the open forms every 50 ms and passes each new visible window of a
 * type to an answer once. Opened uses Dialog to capture the window a click opens and to close it
 * if it is modal, while Click and Press turn item and button names into actions. A settings XML
 * argument chooses the simulated controller's layout, and tests that touch config files restore or
 * delete them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Nova.Control.ExternalProgram;
using Nova.GigabitController;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using Nova.Windows.Forms;
using Xunit;

/// <summary>Part 003: the menus of FormMain.Menus (and the tool openers of FormMain.ToolMenus and FormMain.Maintenance).</summary>
public partial class NovaGigabitControllerTests
{
    /// <summary>Like WithMainWindow, but no timer closes modal windows: the test answers or closes them itself.</summary>
    static void WithOwnDialogs(Action<FormMain> body, string settings = null)
    {
        // With no settings the simulated controller loads its default layout; otherwise it uses
        // the given XML.
        if (settings == null) SimulatedController.Instance.Load();
        else SimulatedController.Instance.LoadXml(settings);
        Exception error = null;
        // Any exception on the UI thread is kept and rethrown on the test thread below, wrapped,
        // so xUnit reports it instead of losing it.
        var thread = new Thread(() =>
        {
            try
            {
                using (var f = new FormMain())
                {
                    f.Show();
                    Assert.True(Pump(() => Connected(f)), "main window did not connect");
                    try { body(f); }
                    finally { f.Close(); }
                }
            }
            catch (Exception e) { error = e; }
        });
        // The thread must be STA before it starts, since Windows Forms windows and modal loops run
        // on it.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        // The join waits at most 120 s; a UI thread that hangs fails the test instead of blocking
        // the run.
        Assert.True(thread.Join(120000), "UI thread timed out");
        if (error != null) throw new Exception("on the UI thread", error);
    }

    /// <summary>While body runs, a timer hands every window of type T, once, to answer (which closes it).</summary>
    static void Dialog<T>(Action<T> answer, Action body) where T : Form
    {
        var answered = new HashSet<T>();
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        // The tick runs on the UI thread, so answers happen only while body pumps messages, for
        // example inside a modal loop.
        timer.Tick += (s, e) =>
        {
            // HashSet.Add returns false for a window already seen, so each window is answered only
            // once. ToList takes a snapshot first, because an answer can close forms and change
            // OpenForms.
            foreach (T d in Application.OpenForms.OfType<T>().Where(d => d.Visible && answered.Add(d)).ToList()) answer(d);
        };
        timer.Start();
        try { body(); }
        finally { timer.Dispose(); }
    }

    /// <summary>Runs click and returns the window of the type it opened; a modal one is closed once seen.</summary>
    static Form Opened(Type type, Action click)
    {
        Form seen = null;
        // Only the first match is kept. A modal window is closed once seen so that the click can
        // return.
        Dialog<Form>(d => { if (type.IsInstanceOfType(d)) { seen = seen ?? d; if (d.Modal) d.Close(); } }, click);
        // A modeless window may never reach the timer, so open visible forms are searched for up
        // to 2 s. The result is null if none is found.
        Pump(() => (seen = seen ?? Application.OpenForms.Cast<Form>().FirstOrDefault(d => d.Visible && type.IsInstanceOfType(d))) != null, 2000);
        return seen;
    }

    static T Opened<T>(Action click) where T : Form => (T)Opened(typeof(T), click);

    /// <summary>
    /// The item is looked up only when the action runs, not when Click is called.
    /// </summary>
    static Action Click(FormMain f, string item) => () => Get<ToolStripItem>(f, item).PerformClick();

    /// <summary>
    /// Searches the form's controls and their direct children only. First throws if no button has
    /// exactly that text.
    /// </summary>
    static void Press(Control form, string text) =>
        form.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).OfType<Button>().First(b => b.Text == text).PerformClick();

    [Fact]
    public void GlobalSetting_OpensOnTheProxyAndCanBeOpenedAgain()
    {
        WithOwnDialogs(f =>
        {
            var global = Opened<Frm_GlobalSetting>(Click(f, "toolStripButton_globalControl"));
            Assert.Same(f.Proxy, global.ServerProxy);
            Assert.False(global.IsDemoMode);
            Assert.Equal(0, Get<int>(f, "_stripBtLockState"));
            // A second click returns the same instance, so the window is reused, not recreated.
            Assert.Same(global, Opened<Frm_GlobalSetting>(Click(f, "toolStripButton_globalControl")));
        });
    }

    [Fact]
    public void HardwareInfo_OpensModalWithTheModulationInfo()
    {
        WithOwnDialogs(f =>
        {
            var hw = Opened<Frm_HWInfo>(Click(f, "ToolStripMenuItem_hwInfo"));
            // The modal window is already disposed after Opened closed it, but its properties are
            // still read.
            Assert.True(hw.IsDisposed);
            Assert.Same(f.Proxy, hw.ServerProxy);
            Assert.Same(f.SenderModulationInfoDic, hw.SenderModulationInfoDic);
            Assert.False(hw.IsNoHardware);
        });
    }

    [Fact]
    public void CombineManager_OpensAndIsClosedByTheNextModule()
    {
        WithOwnDialogs(f =>
        {
            var combine = Opened<Frm_ConfigCombineDisplay>(Click(f, "ToolStripMenuItem_combineManager"));
            Assert.Same(f.Proxy, combine.ServerProxy);
            Opened<FrmStoreSetting>(Click(f, "ToolStripMenuItem_prestorePicture"));
            // Opening the prestore window disposes the combine window.
            Assert.True(combine.IsDisposed);
        });
    }

    [Fact]
    public void ScreenConfigEntries_ForAQ600ProOnlyOnAChineseUi()
    {
        WithOwnDialogs(f =>
        {
            var led = Get<ToolStripButton>(f, "toolStripButton_LED");
            Assert.False(led.Enabled);
            Assert.False(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_screenConfig").Enabled);
            // The culture is changed only on this UI thread, which ends with the test.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            // The login dialog is answered through its first text box, then its OK button.
            Dialog<Frm_UserLogin>(d => { d.Controls.OfType<TextBox>().First().Text = "666"; Press(d, "OK"); }, Click(f, "ToolStripMenuItem_AdvanceLogin"));
            Assert.True(led.Enabled);
            Assert.True(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_screenConfig").Enabled);
        }, "<Controller Version='1.0.0'>" + Sender("COM3", "0x1302") + "</Controller>");
    }

    [Fact]
    public void Debugger_IsOneModelessWindowOwnedByTheMainWindow()
    {
        WithOwnDialogs(f =>
        {
            var debug = Opened<FrmDebuger>(Click(f, "ToolStripMenuItem_debugPage"));
            Assert.Same(f, debug.Owner);
            Assert.Same(f.Proxy, debug.ServerProxy);
            // A second click returns the same modeless window.
            Assert.Same(debug, Opened<FrmDebuger>(Click(f, "ToolStripMenuItem_debugPage")));
        });
    }

    [Fact]
    public void ConnectionInfoOnLeftClick_ScanCardListWithRefreshOnRightClick()
    {
        WithOwnDialogs(f =>
        {
            var link = Get<LinkLabel>(f, "linkLabel_DetailInfo");
            // The private handler is called directly with the given mouse button, because a real
            // link click carries no button choice.
            Action<MouseButtons> click = b => Call(f, "linkLabel_DetailInfo_LinkClicked", link, new LinkLabelLinkClickedEventArgs(null, b));
            var info = Opened<FrmConnectInfo>(() => click(MouseButtons.Left));
            Assert.Same(f.Proxy.EquipmentTable, info.EquipmentTable);
            Assert.False(info.isDemoMode);

            click(MouseButtons.Right);
            // A right-click starts the refresh timer at 3000 ms and shows the scan card list for
            // the default port, COM3.
            Assert.Equal(3000, Get<System.Windows.Forms.Timer>(f, "timerRefrshScanCard").Interval);
            var timer = Get<System.Windows.Forms.Timer>(f, "timerRefrshScanCard");
            var list = Get<Form_ComplexScanBoardList>(f, "_frm_ComplexScanBoardList");
            Assert.True(timer.Enabled && list.Visible);
            Assert.Equal("COM3", Get<string>(f, "SelectedPortNameDefault"));
            // one write, AutoRefreshMaxCount (3) reads, then the round ends
            for (int tick = 0; tick < 4; tick++)
            {
                // The tick handler is called directly, so the round does not depend on the timer's
                // interval.
                Call(f, "timerRefrshScanCard_Tick", null, null);
                Assert.False(Get<bool>(f, "AutoRefreshIsFinish"));
            }
            Call(f, "timerRefrshScanCard_Tick", null, null);
            Assert.True(Get<bool>(f, "AutoRefreshIsFinish"));
            // the sending card counted the receiving cards behind each output of the shipped layout
            Assert.Equal(new[] { 2, 1, 0, 0 }, Get<List<EquipmentStateInfo>>(f, "_portListInfo").Select(p => p.ScannerCount));
            var grid = Get<DataGridView>(list, "_grid");
            Assert.Equal(new object[] { 1, 2, 1 }, grid.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            // The list's label shows the round's finish time, to the second.
            Assert.Equal("刷新时间：" + Get<DateTime?>(f, "LastAutoRefreshScanCardFinishDate").Value.ToString("yyyy-MM-dd HH:mm:ss"), Get<Label>(list, "_lastRefresh").Text);
            list.Close();
            // Closing the list stops the timer and resets the refresh count to 0.
            Assert.False(timer.Enabled);
            Assert.Equal(0, Get<int>(f, "CurrentRefreshCount"));
        });
    }

    [Fact]
    public void PointDetectOpens_CareRegistrationReportsTheMissingProgram()
    {
        WithOwnDialogs(f =>
        {
            var detect = Opened<FrmPointDetect>(Click(f, "ToolStripMenuItem_pointDetect"));
            Assert.False(detect.IsNoHardWare);
            var box = Opened<CustomMessageBox>(Click(f, "ToolStripMenuItem_NovaiCare"));
            // The message gives the full path where iCare.exe was expected under the start-up
            // folder.
            Assert.Equal("文件不存在！" + Path.Combine(Application.StartupPath, "iCare", "iCare.exe"), box.Message);
        });
    }

    [Fact]
    public void PrestorePicture_EditsTheProgramConfigsDictionary()
    {
        WithOwnDialogs(f =>
        {
            var store = Opened<FrmStoreSetting>(Click(f, "ToolStripMenuItem_prestorePicture"));
            Assert.Same(f.Proxy, store.ServerProxy);
            Assert.NotNull(store.PicturePrestoreConfigDict);
            // The window edits the program config's dictionary itself, not a copy.
            Assert.Same(Get<ProgramConfig>(f, "_programConfig").PicturePrestoreConfigDict, store.PicturePrestoreConfigDict);
        });
    }

    [Fact]
    public void ColorRestore_WaitsForAReceivingCardsAnswerThenOpensTheProfessorWindow()
    {
        WithOwnDialogs(f =>
        {
            bool waited = false;
            Dialog<QuateRel.UI.Form_ProcessingEx>(d =>
            {
                // Waits a full second while pumping, then checks that the box is still open. With
                // no receiving card answering, only Cancel ends it.
                Pump(() => false, 1000); // no receiving card answers: the progress box stays until cancelled
                waited = !d.IsDisposed && d.Visible;
                Press(d, "Cancel");
            }, () => Opened<Form_ProfessorSetting>(Click(f, "ToolStripMenuItem_colorRestore")).Dispose());
            Assert.True(waited);
            // Reloading the default layout lets the second attempt get an answer and open the
            // window, with the wait box disposed.
            SimulatedController.Instance.Load(); // the shipped layout, with receiving cards
            var professor = Opened<Form_ProfessorSetting>(Click(f, "ToolStripMenuItem_colorRestore"));
            Assert.True(Get<Form>(f, "_processForm").IsDisposed);
            Assert.Same(f.Proxy, professor.ServerProxy);
            Assert.Same(Get<object>(f, "_chipInherentPropertyDict"), professor.ScreenGainStepInfoDict);
            Assert.Equal(0, Get<int>(f, "_stripBtLockState"));
        }, "<Controller Version='1.0.0'><Port Name='COM3'><Sender ModuleID='0x1301' SN='A'><Output Index='0' /></Sender></Port></Controller>");
    }

    [Fact]
    public void ScreenEffectAdjust_OpensModalOnTheProxy()
    {
        WithOwnDialogs(f =>
        {
            var adjust = Opened<Form_ScreenEffectAdjust>(Click(f, "ToolStripMenuItem_screenEffectAdjust"));
            Assert.Same(f.Proxy, adjust.ServerProxy);
            Assert.Equal(0, Get<int>(f, "_stripBtLockState"));
        });
    }

    [Fact]
    public void ExternalPrograms_ReportAFailedRunAndAreSavedOnOk()
    {
        string file = ConstValue.External_Program_CONFIG_FILE;
        // The config file is deleted first, so the saved entry checked below must come from this
        // run.
        File.Delete(file);
        string message = null;
        WithOwnDialogs(f =>
        {
            Dialog<Form_ExternalContaner>(d =>
            {
                d.NewPath.Text = "/none/tool.exe";
                Press(d, "Add");
                // Run is queued with BeginInvoke, so the Add handler and the timer tick return
                // before the run's error box opens its own modal loop.
                d.BeginInvoke(new Action(() => Press(d, "Run")));
            }, () => Dialog<CustomMessageBox>(box =>
            {
                message = box.Message;
                box.Close();
                var ext = Application.OpenForms.OfType<Form_ExternalContaner>().Single();
                // OK is also queued on the container, so it runs after the error box has closed;
                // OK saves the program list to the file.
                ext.BeginInvoke(new Action(() => Press(ext, "OK")));
            }, Click(f, "EToolStripMenuItem_externalProgram")));
        });
        Assert.StartsWith("打开程序发生了异常,可能原因:", message);
        Assert.Equal("/none/tool.exe", (string)XDocument.Load(file).Root.Element("Program").Attribute("Path"));
        File.Delete(file);
    }

    [Fact]
    public void ToolMenus_OpenTheirWindowsOnTheProxy()
    {
        WithOwnDialogs(f =>
        {
            var onProxy = new Dictionary<string, Type>
            {
                { "ToolStripMenuItem_ScanBoardRelay", typeof(Frm_ScanBdRelay) }, { "ToolStripMenuItem_settingSender660", typeof(Frm_Sender660Setting) },
                { "MultiBatch_ToolStripMenuItem", typeof(Frm_MultiBatchControl) }, { "ToolStripMenuItem_option", typeof(Nova.LCT.GigabitSystem.ProgramSetting.Form_option) },
                { "SenderRelayToolStripMenuItem", typeof(KT8RelaySwitch.RelayForm) }, { "LightToolStripMenuItem", typeof(KT8RelaySwitch.LightForm) },
                { "ThresholdToolStripMenuItem", typeof(KT8RelaySwitch.ThresholdtForm) }, { "EquiSetToolStripMenuItem", typeof(Nova.GigabitController.StateSetting.SenderStateForm) },
                { "ToolStripMenuItem_deviceCommu", typeof(Frm_LanMode) },
            };
            foreach (var tool in onProxy)
            {
                // The cast fails if an opened window is not a ModuleForm, so every window listed
                // here must be one.
                Assert.Same(f.Proxy, ((ModuleForm)Opened(tool.Value, Click(f, tool.Key))).ServerProxy);
            }
            Assert.NotNull(Opened<Frm_ImportExportAllConfig>(Click(f, "ToolStripMenuItem_ConfigImpExp")));
            Assert.NotNull(Opened<Form_DHCPServer>(Click(f, "ToolStripMenuItem_DHCP")));
            Assert.NotNull(Opened<Frm_TestToolSet>(Click(f, "ToolStripMenuItem_TestToolSet")));
            Frm_CabinetsMaintenance maintenance = null;
            // The port-select dialog is answered with OK before maintenance opens; that choice
            // leaves COM3 selected.
            Dialog<Frm_COMSelect>(d => Press(d, "OK"), () => maintenance = Opened<Frm_CabinetsMaintenance>(Click(f, "ToolStripMenuItem_CabinetsMaintenance")));
            Assert.Same(f.Proxy, maintenance.ServerProxy);
            Assert.Equal("COM3", f.SelectedPortName);
            Assert.True(Get<ToolStripMenuItem>(f, "SenderRelayToolStripMenuItem").Available);
        }, "<Controller Version='1.0.0'>" + Sender("COM3", "0x1301") + Sender("COM4", "0x000C") + "</Controller>");
    }

    [Fact]
    public void SetStart_MovesTheWindowAndTheNextStartOpensThere()
    {
        string file = ConstValue.CONFIG_FOLDER + "NovaLCTexeconfig.xml";
        // The original file text is restored in finally, even when an assert fails.
        string original = File.ReadAllText(file);
        try
        {
            WithOwnDialogs(f =>
            {
                Dialog<Frm_SetMainPosition>(d => { d.StartX = 40; d.StartY = 30; Press(d, "OK"); }, Click(f, "ToolStripMenuItem_SetStart"));
                // The position dialog's values move the window at once and are written to
                // StartPosition.
                Assert.Equal(new System.Drawing.Point(40, 30), f.Location);
            });
            XElement start = XDocument.Load(file).Root.Element("StartPosition");
            Assert.Equal("40", (string)start.Attribute("X"));
            Assert.Equal("30", (string)start.Attribute("Y"));
            // A fresh main window opens at the saved point.
            WithMainWindow(f => Assert.Equal(new System.Drawing.Point(40, 30), f.Location));
        }
        finally
        {
            File.WriteAllText(file, original);
        }
    }
}

public partial class NovaGigabitControllerTests
{
    [Fact]
    public void WithoutEquipment_RightClickStartsNoRefreshAndScreenConfigIsOn()
    {
        WithOwnDialogs(f =>
        {
            // With an empty controller the screen config button is enabled. A right-click starts
            // no refresh and creates no scan card list.
            Assert.True(Get<ToolStripButton>(f, "toolStripButton_LED").Enabled);
            var link = Get<LinkLabel>(f, "linkLabel_DetailInfo");
            Call(f, "linkLabel_DetailInfo_LinkClicked", link, new LinkLabelLinkClickedEventArgs(null, MouseButtons.Right));
            Assert.False(Get<System.Windows.Forms.Timer>(f, "timerRefrshScanCard").Enabled);
            Assert.Null(Get<Form_ComplexScanBoardList>(f, "_frm_ComplexScanBoardList"));
        }, "<Controller Version='1.0.0'/>");
    }
}
