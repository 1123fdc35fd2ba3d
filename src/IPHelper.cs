using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net;
using System.Diagnostics;
using Nova.Pluto.SDK;

namespace PlutoManager
{
    /// <summary>
    /// Has only static members.
    /// </summary>
    public class IPHelper
    {

        //本地ip地址
        static string Invalid_IPAddress = "127.0.0.1";
        #region Utilities

        /// <summary>
        /// Returns null only when GetAllNetworkInterfaces returns null; otherwise it returns a
        /// list, which may be empty.
        /// </summary>
        public static List<ServerParameter> GetIPParameterList()
        {
            List<ServerParameter> appConfigInfos = new List<ServerParameter>();

            ServerParameter curInfo = null;

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

            if (adapters == null)
            {
                return null;
            }

            List<string> infoIP = new List<string>();
            //获得ip列表
            GetAvaliableIPAddress(ref infoIP);
            string strIP = "";

            string[] strSliptInfo = null;
            // -1 means no usable address or gateway has been found for the current adapter.
            int vlaidWorkIndex = -1;
            int vaildGateWayIndex = -1;
            PhysicalAddress tempAddress = null;
            List<string> tempIPList = new List<string>();


            foreach (NetworkInterface ni in adapters)
            {
                // Adapters of other types, such as loopback or tunnel adapters, and adapters that
                // are not Up are skipped.
                if (ni == null || !IsEthernetOrWireless(ni) || !IsConnected(ni))
                {
                    continue;
                }

                IPInterfaceProperties properties = ni.GetIPProperties();

                if (properties == null || properties.UnicastAddresses == null || properties.UnicastAddresses.Count <= 0)
                {
                    continue;
                }

                vlaidWorkIndex = -1;
                for (int i = 0; i < properties.UnicastAddresses.Count; i++)
                {
                    if (properties.UnicastAddresses[i] == null || properties.UnicastAddresses[i].Address == null)
                    {
                        continue;
                    }

                    strIP = properties.UnicastAddresses[i].Address.ToString();

                    strSliptInfo = strIP.Split('.');
                    if (strSliptInfo == null || strSliptInfo.Length != 4)
                    {
                        continue;
                    }

                    int intValue = 0;
                    if (!int.TryParse(strSliptInfo[0], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[1], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[2], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[3], out intValue))
                    {
                        continue;
                    }

                    // The first passing address wins; later IPv4 addresses on the same adapter are
                    // ignored.
                    vlaidWorkIndex = i;
                    break;
                }

                // An adapter with no passing address adds no entry.
                if (vlaidWorkIndex < 0)
                {
                    continue;
                }

                vaildGateWayIndex = -1;
                for (int i = 0; i < properties.GatewayAddresses.Count; i++)
                {
                    strIP = properties.GatewayAddresses[i].Address.ToString();

                    strSliptInfo = strIP.Split('.');
                    if (strSliptInfo == null || strSliptInfo.Length != 4)
                    {
                        // As in the address loop, a gateway that fails the format test (an IPv6
                        // gateway) is skipped; if none passes, the gateway becomes 0.0.0.0.
                        continue;
                    }

                    int intValue = 0;
                    if (!int.TryParse(strSliptInfo[0], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[1], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[2], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[3], out intValue))
                    {
                        continue;
                    }

                    vaildGateWayIndex = i;
                    break;
                }

                curInfo = new ServerParameter();
                if (properties.UnicastAddresses[vlaidWorkIndex] != null && properties.UnicastAddresses[vlaidWorkIndex].Address != null)
                {

                    curInfo.ServerIP = properties.UnicastAddresses[vlaidWorkIndex].Address.ToString();

                    // A missing mask is reported as 0.0.0.0.
                    if (properties.UnicastAddresses[vlaidWorkIndex].IPv4Mask == null)
                    {
                        curInfo.ServerSubnetMask = "0.0.0.0";
                    }
                    else
                    {
                        curInfo.ServerSubnetMask = properties.UnicastAddresses[vlaidWorkIndex].IPv4Mask.ToString();
                    }

                    if (vaildGateWayIndex == -1 || properties.GatewayAddresses[vaildGateWayIndex] == null || properties.GatewayAddresses[vaildGateWayIndex].Address == null)
                    {
                        curInfo.ServerGateway = "0.0.0.0";
                    }
                    else
                    {
                        curInfo.ServerGateway = properties.GatewayAddresses[vaildGateWayIndex].Address.ToString();
                    }

                    // PhysicalAddress.ToString gives hex digits without separators; a null address
                    // becomes an empty string.
                    tempAddress = ni.GetPhysicalAddress();
                    if (tempAddress == null)
                    {
                        curInfo.ServerMAC = "";
                    }
                    else
                    {
                        curInfo.ServerMAC = tempAddress.ToString();
                    }

                    // Only the first non-null DNS server is kept; with none, ServerDNS keeps
                    // whatever value ServerParameter starts with.
                    if (properties.DnsAddresses.Count > 0)
                    {
                        for (int i = 0; i < properties.DnsAddresses.Count; ++i)
                        {
                            if (properties.DnsAddresses[i] == null)
                            {
                                continue;
                            }
                            curInfo.ServerDNS = properties.DnsAddresses[i].ToString();
                            break;
                        }
                    }
                    #region Update
                    if (!infoIP.Contains(curInfo.ServerIP))
                    {
                        if (tempIPList.Contains(Invalid_IPAddress))
                        {
                            continue;
                        }
                        else
                        {
                            curInfo.ServerIP = Invalid_IPAddress;
                        }
                    }

                    // tempIPList records emitted addresses only to detect that loopback was
                    // already used.
                    tempIPList.Add(curInfo.ServerIP);

                    appConfigInfos.Add(curInfo);
                    #endregion
                }
            }
            // The fallback entry is added only when nothing else qualified and the host resolves
            // to loopback; its DNS is left unset.
            if (appConfigInfos.Count <= 0 && infoIP.Contains(Invalid_IPAddress))
            {
                curInfo = new ServerParameter();

                curInfo.ServerIP = Invalid_IPAddress;
                curInfo.ServerGateway = "0.0.0.0";
                curInfo.ServerSubnetMask = "0.0.0.0";
                curInfo.ServerMAC = "";

                appConfigInfos.Add(curInfo);
            }
            return appConfigInfos;
        }

        private static void GetAvaliableIPAddress(ref List<string> ipArray)
        {
            // The list is cleared first, so it holds only this lookup's results.
            ipArray.Clear();
            try
            {
                IPAddress[] adds = Dns.GetHostAddresses(Dns.GetHostName());
                string strIP;
                string[] strSliptInfo;
                foreach (IPAddress add in adds)
                {
                    strIP = add.ToString();

                    strSliptInfo = strIP.Split('.');
                    if (strSliptInfo == null || strSliptInfo.Length != 4)
                    {
                        continue;
                    }

                    int intValue = 0;
                    if (!int.TryParse(strSliptInfo[0], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[1], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[2], out intValue))
                    {
                        continue;
                    }

                    if (!int.TryParse(strSliptInfo[3], out intValue))
                    {
                        continue;
                    }

                    ipArray.Add(strIP);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("获取IP异常:" + ex.ToString());
            }
        }

        private static bool IsConnected(NetworkInterface nic)
        {
            // Only Up counts; adapters that are down, testing or in any other state are treated as
            // not connected.
            return (nic.OperationalStatus == OperationalStatus.Up);
        }

        private static bool IsEthernetOrWireless(NetworkInterface nic)
        {
            return (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
        }
        #endregion
    }
}
