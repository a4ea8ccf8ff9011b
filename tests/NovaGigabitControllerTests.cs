/*
 * Supplies the harness the partial test class shares and checks the program's start and its main
 * window. Sta runs each body on its own STA thread with a timer that closes modal windows still
 * left open. WithMainWindow loads the controller layout, opens FormMain on that thread, waits
 * until it is connected, runs the body and closes the window. Get, Call and Pump reach private
 * members and keep the message loop running. The tests cover Main, configuration and password
 * reading, the language and demo menus, reconnects, logins and the device counters, mostly by
 * reading private fields by name, so the field names in FormMain are part of what they check.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Nova.GigabitController;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Xunit;

/// <summary>Part 003: the program's start and its main window, on the stand-in controller.</summary>
public partial class NovaGigabitControllerTests
{
    /// <summary>
    /// Covers instance and static members of any visibility, so Get and Call work on both objects
    /// and types.
    /// </summary>
    static readonly BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    /// <summary>
    /// Looked up by name in FormMain's assembly; if no such type exists this is null and every
    /// later use throws.
    /// </summary>
    static readonly Type ProgramType = typeof(FormMain).Assembly.GetType("Nova.GigabitController.Program");

    /// <summary>
    /// Each main window leaves pool threads behind: the six-hourly log cleaning loop, and on Mono an
    /// Invoke into a closed window never returns. The program opens one window; the tests open dozens.
    /// Mono's pool stops at 200 threads and adds one about every half second, so a late window's
    /// start-up tasks waited past FormMain_Load's 15-second wait. The pool gets room for them all.
    /// </summary>
    static NovaGigabitControllerTests()
    {
        // The maximum is raised first because SetMinThreads returns false and changes nothing when
        // the minimum is above the current maximum.
        ThreadPool.SetMaxThreads(1000, 1000);
        ThreadPool.SetMinThreads(400, 400);
    }

    static T Get<T>(object o, string name)
    {
        // o may be a Type, for static members, in which case the target is null; otherwise o's
        // runtime type is searched.
        Type t = o as Type ?? o.GetType();
        object target = o is Type ? null : o;
        FieldInfo f = t.GetField(name, Any);
        // A field with the name wins over a property. If neither exists, GetProperty returns null
        // and the call throws NullReferenceException, and the cast throws if the value is not a T.
        return (T)(f != null ? f.GetValue(target) : t.GetProperty(name, Any).GetValue(target));
    }

    static object Call(object o, string name, params object[] args)
    {
        Type t = o as Type ?? o.GetType();
        // GetMethod by name alone throws AmbiguousMatchException for an overloaded method, and
        // exceptions from the method arrive wrapped in TargetInvocationException.
        return t.GetMethod(name, Any).Invoke(o is Type ? null : o, args);
    }

    /// <summary>
    /// Spins the message loop every 10 ms until done holds or ms pass, then returns done's value
    /// once more, so a condition met at the last moment still counts. With the default 20000 ms, a
    /// condition that never holds costs about 20 s.
    /// </summary>
    static bool Pump(Func<bool> done, int ms = 20000)
    {
        var sw = Stopwatch.StartNew();
        while (!done() && sw.ElapsedMilliseconds < ms)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return done();
    }

    /// <summary>
    /// Connected requires all three: a proxy, the proxy's registered flag, and the window's own
    /// _isConnectServer flag.
    /// </summary>
    static bool Connected(FormMain f) => f.Proxy != null && f.Proxy.IsRegisted && Get<bool>(f, "_isConnectServer");

    /// <summary>Runs body on an STA thread; a timer closes any modal window the program opens once it was open a whole tick, so a test's own answer comes first.</summary>
    static void Sta(Action body)
    {
        Exception error = null;
        var thread = new Thread(() =>
        {
            // Created inside the thread, so its ticks run on this thread's message loop while the
            // body pumps or waits in a modal loop.
            var closer = new System.Windows.Forms.Timer { Interval = 500 };
            var seen = new System.Collections.Generic.HashSet<Form>();
            closer.Tick += (s, e) =>
            {
                // A form is closed on the second tick that sees it, because seen.Add succeeds only
                // the first time; this gives a test's own watcher at least one full 500 ms
                // interval to answer. ToList takes a copy because closing forms changes OpenForms.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(x => x.Modal && !(x is FormMain) && !seen.Add(x)).ToList()) form.Close();
            };
            closer.Start();
            try { body(); }
            catch (Exception e) { error = e; }
            closer.Dispose();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        // Waits two minutes at most; after a timeout the UI thread itself keeps running.
        Assert.True(thread.Join(120000), "UI thread timed out");
        // The original exception, with its stack trace, stays reachable as InnerException.
        if (error != null) throw new Exception("on the UI thread", error);
    }

    /// <summary>Opens the main window on the stand-in controller (settings text or the shipped file), runs body, closes it.</summary>
    static void WithMainWindow(Action<FormMain> body, string settings = null)
    {
        // The layout is loaded before the UI thread starts, so the window connects to it.
        if (settings == null) SimulatedController.Instance.Load();
        else SimulatedController.Instance.LoadXml(settings);
        Sta(() =>
        {
            using (var f = new FormMain())
            {
                f.Show();
                // The body runs only once the window is connected, waiting up to Pump's default 20
                // s.
                Assert.True(Pump(() => Connected(f)), "main window did not connect");
                // One more pass, so messages posted while connecting are handled before the body
                // runs.
                Application.DoEvents();
                try { body(f); }
                finally { f.Close(); } // a failed test leaves no window whose proxy the next layout reaches
            }
        });
    }

    /// <summary>
    /// Builds one Port element holding a sender with the given module id, a serial made from the
    /// port, and one output at index 0. Sender("COM3", "0x1301") gives Port Name='COM3' with
    /// SN='SN-COM3'.
    /// </summary>
    static string Sender(string port, string moduleId) =>
        "<Port Name='" + port + "'><Sender ModuleID='" + moduleId + "' SN='SN-" + port + "'><Output Index='0' /></Sender></Port>";

    /// <summary>
    /// Runs Main on an STA thread; a pool timer closes the main window once it is connected, and
    /// that ends Main.
    /// </summary>
    [Fact]
    public void Main_RunsOneElevatedCopyWithItsMainWindow()
    {
        SimulatedController.Instance.Load();
        bool sawConnected = false;
        var watcher = new System.Threading.Timer(_ =>
        {
            FormMain f = Application.OpenForms.OfType<FormMain>().FirstOrDefault();
            // IsHandleCreated is required because BeginInvoke throws on a control without a
            // handle.
            if (f != null && f.IsHandleCreated && Connected(f))
            {
                sawConnected = true;
                // This callback runs on a pool thread, so the close is posted to the window's own
                // thread.
                f.BeginInvoke(new Action(f.Close));
            }
        }, null, 1000, 500);
        Sta(() => ProgramType.GetMethod("Main", Any).Invoke(null, null));
        // If the window never connects, Main does not return and Sta's two-minute join fails the
        // test.
        watcher.Dispose();
        Assert.True(sawConnected);
    }

    [Fact]
    public void ReadConfigFile_ReadsTheLanguageOfTheProgramConfig()
    {
        // Static method reached through the type; it fills _hsLangTable and sets the message box's
        // language file.
        Call(ProgramType, "ReadConfigFile");
        Hashtable table = Get<Hashtable>(ProgramType, "_hsLangTable");
        Assert.Equal("程序已经启动！", table["ProgramHasStart"]);
        Assert.EndsWith(@"Lang\zh-CN\FormMain.zh-CN.resources", Nova.Windows.Forms.CustomMessageBox.LangFileName);
    }

    [Fact]
    public void NetFwAddApps_LogsThatTheFirewallIsNotThere()
    {
        // The path does not exist; the test expects the line the method logs when adding the
        // firewall rule fails.
        Call(ProgramType, "NetFwAddApps", "NovaLCT", "/tmp/none.exe");
        string log = Path.Combine(Application.StartupPath, "LctLog", "Log", "Log", DateTime.Now.ToString("yyyyMMdd") + ".log");
        Assert.Contains("NetFwAddApps >> 添加防火墙异常", File.ReadAllText(log));
    }

    [Fact]
    public void RunningInstance_FindsNoOtherCopyOnMono()
    {
        // Null means no other process is taken for a running copy of this one.
        Assert.Null(Call(ProgramType, "RunningInstance", Process.GetCurrentProcess()));
    }

    [Fact]
    public void Load_RunsTheStartUp()
    {
        WithMainWindow(f =>
        {
            Assert.True(f.KeyPreview);
            // During Load the monitor info control must be placed inside the group box.
            Assert.Same(Get<GroupBox>(f, "groupBox_MonitorInfo"), Get<Control>(f, "_uc_MonitorInfo").Parent);
        });
    }

    [Fact]
    public void Load_StartsTheMonitorClientAndRegistersTheProxy()
    {
        WithMainWindow(f =>
        {
            Assert.IsType<LCTServerMessageProxyAsyncDevice>(f.Proxy);
            // Creating the message proxy goes with the synchronous system type in Global.
            Assert.Equal(SelveTra.SystemType.Synchronous, QuateRel.Global.G_SystemType);
            // Waited for because the monitor client is set up after Load returns.
            Assert.True(Pump(() => Nova.LCT.GigabitSystem.MonitorClientManager.MonitorClient.Instance().ApplicationPath == Application.StartupPath));
        });
    }

    [Fact]
    public void Load_ReadsTheConfigFilesAndSetsReceivingCardDefaults()
    {
        WithMainWindow(f =>
        {
            Assert.Equal("zh-CN", Get<ProgramConfig>(f, "_programConfig").LastLangExtern);
            Assert.Equal("zh-CN", ConstValue.LangType);
            // no receiving-card file in config\: the factory defaults of InitScanBDProp
            Assert.True(Pump(() => f.ScanBoardProp != null && f.ScanBoardProp.GroupSwapInfo[1] == 1));
            Assert.Equal(28, f.ScanBoardProp.GammaValue);
            Assert.Equal(ChipType.Chip_CommonBase, f.ScanBoardProp.StandardLedModuleProp.DriverChipType);
            Assert.Equal(32, f.ScanBoardProp.Width);
            Assert.Equal(16, f.ScanBoardProp.Height);
        });
    }

    [Fact]
    public void HardwareInfoMissing_ReportedOnTheWindowsThreadOnceTheLoadHasWaited()
    {
        // Moved aside so start-up finds no hardware file, and moved back in finally.
        string hw = Path.Combine(Application.StartupPath, "config", "HardwareInfo.xml");
        int shownOn = 0;
        // the box is answered where it opens, as the user would
        var spy = new FormSpy<Nova.Windows.Forms.CustomMessageBox> { WhileOpen = box => { shownOn = Thread.CurrentThread.ManagedThreadId; box.BeginInvoke((Action)box.Close); } };
        File.Move(hw, hw + ".off");
        // Added before the window opens so the box is caught as soon as it appears, and removed in
        // finally so later tests are not affected.
        Application.AddMessageFilter(spy);
        try
        {
            // Passes only if the box opened on the window's own thread within 5 s; shownOn starts
            // at 0, which no managed thread id equals.
            WithMainWindow(f => Assert.True(Pump(() => shownOn == Thread.CurrentThread.ManagedThreadId, 5000)));
        }
        finally
        {
            Application.RemoveMessageFilter(spy);
            File.Move(hw + ".off", hw);
        }
    }

    [Fact]
    public void Password_ConfigTextFileComesBeforeTheDefaultFile()
    {
        string txt = ConstValue.CONFIG_FOLDER + "PassWord.txt";
        // Written with a trailing newline that the assert expects to be gone from the password
        // that is read.
        File.WriteAllText(txt, "abc123\n");
        try
        {
            WithMainWindow(f =>
            {
                Assert.Equal("abc123", Get<string>(f, "ADVANCED_USER_PW"));
                XDocument created = XDocument.Load(Path.Combine(Application.StartupPath, "Resource", "PassWord.xml"));
                // The XML password file is still written with 666 as its root element's value,
                // even though the text file wins.
                Assert.Equal("666", created.Root.Element("超级密码").Value);
            });
        }
        finally
        {
            File.Delete(txt);
        }
    }

    [Fact]
    public void LanguageMenu_ListsTheLangFolders()
    {
        WithMainWindow(f =>
        {
            var items = Get<ToolStripMenuItem>(f, "ToolStripMenuItem_language").DropDownItems.Cast<ToolStripMenuItem>().ToList();
            // Sorted with ordinal comparison, so the expected order does not depend on the current
            // culture.
            Assert.Equal(new[] { "en", "zh-CN" }, items.Select(i => (string)i.Tag).OrderBy(t => t, StringComparer.Ordinal));
            Assert.True(items.Single(i => (string)i.Tag == "zh-CN").Checked);
        });
    }

    [Fact]
    public void Title_ShowsNameAndVersionFromCopyRight()
    {
        WithMainWindow(f => Assert.Equal("GigabitController 1.0.0", f.Text));
    }

    [Fact]
    public void Reregister_BuildsANewProxyAndShowsTheServerVersion()
    {
        // The version 2.5 set here is what the status text below must show.
        string settings = "<Controller Version='2.5'>" + Sender("COM3", "0x1301") + "</Controller>";
        WithMainWindow(f =>
        {
            var status = Get<ToolStripStatusLabel>(f, "toolStripStatusLabel_ServerStatus");
            // status.Text serves as the failure message, so a mismatch shows what was actually
            // displayed.
            Assert.True(Pump(() => status.Text == "连接到底层服务,服务版本:2.5", 5000), status.Text);
            ILCTServerBaseProxy first = f.Proxy;
            // Calls the timer callback directly with a null state; it must build a new registered
            // proxy and leave the old one unregistered.
            Call(f, "TimerRegisterToServerCallBack", new object[] { null });
            Assert.NotSame(first, f.Proxy);
            Assert.True(Connected(f));
            Assert.False(first.IsRegisted);
        }, settings);
    }

    [Fact]
    public void AsynchronousSystem_InitializesANetProxy()
    {
        WithMainWindow(f =>
        {
            // Calling the initializer with the asynchronous type must swap in the net proxy and
            // change Global's system type.
            Call(f, "InitalizeServerProxy", SelveTra.SystemType.Asynchronouss);
            Assert.IsType<LCTServerNetProxy>(f.Proxy);
            Assert.Equal(SelveTra.SystemType.Asynchronouss, QuateRel.Global.G_SystemType);
        });
    }

    [Fact]
    public void DeviceCounters_FollowTheLayoutTheServerLoadsAgain()
    {
        WithMainWindow(f =>
        {
            Assert.Equal("1", Get<Label>(f, "label_ControlSystemCount").Text);
            // Loaded while the window is open, with no reconnect click: the two 0x1301 senders
            // must be counted as control systems and the 0x1401 sender as another device.
            SimulatedController.Instance.LoadXml("<Controller Version='1.0.0'>" + Sender("COM3", "0x1301") + Sender("COM4", "0x1301") + Sender("COM5", "0x1401") + "</Controller>");
            Assert.Equal(3, f.Proxy.EquipmentTable.Count);
            Assert.Equal("2", Get<Label>(f, "label_ControlSystemCount").Text);
            Assert.Equal("1", Get<Label>(f, "label_OtherDeviceCount").Text);
        }, "<Controller Version='1.0.0'>" + Sender("COM3", "0x1301") + "</Controller>");
    }

    [Fact]
    public void ConnectionPanel_ShowsTheLocalSystem()
    {
        WithMainWindow(f =>
        {
            Assert.True(Get<Panel>(f, "panel_Syn").Visible);
            Assert.False(Get<Panel>(f, "panel_Asyn").Visible);
            Assert.Equal("本地系统连接信息", Get<GroupBox>(f, "groupBox_connectInfo").Text);
            Assert.Equal("本地系统", Get<Label>(f, "label_sysTpey").Text);
            Assert.Equal("进入演示模式", Get<ToolStripMenuItem>(f, "ToolStripMenuItem_enterDemo").Text);
        });
    }

    [Fact]
    public void DemoMode_EnterAndLeaveThroughTheMenu()
    {
        WithMainWindow(f =>
        {
            var demo = Get<ToolStripMenuItem>(f, "ToolStripMenuItem_enterDemo");
            // The first click swaps in the demo proxy and marks the title; the second puts the
            // message proxy and the plain title back.
            demo.PerformClick();
            Assert.IsType<LCTServerProxyTest>(f.Proxy);
            Assert.True(f.Proxy.IsRegisted);
            Assert.Equal("退出演示模式", demo.Text);
            Assert.Equal("GigabitController 1.0.0--演示模式", f.Text);
            demo.PerformClick();
            Assert.IsType<LCTServerMessageProxyAsyncDevice>(f.Proxy);
            Assert.Equal("进入演示模式", demo.Text);
            Assert.Equal("GigabitController 1.0.0", f.Text);
        });
    }

    [Fact]
    public void AfterAdvancedLogin_LanguageAndDemoModeKeepTheLocalSystem()
    {
        WithMainWindow(f =>
        {
            // The login dialog is modal, so the click returns only after Answer's timer has typed
            // 666 and pressed OK.
            Answer<Nova.LCT.GigabitSystem.UI.Frm_UserLogin>("666", Get<ToolStripMenuItem>(f, "ToolStripMenuItem_AdvanceLogin").PerformClick);
            // Reapplies the current language files; after an advanced login this must leave
            // panel_Syn visible.
            f.UpdateLanguage(Get<string>(f, "_frmMainLangFile"), Get<string>(f, "_protocalLangFile"));
            Assert.True(Get<Panel>(f, "panel_Syn").Visible);
            var demo = Get<ToolStripMenuItem>(f, "ToolStripMenuItem_enterDemo");
            demo.PerformClick();
            demo.PerformClick();
            Assert.IsType<LCTServerMessageProxyAsyncDevice>(f.Proxy);
            Assert.True(f.Proxy.IsRegisted);
        });
    }

    /// <summary>While body runs, a timer types text into the first open dialog of type TDialog and presses its OK.</summary>
    static void Answer<TDialog>(string text, Action body) where TDialog : Form
    {
        // Ticks every 200 ms on the calling UI thread, and keep ticking inside the modal loop that
        // the body opens.
        var typer = new System.Windows.Forms.Timer { Interval = 200 };
        typer.Tick += (s, e) =>
        {
            Form dialog = Application.OpenForms.OfType<TDialog>().FirstOrDefault();
            if (dialog == null) return;
            // Stopped before acting, so the answer is given only once, even if the dialog stays
            // open after a wrong password.
            typer.Stop();
            // Only the dialog's direct child controls are searched: the first TextBox and the
            // button labelled OK.
            dialog.Controls.OfType<TextBox>().First().Text = text;
            dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
        };
        typer.Start();
        body();
        // If no dialog appeared, the timer is disposed without ever acting.
        typer.Dispose();
    }

    [Fact]
    public void LanguageItem_RelabelsTheWindow()
    {
        WithMainWindow(f =>
        {
            var language = Get<ToolStripMenuItem>(f, "ToolStripMenuItem_language");
            ToolStripMenuItem Item(string tag) => language.DropDownItems.Cast<ToolStripMenuItem>().Single(i => (string)i.Tag == tag);
            Item("en").PerformClick();
            // English labels on both the menu and a group box show that the relabelling reached
            // the menus and the form's controls.
            Assert.Equal("&Language", language.Text);
            Assert.Equal("Local system connection", Get<GroupBox>(f, "groupBox_connectInfo").Text);
            Assert.True(Item("en").Checked);
            Item("zh-CN").PerformClick();
            Assert.Equal("语言(&L)", language.Text);
            // Switching back also resets the global language type.
            Assert.Equal("zh-CN", ConstValue.LangType);
        });
    }

    [Fact]
    public void Reconnect_ShowsTheEquipmentTheControllerHasNow()
    {
        WithMainWindow(f =>
        {
            Assert.Equal("1", Get<Label>(f, "label_ControlSystemCount").Text);
            SimulatedController.Instance.LoadXml("<Controller Version='1.0.0'>" + Sender("COM3", "0x1301") + Sender("COM4", "0x1301") + "</Controller>");
            // The counter changes only after the reconnect has finished, hence the Pump.
            Get<ToolStripMenuItem>(f, "toolStripMenuItem_Reconnect").PerformClick();
            Assert.True(Pump(() => Get<Label>(f, "label_ControlSystemCount").Text == "2"));
        });
    }

    [Fact]
    public void AdvancedLogin_TakesTheStoredPasswordAndLogoutUndoesIt()
    {
        WithMainWindow(f =>
        {
            var login = Get<ToolStripMenuItem>(f, "ToolStripMenuItem_AdvanceLogin");
            // A wrong password leaves the default user in place.
            Answer<Nova.LCT.GigabitSystem.UI.Frm_UserLogin>("wrong", login.PerformClick);
            Assert.Equal(UserLoginType.UserLogin_Default, Get<UserLoginInfo>(f, "_userLoginInfo").UserLoginType);
            Answer<Nova.LCT.GigabitSystem.UI.Frm_UserLogin>("666", login.PerformClick);
            Assert.Equal(UserLoginType.Advanced, Get<UserLoginInfo>(f, "_userLoginInfo").UserLoginType);
            Assert.True(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_AdvanceLogout").Available);
            // The update dialog's first text box takes the new password, which ADVANCED_USER_PW
            // must then hold.
            Answer<Nova.LCT.GigabitSystem.UI.Frm_UserPwdUpdate>("777", Get<ToolStripMenuItem>(f, "ToolStripMenuItem_UpdatePassWord").PerformClick);
            Assert.Equal("777", Get<string>(f, "ADVANCED_USER_PW"));
        });
    }

    [Fact]
    public void PingDrLogin_StandsOnlyWhenTheSelectedPortsSendingCardAnswers()
    {
        WithOwnDialogs(f =>
        {
            Action login = Get<ToolStripMenuItem>(f, "ToolStripMenuItem_PingDrLogin").PerformClick;
            bool refused = false;
            SimulatedController.Instance.LoadXml("<Controller Version='1.0.0' />"); // the sending card is gone
            // A refused OK leaves DialogResult at None with the dialog still open, so the callback
            // closes the dialog itself.
            Dialog<Nova.LCT.GigabitSystem.UI.Form_PingDrLogin>(d => { Press(d, "OK"); refused = d.DialogResult == DialogResult.None; d.Close(); }, login);
            Assert.True(refused);
            Assert.Equal(UserLoginType.UserLogin_Default, Get<UserLoginInfo>(f, "_userLoginInfo").UserLoginType);
            // Reloading the default layout brings the sending card back, so the second OK logs in
            // as Development.
            SimulatedController.Instance.Load();
            Dialog<Nova.LCT.GigabitSystem.UI.Form_PingDrLogin>(d => Press(d, "OK"), login);
            Assert.Equal(UserLoginType.Development, Get<UserLoginInfo>(f, "_userLoginInfo").UserLoginType);
        });
    }

    [Fact]
    public void Logout_ReturnsToTheDefaultUser()
    {
        WithMainWindow(f =>
        {
            Answer<Nova.LCT.GigabitSystem.UI.Frm_UserLogin>("666", Get<ToolStripMenuItem>(f, "ToolStripMenuItem_AdvanceLogin").PerformClick);
            // Logging out must hide the logout item and show the login item again.
            Get<ToolStripMenuItem>(f, "ToolStripMenuItem_AdvanceLogout").PerformClick();
            Assert.Equal(UserLoginType.UserLogin_Default, Get<UserLoginInfo>(f, "_userLoginInfo").UserLoginType);
            Assert.False(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_AdvanceLogout").Available);
            Assert.True(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_AdvanceLogin").Available);
        });
    }
}
