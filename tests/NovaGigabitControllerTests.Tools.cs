/*
 * Drives the main window's tool menus, its brightness and maintenance entries, and its start-up
 * and shutdown chores through their private click handlers. It then checks what the windows, the
 * Sim scanners, today's log and the files on disk show afterwards. Every test runs inside
 * WithMainWindow, so it runs on the STA thread with a connected FormMain. Modal dialogs that a
 * handler opens are answered by OnModal, whose watcher must be created before the click that shows
 * the dialog and disposed once the click returns. Private fields and handlers are reached by name
 * through Get, Call and ClickHandler, so renaming one in FormMain breaks these tests at run time,
 * not at compile time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using LightspotCorrectionTool;
using Nova.GigabitController;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using Xunit;

/// <summary>Part 003, FormMain.ToolMenus, FormMain.Maintenance and FormMain.ScreenBrightness: the tool menus of the main window.</summary>
public partial class NovaGigabitControllerTests
{
    /// <summary>
    /// Register address passed to the Sim scanners' Set and Get; the lightspot test writes one byte
    /// there and reads it back from two scanners.
    /// </summary>
    const uint Brightness = 0x02000001;

    /// <summary>While disposed, acts once (as the user would) on the first open window of type T.</summary>
    static IDisposable OnModal<T>(Action<T> act) where T : Form
    {
        // The Watch is both the disposable handed to the caller and the holder of the handler, so
        // Dispose can unhook the same delegate instance that was added to Application.Idle.
        var watch = new Watch();
        // Hooked to both Idle and a 1 ms timer, so the check keeps running while the handler sits
        // in the dialog's modal loop.
        watch.Check = (s, e) =>
        {
            // LastOrDefault takes the most recently opened visible form of type T. FormMain is
            // excluded so that OnModal<Form> in the log-export test does not act on the main
            // window.
            T form = Application.OpenForms.OfType<T>().LastOrDefault(x => x.Visible && !(x is FormMain));
            // Done makes act run once per watcher; a second dialog of the same type under the same
            // watcher is left to the Sta closer timer.
            if (form == null || watch.Done) return;
            watch.Done = true;
            act(form);
        };
        Application.Idle += watch.Check;
        watch.Timer.Tick += watch.Check;
        watch.Timer.Start();
        // The caller must dispose this after the click returns; until then the check stays hooked.
        return watch;
    }

    class Watch : IDisposable
    {
        /// <summary>
        /// A WinForms timer ticks on the thread that created it, so OnModal must be called on the
        /// UI thread that will run the dialog.
        /// </summary>
        public readonly System.Windows.Forms.Timer Timer = new System.Windows.Forms.Timer { Interval = 1 };
        public EventHandler Check;
        public bool Done;
        /// <summary>
        /// Disposing the timer ends its ticks, and Idle is unhooked by hand because that event is
        /// static and would otherwise keep calling Check.
        /// </summary>
        public void Dispose() { Application.Idle -= Check; Timer.Dispose(); }
    }

    /// <summary>
    /// Post marshals each callback through BeginInvoke onto the given control's thread, so code
    /// after an await resumes on that window's message loop.
    /// </summary>
    class PostTo : System.Threading.SynchronizationContext
    {
        readonly Control _control;
        public PostTo(Control control) { _control = control; }
        public override void Post(System.Threading.SendOrPostCallback d, object state) => _control.BeginInvoke(d, state);
    }

    /// <summary>Runs the click handler the designer wires to the menu item / button.</summary>
    static void ClickHandler(FormMain f, string handler) => Call(f, handler, null, EventArgs.Empty);

    /// <summary>
    /// Reads the log file named after today's date under the startup folder; it throws if nothing
    /// was logged today, and a run across midnight looks in the new day's file.
    /// </summary>
    static string TodaysLog() =>
        File.ReadAllText(Path.Combine(Application.StartupPath, "LctLog", "Log", "Log", DateTime.Now.ToString("yyyyMMdd") + ".log"));

    /// <summary>
    /// Answers the port dialog and opens the lightspot tool. It checks that starting a correction
    /// records the screen brightness, that an adjustment writes a new value to the second scanner,
    /// and that closing restores the starting value on both scanners.
    /// </summary>
    [Fact]
    public void LightspotCorrection_ReadsBrightnessAtStartAndWritesItBackAtClose()
    {
        WithMainWindow(f =>
        {
            // ScanBoardProp is filled by start-up work after Load, so the test waits for it before
            // it sets up the screen layout.
            Assert.True(Pump(() => f.ScanBoardProp != null));
            var screen = new ComplexLEDDisplayInfo();
            screen.ScanBoardInfoList.Add(new ScanBoardRegionInfo());
            f.HWCardType = NSCardType.Gigabit;
            f.SelectedPortName = Sim.Port;
            f.LEDDisplayInfoList = new List<ILEDDisplayInfo> { screen };
            // The same list is registered under the port in the dictionary as in
            // LEDDisplayInfoList.
            f.AllCommPortLedDisplayDic = new Dictionary<string, List<ILEDDisplayInfo>> { { Sim.Port, f.LEDDisplayInfoList } };
            // The starting byte is 0x80, which the asserts after Close expect back on scanners
            // (0,0) and (0,1).
            Sim.Scanner(0, 0).Set(Brightness, 0x80);
            // The dialog is answered with the port and OK before the handler goes on to create the
            // tool.
            using (OnModal<FrmSysConfigMode>(m => { m.SelectedPortName = Sim.Port; m.DialogResult = DialogResult.OK; }))
                ClickHandler(f, "ToolStripMenuItem_LightspotCorrection_Click");
            var tool = Get<Form_LightspotCorrection>(f, "_lightspotCorrectionFrm");
            Assert.True(tool.Visible);
            tool.StartCorrection();
            // lastscreenLum is keyed by screen index; entry 0 holds the value taken when
            // StartCorrection ran.
            Assert.Equal(50, Get<Dictionary<int, int>>(f, "lastscreenLum")[0]);
            tool.AdjustScreenLum(0, 20);
            Assert.Equal(51, Sim.Scanner(0, 1).Get(Brightness, 1)[0]);
            tool.Close();
            Assert.Equal(0x80, Sim.Scanner(0, 0).Get(Brightness, 1)[0]);
            Assert.Equal(0x80, Sim.Scanner(0, 1).Get(Brightness, 1)[0]);
        });
    }

    /// <summary>
    /// Choosing the menu twice with different ports leaves a single tool window, which is tied to
    /// the port chosen last.
    /// </summary>
    [Fact]
    public void LightspotCorrection_AnotherPortChosen_TheToolIsMadeForThatPort()
    {
        WithMainWindow(f =>
        {
            f.HWCardType = NSCardType.Gigabit;
            // From C# 5 on, a foreach variable is fresh on each pass, so each watcher's lambda
            // answers with its own port.
            foreach (string port in new[] { Sim.Port, "COM4" })
                using (OnModal<FrmSysConfigMode>(m => { m.SelectedPortName = port; m.DialogResult = DialogResult.OK; }))
                    ClickHandler(f, "ToolStripMenuItem_LightspotCorrection_Click");
            Assert.Equal("COM4", Get<string>(f, "_lightspotCorrectionPort"));
            // Assert.Single shows that the first port's tool window is not left open beside the
            // second.
            Assert.Single(Application.OpenForms.OfType<Form_LightspotCorrection>());
        });
    }

    /// <summary>The brightness window reports it stayed open; the first click after that only takes the report, the next one opens its dialog.</summary>
    static void AfterDisplayAdjustmentStayedOpen(string handler)
    {
        // Shared by two tests. It opens the brightness window, raises its close event with false,
        // and expects the handler's first click to only take that report and its second click to
        // show FrmSysConfigMode.
        WithMainWindow(f =>
        {
            f.HWCardType = NSCardType.Gigabit;
            ClickHandler(f, "toolStripButton_Brightness_Click");
            // Raises ColseDisplayAdjustFormEvent on the brightness window with false, as the
            // window reports when it stays open.
            Raise(Get<FrmMain_DisplayAdjustment>(f, "_displayAdjustment"), "ColseDisplayAdjustFormEvent", false, EventArgs.Empty);
            ClickHandler(f, handler);
            bool asked = false;
            using (OnModal<FrmSysConfigMode>(m => { asked = true; m.DialogResult = DialogResult.Cancel; }))
                ClickHandler(f, handler);
            Assert.True(asked);
            // Cancelling the dialog must leave the toolbar lock state at 0.
            Assert.Equal(0, Get<int>(f, "_stripBtLockState"));
        });
    }

    [Fact]
    public void LightspotCorrection_AfterTheBrightnessWindowStayedOpen_TheNextClickOpensItsDialog() =>
        AfterDisplayAdjustmentStayedOpen("ToolStripMenuItem_LightspotCorrection_Click");

    [Fact]
    public void QuickScreenConfig_AfterTheBrightnessWindowStayedOpen_TheNextClickOpensItsDialog() =>
        AfterDisplayAdjustmentStayedOpen("toolStripButton_QuickScreenConfig_Click");

    /// <summary>
    /// After a light-only login and a change event, a layout with a 0x000E sender on COM4 must make
    /// the Light menu available.
    /// </summary>
    [Fact]
    public void LightMenu_ShownWhenALightCardIsConnected()
    {
        string xml = "<Controller>" + Sender("COM3", "0x1301") + Sender("COM4", "0x000E") + "</Controller>";
        WithMainWindow(f =>
        {
            var item = Get<ToolStripMenuItem>(f, "LightToolStripMenuItem");
            // Hidden first, so Available can only be true if the equipment-change handler showed
            // the item again.
            item.Visible = false;
            Get<UserLoginInfo>(f, "_userLoginInfo").UserLoginType = UserLoginType.LightOnly;
            f.OnEquipmentChangeEvent(null, EventArgs.Empty);
            // Available, not Visible, is checked because a ToolStripItem's Visible reads false
            // while its parent menu is not shown.
            Assert.True(item.Available);
        }, xml);
    }

    /// <summary>
    /// Passes if the handler returns without throwing; the first assert makes sure AutoUpgrade.exe
    /// really is absent.
    /// </summary>
    [Fact]
    public void AutoUpdate_WithoutTheUpdaterStartsNothing()
    {
        WithMainWindow(f =>
        {
            Assert.False(File.Exists(Path.Combine(Application.StartupPath, "AutoUpgrade", "AutoUpgrade.exe")));
            ClickHandler(f, "ToolStripMenuItem_AutoUpdate_Click");
        });
    }

    [Fact]
    public void ImageQualityEngine_NotFoundReportsAndRestoresTheButtonAndAutoConnect()
    {
        WithMainWindow(f =>
        {
            var button = Get<ToolStripButton>(f, "toolStripButton_ImagequalityEngine");
            // Mono posts every WinForms await back to the thread of the first test's window: post to this one.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new PostTo(f));
            // The click disables the button at once. It is re-enabled only after the awaited
            // launch fails, which needs the posted continuation to run, hence the Pump.
            ClickHandler(f, "toolStripButton_ImagequalityEngine_Click");
            Assert.False(button.Enabled);
            Assert.True(Pump(() => button.Enabled));
            // After the failure, auto connect must be back on and no editor process id stored.
            Assert.True(((LCTServerMessageProxy)f.Proxy).IsAutoConnect);
            Assert.Equal(0, QuateRel.Global.ImagequalityEditPID);
            // Expects the log line the handler writes when the engine fails to start.
            Assert.Contains("画质引擎启动异常", TodaysLog());
        });
    }

    /// <summary>
    /// Opens quick screen config with DialogResult.Yes, switches to advanced config and back, then
    /// checks that a TD15 card opens the TV configuration instead.
    /// </summary>
    [Fact]
    public void QuickScreenConfig_GoesToTheAdvancedConfigAndBack()
    {
        WithMainWindow(f =>
        {
            f.HWCardType = NSCardType.Gigabit;
            // The same list object is handed to the dialog so Assert.Same can prove the quick
            // window receives it unchanged.
            var screens = new List<ILEDDisplayInfo> { new ComplexLEDDisplayInfo() };
            using (OnModal<FrmSysConfigMode>(m =>
            {
                m.HWCardType = NSCardType.Gigabit;
                m.SelectedPortName = Sim.Port;
                m.LEDDisplayInfo = screens;
                m.DialogResult = DialogResult.Yes;
            }))
                ClickHandler(f, "toolStripButton_QuickScreenConfig_Click");
            var quick = Get<Frm_SmartConfigScreen>(f, "_quickScreenConfig");
            Assert.True(quick.Visible);
            Assert.Same(screens, quick.LEDDisplayInfo);
            Assert.Equal(Sim.Port, f.SelectedPortName);

            // A cloned copy is passed as the file's properties, so Assert.Same shows the advanced
            // window takes that instance and not the main window's.
            var fromFile = (ScanBoardProperty)f.ScanBoardProp.Clone();
            quick.EnterAdvancedConfigMode(true, fromFile, null);
            var advanced = Get<Form_LEDScreenConfig>(f, "_ledScreenConfig");
            Assert.True(advanced.Visible);
            Assert.Same(fromFile, advanced.ScanBoardProp);
            Assert.Equal(Sim.Port, advanced.SelectedPortName);

            // Returning replaces the quick window: the old one is disposed and a new one is stored
            // in _quickScreenConfig.
            advanced.ReturnToQuickConfigMode(fromFile);
            var again = Get<Frm_SmartConfigScreen>(f, "_quickScreenConfig");
            Assert.True(quick.IsDisposed && again.Visible && !advanced.Visible);
            // The main window does not keep the instance that was handed back.
            Assert.NotSame(fromFile, f.ScanBoardProp);
            Assert.Equal(0, Get<int>(f, "_stripBtLockState"));

            // a TV card with one complex display: the TV screen configuration opens for it
            f.HWCardType = NSCardType.TD15;
            f.LEDDisplayInfoList = screens;
            bool tvOpened = false;
            // The TV window is closed inside the callback so the call can return; tvOpened records
            // whether the window got the main window's proxy.
            using (OnModal<Frm_TVScreenConfig>(tv => { tvOpened = tv.ServerProxy == f.Proxy; tv.Close(); }))
                again.EnterAdvancedConfigMode(false, null, null);
            Assert.True(tvOpened);
        });
    }

    /// <summary>
    /// Writes a file under LogInfo in roaming app data, runs the export with its folder dialog
    /// answered through reflection, and reads the copy at the destination.
    /// </summary>
    [Fact]
    public void LogExport_CopiesTheLogTreeIntoTheChosenFolder()
    {
        string src = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NovaLCT 2012", "Config", "LogInfo");
        Directory.CreateDirectory(Path.Combine(src, "Sub"));
        File.WriteAllText(Path.Combine(src, "Sub", "a.log"), "x");
        // A new GUID-named folder on each run, so a copy left by an earlier run cannot satisfy the
        // final assert.
        string dest = Path.Combine(Path.GetTempPath(), "logExport" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dest);
        WithMainWindow(f =>
        {
            using (OnModal<Form>(d =>
            {
                // Walks the whole type chain with DeclaredOnly because GetFields does not return
                // private fields declared on base types; every FolderBrowserDialog field found
                // gets the destination path.
                for (Type t = d.GetType(); t != null; t = t.BaseType)
                    foreach (var field in t.GetFields(Any | System.Reflection.BindingFlags.DeclaredOnly))
                        if (field.GetValue(d) is FolderBrowserDialog dialog) dialog.SelectedPath = dest;
                d.DialogResult = DialogResult.OK;
            }))
                ClickHandler(f, "toolStripMenuItem_logExport_Click");
        });
        // Checked after the window has closed.
        Assert.Equal("x", File.ReadAllText(Path.Combine(dest, "Sub", "a.log")));
    }

    /// <summary>
    /// With IsOpenDHCP set to 1, start-up creates a network-change tracker; its timer appearing
    /// shows that tracking began.
    /// </summary>
    [Fact]
    public void SetDHCP_StartsTrackingWhenTheSettingIsOn()
    {
        SelveTra.Config.Config.SetSetting("IsOpenDHCP", "1");
        try
        {
            WithMainWindow(f =>
            {
                Assert.True(Pump(() => Get<LCT.Utils.Helpers.NetworkInterfaceChangeTracker>(f, "netChangeTracker")?.Timer != null));
                Get<LCT.Utils.Helpers.NetworkInterfaceChangeTracker>(f, "netChangeTracker").StopTracking();
            });
        }
        finally
        {
            // Reset in finally so a failed assert does not leave the setting on for later tests.
            SelveTra.Config.Config.SetSetting("IsOpenDHCP", "0");
        }
    }

    /// <summary>
    /// Folder names are dates. The start-up cleaning must remove the one dated 2000-01-01 and keep
    /// today's.
    /// </summary>
    [Fact]
    public void LogCleaning_DeletesLogFoldersOlderThanFiveDays()
    {
        string old = Path.Combine(Environment.CurrentDirectory, "log", "2000-01-01");
        string recent = Path.Combine(Environment.CurrentDirectory, "log", DateTime.Now.ToString("yyyy-MM-dd"));
        Directory.CreateDirectory(old);
        Directory.CreateDirectory(recent);
        // Pump is used because the cleaning runs on a pool thread after start-up.
        WithMainWindow(f => Assert.True(Pump(() => !Directory.Exists(old))));
        Assert.True(Directory.Exists(recent));
    }

    /// <summary>
    /// Empties the config while the window is open, then checks that closing the window wrote
    /// StartPosition with the location the window had.
    /// </summary>
    [Fact]
    public void Dispose_SavesTheWindowPosition()
    {
        string cfg = ConstValue.CONFIG_FOLDER + "NovaLCTexeconfig.xml";
        Point at = Point.Empty;
        // The old text is kept so it can be written back; a file that did not exist is not
        // recreated.
        string original = File.Exists(cfg) ? File.ReadAllText(cfg) : null;
        WithMainWindow(f =>
        {
            f.Location = new Point(37, 41);
            // Read back from the window because the assert compares with the location it actually
            // took.
            at = f.Location;
            // Written after the move and before the window closes, so a StartPosition element
            // found later can only come from the close.
            File.WriteAllText(cfg, "<AppConfig />");
        });
        XElement pos = XDocument.Load(cfg).Root.Element("StartPosition");
        // Restored before the asserts, so a failing assert does not leave the overwritten file
        // behind.
        if (original != null) File.WriteAllText(cfg, original);
        Assert.Equal(at.X.ToString(), (string)pos.Attribute("X"));
        Assert.Equal(at.Y.ToString(), (string)pos.Attribute("Y"));
    }
}
