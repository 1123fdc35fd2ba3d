// Stand-in for the control library's double-buffered containers (DoubleBufferPanel,
// DoubleBufferTableLayoutPanel). Written from PlutoManager's designer code.
using System.Windows.Forms;

namespace Nova.Control.DoubleBufferControl
{
    /// <summary>A panel that paints through a back buffer, so resizing does not flicker.</summary>
    public class DoubleBufferPanel : Panel
    {
        /// <summary>Turns double buffering on.</summary>
        public DoubleBufferPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }
    }

    /// <summary>A table layout panel that paints through a back buffer.</summary>
    public class DoubleBufferTableLayoutPanel : TableLayoutPanel
    {
        /// <summary>Turns double buffering on.</summary>
        public DoubleBufferTableLayoutPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }
    }
}
