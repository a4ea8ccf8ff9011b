// Stand-in for the rest of the receiving-card model in Nova.LCT.GigabitSystem.Common (absent rest of the program):
// the ScanBoardProperty members that the chip classes (002) and the format painter (019) use, with the parameter-table
// decoder, and the types of those members.
using System;
using System.Reflection;
using System.Xml.Serialization;

namespace Nova.LCT.GigabitSystem.Common
{
    public partial class ScanBoardProperty
    {
        /// <summary>XML 克隆后补上不经 XML 的成员（芯片属性另行克隆）</summary>
        private void CopyXmlIgnored(ScanBoardProperty source)
        {
            foreach (PropertyInfo p in typeof(ScanBoardProperty).GetProperties())
            {
                if (p.CanWrite && p.IsDefined(typeof(XmlIgnoreAttribute), false))
                {
                    p.SetValue(this, p.GetValue(source));
                }
            }
            ChipPropey = source.ChipPropey == null ? null : (ChipDataClass.ChipCommonData.ChipBaseExtendPropey)source.ChipPropey.Clone();
        }
    }
}
