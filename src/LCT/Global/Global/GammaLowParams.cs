/*
 * Reads four low-gray settings from a 512-byte block, taking each byte at its fixed offset only
 * when it is in range.
 */
using Nova.LCT.GigabitSystem.Log;

namespace LCT.Global.Global
{
    public class GammaLowParams
    {
        public byte LowGrayXbitClose { get; set; } = 0x02;
        public byte LowGrayXbitOpen { get; set; } = 0x02;
        public byte LowPayXbitClose { get; set; } = 0x00;
        public byte LowPayXbitOpen { get; set; } = 0x00;
        public void FromArray(byte[] data)
        {
            // Any other length is only logged, and all four values stay unchanged.
            if (data.Length != 512)
            {
                SystemLogCtrl.Error("GammaLowParams -> FromArray Error");
            }
            else
            {
                // Gray bytes must be 0 to 6 and pay bytes 0 to 15, so 0x07 at offset 458 keeps
                // 0x02.
                if (data[458] <= 0x06) LowGrayXbitClose = data[458];
                if (data[465] <= 0x06) LowGrayXbitOpen = data[465];
                if (data[464] <= 0x0f) LowPayXbitClose = data[464];
                if (data[466] <= 0x0f) LowPayXbitOpen = data[466];
            }
        }
    }
}
