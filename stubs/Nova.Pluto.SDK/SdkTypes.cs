// Stand-in for the data types, event arguments and event handlers of the player SDK
// (Nova.Pluto.SDK) that PlutoManager uses: server and player descriptions, IP settings, and the
// results that the players send back.
using System;

namespace Nova.Pluto.SDK
{
    /// <summary>
    /// Why a player command failed; carried by the FailureCause of every result.
    /// </summary>
    public enum OperateFailureCause
    {
        /// <summary>No failure.</summary>
        None = 0,
        /// <summary>No player with the given MAC is known.</summary>
        SystemNotExist,
        /// <summary>The player is known but cannot be reached over the channel used (TCP player not
        /// connected, or a TCP command to a UDP-only player, or a UDP command to a TCP player).</summary>
        SystemNotReachable
    }

    /// <summary>
    /// One IP address of this machine the server listens on, with its ports.
    /// </summary>
    public class ServerParameter
    {
        /// <summary>Server IP address.</summary>
        public string ServerIP { get; set; }
        /// <summary>MAC of the adapter that holds the IP.</summary>
        public string ServerMAC { get; set; }
        /// <summary>Subnet mask of the IP.</summary>
        public string ServerSubnetMask { get; set; }
        /// <summary>Default gateway of the adapter.</summary>
        public string ServerGateway { get; set; }
        /// <summary>DNS server of the adapter.</summary>
        public string ServerDNS { get; set; }
        /// <summary>TCP port the players connect to for commands.</summary>
        public int ServerCmdPort { get; set; }
        /// <summary>TCP port for file transfer.</summary>
        public int ServerFilePort { get; set; }
    }

    /// <summary>
    /// What a player says about itself.
    /// </summary>
    [Serializable]
    public class PlutoSystemInfo : ICloneable
    {
        /// <summary>Empty info (for serialization).</summary>
        public PlutoSystemInfo()
        {
        }

        /// <summary>Info with every field given.</summary>
        public PlutoSystemInfo(string ip, string name, string mac, int screenWidth, int screenHeight, string connectKey,
            string reserved1, string reserved2, string reserved3)
        {
            IP = ip;
            Name = name;
            MAC = mac;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            ConnectKey = connectKey;
            Reserved1 = reserved1;
            Reserved2 = reserved2;
            Reserved3 = reserved3;
        }

        /// <summary>Player IP address.</summary>
        public string IP { get; set; }
        /// <summary>Player name.</summary>
        public string Name { get; set; }
        /// <summary>Player MAC, its key.</summary>
        public string MAC { get; set; }
        /// <summary>Screen width in pixels.</summary>
        public int ScreenWidth { get; set; }
        /// <summary>Screen height in pixels.</summary>
        public int ScreenHeight { get; set; }
        /// <summary>Key checked by the authorization.</summary>
        public string ConnectKey { get; set; }
        /// <summary>Reserved.</summary>
        public string Reserved1 { get; set; }
        /// <summary>Reserved.</summary>
        public string Reserved2 { get; set; }
        /// <summary>Reserved.</summary>
        public string Reserved3 { get; set; }

        /// <summary>A copy of this info.</summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// IP settings of a player, as read or set over UDP.
    /// </summary>
    public class IPParameter
    {
        /// <summary>Whether the player takes its address from DHCP.</summary>
        public bool EnableDHCP { get; set; }
        /// <summary>IP address.</summary>
        public string IP { get; set; }
        /// <summary>Subnet mask.</summary>
        public string SubnetMask { get; set; }
        /// <summary>Default gateway.</summary>
        public string Gateway { get; set; }
        /// <summary>DNS server.</summary>
        public string DNS { get; set; }
    }

    /// <summary>Result of a TCP command.</summary>
    public class OperateResultArgs : EventArgs
    {
        /// <summary>Creates the result (mac: the player that answers, for the module commands).</summary>
        public OperateResultArgs(bool result, OperateFailureCause failureCause, string mac = null)
        {
            Result = result;
            FailureCause = failureCause;
            MAC = mac;
        }

        /// <summary>True when the player carried the command out.</summary>
        public bool Result { get; private set; }
        /// <summary>Why it failed.</summary>
        public OperateFailureCause FailureCause { get; private set; }
        /// <summary>MAC the command was sent to, for the module commands sent to several players
        /// at once (upgrade, font library, time zone, sync play, language); null for the others.</summary>
        public string MAC { get; private set; }
    }

    /// <summary>Handler of a TCP command result.</summary>
    public delegate void OperateResultEventHandler(object sender, OperateResultArgs e);

