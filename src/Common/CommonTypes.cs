using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Nova.Pluto.SDK;

namespace Nova.Pluto.PlutoManager.Common
{
    /// <summary>
    /// The authorization read from the authorization file: players whose connect key matches the
    /// password are authorized.
    /// </summary>
    public class AuthorizeInfo
    {
        /// <summary>Whether the authorization was read.</summary>
        public bool IsGetInfoSucceed;

        /// <summary>The authorization password.</summary>
        public string Password = "";

        /// <summary>Reserved.</summary>
        public string Reserved1 = "";

        /// <summary>Reserved.</summary>
        public string Reserved2 = "";
    }

    /// <summary>
    /// Where the authorization comes from.
    /// </summary>
    public enum AuthorizeInfoSrcType
    {
        /// <summary>A password typed in.</summary>
        AuthorizePassword = 0,
        /// <summary>An authorization file chosen by the user.</summary>
        AuthorizeInfoFile
    }

    /// <summary>
    /// Waits of the connect commands, in milliseconds.
    /// </summary>
    public static class CommunicateTimeout
    {
        /// <summary>How long the ping before a connect waits.</summary>
        public const int PingIPTimeOut = 1000;

        /// <summary>How long a connect waits for the player to answer.</summary>
        public const int WaitConnectTimeOut = 3000;
    }

    /// <summary>
    /// Settings of the periodic time correction of the players.
    /// </summary>
    public class CorrectTimeInfo : ICloneable
    {
        /// <summary>Time between two corrections, in milliseconds (default one hour).</summary>
        public int CorrectTimeInterval = 3600000;

        /// <summary>Where the correct time comes from.</summary>
        public TimeSourceType CorrectTimeSource;

        /// <summary>Serialized time zone the time is given in ("": this machine's).</summary>
        public string TimeAreaName = "";

        /// <summary>A copy.</summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Media conversion settings used when publishing playlists.
    /// </summary>
    public class MediaConvertParameter
    {
    }

    /// <summary>
    /// Default text settings of the sign (text) playlist editor.
    /// </summary>
    public class MediaDefaultProperty
    {
        /// <summary>Font name of new texts.</summary>
        public string FontName = "Arial";

        /// <summary>Font size of new texts, in points.</summary>
        public float FontSize = 12f;

        /// <summary>Colour of new texts (ARGB).</summary>
        public int TextColor = Color.Red.ToArgb();
    }

    /// <summary>
    /// How playlists are edited.
    /// </summary>
    public enum PlayFileEditMode
    {
        /// <summary>No editor chosen yet.</summary>
        SimpleEdit = 0,
        /// <summary>The program playlist editor.</summary>
        ProgramEdit,
        /// <summary>The sign (text) playlist editor.</summary>
        SignProgramEdit
    }

    /// <summary>
    /// The chosen playlist edit mode.
    /// </summary>
    public class PlayEditModeInfo
    {
        /// <summary>The edit mode.</summary>
        public PlayFileEditMode CurPlayEditMode = PlayFileEditMode.SimpleEdit;

        /// <summary>Whether the user has chosen the mode (otherwise the default is used).</summary>
        public bool EditModeIsConfig;

        /// <summary>Whether to ask for the mode at start.</summary>
        public bool IsNoticeChooseMode;
    }

    /// <summary>
    /// How players are searched for.
    /// </summary>
    public enum SearchClientsType
    {
        /// <summary>One IP.</summary>
        BySingleIP = 0,
        /// <summary>A range of IPs of one segment.</summary>
        ByIPSection,
        /// <summary>The whole segment of the server (broadcast).</summary>
        ByEntireNetSegment
    }

    /// <summary>
    /// A player search: its kind, addresses and the group the found players join.
    /// </summary>
    public class SearchClientsInfo
    {
        /// <summary>The kind of search.</summary>
        public SearchClientsType CurSearchType { get; set; }

        /// <summary>The IP, or the first IP of the range.</summary>
        public string BeginIP { get; set; } = "";

        /// <summary>The last IP of the range.</summary>
        public string EndIP { get; set; } = "";

        /// <summary>Key of the group the found players join ("": none).</summary>
        public string AddClientGroupKey { get; set; } = "";

        /// <summary>Whether found players may change their IP by themselves (segment search).</summary>
        public bool ClientAutoModifyIP { get; set; }
    }

    /// <summary>
    /// What the compatibility window shows.
    /// </summary>
    public enum ViewCompatibilityType
    {
        /// <summary>The player versions this program supports.</summary>
        ViewCompatibilityInfo = 0
    }

    /// <summary>
    /// A player's IP settings as last read or set, kept per player.
    /// </summary>
    public class ClientIPInfo
    {
        /// <summary>When they were read or set.</summary>
        public DateTime GetTimeOfIPInfo { get; set; }

        /// <summary>Whether the player takes its address from DHCP.</summary>
        public bool IsDHCPIP { get; set; }

        /// <summary>IP address.</summary>
        public string ClientIP { get; set; }

        /// <summary>Subnet mask.</summary>
        public string SubnetMask { get; set; }

        /// <summary>Default gateway.</summary>
        public string DefaultGateway { get; set; }

        /// <summary>DNS server.</summary>
        public string DNS { get; set; }
    }

    /// <summary>
    /// Saves and loads a <see cref="ClientIPInfo"/> as an XML file.
    /// </summary>
    public static class ClientIPInfoFile
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(ClientIPInfo));

        /// <summary>Saves the settings, creating the folder (failures are ignored).</summary>
        public static void SaveInfo(string filePath, ClientIPInfo ipInfo)
        {
            try
            {
                filePath = LocalPath(filePath);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (FileStream stream = File.Create(filePath))
                {
                    s_serializer.Serialize(stream, ipInfo);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Loads the settings; false when the file is missing or cannot be read.</summary>
        public static bool LoadInfo(string filePath, ref ClientIPInfo ipInfo)
        {
            try
            {
                filePath = LocalPath(filePath);
                if (!File.Exists(filePath))
                {
                    return false;
                }
                using (FileStream stream = File.OpenRead(filePath))
                {
                    ipInfo = (ClientIPInfo)s_serializer.Deserialize(stream);
                }
                return ipInfo != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The path with this system's separator (the callers join it with backslashes).</summary>
        private static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}

namespace Nova.Pluto.PlutoManager
{
    /// <summary>
    /// What an online upgrade changes on a player.
    /// </summary>
    public enum UpgradeType
    {
        /// <summary>The player software.</summary>
        UpgradeSoftware = 0,
        /// <summary>The player operating system.</summary>
        UpgradeOSProduct
    }
}

namespace Nova.Pluto.PlutoManager.Channel
{
    /// <summary>
    /// IPv4 address helpers of the connect channel.
    /// </summary>
    public static class IpAddressInfo
    {
        /// <summary>
        /// Splits a dotted IPv4 address into its four numbers; false (values untouched) when the
        /// text is not one.
        /// </summary>
        public static bool GetIPValueArray(string ip, ref byte[] values)
        {
            if (string.IsNullOrEmpty(ip))
            {
                return false;
            }
            string[] parts = ip.Trim().Split('.');
            if (parts.Length != 4)
            {
                return false;
            }
            byte[] result = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                if (!byte.TryParse(parts[i], System.Globalization.NumberStyles.None, null, out result[i]))
                {
                    return false;
                }
            }
            values = result;
            return true;
        }
    }
}
