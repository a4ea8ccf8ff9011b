/*
 * Polls the network adapters every five seconds on a timer and tracks one DHCP server at a time in
 * the dhcpServerManager field. While none is tracked, each up Ethernet adapter is searched for an
 * IPv4 address on an interface without a non-zero gateway. The first server that starts there is
 * stored and listed. When no Ethernet adapter is up, the tracked server is stopped and unlisted.
 * StartTracking must run before StopTracking, which disposes the timer.
 */
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace LCT.Utils.Helpers
{
    public class NetworkInterfaceChangeTracker
    {
        /// <summary>
        /// DHCP服务管理集合
        /// </summary>
        public List<DhcpServerManager> dhcpServerManagers { get; set; } = new List<DhcpServerManager>();

        /// <summary>
        /// 计时器
        /// </summary>
        public Timer Timer { get; set; }

        DhcpServerManager dhcpServerManager;

        /// <summary>
        /// 开始跟踪网络变化
        /// </summary>
        public void StartTracking()
        {
            // A due time of 0 runs the first check at once. Callbacks run on thread-pool threads
            // and can overlap if a check outlasts the 5000 ms period.
            Timer = new Timer(CheckNetworkChanges, null, 0, 5000);
        }

        public void StopTracking()
        {
            // Throws if StartTracking never ran, because Timer is then still null.
            Timer.Dispose();
            foreach (var item in dhcpServerManagers)
            {
                item.Stop();
            }
            dhcpServerManagers.Clear();
            dhcpServerManager = null;
        }

        /// <summary>
        /// 检查网络信息改变
        /// </summary>
        /// <param name="state"></param>
        private void CheckNetworkChanges(object state)
        {
            PrintCurrentNetworkInfo();
        }

        /// <summary>
        /// 打印当前网络信息
        /// </summary>
        private void PrintCurrentNetworkInfo()
        {
            var ethernetUp = false;
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet && ni.OperationalStatus == OperationalStatus.Up)
                {
                    // Searches only while nothing is tracked; once a server starts, later adapters
                    // are just marked as up.
                    if (dhcpServerManager == null)
                    {
                        GetFirstIPv4Address(ni);
                    }
                    ethernetUp = true;
                }
            }
            // Stops only when no Ethernet adapter at all is up. If another adapter stays up, the
            // server keeps running even after its own adapter goes down.
            if (!ethernetUp)
            {
                if (dhcpServerManager != null)
                {
                    // Looked up by address text before Stop, so the matching list entry can be
                    // removed.
                    var listed = dhcpServerManagers.FirstOrDefault(t => t.MIp.ToString() == dhcpServerManager.MIp.ToString());
                    dhcpServerManager.Stop();
                    dhcpServerManager = null;
                    if (listed != null)
                    {
                        dhcpServerManagers.Remove(listed);
                    }
                }
            }
        }


        /// <summary>
        /// 获取第一个IP
        /// </summary>
        /// <param name="ni"></param>
        private void GetFirstIPv4Address(NetworkInterface ni)
        {
            IPInterfaceProperties iPInterface = ni.GetIPProperties();
            foreach (UnicastIPAddressInformation address in iPInterface.UnicastAddresses)
            {
                if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    //过滤回环地址或者网关为空的接口
                    if ("127.0.0.1" == address.Address.ToString() || iPInterface.GatewayAddresses == null)
                    {
                        continue;
                    }

                    var hasGateway = false;

                    //判断网关地址
                    hasGateway = HasGateway(iPInterface, hasGateway);
                    if (hasGateway)
                    {
                        continue;
                    }

                    GetDhcpManager(ni, address);
                    if (dhcpServerManager != null)
                    {
                        break;
                    }
                }
            }
        }

        private static bool HasGateway(IPInterfaceProperties properties, bool hasGateway)
        {
            foreach (var item in properties.GatewayAddresses)
            {
                if ("0.0.0.0" != item.Address.ToString())
                {
                    hasGateway = true;
                    break;
                }
            }

            return hasGateway;
        }

        /// <summary>
        /// 获取DHCP管理
        /// </summary>
        /// <param name="ni"></param>
        /// <param name="address"></param>
        private void GetDhcpManager(NetworkInterface ni, UnicastIPAddressInformation address)
        {
            var existing = dhcpServerManagers.FirstOrDefault(t => t.MIp.ToString() == address.Address.ToString());
            // A server already running for this address is not started twice. dhcpServerManager
            // then stays null, so the next poll checks again.
            if (existing == null)
            {
                dhcpServerManager = new DhcpServerManager();
                dhcpServerManager.MIp = address.Address;

                dhcpServerManager.MnetworkInterface = ni;
                try
                {
                    // Start throws when the address cannot be bound. The manager is then not
                    // listed and the field is reset, so the next poll tries again.
                    dhcpServerManager.Start();
                    dhcpServerManagers.Add(dhcpServerManager);
                }
                catch (Exception)
                {
                    SystemLogCtrl.Error($"dhcpServerManager.Start:{dhcpServerManager.MIp}");
                    dhcpServerManager = null;
                }
            }
        }
    }
}
