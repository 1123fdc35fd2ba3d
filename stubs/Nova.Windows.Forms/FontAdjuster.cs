// Stand-in for the shared dialog library's font helper (FontAdjuster). Written from PlutoManager's
// calls.
using System.Drawing;
using System.Windows.Forms;

namespace Nova.Windows.Forms
{
    /// <summary>Gives a window and everything on it one font.</summary>
    public static class FontAdjuster
    {
        /// <summary>
        /// Sets the scale mode and the font of the control, of each child control and of the items
        /// of its tool strips and menus.
        /// </summary>
        public static void UpdateCtrlFont(System.Windows.Forms.Control control, Font font, AutoScaleMode scaleMode)
        {
            ContainerControl container = control as ContainerControl;
            if (container != null)
            {
                container.AutoScaleMode = scaleMode;
            }
            SetFont(control, font);
        }

        private static void SetFont(System.Windows.Forms.Control control, Font font)
        {
            control.Font = font;
            ToolStrip strip = control as ToolStrip;
            if (strip != null)
            {
                SetItemsFont(strip.Items, font);
            }
            foreach (System.Windows.Forms.Control child in control.Controls)
            {
                SetFont(child, font);
            }
        }

        private static void SetItemsFont(ToolStripItemCollection items, Font font)
        {
            foreach (ToolStripItem item in items)
            {
                item.Font = font;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                {
                    SetItemsFont(dropDown.DropDownItems, font);
                }
            }
        }
    }
}
