// Stand-in for SyveTra.FloorTileScreen.Common.ConfigIni, the INI reader of another product line that part 021 uses
// for ChipID.cfg: "[section]" starts a section, "key=value" lines are its items (";" or "#" start a comment).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SyveTra.FloorTileScreen.Common
{
    public class ConfigIni
    {
        public class Item
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        public class Section
        {
            public string Name { get; set; }
            public List<Item> Items { get; } = new List<Item>();
        }

        /// <summary>bufferSize: the buffer of the Windows INI reader; lines here are read whole.</summary>
        public ConfigIni(int bufferSize)
        {
        }

        public List<Section> GetSections(string fileName)
        {
            List<Section> sections = new List<Section>();
            foreach (string raw in File.ReadAllLines(fileName, Encoding.UTF8))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    sections.Add(new Section { Name = line.Substring(1, line.Length - 2).Trim() });
                }
                else if (eq > 0 && sections.Count > 0 && !line.StartsWith(";") && !line.StartsWith("#"))
                {
                    sections[sections.Count - 1].Items.Add(new Item { Key = line.Substring(0, eq).Trim(), Value = line.Substring(eq + 1).Trim() });
                }
            }
            return sections;
        }
    }
}