    /// <summary>Result of a UDP command.</summary>
    public class UDPOperateResultArgs : OperateResultArgs
    {
        /// <summary>Creates the result.</summary>
        public UDPOperateResultArgs(bool result, OperateFailureCause failureCause) : base(result, failureCause)
        {
        }
    }

    /// <summary>Handler of a UDP command result.</summary>
    public delegate void UDPOperateResultArgsEventHandler(object sender, UDPOperateResultArgs e);

    /// <summary>Answer to a UDP read of the IP settings.</summary>
    public class UDPReadClientIPEventArgs : UDPOperateResultArgs
    {
        /// <summary>Creates the answer.</summary>
        public UDPReadClientIPEventArgs(bool result, OperateFailureCause failureCause, IPParameter ipParam)
            : base(result, failureCause)
        {
            IPParam = ipParam;
        }

        /// <summary>The settings read (null on failure).</summary>
        public IPParameter IPParam { get; private set; }
    }

    /// <summary>Handler of a UDP read of the IP settings.</summary>
    public delegate void UDPReadClientIPEventHandler(object sender, UDPReadClientIPEventArgs e);

    /// <summary>Answer to a TCP read of the IP settings.</summary>
    public class GetSystemIPConfigInfoArgs : OperateResultArgs
    {
        /// <summary>Creates the answer from the settings read (null on failure).</summary>
        public GetSystemIPConfigInfoArgs(bool result, OperateFailureCause failureCause, IPParameter ipParam)
            : base(result, failureCause)
        {
            if (ipParam != null)
            {
                EnbaleDHCP = ipParam.EnableDHCP;
                IpAddress = ipParam.IP;
                SubnetMask = ipParam.SubnetMask;
                DefaultGateway = ipParam.Gateway;
                DnsAddr = ipParam.DNS;
            }
        }

        /// <summary>Whether DHCP is on.</summary>
        public bool EnbaleDHCP { get; private set; }
        /// <summary>IP address.</summary>
        public string IpAddress { get; private set; }
        /// <summary>Subnet mask.</summary>
        public string SubnetMask { get; private set; }
        /// <summary>Default gateway.</summary>
        public string DefaultGateway { get; private set; }
        /// <summary>DNS server.</summary>
        public string DnsAddr { get; private set; }
    }

    /// <summary>Handler of a TCP read of the IP settings.</summary>
    public delegate void GetSystemIPConfigInfoEventHandler(object sender, GetSystemIPConfigInfoArgs e);

    /// <summary>Answer to a system information request.</summary>
    public class GetSystemInfoArgs : OperateResultArgs
    {
        /// <summary>Creates the answer.</summary>
        public GetSystemInfoArgs(bool result, OperateFailureCause failureCause, PlutoSystemInfo systemInfo)
            : base(result, failureCause)
        {
            SystemInfo = systemInfo;
        }

        /// <summary>The player's info (null on failure).</summary>
        public PlutoSystemInfo SystemInfo { get; private set; }
    }

    /// <summary>Handler of a system information answer.</summary>
    public delegate void GetSystemInfoEventHandler(object sender, GetSystemInfoArgs e);

    /// <summary>A player connected to or disconnected from the server.</summary>
    public class SystemConnectChangedArgs : EventArgs
    {
        /// <summary>Creates the notice.</summary>
        public SystemConnectChangedArgs(PlutoSystemInfo systemInfo, bool isConnect, string tag)
        {
            SystemInfo = systemInfo;
            IsConnect = isConnect;
            Tag = tag;
        }

        /// <summary>The player's info.</summary>
        public PlutoSystemInfo SystemInfo { get; private set; }
        /// <summary>True on connect, false on disconnect.</summary>
        public bool IsConnect { get; private set; }
        /// <summary>Tag of the connect request the player answered ("" when it connected by itself).</summary>
        public string Tag { get; private set; }
    }

    /// <summary>Handler of a connect or disconnect.</summary>
    public delegate void SystemConnectChangedEventHandler(object sender, SystemConnectChangedArgs e);

    /// <summary>A player reachable over UDP only reported itself.</summary>
    public class UDPSearchClientInfoChangedArgs : EventArgs
    {
        /// <summary>Creates the report.</summary>
        public UDPSearchClientInfoChangedArgs(PlutoSystemInfo systemInfo)
        {
            SystemInfo = systemInfo;
        }

        /// <summary>The player's info.</summary>
        public PlutoSystemInfo SystemInfo { get; private set; }
    }

    /// <summary>Handler of a UDP report.</summary>
    public delegate void UDPSearchClientInfoChangedEventHandler(object sender, UDPSearchClientInfoChangedArgs e);
}
