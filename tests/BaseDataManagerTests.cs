/*
 * Tests of DeviceConfigManager and ScanBoardVersionManager that read link bytes, register blocks,
 * function flags and card versions through a proxy from Sim.Connect, then check what lands in
 * ComPortData.Instance.ScanBoardInfo. That board data is a shared singleton, so Manager puts in a
 * fresh ScanBoardData before each manager is built, and the assembly setting turns off parallel
 * runs. Where a test needs other hardware, it changes a card's registers or MaxReply, or passes
 * its own settings text to Sim.Connect, before the read. The failure cases ask for a port with no
 * equipment, a card behind an unlinked output, a missing sender or a cut-short reply.
 */
using System.Linq;
using BaseDataManager;
using BaseDataManager.DataManager;
using HardwareFunctionManager.Mode;
using Nova.LCT.Message.Client;
using Xunit;

public class BaseDataManagerTests
{
    /// <summary>
    /// Read through the singleton on every use, so after Manager swaps in a new ScanBoardData this
    /// returns the new SenderInfo rather than one left over from an earlier test.
    /// </summary>
    private static SenderData Sender => ComPortData.Instance.ScanBoardInfo.SenderInfo;

    /// <summary>
    /// Success flags such as SenderLinksSuccess start out unset on the fresh board data, so a false
    /// result can only come from this test's call; "COM9" is passed in one test as a port with no
    /// equipment.
    /// </summary>
    private static DeviceConfigManager Manager(LCTServerMessageProxy proxy, string port = Sim.Port)
    {
        ComPortData.Instance.ScanBoardInfo = new ScanBoardData();
        return new DeviceConfigManager(port, proxy);
    }

    [Fact] // 001-A
    public void ReadSenderLink_StoresTheLinksOfTheSettingsFile()
    {
        // Four link flags for the single sender are expected: outputs 0 and 1 linked, 2 and 3 not.
        Assert.True(Manager(Sim.Connect()).ReadSenderLink());
        Assert.True(Sender.SenderLinksSuccess);
        Assert.Equal(new[] { true, true, false, false }, Sender.SenderLinks.Single().LinkList);
    }

    [Fact]
    public void ReadSenderLink_PortWithoutEquipment_Fails()
    {
        Assert.False(Manager(Sim.Connect(), "COM9").ReadSenderLink());
        Assert.False(Sender.SenderLinksSuccess);
    }

    [Fact] // 001-B
    public void GetSBPosition_TakesTheFirstLinkedPortOfTheLinkBytes()
    {
        var m = Manager(Sim.Connect());
        // Link byte 0x0C is binary 1100: bits 0 and 1 are clear and bit 2 is the lowest set bit,
        // so the first linked output is 2 and the position expected is sender 0, port 2.
        Sim.Sender().Set(0x0200001F, 0x0C);
        m.ReadSenderLink();
        Assert.True(m.GetSBPosition(out var pos));
        Assert.Equal((Sim.Port, 0, 2), (pos.SelectedPortName, pos.SenderIndex, pos.PortIndex));
    }

    [Fact]
    public void GetSBPosition_NoPortLinked_Fails()
    {
        var m = Manager(Sim.Connect());
        // With all link bits cleared the link read itself still succeeds; only the position lookup
        // fails, because no output is linked.
        Sim.Sender().Set(0x0200001F, 0x00);
        Assert.True(m.ReadSenderLink());
        Assert.False(m.GetSBPosition(out _));
    }

    [Fact] // 001-C
    public void ReadSenderConfig02_StoresTheSenderBlock()
    {
        var m = Manager(Sim.Connect());
        // 0x020001FF is 0x1FF = 511 bytes past 0x02000000, so the byte set here must appear at
        // index 511 of the stored block, next to the 0x5A the settings already hold at 0x9D.
        Sim.Sender().Set(0x020001FF, 0x77);
        Assert.True(m.ReadSenderConfig02(Sim.Pos(0, 0, 0)));
        Assert.Equal(0x5A, Sender.SenderTwoRegister[0x9D]);
        Assert.Equal(0x77, Sender.SenderTwoRegister[511]);
    }

