// Stand-in for the control library's clock controls' shared display settings (DigAngClock,
// CountDownTimer, SeperateCharType). Written from PlutoManager's calls.
namespace Nova.Control.Clock
{
    /// <summary>The character between the parts of a date.</summary>
    public enum SeperateCharType
    {
        /// <summary>2024.03.07</summary>
        Dot = 0,
        /// <summary>2024:03:07</summary>
        Colon = 2
    }

    /// <summary>Display settings shared by every digital/analog clock.</summary>
    public static class DigAngClock
    {
        /// <summary>Names of the morning and the afternoon.</summary>
        public static string[] HalfDay = { "AM", "PM" };

        /// <summary>Names of the days of the week, Sunday first.</summary>
        public static string[] StrDayOfWeek = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

        /// <summary>The character between the parts of a date.</summary>
        public static SeperateCharType GSeperateChar = SeperateCharType.Dot;

        /// <summary>Whether a month or hour below 10 is shown with a leading zero.</summary>
        public static bool IsShowMonthHourFirstZero = true;
    }

    /// <summary>Display settings shared by every countdown.</summary>
    public static class CountDownTimer
    {
        /// <summary>Unit names for one: day, hour, minute, second.</summary>
        public static string[] CountDownUnit = { "Day", "Hour", "Minute", "Second" };

        /// <summary>Unit names for more than one: days, hours, minutes, seconds.</summary>
        public static string[] ComplexCountDownUnit = { "Days", "Hours", "Minutes", "Seconds" };
    }
}
