// Stand-in for the outside library DotNetProjects.DhcpServer (not served): a small DHCP server on
// UDP port 67 of one address. It parses BOOTP/DHCP requests (RFC 2131/2132), raises OnDataReceived
// for each and sends the reply that the handler builds: to ciaddr when the client has one, else
// to BroadcastAddress, port 68.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace DotNetProjects.DhcpServer
{
    public enum DHCPMsgType : byte
    {
        DHCPDISCOVER = 1,
        DHCPOFFER = 2,
        DHCPREQUEST = 3,
        DHCPDECLINE = 4,
        DHCPACK = 5,
        DHCPNAK = 6,
        DHCPRELEASE = 7,
        DHCPINFORM = 8
    }

    public enum DHCPOption : byte
    {
        Pad = 0,
        SubnetMask = 1,
        Router = 3,
        DomainNameServers = 6,
        HostName = 12,
        RequestedIPAddress = 50,
        IPAddressLeaseTime = 51,
        DHCPMessageTYPE = 53,
        ServerIdentifier = 54,
        ParameterRequestList = 55,
        End = 255
    }

    public class DHCPReplyOptions
    {
        public IPAddress SubnetMask;
        public IPAddress ServerIdentifier;
        public IPAddress RouterIP;
        public uint IPAddressLeaseTime = 86400;
        public IPAddress[] DomainNameServers;
    }

    public delegate void DHCPDataReceivedEventHandler(DHCPRequest dhcpRequest);

    public class DHCPRequest
    {
        private const int OptionsOffset = 240;
        private static readonly byte[] MagicCookie = { 99, 130, 83, 99 };
        private readonly byte[] _data;
        private readonly DHCPServer _server;

        internal DHCPRequest(byte[] data, DHCPServer server)
        {
            _data = data;
            _server = server;
        }

        internal static bool IsValid(byte[] data)
        {
            return data.Length >= OptionsOffset && data[0] == 1 && data.Skip(236).Take(4).SequenceEqual(MagicCookie);
        }

        public Dictionary<DHCPOption, byte[]> GetAllOptions()
        {
            var options = new Dictionary<DHCPOption, byte[]>();
            int i = OptionsOffset;
            while (i < _data.Length && _data[i] != (byte)DHCPOption.End)
            {
                if (_data[i] == (byte)DHCPOption.Pad) { i++; continue; }
                if (i + 1 >= _data.Length) break;
                int len = Math.Min(_data[i + 1], _data.Length - i - 2);
                options[(DHCPOption)_data[i]] = _data.Skip(i + 2).Take(len).ToArray();
                i += 2 + len;
            }
            return options;
        }

        public byte[] GetOptionData(DHCPOption option)
        {
            byte[] value;
            return GetAllOptions().TryGetValue(option, out value) ? value : null;
        }

        public DHCPMsgType GetMsgType()
        {
            byte[] value = GetOptionData(DHCPOption.DHCPMessageTYPE);
            return value != null && value.Length == 1 ? (DHCPMsgType)value[0] : 0;
        }

        public DHCPOption[] GetRequestedOptionsList()
        {
            return GetOptionData(DHCPOption.ParameterRequestList)?.Select(b => (DHCPOption)b).ToArray();
        }

        public byte[] GetChaddr()
        {
            int hlen = Math.Min((int)_data[2], 16);
            return _data.Skip(28).Take(hlen).ToArray();
        }

        public void SendDHCPReply(DHCPMsgType msgType, IPAddress ip, DHCPReplyOptions replyData)
        {
            var reply = new List<byte>();
            reply.AddRange(new byte[] { 2, _data[1], _data[2], 0 });
            reply.AddRange(_data.Skip(4).Take(8));                               // xid, secs, flags
            reply.AddRange(new byte[4]);                                         // ciaddr
            reply.AddRange(ip.GetAddressBytes());                                // yiaddr
            reply.AddRange((replyData?.ServerIdentifier ?? _server.Address).GetAddressBytes()); // siaddr
            reply.AddRange(_data.Skip(24).Take(4));                              // giaddr
            reply.AddRange(_data.Skip(28).Take(16));                             // chaddr
            reply.AddRange(new byte[192]);                                       // sname, file
            reply.AddRange(MagicCookie);
            AddOption(reply, DHCPOption.DHCPMessageTYPE, new[] { (byte)msgType });
            if (replyData != null)
            {
                AddOption(reply, DHCPOption.SubnetMask, replyData.SubnetMask?.GetAddressBytes());
                AddOption(reply, DHCPOption.Router, replyData.RouterIP?.GetAddressBytes());
                AddOption(reply, DHCPOption.ServerIdentifier, replyData.ServerIdentifier?.GetAddressBytes());
                byte[] lease = BitConverter.GetBytes(replyData.IPAddressLeaseTime);
                Array.Reverse(lease);
                AddOption(reply, DHCPOption.IPAddressLeaseTime, lease);
                AddOption(reply, DHCPOption.DomainNameServers, replyData.DomainNameServers?
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork).SelectMany(a => a.GetAddressBytes()).ToArray());
            }
            reply.Add((byte)DHCPOption.End);
            var ciaddr = new IPAddress(_data.Skip(12).Take(4).ToArray());
            var target = ciaddr.Equals(IPAddress.Any) ? _server.BroadcastAddress : ciaddr;
            _server.Send(reply.ToArray(), new IPEndPoint(target, 68));
        }

        private static void AddOption(List<byte> reply, DHCPOption option, byte[] value)
        {
            if (value == null || value.Length == 0) return;
            reply.Add((byte)option);
            reply.Add((byte)value.Length);
            reply.AddRange(value);
        }
    }

    public class DHCPServer : IDisposable
    {
        private UdpClient _socket;
        private Thread _receiveThread;

        public DHCPServer(IPAddress bindIp)
        {
            Address = bindIp;
        }

        public event DHCPDataReceivedEventHandler OnDataReceived;

        public IPAddress Address { get; private set; }
        public IPAddress BroadcastAddress { get; set; } = IPAddress.Broadcast;
        public NetworkInterface SendDhcpAnswerNetworkInterface { get; set; }

        public void Start()
        {
            _socket = new UdpClient();
            _socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _socket.EnableBroadcast = true;
            _socket.Client.Bind(new IPEndPoint(Address, 67));
            _receiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = "DHCPServer" };
            _receiveThread.Start();
        }

        private void ReceiveLoop()
        {
            var socket = _socket;
            while (true)
            {
                byte[] data;
                try
                {
                    IPEndPoint remote = null;
                    data = socket.Receive(ref remote);
                }
                catch (Exception)
                {
                    return;
                }
                if (DHCPRequest.IsValid(data))
                {
                    OnDataReceived?.Invoke(new DHCPRequest(data, this));
                }
            }
        }

        internal void Send(byte[] data, IPEndPoint target)
        {
            _socket.Send(data, data.Length, target);
        }

        public void Dispose()
        {
            _socket?.Close();
            _socket = null;
        }
    }
}
