// Stand-in for the time helpers of the player SDK (Nova.Pluto.SDK) used by the players' clock
// correction: time sources, time zones (this machine's zones, by TimeZoneInfo id) and the network
// time, for which this machine's clock stands in.
using System;
using System.Collections.ObjectModel;

namespace Nova.Pluto.SDK
{
    /// <summary>
    /// Where the correct time comes from.
    /// </summary>
    public enum TimeSourceType
    {
        /// <summary>This computer's clock.</summary>
        Local = 0,
        /// <summary>Network time.</summary>
        Net = 1
    }

    /// <summary>
    /// A time zone, known by its id.
    /// </summary>
    [Serializable]
    public class PlutoTimeZoneInfo
    {
        /// <summary>Empty zone (for serialization).</summary>
        public PlutoTimeZoneInfo()
        {
        }

        internal PlutoTimeZoneInfo(TimeZoneInfo zone)
        {
            Id = zone.Id;
            _zone = zone;
        }

        /// <summary>Id of the zone (TimeZoneInfo.Id).</summary>
        public string Id { get; set; }

        internal TimeZoneInfo Zone
        {
            get { return _zone ?? (_zone = TimeZoneInfo.FindSystemTimeZoneById(Id)); }
        }

        [NonSerialized]
        private TimeZoneInfo _zone;
    }

    /// <summary>
    /// Turns a stored time zone name into a zone.
    /// </summary>
    public static class TimeAreaSerialze
    {
        /// <summary>
        /// The zone whose id is <paramref name="timeAreaName"/>; false when there is none.
        /// </summary>
        public static bool DeserializeSystemTimeZone(string timeAreaName, out PlutoTimeZoneInfo zoneInfo)
        {
            zoneInfo = null;
            foreach (TimeZoneInfo zone in WorldTimeZoneLoader.SystemTimeZones)
            {
                if (zone.Id == timeAreaName)
                {
                    zoneInfo = new PlutoTimeZoneInfo(zone);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Loads the world's time zones and converts times between them.
    /// </summary>
    public static class WorldTimeZoneLoader
    {
        /// <summary>This computer's time zone.</summary>
        public static PlutoTimeZoneInfo PCurSystemTimeZone
        {
            get
            {
                if (_curSystemTimeZone == null)
                {
                    GetCurrentTimeZone();
                }
                return _curSystemTimeZone;
            }
        }

        /// <summary>The zones loaded by LoadSystemTimeAreaInfo.</summary>
        internal static ReadOnlyCollection<TimeZoneInfo> SystemTimeZones
        {
            get
            {
                if (_systemTimeZones == null)
                {
                    LoadSystemTimeAreaInfo();
                }
                return _systemTimeZones;
            }
        }

        /// <summary>Loads the time zones known to this computer.</summary>
        public static void LoadSystemTimeAreaInfo()
        {
            _systemTimeZones = TimeZoneInfo.GetSystemTimeZones();
        }

        /// <summary>Reads this computer's current time zone.</summary>
        public static void GetCurrentTimeZone()
        {
            TimeZoneInfo.ClearCachedData();
            _curSystemTimeZone = new PlutoTimeZoneInfo(TimeZoneInfo.Local);
        }

        /// <summary>The time in <paramref name="zone"/> at the UTC time <paramref name="utcTime"/>.</summary>
        public static void GetSpecialZoneTime(PlutoTimeZoneInfo zone, DateTime utcTime, out DateTime zoneTime)
        {
            zoneTime = TimeZoneInfo.ConvertTimeFromUtc(utcTime, zone.Zone);
        }

        private static PlutoTimeZoneInfo _curSystemTimeZone;
        private static ReadOnlyCollection<TimeZoneInfo> _systemTimeZones;
    }

    /// <summary>
    /// Network time.
    /// </summary>
    public static class NetTimeConvertTicker
    {
        /// <summary>The current UTC time from the time source (this computer's clock).</summary>
        public static void GetCurZoneTimeFromNet(out DateTime utcTime)
        {
            utcTime = DateTime.UtcNow;
        }
    }
}
