/*
 * Reads a CSV GPS track into StaticMembers, grouping fixes by vehicle and making the first vehicle
 * seen the reported one. It then sets the report's options from the command line, asks the chosen
 * data object for its rows and prints them. StaticMembers must be filled before GetALL, because
 * GetALL reads it. The stops and idle reports both go through StopDataObj and differ only in
 * IsIdle.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using DraraLiaLib;
using ReportsLibrary;
using ReportsStubs;

namespace ReportsExample
{
    /// <summary>
    /// Plays the dispatch program's part: fills StaticMembers from a CSV track
    /// (vehicle,lat,lng,time,speed), then calls the report's data object as the report engine
    /// does and prints one line a row.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string[] reports = { "stops", "idle", "endofday", "fleet" };
            // Exit code 1 covers too few arguments, an unknown report name and a file that does
            // not exist.
            if (args.Length < 2 || !reports.Contains(args[0]) || !File.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- stops|idle|endofday|fleet FILE [--miles] [--12h] [--gis]");
                return 1;
            }

            foreach (string line in File.ReadLines(args[1]))
            {
                string[] f = line.Split(',');
                if (f.Length < 5)
                    continue;
                // Looking the vehicle up on every line keeps each vehicle's fixes in file order
                // even when vehicles interleave; its first line also registers a 30 s GPS interval
                // for it.
                FleetIdandPos vehicle = StaticMembers.FleetPosList.Find(v => v.Name == f[0]);
                if (vehicle == null)
                {
                    vehicle = new FleetIdandPos { Name = f[0] };
                    StaticMembers.FleetPosList.Add(vehicle);
                    StaticMembers.vehicleHT[f[0]] = new VehicleForReports { gps_interval = 30 };
                }
                // Invariant parsing lets a '.' decimal work under any locale; each fix starts as
                // CAR_MOVE with no address.
                vehicle.Position.Add(new PositionData(double.Parse(f[1], CultureInfo.InvariantCulture), double.Parse(f[2], CultureInfo.InvariantCulture), "", int.Parse(f[3]), car_state_e.CAR_MOVE, double.Parse(f[4], CultureInfo.InvariantCulture)));
            }
            if (StaticMembers.FleetPosList.Count > 0)
            {
                StaticMembers.NameReport = StaticMembers.FleetPosList[0].Name;
                StaticMembers.PositionList = StaticMembers.FleetPosList[0].Position;
            }

            // 30 x 0.00001 gives zones of 0.0003 degrees.
            StaticMembers.Delta1 = 30;
            StaticMembers.Delta2 = 30;
            StaticMembers.IsIdle = args[0] == "idle";
            StaticMembers.IDLETime = 5;
            StaticMembers.isInMile = args.Contains("--miles");
            StaticMembers.is24hours = !args.Contains("--12h");
            StaticMembers.LATLNGforDinamicReports = !args.Contains("--gis");
            if (args.Contains("--gis"))
            {
                StaticMembers.MapType = MapTYPE.GIS;
                // Started before the report runs so that the lookups the report queues get
                // answered.
                Geocoder.Start();
            }

            IEnumerable rows;
            if (args[0] == "endofday")
                rows = new EndOfDayDataObj().GetALL();
            else if (args[0] == "fleet")
                rows = new FleetDataObj().GetALL();
            else
                rows = new StopDataObj().GetALL();

            foreach (object row in rows)
                Console.WriteLine(string.Join(" | ", row.GetType().GetProperties().Select(p => p.GetValue(row))));
            return 0;
        }
    }
}
