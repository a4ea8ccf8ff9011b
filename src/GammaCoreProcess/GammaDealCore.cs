/*
 * Builds LED gamma lookup tables from a scan board's settings and the caller's parameters. Every
 * public GenerateGammaTable overload except the small-system one, plus GetGammaTableForNCP and
 * ChangeGammaTo1, goes through GetGammaTableBase, which picks one of three routes. The first reads
 * a chip library's own table when the chip reports IsAutoGamma. The second is a fixed-depth route
 * for LS9918/LS9960 or GammaModel.V2 chips when 22-bit mode is off. The third computes a table
 * from the board's depth, low-gray and effective-level settings. The two computed routes end in
 * GenerateGammaTable_Core, which fills a GammaParameter and calls GainGammaTable. Gamma values are
 * held multiplied by ten and divided before use, and several entry points write back onto the
 * shared ScanBoardProperty.
 */
using System;
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.ChipMaker;
using Nova.LCT.GigabitSystem.Log;
using System.IO;

namespace GammaCoreProcess
{
    /// <summary>
    /// Stateless; every result depends only on the arguments and on the ScanBoardProperty passed
    /// in, some of whose fields the methods change.
    /// </summary>
    public static class GammaDealCore
    {
        /// <summary>
        /// 生成gamma
        /// </summary>
        /// <param name="isLow">是否是低灰</param>
        /// <param name="isLowEnable">低灰有效</param>
        public static byte[] GenerateGammaTable(ScanBoardProperty scanBoardProp, bool isLow = false,
            bool isLowEnable = true)
        {
            // Stays null when generation fails, so the caller gets null and the board's three
            // color tables keep their old contents.
            byte[] gamma = null;
            int[] tbGammaArray;
            ChipEffectiveType mode;

            // With isLowEnable true the caller's isLow picks the level; otherwise the board
            // decides through GetChipEffectiveType.
            if (isLowEnable)
            {
                mode = isLow ? ChipEffectiveType.ChipLowEffective : ChipEffectiveType.ChipHighEffective;
            }
            else
            {
                mode = GetChipEffectiveType(scanBoardProp);
            }

            // The source is fixed at 8 bits with parallel send and lumratio 1.0, and lowset -1
            // keeps the board's own low-gray slope. isEffective true makes mode override the
            // board's level, but only on the computed normal route; the auto-gamma and LS routes
            // ignore mode.
            var tbReady = GetGammaTableBase(out tbGammaArray, scanBoardProp, scanBoardProp.GammaValue,
                8, false, 1.0, -1,
                true, mode);
            if (tbReady)
            {
                // The same byte table is copied into red, green and blue, so each color table must
                // hold at least gamma.Length bytes or Array.Copy throws.
                gamma = GammaTableInfo.GetGammaTableValue(tbGammaArray);
                Array.Copy(gamma, scanBoardProp.RedGammaTable, gamma.Length);
                Array.Copy(gamma, scanBoardProp.GreenGammaTable, gamma.Length);
                Array.Copy(gamma, scanBoardProp.BlueGammaTable, gamma.Length);
            }

            return gamma;
        }

        /// <summary>
        ///从文件中获取gamma值
        /// </summary>
        /// <param name="gammaArray">返回的Gamma值</param>
        /// <param name="xbit">xbit开关按钮状态</param>
        /// <param name="scanBoardProp">扫描板属性</param>
        /// <param name="gammaValue">gamma的值</param>
        /// <param name="videoSource">视频源位深</param>
        /// <param name="distrubuted">发送方式有该值确定</param>
        public static bool GenerateGammaTable(out int[] gammaArray,
            bool xbit,
            ScanBoardProperty scanBoardProp, byte gammaValue, int videoSource, int lowgray_set, double lumratio = 1.0, DistrubutedModel distrubuted = DistrubutedModel.Parall_Send)
        {
            // Progress messages go out at error level, like every log call in this class.
            SystemLogCtrl.Error("获取gamma表开始");

            // The flag is written onto the shared board object before generation, so it stays set
            // afterwards. It then steers both the route choice and the depth selection.
            scanBoardProp.Enable22BitModel = xbit;
            // Only Serial_Send gives true. On the normal route that forces a 24-bit data path and
            // sets new_data_path_process.
            bool sendWay = (DistrubutedModel.Serial_Send == distrubuted ? true : false);

            // lowgray_set is a grade here. Values of 0 or more replace the board's slope through
            // ConvertLowGreyPullGrade, and negatives keep the board's.
            var tbReady = GetGammaTableBase(out gammaArray, scanBoardProp, gammaValue, videoSource, sendWay, lumratio, lowgray_set);

            SystemLogCtrl.Error(string.Format("获取gamma表结束【{0}】", tbReady));

            return tbReady;
        }


