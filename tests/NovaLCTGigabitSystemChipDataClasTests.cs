/*
 * Checks the MBI6353 chip support end to end: the factory lookup that yields its info and
 * calculator, the calculator's gray-depth and GCLK answers, and the RGBV extended property. The
 * property tests cover register defaults, named fields, cloning, the 128-byte special group, the
 * current-gain table and the parameter-table length rules. Each test builds its own objects, so no
 * state is shared between tests. 002-C casts the property returned by
 * ScanBoardProperty.GetChipPropeyByChipType to the concrete MBI6353 type.
 */
using Nova.LCT.GigabitSystem.ChipDataClass;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.ChipMaker;
using Nova.LCT.GigabitSystem.Common;
using Xunit;

// 002
public class NovaLCTGigabitSystemChipDataClasTests
{
    [Fact] // 002-A
    public void ChipFactory_FindsMBI6353Info()
    {
        // The info returned for the MBI6353 must be the concrete type and carry its own
        // calculator, which the last assert checks.
        ChipInfoBase info = ChipDataMaker.GetChipInfo(ChipType.Chip_MBI6353);
        Assert.IsType<ChipMBI6353Info>(info);
        Assert.Equal("MBI6353", info.ChipName);
        Assert.Equal(35, info.DriverFunction);
        Assert.Equal(ChipEffectiveType.LowEffective, info.HighOrLowEffective.EffectiveType);
        Assert.IsType<ChipMBI6353Caculator>(info.CommonCaculator);
    }

    [Fact] // 002-B
    public void Caculator_GrayDepthGclkInfoAndShiftUnits()
    {
        var calc = new ChipMBI6353Caculator();
        // The expected depths match the bits needed to count the GCLKs: 1024 is exactly 2 to the
        // 10th and gives 10, 10000 lies between 8192 and 16384 and gives 14, and 70000 would need
        // 17 but is held at 16.
        Assert.Equal(14, calc.GetGrayScaleByGclkNumPerRef(null, 10000));
        Assert.Equal(10, calc.GetGrayScaleByGclkNumPerRef(null, 1024));
        Assert.Equal(16, calc.GetGrayScaleByGclkNumPerRef(null, 70000));
        Assert.Equal(4096, calc.CaculateShiftUnitNum(64, 32, 1024, DataDirectionType.L2R_T2B, 256, 128));

        var prop = new ScanBoardProperty { ChipPropey = ScanBoardProperty.GetChipPropeyByChipType(ChipType.Chip_MBI6353) };
        // With the default MBI6353 chip property the GCLK count comes out one more than the valid
        // count, 257 against 256.
        Assert.True(calc.GetGclkInfoByPartNumPerRef(prop, out int gclk, out int valid, out int bright));
        Assert.Equal(257, gclk);
        Assert.Equal(256, valid);
        // A property of another chip type makes the same call return false instead of producing
        // numbers.
        prop.ChipPropey = ScanBoardProperty.GetChipPropeyByChipType(ChipType.Chip_ICN2065);
        Assert.False(calc.GetGclkInfoByPartNumPerRef(prop, out gclk, out valid, out bright));
    }

    [Fact] // 002-C
    public void ExtendProperty_NamedFieldsDefaultsAndClone()
    {
        var p = (ChipMBI6353RGBVExtendProperty)ScanBoardProperty.GetChipPropeyByChipType(ChipType.Chip_MBI6353);
        // Defaults are written into the register banks before the named accessors below read them
        // back.
        p.SetChipRegisterDefaultValue();
        Assert.True(p.PllControl);
        Assert.Equal(0x30, p.M);
        Assert.Equal(2, p.Ms);
        Assert.Equal(9, p.P);
        Assert.Equal(0xC8, p.DieTime);
        p.GrayDepth = 14;
        p.SubField = 16;
        p.ScanType = 32;
        p.IsAdvancedMode = true;
        Assert.Equal(14, p.GrayDepth);
        Assert.Equal(16, p.SubField);
        // The named fields are stored in register words: after the setters, the low six bits of
        // the first blue register are expected to be 31.
        Assert.Equal(31, p.BlueProperty.RegisterArray[0] & 0x3f);

        // The clone must keep the register-backed fields and the mode flag, and its packed special
        // group must match byte for byte.
        var c = (ChipMBI6353RGBVExtendProperty)p.Clone();
        Assert.Equal(14, c.GrayDepth);
        Assert.Equal(16, c.SubField);
        Assert.True(c.IsAdvancedMode);
        Assert.Equal(p.GetSpecialGroupBytes(), c.GetSpecialGroupBytes());
        Assert.False(p.CopyTo(new object()));
    }

