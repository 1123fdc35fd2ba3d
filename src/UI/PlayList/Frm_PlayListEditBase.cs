using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Nova.Pluto.Files;
using Nova.Windows.Forms;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Common part of the playlist editors: the playlist name, saving into the playlist folder,
    /// send and export, the window rectangle (reopens where it was left, reports moves and
    /// resizes) and the question about unsaved changes on close.
    /// </summary>
    public abstract class Frm_PlayListEditBase : Frm_PlayListBase
    {
        /// <summary>The largest screen a playlist is made for.</summary>
        public static Size ScreenMaxSize;

        /// <summary>Raised with the saved playlist file to send to the players.</summary>
        public event EventHandler<SendPlayFileEventArgs> SendPlayFileEvent;
        /// <summary>Raised with the saved playlist file to export.</summary>
        public event EventHandler<ExportPlayFileEventArgs> ExportPlayFileEvent;

        /// <summary>Whether the last Close really closed the window (false when the user kept it open).</summary>
        public bool IsCanCloseFrm { get; private set; }

        /// <summary>The playlist name (its file name in the playlist folder).</summary>
        protected TextBox textBox_Name;
        /// <summary>The row of buttons at the bottom.</summary>
        protected FlowLayoutPanel flowPanel_Button;
        /// <summary>Whether the playlist changed since it was saved.</summary>
        protected bool _isModified;

        private string _playListDirectory;
        private Rectangle _lastRect;
        private bool _isTrackingRect;

        /// <summary>
        /// Builds the common controls; content is the editing area of the derived window.
        /// </summary>
        protected Frm_PlayListEditBase(string playListDirectory, Rectangle lastRect, System.Windows.Forms.Control content) : base(false)
        {
            _playListDirectory = playListDirectory;
            _lastRect = lastRect;
            IsCanCloseFrm = true;
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.Manual;

            textBox_Name = new TextBox { Name = "textBox_Name", Text = "PlayList", Width = 300 };
            textBox_Name.TextChanged += (s, e) => _isModified = true;
            FlowLayoutPanel topPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            topPanel.Controls.Add(new Label { Name = "label_Name", Text = "名称:", AutoSize = true, Margin = new Padding(3, 8, 0, 0) });
            topPanel.Controls.Add(textBox_Name);

            flowPanel_Button = new FlowLayoutPanel { Name = "flowPanel_Button", Dock = DockStyle.Bottom, Height = 36 };
            flowPanel_Button.Controls.Add(MakeButton("button_Save", "保存", (s, e) => SavePlayList()));
            flowPanel_Button.Controls.Add(MakeButton("button_Send", "发送", (s, e) => SendPlayList()));
            flowPanel_Button.Controls.Add(MakeButton("button_Export", "导出", (s, e) => ExportPlayList()));

            content.Dock = DockStyle.Fill;
            Controls.AddRange(new System.Windows.Forms.Control[] { content, listView_Client, flowPanel_Button, topPanel });
        }

        /// <summary>The playlist content to save.</summary>
        protected abstract PlayFileInfo MakePlayFileInfo();

        /// <summary>Raises the derived window's rectangle event.</summary>
        protected abstract void OnScreenRectChanged(PlayFileScreenRectChangedEventArgs e);

        /// <summary>
        /// Saves the playlist into the playlist folder under its name; returns the file, or null
        /// (with a message) when it has no name or cannot be written.
        /// </summary>
        public string SavePlayList()
        {
            string name = textBox_Name.Text.Trim();
            if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                ShowMessage(null, GetText("InvalidName", "请输入有效的清单名称!"), MessageBoxButtons.OK, MessageBoxIconType.Warning);
                return null;
            }
            string fileName = Path.Combine(PlayFilePathInfo.GetPlayListSaveFolder(_playListDirectory), name + PlayFilePathInfo.PlayListExtension);
            string errorMsg = "";
            if (!PlayFileOperate.SavePlayFile(fileName, MakePlayFileInfo(), ref errorMsg))
            {
                ShowMessage(null, GetText("SaveFailed", "保存清单失败:") + errorMsg, MessageBoxButtons.OK, MessageBoxIconType.Error);
                return null;
            }
            _isModified = false;
            return fileName;
        }

        /// <summary>Saves the playlist, then raises SendPlayFileEvent with its file.</summary>
        public void SendPlayList()
        {
            string fileName = SavePlayList();
            if (fileName != null && SendPlayFileEvent != null)
            {
                SendPlayFileEvent(this, new SendPlayFileEventArgs(fileName));
            }
        }

        /// <summary>Saves the playlist, then raises ExportPlayFileEvent with its file.</summary>
        public void ExportPlayList()
        {
            string fileName = SavePlayList();
            if (fileName != null && ExportPlayFileEvent != null)
            {
                ExportPlayFileEvent(this, new ExportPlayFileEventArgs(fileName));
            }
        }

        /// <summary>On first show, moves the window back to where it was left.</summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && !_isTrackingRect && IsHandleCreated)
            {
                // Queued, so it runs after the main window has placed the new window.
                BeginInvoke((MethodInvoker)delegate
                {
                    if (_lastRect.Width > 0 && _lastRect.Height > 0)
                    {
                        Bounds = _lastRect;
                    }
                    _isTrackingRect = true;
                });
            }
        }

        /// <summary>Reports a move.</summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            ReportRect();
        }

        /// <summary>Reports a resize.</summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ReportRect();
        }

        private void ReportRect()
        {
            if (_isTrackingRect && WindowState == FormWindowState.Normal && Bounds != _lastRect)
            {
                _lastRect = Bounds;
                OnScreenRectChanged(new PlayFileScreenRectChangedEventArgs(_lastRect));
            }
        }

        /// <summary>With unsaved changes, asks whether to save; Cancel keeps the window open.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_isModified)
            {
                DialogResult answer = ShowMessage(null, GetText("SaveChanges", "清单已修改,是否保存?"),
                    MessageBoxButtons.YesNoCancel, MessageBoxIconType.Question);
                e.Cancel = answer == DialogResult.Cancel || (answer == DialogResult.Yes && SavePlayList() == null);
                if (answer == DialogResult.No)
                {
                    _isModified = false;
                }
            }
            IsCanCloseFrm = !e.Cancel;
            base.OnFormClosing(e);
        }
    }
}
