/*
 * Tests link reading, first-link search, alive-card search, the scanner idle check, mapping-dot
 * writes and screen grouping against a simulated controller built from small XML layouts. Display
 * turns (sender, port) pairs into display info, and the local Screen helper groups displays under
 * one port.
 */
using System.Collections.Generic;
using System.Linq;
using LCT.DataManager.CommonDataManager;
using LCT.DataManager.TGDataManager;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.UI;
using Xunit;

public class LCTTests
{
    /// <summary>
    /// Sender 0's output 0 has Link='false', and sender 1's output 3 has one receiving card, so
    /// sender 1, port 3 is the only linked output.
    /// </summary>
    private const string TwoSenders = @"<Controller><Port Name='COM3'>
        <Sender><Output Index='0' Link='false'/></Sender>
        <Sender><Output Index='3'><Scanner/></Output></Sender></Port></Controller>";

    /// <summary>
    /// Builds a display whose receiving-card regions are just the given (sender, port) pairs, in
    /// the order given.
    /// </summary>
    private static ComplexLEDDisplayInfo Display(params (byte sender, byte port)[] cards) =>
        new ComplexLEDDisplayInfo { ScanBoardInfoList = cards.Select(c => new ScanBoardRegionInfo { SenderIndex = c.sender, PortIndex = c.port }).ToList() };

    [Fact] // 004-A
    public void SenderPortLink_DecodesTheLinkBytesOfOneOrAllSenders()
    {
        var accessor = new SenderPortLinkAccessor(Sim.Connect(TwoSenders));
        Assert.True(accessor.GetSenderPortLinkBySender(Sim.Port, 1, out var one));
        // Sender 1's list has one flag per output, with only output 3 set.
        Assert.Equal(new[] { false, false, false, true }, one.Single().LinkList);
        Assert.True(accessor.GetSenderPortStatusByCom(Sim.Port, out var all));
        // Reading by port returns both senders in index order, and sender 0 has no link set.
        Assert.Equal(new[] { 0, 1 }, all.Select(s => s.SenderIndex));
        Assert.DoesNotContain(true, all[0].LinkList);
    }

    [Fact] // 004-A, 006-A
    public void SenderPortLink_ModelWithTwentyOutputs_ReadsTheLinkPastOutput16()
    {
        TestUtil.WithCardModels("<Card ModelId='0x1320' PortNumber='20'/>", () => // 0x1320: a model ID chosen here
        {
            // The 20-output model makes the link list 20 long, so output 18 lies past the first 16
            // outputs.
            var proxy = Sim.Connect("<Controller><Port Name='COM3'><Sender ModuleID='0x1320'><Output Index='18'/></Sender></Port></Controller>");
            var linked = Enumerable.Range(0, 20).Select(i => i == 18);
            Assert.True(new SenderPortLinkAccessor(proxy).GetSenderPortLinkBySender(Sim.Port, 0, out var links));
            Assert.Equal(linked, links.Single().LinkList);
            Assert.True(new LCT.DataManager.EquipmentManager.EquipmentAcquisition(proxy).DataAcquisition(out var status));
            // EquipmentAcquisition reports the same per-output link as the accessor.
            Assert.Equal(linked, status.Single().PortStatusList.Select(p => p.PortLink));
        });
    }

    [Fact]
    public void SenderPortLink_PortNotInTheTable_Fails()
    {
        // COM9 is not in the layout, so the call fails but still returns an empty list rather than
        // null.
        Assert.False(new SenderPortLinkAccessor(Sim.Connect()).GetSenderPortStatusByCom("COM9", out var list));
        Assert.Empty(list);
    }

    [Fact] // 004-G
    public void SenderLinkStatus_CopyTo_ReplacesTheTargetsLinks()
    {
        new SenderPortLinkAccessor(Sim.Connect(TwoSenders)).GetSenderPortLinkBySender(Sim.Port, 1, out var links);
        var target = new LCT.DataManager.CommonDataManager.Mode.SenderLinkStatus();
        // Both copies succeed and the target ends with the same four flags, so CopyTo replaces the
        // links rather than appending them.
        Assert.True(links[0].CopyTo(target) && links[0].CopyTo(target));
        Assert.Equal(new[] { false, false, false, true }, target.LinkList);
    }

    [Fact] // 004-B
    public void HardWareFirstLink_FindsTheFirstSenderAndPortWithALink()
    {
        var proxy = Sim.Connect(TwoSenders);
        var firstLink = new HardWareFirstLink();
        Assert.True(firstLink.GetFirstLinkScanBdPos(proxy, Sim.Port, out var pos));
        // Sender 0 has no link, so the search moves on to sender 1 and finds port 3, card 0.
        Assert.Equal((1, 3, 0), (pos.SenderIndex, pos.PortIndex, pos.ScanBdIndex));
        Assert.Equal(3, firstLink.GetFirstLinkScanBdPos(proxy, Sim.Port, 2).PortIndex);
        Assert.Equal(new[] { false, false, false, true }, firstLink.GetSenderLinkList(proxy, Sim.Port, 1));
    }