    [Fact]
    public void ReadSenderConfig02_ShortReply_Fails()
    {
        var m = Manager(Sim.Connect());
        // The reply is cut to 100 bytes, fewer than the block of at least 512 bytes, so the read
        // fails and SenderRegistSuccess stays false.
        Sim.Sender().MaxReply = 100;
        Assert.False(m.ReadSenderConfig02(Sim.Pos(0, 0, 0)));
        Assert.False(Sender.SenderRegistSuccess);
    }

    [Fact] // 001-D
    public void ReadScanBoardConfig02_StoresTheParameterBlock()
    {
        Assert.True(Manager(Sim.Connect()).ReadScanBoardConfig02(Sim.Pos(0, 0, 0)));
        Assert.Equal(new byte[] { 0x40, 0, 0x20, 0 }, ComPortData.Instance.ScanBoardInfo.ScanBoradTwoRegister.Take(4));
        Assert.True(ComPortData.Instance.ScanBoardInfo.SBRegistSuccess);
    }

    [Fact]
    public void ReadScanBoardConfig02_CardBehindUnlinkedPort_Fails()
    {
        // Output 2 is reported unlinked, so the card behind it gives no reply and SBRegistSuccess
        // stays false.
        Assert.False(Manager(Sim.Connect()).ReadScanBoardConfig02(Sim.Pos(0, 2, 0)));
        Assert.False(ComPortData.Instance.ScanBoardInfo.SBRegistSuccess);
    }

