using System;

namespace DraraLiaLib
{
    public class ConvertDT
    {
        /// <summary>
        /// The local date and time of a Unix time in seconds.
        /// </summary>
        public DateTime GetDTLocalFromSeconds(int seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }

        /// <summary>
        /// The local time of day of a Unix time, "HH:mm", or "hh:mm tt" when twelveHour is set.
        /// </summary>
        public string TimeOfDayHHMMLocal(int seconds, bool twelveHour)
        {
            return GetDTLocalFromSeconds(seconds).ToString(twelveHour ? "hh:mm tt" : "HH:mm");
        }
    }

    /// <summary>
    /// Great-circle distance between two points, in kilometres.
    /// </summary>
    public class DistanceCalc
    {
        private const double EarthRadiusKm = 6371.0;
        private double lat1, lng1, lat2, lng2;

        public DistanceCalc(double lat1, double lng1, double lat2, double lng2)
        {
            this.lat1 = lat1;
            this.lng1 = lng1;
            this.lat2 = lat2;
            this.lng2 = lng2;
        }

        public double GetDistance()
        {
            double dLat = ToRadians(lat2 - lat1);
            double dLng = ToRadians(lng2 - lng1);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }

    public static class SM
    {
        /// <summary>
        /// Writes a log line to standard error, so that standard output stays the report.
        /// </summary>
        public static void Debug(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