        /// <summary>
        /// 从文件中获取gamma值如果新2053是通过原来的计算公式获取还是原来的套路
        /// </summary>
        /// <param name="gammaArray">返回的Gamma值</param>
        /// <param name="scanBoardProp">扫描板属性</param>
        public static bool GenerateGammaTable(out int[] gammaArray,
            ScanBoardProperty scanBoardProp, int videoSource, double lumratio = 1.0)
        {
            SystemLogCtrl.Error("获取gamma表(2053芯片获取gamma)开始");

            // Uses the board's stored GammaValue and the default lowset of -1, so the board's
            // low-gray slope applies.
            var tbReady = GetGammaTableBase(out gammaArray, scanBoardProp, scanBoardProp.GammaValue,
                videoSource, false, lumratio);

            SystemLogCtrl.Error(string.Format("获取gamma表(2053芯片获取gamma)结束【{0}】", tbReady));
            return tbReady;
        }

        public static bool GenerateGammaTable(out int[] gammaArray,
                    ScanBoardProperty scanBoardProp, int videoSource, float gammaValue, double lumratio = 1.0)
        {
            SystemLogCtrl.Error("获取gamma表(自动亮度)开始");

            // The cast drops the fraction, so 22.7 becomes 22, which later reads as gamma 2.2
            // after division by ten.
            var tbReady = GetGammaTableBase(out gammaArray, scanBoardProp, (byte)gammaValue,
                videoSource, false, lumratio);

            SystemLogCtrl.Error(string.Format("获取gamma表(自动亮度)结束【{0}】", tbReady));
            return tbReady;
        }

        /// <summary>
        /// 获取gamma表接收卡3
        /// </summary>
        public static bool GenerateGammaTable(out int[] gammaArray,
            ScanBoardProperty scanBoardProp)
        {
            SystemLogCtrl.Error("获取gamma表(接收卡3)开始");

            // Fixed settings: 8-bit source, parallel send, no brightness attenuation.
            var tbReady = GetGammaTableBase(out gammaArray, scanBoardProp, scanBoardProp.GammaValue,
                                  8, false, 1.0);
            SystemLogCtrl.Error(string.Format("获取gamma表(接收卡3)结束【{0}】", tbReady));
            return tbReady;
        }

        /// <summary>
        /// 获取gamma表（小系统）
        /// </summary>
        public static bool GenerateGammaTable(out int[] gammaArray,
            ScanBoardProperty scanBoardProp, bool isLow)
        {
            // This overload skips GetGammaTableBase, so neither the chip-library table nor the LS
            // route can apply here.
            ChipEffectiveType effect = isLow ? ChipEffectiveType.ChipLowEffective : ChipEffectiveType.ChipHighEffective;
            // GammaValue is stored times ten, so a stored 22 gives 2.2.
            double gammaValue = scanBoardProp.GammaValue / 10.0f;
            // Unlike the normal route, the data path here is a fixed 18 with 22-bit mode and 16
            // without, rather than the board's GammaDepth.
            int gammaDepth = scanBoardProp.Enable22BitModel ? 18 : 16;
            int grayDepth = scanBoardProp.Enable22BitModel
                                     ? scanBoardProp.GammaDepth
                                     : scanBoardProp.GrayDepth;

            byte lowgrayBackUpValue;
            double lowgray_set;
            GetLowParamValue(scanBoardProp, out lowgrayBackUpValue, out lowgray_set);

            int gammaMaxValue;
            // grayDepth goes in as the raw depth and comes back possibly widened by two bits, with
            // gammaMaxValue scaled to match.
            ReCalcGrayAndGammaMax(grayDepth, scanBoardProp, out gammaMaxValue, out grayDepth);

            // The source is fixed at 8 bits, sendWay false and mode_select 0, the same as the
            // normal route.
            var tbReady = GenerateGammaTable_Core(gammaValue, 8, gammaDepth, grayDepth, 1.0, lowgray_set,
                                gammaMaxValue, scanBoardProp.Enable22BitModel, effect == ChipEffectiveType.ChipLowEffective,
                                false, lowgrayBackUpValue, 0, out gammaArray);
            return tbReady;
        }

