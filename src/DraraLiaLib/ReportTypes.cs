using System.Collections;

namespace DraraLiaLib
{
    /// <summary>
    /// State of a GPS fix or of a Stops entry. A Stops entry holds CAR_STOP for a stop and
    /// CAR_START for a move, so stop and move name those same values.
    /// </summary>
    public enum car_state_e
    {
        CAR_MOVE,
        CAR_START,
        CAR_STOP,
        stop = CAR_STOP,
        move = CAR_START
    }

    public enum MapTYPE { MapQuest, GIS }

    public enum rep_type { SV_SPD, SV_IDLE, START_STOP_IDLE, STOP }

    /// <summary>
    /// One GPS fix; TimeGMT is in Unix seconds.
    /// </summary>
    public class PositionData
    {
        public double Lat;
        public double Lng;
        public string Address;
        public int TimeGMT;
        public car_state_e Type;
        public double Speed;

        public PositionData(double Lat, double Lng, string Address, int TimeGMT, car_state_e Type, double Speed)
        {
            this.Lat = Lat;
            this.Lng = Lng;
            this.Address = Address;
            this.TimeGMT = TimeGMT;
            this.Type = Type;
            this.Speed = Speed;
        }
    }

    /// <summary>
    /// A stop or a move found in a track; start and stop are Unix seconds.
    /// </summary>
    public class Stops
    {
        public string name;
        public int start;
        public int stop;
        public double lat;
        public double lng;
        public car_state_e type;
    }

    public class VehicleForReports
    {
        // Seconds between two GPS fixes.
        public int gps_interval;
    }

    /// <summary>
    /// An address lookup queued by a report: the stop's number and position.
    /// </summary>
    public class AddrAndID
    {
        public int id;
        public double lat;
        public double lng;

        public AddrAndID(int id, double lat, double lng)
        {
            this.id = id;
            this.lat = lat;
            this.lng = lng;
        }
    }

    public class FleetIdandPos
    {
        public string Name;
        // PositionData of this vehicle.
        public ArrayList Position = new ArrayList();
    }

    public class SMS_Location
    {
        public string Name;
        public string Data;
        public string Address;
        public string Time;
        public string Text_mess;
    }

    // Report rows: the report engine binds their properties by name.
    public class StopData
    {
        public string Data { get; set; }
        public string Time { get; set; }
        public string Location { get; set; }
        public string Duration { get; set; }
    }

    public class EndOfDayData
    {
        public string Trip { get; set; }
        public string StartTime { get; set; }
        public string StartAddress { get; set; }
        public string StopTime { get; set; }
        public string StopAddress { get; set; }
        public string Distance { get; set; }
    }

    public class FleetData
    {
        public string Name { get; set; }
        public string Distance { get; set; }
        public string Trips { get; set; }
        public string Start { get; set; }
        public string Stop { get; set; }
    }

    public class SpeedData
    {
        public string Speed { get; set; }
        public string Time { get; set; }
    }

    public class ChartData
    {
        public string Name { get; set; }
        public int Count { get; set; }

        public ChartData(string Name, int Count)
        {
            this.Name = Name;
            this.Count = Count;
        }
    }

    public class ONOFFData
    {
    }

    public class LandData
    {
    }
}
