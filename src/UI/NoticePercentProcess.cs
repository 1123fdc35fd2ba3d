using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Shows and hides the progress notice over a window, from any thread.
    /// </summary>
    public static class NoticePercentProcess
    {
        private static readonly Dictionary<Form, Frm_Processing> _notices = new Dictionary<Form, Frm_Processing>();

        /// <summary>
        /// Shows (show true) the notice with text over owner, or updates its text, or hides it
        /// (show false). Runs on owner's thread; does nothing for a missing or closed owner.
        /// </summary>
        public static void ProcessFormEnable(Form owner, bool show, string text)
        {
            if (owner == null || owner.IsDisposed || !owner.IsHandleCreated)
            {
                return;
            }
            if (owner.InvokeRequired)
            {
                try
                {
                    owner.Invoke(new System.Action<Form, bool, string>(ProcessFormEnable), owner, show, text);
                }
                catch (System.ObjectDisposedException)
                {
                }
                catch (System.InvalidOperationException)
                {
                    // The owner's handle went away while the call waited.
                }
                return;
            }

            Frm_Processing notice;
            _notices.TryGetValue(owner, out notice);
            if (!show)
            {
                if (notice != null)
                {
                    _notices.Remove(owner);
                    notice.Close();
                    notice.Dispose();
                }
                return;
            }
            if (notice == null || notice.IsDisposed)
            {
                notice = new Frm_Processing();
                _notices[owner] = notice;
                notice.NoticeText = text;
                notice.Show(owner);
                notice.Location = new Point(owner.Left + (owner.Width - notice.Width) / 2,
                    owner.Top + (owner.Height - notice.Height) / 2);
            }
            notice.NoticeText = text;
        }
    }

    /// <summary>
    /// The progress notice: a small window with a text and a running bar.
    /// </summary>
    public class Frm_Processing : Form
    {
        private readonly Label _label;

        /// <summary>Font of every notice.</summary>
        public static Font CurFont { get; set; }

        /// <summary>Creates the notice.</summary>
        public Frm_Processing()
        {
            Name = "Frm_Processing";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(360, 70);
            if (CurFont != null)
            {
                Font = CurFont;
            }
            _label = new Label { Name = "label_Info", Location = new Point(10, 10), Size = new Size(340, 22) };
            ProgressBar bar = new ProgressBar
            {
                Name = "progressBar_Process",
                Style = ProgressBarStyle.Marquee,
                Location = new Point(10, 38),
                Size = new Size(340, 18)
            };
            Controls.Add(_label);
            Controls.Add(bar);
        }

        /// <summary>The text shown.</summary>
        public string NoticeText
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }
    }
}
