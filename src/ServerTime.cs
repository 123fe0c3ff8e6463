using System;
using System.Globalization;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// The server clock in unix seconds. SetTime takes the server's time; from then on it runs
    /// with the device clock, keeping the offset between the two.
    /// </summary>
    public static class ServerTime
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly TimeSpan JST_OFFSET = TimeSpan.FromHours(9);

        // Server time minus device time, in seconds.
        private static long offset = 0;

        public static int now
        {
            get { return (int)(DeviceUnixTime() + offset); }
        }

        public static void SetTime(int serverTime)
        {
            offset = serverTime - DeviceUnixTime();
        }

        public static DateTime ToUtcDateTime()
        {
            return ToUtcDateTime(now);
        }

        public static DateTime ToUtcDateTime(int unixTime)
        {
            return UNIX_EPOCH.AddSeconds(unixTime);
        }

        public static DateTime ToJstDateTime(int unixTime)
        {
            return DateTime.SpecifyKind(ToUtcDateTime(unixTime) + JST_OFFSET, DateTimeKind.Unspecified);
        }

        public static string ToJstString(int unixTime, string format)
        {
            return ToJstDateTime(unixTime).ToString(format);
        }

        /// <summary>A UTC date string (as the masters write them) as a UTC DateTime.</summary>
        public static DateTime UtcToUtcDateTime(string utc)
        {
            return ToUtcDateTime(UtcToUnixTime(utc));
        }

        /// <summary>A UTC date string as a JST DateTime.</summary>
        public static DateTime UtcToJstDateTime(string utc)
        {
            return ToJstDateTime(UtcToUnixTime(utc));
        }

        public static int UtcToUnixTime(string utc)
        {
            return UtcToUnixTime(Parse(utc, TimeSpan.Zero));
        }

        public static int UtcToUnixTime(DateTime utc)
        {
            return (int)(utc - UNIX_EPOCH).TotalSeconds;
        }

        public static int JstToUnixTime(string jst)
        {
            return UtcToUnixTime(Parse(jst, JST_OFFSET));
        }

        public static int JstToUnixTime(DateTime jst)
        {
            return UtcToUnixTime(jst - JST_OFFSET);
        }

        private static long DeviceUnixTime()
        {
            return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalSeconds;
        }

        // Parses a date string to UTC; a string without a zone is taken as wall-clock time at zoneOffset.
        private static DateTime Parse(string text, TimeSpan zoneOffset)
        {
            DateTime parsed = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            switch (parsed.Kind)
            {
                case DateTimeKind.Utc:
                    return parsed;
                case DateTimeKind.Local:
                    return parsed.ToUniversalTime();
                default:
                    return DateTime.SpecifyKind(parsed - zoneOffset, DateTimeKind.Utc);
            }
        }
    }
}
