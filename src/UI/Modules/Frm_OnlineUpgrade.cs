using System.Windows.Forms;
using Nova.Pluto.SDK;
using Nova.Xml.Serialization;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Online upgrade window: the players, and the player software and OS upgrade files, each sent
    /// to the selected players.
    /// </summary>
    public class Frm_OnlineUpgrade : Frm_ModuleBase
    {
        /// <summary>Card type of each player, by MAC, as saved in the config.</summary>
        public static SerializableDictionary<string, string> ClientCardTypeDic { get; set; }

        /// <summary>Raised with the kind of upgrade and the file the user chose for it.</summary>
        public event UpgradeFilePathIsChangedEventHandler UpgradeFilePathIsChangedEvent;

        private TextBox textBox_SoftwarePath;
        private TextBox textBox_OSPath;

        /// <summary>Builds the window showing the saved upgrade files, sending them through remoteControl.</summary>
        public Frm_OnlineUpgrade(PlutoRemoteControl remoteControl, string softwarePath, string osPath)
            : base("Frm_OnlineUpgrade", "在线升级")
        {
            textBox_SoftwarePath = AddFileRow("label_SoftwarePath", "软件升级文件:", softwarePath, "button_SoftwarePath",
                (s, e) => SetUpgradeFile(UpgradeType.UpgradeSoftware, BrowseFile()),
                "button_UpgradeSoftware", "升级软件", (mac, file) => remoteControl.UpgradePlutoSystem(mac, false, file));
            textBox_OSPath = AddFileRow("label_OSPath", "系统升级文件:", osPath, "button_OSPath",
                (s, e) => SetUpgradeFile(UpgradeType.UpgradeOSProduct, BrowseFile()),
                "button_UpgradeOS", "升级系统", (mac, file) => remoteControl.UpgradePlutoSystem(mac, true, file));
            remoteControl.UpgradePlutoSystemEvent += CommandAnswered;
            FormClosed += (s, e) => remoteControl.UpgradePlutoSystemEvent -= CommandAnswered;
        }

        /// <summary>Whether the window may close: it keeps nothing unapplied, so always.</summary>
        public bool IsCanCloseForm
        {
            get { return true; }
        }

        /// <summary>Shows and reports the file chosen for one kind of upgrade (null: none chosen).</summary>
        private void SetUpgradeFile(UpgradeType type, string path)
        {
            if (path == null)
            {
                return;
            }
            (type == UpgradeType.UpgradeSoftware ? textBox_SoftwarePath : textBox_OSPath).Text = path;
            if (UpgradeFilePathIsChangedEvent != null)
            {
                UpgradeFilePathIsChangedEvent(this, new UpgradeFilePathIsChangedEventArgs(type, path));
            }
        }
    }
}
