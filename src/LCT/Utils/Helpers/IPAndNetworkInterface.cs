/*
 * Holds a network interface together with one IP address; the constructor sets both, and the
 * properties stay writable.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace LCT.Utils.Helpers
{
    public class IPAndNetworkInterface
    {
        public NetworkInterface networkInterface { get; set; }
        public IPAddress iPAddress { get; set; }
        public IPAndNetworkInterface(NetworkInterface networkInterface, IPAddress iPAddress)
        {
            this.networkInterface = networkInterface;
            this.iPAddress = iPAddress;
        }
    }
}
