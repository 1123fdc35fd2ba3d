using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Nova.Pluto.Files;
using Nova.Pluto.PlutoManager.Common;
using Nova.Pluto.SDK;
using Nova.Windows.Forms;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Publish window: the playlists of the playlist folder and the players; sends the chosen
    /// playlist to the chosen online, authorized players and reports each result, or exports it
    /// with its media into a folder.
    /// </summary>
    public class Frm_PlayListPublish : Frm_PlayListBase
    {
        /// <summary>The authorization in force.</summary>
        public static AuthorizeInfo CurAuthorizeInfo;
        /// <summary>The media conversion settings last used.</summary>
        public static MediaConvertParameter CurMediaConvertPara;
        /// <summary>Largest picture width a playlist may hold.</summary>
        public static int MAX_PICTURE_WIDTH;
        /// <summary>Largest picture height a playlist may hold.</summary>
        public static int MAX_PICTURE_HEIGHT;
        /// <summary>The folder last exported to; the folder chooser starts there.</summary>
        public static string ExportFolder = "";

        /// <summary>Raised when the user asks to add a player (there is none to send to).</summary>
        public event ClickToAddClientEventHandler ClickToAddClientEvent;
        /// <summary>Raised when a send from an editor or an export has finished (or was cancelled).</summary>
        public event EventHandler ExportPublishCompleteEvent;

        private readonly string _playListDirectory;
        private readonly PlutoPlayManager _playManager;
        private readonly List<string> _playFiles = new List<string>();

        private ListBox listBox_PlayList;
        private TextBox textBox_Result;
        private LinkLabel linkLabel_AddClient;

        /// <summary>Builds the window over the playlist directory, sending through playManager.</summary>
        public Frm_PlayListPublish(string playListDirectory, PlutoPlayManager playManager, PlutoRemoteControl remoteControl) : base(true)
        {
            _playListDirectory = playListDirectory;
            _playManager = playManager;

            Name = "Frm_PlayListPublish";
            Text = "清单发布";
            ClientSize = new Size(600, 400);
            MinimumSize = new Size(400, 300);

            listBox_PlayList = new ListBox { Name = "listBox_PlayList", Dock = DockStyle.Fill };
            textBox_Result = new TextBox { Name = "textBox_Result", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Bottom, Height = 90 };
            linkLabel_AddClient = new LinkLabel { Name = "linkLabel_AddClient", Text = "还没有终端,点击添加", AutoSize = true, Margin = new Padding(6, 8, 0, 0) };
            linkLabel_AddClient.LinkClicked += (s, e) => RaiseClickToAddClient(this);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Name = "flowPanel_Button", Dock = DockStyle.Bottom, Height = 36 };
            buttons.Controls.Add(MakeButton("button_Publish", "发布", (s, e) => PublishSelected()));
            buttons.Controls.Add(MakeButton("button_Export", "导出...", (s, e) => ExportSelected()));
            buttons.Controls.Add(MakeButton("button_Refresh", "刷新", (s, e) => RefreshPlayFileList()));
            buttons.Controls.Add(linkLabel_AddClient);
            Controls.AddRange(new System.Windows.Forms.Control[] { listBox_PlayList, listView_Client, textBox_Result, buttons });
            RefreshPlayFileList();
            FillClientList();
        }

        /// <summary>The result text of the last publish (one line a player).</summary>
        public string LastPublishResult { get; private set; }

        /// <summary>
        /// Sends a playlist from an editor to the chosen online, authorized players, then raises
        /// ExportPublishCompleteEvent.
        /// </summary>
        public void OnLineSendPlayFile(Form owner, string fileName)
        {
            PublishPlayFile(owner, fileName);
            if (ExportPublishCompleteEvent != null)
            {
                ExportPublishCompleteEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lets the user choose a folder, copies the playlist and its media into it, reports the
        /// result, then raises ExportPublishCompleteEvent.
        /// </summary>
        public void OffLineExportPlayFile(Form owner, string fileName)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = ExportFolder })
            {
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    ExportFolder = dialog.SelectedPath;
                    string errorMsg = "";
                    if (ExportPlayFile(fileName, dialog.SelectedPath, ref errorMsg))
                        ShowMessage(owner, GetText("ExportSucceed", "清单已导出到:") + dialog.SelectedPath, MessageBoxButtons.OK, MessageBoxIconType.Information);
                    else
                        ShowMessage(owner, GetText("ExportFailed", "导出清单失败:") + errorMsg, MessageBoxButtons.OK, MessageBoxIconType.Error);
                }
            }
            if (ExportPublishCompleteEvent != null)
            {
                ExportPublishCompleteEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies a playlist file and the media files it names into folder; false with errorMsg
        /// set when the playlist cannot be read or a file cannot be copied.
        /// </summary>
        public bool ExportPlayFile(string fileName, string folder, ref string errorMsg)
        {
            PlayFileInfo info = PlayFileOperate.ReadPlayFile(fileName, ref errorMsg);
            if (info == null)
            {
                return false;
            }
            try
            {
                Directory.CreateDirectory(folder);
                File.Copy(fileName, Path.Combine(folder, Path.GetFileName(fileName)), true);
                if (!info.IsSignList)
                {
                    foreach (string media in info.Items)
                    {
                        File.Copy(media, Path.Combine(folder, Path.GetFileName(media)), true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends a playlist to the checked players that are online and authorized; the others are
        /// reported as not sent. With none to send to, offers to add a player. The results show
        /// in the window and, when owner is another window, in a message over it.
        /// </summary>
        public void PublishPlayFile(Form owner, string fileName)
        {
            string errorMsg = "";
            if (PlayFileOperate.ReadPlayFile(fileName, ref errorMsg) == null)
            {
                ShowMessage(owner, GetText("PlayFileError", "无法读取清单:") + errorMsg, MessageBoxButtons.OK, MessageBoxIconType.Error);
                return;
            }

            StringBuilder result = new StringBuilder();
            List<ClientStatusInfo> targets = new List<ClientStatusInfo>();
            foreach (ClientStatusInfo info in GetCheckedClients())
            {
                string notSentText = GetNotSentText(info);
                if (notSentText == null)
                    targets.Add(info);
                else
                    result.AppendLine(DescribeClient(info) + notSentText);
            }
            if (targets.Count == 0)
            {
                string question = GetText("NoClientToSend", "选中的终端都不在线,是否现在添加终端?");
                if (ShowMessage(owner, question, MessageBoxButtons.YesNo, MessageBoxIconType.Question) == DialogResult.Yes)
                {
                    RaiseClickToAddClient(owner ?? this);
                }
                return;
            }

            foreach (ClientStatusInfo info in targets)
            {
                OperateFailureCause cause;
                bool isSent = _playManager.SendPlayFile(info.ClientInfo.SystemInfo.MAC, fileName, out cause);
                result.AppendLine(DescribeClient(info) + (isSent ? GetText("SendSucceed", "已接收")
                    : GetText("SendFailed", "发送失败:")
                    + NetWorkResultConvert.GetNetWorkResultString(NetWorkResultConvert.GetNetWorkResult(cause))));
            }
            LastPublishResult = result.ToString();
            textBox_Result.Text = LastPublishResult;
            if (owner != this)
            {
                ShowMessage(owner, LastPublishResult, MessageBoxButtons.OK, MessageBoxIconType.Information);
            }
        }

        /// <summary>Shows or hides the offer to add a player with the players list.</summary>
        protected override void FillClientList()
        {
            base.FillClientList();
            if (linkLabel_AddClient != null)
            {
                linkLabel_AddClient.Visible = _clientDic.Count == 0;
            }
        }

        /// <summary>Rereads the playlists when the window is shown.</summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                RefreshPlayFileList();
            }
        }

        /// <summary>Rereads the playlists of the playlist folder.</summary>
        public void RefreshPlayFileList()
        {
            _playFiles.Clear();
            listBox_PlayList.Items.Clear();
            foreach (string file in PlayFilePathInfo.GetPlayListPathList(PlayFilePathInfo.GetPlayListSaveFolder(_playListDirectory)))
            {
                _playFiles.Add(file);
                listBox_PlayList.Items.Add(Path.GetFileNameWithoutExtension(file));
            }
        }

        private string SelectedPlayFile()
        {
            if (listBox_PlayList.SelectedIndex < 0)
            {
                ShowMessage(this, GetText("ChoosePlayFile", "请选择一个清单!"), MessageBoxButtons.OK, MessageBoxIconType.Warning);
                return null;
            }
            return _playFiles[listBox_PlayList.SelectedIndex];
        }

        private void PublishSelected()
        {
            string fileName = SelectedPlayFile();
            if (fileName != null)
            {
                PublishPlayFile(this, fileName);
            }
        }

        private void ExportSelected()
        {
            string fileName = SelectedPlayFile();
            if (fileName != null)
            {
                OffLineExportPlayFile(this, fileName);
            }
        }

        private void RaiseClickToAddClient(Form parent)
        {
            if (ClickToAddClientEvent != null)
            {
                ClickToAddClientEvent(this, new ClickToAddClientEventArgs(parent));
            }
        }
    }
}