        /// <summary>
        /// 从文件获取gamma表NCP
        /// </summary>
        /// <param name="adjgammaValue">滑动条或输入框值在项目文件是中是放大10倍的</param>
        /// <param name="gammaArray">返回的Gamma值</param>
        /// <param name="scanBoardProp">扫描板属性</param>
        public static bool GetGammaTableForNCP(int adjgammaValue,
           out int[] gammaArray, ScanBoardProperty scanBoardProp)
        {
            SystemLogCtrl.Error("获取gamma表(NCP)开始");

            // The cast keeps only the low eight bits, so 300 would become 44; expected inputs are
            // the tenfold gamma values.
            var tbReady = GetGammaTableBase(out gammaArray, scanBoardProp, (byte)adjgammaValue,
                8, false, 1.0);

            SystemLogCtrl.Error(string.Format("获取gamma表(NCP)结束【{0}】", tbReady));
            return tbReady;
        }

        /// <summary>
        /// 获取gamma表
        /// </summary>
        /// <param name="gamma">目标Gamma值</param>
        /// <param name="gammaTable">保存的gamma表</param>
        /// <param name="scanBoardProp">设备属性</param>
        /// <returns>成功返回true,失败返回false</returns>
        public static bool ChangeGammaTo1(int gamma, out byte[] gammaTable, ref ScanBoardProperty scanBoardProp)
        {
            SystemLogCtrl.Error("获取gamma表(联机校正gamma修改为1)开始");

            // The target gamma is stored on the board before generation and stays there after the
            // method returns.
            scanBoardProp.GammaValue = (byte)gamma;
            gammaTable = null;
            bool result = false;

            int[] tbGammaArray;
            result = GetGammaTableBase(out tbGammaArray, scanBoardProp, scanBoardProp.GammaValue,
                8, false, 1.0);

            if (result)
            {
                gammaTable = GammaTableInfo.GetGammaTableValue(tbGammaArray);
                // Only the red table is refreshed, with a fixed 512 bytes, so gammaTable must have
                // at least 512 entries or Array.Copy throws.
                Array.Copy(gammaTable, 0, scanBoardProp.RedGammaTable, 0, 512);
            }

            SystemLogCtrl.Error(string.Format("获取gamma表(联机校正gamma修改为1)结束【{0}】", result));
            return result;
        }

        /// <summary>
        /// 转灰度级数
        /// </summary>
        public static byte GetGrayScaleByGclkNumPerRef(int maxGammaValue)
        {
            int maxGammaValueInt = maxGammaValue;

            // The branches below cover every int, so this starting value is always overwritten.
            byte grayScale = 12;

            // Each range covers one power of two. For example, 5000 falls in [4096, 8192) and
            // gives 13. Anything below 2048, including negatives, gives 11, and anything from
            // 32768 up gives 16.
            if (maxGammaValueInt < 2048)
            {
                grayScale = 11;
            }
            else if (maxGammaValueInt >= 2048 && maxGammaValueInt < 4096)
            {
                grayScale = 12;
            }
            else if (maxGammaValueInt >= 4096 && maxGammaValueInt < 8192)
            {
                grayScale = 13;
            }
            else if (maxGammaValueInt >= 8192 && maxGammaValueInt < 16384)
            {
                grayScale = 14;
            }
            else if (maxGammaValueInt >= 16384 && maxGammaValueInt < 32768)
            {
                grayScale = 15;
            }
            else if (maxGammaValueInt >= 32768)
            {
                grayScale = 16;
            }

            // Logged for every call, including inputs below 2048.
            SystemLogCtrl.Error(string.Format("gamma最大值【{0}】判断灰度级数【{1}】", maxGammaValue, grayScale));
            return grayScale;
        }


