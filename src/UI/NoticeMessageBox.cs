using System.Windows.Forms;
using Nova.Pluto.SDK;
using Nova.Windows.Forms;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Messages and progress texts of player operations, usable from any thread.
    /// </summary>
    public static class NoticeMessageBox
    {
        /// <summary>
        /// Shows a top-most message over owner (on owner's thread, which the message box takes care of).
        /// </summary>
        public static void ShowMessageBox(Form owner, string msg, string title, MessageBoxButtons buttons,
            MessageBoxIconType icon)
        {
            CustomMessageBox.ShowTopMostCustomMessageBox(owner, msg, title, buttons, icon);
        }

        /// <summary>
        /// The progress text for the player at index of count, e.g. "Restarting... 2/5  (IP: 127.0.0.21)".
        /// </summary>
        public static string GetClientOperatePercentInfo(string text, int index, int count, PlutoSystemInfo systemInfo)
        {
            string info = text + (index + 1) + "/" + count;
            if (systemInfo != null)
            {
                info += "  (IP: " + systemInfo.IP + ")";
            }
            return info;
        }
    }
}
