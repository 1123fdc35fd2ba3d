// Stand-in for the player library's shared playing settings (MediaItemPlayer). Written from
// PlutoManager's calls.
using System.Collections.Generic;
using Nova.Picture;

namespace Nova.Players
{
    /// <summary>Settings shared by every media item player.</summary>
    public static class MediaItemPlayer
    {
        /// <summary>One speed of scrolling ("merry-go-round") text: a step in pixels every interval.</summary>
        public class MerryGoRoundSpeedLever
        {
            /// <summary>A speed of <paramref name="step"/> pixels every <paramref name="interval"/> milliseconds.</summary>
            public MerryGoRoundSpeedLever(int step, int interval)
            {
                Step = step;
                Interval = interval;
            }

            /// <summary>Pixels moved per step.</summary>
            public int Step { get; private set; }

            /// <summary>Milliseconds between steps.</summary>
            public int Interval { get; private set; }
        }

        /// <summary>The speeds of scrolling text; the index is the speed level.</summary>
        public static MerryGoRoundSpeedLever[] MerryGoRoundSpeedLevelArray = new MerryGoRoundSpeedLever[0];

        /// <summary>The effects that a "random effect" picks from.</summary>
        public static List<EffectName> RandomEffectSelectList = new List<EffectName>();

        /// <summary>Whether temperatures are shown in Fahrenheit (else Celsius).</summary>
        public static bool IsFahrenheitTemperature;
    }
}
