// Stand-in for the LCT server process (MarsServerProvider) and the controllers behind it: a simulated
// controller in process. Its equipment (ports, sending cards with model IDs and SNs, their output ports
// and links, receiving cards per output, starting register bytes) is read from SimulatedController.xml
// beside the program; edit that file to change what the program sees.
// Every card keeps its registers in memory by 32-bit address: a read answers what is stored (0 where
// nothing is), a write stores. Sender 0xFF, output 0xFF and receiving card 0xFFFF (or -1) are broadcast
// addresses: a write reaches every card they cover, a read is answered by the first of them. A card that
// is not there, or a receiving card behind an output without link, does not answer (at once).
// Registered proxies are told when the layout is loaded again and when the server stops or starts; a
// sending card asked to count (a write at Sender_CountScannerAddr) stores its receiving cards per output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Nova.LCT.Message.Client
{
    public sealed partial class SimulatedController
    {
        /// <summary>Link bits of outputs 0-15 in the sending card: 4 outputs per byte, low nibble.</summary>
        private static readonly uint[] LinkAddr = { 0x0200001F, 0x0200009F, 0x02000126, 0x02000127 };
        private const uint LinkAddrExtend = 0x02010000;

        /// <summary>The controller, loaded from SettingsFile on first use (declared after the link table it uses).</summary>
        public static readonly SimulatedController Instance = new SimulatedController();

        private readonly object _lock = new object();
        private List<SimPort> _ports = new List<SimPort>();

        private SimulatedController()
        {
            Load();
        }

        public static string SettingsFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SimulatedController.xml"); }
        }

        public bool IsLoaded { get; private set; }

        public string Version { get; private set; } = string.Empty;

        /// <summary>Reads SettingsFile; false (and nothing loaded) when it is missing.</summary>
        public bool Load()
        {
            if (!File.Exists(SettingsFile))
            {
                return false;
            }
            LoadXml(File.ReadAllText(SettingsFile));
            return true;
        }

        /// <summary>Replaces the equipment with the one the settings text describes.</summary>
        public void LoadXml(string xml)
        {
            XElement root = XElement.Parse(xml);
            var ports = root.Elements("Port").Select(p => new SimPort
            {
                Name = (string)p.Attribute("Name"),
                Senders = p.Elements("Sender").Select(ParseSender).ToList()
            }).ToList();
            lock (_lock)
            {
                _ports = ports;
                Version = (string)root.Attribute("Version") ?? string.Empty;
                IsLoaded = true;
            }
            Proxies().Where(p => p.IsRegisted).ToList().ForEach(p => p.OnLayoutLoaded());
        }

        /// <summary>The sending card at this exact address, or null.</summary>
        public SimCard Sender(string port, int sender)
        {
            return FindSenders(port, sender).Select(s => s.Card).FirstOrDefault();
        }

        /// <summary>The receiving card at this exact address (linked or not), or null.</summary>
        public SimCard Scanner(string port, int sender, int output, int scanner)
        {
            SimOutput o = FindSenders(port, sender).SelectMany(s => s.Outputs).FirstOrDefault(x => x.Index == output);
            return o != null && scanner >= 0 && scanner < o.Scanners.Count ? o.Scanners[scanner] : null;
        }

        public Dictionary<string, EquipmentInfo> GetEquipmentTable()
        {
            var table = new Dictionary<string, EquipmentInfo>();
            lock (_lock)
            {
                foreach (SimPort port in _ports.Where(p => p.Senders.Count > 0))
                {
                    table[port.Name] = new EquipmentInfo
                    {
                        ModuleID = port.Senders[0].Card.ModuleID,
                        FirstSenderSN = port.Senders[0].SN,
                        EquipTypeCount = port.Senders.Count,
                        EquipmentInfoList = port.Senders.Select(s => new EquipmentInfo { ModuleID = s.Card.ModuleID, FirstSenderSN = s.SN, EquipTypeCount = 1 }).ToList()
                    };
                }
            }
            return table;
        }

        /// <summary>Answer of the first card addressed; null when none answers.</summary>
        public byte[] Read(string port, bool toScanner, int sender, int output, int scanner, uint addr, int length)
        {
            SimCard card = Cards(port, toScanner, sender, output, scanner).FirstOrDefault();
            if (card == null || length < 0)
            {
                return null;
            }
            byte[] data = card.Get(addr, length);
            return card.MaxReply > 0 && card.MaxReply < length ? data.Take(card.MaxReply).ToArray() : data;
        }

        /// <summary>Stores data in every card addressed; false when there is none.</summary>
        public bool Write(string port, bool toScanner, int sender, int output, int scanner, uint addr, byte[] data)
        {
            List<SimCard> cards = Cards(port, toScanner, sender, output, scanner).ToList();
            foreach (SimCard card in cards)
            {
                card.Set(addr, data ?? new byte[0]);
            }
            if (!toScanner && addr == Nova.Equipment.Protocol.TGProtocol.AddressMapping.Sender_CountScannerAddr)
            {
                CountScanners(port, sender);
            }
            return cards.Count > 0;
        }

        private IEnumerable<SimCard> Cards(string port, bool toScanner, int sender, int output, int scanner)
        {
            List<SimSender> senders = FindSenders(port, sender);
            if (!toScanner)
            {
                return senders.Select(s => s.Card);
            }
            bool allOutputs = output < 0 || output == 0xFF;
            bool allScanners = scanner < 0 || scanner == 0xFFFF;
            return senders.SelectMany(s => s.Outputs)
                .Where(o => o.Link && (allOutputs || o.Index == output))
                .SelectMany(o => allScanners ? o.Scanners : o.Scanners.Skip(scanner).Take(1));
        }

        #region 已连接的代理：重新载入、停止、启动
        private readonly List<LCTServerMessageProxy> _proxies = new List<LCTServerMessageProxy>();

        /// <summary>False between Stop and Start: no proxy can register.</summary>
        public bool IsRunning { get; private set; } = true;

        internal void Attach(LCTServerMessageProxy proxy)
        {
            lock (_proxies)
            {
                if (!_proxies.Contains(proxy)) _proxies.Add(proxy);
            }
        }

        internal void Detach(LCTServerMessageProxy proxy)
        {
            lock (_proxies) _proxies.Remove(proxy);
        }

        /// <summary>The server goes away: each connected proxy loses its registration and raises NotifyRegisterErrEvent.</summary>
        public void Stop()
        {
            IsRunning = false;
            Proxies().ForEach(p => p.OnServerStopped());
        }

        /// <summary>The server runs again: proxies can register; each proxy still attached raises ServerProcessChanged.</summary>
        public void Start()
        {
            IsRunning = true;
            Proxies().ForEach(p => p.OnServerStarted());
        }

        private List<LCTServerMessageProxy> Proxies()
        {
            lock (_proxies) return _proxies.ToList();
        }
        #endregion

        #region 接收卡计数（级联扫描板列表）
        /// <summary>Each addressed sending card stores, per output, how many receiving cards answer behind it (2 bytes, little-endian).</summary>
        private void CountScanners(string port, int sender)
        {
            foreach (SimSender s in FindSenders(port, sender))
            {
                foreach (SimOutput o in s.Outputs)
                {
                    int count = o.Link ? o.Scanners.Count : 0;
                    s.Card.Set(Nova.Equipment.Protocol.TGProtocol.AddressMapping.Sender_ScannerCountAddr + (uint)o.Index * 2, (byte)count, (byte)(count >> 8));
                }
            }
        }
        #endregion

        private List<SimSender> FindSenders(string port, int sender)
        {
            lock (_lock)
            {
                SimPort p = _ports.FirstOrDefault(x => x.Name == port);
                if (p == null)
                {
                    return new List<SimSender>();
                }
                return sender < 0 || sender == 0xFF ? p.Senders.ToList() : p.Senders.Skip(sender).Take(1).ToList();
            }
        }

        private static SimSender ParseSender(XElement element)
        {
            var sender = new SimSender { Card = ParseCard(element), SN = (string)element.Attribute("SN") ?? string.Empty };
            foreach (XElement o in element.Elements("Output"))
            {
                var output = new SimOutput
                {
                    Index = (int)ParseNumber((string)o.Attribute("Index")),
                    Link = (bool?)o.Attribute("Link") ?? true,
                    Scanners = o.Elements("Scanner").Select(ParseCard).ToList()
                };
                sender.Outputs.Add(output);
                if (output.Link)
                {
                    uint addr = output.Index < 16 ? LinkAddr[output.Index / 4] : LinkAddrExtend + (uint)(output.Index - 16) / 4;
                    sender.Card.Set(addr, (byte)(sender.Card.Get(addr, 1)[0] | 1 << output.Index % 4));
                }
            }
            return sender;
        }

        /// <summary>ModuleID goes to address 0 (2 bytes, little-endian); each Register sets bytes (hex text or Text in UTF-8).</summary>
        private static SimCard ParseCard(XElement element)
        {
            var card = new SimCard((ushort)ParseNumber((string)element.Attribute("ModuleID") ?? "0"));
            foreach (XElement r in element.Elements("Register"))
            {
                string text = (string)r.Attribute("Text");
                byte[] bytes = text != null ? Encoding.UTF8.GetBytes(text)
                    : r.Value.Split(new[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(b => byte.Parse(b, NumberStyles.HexNumber)).ToArray();
                card.Set((uint)ParseNumber((string)r.Attribute("Addr")), bytes);
            }
            return card;
        }

        private static long ParseNumber(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? long.Parse(text.Substring(2), NumberStyles.HexNumber) : long.Parse(text);
        }

        private class SimPort
        {
            public string Name;
            public List<SimSender> Senders;
        }

        private class SimSender
        {
            public SimCard Card;
            public string SN;
            public List<SimOutput> Outputs = new List<SimOutput>();
        }

        private class SimOutput
        {
            public int Index;
            public bool Link;
            public List<SimCard> Scanners;
        }
    }

    /// <summary>One card of the simulated controller: its registers by address.</summary>
    public sealed class SimCard
    {
        private readonly Dictionary<uint, byte> _registers = new Dictionary<uint, byte>();

        public SimCard(ushort moduleId)
        {
            ModuleID = moduleId;
            Set(0, (byte)moduleId, (byte)(moduleId >> 8));
        }

        public ushort ModuleID { get; private set; }

        /// <summary>When above 0, replies are cut to this many bytes (a short reply).</summary>
        public int MaxReply { get; set; }

        public void Set(uint addr, params byte[] data)
        {
            lock (_registers)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    _registers[addr + (uint)i] = data[i];
                }
            }
        }

        public byte[] Get(uint addr, int length)
        {
            var data = new byte[length];
            lock (_registers)
            {
                for (int i = 0; i < length; i++)
                {
                    _registers.TryGetValue(addr + (uint)i, out data[i]);
                }
            }
            return data;
        }
    }
}
