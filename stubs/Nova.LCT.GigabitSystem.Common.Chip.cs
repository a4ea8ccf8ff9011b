// Stand-in for the chip-list pieces of the absent rest of the program that part 014's IcSelect filters: the chip
// drop-down item ChipSource, the order of chip types (Unknown closes the list; its cast gives the chip code), the
// one-byte chips (code below 0x100) and the list of chip info classes of ChipDataMaker, and ChipConfigHelper, which
// reads the chips allowed in this build from config\ChipsUsed.xml (<Chip Code="0x011F" Name="…"/>; none listed: all).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;

namespace Nova.LCT.GigabitSystem.Common
{
    public partial class ChipType
    {
        /// <summary>Unknown follows every known chip.</summary>
        private static int Rank(ChipType chipType)
        {
            return chipType == Unknown ? int.MaxValue : chipType.ChipCode;
        }

        public static bool operator <(ChipType a, ChipType b)
        {
            return Rank(a) < Rank(b);
        }

        public static bool operator >(ChipType a, ChipType b)
        {
            return Rank(a) > Rank(b);
        }

        public static explicit operator int(ChipType chipType)
        {
            return chipType.ChipCode;
        }
    }

    public static class ChipConfigHelper
    {
        /// <summary>Chip code → name of the chips this build offers; empty when the file is missing or lists none.</summary>
        public static Dictionary<int, string> GetChipsUsed(bool reload)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "ChipsUsed.xml");
            if (!File.Exists(path))
            {
                return new Dictionary<int, string>();
            }
            return XDocument.Load(path).Root.Elements("Chip")
                .ToDictionary(e => Convert.ToInt32((string)e.Attribute("Code"), 16), e => (string)e.Attribute("Name"));
        }
    }
}

namespace Nova.LCT.GigabitSystem.Common.Chip
{
    /// <summary>One entry of the chip drop-down list.</summary>
    public partial class ChipSource
    {
        public ChipType ChipType { get; set; }
        public string ChipName { get; set; }
    }
}

namespace Nova.LCT.GigabitSystem.ChipMaker
{
    using Nova.LCT.GigabitSystem.Common;

    public static partial class ChipDataMaker
    {
        /// <summary>One instance of every chip info class of the program.</summary>
        public static List<ChipInfoBase> GetChipInfoBaseList()
        {
            return ConcreteTypes<ChipInfoBase>(false).Select(t => (ChipInfoBase)Activator.CreateInstance(t)).ToList();
        }

        /// <summary>Chips whose code fits in one byte (they usually have no driver library).</summary>
        public static List<ChipType> GetOneByteChips()
        {
            return ChipType.All.Where(c => c != ChipType.Unknown && c.ChipCode <= 0xFF).ToList();
        }
    }
}
