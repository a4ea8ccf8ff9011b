// Stand-in for the data types of Nova.LCT.GigabitSystem.Common (absent rest of the program) that the parts use.
namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>HDR 模式（0x58 → HDReMode2，0x78 → HDReMode3）</summary>
    public enum HDReModeState
    {
        Off,
        HDReMode2,
        HDReMode3
    }

    /// <summary>PQ 模式；未知字节按 0xFF 处理</summary>
    public enum PQMode : byte
    {
        PQMode24bit,
        PQMode30bit
    }
}

namespace Nova.LCT.CorrectionProtocol
{
    /// <summary>亮点（子像素）模式</summary>
    public enum SubpixelLightPointMode
    {
        Normal,
        P2X2_2G,
        P2X2_3G,
        P2X2H_2G,
        P2X2H_3G,
        P2x2Mix,
        P1X2_2G,
        P1X2_3G,
        P2X1_2G,
        P2X1_3G,
        P2X3_2G,
        P2X3_3G,
        P3X2_2G,
        P3X2_3G
    }
}
