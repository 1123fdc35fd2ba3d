using System;
using System.IO;
using System.Windows.Forms;

namespace Nova.Pluto.PlutoManager.Common
{
    /// <summary>
    /// Fixed values and the folders of PlutoManager on this machine.
    /// </summary>
    public static class ConstInfo
    {
        /// <summary>The user's documents folder.</summary>
        public static readonly string SYSTEMDOCUMENT_PATH = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        /// <summary>PlutoManager's own folder under the user's documents (settings, received files).</summary>
        internal static readonly string PLUTOMANAGER_DATA_FOLDER = Path.Combine(SYSTEMDOCUMENT_PATH, "PlutoManager");

        /// <summary>The program's documents folder (error logs); the main window may move it.</summary>
        public static string MYDOCUMENT_PATH = PLUTOMANAGER_DATA_FOLDER;

        /// <summary>Folder of the files the players send to the server.</summary>
        public static readonly string PLUTOMANAGER_RECV_FOLDER = Path.Combine(PLUTOMANAGER_DATA_FOLDER, "Receive");

        /// <summary>Folder of the authorization file.</summary>
        public static readonly string AUTHORIZEPASSWORD_CONFIGFOLDER = Path.Combine(PLUTOMANAGER_DATA_FOLDER, "Authorize");

        /// <summary>Folder of the last IP settings of each player (one subfolder per MAC); ends with a separator.</summary>
        public static readonly string GETCLIENTIPINFO_TEMP_FOLDER = Path.Combine(PLUTOMANAGER_DATA_FOLDER, "ClientIPInfo") + Path.DirectorySeparatorChar;

        /// <summary>Name of a player's IP settings file.</summary>
        public const string IPINFO_FILENAME = "IPInfo.xml";

        /// <summary>Culture folder of Chinese, the default language.</summary>
        public const string CHINESE_TAG = "zh-CN";

        /// <summary>The broadcast address: connect every player.</summary>
        public const string ConnectAllIpAddress = "255.255.255.255";
    }

    /// <summary>
    /// The settings files of PlutoManager.
    /// </summary>
    public static class ConfigFile
    {
        /// <summary>The config file (settings and saved players).</summary>
        public static readonly string PLUTOMANAGER_CONFIGFILE = Path.Combine(ConstInfo.PLUTOMANAGER_DATA_FOLDER, "PlutoManagerConfig.xml");

        /// <summary>The authorization file.</summary>
        public static readonly string AUTHORIZE_CONFIGFile = Path.Combine(ConstInfo.AUTHORIZEPASSWORD_CONFIGFOLDER, "Authorize.dat");
    }

    /// <summary>
    /// The language files: one folder per culture under Language beside the program, one file per
    /// module in it. A module file may be missing; its texts then keep the defaults of the code.
    /// </summary>
    public static class LanguageFile
    {
        /// <summary>The folder that holds one folder per language.</summary>
        public static string LanguageFolderDir
        {
            get { return Path.Combine(Application.StartupPath, "Language"); }
        }

        /// <summary>The current language's folder name (a culture name, e.g. zh-CN or en).</summary>
        public static string LanguageTypeFolder = ConstInfo.CHINESE_TAG;

        /// <summary>Main window.</summary>
        public static string PlutoManagerLangFile { get { return GetFile("PlutoManager.xml"); } }

        /// <summary>Settings dialogs.</summary>
        public static string PlutoManagerConfigLangFile { get { return GetFile("PlutoManagerConfig.xml"); } }

        /// <summary>Client management.</summary>
        public static string ClientManagementLangFile { get { return GetFile("ClientManagement.xml"); } }

        /// <summary>Client control.</summary>
        public static string ClientControlLangFile { get { return GetFile("ClientControl.xml"); } }

        /// <summary>Player IP settings, alarms and compatibility.</summary>
        public static string CommunicationInfoLangFile { get { return GetFile("CommunicationInfo.xml"); } }

        /// <summary>Font management.</summary>
        public static string FontManagementLangFile { get { return GetFile("FontManagement.xml"); } }

        /// <summary>Language management.</summary>
        public static string LangManagementLangFile { get { return GetFile("LangManagement.xml"); } }

        /// <summary>Media properties (clock, effects).</summary>
        public static string MediaInfoPropertyLangFile { get { return GetFile("MediaInfoProperty.xml"); } }

        /// <summary>Playlist editors.</summary>
        public static string PlayListEditLangFile { get { return GetFile("PlayListEdit.xml"); } }

        /// <summary>Playlist publishing.</summary>
        public static string PlayListPublishLangFile { get { return GetFile("PlayListPublish.xml"); } }

        /// <summary>Play management.</summary>
        public static string PlayManagementLangFile { get { return GetFile("PlayManagement.xml"); } }

        /// <summary>Time sync.</summary>
        public static string SyncCorrectTimeFile { get { return GetFile("SyncCorrectTime.xml"); } }

        /// <summary>Online upgrade.</summary>
        public static string UpgradeClientSoftWareLangFile { get { return GetFile("UpgradeClientSoftWare.xml"); } }

        private static string GetFile(string fileName)
        {
            return Path.Combine(Path.Combine(LanguageFolderDir, LanguageTypeFolder ?? ""), fileName);
        }
    }
}