    [Fact] // 002-D
    public void SpecialGroup_PacksAndUnpacksInterleavedBanks()
    {
        var p = new ChipMBI6353RGBVExtendProperty();
        p.BlueProperty.RegisterArray[3] = 0x1234;
        p.VRedProperty.RegisterArray[15] = 0xABCD;
        // The 128 bytes are 16-bit words with the banks interleaved; blue word 3 lands at bytes 28
        // and 29 as word 14, with the low byte 0x34 first.
        byte[] bytes = p.GetSpecialGroupBytes();
        Assert.Equal(128, bytes.Length);
        Assert.Equal(0x34, bytes[28]);
        Assert.Equal(0x12, bytes[29]);
        Assert.Equal(0x0200008Du, p.SpecialRegisterAddr);

        var q = new ChipMBI6353RGBVExtendProperty();
        // Unpacking recovers the VRed word; input one byte short, or null, is rejected with false
        // rather than an exception.
        Assert.True(q.FromSpecialGroupBytes(bytes));
        Assert.Equal(0xABCD, q.VRedProperty.RegisterArray[15]);
        Assert.False(q.FromSpecialGroupBytes(new byte[127]));
        Assert.False(q.FromSpecialGroupBytes(null));
    }

    [Fact] // 002-E
    public void CurrentGain_TableConversionsAndCommand()
    {
        var p = new ChipMBI6353RGBVExtendProperty();
        // At a reference of 1000 a gain of 1 maps to 14.4 and back, so the two conversions are
        // inverse at this point.
        Assert.Equal(14.4f, p.GetCurrentFromGain(1000, 1), 3);
        Assert.Equal(1f, p.GetGainFromCurrent(1000, 14.4f), 3);
        // Steps come from a lookup table: step 63 is the default at 0.9984 and step 41 gives
        // 0.4132. The range runs from 0.2 to 1.9968, twice the default. Step 128 is not a key, so
        // the lookup throws instead of clamping.
        p.GetDefaultGain(out int step, out int reg, out float gain);
        Assert.Equal(63, step);
        Assert.Equal(0.9984f, gain, 4);
        p.GetStepCurrentGain(41, out step, out gain);
        Assert.Equal(0.4132f, gain, 4);
        p.GetGainRange(out float max, out float min);
        Assert.Equal(0.2f, min, 4);
        Assert.Equal(1.9968f, max, 4);
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => p.GetStepCurrentGain(128, out step, out gain));

        // Gain goes out as one RegisterGroup5 write at high address 0x1B00 whose payload is
        // exactly the special group bytes, and there is no read-back list.
        var cmd = Assert.Single(p.GetCurrentGainSendCmds());
        Assert.Equal(RegisterGroupType.RegisterGroup5, cmd.RegisterType);
        Assert.Equal(0x1B00, cmd.Address.HightAddress);
        Assert.Equal(p.GetSpecialGroupBytes(), cmd.RegisterData);
        Assert.Null(p.GetCurrentGainReadCmds());
    }

    [Fact] // 002-F
    public void ParameterTable_AcceptsOnlyFullTable()
    {
        var p = new ChipMBI6353RGBVExtendProperty();
        var prop = new ScanBoardProperty();
        byte[] table = new byte[512];
        // A 512-byte table is accepted in both directions; 100 bytes for ToArray or 511 for
        // FromArray is rejected with false.
        Assert.True(p.ToArray(prop, ref table));
        byte[] small = new byte[100];
        Assert.False(p.ToArray(prop, ref small));
        Assert.True(p.FromArray(new byte[512], ref prop));
        Assert.False(p.FromArray(new byte[511], ref prop));
    }
}
