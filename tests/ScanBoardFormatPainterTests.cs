/*
 * Reads a simulated receiving card back into a ScanBoardProperty through ScannerReaderOperate and
 * packs it into a scan-board binary with GetBin. PrepareCard writes raw register blocks on output
 * 1 for the reader to decode, and Pos(0, 1, 0) addresses that same card. Find walks the binary's
 * length-prefixed records after its 64-byte header. Further cases cover LS9960 and register-based
 * chips, the XML fallback after a failed read, and unknown or absent cards.
 */
using System;
using System.Text;
using Nova.LCT.Message.Client;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.Common;
using ScanBoardFormatPainter;
using ScanBoardFormatPainter.Mode;
using Xunit;

// 019
public class ScanBoardFormatPainterTests
{
    /// <summary>Puts into the receiving card on output 1 with an ICN2065 parameter table (8 scan lines, 16 points) and a few blocks.</summary>
    private static SimCard PrepareCard(int chipCode)
    {
        SimCard card = Sim.Scanner(1, 0);
        // Byte 0 is the gamma value 0x40 checked later, bytes 5 and 6 hold the chip code low byte
        // first, and byte 7 is the scan-line count.
        card.Set(0x02000000, 0x40, 0, 0, 0, (byte)chipCode, (byte)(chipCode >> 8), 8);
        // The point count 16 is written low byte first.
        card.Set(0x0200001D, 16, 0);
        card.Set(0x020004FD, 0x99);                    // 0x02000400 [253]: white bright
        card.Set(0x05000000, 1, 2, 3);                 // red gamma table
        card.Set(0x03000000, 7, 6, 5);                 // point table
        card.Set(0x1C000100, 7, 6, 5, 4, 3, 2, 1, 0);  // first point of each scan line
        card.Set(0x16000000, 12, 5, 0, 0, 0, 0, 0, 0, 0, 0, 0x01, 0x80);  // cabinet: 12.05 kg, 384 px wide
        return card;
    }

    [Fact] // 019-A
    public void ReadScanBorad_DecodesTheCardsBlocks()
    {
        var proxy = Sim.Connect();
        PrepareCard(ChipType.Chip_ICN2065.ChipCode);
        var op = new ScannerReaderOperate(proxy, Sim.Pos(0, 1, 0), false);
        op.ReadScanBorad(out ScanBoardProperty prop, out ReadResult res);

        Assert.Equal(ReadResult.Success, res);
        Assert.Equal(ChipType.Chip_ICN2065, prop.StandardLedModuleProp.DriverChipType);
        Assert.Equal(0x40, prop.GammaValue);
        Assert.Equal(0x99, prop.WhiteBright);
        // Only three gamma bytes were written, so the fourth is expected to read back as zero.
        Assert.Equal(new byte[] { 1, 2, 3, 0 }, prop.RedGammaTable.AsSpanPrefix(4));
        Assert.Equal(32, prop.StandardLedModuleProp.PointTableData.Length);
        Assert.Equal(7, prop.StandardLedModuleProp.PointTableData[0]);
        // Eight per-line codes come from the 0x1C000100 block and the ninth entry stays zero.
        Assert.Equal(new byte[] { 7, 6, 5, 4, 3, 2, 1, 0, 0 }, prop.StandardLedModuleProp.NewScanABCDCode.AsSpanPrefix(9));
        Assert.Equal(12.05f, prop.CabinetInfo.Weight, 3);
        Assert.Equal(384, prop.CabinetInfo.PixelWidth);
        Assert.False(op.GetIsSendXML()); // 019-D
    }

    [Fact] // 019-B, 019-C
    public void GetBin_PacksTheBlocksWithUpdatedPointTable()
    {
        var proxy = Sim.Connect();
        PrepareCard(ChipType.Chip_ICN2065.ChipCode);
        var op = new ScannerReaderOperate(proxy, Sim.Pos(0, 1, 0), false);
        op.ReadScanBorad(out ScanBoardProperty prop, out ReadResult res);
        // Both updates replace block contents before packing, so the records found below carry
        // 0xAA and 0xCC rather than what was read from the card.
        op.UpdatePointTable(new byte[] { 0xAA, 0xBB });
        op.UpdateIrRegularDataGroupOutputInfo(new byte[] { 0xCC });

        byte[] bin = op.GetBin();
        // The header holds the ASCII tag, the total length at offset 4, a CRC at offset 8 over
        // everything after the 64-byte header with seed 0x5555, and 1001 at offset 10.
        Assert.Equal("RCCB", Encoding.ASCII.GetString(bin, 0, 4));
        Assert.Equal(bin.Length, BitConverter.ToInt32(bin, 4));
        Assert.Equal(CustomTransform.CaculateCRC(bin, 64, bin.Length - 64, 0x5555), BitConverter.ToUInt16(bin, 8));
        Assert.Equal(1001, BitConverter.ToUInt16(bin, 10));

        // Each record starts with its total length; the point record's 34 is a 32-byte record
        // header plus the two bytes given to UpdatePointTable, whose first byte therefore sits at
        // offset 32.
        int pointRecord = Find(bin, 0x04000000u);
        Assert.Equal(34, BitConverter.ToInt32(bin, pointRecord));
        Assert.Equal(0xAA, bin[pointRecord + 32]);
        Assert.Equal(0xCC, bin[Find(bin, 0x28000000u) + 32]);
        Assert.Equal(-1, Find(bin, 0x02000200u));
        // The reset record ends the binary: it is 33 bytes, 32 of header and one of data, and
        // carries 2000 at offset 14.
        int reset = Find(bin, 0x01000012u);
        Assert.Equal(2000, BitConverter.ToUInt16(bin, reset + 14));
        Assert.Equal(bin.Length, reset + 33);

        Assert.Equal(bin.Length, op.GetBin().Length); // a second call adds no second reset record
    }

