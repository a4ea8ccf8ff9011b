/*
 * Runs TBSGammaOperateProcessor against the simulated controller and checks what gamma data lands
 * on the cards. Run starts a processor and blocks up to ten seconds for the result delivered
 * through ResultFunc. New builds a processor with Inner distribution and 16-bit depths, and with
 * an empty redundancy map unless one is given. Other tests call the processor's helpers directly:
 * video-source detection, value layout, gray depth, gamma arrays, and single-register writes and
 * reads. Video-source detection and GetScannerData first need the server adapter wired to the
 * proxy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.Common.Gamma;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.LCTWebService;
using SelveTra;
using SelveTra.Config;
using TbsBrightGamma;
using Xunit;

public class TbsBrightGammaTests
{
    /// <summary>
    /// A gamma_max of 4000 is 0x0FA0, which shows up below as the bytes A0 0F, low byte first.
    /// </summary>
    private static readonly GammaParameter Param = new GammaParameter { gamma = 2.2, lumratio = 1, gamma_max = 4000 };

    /// <summary>
    /// Targets one output of sender 0 on the simulated port.
    /// </summary>
    private static Dictionary<string, List<ScreenPortAddrInfo>> Ports(byte output) =>
        new Dictionary<string, List<ScreenPortAddrInfo>> { { Sim.Port, new List<ScreenPortAddrInfo> { new ScreenPortAddrInfo { SenderIndex = 0, PortIndex = output } } } };

    private static ResultData Run(TBSGammaOperateProcessor p)
    {
        ResultData result = null;
        var done = new ManualResetEvent(false);
        p.ResultFunc = (s, r) => { result = r; done.Set(); };
        p.Start();
        Assert.True(done.WaitOne(10000));
        return result;
    }

    private static TBSGammaOperateProcessor New(Dictionary<string, List<ScreenPortAddrInfo>> ports, GammaParameter param,
        Dictionary<string, Dictionary<string, SenderRedundancyInfo>> redundancy = null, List<ScanBoardPosition> positions = null) =>
        new TBSGammaOperateProcessor(ports, Sim.Connect(), param, redundancy ?? new Dictionary<string, Dictionary<string, SenderRedundancyInfo>>(), positions)
        { distrubuted = DistrubutedModel.Inner, gray = new[] { 16, 16 }, SelectedPortName = Sim.Port };

    [Fact] // 020-A
    public void Run_WritesTheTablesToEveryCardOfThePortAndSavesTheSettings()
    {
        // Clearing the saved gamma_max first means the final assert proves that the run stored
        // 4000.
        GammaConfig.SetSetting("gamma_max", "0");
        var result = Run(New(Ports(0), Param));

        Assert.Equal(ReplyPackageResult.Succeed, result.ReplyPackageResult);
        // Both cards on output 0 are written; the card on output 1 is not targeted and stays zero.
        foreach (var card in new[] { Sim.Scanner(0, 0), Sim.Scanner(0, 1) })
        {
            Assert.Equal(new byte[] { 0xA0, 0x0F }, card.Get(AddressMapping.ScannerGammaMaxAddr, 2));
            // The 1536-byte table repeats its first 512 bytes at offset 1024. Bytes 510 and 511,
            // the last 16-bit entry of the first copy, hold gamma_max.
            byte[] table = card.Get(AddressMapping.Scanner8BitVideoSource16BitGammaAddr, 1536);
            Assert.Equal(table.Take(512), table.Skip(1024));
            Assert.Equal(new byte[] { 0xA0, 0x0F }, table.Skip(510).Take(2));
        }
        Assert.Equal(new byte[2], Sim.Scanner(1, 0).Get(AddressMapping.ScannerGammaMaxAddr, 2));
        Assert.Equal("4000", GammaConfig.GetSetting("gamma_max"));
    }

    [Fact]
    public void Run_BackupPortAndPositionListAlsoGetTheTables_FailuresGiveFail()
    {
        // The entry keyed 0-0- names output 1 of sender 0 as a backup, so the card on output 1
        // also gets the tables.
        var redundancy = new Dictionary<string, Dictionary<string, SenderRedundancyInfo>>
        { { Sim.Port, new Dictionary<string, SenderRedundancyInfo> { { "0-0-", new SenderRedundancyInfo { SlaveSenderIndex = 0, SlavePortIndex = 1 } } } } };
        Assert.Equal(ReplyPackageResult.Succeed, Run(New(Ports(0), Param, redundancy)).ReplyPackageResult);
        Assert.Equal(new byte[] { 0xA0, 0x0F }, Sim.Scanner(1, 0).Get(AddressMapping.ScannerGammaMaxAddr, 2));

        // With -1 for every index, Sender distribution and no port map, the card on output 1 is
        // reached too. At offset 1020 of its 24-bit table, the last four-byte entry, the value
        // reads as 4000 shifted left by 16.
        var all = new List<ScanBoardPosition> { new ScanBoardPosition { SenderIndex = -1, PortIndex = -1, ScanBdIndex = -1 } };
        var p = New(null, Param, positions: all);
        p.distrubuted = DistrubutedModel.Sender;
        Assert.Equal(ReplyPackageResult.Succeed, Run(p).ReplyPackageResult);
        Assert.Equal(4000 << 16, System.BitConverter.ToInt32(Sim.Scanner(1, 0).Get(AddressMapping.Scanner8BitVideoSource24BitGammaAddr + 1020, 4), 0));

        // an unlinked port, no target at all, a gamma the library refuses
        Assert.Equal(ReplyPackageResult.Fail, Run(New(Ports(2), Param)).ReplyPackageResult);
        // With neither ports nor positions there is nothing to write, and the run fails.
        Assert.Equal(ReplyPackageResult.Fail, Run(New(null, Param)).ReplyPackageResult);
        var bad = Param;
        bad.gamma = 0;
        Assert.Equal("SendGammaTableFail", Run(New(Ports(0), bad)).ResultMsg);
        var throws = new TBSGammaOperateProcessor(Ports(0), Sim.Connect(), Param, null) { distrubuted = DistrubutedModel.Inner, gray = new[] { 16, 16 } };
        Assert.Equal("SendGammaTableFail", Run(throws).ResultMsg); // no redundancy map: the exception branch
    }

    [Fact] // 020-B
    public void GetVideoSourceFormat_ReadsTheSourceByteOfTheFirstCard()
    {
        var proxy = Sim.Connect();
        // Video-source detection reads through the adapter's server proxy, so the proxy is
        // registered there first; setting it back to null makes detection fail.
        var adapter = MarsServiceCommunicationWindowsMessageAdapter.Instance();
        adapter.SetServerProxyDic(SoftwareSystemType.Server, proxy);
        ApplicationService.Instance().SetMarsServiceCommunicationAdapter(adapter);
        var p = new TBSGammaOperateProcessor(Ports(0), proxy, Param, null);

        // Source byte 0x10 maps to Bit8, 0x01 to Bit10 and 0x11 to Bit10HDR; 0x02 matches none and
        // returns false.
        Sim.Sender().Set(AddressMapping.ScannerVideoSourceFormatAddr, 0x10);
        Assert.True(p.GetVideoSourceFormat());
        Assert.Equal(GammaSource.Bit8, p.gammaType);
        Sim.Sender().Set(AddressMapping.ScannerVideoSourceFormatAddr, 0x01);
        Assert.True(p.GetVideoSourceFormat());
        Assert.Equal(GammaSource.Bit10, p.gammaType);
        Sim.Sender().Set(AddressMapping.ScannerVideoSourceFormatAddr, 0x11);
        Assert.True(p.GetVideoSourceFormat());
        Assert.Equal(GammaSource.Bit10HDR, p.gammaType);
        Sim.Sender().Set(AddressMapping.ScannerVideoSourceFormatAddr, 0x02);
        Assert.False(p.GetVideoSourceFormat());
        adapter.SetServerProxyDic(SoftwareSystemType.Server, null);
        Assert.False(p.GetVideoSourceFormat());
    }

    [Fact] // 020-C
    public void Helpers_LayOutValuesAndMapTablesToAddresses()
    {
        var p = new TBSGammaOperateProcessor(null, null, Param, null) { distrubuted = DistrubutedModel.Inner, gray = new[] { 16, 16 } };
        // 0x12345 shifted left by 18 is 0x48D14000, written low byte first as 00 40 D1 48.
        Assert.Equal(new byte[] { 0x00, 0x40, 0xD1, 0x48 }, p.GammaT(new[] { 0x12345 }, 4, 0, 18));
        Assert.Equal(new byte[] { 0x01, 0x00 }, p.GammaT(new[] { 0x12345 }, 2, 1));
        // The expected depths match the bits the GCLK count needs: 5000 lies between 4096 and 8192
        // and gives 13, and 100000 is held at 16.
        Assert.Equal(13, p.GetGrayScaleByGclkNumPerRef(5000));
        Assert.Equal(16, p.GetGrayScaleByGclkNumPerRef(100000));

        bool ok;
        var low = p.GetGammaArr(out ok, new GammaParameter { gamma = 2.2, lumratio = 1, gamma_max = 4000, low_effect = 1 }, 8, 0, 16, 14);
        Assert.True(ok);
        Assert.Equal(4000, low[false][255]); // low-effective: both depths become the 12 bits of gamma_max, not 14 and 16
    }

    [Fact] // 020-D
    public void CommonSendCommand_WritesOneRegister_GetScannerDataReadsIt()
    {
        var proxy = Sim.Connect();
        var p = new TBSGammaOperateProcessor(null, proxy, Param, null);
        // After the port, the arguments are sender, output and card, as the check on Scanner(0, 1)
        // shows. The same call aimed at output 2, where no card answers, returns false.
        Assert.True(p.CommonSendCommand(0x03000020, "T", new byte[] { 1, 2 }, Sim.Port, 0, 0, 1));
        Assert.Equal(new byte[] { 1, 2 }, Sim.Scanner(0, 1).Get(0x03000020, 2));
        Assert.False(p.CommonSendCommand(0x03000020, "T", new byte[] { 1 }, Sim.Port, 0, 2, 0));

        var adapter = MarsServiceCommunicationWindowsMessageAdapter.Instance();
        adapter.SetServerProxyDic(SoftwareSystemType.Server, proxy);
        ApplicationService.Instance().SetMarsServiceCommunicationAdapter(adapter);
        // The byte is planted with Sim.Sender and read back as a single byte through
        // GetScannerData once the adapter holds the proxy.
        Sim.Sender().Set(0x03000030, 9);
        Assert.Equal(new byte[] { 9 }, p.GetScannerData(1, 0x03000030, Sim.Port, 0, 0, 0));
    }
}
