/*
 * Supplies the MBI6353 answers to the ICommonCaculator questions: a gray depth chosen from the
 * GCLK count per refresh, fixed GCLK counts per scan, and the number of shift units in one cabinet
 * row or column. The three methods keep no state, so they can be called in any order on one shared
 * instance.
 */
using System.Xml.Serialization;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Common.ChipCommon.Reflection;


namespace Nova.LCT.GigabitSystem.ChipDataClass
{
    public class ChipMBI6353Caculator : ICommonCaculator
    {
        #region ICommonCaculator 成员

        /// <summary>
        /// Each band between powers of two maps to one depth, for example 10000 lies in (8192,
        /// 16384] and gives 14. Anything above 32768 gives 16, and anything up to 1024, including
        /// zero or negative counts, gives 10.
        /// </summary>
        public byte GetGrayScaleByGclkNumPerRef(ScanBoardProperty scanBdProp, int gclkNumPerRef)
        {
            byte gray = 13;

            if (gclkNumPerRef > 65536)
            {
                gray = 16;
            }
            else if (gclkNumPerRef <= 65536 && gclkNumPerRef > 32768)
            {
                gray = 16;
            }
            else if (gclkNumPerRef <= 32768 && gclkNumPerRef > 16384)
            {
                gray = 15;
            }
            else if (gclkNumPerRef <= 16384 && gclkNumPerRef > 8192)
            {
                gray = 14;
            }
            else if (gclkNumPerRef <= 8192 && gclkNumPerRef > 4096)
            {
                gray = 13;
            }
            else if (gclkNumPerRef <= 4096 && gclkNumPerRef > 2048)
            {
                gray = 12;
            }
            else if (gclkNumPerRef <= 2048 && gclkNumPerRef > 1024)
            {
                gray = 11;
            }
            else
            {
                gray = 10;
            }
            return gray;
        }
        //假设一次刷新PWM的PWM个数为Ng ：
        //		GCLK个数 =Ng +1
        //		有效GCLK个数 = Ng
        //		亮的GCLK个数 = Ng
        public bool GetGclkInfoByPartNumPerRef(ScanBoardProperty scanBdProp,
                           out int gclkNumPerScan,
                           out int validGclkNumPerScan, out int brightGclkNumPerScan)
        {
            // With Ng = 256 these match the rule above: 257 GCLKs, with 256 valid and 256 bright.
            // The outputs are set before the type check, so they hold these values even when false
            // is returned.
            gclkNumPerScan = 257;
            brightGclkNumPerScan = 256;
            validGclkNumPerScan = 256;

            // Returns false when the chip property is missing or is not a
            // ChipMBI6353RGBVExtendProperty.
            if (scanBdProp.ChipPropey == null || !(scanBdProp.ChipPropey is ChipMBI6353RGBVExtendProperty))
            {
                return false;
            }

            return true;
        }
     

        /// <summary>
        /// Counts whole modules along the data direction and multiplies by the points per module.
        /// For example, L2R_T2B with a cabinet 128 wide and modules 32 wide gives 4, and with 512
        /// points per module the result is 2048. Integer division drops any partial module, and a
        /// zero module size throws DivideByZeroException.
        /// </summary>
        public int CaculateShiftUnitNum(int modWidth, int modHeight,
            int modTotalPointInTable, DataDirectionType directionType,
            int cabinetRealWidth, int cabinetRealHeight)
        {
            int shiftNum = 0;
            if (directionType == DataDirectionType.L2R_T2B)
            {
                shiftNum = cabinetRealWidth / modWidth;
            }
            else
            {
                shiftNum = cabinetRealHeight / modHeight;
            }
            return shiftNum * modTotalPointInTable;
        }

        #endregion//ICommonCaculator 成员
    }
}
