using System.Windows.Forms;

namespace Nova.Pluto.PlutoManager.Control
{
    /// <summary>
    /// Base of PlutoManager's main window: a plain Windows Forms window.
    /// </summary>
    public class ModifyFontOffice2007Form : Form
    {
    }
}
