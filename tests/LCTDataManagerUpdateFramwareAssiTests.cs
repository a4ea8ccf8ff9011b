/*
 * Drives the firmware upgrade flow against a simulated controller and checks the result by reading
 * simulator registers. Each upgrade test builds a package folder holding two binary files and a
 * HardwareConfig.xml. UpgradeFramwareImp then runs on a shown host form while a WinForms timer
 * closes message boxes and answers the card-choice dialog. Message texts and the End event are
 * recorded in order and compared as whole arrays. Further tests cover folder matching through the
 * chip config, the file-list helpers, the video config parser, the notification center, the
 * post-frame parameter and package counter, and the progress dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LCT.DataManager.UpdateFramwareAssist;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using Nova.LCT.Message.Client;
using Nova.Windows.Forms;
using QuateRel.UI;
using Xunit;

// 021
public class LCTDataManagerUpdateFramwareAssiTests
{
    /// <summary>
    /// COM3 has one sender with two receiving cards on output 0, and COM4 has one sender with one
    /// card. Both senders report module 0x1301, which the default package id "1301" matches.
    /// </summary>
    const string TwoPorts = "<Controller><Port Name='COM3'><Sender ModuleID='0x1301'><Output Index='0'><Scanner ModuleID='1'/><Scanner ModuleID='1'/></Output></Sender></Port>"
        + "<Port Name='COM4'><Sender ModuleID='0x1301'><Output Index='0'><Scanner ModuleID='1'/></Output></Sender></Port></Controller>";
    /// <summary>
    /// Holds bytes 0..255 and then 0..43 again, because (byte)256 is 0. A short or shifted write
    /// would therefore fail the 300-byte register compare.
    /// </summary>
    static readonly byte[] SenderBin = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
    static readonly byte[] ScannerBin = { 0xA1, 0xA2, 0xA3 };

    /// <summary>A package folder: a 300-byte sending-card file and a 3-byte receiving-card file.</summary>
    static string Package(string moduleId = "1301")
    {
        // Each call makes a fresh folder, so one test can build several packages without sharing
        // files.
        string dir = TestUtil.NewDir();
        File.WriteAllBytes(Path.Combine(dir, "s.bin"), SenderBin);
        File.WriteAllBytes(Path.Combine(dir, "r.bin"), ScannerBin);
        // The MCU file targets the sender at 0x08100000 and the FPGA file targets the scan board
        // at 0x08200000; Reg reads back from these same addresses. moduleId fills the ModuleID
        // attribute that the upgrade compares with the sender's module.
        File.WriteAllText(Path.Combine(dir, "HardwareConfig.xml"), "<DataPackage ModuleID='" + moduleId + "'><FileConfigInfoList>"
            + "<FileConfigInfo FileLabel='MCU' FileName='s.bin' Version='1.0' Device='Sender' Addr='08100000'/>"
            + "<FileConfigInfo FileLabel='FPGA' FileName='r.bin' Version='2.0' Device='ScanBoard' Addr='08200000'/></FileConfigInfoList></DataPackage>");
        return dir;
    }

    /// <summary>Runs an upgrade on a shown host form; a timer answers the card dialog and notes and closes message boxes.</summary>
    static List<string> Upgrade(string dir, Action<Frm_SpecifyScanner> choose, ILCTServerBaseProxy proxy, List<DevicePortInfo> batch = null)
    {
        var seen = new List<string>();
        TestUtil.RunSta(() =>
        {
            using (var host = new Form())
            {
                host.Show();
                var imp = new UpgradeFramwareImp(host, proxy, Sim.Port, "none.lang", null);
                // Only a non-null batch goes to SetLargeDevice, so an empty list still takes that
                // call; the empty-batch test shows that it then ends like a single-port run.
                if (batch != null) imp.SetLargeDevice(true, batch);
                // Records the port and success flag as a line such as "End COM3 True"; the cast
                // requires the event args to be UpdateProgramNewEventArgs.
                imp.EndUpdateProgramEvent += (s, e) => seen.Add("End " + e.Comport + " " + ((UpdateProgramNewEventArgs)e).IsSuccess);
                // A Forms timer raises Tick on this thread's message loop, so every 100 ms it runs
                // while HardwareUpdateProcessor waits on its dialogs.
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // ToList takes a snapshot first, because closing a box changes
                    // Application.OpenForms and would break an enumeration still in progress.
                    foreach (var box in Application.OpenForms.OfType<CustomMessageBox>().ToList()) { seen.Add(box.Message); box.Close(); }
                    foreach (var sc in Application.OpenForms.OfType<Frm_SpecifyScanner>().ToList())
                    {
                        if (choose != null) choose(sc);
                        // A null chooser cancels the dialog, which the failure tests use;
                        // otherwise OK accepts whatever sender, port, card or send type the
                        // chooser set.
                        sc.DialogResult = choose == null ? DialogResult.Cancel : DialogResult.OK;
                    }
                };
                timer.Start();
                imp.HardwareUpdateProcessor(dir);
                // a cancelled card choice closes the progress window at once; the engine's result comes after
                var end = DateTime.Now.AddSeconds(10);
                // Pumps messages in 20 ms steps until the End line is seen or 10 s pass, so a
                // missing End shows up as an assertion failure rather than a hang.
                while (!seen.Any(x => x.StartsWith("End")) && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                timer.Stop();
            }
        });
        return seen;
    }

    /// <summary>
    /// Reads length bytes at addr from the given port's sender 0, or from receiving card index on
    /// output 0 of that sender.
    /// </summary>
    static byte[] Reg(string port, bool scanner, int index, uint addr, int length) => scanner
        ? SimulatedController.Instance.Scanner(port, 0, 0, index).Get(addr, length)
        : SimulatedController.Instance.Sender(port, 0).Get(addr, length);

    [Fact] // 021-C (one card)
    public void Upgrade_WritesSenderFileAndChosenScannerFile()
    {
        var proxy = Sim.Connect(TwoPorts);
        // Choosing sender 0, port 0, card 1 sends the scanner file to the second card of COM3
        // only.
        var seen = Upgrade(Package(), sc => { sc.SendIndex = 0; sc.PortIndex = 0; sc.ScannerIndex = 1; }, proxy);
        Assert.Equal(new[] { "升级成功！", "End COM3 True" }, seen);
        Assert.Equal(SenderBin, Reg("COM3", false, 0, 0x08100000, 300));
        Assert.Equal(ScannerBin, Reg("COM3", true, 1, 0x08200000, 3));
        // The first card of COM3 and the sender on COM4 stay all zero, which shows the write
        // reached only the chosen targets.
        Assert.Equal(new byte[3], Reg("COM3", true, 0, 0x08200000, 3));
        Assert.Equal(new byte[3], Reg("COM4", false, 0, 0x08100000, 3));
    }

    [Fact] // 021-A from the main window: program-update window, firmware button, FormMain's start/end handlers
    public void Upgrade_FromMainWindowProgramUpdate()
    {
        SimulatedController.Instance.LoadXml(TwoPorts);
        string dir = Package();
        var seen = new List<string>();
        TestUtil.RunSta(() =>
        {
            using (var f = new Nova.GigabitController.FormMain())
            {
                f.Show();
                var until = DateTime.Now.AddSeconds(20);
                // FormMain creates its own proxy, so the test pumps messages for up to 20 s until
                // that proxy is registered before it opens the program window.
                while (!(f.Proxy != null && f.Proxy.IsRegisted) && DateTime.Now < until) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.OfType<CustomMessageBox>().ToList()) { seen.Add(box.Message); box.Close(); }
                    foreach (var sc in Application.OpenForms.OfType<Frm_SpecifyScanner>().ToList()) sc.DialogResult = DialogResult.OK;
                    var lp = Application.OpenForms.OfType<Nova.LCT.GigabitSystem.UI.LoadProgramsForm>().FirstOrDefault();
                    // The "window" marker is added before the firmware call is queued, so
                    // seen.Count is no longer 0 on later ticks and the upgrade starts only once.
                    // BeginInvoke runs UpgradeFirmware on the window's own thread after the tick
                    // returns.
                    if (lp != null && seen.Count == 0) { seen.Add("window"); lp.BeginInvoke(new Action(() => lp.UpgradeFirmware(dir))); }
                };
                timer.Start();
                // LoadPrograms is private, so it is called through reflection; the timer is
                // started first because the window is handled from within this call.
                typeof(Nova.GigabitController.FormMain).GetMethod("LoadPrograms", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(f, null);
                timer.Stop();
                f.Close();
            }
        });
        Assert.Equal(new[] { "window", "升级成功！" }, seen);
        Assert.Equal(SenderBin, Reg("COM3", false, 0, 0x08100000, 300));
        // When the dialog is answered with OK and nothing is chosen, the scanner file goes to card
        // 0 of COM3.
        Assert.Equal(ScannerBin, Reg("COM3", true, 0, 0x08200000, 3));
    }

    [Fact] // 021-C (broadcast; cancel fails the upgrade)
    public void Upgrade_BroadcastWritesEveryScanner_CancelWritesNothing()
    {
        var proxy = Sim.Connect(TwoPorts);
        // Cancelling the card dialog fails the upgrade, and COM3's sender stays unwritten.
        Assert.Equal(new[] { "升级失败！", "End COM3 False" }, Upgrade(Package(), null, proxy));
        Assert.Equal(new byte[3], Reg("COM3", false, 0, 0x08100000, 3));

        // The broadcast send type writes the scanner file to both cards on COM3's output 0.
        Upgrade(Package(), sc => sc.SendDataType = Frm_SpecifyScanner.ScannerDataPackageSendType.WriteBradcasePackage, proxy);
        Assert.Equal(ScannerBin, Reg("COM3", true, 0, 0x08200000, 3));
        Assert.Equal(ScannerBin, Reg("COM3", true, 1, 0x08200000, 3));
    }

    [Fact] // 021-B
    public void BatchUpgrade_RunsEveryPortInTurn()
    {
        var proxy = Sim.Connect(TwoPorts);
        // COM4 is listed first, and the End event carries COM3, the last port in the list.
        var ports = new List<DevicePortInfo> { new DevicePortInfo { PortName = "COM4" }, new DevicePortInfo { PortName = "COM3" } };
        var seen = Upgrade(Package(), sc => sc.ScannerIndex = 0, proxy, ports);
        // The summary message counts 2 ports, 2 successes and 0 failures, and every DevicePortInfo
        // ends up marked as ended and successful.
        Assert.Equal(new[] { "更新通讯口共2个，成功2个，失败0个", "End COM3 True" }, seen);
        Assert.All(ports, p => Assert.True(p.IsEnd && p.IsSuccessed));
        Assert.Equal(SenderBin, Reg("COM4", false, 0, 0x08100000, 300));
        Assert.Equal(ScannerBin, Reg("COM4", true, 0, 0x08200000, 3));
        Assert.Equal(SenderBin, Reg("COM3", false, 0, 0x08100000, 300));
    }

    [Fact] // an empty batch list runs as a single-port update (it used to throw on Complete)
    public void BatchUpgrade_EmptyListRunsAsSinglePort()
    {
        var proxy = Sim.Connect(TwoPorts);
        var seen = Upgrade(Package(), sc => sc.ScannerIndex = 0, proxy, new List<DevicePortInfo>());
        Assert.Equal(new[] { "升级成功！", "End COM3 True" }, seen);
    }

    [Fact] // the package check and the engine's error steps end the upgrade with a message and write nothing
    public void Upgrade_Refused_WrongModel_NoEquipment_NoPackage()
    {
        var proxy = Sim.Connect(TwoPorts);
        // A package for module 1302 does not match senders that report 0x1301, so the id-mismatch
        // message is shown and nothing is written.
        Assert.Equal(new[] { "程序包配置文件ID与设备ID不匹配！", "End COM3 False" }, Upgrade(Package("1302"), null, proxy));
        Assert.Equal(new byte[3], Reg("COM3", false, 0, 0x08100000, 3));

        // An empty folder has no package file, and a truncated HardwareConfig.xml fails to parse;
        // each case shows its own message followed by a failed End event.
        Assert.Equal(new[] { "请选择正确的程序文件!", "End COM3 False" }, Upgrade(TestUtil.NewDir(), null, proxy));
        string broken = Package();
        File.WriteAllText(Path.Combine(broken, "HardwareConfig.xml"), "<DataPackage>");
        Assert.Equal(new[] { "文件解析出错:", "End COM3 False" }, Upgrade(broken, null, proxy));

        // After UnRegister the same proxy counts as not connected, which gives the no-device
        // message.
        proxy.UnRegister();
        Assert.Equal(new[] { "没有连接设备，请连接设备！", "End COM3 False" }, Upgrade(Package(), null, proxy));
    }

    [Fact] // 021-D (a package in the only subfolder), 021-F
    public void MatchingChipProgramPath_FindsPackageInSubfolder()
    {
        string dir = TestUtil.NewDir();
        string sub = Path.Combine(dir, "pack");
        // Moving the package into the chosen folder means the search must look one level down;
        // with one subfolder the match reports it as MatchingChipPath.
        Directory.Move(Package(), sub);
        var open = new FolderBrowserDialog { SelectedPath = dir };
        Assert.True(MatchingChipModel.MatchingChipProgramPath(open, out List<HWFileInfo> files));
        Assert.True(MatchingChipModel.IsAllMatchingPath && MatchingChipModel.IsMatchingChipProgram);
        Assert.Equal(sub, MatchingChipModel.MatchingChipPath);
        // Files come back in HardwareConfig.xml order, each carrying its FileConfigInfo name,
        // version and label.
        Assert.Equal("s.bin:1.0:MCU r.bin:2.0:FPGA", string.Join(" ", files.Select(f => f.FileName + ":" + f.Version + ":" + f.FileLabel)));

        // Unchecking the second file makes GetUnSendFileList return true and list that file's
        // name; a null list returns false.
        files[1].Check = false;
        Assert.True(CommonMethod.GetUnSendFileList(files, out List<string> unSent));
        Assert.Equal(new[] { "r.bin" }, unSent);
        Assert.False(CommonMethod.GetUnSendFileList(null, out unSent));
        // An empty DataPackage yields false from GetFileInfoListFromDataPack.
        Assert.False(CommonMethod.GetFileInfoListFromDataPack(new DataPackage(), out files));
    }

    [Fact] // 021-D (GroupPackConfig.ini lists packages per chip; the upgrade takes the match), 021-E
    public void MatchingChipProgramPath_PicksPackageOfChipInChipIdCfg()
    {
        // ChipID.cfg sits in the test's base directory; the finally block deletes it afterwards.
        string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChipID.cfg");
        string dir = TestUtil.NewDir();
        // There is one entry per package folder: '/A' for chip code 1A and '\\\\B' for 2B. After
        // C# and JSON unescaping the second path is a single backslash followed by B, which is the
        // "\\B" asserted below.
        File.WriteAllText(Path.Combine(dir, "GroupPackConfig.ini"), "{'ScannerConfig':[{'PackagePath':'/A','ChipSupports':[{'ChipCode':'1A','ChipType':'0'}]},"
            + "{'PackagePath':'\\\\B','ChipSupports':[{'ChipCode':'2B','ChipType':'0'}]}]}");
        Directory.Move(Package(), Path.Combine(dir, "B"));
        try
        {
            // Before the file is written, LoadMatchingChip returns 0.
            Assert.Equal(0, MatchingChipModel.LoadMatchingChip(cfg));
            File.WriteAllText(cfg, "[ChipID]\nMatchingChip={\"ChipType\":43,\"ChipName\":\"ICN2153\"}\n");
            // The JSON under MatchingChip gives ChipType 43, which is returned, and ChipName,
            // which is stored.
            Assert.Equal(43, MatchingChipModel.LoadMatchingChip(cfg));
            Assert.Equal("ICN2153", MatchingChipModel.MatchingChipName);
            // ChipType 43 is 0x2B, which matches ChipCode '2B', so the '\\B' entry is chosen.
            Assert.True(MatchingChipModel.MatchingChipProgramPath(new FolderBrowserDialog { SelectedPath = dir }, out _));
            Assert.Equal("\\B", MatchingChipModel.MatchingChipPath);
            // the upgrade takes the matched package folder (the chosen folder + PackagePath)
            Assert.Equal(new[] { "升级成功！", "End COM3 True" }, Upgrade(dir, sc => { }, Sim.Connect(TwoPorts)));
            Assert.Equal(SenderBin, Reg("COM3", false, 0, 0x08100000, 300));

            File.WriteAllText(cfg, "[ChipID]\nMatchingChip={\"ChipType\":44,\"ChipName\":\"X\"}\n");
            // ChipType 44 is 0x2C, which no ChipCode lists, so no package is found.
            Assert.False(MatchingChipModel.MatchingChipProgramPath(new FolderBrowserDialog { SelectedPath = dir }, out _));
        }
        finally { File.Delete(cfg); }
    }

    [Fact] // 021-G
    public void ParseVideoControlConfig_ReadsNameHexLines()
    {
        string file = Path.Combine(TestUtil.NewDir(), "video.cfg");
        // The '#' line is skipped, spaces around '=' are trimmed, and values are read as hex, so
        // "HDMI=20" maps key 0x20, not 20.
        File.WriteAllText(file, "# comment=1\nDVI = 0x1F\nHDMI=20\n");
        var map = CommonMethod.ParseVideoControlConfig(file);
        Assert.Equal("DVI HDMI", map[0x1F] + " " + map[0x20]);
        // A missing file gives an empty map, while a value that cannot be parsed gives null.
        Assert.Empty(CommonMethod.ParseVideoControlConfig(file + ".none"));
        File.WriteAllText(file, "DVI=zz\n");
        Assert.Null(CommonMethod.ParseVideoControlConfig(file));
    }

    [Fact] // 021-H
    public void NotificationCenter_ForwardsToLastRegisteredCallback()
    {
        var got = new List<object>();
        var msg = new ChangeControllerMessage { CurrentPortName = "COM3" };
        UpdateNotificationCenter.RegistedObserversFromMessageCenter((s, m) => got.Add("first"));
        // Registering again replaces the first callback, so "first" never appears in got.
        UpdateNotificationCenter.RegistedObserversFromMessageCenter((s, m) => got.Add(s + ":" + ((ChangeControllerMessage)m).CurrentPortName));
        UpdateNotificationCenter.MessageCenter.PushMessageInCenter("me", msg);
        // Registering null removes the callback, so the second push adds nothing.
        UpdateNotificationCenter.RegistedObserversFromMessageCenter(null);
        UpdateNotificationCenter.MessageCenter.PushMessageInCenter("me", msg);
        Assert.Equal(new object[] { "me:COM3" }, got);
    }

    [Fact] // 021-I, 021-J
    public void PostFrameParameter_AndPackageCounter()
    {
        var res = new CompletedLoadProgramResult { IsSuccessful = true };
        // The arguments map in order to ComPort, SenderIndex, PortIndex and ScannerIndex, and the
        // result object is kept as the same instance.
        var p = PostFrameParameterProcess.GetPostFrameParameter("COM3", 1, 2, 300, res);
        Assert.Equal("COM3 1 2 300", $"{p.ComPort} {p.SenderIndex} {p.PortIndex} {p.ScannerIndex}");
        Assert.Same(res, p.CompletedLoadProgramResult);

        var counter = new HDProgramDataPackageCounter { McuPackCount = 2, ScanerMCUPackCount = 3, ImageData = new byte[] { 1 }, TotalFileLen = 9 };
        var copy = (HDProgramDataPackageCounter)counter.Clone();
        // The clone's TotalPackCount is McuPackCount plus ScanerMCUPackCount, 2 + 3 = 5, and
        // ImageData is the same array, not a copy.
        Assert.Equal(5, copy.TotalPackCount);
        Assert.Equal(9, copy.TotalFileLen);
        Assert.Same(counter.ImageData, copy.ImageData);
    }

    [Fact] // 021-K
    public void ProgressDialog_ShownAndClosedFromOutside()
    {
        TestUtil.RunSta(() =>
        {
            using (var host = new Form())
            {
                host.Show();
                // No proxy is needed here, because only the progress dialog is used.
                var imp = new UpgradeFramwareImp(host, null, Sim.Port, "none.lang", null);
                string seen = null;
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    // The timer is stopped first so the tick runs only once while the dialog
                    // closes.
                    timer.Stop();
                    var dlg = Application.OpenForms.OfType<Form_ProcessingEx>().Single();
                    seen = dlg.ProcessText + "|" + dlg.IsShowCancelButton;
                    imp.CloseProcessForm();
                };
                timer.Start();
                // ShowProcessForm returns only after CloseProcessForm runs in the tick, so the
                // asserts below see the captured text and no dialog left open.
                imp.ShowProcessForm("working", true);
                Assert.Equal("working|True", seen);
                Assert.Empty(Application.OpenForms.OfType<Form_ProcessingEx>());
            }
        });
    }
}
