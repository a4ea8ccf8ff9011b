/*
 * Holds the MBI6353 register image as four banks of 16 ushort registers (red, green, blue and
 * VRed) and exposes chip settings as bit fields inside them. Reads and writes go through
 * UShortOperation with a high-bit, low-bit range. Every getter reads the red bank except
 * IsAdvancedMode, which reads VRed. Some setters write the same bits into the red, green and blue
 * banks, while others change only red. GetSpecialGroupBytes flattens all four banks into one
 * 128-byte block, FromSpecialGroupBytes loads one back, and GetCurrentGainSendCmds sends that
 * block. The gain methods read a 128-step table built in the constructor.
 */
using System;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.Common;
using System.Collections;//序列化处理xml格式
using System.Xml.Serialization;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.Common.ChipCommon.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;



namespace Nova.LCT.GigabitSystem.ChipDataClass
{
    /// <summary>
    /// MBI6353芯片扩展属性。
    /// </summary>
    [NeedReflect]
    public class ChipMBI6353RGBVExtendProperty : ChipBaseExtendPropey, ISpecialGroupRegistor
    {
        /// <summary>
        /// Field initializers run first, so the four banks already exist here. The constructor sets
        /// the same chip code that ChipMBI6353Info reports and installs the default gain table that
        /// the gain methods rely on.
        /// </summary>
        public ChipMBI6353RGBVExtendProperty()
        {
            ChipType = new ChipType(0x011f, false);
            _currentGainStepInfo = CreateDefaultCurrentGainStepInfo();
        }
        /// <summary>
        /// Register count per bank. The byte packing, unpacking and SpecialDataLen all assume each
        /// bank's RegisterArray holds at least this many entries.
        /// </summary>
        public readonly int REG_LENGTH = 16;
        public ChipMBI6353ExtendProperty RedProperty = new ChipMBI6353ExtendProperty();
        public ChipMBI6353ExtendProperty GreenProperty = new ChipMBI6353ExtendProperty();
        public ChipMBI6353ExtendProperty BlueProperty = new ChipMBI6353ExtendProperty();
        public ChipMBI6353ExtendProperty VRedProperty = new ChipMBI6353ExtendProperty();


