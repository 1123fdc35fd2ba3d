// Stand-in for the playlist library's shared effect lists (UseEffectCollection). Written from
// PlutoManager's calls.
using System.Collections.Generic;
using Nova.Picture;

namespace Nova.Studio.Common
{
    /// <summary>The effects that playlists may use, and their shown names (same order).</summary>
    public static class UseEffectCollection
    {
        /// <summary>The effects offered.</summary>
        public static List<EffectName> UsedEffect = new List<EffectName>();

        /// <summary>The shown name of each offered effect.</summary>
        public static List<string> UsedEffectName = new List<string>();
    }
}