        /// <summary>
        /// 转换灰度源位深
        /// </summary>
        public static int TransforGrayDepth18Bit(ScanBoardProperty scanBoardProp, int grayDepth)
        {
            int tranGrayDepth = grayDepth;

            // Widening applies only when the board supports 18-bit gamma V2, 18-bit mode is on and
            // 22-bit mode is off. It adds two bits capped at 16: 12 gives 14, 15 gives 16 (17
            // capped), and 16 stays 16.
            if (scanBoardProp.IsSupport18BitGammaV2 && !scanBoardProp.Enable22BitModel && scanBoardProp.Enable18BitModel)
            {
                tranGrayDepth += 2;
                tranGrayDepth = tranGrayDepth > 16 ? 16 : tranGrayDepth;
            }

            return tranGrayDepth;
        }

        /// <summary>
        /// 获取低灰斜率系数参数
        /// </summary>
        public static byte GetLowXbitParamValue(bool isXbitOpen, byte lowXbitOpen, byte lowXbitClose)
        {
            // The 22-bit flag decides which of the two stored variants applies.
            return isXbitOpen ? lowXbitOpen : lowXbitClose;
        }

        #region 程序内部调用算法
        private static bool GetGammaTableBase(out int[] gammaArray,
            ScanBoardProperty scanBoardProp, byte gammaValue, int videoSource, bool sendWay, double lumratio = 1.0, int lowset = -1, bool isEffective = false, ChipEffectiveType effectiveType = ChipEffectiveType.ChipHighEffective)
        {
            bool result;

            // The lookup uses the module's driver chip type. A null result skips the auto-gamma
            // check and leaves only IsOldLS to select the LS route.
            ChipInfoBase chipInfo = ChipDataMaker.GetChipInfo(scanBoardProp.StandardLedModuleProp.DriverChipType);
            if (chipInfo != null && chipInfo.IsAutoGamma) //通过芯片库的IsAutoGamma判断获取gamma走新逻辑，由客户端完成
            {
                result = GetSelfGamma(out gammaArray, scanBoardProp, chipInfo.ChipName);
            }
            else if (!scanBoardProp.Enable22BitModel && ((IsOldLS(scanBoardProp.StandardLedModuleProp.DriverChipType)
                || (chipInfo != null && chipInfo.GammaAlgorithmModel == GammaModel.V2))))
            {
                result = GetLSGamma(out gammaArray, scanBoardProp, gammaValue, videoSource);
            }
            else
            {
                result = GetNormalGamma(out gammaArray,
                                                scanBoardProp, gammaValue, videoSource, sendWay, lumratio, lowset, isEffective, effectiveType);
            }
            return result;
        }

        private static bool GetLSGamma(out int[] gammaArray,
            ScanBoardProperty scanBoardProp, byte gammaValue, int videoSource)
        {
            // These general board fields serve V2 chips; the two old LS chips replace them with
            // chip-specific data below.
            int ashValue = scanBoardProp.AshValue;
            double stepValue = scanBoardProp.StepValue;
            int maxGammaValue = scanBoardProp.MaxGammaValue;
            double outGammaValue = gammaValue / 10.0f;

            if (IsOldLS(scanBoardProp.StandardLedModuleProp.DriverChipType))
            {
                SystemLogCtrl.Error("获取视芯特殊芯片gamma表");

                if (scanBoardProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9918)
                {
                    maxGammaValue = scanBoardProp.LS9918Data.GammaMaxValue;
                    ashValue = scanBoardProp.LS9918Data.GammaStartValue;
                    stepValue = scanBoardProp.LS9918Data.GammaShift;
                }
                else
                {
                    maxGammaValue = scanBoardProp.LS9960Data.MaxGamaValue;
                    ashValue = scanBoardProp.LS9960Data.MinGamaValue;
                    stepValue = scanBoardProp.LS9960Data.GammaStepupLength;
                }
            }

            SystemLogCtrl.Error(string.Format("获取gamma表开始（视芯），22bit+开关【{0}】Gamma值【{1}】视频源位深【{2}】",
                        scanBoardProp.Enable22BitModel, gammaValue, videoSource)
                        + string.Format("视芯步长值【{0}】视芯起灰值【{1}】gamma最大值【{2}】",
                         stepValue, ashValue, maxGammaValue));

            // Data path and panel depth are both fixed at 18. stepValue fills the lowgray_set slot
            // and ashValue the gamma_comp slot, and mode_select 1 marks this route where the
            // normal route passes 0.
            bool tbReady = GenerateGammaTable_Core(outGammaValue, videoSource,
                                 18, 18, 1.0, stepValue, maxGammaValue, false, false,
                                 false, ashValue, 1, out gammaArray);
            if (tbReady)
            {
                //文件保存gamma进行TEST
                SystemGammaInt(gammaArray);
            }

            return tbReady;
        }

