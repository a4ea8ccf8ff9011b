/*
 * Checks that GammaLowParams reads four fixed bytes of a 512-byte block and keeps its defaults for
 * out-of-range values or a shorter block, and that CommonGlobal's work-mode flag can be set and
 * put back.
 */
using LCT.Global.Global;
using Xunit;

// 008
public class GlobalTests
{
    [Fact]
    public void GammaLowParams_ParsesXbitBytes_RejectsOutOfRangeAndWrongLength()
    {
        var data = new byte[512];
        data[458] = 0x05; data[465] = 0x07; data[464] = 0x0f; data[466] = 0x10;
        var p = new GammaLowParams();
        p.FromArray(data);
        Assert.Equal(0x05, p.LowGrayXbitClose);
        Assert.Equal(0x02, p.LowGrayXbitOpen);   // 0x07 > 6: default kept
        Assert.Equal(0x0f, p.LowPayXbitClose);
        Assert.Equal(0x00, p.LowPayXbitOpen);    // 0x10 > 0x0f: default kept

        var q = new GammaLowParams();
        // A 511-byte array is one byte short of the expected length, so no field is read and the
        // gray close value keeps its default 0x02.
        q.FromArray(new byte[511] );
        Assert.Equal(0x02, q.LowGrayXbitClose);
    }

    [Fact]
    public void CommonGlobal_HoldsProcessWideFlags()
    {
        CurWorkMode before = CommonGlobal.TwoMillionMode; // other tests' main windows set it too
        CommonGlobal.TwoMillionMode = CurWorkMode.ArchitectureMode;
        Assert.Equal(CurWorkMode.ArchitectureMode, CommonGlobal.TwoMillionMode);
        CommonGlobal.TwoMillionMode = before;
    }
}
