using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.Common
{
    /// <summary>
    /// State of a player in the list. Several names stand for one state (the callers use each).
    /// </summary>
    public enum ClientStatusType
    {
        /// <summary>Not connected.</summary>
        OffLine = 0,
        /// <summary>Same as <see cref="OffLine"/>.</summary>
        [XmlIgnore]
        IsDisconnect = OffLine,
        /// <summary>Same as <see cref="OffLine"/>.</summary>
        [XmlIgnore]
        Available = OffLine,
        /// <summary>Connected over TCP and authorized.</summary>
        OnLine = 1,
        /// <summary>Same as <see cref="OnLine"/>.</summary>
        [XmlIgnore]
        Online = OnLine,
        /// <summary>Same as <see cref="OnLine"/>.</summary>
        [XmlIgnore]
        IsConnect = OnLine,
        /// <summary>Same as <see cref="OnLine"/>.</summary>
        [XmlIgnore]
        TcpConnectStatus = OnLine,
        /// <summary>Found by the UDP search, reachable over UDP only.</summary>
        UDPSearched = 2,
        /// <summary>Same as <see cref="UDPSearched"/>.</summary>
        [XmlIgnore]
        UdpConnectStatus = UDPSearched,
        /// <summary>Same as <see cref="UDPSearched"/>.</summary>
        [XmlIgnore]
        Searched = UDPSearched,
        /// <summary>Connected, but its connect key does not pass the authorization.</summary>
        NotAuthorize = 3,
        /// <summary>Reported by a remote manager.</summary>
        ByRemote = 4
    }

    /// <summary>
    /// How the periodic time correction treats a player.
    /// </summary>
    public enum SynTimeType
    {
        /// <summary>The player's clock is not corrected.</summary>
        NoSyn = 0,
        /// <summary>Same as <see cref="NoSyn"/>.</summary>
        [XmlIgnore]
        NotNeedSync = NoSyn,
        /// <summary>The player's clock is corrected by the periodic correction.</summary>
        UnSync = 1,
        /// <summary>The player's clock is corrected with its own settings.</summary>
        SpecialCorrect = 2
    }

    /// <summary>
    /// What PlutoManager keeps of a player: its system info, its groups and its time settings.
    /// This is what the config file saves for each player.
    /// </summary>
    public class ClientCommonInfo
    {
        /// <summary>What the player says about itself (IP, MAC, name, screen, connect key).</summary>
        public PlutoSystemInfo SystemInfo { get; set; }

        /// <summary>Keys of the groups the player belongs to ("" for none).</summary>
        public List<string> GroupNameList { get; set; }

        /// <summary>Whether the player plays in sync with the others.</summary>
        public bool IsSyncPlay { get; set; }

        /// <summary>Whether the periodic time correction sets this player's clock.</summary>
        public bool IsCorrectTime { get; set; }

        /// <summary>How the time correction treats this player.</summary>
        public SynTimeType ClientCorrectTimeType { get; set; }

        /// <summary>A deep copy (system info and group list copied too).</summary>
        public ClientCommonInfo Clone()
        {
            ClientCommonInfo copy = (ClientCommonInfo)MemberwiseClone();
            copy.SystemInfo = SystemInfo == null ? null : (PlutoSystemInfo)SystemInfo.Clone();
            copy.GroupNameList = GroupNameList == null ? null : new List<string>(GroupNameList);
            return copy;
        }
    }

    /// <summary>
    /// A player with its current state, as the main window and the modules list it.
    /// </summary>
    public class ClientStatusInfo : ICloneable
    {
        /// <summary>The player's saved information.</summary>
        public ClientCommonInfo ClientInfo { get; set; }

        /// <summary>The player's current state.</summary>
        public ClientStatusType StatusType { get; set; }

        /// <summary>A deep copy, so that changes to it do not reach this entry.</summary>
        public object Clone()
        {
            ClientStatusInfo copy = new ClientStatusInfo();
            copy.ClientInfo = ClientInfo == null ? null : ClientInfo.Clone();
            copy.StatusType = StatusType;
            return copy;
        }

        /// <summary>
        /// True when the entry can be used: it has its player info with a MAC (the player's key).
        /// </summary>
        public static bool DetectClientInfoIsValid(ClientStatusInfo clientStatusInfo)
        {
            return clientStatusInfo != null && clientStatusInfo.ClientInfo != null
                   && clientStatusInfo.ClientInfo.SystemInfo != null
                   && !string.IsNullOrEmpty(clientStatusInfo.ClientInfo.SystemInfo.MAC);
        }

        /// <summary>Copies of the valid entries (see DetectClientInfoIsValid), keyed by MAC; empty for null.</summary>
        public static Dictionary<string, ClientStatusInfo> CopyValidByMac(Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            Dictionary<string, ClientStatusInfo> copies = new Dictionary<string, ClientStatusInfo>();
            if (clientStatusDic != null)
            {
                foreach (ClientStatusInfo info in clientStatusDic.Values)
                {
                    if (DetectClientInfoIsValid(info))
                    {
                        copies[info.ClientInfo.SystemInfo.MAC] = (ClientStatusInfo)info.Clone();
                    }
                }
            }
            return copies;
        }

        /// <summary>Marks every given entry offline.</summary>
        public static void SetOffLine(IEnumerable<ClientStatusInfo> infos)
        {
            foreach (ClientStatusInfo info in infos)
            {
                info.StatusType = ClientStatusType.OffLine;
            }
        }

        /// <summary>Turns the given entries found by a search back into available ones.</summary>
        public static void ResetSearched(IEnumerable<ClientStatusInfo> infos)
        {
            foreach (ClientStatusInfo info in infos)
            {
                if (info.StatusType == ClientStatusType.Searched)
                {
                    info.StatusType = ClientStatusType.Available;
                }
            }
        }
    }
}
