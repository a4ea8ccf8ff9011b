/*
 * Runs a DHCP server on the address in MIp and answers clients from its OnDataReceived handler. A
 * client whose host name option matches this machine's name is offered and acknowledged the
 * server's own address. Any other client gets a leased address sharing MIp's first three octets,
 * kept in Mleases under its hardware address. Each acknowledgement to such a client invokes
 * SearchAction. MIp and MnetworkInterface must be set before starting, because the reply options
 * and the address choice both read them.
 */
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using DotNetProjects.DhcpServer;

namespace LCT.Utils.Helpers
{
    public class DhcpServerManager
    {
        private DHCPServer m_dhcpServer;
        /// <summary>
        /// Keys are the ByteArrayToString text of the client hardware address. Entries are never
        /// expired by this class, so a returning client gets its old address.
        /// </summary>
        public Dictionary<string, IPAddress> Mleases { get; set; } = new Dictionary<string, IPAddress>();
        private readonly string HostName = Dns.GetHostName();
        public NetworkInterface MnetworkInterface { get; set; }
        public IPAddress MIp { get; set; }
        public IPAddress Mgateway { get; set; }

        public Action SearchAction { get; set; }

        /// <summary>
        /// Binding exceptions propagate to the caller; the overload below catches and logs them
        /// instead.
        /// </summary>
        public void Start()
        {
            m_dhcpServer = new DHCPServer(MIp);
            m_dhcpServer.OnDataReceived += Request;
            m_dhcpServer.BroadcastAddress = IPAddress.Broadcast;
            m_dhcpServer.SendDhcpAnswerNetworkInterface = MnetworkInterface;
            m_dhcpServer.Start();
        }
        /// <summary>
        /// Binds to ip but leaves MIp unchanged, and both the replies and the address choice keep
        /// using MIp.
        /// </summary>
        public bool Start(IPAddress ip)
        {
            try
            {
                m_dhcpServer = new DHCPServer(ip);
                m_dhcpServer.OnDataReceived += Request;
                m_dhcpServer.BroadcastAddress = IPAddress.Broadcast;
                m_dhcpServer.SendDhcpAnswerNetworkInterface = MnetworkInterface;
                m_dhcpServer.Start();
            }
            catch (Exception ex)
            {
                m_dhcpServer?.Dispose();
                SystemLogCtrl.Error($"启动DHCP：{ip}异常{ex}");
                return false;
            }
            return true;
        }
        public void Stop()
        {
            m_dhcpServer?.Dispose();
            m_dhcpServer = null;
        }
        private IPAddress getNewIP(string mac)
        {
            IPAddress ip;
            // An address without four dot-separated parts, such as IPv6, gives null.
            var ipSplit = MIp.ToString()?.Split('.');
            if (ipSplit == null || ipSplit.Length != 4)
                return null;
            byte ipFirstPlace = Convert.ToByte(ipSplit[0]);
            byte ipSecondPlace = Convert.ToByte(ipSplit[1]);
            byte ipThirdPlace = Convert.ToByte(ipSplit[2]);
            // A last octet of 255 wraps to 0 here in an unchecked context.
            byte ipLastPlace = (byte)(Convert.ToByte(ipSplit[3]) + 1);
            if (!Mleases.TryGetValue(mac, out ip))
            {
                ip = this.getNewIP(ipFirstPlace, ipSecondPlace, ipThirdPlace, ipLastPlace);
                Mleases.Add(mac, ip);
            }
            else
            {
                ipSplit = ip.ToString()?.Split('.');
                if (ipSplit == null || ipSplit.Length != 4)
                    return null;
                var ipFirstPlaceRt = Convert.ToByte(ipSplit[0]);
                var ipSecondPlaceRt = Convert.ToByte(ipSplit[1]);
                var ipThirdPlaceRt = Convert.ToByte(ipSplit[2]);
                if (ipFirstPlaceRt != ipFirstPlace || ipSecondPlaceRt != ipSecondPlace || ipThirdPlaceRt != ipThirdPlace)
                {
                    ip = this.getNewIP(ipFirstPlace, ipSecondPlace, ipThirdPlace, ipLastPlace);
                    if (Mleases.Remove(mac))
                    {
                        Mleases.Add(mac, ip);
                    }
                }
            }
            return ip;
        }
        private IPAddress getNewIP(byte newIpFirstPlace, byte newIpSecondPlace, byte newIpThirdPlace, byte newIpLastPlace)
        {
            var leasedLastPlaces = new List<byte>();
            foreach (var item in Mleases)
            {
                var split = item.Value.ToString().Split('.');
                if (Convert.ToByte(split[0]) == newIpFirstPlace && Convert.ToByte(split[1]) == newIpSecondPlace && Convert.ToByte(split[2]) == newIpThirdPlace)
                {
                    leasedLastPlaces.Add(Convert.ToByte(split[3]));
                }
            }
            // If no lease exists in this range, the default octet is used. Otherwise the lowest
            // free octet in 2..254 other than the server's own is taken, so leases .2 and .4 give
            // .3. When all are used, Min throws and Request logs it without replying.
            if (leasedLastPlaces?.Count > 0)
            {
                var values = new List<byte>();
                for (byte i = 2; i < 255; i++)
                {
                    values.Add(i);
                }

                newIpLastPlace = values.Except(leasedLastPlaces).Except(new[] { MIp.GetAddressBytes()[3] }).Min();
            }
            return new IPAddress(new byte[] { newIpFirstPlace, newIpSecondPlace, newIpThirdPlace, newIpLastPlace });
        }
        private void Request(DHCPRequest dhcpRequest)
        {
            try
            {
                DHCPMsgType msgType = dhcpRequest.GetMsgType();
                Dictionary<DHCPOption, byte[]> options = dhcpRequest.GetAllOptions();
                string hostName = null;

                hostName = GetDhcpStr(options, hostName);
                DHCPOption[] requestIpAddressOption = dhcpRequest.GetRequestedOptionsList();
                if (requestIpAddressOption != null)
                {
                    foreach (var item in requestIpAddressOption)
                    {
                        SystemLogCtrl.Info(dhcpRequest.GetOptionData(item)?.ToString() + "---------" + item.ToString());
                    }
                }
                DHCPReplyOptions reply = new DHCPReplyOptions();
                // Mask of the interface's first IPv4 address, or null when it has none.
                reply.SubnetMask = MnetworkInterface.GetIPProperties().UnicastAddresses.FirstOrDefault(x => x.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.IPv4Mask;
                IPAddress serverAddr = MIp;
                reply.ServerIdentifier = serverAddr;
                reply.RouterIP = serverAddr;
                // DHCP lease time is in seconds, so 216000 is 60 hours.
                reply.IPAddressLeaseTime = 216000u;
                reply.DomainNameServers = MnetworkInterface.GetIPProperties().DnsAddresses.ToArray();
                // Requests carrying this machine's own host name get the server address and never
                // reach the lease table or SearchAction.
                if (!string.IsNullOrWhiteSpace(HostName) && !string.IsNullOrWhiteSpace(hostName) && this.HostName == hostName)
                {

                    if (msgType == DHCPMsgType.DHCPDISCOVER)
                    {
                        dhcpRequest.SendDHCPReply(DHCPMsgType.DHCPOFFER, serverAddr, reply);
                    }

                    if (msgType == DHCPMsgType.DHCPREQUEST)
                    {
                        dhcpRequest.SendDHCPReply(DHCPMsgType.DHCPACK, serverAddr, reply);
                    }
                    return;
                }
                if (msgType == DHCPMsgType.DHCPDISCOVER)
                {
                    string mac = ByteArrayToString(dhcpRequest.GetChaddr());
                    IPAddress ip = this.getNewIP(mac);
                    dhcpRequest.SendDHCPReply(DHCPMsgType.DHCPOFFER, ip, reply);
                }

                if (msgType == DHCPMsgType.DHCPREQUEST)
                {
                    var mac = ByteArrayToString(dhcpRequest.GetChaddr());
                    // Runs the same lookup as DISCOVER, so a known MAC is acknowledged with the
                    // address it was offered. The address the client asks for is not read.
                    IPAddress ip = this.getNewIP(mac);
                    dhcpRequest.SendDHCPReply(DHCPMsgType.DHCPACK, ip, reply);
                    SearchAction?.Invoke();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a full address range, is logged and the request gets no
                // reply.
                SystemLogCtrl.Error($"{ex}");
            }
        }

        /// <summary>
        /// Returns the text between the first '(' and the first ')' of the rendered HostName
        /// option, which is its ASCII part. For example, bytes for PC1 render as 504331 (PC1) and
        /// give PC1. Without that option, the value passed in comes back unchanged.
        /// </summary>
        private string GetDhcpStr(Dictionary<DHCPOption, byte[]> options, string hostName)
        {
            // 遍历DHCP选项
            foreach (var item in options.Keys)
            {
                if (item == DHCPOption.HostName)
                {
                    string value = ByteArrayToString(options[item]);
                    if (value.Contains("("))
                        hostName = value.Substring(value.IndexOf('(') + 1, value.IndexOf(')') - value.IndexOf('(') - 1);
                }
                System.Diagnostics.Debug.WriteLine(item + ": " + ByteArrayToString(options[item]));
            }

            return hostName;
        }

        /// <summary>
        /// Writes the hex digits of every byte, then the bytes as ASCII in parentheses, with
        /// unprintable bytes shown as spaces: {0x41, 0x00} gives 4100 (A ).
        /// </summary>
        private string ByteArrayToString(byte[] ar)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            foreach (byte val in ar)
            {
                result.Append(val.ToString("X2"));
            }
            result.Append(" (");
            foreach (byte val in ar)
            {
                if (val >= 32 && val < 127)
                    result.Append(System.Text.Encoding.ASCII.GetString(new byte[] { val }));
                else
                    result.Append(" ");
            }
            result.Append(")");
            return result.ToString();
        }
    }
}