    [Fact] // 001-E
    public void ReadSendersFunction_ReadsTheFlagsOfEverySender()
    {
        // Each sender holds one byte at 0x08000100, 01 for sender 0 and 02 for sender 1.
        // SenderFunctionDic holds the flags of sender 0 after the batch read, SendersFunctionDic
        // holds each sender's flags by index, and a single read of sender 1 then overwrites
        // SenderFunctionDic.
        var m = Manager(Sim.Connect(@"<Controller><Port Name='COM3'>
            <Sender><Register Addr='0x08000100'>01</Register></Sender>
            <Sender><Register Addr='0x08000100'>02</Register></Sender></Port></Controller>"));
        Assert.True(m.ReadSendersFunction(Sim.Port, 2));
        Assert.True(Sender.SenderFunctionDic[SendFunction.isSupportVirtual]);
        Assert.False(Sender.SenderFunctionDic[SendFunction.IsSupport_2Mpixels]);
        Assert.True(Sender.SendersFunctionDic[1][SendFunction.IsSupport_2Mpixels]);
        Assert.True(m.ReadSenderFunction(Sim.Pos(1, 0, 0)));
        Assert.True(Sender.SenderFunctionDic[SendFunction.IsSupport_2Mpixels]);
    }

    [Fact]
    public void ReadSendersFunction_MissingLastSender_FailsWithEveryFlagOff()
    {
        var m = Manager(Sim.Connect());
        // The default settings have one sender, so asking for two fails; sender 1 gets an entry
        // with every flag false, and sender 0's flags are still read.
        Assert.False(m.ReadSendersFunction(Sim.Port, 2));
        Assert.Equal(new[] { false, false }, Sender.SendersFunctionDic[1].Values);
        Assert.True(Sender.SendersFunctionDic[0][SendFunction.isSupportVirtual]);
    }

    [Fact] // 001-F
    public void ReadScanBoardFunction_ReadsTheCardFlagsOrTheDefaults()
    {
        var m = Manager(Sim.Connect());
        // With false, the flags come from the card: only these two are on, in this order. With
        // true, the call returns false and six flags are off.
        Assert.True(m.ReadScanBoardFunction(Sim.Pos(0, 0, 0), false));
        var flags = ComPortData.Instance.ScanBoardInfo.ScanFunctionDic;
        Assert.Equal(new[] { ScanFunction.TwoencodeOneDecode_Scan, ScanFunction.F0060_UnifiedScaningCBB }, flags.Where(f => f.Value).Select(f => f.Key).ToArray());
        Assert.False(m.ReadScanBoardFunction(Sim.Pos(0, 0, 0), true));
        Assert.Equal(6, flags.Count(f => !f.Value));
    }

    [Fact]
    public void ReadScanBoardFunction_CardNotAnswering_Fails()
    {
        Assert.False(Manager(Sim.Connect()).ReadScanBoardFunction(Sim.Pos(0, 2, 0), false));
        Assert.False(ComPortData.Instance.ScanBoardInfo.ScanFuncSuccess);
    }

    [Fact] // 001-G
    public void ResetDeviceState_ClearsTheCardFlags()
    {
        var m = Manager(Sim.Connect());
        m.ReadScanBoardFunction(Sim.Pos(0, 0, 0), false);
        m.ReadScanBoardConfig02(Sim.Pos(0, 0, 0));
        m.ResetDeviceState();
        Assert.False(ComPortData.Instance.ScanBoardInfo.ScanFuncSuccess || ComPortData.Instance.ScanBoardInfo.SBRegistSuccess);
    }

    [Fact] // 001-H
    public void GetScanBoardCardVer_ReadsIdVersionRemarkAndName()
    {
        // Sim.Pos(0, 0, 1) is the second receiving card; ID, program version, remark and name are
        // all expected from this one read.
        var ver = new ScanBoardVersionManager().GetScanBoardCardVer(Sim.Connect(), Sim.Pos(0, 0, 1));
        Assert.True(ver.ReadResultInfo);
        Assert.Equal((0x4654, "4.0.1.0", "RC A4654_V4.0.1", "RC-A4654"), (ver.ScanBoardID, ver.ProgramVersion, ver.ProgramRemark, ver.ScanBoardName));
    }

    [Fact]
    public void GetScanBoardCardVer_NvModelNamedByHardwareId_UnknownByRemark()
    {
        // Both cards have the same ModuleID and remark text and differ only in the byte at
        // 0x02000509. The first is expected to be named "RC-NV6" from that byte, the second "NVX"
        // from the remark.
        var proxy = Sim.Connect(@"<Controller><Port Name='COM3'><Sender><Output Index='0'>
            <Scanner ModuleID='0x4817'><Register Addr='0x02000509'>86</Register><Register Addr='0x08000008' Text='X NVX_1' /></Scanner>
            <Scanner ModuleID='0x4817'><Register Addr='0x02000509'>87</Register><Register Addr='0x08000008' Text='X NVX_1' /></Scanner>
            </Output></Sender></Port></Controller>");
        Assert.Equal("RC-NV6", new ScanBoardVersionManager().GetScanBoardCardVer(proxy, Sim.Pos(0, 0, 0)).ScanBoardName);
        Assert.Equal("NVX", new ScanBoardVersionManager().GetScanBoardCardVer(proxy, Sim.Pos(0, 0, 1)).ScanBoardName);
    }

    [Fact]
    public void GetScanBoardCardVer_ShortOrNoReply_Fails()
    {
        var proxy = Sim.Connect();
        // A one-byte reply is too short, and Sim.Pos(0, 0, 5) names a card that gives no reply;
        // both leave ReadResultInfo false.
        Sim.Scanner(0, 0).MaxReply = 1;
        Assert.False(new ScanBoardVersionManager().GetScanBoardCardVer(proxy, Sim.Pos(0, 0, 0)).ReadResultInfo);
        Assert.False(new ScanBoardVersionManager().GetScanBoardCardVer(proxy, Sim.Pos(0, 0, 5)).ReadResultInfo);
    }

    [Fact] // 001-I
    public void SenderData_CopyTo_ReplacesTheTargetsLinks()
    {
        Manager(Sim.Connect()).ReadSenderLink();
        var target = new SenderData();
        // Copying twice must replace the target's links rather than add to them, so the target
        // still holds a single link entry.
        Assert.True(Sender.CopyTo(target) && Sender.CopyTo(target));
        Assert.Equal(new[] { true, true, false, false }, target.SenderLinks.Single().LinkList);
    }
}
