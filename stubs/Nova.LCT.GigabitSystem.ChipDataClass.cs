// Stand-in for the chip model of the absent rest of the program (Nova.LCT.GigabitSystem.Common chip types,
// ChipDataClass.ChipCommonData / ChipInterface, Common.ChipCommon.Reflection, ChipMaker): the chip type with its
// code, the bases a chip's info and extended property derive from, the chip interfaces, bit helpers and the
// factory that finds chip classes by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.Common.ChipCommon.Reflection;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>驱动芯片类型：芯片码（参数表中的 16 位值）与是否为箱体工具芯片；按芯片码比较</summary>
    public partial class ChipType
    {
        private static readonly List<ChipType> s_all = new List<ChipType>();

        public static readonly ChipType Unknown = Add(0x0000, false);
        public static readonly ChipType Chip_CommonBase = Add(0x0001, false);
        public static readonly ChipType Chip_SCL8081 = Add(0x0101, false);
        public static readonly ChipType Chip_XM11202G = Add(0x0102, false);
        public static readonly ChipType Chip_XM11203 = Add(0x0103, false);
        public static readonly ChipType Chip_XM10480G = Add(0x0104, false);
        public static readonly ChipType Chip_XM10500G = Add(0x0105, false);
        public static readonly ChipType Chip_XM10550G = Add(0x0106, false);
        public static readonly ChipType Chip_TBS5367 = Add(0x0107, false);
        public static readonly ChipType Chip_LS9918 = Add(0x0108, false);
        public static readonly ChipType Chip_LS9960 = Add(0x0109, false);
        public static readonly ChipType Chip_ICN2065 = Add(0x010A, false);
        public static readonly ChipType Chip_ICND2200 = Add(0x010B, false);
        public static readonly ChipType Chip_MBI5359 = Add(0x010C, false);
        public static readonly ChipType Chip_GW6808 = Add(0x010D, false);
        public static readonly ChipType Chip_MBI5850 = Add(0x010E, false);
        public static readonly ChipType Chip_ICN2038S = Add(0x010F, true);
        public static readonly ChipType Chip_SM16237 = Add(0x0110, true);
        public static readonly ChipType Chip_MY9862A = Add(0x0111, false);
        public static readonly ChipType Chip_MY9868A = Add(0x0112, false);
        public static readonly ChipType Chip_SM16207S = Add(0x0113, false);
        public static readonly ChipType Chip_SM16227 = Add(0x0114, false);
        public static readonly ChipType Chip_ICN2038A = Add(0x0115, false);
        public static readonly ChipType Chip_MBI6353 = Add(0x011F, false);

        private static ChipType Add(int code, bool isCabinetToolChip)
        {
            var type = new ChipType(code, isCabinetToolChip);
            s_all.Add(type);
            return type;
        }

        public ChipType()
        {
        }

        public ChipType(int chipCode, bool isCabinetToolChip)
        {
            ChipCode = chipCode;
            IsCabinetToolChip = isCabinetToolChip;
        }

        public int ChipCode { get; set; }
        public bool IsCabinetToolChip { get; set; }

        /// <summary>已知的芯片类型</summary>
        internal static IEnumerable<ChipType> All { get { return s_all; } }

        public static bool operator ==(ChipType a, ChipType b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return ReferenceEquals(a, b);
            return a.ChipCode == b.ChipCode;
        }

        public static bool operator !=(ChipType a, ChipType b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is ChipType && ((ChipType)obj).ChipCode == ChipCode;
        }

        public override int GetHashCode()
        {
            return ChipCode;
        }

        public override string ToString()
        {
            return ChipCode.ToString();
        }
    }

    public static class ChipTypeHelper
    {
        /// <summary>由芯片码的十进制文本得到芯片类型（已知的取其登记值）；非法文本为 Unknown</summary>
        public static ChipType Parse(string code)
        {
            int value;
            if (!int.TryParse(code, out value))
            {
                return ChipType.Unknown;
            }
            return ChipType.All.FirstOrDefault(c => c.ChipCode == value) ?? new ChipType(value, false);
        }
    }

    /// <summary>扫描类型：一扫描周期的行数（如 ScanType_1_8 为 8 行）</summary>
    public struct ScanType
    {
        public static readonly ScanType ScanType_1_8 = 8;

        public int Value { get; set; }

        public static implicit operator int(ScanType scanType)
        {
            return scanType.Value;
        }

        public static implicit operator ScanType(int value)
        {
            return new ScanType { Value = value };
        }
    }

    /// <summary>16 位寄存器的位段读写（hi..lo，含两端）</summary>
    public static class UShortOperation
    {
        public static ushort GetBitsValue(ushort value, int hi, int lo)
        {
            int mask = (1 << (hi - lo + 1)) - 1;
            return (ushort)((value >> lo) & mask);
        }

        public static ushort SetBitsValue(ushort value, int hi, int lo, ushort bits)
        {
            int mask = ((1 << (hi - lo + 1)) - 1) << lo;
            return (ushort)((value & ~mask) | ((bits << lo) & mask));
        }
    }

    public static class MaxValueInfo
    {
        /// <summary>接收卡参数表长度</summary>
        public const int MAX_PARAMETER_TABLE_LEN = 512;
    }

    public static partial class MaxValue
    {
        public const int MAX_SCAN_NEW = 128;
    }

    public enum ChipEffectiveType
    {
        HighEffective,
        LowEffective,
        ChipHighEffective = HighEffective,
        ChipLowEffective = LowEffective
    }

    /// <summary>芯片输出高/低有效信息</summary>
    public class ChipHighOrLowEffectiveInfo
    {
        public ChipEffectiveType EffectiveType { get; set; }
        public bool IsGrayBitEnable { get; set; }
        public byte GrayBit { get; set; }
    }
}

