// Stand-in for the playlist library's common play settings (PlutoPlayCommonInfo) and its colour
// text form (PlutoSerializeColor). Written from PlutoManager's calls.
using System.Drawing;
using System.Globalization;
using Nova.Xml.Serialization;

namespace Nova.Pluto.Files
{
    /// <summary>Limits and filters that the players put on playlists.</summary>
    public static class PlutoPlayCommonInfo
    {
        /// <summary>Open-file filter of the video files a player plays.</summary>
        public static string VideoFileFilter
        {
            get { return "Video files|*.avi;*.mp4;*.wmv;*.mpg;*.mpeg;*.mov;*.mkv;*.flv;*.rm;*.rmvb;*.vob;*.ts"; }
        }

        /// <summary>Smallest media window of a program.</summary>
        public static Size MediaWindowMinSize
        {
            get { return new Size(16, 16); }
        }

        /// <summary>Smallest player screen.</summary>
        public static Size ScreenMinSize
        {
            get { return new Size(32, 32); }
        }
    }

    /// <summary>The players' colour text form: "A,R,G,B" in decimal.</summary>
    public class PlutoSerializeColor : IColorSerializer
    {
        /// <summary>The text form of a colour.</summary>
        public string ToText(Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", color.A, color.R, color.G, color.B);
        }

        /// <summary>The colour of a text form.</summary>
        public Color FromText(string text)
        {
            string[] parts = text.Split(',');
            return Color.FromArgb(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture),
                                  int.Parse(parts[2], CultureInfo.InvariantCulture), int.Parse(parts[3], CultureInfo.InvariantCulture));
        }
    }
}
