using System.Drawing;
using System.Windows.Forms;
using Nova.Pluto.PlutoManager.Common;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Shows the compatibility text it is given.
    /// </summary>
    public class Frm_SWCompatibility : Frm_DialogBase
    {
        /// <summary>Creates the window for the given kind of view and text.</summary>
        public Frm_SWCompatibility(ViewCompatibilityType viewType, string info)
            : base("Frm_SWCompatibility", "兼容性")
        {
            AddRow(null, null, new TextBox
            {
                Name = "textBox_Info", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical,
                Size = new Size(376, 120), Text = info ?? ""
            });
            AcceptButton = AddButtons("button_OK", "确定", null);
        }
    }
}
