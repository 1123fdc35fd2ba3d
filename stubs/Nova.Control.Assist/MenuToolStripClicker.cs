// Stand-in for the control library's tool strip helper (MenuToolStripClicker). Written from
// PlutoManager's calls.
using System;
using System.Windows.Forms;

namespace Nova.Control.Assist
{
    /// <summary>
    /// Makes the first click on a window's tool strips count: when the mouse comes onto a strip
    /// of the window while another window is active, the window is activated, so the click goes
    /// to the button instead of only activating the window.
    /// </summary>
    public class MenuToolStripClicker
    {
        private readonly Form _owner;

        /// <summary>Helper for the tool strips of <paramref name="owner"/>.</summary>
        public MenuToolStripClicker(Form owner)
        {
            _owner = owner;
        }

        /// <summary>Watches one tool strip of the window.</summary>
        public void AddToolStrip(ToolStrip toolStrip)
        {
            toolStrip.MouseEnter += OnToolStripMouseEnter;
        }

        private void OnToolStripMouseEnter(object sender, EventArgs e)
        {
            // A window disabled by a modal dialog cannot focus and is left alone.
            if (Form.ActiveForm != _owner && _owner.CanFocus)
            {
                _owner.Activate();
            }
        }
    }
}