namespace Nova.LCT.GigabitSystem.Common.ChipCommon.Reflection
{
    /// <summary>标记由芯片工厂经反射登记的芯片类</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NeedReflectAttribute : Attribute
    {
    }
}

namespace Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface
{
    using Nova.LCT.GigabitSystem.Common;

    public interface ICommonCaculator
    {
        byte GetGrayScaleByGclkNumPerRef(ScanBoardProperty scanBdProp, int gclkNumPerRef);
        bool GetGclkInfoByPartNumPerRef(ScanBoardProperty scanBdProp, out int gclkNumPerScan, out int validGclkNumPerScan, out int brightGclkNumPerScan);
        int CaculateShiftUnitNum(int modWidth, int modHeight, int modTotalPointInTable, DataDirectionType directionType, int cabinetRealWidth, int cabinetRealHeight);
    }

    /// <summary>接收卡对某芯片的能力描述</summary>
    public interface IScanBoardNewCapability
    {
    }

    /// <summary>芯片的特殊寄存器组</summary>
    public interface ISpecialGroupRegistor
    {
        int SpecialDataLen { get; }
        uint SpecialRegisterAddr { get; }
        byte[] GetSpecialGroupBytes();
        bool FromSpecialGroupBytes(byte[] data);
    }

    /// <summary>LS 系列芯片的 PM 参数</summary>
    public interface ILSChipParamRegistor
    {
        int ReadPMDataLen { get; }
        uint ReadPMDataRegisterAddr { get; }
        bool FromLSChipPMDataBytes(byte[] data, DecodeType decType);
        void RefreshScanBoardProperty(ref ScanBoardProperty scanProp);
    }

    /// <summary>译码芯片的特殊寄存器组</summary>
    public interface IDecodeChipSpecialRegistor
    {
        int SpecialDataLen { get; }
        uint SpecialRegisterAddr { get; }
        bool FromDecodeChipSpecialGroupBytes(byte[] data);
    }

    /// <summary>刷新率自动调节参数</summary>
    public interface IChipAutoAdjustRefreshRateConfig
    {
        uint AutoAdjustParamAddress { get; }
        int AutoAdjustParamDataLen { get; }
        bool FromAutoAdjustParamBytes(byte[] data);
    }
}

namespace Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData
{
    using Nova.LCT.GigabitSystem.Common;

    /// <summary>芯片固有信息的基类</summary>
    public abstract partial class ChipInfoBase
    {
        public abstract IScanBoardNewCapability ScanBdCap { get; }
        public abstract ICommonCaculator CommonCaculator { get; }
        public abstract ChipType ChipType { get; }
        public abstract ChipHighOrLowEffectiveInfo HighOrLowEffective { get; }
        public abstract string ChipName { get; }
        public abstract string Discription { get; set; }
        public abstract bool IsCommonChip { get; }
        public abstract bool IsPWMChip { get; }
        public abstract byte ChannelNumPerChip { get; set; }
        public abstract bool IsSupportDriverInterDeghostEnable { get; set; }
        public abstract byte DriverFunction { get; }
        public abstract bool IsPWMAndHavePartNum { get; }
        public abstract bool IsSupport5042GrayEnhanced { get; }
        public abstract bool IsNoCurrentGainButConfig { get; }
        public abstract bool IsSupportScanType(ScanType scanType);
        public abstract bool CanManualAdjustRefreshRate(ScanType scanType);
    }

