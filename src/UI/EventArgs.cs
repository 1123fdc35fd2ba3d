using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>Handler of <see cref="AddClientEventArgs"/>.</summary>
    public delegate void AddClientEventHandler(object sender, AddClientEventArgs e);

    /// <summary>A request to search for and add players.</summary>
    public class AddClientEventArgs : EventArgs
    {
        /// <summary>What to search (single IP, range or segment) and where to put the players.</summary>
        public SearchClientsInfo CurSearchClientsInfo { get; private set; }

        /// <summary>The window over which progress and messages are shown.</summary>
        public Form ParentForm { get; private set; }

        /// <summary>Creates the event data.</summary>
        public AddClientEventArgs(SearchClientsInfo searchInfo, Form parentForm)
        {
            CurSearchClientsInfo = searchInfo;
            ParentForm = parentForm;
        }
    }

    /// <summary>Handler of <see cref="AddNetClientNotifyEventArgs"/>.</summary>
    public delegate void AddNetClientNotifyEventHandler(object sender, AddNetClientNotifyEventArgs e);

    /// <summary>Tells which group newly added players go to.</summary>
    public class AddNetClientNotifyEventArgs : EventArgs
    {
        /// <summary>True for a whole-segment add, false for a single add.</summary>
        public bool IsAllClient { get; private set; }

        /// <summary>The group name of the added players.</summary>
        public string GroupNameOfClient { get; private set; }

        /// <summary>Creates the event data.</summary>
        public AddNetClientNotifyEventArgs(bool isAllClient, string groupName)
        {
            IsAllClient = isAllClient;
            GroupNameOfClient = groupName;
        }
    }

    /// <summary>Handler of <see cref="AddOneEmptyGroupEventArgs"/>.</summary>
    public delegate void AddOneEmptyGroupEventHandler(object sender, AddOneEmptyGroupEventArgs e);

    /// <summary>A new, empty group.</summary>
    public class AddOneEmptyGroupEventArgs : EventArgs
    {
        /// <summary>The group name.</summary>
        public string GroupName { get; private set; }

        /// <summary>Creates the event data.</summary>
        public AddOneEmptyGroupEventArgs(string groupName)
        {
            GroupName = groupName;
        }
    }

    /// <summary>Handler of <see cref="AllClientInfoIsChangedEventArgs"/>.</summary>
    public delegate void AllClientIsChangedEventHandler(object sender, AllClientInfoIsChangedEventArgs e);

    /// <summary>The whole player list and group list after a change.</summary>
    public class AllClientInfoIsChangedEventArgs : EventArgs
    {
        /// <summary>All players by MAC.</summary>
        public Dictionary<string, ClientStatusInfo> NewClientStatusDic { get; private set; }

        /// <summary>All group names.</summary>
        public List<string> GroupNameList { get; private set; }

        /// <summary>Creates the event data.</summary>
        public AllClientInfoIsChangedEventArgs(Dictionary<string, ClientStatusInfo> clientStatusDic, List<string> groupNameList)
        {
            NewClientStatusDic = clientStatusDic;
            GroupNameList = groupNameList;
        }
    }

    /// <summary>Handler of <see cref="ClickToAddClientEventArgs"/>.</summary>
    public delegate void ClickToAddClientEventHandler(object sender, ClickToAddClientEventArgs e);

    /// <summary>A request to open the add-player window over a window.</summary>
    public class ClickToAddClientEventArgs : EventArgs
    {
        /// <summary>The window that asks.</summary>
        public Form ParentFrm { get; private set; }

        /// <summary>Creates the event data.</summary>
        public ClickToAddClientEventArgs(Form parentFrm)
        {
            ParentFrm = parentFrm;
        }
    }

    /// <summary>Handler of <see cref="CorrectTimeInfoChangedEventArgs"/>.</summary>
    public delegate void CorrectTimeInfoChangedEventHandler(object sender, CorrectTimeInfoChangedEventArgs e);

    /// <summary>New settings of the periodic time correction.</summary>
    public class CorrectTimeInfoChangedEventArgs : EventArgs
    {
        /// <summary>The new settings.</summary>
        public CorrectTimeInfo CorrectInfo { get; private set; }

        /// <summary>Creates the event data.</summary>
        public CorrectTimeInfoChangedEventArgs(CorrectTimeInfo correctInfo)
        {
            CorrectInfo = correctInfo;
        }
    }

    /// <summary>Handler of <see cref="CorrectTimeModeChangedEventArgs"/>.</summary>
    public delegate void CorrectTimeModeChangedEventHandler(object sender, CorrectTimeModeChangedEventArgs e);

    /// <summary>New time correction modes of players.</summary>
    public class CorrectTimeModeChangedEventArgs : EventArgs
    {
        /// <summary>Mode by player MAC.</summary>
        public Dictionary<string, SynTimeType> CorrectTimeModeDic { get; private set; }

        /// <summary>Creates the event data.</summary>
        public CorrectTimeModeChangedEventArgs(Dictionary<string, SynTimeType> correctTimeModeDic)
        {
            CorrectTimeModeDic = correctTimeModeDic;
        }
    }

    /// <summary>A playlist file to export.</summary>
    public class ExportPlayFileEventArgs : EventArgs
    {
        /// <summary>The playlist file.</summary>
        public string FileName { get; private set; }

        /// <summary>Creates the event data.</summary>
        public ExportPlayFileEventArgs(string fileName)
        {
            FileName = fileName;
        }
    }

    /// <summary>Handler of <see cref="FontFilePathIsChangedEventArgs"/>.</summary>
    public delegate void FontFilePathIsChangedEventHandler(object sender, FontFilePathIsChangedEventArgs e);

    /// <summary>A new font library file path.</summary>
    public class FontFilePathIsChangedEventArgs : EventArgs
    {
        /// <summary>The new path.</summary>
        public string NewFilePath { get; private set; }

        /// <summary>Creates the event data.</summary>
        public FontFilePathIsChangedEventArgs(string newFilePath)
        {
            NewFilePath = newFilePath;
        }
    }

    /// <summary>Handler of <see cref="OneClientInfoIsChangedEventArgs"/>.</summary>
    public delegate void OneClientInfoIsChangedEventHandler(object sender, OneClientInfoIsChangedEventArgs e);

    /// <summary>One player after a change.</summary>
    public class OneClientInfoIsChangedEventArgs : EventArgs
    {
        /// <summary>The player.</summary>
        public ClientStatusInfo ClientInfo { get; private set; }

        /// <summary>Creates the event data.</summary>
        public OneClientInfoIsChangedEventArgs(ClientStatusInfo clientInfo)
        {
            ClientInfo = clientInfo;
        }
    }

    /// <summary>Handler of <see cref="OneGroupClientSortTypeChangedEventArgs"/>.</summary>
    public delegate void OneGroupClientSortTypeChangedEventHandler(object sender, OneGroupClientSortTypeChangedEventArgs e);

    /// <summary>The sort order chosen for one group.</summary>
    public class OneGroupClientSortTypeChangedEventArgs : EventArgs
    {
        /// <summary>The group.</summary>
        public string GroupKey { get; private set; }

        /// <summary>The sort order.</summary>
        public ClientSortType SortType { get; private set; }

        /// <summary>Creates the event data.</summary>
        public OneGroupClientSortTypeChangedEventArgs(string groupKey, ClientSortType sortType)
        {
            GroupKey = groupKey;
            SortType = sortType;
        }
    }

    /// <summary>Handler of <see cref="OperateSelectedClientEventArgs"/>.</summary>
    public delegate void OperateSelectedClientEventHandler(object sender, OperateSelectedClientEventArgs e);

    /// <summary>The selected players an operation applies to.</summary>
    public class OperateSelectedClientEventArgs : EventArgs
    {
        /// <summary>The selected players.</summary>
        public List<ClientStatusInfo> ClientInfoList { get; private set; }

        /// <summary>Creates the event data.</summary>
        public OperateSelectedClientEventArgs(List<ClientStatusInfo> clientInfoList)
        {
            ClientInfoList = clientInfoList;
        }
    }

    /// <summary>The screen rectangle of a playlist after a change.</summary>
    public class PlayFileScreenRectChangedEventArgs : EventArgs
    {
        /// <summary>The rectangle.</summary>
        public Rectangle PlayFileScreenRect { get; private set; }

        /// <summary>Creates the event data.</summary>
        public PlayFileScreenRectChangedEventArgs(Rectangle playFileScreenRect)
        {
            PlayFileScreenRect = playFileScreenRect;
        }
    }

    /// <summary>Handler of <see cref="ReadIPParameterEventArgs"/>.</summary>
    public delegate void ReadIPParameterEventHandler(object sender, ReadIPParameterEventArgs e);

    /// <summary>A request to read a player's IP settings.</summary>
    public class ReadIPParameterEventArgs : EventArgs
    {
        /// <summary>The player.</summary>
        public ClientStatusInfo ClientInfo { get; private set; }

        /// <summary>Creates the event data.</summary>
        public ReadIPParameterEventArgs(ClientStatusInfo clientInfo)
        {
            ClientInfo = clientInfo;
        }
    }

    /// <summary>Handler of <see cref="RenameClientEventArgs"/>.</summary>
    public delegate void RenameClientEventHandler(object sender, RenameClientEventArgs e);

    /// <summary>A request to rename a player.</summary>
    public class RenameClientEventArgs : EventArgs
    {
        /// <summary>The MAC of the player.</summary>
        public string ClientMac { get; private set; }

        /// <summary>Creates the event data.</summary>
        public RenameClientEventArgs(string clientMac)
        {
            ClientMac = clientMac;
        }
    }

    /// <summary>A playlist file to send.</summary>
    public class SendPlayFileEventArgs : EventArgs
    {
        /// <summary>The playlist file.</summary>
        public string FileName { get; private set; }

        /// <summary>Creates the event data.</summary>
        public SendPlayFileEventArgs(string fileName)
        {
            FileName = fileName;
        }
    }

    /// <summary>Handler of <see cref="SetIPParameterEventArgs"/>.</summary>
    public delegate void SetIPParameterEventHandler(object sender, SetIPParameterEventArgs e);

    /// <summary>A player's new IP settings.</summary>
    public class SetIPParameterEventArgs : EventArgs
    {
        /// <summary>The player.</summary>
        public ClientStatusInfo ClientInfo { get; private set; }

        /// <summary>Whether the player takes its address by DHCP.</summary>
        public bool IsEnableDHCP { get; private set; }

        /// <summary>The IP address.</summary>
        public string IP { get; private set; }

        /// <summary>The subnet mask.</summary>
        public string SubnetMask { get; private set; }

        /// <summary>The default gateway.</summary>
        public string Gateway { get; private set; }

        /// <summary>The DNS server.</summary>
        public string DefaultDNS { get; private set; }

        /// <summary>Creates the event data.</summary>
        public SetIPParameterEventArgs(ClientStatusInfo clientInfo, bool isEnableDHCP, string ip,
            string subnetMask, string gateway, string defaultDNS)
        {
            ClientInfo = clientInfo;
            IsEnableDHCP = isEnableDHCP;
            IP = ip;
            SubnetMask = subnetMask;
            Gateway = gateway;
            DefaultDNS = defaultDNS;
        }
    }

    /// <summary>New sync-play flags of players.</summary>
    public class SysncPlayInfoChangedEventArgs : EventArgs
    {
        /// <summary>Sync-play flag by player MAC.</summary>
        public Dictionary<string, bool> SyncPlayDic { get; private set; }

        /// <summary>Creates the event data.</summary>
        public SysncPlayInfoChangedEventArgs(Dictionary<string, bool> syncPlayDic)
        {
            SyncPlayDic = syncPlayDic;
        }
    }

    /// <summary>The time source and time zone chosen for the players.</summary>
    public class TimeAreaTypeChangedEventArgs : EventArgs
    {
        /// <summary>The time source.</summary>
        public TimeSourceType CurTimeSourceType { get; private set; }

        /// <summary>The time zone.</summary>
        public PlutoTimeZoneInfo NewTimeZoneInfo { get; private set; }

        /// <summary>Creates the event data.</summary>
        public TimeAreaTypeChangedEventArgs(TimeSourceType timeSourceType, PlutoTimeZoneInfo timeZoneInfo)
        {
            CurTimeSourceType = timeSourceType;
            NewTimeZoneInfo = timeZoneInfo;
        }
    }

    /// <summary>Handler of <see cref="UpgradeFilePathIsChangedEventArgs"/>.</summary>
    public delegate void UpgradeFilePathIsChangedEventHandler(object sender, UpgradeFilePathIsChangedEventArgs e);

    /// <summary>A new upgrade file path for one kind of upgrade.</summary>
    public class UpgradeFilePathIsChangedEventArgs : EventArgs
    {
        /// <summary>The kind of upgrade whose path changed.</summary>
        public UpgradeType ChangedPathType { get; private set; }

        /// <summary>The new path.</summary>
        public string NewPath { get; private set; }

        /// <summary>Creates the event data.</summary>
        public UpgradeFilePathIsChangedEventArgs(UpgradeType changedPathType, string newPath)
        {
            ChangedPathType = changedPathType;
            NewPath = newPath;
        }
    }
}