        private static bool GetNormalGamma(out int[] gammaArray,
            ScanBoardProperty scanBoardProp, byte gammaValue,
            int videoSource, bool sendWay, double lumratio, int lowset, bool isEffective, ChipEffectiveType chipEffective)
        {
            byte lowgrayBackUpValue;
            double lowgray_set;
            GetLowParamValue(scanBoardProp, out lowgrayBackUpValue, out lowgray_set);

            // A caller's grade of 0 or more overrides the slope just read from the board.
            if (lowset >= 0) { lowgray_set = ConvertLowGreyPullGrade(lowset); }

            // The board's own level is computed first and replaced only when the caller sets
            // isEffective.
            ChipEffectiveType chipEffect = GetChipEffectiveType(scanBoardProp);
            if (isEffective) { chipEffect = chipEffective; }

            double outGammaValue = gammaValue / 10.0f;
            // In 22-bit mode both depths come from GammaDepth; otherwise the data path is 16 and
            // the panel uses GrayDepth.
            int gammaDepth = scanBoardProp.Enable22BitModel ? scanBoardProp.GammaDepth : 16;
            int grayDepth = scanBoardProp.Enable22BitModel
                                     ? scanBoardProp.GammaDepth
                                     : scanBoardProp.GrayDepth;
            // Serial send overrides the depth chosen above with 24 in every case.
            gammaDepth = sendWay ? 24 : gammaDepth;

            int gammaMaxValue;
            // For example, a 14-bit GrayDepth on an 18-bit-V2 board becomes 16, and a
            // MaxGammaValue of 4096 becomes 16384.
            ReCalcGrayAndGammaMax(grayDepth, scanBoardProp, out gammaMaxValue, out grayDepth);
            SystemLogCtrl.Error(string.Format("获取gamma表开始（正常），22bit+开关【{0}】Gamma值【{1}】视频源位深【{2}】",
                    scanBoardProp.Enable22BitModel, gammaValue, videoSource)
                    + string.Format("亮度衰减系数【{0}】低灰斜率系数【{1}】低灰补偿值【{2}】芯片高低有效【{3}】",
                        lumratio, lowgray_set, lowgrayBackUpValue, chipEffect));

            return GenerateGammaTable_Core(outGammaValue, videoSource, gammaDepth,
                grayDepth, lumratio, lowgray_set, gammaMaxValue, scanBoardProp.Enable22BitModel,
                chipEffect == ChipEffectiveType.ChipLowEffective,
                sendWay, lowgrayBackUpValue, 0, out gammaArray);
        }

        private static bool GetSelfGamma(out int[] gammaArray, ScanBoardProperty scanBoardProp, string chipName)
        {
            //其他特殊芯片Gamma表：获取客户端自己的Gamma表
            SystemLogCtrl.Error($"GammaDealCore >> GetSelfGamma >> 获取特殊芯片自己的gamma表 : {chipName}");

            // The table comes from the chip library's scanner configuration rather than from
            // GenerateGammaTable_Core.
            gammaArray = GetGammaTable(scanBoardProp);
            return true;
        }

        /// <summary>
        /// Order of precedence: the board's low-effect override wins. Next, when IsSupportIC is
        /// false, the IsHighIC flag decides. Otherwise the level is looked up by chip type through
        /// CustomTransform.
        /// </summary>
        private static ChipEffectiveType GetChipEffectiveType(ScanBoardProperty scanBoardProp)
        {
            if (scanBoardProp.IsSetLowEffectGamma)
            {
                return ChipEffectiveType.ChipLowEffective;
            }
            else
            {
                if (!scanBoardProp.IsSupportIC)
                {
                    return scanBoardProp.IsHighIC ? ChipEffectiveType.ChipHighEffective : ChipEffectiveType.ChipLowEffective;
                }
            }

            return CustomTransform.GetChipEffectiveType(scanBoardProp.StandardLedModuleProp.DriverChipType);
        }

