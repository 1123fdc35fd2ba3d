// Stand-in for the weather library's city code table (CityWeatherCodeLoader). Written from
// PlutoManager's calls. Data file: XML whose elements carry "name" and "code" attributes, e.g.
// <City name="Beijing" code="101010100" />; a missing file leaves the table empty.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Nova.Weather
{
    /// <summary>The weather code of each city, used by the weather items of playlists.</summary>
    public static class CityWeatherCodeLoader
    {
        private static readonly Dictionary<string, string> CityCodes = new Dictionary<string, string>();

        /// <summary>Loads the city codes from the data file.</summary>
        public static void Initialize(string dataFile)
        {
            CityCodes.Clear();
            if (!File.Exists(dataFile))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(dataFile);
            foreach (XmlElement city in doc.SelectNodes("//*[@name and @code]"))
            {
                CityCodes[city.GetAttribute("name")] = city.GetAttribute("code");
            }
        }
    }
}