        #region IScanBdExtendProperty 成员
        /// <summary>
        /// Returns false for null, for any other type, or as soon as one bank copy fails, which
        /// leaves earlier banks already copied. The scalar assignments run through the
        /// destination's setters, so they change bits in the destination's registers before the
        /// banks are copied.
        /// </summary>
        public override bool CopyTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is ChipMBI6353RGBVExtendProperty)
            {
                var dest = (ChipMBI6353RGBVExtendProperty)obj;
                dest.GrayDepth = this.GrayDepth;

                dest.ScanType = this.ScanType;
                dest.P = this.P;
                dest.M = this.Ms;
                dest.N = this.Ns;

                dest.SubField = this.SubField;

                if (!this.RedProperty.CopyTo(dest.RedProperty)) return false;
                if (!this.GreenProperty.CopyTo(dest.GreenProperty)) return false;
                if (!this.BlueProperty.CopyTo(dest.BlueProperty)) return false;
                if (!this.VRedProperty.CopyTo(dest.VRedProperty)) return false;

                return true;
            }
            return false;
        }
        /// <summary>
        /// The getter returns this backing field, not the register bits, so loading registers
        /// through FromSpecialGroupBytes does not change what ScanType reads.
        /// </summary>
        byte _scanType = 0x04;
        [XmlIgnore]
        public byte ScanType
        {
            get
            {
                return _scanType;
            }
            set
            {
                _scanType = value;
                // Stores the scan count minus one in 6 bits. For example, 4 becomes 3, and 0 wraps
                // to 0x3f because of the mask.
                byte val = (byte)((_scanType - 1) & 0x3f);
                RedProperty.RegisterArray[0] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[0], 5, 0, val);
                GreenProperty.RegisterArray[0] = UShortOperation.SetBitsValue(GreenProperty.RegisterArray[0], 5, 0, val);
                BlueProperty.RegisterArray[0] = UShortOperation.SetBitsValue(BlueProperty.RegisterArray[0], 5, 0, val);
            }
        }

        /// <summary>
        /// 是否为高级模式
        /// </summary>
        public bool IsAdvancedMode
        {
            // Bit 0 of VRed register 0 is the only bit kept in the VRed bank by a property.
            // ScanType writes register 0 only in red, green and blue, so the two do not overlap.
            get { return UShortOperation.GetBitsValue(VRedProperty.RegisterArray[0], 0, 0) > 0; }
            set
            {
                VRedProperty.RegisterArray[0] = UShortOperation.SetBitsValue(VRedProperty.RegisterArray[0], 0, 0, (ushort)(value ? 1 : 0));
            }
        }

        public override object Clone()
        {
            var clone = new ChipMBI6353RGBVExtendProperty();

            // Callers get null rather than a partial copy when CopyTo fails.
            if (CopyTo(clone))
            {
                return clone;
            }
            return null;
        }

        public override bool IsUseNewModule
        {
            get { return true; }
        }

        /// <summary>
        /// 把以此属性序列化为byte数组。
        /// </summary>
        /// <returns>成功为真，失败为假</returns>
        public override bool ToArray(ScanBoardProperty scanProperty, ref byte[] data)
        {
            // Succeeds whenever data is non-null and at least 120 bytes long.
            if (data == null || data.Length < 120)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 把扫描板参数为扩展属性进行赋值，即解析。
        /// </summary>
        /// <param name="data">扩展属性序列化后的byte数组</param>
        /// <param name="scanProperty">扫描板参数</param>
        /// <returns>成功为真，失败为假</returns>
        public override bool FromArray(byte[] data, ref ScanBoardProperty scanProperty)
        {
            // Succeeds only for an exact MAX_PARAMETER_TABLE_LEN length. A null array throws
            // NullReferenceException instead of returning false.
            if (data.Length != MaxValueInfo.MAX_PARAMETER_TABLE_LEN)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the red, green and blue banks identical values and leaves VRed unchanged. Traced
        /// through the properties: register 0 = 0x10 reads as GrayDepth 16 and SubField 1; register
        /// 3 = 51400 (0xC8C8) gives DieTime and DummyTime 200; register 8 = 0x1C60 gives Ms 2, Ns 4
        /// and P 9; register 10 = 0xFF turns on OpenDetection and RemoveBadPoint; register 11 =
        /// 0x181B gives PllControl true, M 48, N 6 and O 3.
        /// </summary>
        public override void SetChipRegisterDefaultValue()
        {
            RedProperty.RegisterArray[0] = 0x10;
            GreenProperty.RegisterArray[0] = 0x10;
            BlueProperty.RegisterArray[0] = 0x10;
            RedProperty.RegisterArray[1] = 0x0800;
            GreenProperty.RegisterArray[1] = 0x0800;
            BlueProperty.RegisterArray[1] = 0x0800;
            RedProperty.RegisterArray[2] = 25;
            GreenProperty.RegisterArray[2] = 25;
            BlueProperty.RegisterArray[2] = 25;
            RedProperty.RegisterArray[3] = 51400;
            GreenProperty.RegisterArray[3] = 51400;
            BlueProperty.RegisterArray[3] = 51400;
            RedProperty.RegisterArray[4] = 0;
            GreenProperty.RegisterArray[4] = 0;
            BlueProperty.RegisterArray[4] = 0;
            RedProperty.RegisterArray[5] = 0;
            GreenProperty.RegisterArray[5] = 0;
            BlueProperty.RegisterArray[5] = 0;
            RedProperty.RegisterArray[6] = 0;
            GreenProperty.RegisterArray[6] = 0;
            BlueProperty.RegisterArray[6] = 0;
            RedProperty.RegisterArray[7] = 0;
            GreenProperty.RegisterArray[7] = 0;
            BlueProperty.RegisterArray[7] = 0;
            RedProperty.RegisterArray[8] = 0x1C60;
            GreenProperty.RegisterArray[8] = 0x1C60;
            BlueProperty.RegisterArray[8] = 0x1C60;
            RedProperty.RegisterArray[9] = 0;
            GreenProperty.RegisterArray[9] = 0;
            BlueProperty.RegisterArray[9] = 0;
            RedProperty.RegisterArray[10] = 0xFF;
            GreenProperty.RegisterArray[10] = 0xFF;
            BlueProperty.RegisterArray[10] = 0xFF;
            RedProperty.RegisterArray[11] = 0x181B;
            GreenProperty.RegisterArray[11] = 0x181B;
            BlueProperty.RegisterArray[11] = 0x181B;
            // 0x11 reads as Div 0, PllChoice 0, TLDM 1 and TLDT 1. Register 13 = 0xA8 reads as
            // TLPD 168.
            RedProperty.RegisterArray[12] = 0x11;
            GreenProperty.RegisterArray[12] = 0x11;
            BlueProperty.RegisterArray[12] = 0x11;
            RedProperty.RegisterArray[13] = 0xA8;
            GreenProperty.RegisterArray[13] = 0xA8;
            BlueProperty.RegisterArray[13] = 0xA8;
            RedProperty.RegisterArray[14] = 0;
            GreenProperty.RegisterArray[14] = 0;
            BlueProperty.RegisterArray[14] = 0;
            RedProperty.RegisterArray[15] = 0;
            GreenProperty.RegisterArray[15] = 0;
            BlueProperty.RegisterArray[15] = 0;
        }


        /// <summary>
        /// Interleaves the banks register by register, with each ushort stored low byte first.
        /// Register i fills bytes i*8 to i*8+7 in red, green, blue, VRed order. For example, red
        /// register 1 = 0x0800 becomes byte 8 = 0x00 and byte 9 = 0x08.
        /// </summary>
        public byte[] GetSpecialGroupBytes()
        {
            byte[] result = new byte[REG_LENGTH * 8];
            for (int i = 0; i < REG_LENGTH; i++)
            {
                result[i * 8 + 0] = (byte)RedProperty.RegisterArray[i];
                result[i * 8 + 1] = (byte)(RedProperty.RegisterArray[i] >> 8);
                result[i * 8 + 2] = (byte)GreenProperty.RegisterArray[i];
                result[i * 8 + 3] = (byte)(GreenProperty.RegisterArray[i] >> 8);
                result[i * 8 + 4] = (byte)BlueProperty.RegisterArray[i];
                result[i * 8 + 5] = (byte)(BlueProperty.RegisterArray[i] >> 8);
                result[i * 8 + 6] = (byte)VRedProperty.RegisterArray[i];
                result[i * 8 + 7] = (byte)(VRedProperty.RegisterArray[i] >> 8);
            }
            return result;
        }


        /// <summary>
        /// Exact inverse of GetSpecialGroupBytes. Null or short input is rejected before any
        /// register changes, and bytes beyond the first 128 are ignored.
        /// </summary>
        public bool FromSpecialGroupBytes(byte[] data)
        {
            if (data == null || data.Length < REG_LENGTH * 8)
            {
                return false;
            }
            for (int i = 0; i < REG_LENGTH; i++)
            {
                RedProperty.RegisterArray[i] = (ushort)(data[i * 8 + 0] | (data[i * 8 + 1] << 8));
                GreenProperty.RegisterArray[i] = (ushort)(data[i * 8 + 2] | (data[i * 8 + 3] << 8));
                BlueProperty.RegisterArray[i] = (ushort)(data[i * 8 + 4] | (data[i * 8 + 5] << 8));
                VRedProperty.RegisterArray[i] = (ushort)(data[i * 8 + 6] | (data[i * 8 + 7] << 8));
            }
            return true;
        }

        /// <summary>
        /// 子场数
        /// </summary>
        public byte SubField
        {
            get
            {
                // Decodes the 2-bit field 0, 1, 2, 3 as 1, 8, 16, 32 sub-fields.
                byte num = (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[0], 9, 8));
                switch (num)
                {
                    case 0x00:
                        return 1;
                    case 0x01:
                        return 8;
                    case 0x02:
                        return 16;
                    case 0x03:
                        return 32;
                    default:
                        return 0;
                }
            }
            set
            {
                byte val;
                // Any value other than 1, 8 or 16 encodes 3, so for example 4 reads back as 32.
                if (value == 1)
                {
                    val = 0x00;
                }
                else if (value == 8)
                {
                    val = 0x01;
                }
                else if (value == 16)
                {
                    val = 0x02;
                }
                else//32
                {
                    val = 0x03;
                }
                RedProperty.RegisterArray[0] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[0], 9, 8, val);
                GreenProperty.RegisterArray[0] = UShortOperation.SetBitsValue(GreenProperty.RegisterArray[0], 9, 8, val);
                BlueProperty.RegisterArray[0] = UShortOperation.SetBitsValue(BlueProperty.RegisterArray[0], 9, 8, val);
            }
        }

        /// <summary>
        /// pll是否使用
        /// </summary>
        public bool PllControl
        {
            get
            {
                // Inverted flag: a clear bit 14 means the PLL is used.
                byte value = (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[11], 14, 14));
                if (value == 0x00)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                byte val = (byte)(value ? 0x00 : 0x01);
                RedProperty.RegisterArray[11] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[11], 14, 14, val);
            }
        }

        /// <summary>
        /// PLL M系数值
        /// </summary>
        public byte M
        {
            // M, N and O share red register 11 as a 7-bit field (13 to 7), a 5-bit field (6 to 2)
            // and a 2-bit field (1 to 0). Each setter changes only its own bits in the red bank.
            get
            { return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[11], 13, 7)); }
            set
            { RedProperty.RegisterArray[11] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[11], 13, 7, value); }
        }
        /// <summary>
        /// PLL N系数值
        /// </summary>
        public byte N
        {
            get { return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[11], 6, 2)); }
            set { RedProperty.RegisterArray[11] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[11], 6, 2, value); }
        }
        /// <summary>
        /// PLL O系数值
        /// </summary>
        public byte O
        {
            get { return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[11], 1, 0)); }
            set { RedProperty.RegisterArray[11] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[11], 1, 0, value); }
        }
        /// <summary>
        /// PLL div值
        /// </summary>
        public byte Div
        {
            // Div, PllChoice, TLDM and TLDT split red register 12 into bits 15 to 12, 11 to 9, 7
            // to 4 and 3 to 0.
            get { return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[12], 15, 12)); }
            set { RedProperty.RegisterArray[12] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[12], 15, 12, value); }
        }
        /// <summary>
        /// PLL Choice值
        /// </summary>
        public byte PllChoice
        {
            get { return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[12], 11, 9)); }
            set { RedProperty.RegisterArray[12] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[12], 11, 9, value); }
        }
        /// <summary>
        /// TLDM 值
        /// </summary>
        public byte TLDM
        {
            get { return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[12], 7, 4)); }
            set { RedProperty.RegisterArray[12] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[12], 7, 4, value); }
        }
        /// <summary>
        /// TLDT值
        /// </summary>
        public byte TLDT
        {
            get { return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[12], 3, 0)); }
            set { RedProperty.RegisterArray[12] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[12], 3, 0, value); }
        }
        /// <summary>
        /// TLPD值
        /// </summary>
        public byte TLPD
        {
            // The field spans the whole register, but the getter returns only its low 8 bits
            // because of the byte cast.
            get { return (byte)UShortOperation.GetBitsValue(RedProperty.RegisterArray[13], 15, 0); }
            set
            {
                RedProperty.RegisterArray[13] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[13], 15, 0, value);
            }
        }

        public byte GrayDepth
        {
            get
            {
                // The stored code counts down from 16, so 0 reads as 16 and 3 reads as 13.
                var v = (byte)UShortOperation.GetBitsValue(RedProperty.RegisterArray[0], 7, 6);
                return (byte)(16 - v);
            }
            set
            {
                var v = value;
                // Clamps to 13 to 16 and stores 3 - (v - 13). For example, 14 is stored as 2 and
                // reads back as 16 - 2 = 14, and 20 is stored as 0 and reads back as 16.
                if (v < 13) { v = 13; }
                if (v > 16) { v = 16; }
                RedProperty.RegisterArray[0] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[0], 7, 6, (byte)(((0x3 - (v - 13))) & 0x3));
                GreenProperty.RegisterArray[0] = UShortOperation.SetBitsValue(GreenProperty.RegisterArray[0], 7, 6, (byte)(((0x3 - (v - 13))) & 0x3));
                BlueProperty.RegisterArray[0] = UShortOperation.SetBitsValue(BlueProperty.RegisterArray[0], 7, 6, (byte)(((0x3 - (v - 13))) & 0x3));
            }
        }

        #endregion//IScanBdExtendProperty 成员

        #region ISpecialGroupRegistor 成员

        public int SpecialDataLen
        {
            // 16 registers times 8 bytes = 128, the length GetSpecialGroupBytes produces.
            get { return this.REG_LENGTH * 8; }
        }

        public uint SpecialRegisterAddr
        {
            get { return 0x0200008D; }
        }
        public bool OpenDetection
        {
            // Enabled when bit 2 of red register 10 is set. The setter writes the same bit in red,
            // green and blue.
            get { return UShortOperation.GetBitsValue(RedProperty.RegisterArray[10], 2, 2) == 1 ? true : false; }
            set
            {
                RedProperty.RegisterArray[10] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[10], 2, 2, (ushort)(value ? 1 : 0));
                GreenProperty.RegisterArray[10] = UShortOperation.SetBitsValue(GreenProperty.RegisterArray[10], 2, 2, (ushort)(value ? 1 : 0));
                BlueProperty.RegisterArray[10] = UShortOperation.SetBitsValue(BlueProperty.RegisterArray[10], 2, 2, (ushort)(value ? 1 : 0));
            }
        }
        public bool RemoveBadPoint
        {
            get { return UShortOperation.GetBitsValue(RedProperty.RegisterArray[10], 1, 1) == 1 ? true : false; }
            set
            {
                RedProperty.RegisterArray[10] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[10], 1, 1, (ushort)(value ? 1 : 0));
                GreenProperty.RegisterArray[10] = UShortOperation.SetBitsValue(GreenProperty.RegisterArray[10], 1, 1, (ushort)(value ? 1 : 0));
                BlueProperty.RegisterArray[10] = UShortOperation.SetBitsValue(BlueProperty.RegisterArray[10], 1, 1, (ushort)(value ? 1 : 0));
            }
        }
        public byte Ms
        {
            get
            {
                // Reads the 2-bit exponent in bits 7 to 6 and returns 2 raised to it: 1, 2, 4 or
                // 8.
                return (byte)System.Math.Pow(2, UShortOperation.GetBitsValue(RedProperty.RegisterArray[8], 7, 6));
            }
            set
            {
                //2 ^ Ms系数
                byte val;
                // 1, 2 and 4 map to exponents 0, 1 and 2. Every other value, including 8, maps to
                // 3 and reads back as 8.
                if (value == 1)
                {
                    val = 0x00;
                }
                else if (value == 2)
                {
                    val = 0x01;
                }
                else if (value == 4)
                {
                    val = 0x02;
                }
                else
                {
                    val = 0x03;
                }
                RedProperty.RegisterArray[8] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[8], 7, 6, val);
                GreenProperty.RegisterArray[8] = UShortOperation.SetBitsValue(GreenProperty.RegisterArray[8], 7, 6, val);
                BlueProperty.RegisterArray[8] = UShortOperation.SetBitsValue(BlueProperty.RegisterArray[8], 7, 6, val);
            }
        }
        public byte DieTime
        {
            get
            {
                // DieTime and DummyTime are the low and high bytes of red register 3 and are
                // written only in the red bank.
                return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[3], 7, 0));
            }
            set
            {
                RedProperty.RegisterArray[3] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[3], 7, 0, value);
            }
        }
        public byte DummyTime
        {
            get
            {
                return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[3], 15, 8));
            }
            set
            {
                RedProperty.RegisterArray[3] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[3], 15, 8, value);
            }
        }
        public byte Scramble
        {
            get
            {
                // Reads and writes the same bits 9 to 8 of red register 0 that SubField encodes,
                // so setting one changes what the other reads. The raw code is returned here, not
                // the decoded count.
                return (byte)(UShortOperation.GetBitsValue(RedProperty.RegisterArray[0], 9, 8));
            }
            set
            {
                RedProperty.RegisterArray[0] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[0], 9, 8, value);
            }
        }
        public byte Ns
        {
            get
            {
                // Same encoding as Ms but on bits 5 to 4: the exponent 0 to 3 gives 1, 2, 4 or 8.
                return (byte)System.Math.Pow(2, UShortOperation.GetBitsValue(RedProperty.RegisterArray[8], 5, 4));
            }
            set
            {
                //2 ^ Ns系数
                byte val;
                if (value == 1)
                {
                    val = 0x00;
                }
                else if (value == 2)
                {
                    val = 0x01;
                }
                else if (value == 4)
                {
                    val = 0x02;
                }
                else
                {
                    val = 0x03;
                }
                RedProperty.RegisterArray[8] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[8], 5, 4, val);
                GreenProperty.RegisterArray[8] = UShortOperation.SetBitsValue(GreenProperty.RegisterArray[8], 5, 4, val);
                BlueProperty.RegisterArray[8] = UShortOperation.SetBitsValue(BlueProperty.RegisterArray[8], 5, 4, val);
            }
        }
        public byte P
        {
            get
            {
                // The 3-bit field is an offset from 9, so P reads 9 to 16. For example, code 2
                // gives 11, and setting 11 stores 2.
                return (byte)(9 + (byte)UShortOperation.GetBitsValue(RedProperty.RegisterArray[8], 3, 1));
            }
            set
            {
                RedProperty.RegisterArray[8] = UShortOperation.SetBitsValue(RedProperty.RegisterArray[8], 3, 1, (ushort)(value - 9));
                GreenProperty.RegisterArray[8] = UShortOperation.SetBitsValue(GreenProperty.RegisterArray[8], 3, 1, (ushort)(value - 9));
                BlueProperty.RegisterArray[8] = UShortOperation.SetBitsValue(BlueProperty.RegisterArray[8], 3, 1, (ushort)(value - 9));
            }
        }
        [XmlIgnore]
        public bool IsNeedReadRegistorBeforeSendGain
        {
            get { return true; }
        }
        #endregion

        #region IChipGain 成员
        int _gainMappingScale = 0;
        /// <summary>
        /// 增益与设置寄存器值得线性比例
        /// </summary>
        [XmlIgnore]
        public int GainMappingScale
        {
            get
            {
                return _gainMappingScale;
            }
            set
            {
                _gainMappingScale = value;
            }
        }

        CurrentGainStepInfo _currentGainStepInfo = null;
        [XmlIgnore]
        public CurrentGainStepInfo CurrentGainStepInfo
        {
            get
            {
                // The same table the gain methods read: the default one, or one set here.
                return _currentGainStepInfo;
            }
            set
            {
                _currentGainStepInfo = value;
            }
        }

        CurrentGainStepInfo CreateDefaultCurrentGainStepInfo()
        {
            var info = new CurrentGainStepInfo();
            // 128 steps whose register value equals the step. Steps 0 to 41 rise from gain 0.2 by
            // 0.0052 per step, reaching 0.4132 at step 41. Steps 42 to 127 use (step + 1) *
            // 0.0156, giving 0.6708 at step 42 and 1.9968 at step 127.
            info.TotalStep = 128;
            for (int step = 0; step < info.TotalStep; step++)
            {
                RegistorGainMapping gainStep = new RegistorGainMapping();
                if (step < 42)
                {
                    gainStep.RegistorValue = step;
                    gainStep.CurrentGain = 0.2f + (step * 0.0052f);
                    info.GainStepMapping.Add(step, gainStep);
                }
                else
                {
                    gainStep.RegistorValue = step;
                    gainStep.CurrentGain = (step + 1) * 0.0156f;
                    info.GainStepMapping.Add(step, gainStep);
                }
            }
            return info;
        }


        //I = 0.6* G* 24 * 1000 / R 
        public float GetCurrentFromGain(float resistanceValue, float currentGain)
        {
            // Equals 14400 * G / R. For example, gain 1.0 with R = 1000 gives 14.4. A float zero
            // resistance gives infinity rather than an exception.
            return (0.6f * currentGain) * 24 * 1000 / resistanceValue;
        }
        public float GetGainFromCurrent(float resistanceValue, float current)
        {
            // Inverse of GetCurrentFromGain: 1.2 * 6 * 2 * 1000 is also 14400, so 14.4 with R =
            // 1000 returns 1.0.
            return (float)(current * resistanceValue) / (1.2f * 6.0f * 2.0f * 1000);//14400
        }

        public void GetDefaultGain(out int defaultStep, out int registorValue, out float currentGain)
        {
            // With the default table, step 63 has register value 63 and gain 64 * 0.0156 = 0.9984.
            // A table set through CurrentGainStepInfo must contain key 63, or this lookup fails.
            defaultStep = 63;
            RegistorGainMapping gain = _currentGainStepInfo.GainStepMapping[defaultStep];
            registorValue = gain.RegistorValue;
            currentGain = gain.CurrentGain;
        }

        public void GetStepCurrentGain(int registorValue, out int step, out float currentGain)
        {
            // First assumes step equals register value and looks that key up directly, which fails
            // if the key is missing. It then scans for the first entry whose RegistorValue
            // matches; the scan only matters when a replaced table maps steps to different
            // register values.
            step = registorValue;
            currentGain = _currentGainStepInfo.GainStepMapping[step].CurrentGain;
            foreach (KeyValuePair<int, RegistorGainMapping> keyValue in _currentGainStepInfo.GainStepMapping)
            {
                if (keyValue.Value.RegistorValue == registorValue)
                {
                    step = keyValue.Key;
                    currentGain = keyValue.Value.CurrentGain;
                    break;
                }
            }
        }

        public void GetGainRange(out float maxGain, out float minGain)
        {
            maxGain = 0;
            minGain = 0;
            // With no table both outputs stay 0. Otherwise the bounds come from keys 0 and
            // TotalStep - 1, which are 0.2 and 1.9968 for the default table.
            if (_currentGainStepInfo != null)
            {
                int totalStep = _currentGainStepInfo.TotalStep;
                minGain = _currentGainStepInfo.GainStepMapping[0].CurrentGain;
                maxGain = _currentGainStepInfo.GainStepMapping[totalStep - 1].CurrentGain;
            }
        }

        public List<RegisterCmdInfo> GetCurrentGainSendCmds()
        {
            List<RegisterCmdInfo> cmds = new List<RegisterCmdInfo>();
            // One write command carrying the whole 128-byte register block, so gain is sent
            // together with every other setting held in the four banks.
            RegisterCmdInfo cmd = new RegisterCmdInfo() { RegisterType = RegisterGroupType.RegisterGroup5, RegisterData = GetSpecialGroupBytes(), Address = new RegisterAddress { HightAddress = 0x1B00, LowAddress = 0x00 } };
            cmds.Add(cmd);
            return cmds;
        }

        public List<ScanParamRegisterReadCmd> GetCurrentGainReadCmds()
        {
            // Callers receive null rather than an empty list and must check for it.
            return null;    //此芯片不支持    
        }
        #endregion//IChipGain 成员            
    }
}