    /// <summary>芯片扩展属性的基类（通用芯片即用此类）</summary>
    public class ChipBaseExtendPropey
    {
        public ChipType ChipType { get; set; } = ChipType.Unknown;

        /// <summary>读回的寄存器组原始字节</summary>
        public byte[] RegGoups { get; set; }

        public virtual bool IsUseNewModule
        {
            get { return false; }
        }

        public virtual bool CopyTo(object obj)
        {
            var dest = obj as ChipBaseExtendPropey;
            if (dest == null)
            {
                return false;
            }
            dest.ChipType = ChipType;
            dest.RegGoups = RegGoups == null ? null : (byte[])RegGoups.Clone();
            return true;
        }

        public virtual object Clone()
        {
            var copy = (ChipBaseExtendPropey)Activator.CreateInstance(GetType());
            return CopyTo(copy) ? copy : null;
        }

        public virtual bool ToArray(ScanBoardProperty scanProperty, ref byte[] data)
        {
            return data != null;
        }

        public virtual bool FromArray(byte[] data, ref ScanBoardProperty scanProperty)
        {
            return data != null;
        }

        public virtual void SetChipRegisterDefaultValue()
        {
        }
    }

    public class RegistorGainMapping
    {
        public int RegistorValue { get; set; }
        public float CurrentGain { get; set; }
    }

    /// <summary>电流增益档位表</summary>
    public class CurrentGainStepInfo
    {
        public int TotalStep { get; set; }
        public Dictionary<int, RegistorGainMapping> GainStepMapping { get; } = new Dictionary<int, RegistorGainMapping>();
    }

    public enum RegisterGroupType
    {
        RegisterGroup1 = 1,
        RegisterGroup2,
        RegisterGroup3,
        RegisterGroup4,
        RegisterGroup5
    }

    public class RegisterAddress
    {
        public ushort HightAddress { get; set; }
        public ushort LowAddress { get; set; }
    }

    /// <summary>一条寄存器写命令</summary>
    public class RegisterCmdInfo
    {
        public RegisterGroupType RegisterType { get; set; }
        public byte[] RegisterData { get; set; }
        public RegisterAddress Address { get; set; }
    }

    /// <summary>一条寄存器读命令</summary>
    public class ScanParamRegisterReadCmd
    {
        public RegisterAddress Address { get; set; }
        public int Length { get; set; }
    }
}

namespace Nova.LCT.GigabitSystem.ChipMaker
{
    using Nova.LCT.GigabitSystem.Common;

    /// <summary>芯片工厂：经反射找本程序中的芯片信息类和带 [NeedReflect] 的芯片扩展属性类</summary>
    public static partial class ChipDataMaker
    {
        private static IEnumerable<Type> ConcreteTypes<T>(bool needReflect)
        {
            return typeof(ChipDataMaker).Assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetConstructor(Type.EmptyTypes) != null && (!needReflect || t.IsDefined(typeof(NeedReflectAttribute), false)));
        }

        /// <summary>芯片的固有信息；未知芯片为 null</summary>
        public static ChipInfoBase GetChipInfo(ChipType chipType)
        {
            return ConcreteTypes<ChipInfoBase>(false).Select(t => (ChipInfoBase)Activator.CreateInstance(t))
                .FirstOrDefault(info => info.ChipType == chipType);
        }

        /// <summary>芯片的扩展属性：登记的芯片类，否则为通用属性</summary>
        public static ChipBaseExtendPropey GetChipPropey(ChipType chipType)
        {
            foreach (Type t in ConcreteTypes<ChipBaseExtendPropey>(true))
            {
                var prop = (ChipBaseExtendPropey)Activator.CreateInstance(t);
                if (prop.ChipType == chipType)
                {
                    return prop;
                }
            }
            return new ChipBaseExtendPropey { ChipType = chipType };
        }
    }
}

// Namespaces of absent assemblies that 002 only imports (one marker type each, so that its using lines bind).
namespace Nova.LCT.GigabitSystem.LCTGrobalResource { internal static class ImportedNamespace { } }
namespace Nova.Windows.Forms.Xml { internal static class ImportedNamespace { } }
