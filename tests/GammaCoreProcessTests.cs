using System.Collections.Generic;
using System.Linq;
using GammaCoreProcess;
using LCT.DataManager.TGDataManager;
using Nova.LCT.Common.Gamma;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using Xunit;

public class GammaCoreProcessTests
{
    private static bool Read(ILCTServerBaseProxy proxy, HDEnableMode hd, bool is22, bool multi, GammaSource source, out GammaTable table, byte sender = 0) =>
        new GammaReadFromScan(proxy, Sim.Port, new List<ScreenPortAddrInfo> { new ScreenPortAddrInfo { SenderIndex = sender, PortIndex = 0 } },
            is22, multi, hd, source).GetGammaTableFromHardware(out table);

    [Fact] // 012-A
    public void GetGammaTableFromHardware_ReadsEachLayoutFromTheCard()
    {
        GammaTable t;
        var proxy = Sim.Connect();
        var card = Sim.Scanner(0, 0);
        card.Set(AddressMappingScanner.Scanner_XbitOpenGammaBase_R_Addr + 510, 0xFF, 0xFF);
        card.Set(AddressMappingScanner.Scanner_XbitOpenGammaBase_REx_Addr + 510, 3);
        card.Set(AddressMappingScanner.Scanner_XbitOpenGammaBase_B_Addr, 5);
        Assert.True(Read(proxy, HDEnableMode.HD8Bit, true, false, GammaSource.GetBoxGamma, out t));
        Assert.Equal(0x3FFFF, t.R_GammaTable[255]); // 8-bit low words joined with the 22-bit high parts
        Assert.Equal(5, t.B_GammaTable[0]);
        Assert.Equal(256, t.G_GammaTable.Count(v => v == 0));

        card.Set(AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_R_Addr, 0x00, 0x40, 0xD1, 0x48);
        Assert.True(Read(proxy, HDEnableMode.HD12Bit, true, false, GammaSource.GetBoxGamma, out t));
        Assert.Equal(0x12345, t.R_GammaTable[0]); // 10-bit, 18-bit aligned
        card.Set(AddressMappingScanner.Scanner_Bit10GammaBase_G_Addr, 0x00, 0xA0, 0x0F, 0x00);
        Assert.True(Read(proxy, HDEnableMode.HD8Bit, false, true, GammaSource.GetMBGetGamma, out t));
        Assert.Equal(4000, t.G_GammaTable[0]); // TBS module board, 24-bit aligned
        Assert.Equal(1024, t.G_GammaTable.Length);

        Sim.Sender().Set(0x0E102000, 0x78, 0x56, 0x34, 0x12);
        Assert.True(Read(proxy, HDEnableMode.ReadScanGamma90, false, false, GammaSource.GetBoxGamma, out t));
        Assert.Equal(0x12345678, t.G_GammaTable[0]); // the sending card at its fixed 90 Hz addresses
    }

    [Fact]
    public void GetGammaTableFromHardware_FailsOnShortRepliesMissingCardsAndNoPort()
    {
        GammaTable t;
        var proxy = Sim.Connect();
        Sim.Scanner(0, 0).MaxReply = 100;
        Assert.False(Read(proxy, HDEnableMode.HD8Bit, false, false, GammaSource.GetBoxGamma, out t));
        Assert.False(Read(proxy, HDEnableMode.ReadScanGamma120, false, false, GammaSource.GetBoxGamma, out t, sender: 3));
        Assert.False(new GammaReadFromScan(proxy, Sim.Port, new List<ScreenPortAddrInfo>(), false, false, HDEnableMode.HD8Bit,
            GammaSource.GetBoxGamma).GetGammaTableFromHardware(out t));
    }
}