    [Fact] // 019-D
    public void LsChip_ParamReadFails_ConfigGoesAsXml()
    {
        var proxy = Sim.Connect();
        PrepareCard(ChipType.Chip_LS9960.ChipCode);
        var painter = new FormatPainter(false);
        Assert.True(painter.ReadFormatPainterData(proxy, Sim.Pos(0, 1, 0)));
        proxy.UnRegister();
        // Unregistering the proxy makes this second read fail, and that failure switches the
        // painter to sending its configuration as XML.
        painter.GetScanBoardPropertyByData(proxy, Sim.Pos(0, 1, 0), out ScanBoardProperty prop, out ReadResult res);
        Assert.True(painter.GetIsSendXML());
    }

    [Fact]
    public void ReadScanBorad_LsChip_TakesItsPmDataFromTheLongRead()
    {
        var proxy = Sim.Connect();
        // Offset 0x7FF into the 0x0E000000 block is byte 2047 of PmData, the last byte checked
        // below.
        PrepareCard(ChipType.Chip_LS9960.ChipCode).Set(0x0E0007FF, 0x77);
        var op = new ScannerReaderOperate(proxy, Sim.Pos(0, 1, 0), false);
        op.ReadScanBorad(out ScanBoardProperty prop, out ReadResult res);
        Assert.Equal(ReadResult.Success, res);
        Assert.Equal(0x77, prop.LS9960Data.PmData[2047]);
        Assert.False(op.GetIsSendXML());
    }

    [Fact]
    public void ReadScanBorad_ChipRegisterBlocksGoToTheChipProperty()
    {
        var proxy = Sim.Connect();
        // MBI5359 register data is read from the 0x1B000000 block into RegisterData; the GW6808
        // block at 0x0F000000 supplies ConfigValue2 from its second byte.
        PrepareCard(ChipType.Chip_MBI5359.ChipCode).Set(0x1B000000, 0x35, 0x59);
        new ScannerReaderOperate(proxy, Sim.Pos(0, 1, 0), false).ReadScanBorad(out ScanBoardProperty prop, out ReadResult res);
        Assert.Equal(ReadResult.Success, res);
        Assert.Equal(new byte[] { 0x35, 0x59 }, ((Chip5359RGBExtendProperty)prop.ChipPropey).RegisterData.AsSpanPrefix(2));

        PrepareCard(ChipType.Chip_GW6808.ChipCode).Set(0x0F000000, 0x68, 0x08);
        new ScannerReaderOperate(proxy, Sim.Pos(0, 1, 0), false).ReadScanBorad(out prop, out res);
        Assert.Equal(0x08, ((ChipGW6808ExtendProperty)prop.ChipPropey).ConfigValue2);
    }

    [Fact]
    public void ReadScanBorad_UnknownChipOrSilentCard_Fails()
    {
        var proxy = Sim.Connect();
        // Chip code 0 matches no supported IC, so the read ends with NotSupportIC.
        PrepareCard(0);
        var op = new ScannerReaderOperate(proxy, Sim.Pos(0, 1, 0), false);
        op.ReadScanBorad(out ScanBoardProperty prop, out ReadResult res);
        Assert.Equal(ReadResult.NotSupportIC, res);

        op = new ScannerReaderOperate(proxy, Sim.Pos(0, 2, 0), false); // output 2 has no cable
        op.ReadScanBorad(out prop, out res);
        // A card that does not answer yields no property at all, together with ReadFailed.
        Assert.Null(prop);
        Assert.Equal(ReadResult.ReadFailed, res);
    }

    /// <summary>Offset of the record for addr in a scan-board binary, or -1.</summary>
    private static int Find(byte[] bin, uint addr)
    {
        // Starts after the 64-byte header and steps by each record's leading int32 length,
        // comparing the uint32 address stored at offset 6 of the record.
        for (int at = 64; at < bin.Length; at += BitConverter.ToInt32(bin, at))
        {
            if (BitConverter.ToUInt32(bin, at + 6) == addr) return at;
        }
        return -1;
    }
}

internal static class ArrayPrefix
{
    /// <summary>
    /// Copies the first n bytes into a new array so that whole-array equality can check just a
    /// prefix; an n beyond the source length makes Array.Copy throw.
    /// </summary>
    public static byte[] AsSpanPrefix(this byte[] a, int n)
    {
        var r = new byte[n];
        Array.Copy(a, r, n);
        return r;
    }
}
