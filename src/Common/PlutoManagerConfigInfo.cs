using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Nova.Pluto.SDK;
using Nova.Xml.Serialization;

namespace Nova.Pluto.PlutoManager.Common
{
    /// <summary>
    /// Every setting of PlutoManager and its saved player list, as saved in the config file.
    /// Each field has a default that a first start (no config file) runs with.
    /// </summary>
    public class PlutoManagerConfigInfo
    {
        /// <summary>This machine's IP the server was set to ("" until chosen).</summary>
        public string ServerIP = "";

        /// <summary>TCP port the players connect to for commands.</summary>
        public int CmdPort = 16601;

        /// <summary>TCP port for file transfer.</summary>
        public int FilePort = 16602;

        /// <summary>Keys of the player groups.</summary>
        public List<string> GroupNameList = new List<string>();

        /// <summary>The saved players (they come back offline on the next start).</summary>
        public List<ClientCommonInfo> ClientInfoList = new List<ClientCommonInfo>();

        /// <summary>Order of the whole player list.</summary>
        public ClientSortType AllClientSortType = ClientSortType.ByNameOrder;

        /// <summary>Order of each group's players, by group key.</summary>
        public SerializableDictionary<string, ClientSortType> ClientSortTypeList = new SerializableDictionary<string, ClientSortType>();

        /// <summary>The last player search.</summary>
        public SearchClientsInfo CurSearchClientsInfo = new SearchClientsInfo();

        /// <summary>Culture folder of the UI language.</summary>
        public string LangTypeKey = ConstInfo.CHINESE_TAG;

        /// <summary>The playlist edit mode.</summary>
        public PlayEditModeInfo CurPlayEditModeInfo = new PlayEditModeInfo();

        /// <summary>Folder of the playlists.</summary>
        public string PlayListSaveDirectory = Path.Combine(ConstInfo.PLUTOMANAGER_DATA_FOLDER, "PlayList");

        /// <summary>Where the program playlist editor was left (empty: not yet placed).</summary>
        public Rectangle LastProgramRect = Rectangle.Empty;

        /// <summary>Where the sign playlist editor was left (empty: not yet placed).</summary>
        public Rectangle LastSignListRect = Rectangle.Empty;

        /// <summary>Default text settings of the sign playlist editor.</summary>
        public MediaDefaultProperty MediaDefaultProp = new MediaDefaultProperty();

        /// <summary>Media conversion settings of publishing.</summary>
        public MediaConvertParameter CurMediaConvertPara = new MediaConvertParameter();

        /// <summary>Settings of the periodic time correction.</summary>
        public CorrectTimeInfo SyncCorrectTimeInfo = new CorrectTimeInfo();

        /// <summary>Time source of the players (client control).</summary>
        public TimeSourceType ClientTimeSource;

        /// <summary>Time zone of the players (client control); null: this machine's.</summary>
        public PlutoTimeZoneInfo ClientTimeZone;

        /// <summary>Player software upgrade file.</summary>
        public string UpgradeClientSoftwarePath = "";

        /// <summary>Player OS upgrade file.</summary>
        public string UpgradeClientOSPath = "";

        /// <summary>Font library file sent to the players.</summary>
        public string UpdateFontLibFilePath = "";

        /// <summary>Card type of each player, by MAC (online upgrade).</summary>
        public SerializableDictionary<string, string> ClientCardTypeDic = new SerializableDictionary<string, string>();

        /// <summary>Where the authorization comes from.</summary>
        public AuthorizeInfoSrcType AuthorizeInfoSrc = AuthorizeInfoSrcType.AuthorizePassword;

        /// <summary>The authorization file last chosen.</summary>
        public string AuthorizeFilePath = "";
    }

    /// <summary>
    /// Reads and writes <see cref="PlutoManagerConfigInfo"/> as an XML file.
    /// </summary>
    public static class PlutoManagerConfigFile
    {
        private static readonly object s_fileLock = new object();
        private static XmlSerializer s_serializer;

        private static XmlSerializer Serializer
        {
            get
            {
                if (s_serializer == null)
                {
                    s_serializer = new XmlSerializer(typeof(PlutoManagerConfigInfo));
                }
                return s_serializer;
            }
        }

        /// <summary>
        /// Loads the config; false (configInfo untouched) when the file is missing or cannot be read.
        /// </summary>
        public static bool LoadAllClientInfo(string filePath, ref PlutoManagerConfigInfo configInfo)
        {
            lock (s_fileLock)
            {
                try
                {
                    if (!File.Exists(filePath))
                    {
                        return false;
                    }
                    using (FileStream stream = File.OpenRead(filePath))
                    {
                        PlutoManagerConfigInfo loaded = (PlutoManagerConfigInfo)Serializer.Deserialize(stream);
                        if (loaded == null)
                        {
                            return false;
                        }
                        configInfo = loaded;
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Saves the config, creating its folder; false when it cannot be written. The file is
        /// written only once the whole config has been turned into XML.
        /// </summary>
        public static bool SaveAllClientInfo(string filePath, PlutoManagerConfigInfo configInfo)
        {
            lock (s_fileLock)
            {
                try
                {
                    MemoryStream buffer = new MemoryStream();
                    Serializer.Serialize(buffer, configInfo);
                    string folder = Path.GetDirectoryName(filePath);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    File.WriteAllBytes(filePath, buffer.ToArray());
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Turns the saved player list into the status dictionary of the main window and back.
    /// </summary>
    public static class PlutoClientListInfo
    {
        /// <summary>
        /// Builds the groups and the status dictionary (by MAC, every player offline) from the
        /// saved groups and players. Players without a MAC, and repeats of a MAC, are left out.
        /// </summary>
        public static void GetGroupAndClientListInfo(List<string> groupNameList, List<ClientCommonInfo> clientInfoList,
            ref List<string> groupList, ref Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            groupList = groupNameList == null ? new List<string>() : new List<string>(groupNameList);
            clientStatusDic = new Dictionary<string, ClientStatusInfo>();
            if (clientInfoList == null)
            {
                return;
            }
            foreach (ClientCommonInfo clientInfo in clientInfoList)
            {
                ClientStatusInfo statusInfo = new ClientStatusInfo();
                statusInfo.ClientInfo = clientInfo == null ? null : clientInfo.Clone();
                statusInfo.StatusType = ClientStatusType.OffLine;
                if (!ClientStatusInfo.DetectClientInfoIsValid(statusInfo) || clientStatusDic.ContainsKey(clientInfo.SystemInfo.MAC))
                {
                    continue;
                }
                if (statusInfo.ClientInfo.GroupNameList == null)
                {
                    statusInfo.ClientInfo.GroupNameList = new List<string>();
                }
                clientStatusDic.Add(clientInfo.SystemInfo.MAC, statusInfo);
            }
        }

        /// <summary>
        /// Replaces the saved player list with copies of the players of the status dictionary, in
        /// its order.
        /// </summary>
        public static void MakeGroupAndClientListInfo(Dictionary<string, ClientStatusInfo> clientStatusDic,
            ref List<ClientCommonInfo> clientInfoList)
        {
            clientInfoList = new List<ClientCommonInfo>();
            if (clientStatusDic == null)
            {
                return;
            }
            foreach (ClientStatusInfo statusInfo in clientStatusDic.Values)
            {
                if (ClientStatusInfo.DetectClientInfoIsValid(statusInfo))
                {
                    clientInfoList.Add(statusInfo.ClientInfo.Clone());
                }
            }
        }
    }
}
