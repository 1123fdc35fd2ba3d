// Stand-in for the playlist editor library's shared settings (UseEffectCollection, UC_PlayProgram,
// DisplayForm, FileMediaCreator) and its start-up registration (RegisteCOMAndDecoder). Written
// from PlutoManager's calls.
using System.Collections.Generic;
using Nova.Picture;

namespace Nova.Studio.UI
{
    /// <summary>The effects the editors offer, and their shown names (same order).</summary>
    public static class UseEffectCollection
    {
        /// <summary>The effects offered.</summary>
        public static List<EffectName> UsedEffect = new List<EffectName>();

        /// <summary>The shown name of each offered effect.</summary>
        public static List<string> UsedEffectName = new List<string>();
    }

    /// <summary>Limits of the program editor control.</summary>
    public static class UC_PlayProgram
    {
        /// <summary>Most characters of a text item.</summary>
        public static int MAC_CHAR_COUNT = 700;
        /// <summary>Largest font size.</summary>
        public static int MAX_FONT_SIZE = 128;
        /// <summary>Widest picture, in pixels.</summary>
        public static int MAX_PICTURE_WIDTH = 1920;
        /// <summary>Highest picture, in pixels.</summary>
        public static int MAX_PICTURE_HEIGHT = 1080;
        /// <summary>Narrowest media window, in pixels.</summary>
        public static int MIN_WINDOW_WIDTH = 16;
        /// <summary>Lowest media window, in pixels.</summary>
        public static int MIN_WINDOW_HEIGHT = 16;
    }

    /// <summary>Limits of the screen preview window.</summary>
    public static class DisplayForm
    {
        /// <summary>Narrowest media window, in pixels.</summary>
        public static int MIN_WINDOW_WIDTH = 16;
        /// <summary>Lowest media window, in pixels.</summary>
        public static int MIN_WINDOW_HEIGHT = 16;
        /// <summary>Narrowest screen, in pixels.</summary>
        public static int MIN_SCREEN_WIDTH = 32;
        /// <summary>Lowest screen, in pixels.</summary>
        public static int MIN_SCREEN_HEIGHT = 32;
    }

    /// <summary>Settings for media items added to a program.</summary>
    public static class FileMediaCreator
    {
        /// <summary>Play time of a new item, in seconds.</summary>
        public static int EFFECT_DEFAULT_TIME = 10;
        /// <summary>Open-file filter of video files.</summary>
        public static string VideoFileFilter = "";
    }

    /// <summary>Registers the media decoders and COM parts the editors play with.</summary>
    public static class RegisteCOMAndDecoder
    {
        /// <summary>Registers them; this machine has no COM or decoders to register, so nothing is done.</summary>
        public static void RegisteDecoderAndCOM()
        {
        }
    }
}
