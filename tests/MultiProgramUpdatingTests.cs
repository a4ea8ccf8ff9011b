/*
 * Tests the multi-program upgrade helpers. The cloud file query runs against a one-request local
 * HttpListener. Ordering and best-file choice are checked for cloud and local files.
 * Receiving-card id, remark, hardware id and function byte are read from a simulated controller. A
 * package's ScannerConfig is matched by model and chip codes, and chip-list filtering and version
 * compare and sort are also covered. Matching keeps the last GetScanBdId result in static members,
 * so several tests read a card first and then match with a new Matching.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MultiProgramUpdating.BLL;
using MultiProgramUpdating.Common;
using MultiProgramUpdating.Model;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Common.Chip;
using Xunit;

public class MultiProgramUpdatingTests
{
    /// <summary>
    /// The module id that the default simulated card returns; its id bytes read back as 0x54, 0x46,
    /// which is 0x4654 little-endian.
    /// </summary>
    private const int Dh7508 = 0x4654;

    /// <summary>
    /// Name is the path part between the first and second backslash, for example "A4654" from
    /// pkg\A4654\A4654_V4.0.1.0.rbf.
    /// </summary>
    private static ScannerConfigItem Config(string id, string path, params (int type, string code)[] chips) =>
        new ScannerConfigItem { ModuleID = id, PackagePath = path, Name = path.Split('\\')[1], ChipSupports = chips.Select(c => new ChipSupportsItem { ChipType = c.type, ChipCode = c.code }).ToList() };

    /// <summary>
    /// The two 4654 entries differ only in the second chip code, 20 against 21, and the 4a1b entry
    /// reuses codes 10 and 20.
    /// </summary>
    private static MultiPackage Package() => new MultiPackage
    {
        ScannerConfig = new List<ScannerConfigItem>
        {
            Config("4654", @"pkg\A4654\A4654_V4.0.1.0.rbf", (1, "10"), (0, "20")),
            Config("4654", @"pkg\A4654\A4654_V4.2.0.3.rbf", (1, "10"), (0, "21")),
            Config("4a1b", @"pkg\B4A1B\B4A1B_V1.0.0.1.rbf", (1, "10"), (0, "20")),
        }
    };

    /// <summary>Serves one reply on 127.0.0.1 and returns the request body it got.</summary>
    private static (string node, string body) Cloud(string reply, System.Func<string> call)
    {
        var listener = new HttpListener();
        // Picks a random port between 20000 and 39999 for each call.
        int port = new System.Random().Next(20000, 40000);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        string node = null, body = null;
        // GetContext blocks until one request arrives, so the server runs on a task while call()
        // sends the request.
        var serve = Task.Run(() =>
        {
            var ctx = listener.GetContext();
            node = ctx.Request.Url.AbsolutePath;
            body = new System.IO.StreamReader(ctx.Request.InputStream).ReadToEnd();
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        });
        // Points the cloud client at the listener; the finally block clears the setting so later
        // tests have no server address.
        SelveTra.Config.Config.SetSetting("CloudServerUrl", $"http://127.0.0.1:{port}");
        // Waits up to 5 s for the reply to be served before the listener is stopped.
        try { call(); serve.Wait(5000); }
        finally { listener.Stop(); SelveTra.Config.Config.SetSetting("CloudServerUrl", ""); }
        return (node, body);
    }

    [Fact] // 014-A
    public void GetUpgradeFile_PostsTheRequestAndReadsTheCloudFiles()
    {
        List<UpgradeFileInfo> files = null;
        bool ok = false;
        // The second file has no receivingCards, so its ModelId is 0, and versionType 2 maps to
        // Custom.
        var (node, body) = Cloud(@"{""total"":2,""value"":[{""fileName"":""A_V1.0.0.1"",""filePath"":""u1"",""versionType"":2,""receivingCards"":[{""modelId"":18004}]},{""fileName"":""B_V2.0.0.1"",""versionType"":1}]}",
            () => (ok = new CloudUpgradeContext().GetUpgradeFile(new CloudRequestParam(), "upgrade/files", out files)).ToString());
        Assert.True(ok);
        // The node argument becomes the request path after the configured server address.
        Assert.Equal("/upgrade/files", node);
        Assert.StartsWith("{", body);
        Assert.Equal(new[] { 18004, 0 }, files.Select(f => f.ModelId));
        Assert.Equal(VersionType.Custom, files[0].FileType);
        Assert.Equal("u1", files[0].DownloadUrl);
    }

    [Fact]
    public void GetUpgradeFile_NoAddressOrBadReply_Fails_EmptyReplyIsNoFile()
    {
        // With no server address the call fails, and files is empty rather than null.
        Assert.False(new CloudUpgradeContext().GetUpgradeFile(new CloudRequestParam(), "n", out var files));
        Assert.Empty(files);
        bool ok = true;
        Cloud("not json", () => (ok = new CloudUpgradeContext().GetUpgradeFile(new CloudRequestParam(), "n", out files)).ToString());
        Assert.False(ok);
        // A reply with total 0 and no value list counts as success with no files.
        Cloud(@"{""total"":0}", () => (ok = new CloudUpgradeContext().GetUpgradeFile(new CloudRequestParam(), "n", out files)).ToString());
        Assert.True(ok);
        Assert.Empty(files);
    }

    [Fact] // 014-B
    public void CloudDataSource_TypeThenOwnModelThenNewestFirst_SelectBestTakesTheHighest()
    {
        var files = new List<UpgradeFileInfo>
        {
            new UpgradeFileInfo { FileName = "X_V1.0.0.1", FileType = VersionType.Custom, ModelId = 7 },
            new UpgradeFileInfo { FileName = "Y_V1.0.0.1", FileType = VersionType.Mainline, ModelId = 9 },
            new UpgradeFileInfo { FileName = "Z_V1.0.0.1", FileType = VersionType.Mainline, ModelId = 7 },
            new UpgradeFileInfo { FileName = "Z_V1.2.0.1", FileType = VersionType.Mainline, ModelId = 7 },
        };
        var context = new CloudUpgradeContext { ModelId = 7 };
        // Mainline comes before Custom, then the context's ModelId 7 before other models, then the
        // newest version first. So Z 1.2 comes before Z 1.0, then Y (model 9), then X (Custom).
        Assert.Equal(new[] { "Z_V1.2.0.1", "Z_V1.0.0.1", "Y_V1.0.0.1", "X_V1.0.0.1" }, context.GetDataSourse(files).Select(p => p.ProgramName));
        Assert.Equal("Z_V1.2.0.1", context.SelectBest(files).FileName);
        Assert.Empty(context.GetDataSourse(new List<UpgradeFileInfo>()));
    }

    [Fact] // 014-C
    public void GetScanBoardNameByModuleID_NvChipsShareOneName_NvCardsNeedTheHardwareId()
    {
        var context = new CloudUpgradeContext();
        // Module 0x4817 maps by hardware id: 2 gives the shared "_NV_V" name, 6 gives its own name
        // and 7 gives none. An unknown module gives an empty string.
        Assert.Equal("_NV_V", context.GetScanBoardNameByModuleID(0x4817, 2));
        Assert.Equal("RC-A4654", context.GetScanBoardNameByModuleID(0x4654, 9));
        Assert.Equal("RC-NV6", context.GetScanBoardNameByModuleID(0x4817, 6));
        Assert.Equal("", context.GetScanBoardNameByModuleID(0x4817, 7));
        Assert.Equal("", context.GetScanBoardNameByModuleID(0x1234, 0));
    }

    [Fact] // 014-D
    public void GetScanBdId_ReadsTheFirstLinkedCard_RemarkOrHardwareId()
    {
        var proxy = Sim.Connect();
        // With false the remark is read and the hardware id stays -1; with true the hardware id is
        // read.
        Assert.True(new Matching(proxy, Sim.Port).GetScanBdId(false, out int modelId, out int hwId));
        Assert.Equal((Dh7508, -1), (modelId, hwId));
        Assert.Equal("RC A4654_V4.0.1", Matching.ScanBdVersion.Remark);
        // Writing 0x17, 0x48 at offset 0 changes the module id to 0x4817, and 0x86 at 0x02000509
        // reads back as hardware id 6.
        Sim.Scanner(0, 0).Set(0, 0x17, 0x48);
        Sim.Scanner(0, 0).Set(0x02000509, 0x86);
        Assert.True(new Matching(proxy, Sim.Port).GetScanBdId(true, out modelId, out hwId));
        Assert.Equal((0x4817, 6), (modelId, hwId));
    }

    [Fact]
    public void GetScanBdId_NoPortOrNoAnswer_Fails()
    {
        Assert.False(new Matching(Sim.Connect(), "COM9").GetScanBdId(false, out int modelId, out _));
        Assert.Equal(-1, modelId);
        var proxy = Sim.Connect();
        Sim.Scanner(0, 0).MaxReply = 1;
        // With MaxReply set to 1 the read fails; the out modelId is 0 while the static
        // Matching.ModelId is -1.
        Assert.False(new Matching(proxy, Sim.Port).GetScanBdId(false, out modelId, out _));
        Assert.Equal((0, -1), (modelId, Matching.ModelId));
    }

    [Fact] // 014-E
    public void IsSupNcp_Bit0x10OfTheFunctionByte()
    {
        var proxy = Sim.Connect();
        // The default function byte lacks bit 0x10; 0x13 has it, since 0x13 & 0x10 = 0x10.
        Assert.False(new Matching().IsSupNcp(proxy, Sim.Port));
        Sim.Scanner(0, 0).Set(0x08000100, 0x13);
        Assert.True(new Matching().IsSupNcp(proxy, Sim.Port));
        Assert.False(new Matching().IsSupNcp(proxy, "COM9"));
    }

    [Fact] // 014-F
    public void MatchProgram_ByModelAndChips_ByChipsOnly_OrAll()
    {
        var matching = new Matching();
        // Module 0x4a1b with chips 0x20 and 0x10 matches only the B4A1B entry, whose codes '20'
        // and '10' compare as hex.
        Assert.Equal(AutoMatchResult.MatchSuccess, matching.MatchProgram("", 0x4a1b, true, 0x20, 0x10, Package(), out var files));
        Assert.Equal(new[] { "B4A1B_V1.0.0.1.rbf" }, files);
        Assert.Equal(AutoMatchResult.MatchSuccess, matching.MatchProgram("", -1, false, 0x21, -1, Package(), out files));
        Assert.Equal(new[] { "A4654_V4.2.0.3.rbf" }, files);
        Assert.Equal(AutoMatchResult.MatchSuccess, matching.MatchProgram("", -1, false, -1, -1, Package(), out files));
        Assert.Equal(3, files.Count);
    }

    [Fact]
    public void MatchProgram_UnknownModel_NoChips_NoCommonFile()
    {
        var matching = new Matching();
        // 0x1111 is in no ModuleID, a first chip of -1 gives NoMatch, and no entry lists code 11.
        Assert.Equal(AutoMatchResult.ModelIdFail, matching.MatchProgram("", 0x1111, true, 0x20, 0x10, Package(), out _));
        Assert.Equal(AutoMatchResult.NoMatch, matching.MatchProgram("", 0x4a1b, true, -1, 0x10, Package(), out _));
        Assert.Equal(AutoMatchResult.MatchFail, matching.MatchProgram("", -1, false, 0x21, 0x11, Package(), out _));
    }

    [Fact]
    public void MatchProgram_Dh7508_KeepsOnlyFilesWhoseFolderIsInTheCardRemark()
    {
        var proxy = Sim.Connect();
        // GetScanBdId reads the remark "RC B4A1B" from 0x08000008 and keeps it in static state for
        // the MatchProgram call below.
        Sim.Scanner(0, 0).Set(0x08000008, Encoding.UTF8.GetBytes("RC B4A1B"));
        new Matching(proxy, Sim.Port).GetScanBdId(false, out _, out _);
        var package = Package();
        package.ScannerConfig.ForEach(c => c.ModuleID = "4654");
        Assert.Equal(AutoMatchResult.MatchSuccess, new Matching().MatchProgram("", Dh7508, true, 0x20, 0x10, package, out var files));
        Assert.Equal(new[] { "B4A1B_V1.0.0.1.rbf" }, files);
    }

    [Fact]
    public void MatchProgram_Mrv532ReadForTheCloud_NoRemark_MatchFails()
    {
        var proxy = Sim.Connect();
        Sim.Scanner(0, 0).Set(0, 0x17, 0x48);
        new Matching(proxy, Sim.Port).GetScanBdId(true, out _, out _);
        var package = new MultiPackage { ScannerConfig = new List<ScannerConfigItem> { Config("4817", @"pkg\C4817\C4817_V1.0.0.1.rbf", (1, "10"), (0, "20")) } };
        // The read with true left no remark, so matching for 0x4817 fails and returns no files.
        Assert.Equal(AutoMatchResult.MatchFail, new Matching().MatchProgram("", 0x4817, true, 0x20, 0x10, package, out var files));
        Assert.Empty(files);
    }

    [Fact]
    public void MatchProgram_Dh7508WhoseRemarkReadFails_DoesNotUseTheRemarkReadBefore()
    {
        var proxy = Sim.Connect();
        new Matching(proxy, Sim.Port).GetScanBdId(false, out _, out _);
        // The second read fails, and the remark from the first read is not reused, so the Dh7508
        // match fails.
        Sim.Scanner(0, 0).MaxReply = 100;
        new Matching(proxy, Sim.Port).GetScanBdId(false, out _, out _);
        Assert.Equal(AutoMatchResult.MatchFail, new Matching().MatchProgram("", Dh7508, true, 0x20, 0x10, Package(), out var files));
        Assert.Empty(files);
    }

    [Fact] // 014-G
    public void LocalFiles_SelectBestAndDataSource_OwnModelFirstNewestFirst()
    {
        var proxy = Sim.Connect();
        // The card reports module 0x4a1b, so B4A1B sorts first as the card's own model, then the
        // A4654 files newest first; SelectBest still takes the highest version, A4654 4.2.0.3.
        Sim.Scanner(0, 0).Set(0, 0x1B, 0x4A);
        new Matching(proxy, Sim.Port).GetScanBdId(false, out _, out _);
        var files = new List<string> { "A4654_V4.0.1.0.rbf", "B4A1B_V1.0.0.1.rbf", "A4654_V4.2.0.3.rbf" };
        var matching = new Matching();
        Assert.Equal("A4654_V4.2.0.3.rbf", matching.SelectBest(files, Package()));
        Assert.Equal(new[] { "B4A1B_V1.0.0.1.rbf", "A4654_V4.2.0.3.rbf", "A4654_V4.0.1.0.rbf" }, matching.GetDataSourse(files, Package()).Select(p => p.ProgramName));
    }

    [Fact] // 014-H
    public void IcSelect_DropsOneByteChipsWithoutInfoClass_ThenChipsTheConfigDoesNotList()
    {
        List<ChipSource> Chips(params ChipType[] types) => types.Select(t => new ChipSource { ChipType = t }).ToList();
        var list = Chips(ChipType.Chip_CommonBase, ChipType.Chip_MBI6353, ChipType.Chip_ICN2065);
        // Chip_CommonBase is removed and the other two chip types stay.
        new IcSelect().RemoveChipWithoutDll(list);
        Assert.Equal(new[] { ChipType.Chip_MBI6353, ChipType.Chip_ICN2065 }, list.Select(c => c.ChipType));
        // The shipped ChipsUsed.xml keeps both chips; the test then writes a one-entry file and
        // restores the shipped text in finally.
        new IcSelect().ChangeChipListWithConfig(list);
        Assert.Equal(2, list.Count);
        string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "config", "ChipsUsed.xml");
        string shipped = System.IO.File.ReadAllText(path);
        try
        {
            // Only code 0x011F is listed, so the second chip type is dropped.
            System.IO.File.WriteAllText(path, "<ChipsUsed><Chip Code='0x011F' Name='MBI6353'/></ChipsUsed>");
            new IcSelect().ChangeChipListWithConfig(list);
            Assert.Equal(new[] { ChipType.Chip_MBI6353 }, list.Select(c => c.ChipType));
        }
        finally { System.IO.File.WriteAllText(path, shipped); }
    }

    [Fact] // 014-I
    public void ReadScanBdData_ExactLengthsOrFailure()
    {
        var proxy = Sim.Connect();
        var read = new ReadScanBdData();
        var pos = Sim.Pos(0, 0, 0);
        Assert.True(read.ReadScanBdId(proxy, pos, out var id));
        Assert.Equal(new byte[] { 0x54, 0x46 }, id);
        Assert.True(read.ReadScanBdRemark(proxy, pos, out var version));
        Assert.Equal("RC A4654_V4.0.1", version.Remark);
        Assert.True(read.ReadSupportNcp(proxy, pos, out var ncp));
        Assert.Equal(-1, read.GetHardwarID(proxy, pos));
        // GetHardwarID gives -1 until this byte is set, and 0x85 reads back as 5.
        Sim.Scanner(0, 0).Set(0x02000509, 0x85);
        Assert.Equal(5, read.GetHardwarID(proxy, pos));
        // A position with no card fails the id read, and MaxReply 100 makes the remark read fail.
        Assert.False(read.ReadScanBdId(proxy, Sim.Pos(0, 2, 0), out _));
        Sim.Scanner(0, 0).MaxReply = 100;
        Assert.False(read.ReadScanBdRemark(proxy, pos, out _));
    }

    [Fact] // 014-J
    public void CompareAndSortVersions()
    {
        var f = new CommonFunction();
        Assert.Equal("2.0.0.1", f.CompareVersion("1.9.9.9", "2.0.0.1"));
        Assert.Equal("2025.3.2.0", f.CompareVersion("2025.3.2.0", "2025.3.9.5"));
        Assert.Equal("1.2.4.1", f.CompareVersion("1.2.3.9", "1.2.4.1"));
        Assert.Equal(new[] { "64_NV_V1.5.30.0.upk", "x_V1.6.24.1.upk", "64_NV_V1.6.24.0.upk" },
            f.SortVersion(new List<string> { "x_V1.6.24.1.upk", "64_NV_V1.6.24.0.upk", "64_NV_V1.5.30.0.upk" }));
        // SortVersionCloud orders by the version after "_V", lowest first.
        Assert.Equal(new[] { "a_V1.0.0.1", "a_V3.0.0.1" },
            f.SortVersionCloud(new List<UpgradeFileInfo> { new UpgradeFileInfo { FileName = "a_V3.0.0.1" }, new UpgradeFileInfo { FileName = "a_V1.0.0.1" } }).Select(u => u.FileName));
        // Versions need four dot-separated parts; with three parts an IndexOutOfRangeException is
        // thrown.
        Assert.Throws<System.IndexOutOfRangeException>(() => f.CompareVersion("1.2.3", "1.2.4"));
    }
}
