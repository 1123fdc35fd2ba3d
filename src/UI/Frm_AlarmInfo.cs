using System.Drawing;

namespace Nova.Pluto.PlutoManager.UI
{
    /// <summary>
    /// Settings shared by the alarm notices: their language file and font.
    /// </summary>
    public static class Frm_AlarmInfo
    {
        /// <summary>The language file of the notices.</summary>
        public static string LangFileName { get; set; }

        /// <summary>The font of the notices.</summary>
        public static Font CurFont { get; set; }
    }
}
