/*
 * Tests of CorrectionV4DBOperation on a coefficient database file in a new directory. They cover
 * creating and recognising a V4 file, storing and reading the database info and layer intervals,
 * and writing, updating and reading coefficients per screen and type. The calls take no handle, so
 * they act on the database OpenDB opened until CloseDB; each test closes it in finally.
 */
using System.IO;
using CorrectionCoefAnalysis;
using Nova.LCT.Correction.CorrectionCoefAnalysis;
using Xunit;

// 010
public class CorrectionCoefAnalysisTests
{
    /// <summary>
    /// With text the file is created holding that text; without it the path names a file that does
    /// not exist yet.
    /// </summary>
    static string NewDB(string text = null)
    {
        string path = Path.Combine(TestUtil.NewDir(), "coef.db");
        if (text != null) File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void OpenDB_CreatesV4File_OtherFilesAreNotV4()
    {
        // A plain text file is neither V4 nor openable. A path with no file is opened, which
        // creates it, and only after CloseDB does IsV4DB recognise it.
        string text = NewDB("not a database");
        Assert.False(CorrectionV4DBOperation.IsV4DB(text));
        Assert.False(CorrectionV4DBOperation.OpenDB(text));
        string path = NewDB();
        Assert.False(CorrectionV4DBOperation.IsV4DB(path));
        Assert.True(CorrectionV4DBOperation.OpenDB(path));
        Assert.True(CorrectionV4DBOperation.CloseDB());
        Assert.True(CorrectionV4DBOperation.IsV4DB(path));
    }

    [Fact]
    public void DBInfo_SetThenReadBack_NoScreenOrUnknownScreenFails()
    {
        string path = NewDB();
        CommonDBInfo info;
        try
        {
            CorrectionV4DBOperation.OpenDB(path);
            // Before SetDBInfo the new file has no info, so the read fails.
            Assert.False(CorrectionV4DBOperation.GetDBInfo(out info));
            // Read back below as Height 2, Width 3, three layer scales and one self interval,
            // screen "S1" and colour mode 1.
            Assert.True(CorrectionV4DBOperation.SetDBInfo(DatabaseDBType.MultiLayer, 2, 3, new uint[] { 16, 64, 255 }, new uint[] { 32 }, "S1", 1));
            Assert.True(CorrectionV4DBOperation.WriteCoefs("S1", 0, 0, 1, 1, new byte[] { 1, 0 }, CoefType.Chroma));
            // An unknown screen name fails and leaves info null.
            Assert.False(CorrectionV4DBOperation.GetDBInfo(out info, "S2"));
            Assert.Null(info);
            CorrectionV4DBOperation.CloseDB();

            CorrectionV4DBOperation.OpenDB(path);
            Assert.True(CorrectionV4DBOperation.GetDBInfo(out info));
            Assert.Equal(DatabaseDBType.MultiLayer, info.DatabaseDBType);
            Assert.Equal(CoefType.Chroma, Assert.Single(info.TypeList));
            Assert.Equal(new[] { "S1" }, info.ScreenList);
            Assert.Equal(new[] { 3, 2, 3, 1 }, new[] { info.Width, info.Height, info.LayerIntervalLen, info.SelfLayerIntervalLen });

            int[] scales, selfScales; byte[] intervals, selfIntervals; int colorMode;
            Assert.True(CorrectionV4DBOperation.GetLayerInterval("S1", out scales, out intervals, out selfScales, out selfIntervals, out colorMode));
            Assert.Equal(new[] { 16, 64, 255 }, scales);
            // Intervals are the differences between the scales: 16, 64 - 16 = 48, 255 - 64 = 191.
            Assert.Equal(new byte[] { 16, 48, 191 }, intervals);
            Assert.Equal(new byte[] { 32 }, selfIntervals);
            Assert.Equal(1, colorMode);
        }
        finally { CorrectionV4DBOperation.CloseDB(); }
    }

    [Fact]
    public void Coefs_WriteReadUpdate_SelfTypeKeptApart_MissingPixelsFail()
    {
        try
        {
            CorrectionV4DBOperation.OpenDB(NewDB());
            CorrectionV4DBOperation.SetDBInfo(DatabaseDBType.Normal, 2, 2, new uint[0], new uint[0], "S1");
            ushort[] coefs;
            // Two pixels with 8 bytes, so each pixel has two little-endian 16-bit values: pixel 0
            // gets 1 and 2, pixel 1 gets 3 and 0x0104. The update at column 1 replaces pixel 1's
            // pair with 9 and 8, giving {1, 2, 9, 8}; reading two rows fails because row 1 was
            // never written.
            Assert.True(CorrectionV4DBOperation.WriteCoefs("S1", 0, 0, 2, 1, new byte[] { 1, 0, 2, 0, 3, 0, 4, 1 }, CoefType.Brightness));
            Assert.True(CorrectionV4DBOperation.UpdateCoefs("S1", 1, 0, 1, 1, new byte[] { 9, 0, 8, 0 }, CoefType.Brightness));
            Assert.True(CorrectionV4DBOperation.ReadCoefs("S1", CoefType2.Brightness, 0, 0, 2, 1, out coefs));
            Assert.Equal(new ushort[] { 1, 2, 9, 8 }, coefs);
            Assert.False(CorrectionV4DBOperation.ReadCoefs("S1", CoefType2.Brightness, 0, 0, 2, 2, out coefs));

            // Self coefficients are kept apart from Brightness: an update before any Self write
            // fails, even though pixel 0 has Brightness values. Self uses one 16-bit value per
            // pixel, so the later read returns the single value 6.
            Assert.False(CorrectionV4DBOperation.UpdateCoefs("S1", 0, 0, 1, 1, new byte[] { 5, 0 }, CoefType.Self));
            Assert.True(CorrectionV4DBOperation.WriteCoefs("S1", 0, 0, 1, 1, new byte[] { 5, 0 }, CoefType.Self));
            Assert.True(CorrectionV4DBOperation.UpdateCoefs("S1", 0, 0, 1, 1, new byte[] { 6, 0 }, CoefType.Self));
            Assert.True(CorrectionV4DBOperation.ReadCoefs("S1", CoefType2.Self, 0, 0, 1, 1, out coefs));
            Assert.Equal(new ushort[] { 6 }, coefs);
            // Two Self values from column 1 of a screen two columns wide; the write is expected to
            // fail.
            Assert.False(CorrectionV4DBOperation.WriteCoefs("S1", 1, 1, 2, 1, new byte[] { 1, 0, 2, 0 }, CoefType.Self));
        }
        finally { CorrectionV4DBOperation.CloseDB(); }
    }
}