        private static bool IsOldLS(ChipType chipType)
        {
            if (chipType == ChipType.Chip_LS9918
                || chipType == ChipType.Chip_LS9960)
            {
                return true;
            }
            return false;
        }

        private static bool GenerateGammaTable_Core(double gammaValue, int videoSourceBit, int gammaDepth, int grayDepth,
                double lumratio, double lowgray_set, int gammaMaxValue, bool xbit, bool low_effect, bool sendWay, int gammaComp, int mode_select, out int[] gammaArray)
        {
            // For parallel send without 22-bit mode on a low-effective chip, the data path depth
            // is narrowed to the panel depth.
            if ((sendWay == false) && xbit == false && low_effect == true)
            {
                gammaDepth = grayDepth;
            }

            // A new library object is created for each call; no generator state is kept between
            // tables.
            Nova.LCT.Common.Gamma.GainGammaTable m_gammaAPI = new Nova.LCT.Common.Gamma.GainGammaTable();

            Nova.LCT.Common.Gamma.GammaParameter gammaParameter = default(Nova.LCT.Common.Gamma.GammaParameter);
            gammaParameter.gamma = gammaValue;
            gammaParameter.input_source_bit = videoSourceBit;
            gammaParameter.data_path_bit_depth = gammaDepth;
            gammaParameter.panel_bit_depth = grayDepth;
            gammaParameter.lumratio = lumratio;
            gammaParameter.lowgray_set = lowgray_set;
            gammaParameter.gamma_max = gammaMaxValue;
            // The library takes integer flags, so each bool is passed as 1 or 0.
            gammaParameter.low_effect = low_effect ? 1 : 0;
            gammaParameter.precision_gray = xbit ? 1 : 0;
            gammaParameter.new_data_path_process = sendWay ? 1 : 0;
            gammaParameter.gamma_comp = gammaComp;
            gammaParameter.mode_select = mode_select;
            SystemLogCtrl.Error("Gamma生成时的入参:" + gammaParameter.ToString());
            gammaArray = null;
            // The library fills gammaArray through the ref parameter and returns whether it
            // succeeded; on failure the array may stay null.
            var tbReady = m_gammaAPI.GetGammaTable(ref gammaArray, ref gammaParameter);

            // The whole table is rendered into the log message on every call.
            SystemLogCtrl.Error(string.Format("Gamma表生成结果【{0}】数据【{1}】：", tbReady, gammaParameter.PrintGammaTable(gammaArray)));

            return tbReady;
        }

        private static void GetLowParamValue(ScanBoardProperty scan, out byte lowPayValue, out double lowgray_set)
        {
            // The low-gray compensation and slope grade are each chosen by the 22-bit flag. Only
            // the slope grade is then converted to a coefficient; the compensation byte is passed
            // through unchanged.
            lowPayValue = GetLowXbitParamValue(scan.Enable22BitModel,
                scan.LowPayXbitOpen, scan.LowPayXbitClose);

            byte lowgrey = GetLowXbitParamValue(scan.Enable22BitModel,
                scan.LowGrayXbitOpen, scan.LowGrayXbitClose);

            lowgray_set = ConvertLowGreyPullGrade(lowgrey);
        }

        private static void ReCalcGrayAndGammaMax(int grayDepth_input, ScanBoardProperty scanBoardProp,
            out int maxgamma, out int grayDepthTransfor)
        {
            grayDepthTransfor = TransforGrayDepth18Bit(scanBoardProp, grayDepth_input);
            // The multiplier is 2 raised to the bits added above: 1 when unchanged, 2 for 15 to
            // 16, 4 for 14 to 16.
            maxgamma = scanBoardProp.MaxGammaValue
                        * (int)Math.Pow(2, grayDepthTransfor - grayDepth_input);
        }

