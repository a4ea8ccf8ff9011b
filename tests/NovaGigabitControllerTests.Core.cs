/*
 * Drives one FormMain per test through WithMainWindow and reaches its private members by
 * reflection through Call, Get and Raise, while the simulated controller's settings XML decides
 * what the port reads find. SpyOpened catches the first window an action opens by checking the
 * open forms before each UI message is handled. Type feeds characters through the form's key
 * handler, and Listen collects HTTP bodies posted to a local listener so tests can check what the
 * program reported. Several tests put process-wide state back after reading it: CommonGlobal
 * modes, settings, files, timers and the simulated controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Nova.GigabitController;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.MonitorClientManager;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using LCT.Global.Global;
using Xunit;

/// <summary>Part 003, group Core: FormMain's start-up reads, forwarding, caches, tool windows and clean-up.</summary>
public partial class NovaGigabitControllerTests
{
    /// <summary>Runs act and returns the first window of type T that was open meanwhile (Sta's timer closes a modal one).</summary>
    static T SpyOpened<T>(Action act, Action<T> whileOpen = null) where T : Form
    {
        // Mono fires an overdue timer at the first wait of a modal loop: let Sta's closing timer tick on a blank dialog first.
        using (var blank = new Form { ShowInTaskbar = false })
        using (var stop = new System.Windows.Forms.Timer { Interval = 30 })
        {
            // The blank dialog closes on the first tick of its own 30 ms timer, so ShowDialog
            // returns soon and the modal loop's first wait has already happened before act runs.
            stop.Tick += (s, e) => blank.Close();
            stop.Start();
            blank.ShowDialog();
        }
        // The filter is registered only while act runs and is removed in the finally block, even
        // when act throws.
        var spy = new FormSpy<T> { WhileOpen = whileOpen };
        Application.AddMessageFilter(spy);
        try { act(); }
        finally { Application.RemoveMessageFilter(spy); }
        // The fallback to OpenForms covers a modeless window that is still open but was never seen
        // by the filter; null means no T was found either way.
        return spy.Seen ?? Application.OpenForms.OfType<T>().FirstOrDefault();
    }

    /// <summary>Looks for an open T before each message of the UI thread is handled.</summary>
    class FormSpy<T> : IMessageFilter where T : Form
    {
        public T Seen;
        public Action<T> WhileOpen;
        public bool PreFilterMessage(ref Message m)
        {
            // Seen is set only once, and FormMain is skipped. WhileOpen therefore runs once, on
            // the first message after the window appears, while that window is still open.
            // Returning false lets every message be dispatched as usual.
            if (Seen == null && (Seen = Application.OpenForms.OfType<T>().FirstOrDefault(x => !(x is FormMain))) != null) WhileOpen?.Invoke(Seen);
            return false;
        }
    }

    /// <summary>
    /// Each character goes through OnKeyPress in order, so "selftest" arrives as eight separate key
    /// presses, as if typed.
    /// </summary>
    static void Type(FormMain f, string keys)
    {
        foreach (char c in keys) Call(f, "OnKeyPress", new KeyPressEventArgs(c));
    }

    /// <summary>
    /// Walks up from the runtime type to the first type that declares a field named evt, which is
    /// the backing field of a field-like event. It then invokes that delegate directly with args.
    /// With no subscriber the field is null and the invocation throws.
    /// </summary>
    static void Raise(object source, string evt, params object[] args)
    {
        Type t = source.GetType();
        while (t.GetField(evt, Any) == null) t = t.BaseType;
        ((Delegate)t.GetField(evt, Any).GetValue(source)).DynamicInvoke(args);
    }

    [Fact]
    public void InitScanBDProp_FillsTheFactoryDefaults()
    {
        WithMainWindow(f =>
        {
            var prop = new ScanBoardProperty();
            // InitScanBDProp fills the passed object in place, so the same instance is read back.
            Call(f, "InitScanBDProp", prop);
            Assert.Equal(120, prop.Brightness);
            Assert.Equal(ScanType.ScanType_1_8, prop.StandardLedModuleProp.ScanType);
            Assert.Equal(16, prop.ColorMatrix.Length);
        });
    }

    [Fact]
    public void OnlineUpdate_StaysSwitchedOff()
    {
        WithMainWindow(f =>
        {
            // The auto-update item stays hidden, and no upgrade info file appears in the config
            // folder.
            Assert.False(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_AutoUpdate").Available);
            Assert.False(File.Exists(ConstValue.CONFIG_FOLDER + "UpgradeInfo.txt"));
        });
    }

    [Fact]
    public void KeySequences_ShowHiddenFunctionsAndTheEdidWriter()
    {
        WithMainWindow(f =>
        {
            var selfTest = Get<ToolStripButton>(f, "toolStripButton_selfTest");
            Type(f, "selftest");
            Assert.True(selfTest.Available);
            // A sequence with a leading character still ends in "selftest", yet it hides the
            // button, so the key sequences are not matched only on their last characters.
            Type(f, "xselftest");
            Assert.False(selfTest.Available);
            Type(f, "pingboss");
            Assert.True(Get<ToolStripButton>(f, "toolStripButton_selfConfig").Available);
            // With the default login type, the "writeedid" sequence opens no window. It opens only
            // after the login type is set to developer.
            Assert.Null(SpyOpened<Form_WriteEDID>(() => Type(f, "writeedid")));
            Get<UserLoginInfo>(f, "_userLoginInfo").UserLoginType = UserLoginType.UserTypeDeveloper;
            Form_WriteEDID edid = SpyOpened<Form_WriteEDID>(() => Type(f, "writeedid"));
            Assert.Same(f.Proxy, edid.LCTServerProxy);
        });
    }

    [Fact]
    public void ScreenConfig_OpensTheConfigModeDialogForTheControllerPort()
    {
        WithMainWindow(f =>
        {
            // The click waits until the port reads have classified the hardware as Gigabit.
            Assert.True(Pump(() => f.HWCardType == NSCardType.Gigabit)); // from the port reads
            var led = Get<ToolStripButton>(f, "toolStripButton_LED");
            FrmSysConfigMode dialog = SpyOpened<FrmSysConfigMode>(led.PerformClick);
            Assert.Same(f.Proxy, dialog.ServerProxy);
            Assert.Equal(ScreenConfigType.AdvancedScreenConfig, dialog.ScreenConfigType);
        });
    }

    [Fact]
    public void DeviceInfo_ReadsTheReceivingCardFunctionsAndTheSendersWorkMode()
    {
        // Replace changes nothing if the exact register text is not in the settings file, and the
        // mode assert below would then fail.
        string settings = File.ReadAllText(SimulatedController.SettingsFile).Replace("<Register Addr=\"0x08000100\">01</Register>",
            "<Register Addr=\"0x08000100\">03</Register><Register Addr=\"0x020001E0\">01</Register>"); // sender: 2-megapixel, Mode220W
        WithMainWindow(f =>
        {
            Assert.True(Pump(() => f.SelectedPortName == "COM3"));
            Call(f, "DeviceInfoOperate");
            CurWorkMode mode = CommonGlobal.TwoMillionMode;
            // The global mode is read first and reset before any assert, so a failing assert
            // cannot leave Mode220W set for the tests that follow.
            CommonGlobal.TwoMillionMode = CurWorkMode.Mode65W; // DeviceInfoOperate's process-wide mode, back for the other tests
            CommonGlobal.IsSupportTwoMillionSend = false;
            Assert.Equal(CurWorkMode.Mode220W, mode);
            Assert.Equal(Nova.LCT.Ncp.Manager.NcpFileModel.ScanBdShowType.CurNcpFile, Get<Nova.LCT.Ncp.Manager.NcpFileModel.ScanBdShowType>(f, "_curScanBdState"));
        }, settings);
    }

    [Fact]
    public void MonitorSettings_AreForwardedToTheAsyncController()
    {
        WithMainWindow(f =>
        {
            var args = new SendHWConfigEventArgs();
            args.ConfigInfo.SN = "SN-9";
            args.ConfigInfo.MonitoringCardConfig.SmartModuleEnable = true;
            args.ConfigInfo.MonitoringCardConfig.ParameterConfigTable = new List<ParameterMonitoringConfig> { new ParameterMonitoringConfig { Type = 3 } };
            // The handler is the MonitorClient singleton's event delegate, raised with a null
            // sender. Its result is read from the async device proxy's record, keyed by the SN
            // "SN-9".
            Raise(MonitorClient.Instance(), "OnSendHWConfig", null, args);
            var sent = ((LCTServerMessageProxyAsyncDevice)f.Proxy).SentHWConfigs["SN-9"];
            // SmartModuleEnable set to true becomes the SmartModule monitoring type, and the
            // single table entry of Type 3 comes through as ConfigType 3.
            Assert.Equal((byte)Nova.Control.ModuleCabinetControl.Common.DataOfMonitoringModuleType.SmartModule, sent.MonitoringType);
            Assert.Equal(3, sent.ConfigTable.Single().ConfigType);
            var acq = new SendAcquisitionConfigEventArgs();
            acq.ConfigInfo.RetryCount = 4;
            Raise(MonitorClient.Instance(), "OnSendAcquisitionConfig", null, acq);
            // The acquisition args carry no SN, so the record is looked up under the empty key.
            Assert.Equal(4, ((LCTServerMessageProxyAsyncDevice)f.Proxy).SentAcquisitionConfigs[""].RetryCount);
        });
    }

    [Fact]
    public void PortReads_CollectTheScreenBackupAndModulationOfEachPort()
    {
        // Sender A has outputs 0 (two scanners), 1 (one) and 5 (one). Sender B carries only a
        // register.
        string settings = "<Controller Version='1.0.0'><Port Name='COM3'>"
            + "<Sender ModuleID='0x1301' SN='A'><Register Addr='0x02000380'>00 01</Register>" // a splitter module on output 1
            + "<Output Index='0'><Scanner /><Scanner /></Output><Output Index='1'><Scanner /></Output><Output Index='5'><Scanner /></Output></Sender>"
            + "<Sender ModuleID='0x1301' SN='B'><Register Addr='0x0200009D'>A5</Register></Sender></Port></Controller>";
        WithMainWindow(f =>
        {
            Assert.True(Pump(() => f.AllCommPortLedDisplayDic != null && f.AllCommPortLedDisplayDic.ContainsKey("COM3")));
            var display = (ComplexLEDDisplayInfo)f.AllCommPortLedDisplayDic["COM3"].Single();
            // Trace: output 0's two scanners give connect indices 0 and 1, and output 1 gives
            // 0/1/0. Output 5 is not listed, because the model in use has fewer outputs until the
            // six-output model below is loaded.
            Assert.Equal(new[] { "0/0/0", "0/0/1", "0/1/0" }, display.ScanBoardInfoList.Select(r => r.SenderIndex + "/" + r.PortIndex + "/" + r.ConnectIndex));
            // Sender B is recorded as the slave sender, at index 1, of the single redundancy entry
            // for COM3.
            Assert.Equal(1, f.SenderReduInfoDic["COM3"].Single().SlaveSenderIndex);
            Assert.Equal("COM3", f.SelectedPortName);
            Assert.True(Pump(() => f.SenderModulationInfoDic != null && f.SenderModulationInfoDic.ContainsKey("COM3")));
            Assert.Single(f.SenderModulationInfoDic["COM3"]);
            Assert.Contains("COM3", f._notifyList);
            // a model with six outputs: the read walks them all
            TestUtil.WithCardModels("<Card ModelId='0x1301' Name='Gigabit' IsSystemController='true' PortNumber='6' />", () =>
            {
                // The layout is reloaded inside WithCardModels, so the next port read runs while
                // the six-output model is in effect.
                SimulatedController.Instance.LoadXml(settings);
                Assert.True(Pump(() => ((ComplexLEDDisplayInfo)f.AllCommPortLedDisplayDic["COM3"].Single()).ScanBoardInfoList.Any(r => r.PortIndex == 5)));
            });
        }, settings);
    }

    [Fact]
    public void SenderSettings_AreReadIntoThePortsSenderProperty()
    {
        // Register 2 holds 34 12, read low byte first as CompanyID 0x1234. The three bytes of the
        // second register come back as AudioControl 1, DviSelect 2 and HDEnable 3.
        string settings = "<Controller Version='1.0.0'><Port Name='COM3'><Sender ModuleID='0x1301' SN='A'>"
            + "<Register Addr='0x00000002'>34 12</Register><Register Addr='0x02000040'>01 02 03</Register></Sender></Port></Controller>";
        WithMainWindow(f =>
        {
            SenderProperty prop = Get<Dictionary<string, SenderProperty>>(f, "_sysCOMSenderDict")["COM3"];
            // The read is asynchronous. Only HDEnable is waited for, and the other fields are
            // expected to be filled by the same read.
            Assert.True(Pump(() => prop.HDEnable == 3));
            Assert.Equal(0x1301, prop.ModalID);
            Assert.Equal(0x1234, prop.CompanyID);
            Assert.Equal(1, prop.AudioControl);
            Assert.Equal(2, prop.DviSelect);
        }, settings);
    }

    [Fact]
    public void UserDefinedMenu_ListsTheFilesOfTheFolder()
    {
        // The file exists before the window is created, so the menu built at start-up lists it.
        // The entry text drops the extension, and its Tag keeps the path.
        Directory.CreateDirectory(ConstValue.User_Defined);
        string tool = Path.Combine(ConstValue.User_Defined, "MyTool.bat");
        File.WriteAllText(tool, "");
        try
        {
            WithMainWindow(f =>
            {
                var menu = Get<ToolStripMenuItem>(f, "ToolStripMenuItem_Information");
                Assert.True(Pump(() => menu.DropDownItems.Count == 1));
                Assert.Equal("MyTool", menu.DropDownItems[0].Text);
                Assert.EndsWith("MyTool.bat", (string)menu.DropDownItems[0].Tag);
            });
        }
        finally
        {
            // Only the file is removed; the User_Defined folder stays.
            File.Delete(tool);
        }
    }

    /// <summary>Points the setting at a listener on 127.0.0.1 while body runs; body gets a test over the bodies posted so far.</summary>
    static void Listen(string setting, Action<Func<Func<string, bool>, bool>> body)
    {
        // The prefix uses a fixed port, so the tests that call Listen cannot run at the same time.
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:18734/");
        listener.Start();
        var bodies = new List<string>();
        // Each received request re-arms BeginGetContext, so the listener takes any number of
        // posts. Once the listener is closed, EndGetContext throws and the catch ends the chain.
        void Receive(IAsyncResult r)
        {
            try
            {
                HttpListenerContext c = listener.EndGetContext(r);
                // Callbacks run on pool threads, so bodies is locked both here and in the test
                // function.
                using (var reader = new StreamReader(c.Request.InputStream, Encoding.UTF8)) lock (bodies) bodies.Add(reader.ReadToEnd());
                c.Response.Close();
                listener.BeginGetContext(Receive, null);
            }
            catch (Exception) { }
        }
        listener.BeginGetContext(Receive, null);
        SelveTra.Config.Config.SetSetting(setting, "http://127.0.0.1:18734/");
        try
        {
            // The function handed to body waits up to 10 s for any body posted so far that
            // matches; it returns false on timeout.
            body(match => Pump(() => { lock (bodies) return bodies.Any(match); }, 10000));
        }
        finally
        {
            // The setting is cleared before the listener closes, so it does not keep pointing at
            // the port after the test.
            SelveTra.Config.Config.SetSetting(setting, "");
            listener.Close();
        }
    }

    [Fact]
    public void FirstStart_ReportsTheInstallAndTheConnectedControllerAndClearsTheFlag()
    {
        // Mono reads appSettings once per process (RefreshSection does not reload them): the first start runs as its own process.
        string config = Path.Combine(Application.StartupPath, "GigabitController.exe.config");
        XDocument doc = XDocument.Load(config);
        // FirstLaunch is set to true in the exe's config file before the separate process starts,
        // so that process reads it as a first start.
        doc.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == "FirstLaunch").SetAttributeValue("value", "true");
        doc.Save(config);
        Listen("ShenceServerUrl", posted =>
        {
            using (Process program = Process.Start(new ProcessStartInfo("mono", "GigabitController.exe") { WorkingDirectory = Application.StartupPath, UseShellExecute = false }))
            {
                try
                {
                    Assert.True(posted(b => b.Contains("安装")));
                    // The second report must name the connected controller, found through the SN
                    // string it contains.
                    Assert.True(posted(b => b.Contains("连屏") && b.Contains("SIM-0001")));
                }
                finally { program.Kill(); }
            }
        });
        // After the run, the saved config holds FirstLaunch as false, written by the program in
        // the attribute order checked here.
        Assert.Contains("key=\"FirstLaunch\" value=\"false\"", File.ReadAllText(config));
    }

    [Fact]
    public void UnhandledException_ShowsTheErrorNotice()
    {
        WithMainWindow(f =>
        {
            // OnExceptionProcess is called with a null sender. The notice carries the message and
            // the main window's title as the software name, and the main window stays undisposed.
            Form_ErrorNotice notice = SpyOpened<Form_ErrorNotice>(() => Call(f, "OnExceptionProcess", null, new Exception("x"), "boom"));
            Assert.Equal("boom", notice.ExceptionMsg);
            Assert.Equal(f.Text, notice.SoftwareName);
            Assert.True(notice.bAlert);
            Assert.False(f.IsDisposed);
        });
    }

    [Fact]
    public void Click_BringsTheWindowToFront()
    {
        WithMainWindow(f =>
        {
            Call(f, "OnClick", EventArgs.Empty);
            Assert.True(f.Visible);
        });
    }

    [Fact]
    public void ToolWindows_OpenOneAtATimeAndTakeFontAndSwitches()
    {
        WithMainWindow(f =>
        {
            Assert.True(Pump(() => f.HWCardType == NSCardType.Gigabit));
            Get<ToolStripMenuItem>(f, "ToolStripMenuItem_calibration").PerformClick();
            var correction = Get<Frm_CorrectionConfig>(f, "_correctionFrm");
            Assert.True(correction.Visible);
            // Opening the calibration window leaves the correction coefficient bit length at 8.
            Assert.Equal(8, ConstValue.CorrectionCoefsBitLength);
            // Raising the window's switch event copies IsEnable and CorrectionMode into the main
            // window's ScanBoardProp.
            Raise(correction, "CorrectionSwitchChangeEvent", correction, new CorrectionSwitchChangeEventArgs { IsEnable = true, CorrectionMode = 2 });
            Assert.True(f.ScanBoardProp.IsEnableCalibration);
            Assert.Equal(2, f.ScanBoardProp.CorrectionMode);
            var font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 11f);
            f.UpdateFont(font);
            // UpdateFont reaches both the open tool window and the static font of
            // CustomMessageBox.
            Assert.Same(font, correction.Font);
            Assert.Same(font, Nova.Windows.Forms.CustomMessageBox.WindowFont);
            Get<ToolStripMenuItem>(f, "ToolStripMenuItem_brightness").PerformClick();
            // Opening the brightness tool disposes the correction window, and its event field is
            // null afterwards, so no handler remains attached to it.
            Assert.True(correction.IsDisposed);
            Assert.Null(correction.GetType().GetField("CorrectionSwitchChangeEvent", Any).GetValue(correction));
            Assert.True(Get<FrmMain_DisplayAdjustment>(f, "_displayAdjustment").Visible);
            Assert.Equal(0, Get<int>(f, "_stripBtLockState"));
        });
    }

    [Fact]
    public void ServerLoss_CountsDownAndClosesTheToolWindowsThenReconnects()
    {
        WithMainWindow(f =>
        {
            Assert.True(Pump(() => f.HWCardType == NSCardType.Gigabit));
            Get<ToolStripButton>(f, "toolStripButton_correction").PerformClick();
            var correction = Get<Frm_CorrectionConfig>(f, "_correctionFrm");
            ILCTServerBaseProxy lost = f.Proxy;
            try
            {
                SimulatedController.Instance.Stop();
                // Stopping the simulated controller makes the countdown box appear within 3 s,
                // starting at 5 seconds.
                Assert.True(Pump(() => Get<Nova.Windows.Forms.CustomMessageBox>(f, "_countdownForm")?.Visible == true, 3000));
                Assert.Contains("倒计时：5 s", Get<Nova.Windows.Forms.CustomMessageBox>(f, "_countdownForm").Message);
                // Setting _currentCount to 0 skips the rest of the countdown, so the tool windows
                // close at the next tick.
                f.GetType().GetField("_currentCount", Any).SetValue(f, 0);
                Assert.True(Pump(() => correction.IsDisposed, 3000));
                Assert.False(Get<System.Windows.Forms.Timer>(f, "timer_countDown").Enabled);
            }
            finally
            {
                // The controller is restarted in finally, so a failed assert does not leave it
                // stopped for other tests.
                SimulatedController.Instance.Start();
            }
            // the retry timer (first try 7 s after the loss) registers a new proxy with the server
            Assert.True(Pump(() => Connected(f) && f.Proxy != lost, 15000));
            // The countdown timer is stopped by hand after reconnecting.
            Get<System.Windows.Forms.Timer>(f, "timer_countDown").Stop();
            Get<Nova.Windows.Forms.CustomMessageBox>(f, "_countdownForm").Dispose(); // the hidden countdown box is not left to later tests
        });
    }

    [Fact]
    public void ScreenConfigChanges_UpdateThePortCachesAndTheNoScreenPanel()
    {
        WithMainWindow(f =>
        {
            Assert.True(Pump(() => f.HWCardType == NSCardType.Gigabit));
            // OnModal answers the config-mode dialog with COM3 and Yes; the using block limits
            // that answer to this one click.
            using (OnModal<FrmSysConfigMode>(m => { m.SelectedPortName = "COM3"; m.DialogResult = DialogResult.Yes; }))
                Get<ToolStripButton>(f, "toolStripButton_LED").PerformClick();
            Form_LEDScreenConfig config = null;
            Assert.True(Pump(() => (config = Get<Form_LEDScreenConfig>(f, "_ledScreenConfig")) != null));
            var panel = Get<Panel>(f, "panel_noScreenInfo");
            // An empty screen list shows the no-screen panel, and a non-empty list hides it and is
            // stored by reference under the selected port.
            config.ChangeScreenInfo(new List<ILEDDisplayInfo>());
            Assert.True(panel.Visible);
            var screens = new List<ILEDDisplayInfo> { new ComplexLEDDisplayInfo() };
            config.ChangeScreenInfo(screens);
            Assert.False(panel.Visible);
            Assert.Same(screens, f.AllCommPortLedDisplayDic["COM3"]);
            var modulation = new List<SenderModulationInfo> { new SenderModulationInfo() };
            // Modulation, redundancy and the database go through the same path: each is stored by
            // reference under COM3 or in the form's field.
            config.ChangeSenderModulationInfo(modulation);
            Assert.Same(modulation, f.SenderModulationInfoDic["COM3"]);
            var redundancy = new List<SenderRedundancyInfo> { new SenderRedundancyInfo() };
            config.ChangeReduInfo(redundancy);
            Assert.Same(redundancy, f.SenderReduInfoDic["COM3"]);
            var db = new ModuleCabinetDataBase();
            config.ChangeDataBase(db);
            Assert.Same(db, Get<ModuleCabinetDataBase>(f, "_moduleCabinetDB"));
        });
    }

    static void Request(FormMain f, string port, string tag)
    {
        // The delegate is bound to the form's private CompleteRequestDealing, so the result goes
        // through the form's own completion handling. The tag tells it which read finished.
        var done = (Nova.Message.Common.CompletePackageRequestEventHandler)Delegate.CreateDelegate(typeof(Nova.Message.Common.CompletePackageRequestEventHandler), f, "CompleteRequestDealing");
        f.Proxy.SendRequestReadData(new Nova.Message.Common.PackageRequestReadData(port, 0xFE, 0, 0, 0, 0, 0, 0, 1, 100, tag, 2, null, done));
    }

    [Fact]
    public void RequestResults_SetTheModelIdOrReportTheFailure()
    {
        WithMainWindow(f =>
        {
            // The simulated sender's register is changed so that the model ID read on COM3
            // classifies the hardware as a function card.
            Sim.Sender().Set(0, 0x01, 0x14);
            Request(f, "COM3", "ReadControllerModelId");
            Assert.Equal(NSCardType.FunctionCard, f.HWCardType);
            // COM9 has no device, so the read fails. The failure shows a message box and leaves
            // the brightness button disabled.
            var box = SpyOpened<Nova.Windows.Forms.CustomMessageBox>(() => Request(f, "COM9", "ReadControllerModelId"));
            Assert.Equal("读取硬件类型失败，无法判断硬件种类！", box.Message);
            Assert.False(Get<ToolStripButton>(f, "toolStripButton_Brightness").Enabled);
        });
    }

    [Fact]
    public void MessageList_ShowsTheCommunicationMessages()
    {
        WithMainWindow(f =>
        {
            Get<ToolStripMenuItem>(f, "toolStripMenuItem_CommuMessageList").PerformClick();
            Assert.True(Get<Form_CommunicationMessage>(f, "_commuMessageForm").Visible);
        });
    }

    [Fact]
    public void Calculator_NotFoundIsReported()
    {
        WithMainWindow(f =>
        {
            // No calculator is found on the test system, so nothing is added to the list of
            // started processes.
            var box = SpyOpened<Nova.Windows.Forms.CustomMessageBox>(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_caculator").PerformClick);
            Assert.Equal("在系统目录下找不到计算器！", box.Message);
            Assert.Empty(Get<List<System.Diagnostics.Process>>(f, "_myStartProcessList"));
        });
    }

    [Fact]
    public void ProgressDialog_IsShownOnTheUIThreadFromAWorker()
    {
        WithMainWindow(f =>
        {
            // ShowProcessForm runs on a pool thread. Waiting with Pump instead of blocking keeps
            // the UI thread handling messages while the worker waits on it.
            var worker = System.Threading.Tasks.Task.Run(() => Call(f, "ShowProcessForm", "busy", false));
            Assert.True(Pump(() => worker.IsCompleted, 5000)); // Sta's timer closes the modal progress form
            Assert.Null(worker.Exception);
            var progress = Get<QuateRel.UI.Form_ProcessingEx>(f, "_processForm");
            Assert.Equal("busy", progress.ProcessText);
            // CloseProcessForm is also called from a worker and must dispose the form created on
            // the UI thread.
            var closing = System.Threading.Tasks.Task.Run(() => Call(f, "CloseProcessForm"));
            Assert.True(Pump(() => closing.IsCompleted, 5000));
            Assert.True(progress.IsDisposed);
        });
    }

    [Fact]
    public void FaultClick_OpensMonitoringForThatDisplayAndClosesItsWaitBox()
    {
        Listen("MonitorServerUrl", posted => WithOwnDialogs(f =>
        {
            object errors = Get<object>(Get<object>(f, "_uc_MonitorInfo"), "OneErrInfoFrm");
            bool forced = false;
            var guard = new System.Windows.Forms.Timer { Interval = 10000 };
            // If the wait box is still open after 10 s, the guard closes it and sets forced. A
            // hang then fails the assert below instead of timing out the whole test.
            guard.Tick += (s, e) => { guard.Stop(); forced = true; Get<Form>(f, "_processForm").Close(); };
            guard.Start();
            // With default MonitorDisplayType the posted request ends in ",0".
            Raise(errors, "ClickFaultOrAlarmInfoEvent", "Screen1", default(MonitorDisplayType)); // returns when the wait box closes
            guard.Dispose();
            Assert.False(forced);
            Assert.True(Get<Form>(f, "_processForm").IsDisposed);
            Assert.True(posted(b => b.Contains("OpenMonitoring|Screen1,0")));
        }));
    }

    [Fact]
    public void PowerControl_StartsOnceConnected()
    {
        // The function-card window is created within 5 s of connecting, with no click.
        WithMainWindow(f => Assert.True(Pump(() => Get<Frm_FuncCardManagement>(f, "_frmFuncCard") != null, 5000)));
    }

    [Fact]
    public void ProgramUpload_PausesAutoConnectWhileItsWindowIsOpen()
    {
        WithMainWindow(f =>
        {
            var proxy = (Nova.LCT.Message.Client.LCTServerMessageProxy)f.Proxy;
            bool whileOpen = true;
            // The FormClosing hook records IsAutoConnect while the upload window is still open.
            // whileOpen starts true, so the assert also fails if the hook never runs.
            SpyOpened<LoadProgramsForm>(() => Get<ToolStripButton>(f, "toolStripButton_ProgramUpgrade").PerformClick(), form => form.FormClosing += (s, e) => whileOpen = proxy.IsAutoConnect);
            Assert.False(whileOpen);
            Assert.True(proxy.IsAutoConnect);
        });
    }

    [Fact]
    public void ReleaseResources_UnregistersAndSavesTheConfig()
    {
        WithMainWindow(f =>
        {
            DateTime saved = File.GetLastWriteTime(ConstValue.APPLICATION_CONFIG_FILE);
            // The pause makes a new write time differ even on file systems that store times to the
            // second.
            System.Threading.Thread.Sleep(1100);
            Call(f, "FinallyClearResource");
            Assert.False(f.Proxy.IsRegisted);
            // FinallyClearResource unregisters the proxy and rewrites the application config file.
            Assert.True(File.GetLastWriteTime(ConstValue.APPLICATION_CONFIG_FILE) > saved);
        });
    }
}