    [Fact]
    public void HardWareFirstLink_NoLinkOrNoAnswer_GivesNoPosition()
    {
        var proxy = Sim.Connect(TwoSenders);
        // Once this byte of sender 1 is zeroed, the search finds no linked output.
        Sim.Sender(1).Set(0x0200001F, 0);
        var firstLink = new HardWareFirstLink();
        Assert.False(firstLink.GetFirstLinkScanBdPos(proxy, Sim.Port, out _));
        // A sender index that gives no answer yields -1, and an unknown port yields a null list.
        Assert.Equal(-1, firstLink.GetSenderLink(proxy, Sim.Port, 2));
        Assert.Null(firstLink.GetSenderLinkList(proxy, "COM9", 0));
    }

    [Fact] // 004-C
    public void GetAliveScan_TakesTheFirstOutputWhoseCardAnswers()
    {
        // Regions are tried in the given order; port 2 has no card that answers, so port 1 is the
        // result, and a list of only unanswered ports gives null.
        var info = HardWareFirstLink.GetAliveScan(Sim.Connect(), Sim.Port, Display((0, 2), (0, 1), (0, 0)));
        Assert.Equal((Sim.Port, 0, 1, 0), (info.Com, info.Sender, info.Port, info.Scanner));
        Assert.Null(HardWareFirstLink.GetAliveScan(Sim.Connect(), Sim.Port, Display((0, 2), (0, 3))));
    }

    [Fact] // 004-D
    public void CheckScannerIsFree_TrueOnlyWhenTheFpgaStateIsZero()
    {
        var proxy = Sim.Connect();
        // The card is idle while its state byte is 0; setting it to 1 makes the check false, and
        // so does a position with no card.
        Assert.True(HardwarePoll.CheckScannerIsFree(proxy, Sim.Pos(0, 0, 1), 2000, 10, 3));
        Sim.Scanner(0, 1).Set(0x0A000000, 1);
        Assert.False(HardwarePoll.CheckScannerIsFree(proxy, Sim.Pos(0, 0, 1), 2000, 10, 3));
        Assert.False(HardwarePoll.CheckScannerIsFree(proxy, Sim.Pos(0, 2, 0), 2000, 10, 3));
    }

    [Fact] // 004-E
    public void SendMappingDataToScan_WritesPositionAndColourToEveryAddressedCard()
    {
        var proxy = Sim.Connect();
        // Scanner index -1 reaches every card on sender 0, port 0; each card gets position 3 and
        // the colour byte, while port 1 stays zero.
        new DataMappingDotScreen(proxy, Sim.Pos(0, 0, -1)).SendMappingDataToScan(3, false, MappingDotScreen.Red);
        Assert.Equal(new byte[] { 3, 0xC1 }, Sim.Scanner(0, 1).Get(AddressMappingScanner.Scanner_MappingDotScreenAddr, 2));
        Assert.Equal(new byte[] { 3, 0xC1 }, Sim.Scanner(0, 0).Get(AddressMappingScanner.Scanner_MappingDotScreenAddr, 2));
        Assert.Equal(new byte[2], Sim.Scanner(1, 0).Get(AddressMappingScanner.Scanner_MappingDotScreenAddr, 2));
    }

    [Fact] // 004-F
    public void DisplayScreenCommon_KeepsOnlyScreensSharingNoSender()
    {
        PhysicalDisplayInfo Screen(params ILEDDisplayInfo[] displays) =>
            new PhysicalDisplayInfo { LedInfoDic = new Dictionary<string, List<ILEDDisplayInfo>> { { Sim.Port, displays.ToList() } } };
        // Screens 0 and 1 both use sender 1, screen 2 uses only sender 2, and screen 3 is empty;
        // only index 2 is returned.
        var screens = new List<PhysicalDisplayInfo> { Screen(Display((0, 0)), Display((1, 0))), Screen(Display((1, 2))), Screen(Display((2, 0), (2, 1))), Screen() };
        var common = new DisplayScreenCommon();
        Assert.Equal(new[] { 2 }, common.GetPhysicalInfoDisjointKeys(screens));
        // Screen 2 has two ports under one sender, and screen 0 lists senders 0 and 1 in that
        // order.
        Assert.Equal(2, common.GetAllScreenPortAddrDic(screens[2])[Sim.Port].Count);
        Assert.Equal(new byte[] { 0, 1 }, common.GetAllScreenSenderAddrDic(screens[0])[Sim.Port].Select(s => s.SenderIndex));
    }
}
