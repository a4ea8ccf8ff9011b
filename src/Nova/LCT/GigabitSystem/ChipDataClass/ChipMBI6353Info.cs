/*
 * Describes the MBI6353 driver chip to the rest of the system. It gives a fixed chip type code and
 * name, 48 channels by default, low-effective output and PWM with part numbers, and a set of
 * features it reports as absent. The constructor creates the scanner capability and the
 * ChipMBI6353Caculator once, and ScanBdCap and CommonCaculator return those same instances on
 * every read.
 */
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.LCTGrobalResource;
using Nova.LCT.GigabitSystem.ProtocolEnum;
using Nova.Windows.Forms;
using Nova.Windows.Forms.Xml;
using Nova.LCT.GigabitSystem.Common.ChipCommon.Reflection;


namespace Nova.LCT.GigabitSystem.ChipDataClass
{
    public class ChipMBI6353Info : ChipInfoBase
    {
        #region IChipInfo 成员

        IScanBoardNewCapability _scanBdCap = null;
        public override IScanBoardNewCapability ScanBdCap
        {
            get { return _scanBdCap; }
        }

        ICommonCaculator _commonCaculator = null;
        public override ICommonCaculator CommonCaculator
        {
            get { return _commonCaculator; }
        }

        public override ChipType ChipType
        {
            get
            {
                // Same code, 0x011f, that the ChipMBI6353RGBVExtendProperty constructor assigns. A
                // new ChipType is built on each read.
                return new ChipType(0x011f, false);
            }
        }

        public override ChipHighOrLowEffectiveInfo HighOrLowEffective
        {
            get
            {
                // A new object is returned on each read, so edits to the returned info are not
                // kept by this class.
                return new ChipHighOrLowEffectiveInfo
                {
                    EffectiveType = ChipEffectiveType.LowEffective,
                    IsGrayBitEnable = true,
                    GrayBit = 0
                };
            }
        }

        public override string ChipName
        {
            get { return "MBI6353"; }
        }
        public override string Discription { get; set; }
        public override bool IsCommonChip
        {
            get { return false; }
        }

        public override bool IsPWMChip
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Defaults to 48 but is writable, so callers can change the channel count for this
        /// instance.
        /// </summary>
        byte _channelNumPerChip = 48;
        public override byte ChannelNumPerChip
        {
            get
            {
                return _channelNumPerChip;
            }
            set
            {
                _channelNumPerChip = value;
            }
        }

        public override bool IsSupportDriverInterDeghostEnable
        {
            get;
            set;
        }

        public override byte DriverFunction
        {
            // Evaluates to 35.
            get { return 23 + 12; }
        }

        public override bool IsPWMAndHavePartNum
        {
            get { return true; }
        }

        public override bool IsSupport5042GrayEnhanced
        {
            get { return false; }
        }

        #endregion

        public ChipMBI6353Info()
        {
            _scanBdCap = new ChipMBI6353ScannerCapability();
            _commonCaculator = new ChipMBI6353Caculator();
        }


        public override bool IsNoCurrentGainButConfig
        {
            get { return false; }
        }

        /// <summary>
        /// Every scan type is reported unsupported and no refresh rate can be adjusted by hand,
        /// whatever argument is passed.
        /// </summary>
        public override bool IsSupportScanType(ScanType scanType)
        {
            return false;
        }

        public override bool CanManualAdjustRefreshRate(ScanType scanType)
        {
            return false;
        }
    }
}
