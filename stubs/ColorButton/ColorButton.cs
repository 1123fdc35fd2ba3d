// Stand-in for the colour picker button library (ColorButton): the settings PlutoManager gives
// every colour picker. Written from PlutoManager's calls.
using System.Drawing;

namespace ColorButton
{
    /// <summary>Settings shared by every colour picker button.</summary>
    public static class ColorButton
    {
        /// <summary>Text of the picker's button that opens the full colour dialog.</summary>
        public static string MoreColors = "More...";

        /// <summary>The drop-down panel of colours.</summary>
        public static class ColorPanel
        {
            private static Color[] _defaultChooseColor = new Color[0];

            /// <summary>The colours the panel offers, in order.</summary>
            public static Color[] DefaultChooseColor
            {
                get { return (Color[])_defaultChooseColor.Clone(); }
            }

            /// <summary>Sets the colours the panel offers.</summary>
            public static void SetDefaultChooseColor(Color[] colors)
            {
                _defaultChooseColor = (Color[])colors.Clone();
            }
        }
    }
}
