// Stand-in for the sign playlist editor control's shared limits (UC_PlayList). Written from
// PlutoManager's calls.
namespace Nova.Sign.UI
{
    /// <summary>Limits of the sign playlist editor control.</summary>
    public static class UC_PlayList
    {
        /// <summary>Largest font size.</summary>
        public static int MAX_FONT_SIZE = 128;
        /// <summary>Widest picture, in pixels.</summary>
        public static int MAX_PICTURE_WIDTH = 1920;
        /// <summary>Highest picture, in pixels.</summary>
        public static int MAX_PICTURE_HEIGHT = 1080;
        /// <summary>Whether a new item's background is transparent.</summary>
        public static bool IsDefaultTransparentBackClr;
    }
}
