/*
 * Tests voltage detection, black-field tuning and SMS error notices against the simulated
 * controller on Sim.Port. Voltage builds a VoltageDetectionContext bound to that port. BlackField
 * seeds a card with a parameter block, a red value and a matching table record. The menu tests
 * open the real dialogs from the main window and inspect the context each one receives. Opened
 * watches for a dialog from a second thread while the click runs. WithSetting and SmsPosted change
 * a config key only for the length of one call and then put back its old value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nova.GigabitController;
using Nova.GigabitController.Bll;
using Nova.GigabitController.Mode;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using Xunit;

/// <summary>Part 003: voltage detection and black field (Bll/VoltageDetectionContext.cs), SMS notify (NotifySystem.cs).</summary>
public partial class NovaGigabitControllerTests
{
    /// <summary>
    /// Table records are 16 bytes each, so record 3 starts at Table + 48 (3 × 16).
    /// </summary>
    const uint Block = 0x0200013A, Table = 0x03000800;
    // one = 0x1234, flag 0x55, four = 0x5678, five = 0x9ABC
    static readonly byte[] FieldBlock = { 0x34, 0x12, 0, 0, 0, 0, 0, 0x55, 0x78, 0x56, 0xBC, 0x9A, 0, 0, 0, 0 };

    /// <summary>A context on the shipped controller (COM3: cards 0 and 1 on output 0, one card on output 1).</summary>
    static VoltageDetectionContext Voltage() => new VoltageDetectionContext { ServerProxy = Sim.Connect(), SelectedPortName = Sim.Port };

    /// <summary>Black-field bytes in the linked card: the block, red at 0x2A, the block again as record 3 of the table.</summary>
    static void BlackField(SimCard card)
    {
        card.Set(Block, FieldBlock);
        // The two bytes at 0x2A hold the second value as a little-endian 16-bit number, 0x2211.
        card.Set(0x0200002A, 0x11, 0x22);
        card.Set(Table + 48, FieldBlock);
    }

    static void WithSetting(string key, string value, Action body)
    {
        // The old value is restored in finally, so a failing assert does not leave the setting
        // changed for later tests.
        string old = SelveTra.Config.Config.GetSetting(key);
        SelveTra.Config.Config.SetSetting(key, value);
        try { body(); }
        finally { SelveTra.Config.Config.SetSetting(key, old); }
    }

    /// <summary>The dialog of type TDialog that clicking item shows (seen by a watching thread while it is open).</summary>
    static TDialog Opened<TDialog>(ToolStripItem item) where TDialog : Form
    {
        TDialog seen = null;
        bool done = false;
        // The click runs on this thread while the dialog is open, so a second thread polls
        // OpenForms every millisecond to catch the dialog.
        var watch = new System.Threading.Thread(() =>
        {
            for (; !done && seen == null; System.Threading.Thread.Sleep(1))
            {
                // The open-forms collection can change while it is being enumerated; that
                // exception is ignored and the poll tries again.
                try { seen = Application.OpenForms.OfType<TDialog>().FirstOrDefault(); }
                catch (InvalidOperationException) { }
            }
        });
        watch.Start();
        item.PerformClick();
        // The done flag ends the poll once the click returns, so Join does not hang when no dialog
        // of that type appeared. In that case the method returns null.
        done = true;
        watch.Join();
        return seen;
    }

    [Fact]
    public void VoltageMenu_HandsItsDialogAContextThatListsOnlyControllers()
    {
        // The settings define two senders, COM3 and COM5. The context's port list keeps only COM3.
        string settings = "<Controller Version='1.0.0'>" + Sender("COM3", "0x1301") + Sender("COM5", "0x1401") + "</Controller>";
        WithSetting("DynamicHidingUI_ShowSolutionFile", "1", () => WithMainWindow(f =>
        {
            f.SelectedPortName = "COM3";
            var dialog = Opened<Frm_VoltageDetectionSet>(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_VoltageDetection"));
            Assert.Same(f.Proxy, dialog.Context.ServerProxy);
            Assert.Equal("COM3", dialog.Context.SelectedPortName);
            Assert.Equal(new[] { "COM3" }, dialog.Context.GetPortNames());
        }, settings));
    }

    [Fact]
    public void IsSupport_FollowsTheVoltageBitOfTheLinkedCard()
    {
        var ctx = Voltage();
        Assert.False(ctx.IsSupport());
        // The answer follows bit 0x20 at 0x08000100 of card (0, 0). Naming a port that does not
        // exist, COM9, gives false.
        Sim.Scanner(0, 0).Set(0x08000100, 0x20);
        Assert.True(ctx.IsSupport());
        ctx.SelectedPortName = "COM9";
        Assert.False(ctx.IsSupport());
    }

    [Fact]
    public void VoltageSwitch_ReadsTheLinkedCardAndBroadcastsBit4()
    {
        var ctx = Voltage();
        Sim.Scanner(0, 0).Set(0x020001FF, 0x03);
        // The voltage tests call IsSupport before reading or writing through the context.
        ctx.IsSupport();
        Assert.Equal(0x03, ctx.GetVoltageSwitch());
        // Turning the switch on ORs bit 4 (0x10) into the value read, 0x03 | 0x10 = 0x13. That
        // byte reaches card (1, 0), and turning it off writes 0x03 again.
        Assert.True(ctx.SetVoltageSwitch(true));
        Assert.Equal(0x13, Sim.Scanner(1, 0).Get(0x020001FF, 1)[0]);
        Assert.Equal(0x13, ctx.GetVoltageSwitch());
        Assert.True(ctx.SetVoltageSwitch(false));
        Assert.Equal(0x03, Sim.Scanner(0, 1).Get(0x020001FF, 1)[0]);
    }

    [Fact]
    public void VoltageThreshold_InTenthsWithAValidBit_CappedAt127()
    {
        var ctx = Voltage();
        ctx.IsSupport();
        // 4.5 becomes 45 tenths (0x2D), and the valid bit 0x80 is added, so 0xAD is written.
        // Reading back strips the bit and gives 45.
        Assert.True(ctx.SetVoltageThreshold(4.5m));
        Assert.Equal(0xAD, Sim.Scanner(1, 0).Get(0x020001D2, 1)[0]);
        Assert.Equal(45, ctx.GetVoltageThreshold());
        // 20 would be 200 tenths, which is capped at 127.
        ctx.SetVoltageThreshold(20m);
        Assert.Equal(127, ctx.GetVoltageThreshold());
        // Without the 0x80 bit the stored value reads as 0, even though the lower bits hold 45.
        Sim.Scanner(0, 0).Set(0x020001D2, 0x2D);
        Assert.Equal(0, ctx.GetVoltageThreshold());
    }

    [Fact]
    public void BlackFieldMenu_ContextReadsTheParametersOfTheLinkedCard()
    {
        WithSetting("DynamicHidingUI_ShowPanelTesting", "1", () => WithMainWindow(f =>
        {
            f.SelectedPortName = Sim.Port;
            BlackField(Sim.Scanner(0, 0));
            var ctx = Opened<Frm_BlackFieldDebug>(Get<ToolStripMenuItem>(f, "ToolStripMenuItem_BlackField")).Context;
            Assert.True(ctx.GetBlackFieldParameter(out BlackFieldInfo info));
            // The values are the block's first 16-bit value, the red value from 0x2A, a flag read
            // as true for the 0x55 byte, and the fourth and fifth 16-bit values.
            Assert.Equal(new object[] { 0x1234, 0x2211, true, 0x5678, 0x9ABC }, new object[] { (int)info.OneValue, (int)info.TwoValue, info.ThreeValue, (int)info.FourValue, (int)info.FiveValue });
            // The fine bytes are three bytes from offset 8 of the block: the fourth value's two
            // bytes and the low byte of the fifth.
            Assert.Equal(new byte[] { 0x78, 0x56, 0xBC }, ctx.GetBlackFieldFine());
            // Zeroing the first byte of table record 3 makes it differ from the block, and the
            // read then fails.
            Sim.Scanner(0, 0).Set(Table + 48, 0);
            Assert.False(ctx.GetBlackFieldParameter(out info));
        }));
    }

    [Fact]
    public void SetBlackFieldParameter_WritesBlockAndTableRecord_StepsFourAndFiveKeepApart()
    {
        var ctx = Voltage();
        BlackField(Sim.Scanner(0, 0));
        Assert.True(ctx.GetBlackFieldParameter(out BlackFieldInfo info));
        info.OneValue = 0x0102;
        info.TwoValue = 0x0304;
        info.FourValue = 0x1111;
        info.FiveValue = 0x2222;
        // The steps are applied one at a time. Each rewrites the block and table record with the
        // values changed so far, and step two goes to 0x2A.
        foreach (BlackFieldStep step in new[] { BlackFieldStep.StepOne, BlackFieldStep.StepTwo, BlackFieldStep.StepFour, BlackFieldStep.StepFive })
        {
            Assert.True(ctx.SetBlackFieldParameter(info, step));
        }
        byte[] expected = { 0x02, 0x01, 0, 0, 0, 0, 0, 0x55, 0x11, 0x11, 0x22, 0x22, 0, 0, 0, 0 };
        Assert.Equal(expected, Sim.Scanner(1, 0).Get(Block, 16));
        // The same 16 bytes appear in the block on card (1, 0) and in table record 3 on card (0,
        // 0).
        Assert.Equal(expected, Sim.Scanner(0, 0).Get(Table + 48, 16));
        Assert.Equal(new byte[] { 0x04, 0x03 }, Sim.Scanner(0, 1).Get(0x0200002A, 2));
        Assert.True(ctx.GetBlackFieldParameter(out info));
        // The fourth and fifth values read back separately, so neither step overwrote the other.
        Assert.Equal(new[] { 0x1111, 0x2222 }, new int[] { info.FourValue, info.FiveValue });
    }

    [Fact]
    public void SolidBlackField_BroadcastsTheSaveAndWaitsForTheCard()
    {
        var ctx = Voltage();
        // The card's 0xFF at 0x02000200 is cleared to 0 by the save, which the test takes as the
        // card having answered.
        Sim.Scanner(1, 0).Set(0x02000200, 0xFF);
        ctx.IsSupport();
        Assert.True(ctx.SolidBlackField());
        Assert.Equal(0, Sim.Scanner(1, 0).Get(0x02000200, 1)[0]);
    }

    [Fact]
    public void BlackFieldPreset_SavedLoadedAndReplayedWithSetBlackFieldALL()
    {
        var ctx = Voltage();
        BlackField(Sim.Scanner(0, 0));
        Assert.True(ctx.GetBlackFieldParameter(out BlackFieldInfo info));
        string file = Path.GetTempFileName();
        try
        {
            Assert.True(ctx.SaveCustomConfig(file, info));
            Assert.True(ctx.LoadCustomConfig(file, out BlackFieldInfo loaded));
            Assert.Equal(0x9ABC, loaded.FiveValue);
            // A fresh context replays the loaded preset in one call, writing the table record, the
            // block and the red value again.
            Assert.True(Voltage().SetBlackFieldALL(loaded));
            Assert.Equal(FieldBlock, Sim.Scanner(1, 0).Get(Table + 48, 16));
            Assert.Equal(FieldBlock, Sim.Scanner(0, 1).Get(Block, 16));
            Assert.Equal(new byte[] { 0x11, 0x22 }, Sim.Scanner(0, 0).Get(0x0200002A, 2));
            // A file whose root element is not the expected one fails to load.
            File.WriteAllText(file, "<Other />");
            Assert.False(ctx.LoadCustomConfig(file, out loaded));
        }
        finally { File.Delete(file); }
    }

    /// <summary>Runs call with SmsServerUrl on a local listener; the body posted, or null.</summary>
    static string SmsPosted(Action call)
    {
        var listener = new HttpListener();
        // The port is picked at random from 20000 up to 40000 to avoid clashing with another
        // listener.
        int port = new Random().Next(20000, 40000);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        string body = null;
        // The listener task serves one request and keeps its body. The 500 ms wait limits how long
        // a send that posts nothing can hold the test; in that case body stays null.
        Task serve = Task.Run(() =>
        {
            HttpListenerContext c = listener.GetContext();
            body = new StreamReader(c.Request.InputStream).ReadToEnd();
            c.Response.Close();
        });
        try { WithSetting("SmsServerUrl", $"http://127.0.0.1:{port}/", call); serve.Wait(500); }
        catch (AggregateException) { }
        finally { listener.Stop(); }
        return body;
    }

    [Fact]
    public void SendErrorNotify_PostsTheItemsToTheSmsAddressOnceTheSpanHasPassed()
    {
        string log = Path.Combine(Application.StartupPath, "ProductionStartTime.log");
        // An empty ProductionStartTime.log is created in the startup folder before the notify
        // system is initialised, and it is deleted afterwards.
        File.WriteAllText(log, "");
        try
        {
            var sms = new SMSNotifySystem();
            sms.InitNotifySystem();
            var content = new NotifyContent { monitorItems = { new MonitorItem { Item = "Temp", Value = "80" } } };
            // The posted body contains the item and its value, in the form "Monitor error:
            // Temp=80".
            Assert.Contains("Monitor error: Temp=80", SmsPosted(() => Assert.True(sms.SendErrorNotify(content, "log1"))));
            Assert.True(sms.IsMonitorItemChanged);
            // With the last SMS time set to now, the message span has not passed, so the second
            // send posts nothing.
            content.currentSMSTime = DateTime.Now;
            Assert.Null(SmsPosted(() => sms.SendErrorNotify(content, "log1")));
        }
        finally { File.Delete(log); }
    }

    class NotifyRules : AbstractNotifySystem
    {
        /// <summary>
        /// These wrappers expose the base class's protected checks to the test.
        /// </summary>
        public bool Equal(List<MonitorItem> a, List<MonitorItem> b) => IsMonitorItemsEqual(a, b);
        public bool Equal(MonitorItem a, NotifyContent b) => IsMonitorItemEqual(a, b);
        public bool NotContinuity(int ms, DateTime time) => IsTimeNotContinuity(ms, time);
    }

    [Fact]
    public void NotifyRules_CompareItemsInAnyOrderAndGateByTheMessageSpan()
    {
        var rules = new NotifyRules();
        MonitorItem M(string i, string v) => new MonitorItem { Item = i, Value = v };
        // Lists compare equal whatever the order of their items. A changed value makes them
        // unequal, and two null lists also count as unequal.
        Assert.True(rules.Equal(new List<MonitorItem> { M("a", "1"), M("b", "2") }, new List<MonitorItem> { M("b", "2"), M("a", "1") }));
        Assert.False(rules.Equal(new List<MonitorItem> { M("a", "1") }, new List<MonitorItem> { M("a", "2") }));
        Assert.False(rules.Equal(null, (List<MonitorItem>)null));
        Assert.True(rules.Equal(M("a", "1"), new NotifyContent { Item = "a", Value = "1" }));
        // A span of 0 ms has passed for a time two minutes ago, while a span of 120000 ms (exactly
        // two minutes) has not.
        Assert.True(rules.NotContinuity(0, DateTime.Now.AddMinutes(-2)));
        Assert.False(rules.NotContinuity(120000, DateTime.Now.AddMinutes(-2)));
        Assert.True(rules.IsSendEMailMonitorLog(new MonitorError { logItem = new MonitorLogItem { isSendEMail = true } }));
        // A MonitorError without a log item is not sent by email.
        Assert.False(rules.IsSendEMailMonitorLog(new MonitorError()));
    }
}
