using System;
using System.Collections.Generic;
using Nova.Pluto.PlutoManager.Channel;

namespace Nova.Pluto.PlutoManager.Common
{
    /// <summary>
    /// Order of the player list.
    /// </summary>
    public enum ClientSortType
    {
        /// <summary>By name, A to Z.</summary>
        ByNameOrder = 0,
        /// <summary>By name, Z to A.</summary>
        ByNameDesc,
        /// <summary>By IP, lowest first.</summary>
        ByIPOrder,
        /// <summary>By IP, highest first.</summary>
        ByIPDesc
    }
}

namespace Nova.Pluto.PlutoManager.Common.ClientManagement
{
    /// <summary>
    /// The comparers that sort the saved player list by name or by IP, both ways.
    /// </summary>
    public static class ClientSort
    {
        /// <summary>By name, A to Z.</summary>
        public static readonly IComparer<ClientCommonInfo> ByNameOrderSort = new ClientComparer(false, false);

        /// <summary>By name, Z to A.</summary>
        public static readonly IComparer<ClientCommonInfo> ByNameDescSort = new ClientComparer(false, true);

        /// <summary>By IP compared as a number (127.0.0.9 before 127.0.0.10), lowest first.</summary>
        public static readonly IComparer<ClientCommonInfo> ByIPOrderSort = new ClientComparer(true, false);

        /// <summary>By IP compared as a number, highest first.</summary>
        public static readonly IComparer<ClientCommonInfo> ByIPDescSort = new ClientComparer(true, true);

        /// <summary>
        /// Compares two players by name or IP; an entry without system info sorts before any other.
        /// </summary>
        private class ClientComparer : IComparer<ClientCommonInfo>
        {
            private readonly bool _byIP;
            private readonly bool _desc;

            public ClientComparer(bool byIP, bool desc)
            {
                _byIP = byIP;
                _desc = desc;
            }

            public int Compare(ClientCommonInfo x, ClientCommonInfo y)
            {
                bool xEmpty = x == null || x.SystemInfo == null;
                bool yEmpty = y == null || y.SystemInfo == null;
                int result;
                if (xEmpty || yEmpty)
                {
                    result = yEmpty.CompareTo(xEmpty);
                }
                else if (_byIP)
                {
                    result = IPValue(x.SystemInfo.IP).CompareTo(IPValue(y.SystemInfo.IP));
                }
                else
                {
                    result = string.Compare(x.SystemInfo.Name, y.SystemInfo.Name, StringComparison.CurrentCultureIgnoreCase);
                }
                return _desc ? -result : result;
            }

            /// <summary>The IPv4 address as a number; -1 for text that is not one.</summary>
            private static long IPValue(string ip)
            {
                byte[] parts = null;
                if (!IpAddressInfo.GetIPValueArray(ip, ref parts))
                {
                    return -1;
                }
                return ((long)parts[0] << 24) | ((long)parts[1] << 16) | ((long)parts[2] << 8) | parts[3];
            }
        }
    }
}
