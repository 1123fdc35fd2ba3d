/*
 * The self-test window: it lists the valid players with their status icons and holds the settings
 * for the connection log. The owner pushes state in through UpdateAllInfo and reads it back
 * through IsSaveConnectLog and ConnectLogSavePath. Every change to the checkbox or the folder text
 * invokes the logSettingChanged callback, including changes made by UpdateAllInfo and by Browse.
 * The OK button, labelled Close, only closes the window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;
using PlutoManager;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// The self-test window: the players, and whether and where their connections are logged.
    /// </summary>
    public class Frm_NetParameterTest : Frm_DialogBase
    {
        /// <summary>
        /// May be null; every call goes through ?. so a null callback is simply skipped.
        /// </summary>
        private readonly EventHandler _logSettingChanged;
        private readonly CheckBox _saveLogBox;
        private readonly TextBox _folderBox;
        private readonly ListView _clientList;

        /// <summary>Creates the window; logSettingChanged is called when the log settings change.</summary>
        public Frm_NetParameterTest(PlutoSystemManager systemManager, PlutoPlayManager playManager,
            PlutoRemoteControl remoteControl, EventHandler logSettingChanged)
            : base("Frm_NetParameterTest", "Self test")
        {
            _logSettingChanged = logSettingChanged;
            // The list is given its own new ImageList, which UpdateAllInfo clears and refills.
            _clientList = AddRow(null, null, new ListView
            {
                Name = "listView_Client", View = View.Details, Size = new Size(376, 150),
                SmallImageList = new ImageList(), FullRowSelect = true
            });
            _clientList.Columns.Add("Name", 150);
            _clientList.Columns.Add("IP", 120);
            _clientList.Columns.Add("MAC", 100);
            _saveLogBox = AddRow(null, null, new CheckBox { Name = "checkBox_SaveConnectLog", Text = "Log player connections" });
            _folderBox = AddRow("label_LogFolder", "Log folder:", new TextBox { Name = "textBox_LogFolder" });
            AddSideButton("button_Browse", "Browse...", (s, e) => Browse());
            AddButtons("button_OK", "Close", null);
            // The checkbox and the text box fire only when their value actually changes, so one
            // UpdateAllInfo call can invoke the callback zero, one or two times.
            _saveLogBox.CheckedChanged += (s, e) => _logSettingChanged?.Invoke(this, EventArgs.Empty);
            _folderBox.TextChanged += (s, e) => _logSettingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Whether player connections are logged.</summary>
        public bool IsSaveConnectLog
        {
            get { return _saveLogBox.Checked; }
        }

        /// <summary>The folder of the connection log.</summary>
        public string ConnectLogSavePath
        {
            get { return _folderBox.Text.Trim(); }
        }

        /// <summary>Shows the log settings and the players.</summary>
        public void UpdateAllInfo(bool isSaveConnectLog, string logFolder, Dictionary<string, ClientStatusInfo> clientStatusDic)
        {
            // The folder is set before the checkbox, so if the checkbox change invokes the
            // callback, ConnectLogSavePath already returns the new folder.
            _folderBox.Text = logFolder ?? "";
            _saveLogBox.Checked = isSaveConnectLog;
            _clientList.Items.Clear();
            // The images are cleared together with the items, so the image indexes start again at
            // 0 and match the rebuilt rows.
            _clientList.SmallImageList.Images.Clear();
            if (clientStatusDic == null)
            {
                return;
            }
            foreach (ClientStatusInfo status in clientStatusDic.Values)
            {
                // Statuses that fail DetectClientInfoIsValid are skipped and get no row.
                if (!ClientStatusInfo.DetectClientInfoIsValid(status))
                {
                    continue;
                }
                PlutoSystemInfo info = status.ClientInfo.SystemInfo;
                ListViewItem item = new ListViewItem(new[] { info.Name, info.IP, info.MAC });
                Image image = StaticFunction.GetStatusImage(status.StatusType);
                // When no image is returned, the row keeps its default ImageIndex and shows no
                // icon.
                if (image != null)
                {
                    // One image is added per player rather than per status, so the index is always
                    // the last one added; three players with icons get indexes 0, 1 and 2.
                    _clientList.SmallImageList.Images.Add(image);
                    item.ImageIndex = _clientList.SmallImageList.Images.Count - 1;
                }
                _clientList.Items.Add(item);
            }
        }

        private void Browse()
        {
            // The folder picker opens at the folder currently typed in the box.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = ConnectLogSavePath })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _folderBox.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>Close closes the window.</summary>
        protected override void OnOk()
        {
            Close();
        }
    }
}
