using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using DraraLiaLib;
using Xunit;

// The report objects share StaticMembers, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportsLibrary.Tests
{
    /// <summary>
    /// Resets StaticMembers as the dispatch program fills it, and builds GPS tracks.
    /// </summary>
    public abstract class Tracks
    {
        public const int T0 = 1767254400;

        protected Tracks()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            StaticMembers.Delta1 = 30;
            StaticMembers.Delta2 = 30;
            StaticMembers.IDLETime = 5;
            StaticMembers.vehicleHT = new Hashtable();
            StaticMembers.PositionList = new ArrayList();
            StaticMembers.FleetPosList = new List<FleetIdandPos>();
            StaticMembers.SMSLocList = new List<SMS_Location>();
            StaticMembers.SpeedingList = new List<SpeedData>();
            StaticMembers.HistDataReport = new List<StopData>();
            StaticMembers.IsHistroyNotStop = false;
            StaticMembers.IsIdle = false;
            StaticMembers.StartStop = false;
            StaticMembers.LATLNGforDinamicReports = true;
            StaticMembers.is24hours = true;
            StaticMembers.isInMile = false;
            StaticMembers.IsSMSLocationNotFleet = false;
            StaticMembers.MapType = MapTYPE.MapQuest;
            StaticMembers.AddrGISQueue = new ConcurrentQueue<AddrAndID>();
            StaticMembers.IdReportHS = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// Registers a vehicle with a 30 s GPS interval and makes it the reported one. Each leg
        /// gives fixes 30 s apart, each moved by (dlat, dlng) from the one before; a leg that moves
        /// has speed 40, a still one 0.
        /// </summary>
        protected static ArrayList Vehicle(string name, int time, double lat, double lng, params (int fixes, double dlat, double dlng)[] legs)
        {
            ArrayList track = new ArrayList();
            foreach (var leg in legs)
                for (int i = 0; i < leg.fixes; i++, time += 30)
                {
                    lat += leg.dlat;
                    lng += leg.dlng;
                    track.Add(new PositionData(lat, lng, "", time, car_state_e.CAR_MOVE, leg.dlat == 0 && leg.dlng == 0 ? 0 : 40));
                }
            StaticMembers.vehicleHT[name] = new VehicleForReports { gps_interval = 30 };
            StaticMembers.NameReport = name;
            StaticMembers.PositionList = track;
            StaticMembers.FleetPosList.Add(new FleetIdandPos { Name = name, Position = track });
            return track;
        }

        /// <summary>
        /// Still 8 min, 5 min north to the first stop (12 min), 4 min east to the last (8 min).
        /// </summary>
        protected static ArrayList Truck()
        {
            return Vehicle("Truck1", T0, 44.45, 26.10, (16, 0, 0), (10, 0.003, 0), (24, 0, 0), (8, 0, 0.003), (16, 0, 0));
        }

        protected static string Local(int seconds, string format)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime.ToString(format);
        }
    }
}