        private static double ConvertLowGreyPullGrade(int grade)
        {
            double lowGrey;

            // Grades 1 to 6 double from 1/32 up to 1, so grade g gives 2^(g-6); grade 4 gives
            // 0.25. Any other grade, including negatives, falls back to 0.0625, the same as grade
            // 2.
            switch (grade)
            {
                case 0:
                    lowGrey = 0.0f;
                    break;
                case 1:
                    lowGrey = 0.03125f;
                    break;
                case 2:
                    lowGrey = 0.0625f;
                    break;
                case 3:
                    lowGrey = 0.125f;
                    break;
                case 4:
                    lowGrey = 0.25f;
                    break;
                case 5:
                    lowGrey = 0.5f;
                    break;
                case 6:
                    lowGrey = 1.0f;
                    break;
                default:
                    lowGrey = 0.0625f;
                    break;
            }

            SystemLogCtrl.Error(string.Format("低灰斜率系数转换,档位【{0}】系数【{1}】", grade, lowGrey));
            return lowGrey;
        }

        private static int[] GetGammaTable(ScanBoardProperty scanBoardProp)
        {
            //其他特殊芯片Gamma表：获取客户端自己的Gamma表
            IChipScannerConfigData scannerConfigData = ChipDataMaker.GetChipScannerConfigDataBase(scanBoardProp.StandardLedModuleProp.DriverChipType, scanBoardProp.ConfigFileVersion.ChipLibVersion);
            // The chip configuration produces its table using the constant temporary file path,
            // and GammaTableInfo converts the result to an int array.
            return GammaTableInfo.GetGammaIntArray(scannerConfigData.GetGammaTableCreateFile(false, false, ConstValue.TEMP_GAMMA_FILE, scanBoardProp));
        }

        //程序保存gamma
        private static void SystemGammaInt(int[] gammaArray)
        {
            // The file is overwritten on every call, and the Log folder must already exist under
            // the startup directory or StreamWriter throws.
            string path = Application.StartupPath + "\\Log\\LSGammaTable.txt";
            StreamWriter file = new StreamWriter(path, false);

            foreach (int data in gammaArray)
            {
                // Writes one value per line, separated by a bare newline.
                file.Write(data.ToString() + "\n");
            }
            file.Close();
            file.Dispose();
        }
        #endregion

        #region Hdr gamma
        /// <summary>
        /// 获取HDR客户端自己的Gamma表
        /// </summary>
        public static bool GenerateHDRGammaTable_Core(byte mode,
            ushort peak_luminance,
            byte high_light_ratio,
            byte sce_ratio,
            byte dark_ratio,
            int max_cll,
            out int[] gammaArray,
            byte bit_lens = 10,
            byte out_bit_lens = 10,
            ushort gamma_rate = 280,
            int optical_quan_max = 0x3FFFF)
        {
            // Independent of the non-HDR routes above: no board properties are read, and every
            // input comes from the parameters.
            Nova.LCT.Common.Gamma.HDRGammaTable m_gammaAPI = new Nova.LCT.Common.Gamma.HDRGammaTable();
            
            // Starts from a zeroed struct, so any field not set below is passed to the library as
            // zero.
            Nova.LCT.Common.Gamma.HdrCommonStruct structHDR = default(Nova.LCT.Common.Gamma.HdrCommonStruct);
            structHDR.bit_lens = bit_lens;
            structHDR.out_bit_lens = out_bit_lens;
            structHDR.mode = mode;
            structHDR.peak_luminance = peak_luminance;

            structHDR.gamma_rate = gamma_rate;
            structHDR.high_light_ratio = high_light_ratio;
            structHDR.sce_ratio = sce_ratio;
            structHDR.dark_ratio = dark_ratio;
            structHDR.optical_quan_max = optical_quan_max;
            structHDR.max_cll = max_cll;

            SystemLogCtrl.Error("Gamma生成时的入参:" + structHDR.ToString());
            gammaArray = null;
            // As in GenerateGammaTable_Core, the library fills gammaArray through ref and its
            // boolean result is returned unchanged.
            var tbReady = m_gammaAPI.GetGammaTable(ref gammaArray, ref structHDR);

            SystemLogCtrl.Error(string.Format("Gamma表生成结果【{0}】数据【{1}】：", tbReady, structHDR.PrintGammaTable(gammaArray)));

            return tbReady;
        }
        #endregion
    }
}
