/*
 * Tests of GammaReadFromScan, which reads red, green and blue gamma tables from a card, with the
 * register layout and entry width chosen by HD mode, the 22-bit flag, the multimode flag and the
 * gamma source. They also cover GammaDealCore, which builds gamma tables from a ScanBoardProperty
 * and computes grey depths. Each read case sets a few register bytes on the card and traces them
 * into one table entry.
 */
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
    /// <summary>
    /// One ScreenPortAddrInfo at port 0 of the given sender; the flags and mode pass straight to
    /// the constructor.
    /// </summary>
    private static bool Read(ILCTServerBaseProxy proxy, HDEnableMode hd, bool is22, bool multi, GammaSource source, out GammaTable table, byte sender = 0) =>
        new GammaReadFromScan(proxy, Sim.Port, new List<ScreenPortAddrInfo> { new ScreenPortAddrInfo { SenderIndex = sender, PortIndex = 0 } },
            is22, multi, hd, source).GetGammaTableFromHardware(out table);

    [Fact] // 012-A
    public void GetGammaTableFromHardware_ReadsEachLayoutFromTheCard()
    {
        GammaTable t;
        var proxy = Sim.Connect();
        var card = Sim.Scanner(0, 0);
        // Entry 255 sits at byte 510 (2 bytes an entry). Low word 0xFFFF plus the high part 3 from
        // the extension table gives 3 << 16 | 0xFFFF = 0x3FFFF.
        card.Set(AddressMappingScanner.Scanner_XbitOpenGammaBase_R_Addr + 510, 0xFF, 0xFF);
        card.Set(AddressMappingScanner.Scanner_XbitOpenGammaBase_REx_Addr + 510, 3);
        // Blue entry 0 reads the byte 5; green is never set, so all 256 of its entries are 0.
        card.Set(AddressMappingScanner.Scanner_XbitOpenGammaBase_B_Addr, 5);
        Assert.True(Read(proxy, HDEnableMode.HD8Bit, true, false, GammaSource.GetBoxGamma, out t));
        Assert.Equal(0x3FFFF, t.R_GammaTable[255]); // 8-bit low words joined with the 22-bit high parts
        Assert.Equal(5, t.B_GammaTable[0]);
        Assert.Equal(256, t.G_GammaTable.Count(v => v == 0));

        // Little-endian bytes 00 40 D1 48 give 0x48D14000, which is 0x12345 << 14; an 18-bit value
        // sits in the top of the 32-bit word.
        card.Set(AddressMappingScanner.Scanner_XbitOpenBit10GammaBase_R_Addr, 0x00, 0x40, 0xD1, 0x48);
        Assert.True(Read(proxy, HDEnableMode.HD12Bit, true, false, GammaSource.GetBoxGamma, out t));
        Assert.Equal(0x12345, t.R_GammaTable[0]); // 10-bit, 18-bit aligned
        // 00 A0 0F 00 gives 0x000FA000 = 4000 << 8, a 24-bit value in a 32-bit word; this layout
        // has 1024 entries.
        card.Set(AddressMappingScanner.Scanner_Bit10GammaBase_G_Addr, 0x00, 0xA0, 0x0F, 0x00);
        Assert.True(Read(proxy, HDEnableMode.HD8Bit, false, true, GammaSource.GetMBGetGamma, out t));
        Assert.Equal(4000, t.G_GammaTable[0]); // TBS module board, 24-bit aligned
        Assert.Equal(1024, t.G_GammaTable.Length);

        // Two bytes 34 12 give 0x1234, and the table has 256 entries.
        card.Set(AddressMappingScanner.Scanner_GammaBase_G_Addr, 0x34, 0x12);
        Assert.True(Read(proxy, HDEnableMode.HD8Bit, false, true, GammaSource.GetBoxGamma, out t));
        Assert.Equal(0x1234, t.G_GammaTable[0]); // multimode box gamma: the plain 8-bit layout, read as 8-bit
        Assert.Equal(256, t.G_GammaTable.Length);

        // Four little-endian bytes 78 56 34 12 on the sending card give the whole 32-bit value
        // 0x12345678.
        Sim.Sender().Set(0x0E102000, 0x78, 0x56, 0x34, 0x12);
        Assert.True(Read(proxy, HDEnableMode.ReadScanGamma90, false, false, GammaSource.GetBoxGamma, out t));
        Assert.Equal(0x12345678, t.G_GammaTable[0]); // the sending card at its fixed 90 Hz addresses
    }

    [Fact]
    public void GetGammaTableFromHardware_FailsOnShortRepliesMissingCardsAndNoPort()
    {
        GammaTable t;
        var proxy = Sim.Connect();
        // A 100-byte reply is too short for a table, sender 3 does not exist, and an empty port
        // list gives nothing to read.
        Sim.Scanner(0, 0).MaxReply = 100;
        Assert.False(Read(proxy, HDEnableMode.HD8Bit, false, false, GammaSource.GetBoxGamma, out t));
        Assert.False(Read(proxy, HDEnableMode.ReadScanGamma120, false, false, GammaSource.GetBoxGamma, out t, sender: 3));
        Assert.False(new GammaReadFromScan(proxy, Sim.Port, new List<ScreenPortAddrInfo>(), false, false, HDEnableMode.HD8Bit,
            GammaSource.GetBoxGamma).GetGammaTableFromHardware(out t));
    }

    private static ScanBoardProperty Board(byte grayDepth = 16) =>
        new ScanBoardProperty { GammaValue = 22, GrayDepth = grayDepth, GammaDepth = 16, MaxGammaValue = 4000 };

    [Fact] // 012-B
    public void GenerateGammaTable_FillsTheBoardsColourTables()
    {
        var board = Board();
        // 512 bytes hold 256 entries of 2 bytes; the last one, A0 0F, is 0x0FA0 = 4000, the
        // board's MaxGammaValue, and the same array is stored as the blue table.
        byte[] gamma = GammaDealCore.GenerateGammaTable(board);
        Assert.Equal(512, gamma.Length);
        Assert.Equal(new byte[] { 0xA0, 0x0F }, gamma.Skip(510));
        Assert.Equal(gamma, board.BlueGammaTable);
    }

    [Fact]
    public void GenerateGammaTable_DepthsFollowSendWayEffectiveTypeAndChip()
    {
        int[] t;
        var board = Board(14);
        Assert.True(GammaDealCore.GenerateGammaTable(out t, board, 8));
        // A 14-bit panel in a 16-bit path is shifted by 16 - 14 = 2 bits: 4000 << 2 = 16000.
        Assert.Equal(16000, t[255]); // 14-bit panel in a 16-bit path
        board.IsSetLowEffectGamma = true;
        Assert.True(GammaDealCore.GenerateGammaTable(out t, board, 8));
        Assert.Equal(4000, t[255]); // low-effective, parallel: the path takes the panel depth
        Assert.True(GammaDealCore.GenerateGammaTable(out t, Board(14), true));
        Assert.Equal(4000, t[255]); // small system, low-effective
        Assert.True(GammaDealCore.GenerateGammaTable(out t, true, board, 22, 8, 0, 1.0, DistrubutedModel.Serial_Send));
        Assert.Equal(4000 << 8, t[255]); // serial send: a 24-bit path
        Assert.True(board.Enable22BitModel);

        var ls = Board();
        // For this chip the table follows LS9918Data: entry 0 is 0, entry 1 the start value 10,
        // entry 255 the maximum 1000.
        ls.StandardLedModuleProp.DriverChipType = ChipType.Chip_LS9918;
        ls.LS9918Data.GammaMaxValue = 1000;
        ls.LS9918Data.GammaStartValue = 10;
        ls.LS9918Data.GammaShift = 1;
        Assert.True(GammaDealCore.GenerateGammaTable(out t, ls));
        Assert.Equal(new[] { 0, 10, 1000 }, new[] { t[0], t[1], t[255] });

        byte[] table;
        var one = Board();
        // 4000 / 255 is about 15.7, stored as 16 = 0x10 at red entry 1; green is left all zero.
        Assert.True(GammaDealCore.ChangeGammaTo1(10, out table, ref one));
        Assert.Equal(10, one.GammaValue);
        Assert.Equal(new byte[] { 0x10, 0 }, one.RedGammaTable.Skip(2).Take(2)); // gamma 1.0: 4000 / 255 a step
        Assert.Equal(new byte[512], one.GreenGammaTable);

        // A grey depth of 0 gives a null table, and the red table stays all zero.
        var broken = Board(0);
        Assert.Null(GammaDealCore.GenerateGammaTable(broken));
        Assert.Equal(new byte[512], broken.RedGammaTable);
    }

    [Fact] // 012-C
    public void GenerateHDRGammaTable_Core_MapsThePqSignalToThePeak()
    {
        int[] t;
        // The table has 1024 entries from 0 to 0x3FFFF, the largest 18-bit value; a peak of 0
        // makes the call fail.
        Assert.True(GammaDealCore.GenerateHDRGammaTable_Core(0, 1000, 50, 50, 50, 0, out t));
        Assert.Equal(1024, t.Length);
        Assert.Equal(new[] { 0, 0x3FFFF }, new[] { t[0], t[1023] });
        Assert.False(GammaDealCore.GenerateHDRGammaTable_Core(0, 0, 50, 50, 50, 0, out t));
    }

    [Fact] // 012-D
    public void SmallMaths_GreyLevelsDepthAndXbitPick()
    {
        // 70000 gives the same 16 as 65536, so the result stops at 16.
        Assert.Equal(new byte[] { 11, 13, 16, 16 }, new[] { 1000, 5000, 65536, 70000 }.Select(GammaDealCore.GetGrayScaleByGclkNumPerRef));
        var board = Board();
        // Without the 18-bit flags depth 14 stays 14; with both flags set, 14 and 15 both become
        // 16.
        Assert.Equal(14, GammaDealCore.TransforGrayDepth18Bit(board, 14));
        board.IsSupport18BitGammaV2 = board.Enable18BitModel = true;
        Assert.Equal(new[] { 16, 16 }, new[] { GammaDealCore.TransforGrayDepth18Bit(board, 14), GammaDealCore.TransforGrayDepth18Bit(board, 15) });
        Assert.Equal(1, GammaDealCore.GetLowXbitParamValue(true, 1, 2));
    }
}
