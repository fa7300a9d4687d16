/*
 * Runs each report data object as the report engine does, after Tracks has reset StaticMembers and
 * the test has set the flags the report reads. Most expected values follow from the legs of Truck,
 * which give two stops and two trips. A test that changes a flag or edits the track in place calls
 * GetALL again, and the second call sees the change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DraraLiaLib;
using ReportsStubs;
using Xunit;

namespace ReportsLibrary.Tests
{
    /// <summary>
    /// Each report job, through its data object as the report engine calls it.
    /// </summary>
    public class ReportTests : Tracks
    {
        private static double Km(string distance)
        {
            return Math.Round(double.Parse(distance, CultureInfo.InvariantCulture), 3);
        }

        [Fact]
        public void StopReportListsEachStopWithItsPlaceAndDuration()
        {
            Truck();

            List<StopData> rows = new StopDataObj().GetALL();

            // Only two rows come back: the still period that opens the track is not listed. The
            // first stop spans fixes 25 to 49, 24 x 30 s = 12 min, at 44.45 + 10 x 0.003 = 44.48.
            Assert.Equal(2, rows.Count);
            Assert.Equal(Local(T0 + 750, "d"), rows[0].Data);
            Assert.Equal(Local(T0 + 750, "HH:mm"), rows[0].Time);
            Assert.Equal("LAT:44.48 , LNG:26.1", rows[0].Location);
            Assert.Equal("00:12", rows[0].Duration);
            // Fixes 57 to 73, 16 x 30 s = 8 min, at 26.10 + 8 x 0.003 = 26.124.
            Assert.Equal("LAT:44.48 , LNG:26.124", rows[1].Location);
            Assert.Equal("00:08", rows[1].Duration);
        }

        [Fact]
        public void IdleReportLeavesOutStopsShorterThanIdleTime()
        {
            Truck();
            StaticMembers.IsIdle = true;
            // In minutes: the 12 min stop stays and the 8 min one is dropped.
            StaticMembers.IDLETime = 10;

            List<StopData> rows = new StopDataObj().GetALL();

            Assert.Single(rows);
            Assert.Equal("LAT:44.48 , LNG:26.1", rows[0].Location);
            Assert.Equal("00:12", rows[0].Duration);

            // GPS jitter of up to 0.00036 degrees does not split the stop.
            for (int i = 0; i < StaticMembers.PositionList.Count; i++)
                ((PositionData)StaticMembers.PositionList[i]).Lat += (i % 3 - 1) * 0.00018;
            // The offsets cycle through -0.00018, 0 and +0.00018 and were written into the shared
            // PositionList, so this call reads the jittered track.
            rows = new StopDataObj().GetALL();
            Assert.Single(rows);
            Assert.Equal("00:12", rows[0].Duration);
        }

        [Fact]
        public void HistoryModeReturnsThePreparedRows()
        {
            Truck();
            StaticMembers.IsHistroyNotStop = true;

            // Same, not Equal: the shared list itself comes back, not a copy.
            Assert.Same(StaticMembers.HistDataReport, new StopDataObj().GetALL());
        }

        [Fact]
        public void MapModeWaitsForEachStopsAddress()
        {
            Truck();
            StaticMembers.LATLNGforDinamicReports = false;
            StaticMembers.MapType = MapTYPE.GIS;
            // Start does nothing if the thread already runs; the thread reads the queue and table
            // from StaticMembers on each pass, so it serves the fresh ones made for this test.
            Geocoder.Start();
            // A stop name left over in the shared table, and another report's key.
            StaticMembers.IdReportHS[(StaticMembers.AddrCnt + 1).ToString()] = "old address";
            StaticMembers.IdReportHS["-1"] = "another report's";

            List<StopData> rows = new StopDataObj().GetALL();

            Assert.Equal(new[] { "near 44.4800 N, 26.1000 E", "near 44.4800 N, 26.1240 E" }, rows.ConvertAll(r => r.Location));
            // The report removes its own keys and leaves the other report's key in place.
            Assert.Equal("-1", Assert.Single(StaticMembers.IdReportHS.Keys));

            StaticMembers.IdReportHS[(StaticMembers.AddrCnt + 1).ToString()] = "old address";
            List<EndOfDayData> trips = new EndOfDayDataObj().GetALL();

            // Each trip's stop address is geocoded, and the totals row puts its label in
            // StopAddress.
            Assert.Equal(new[] { "near 44.4800 N, 26.1000 E", "near 44.4800 N, 26.1240 E", "Total distance:" }, trips.ConvertAll(r => r.StopAddress));
            Assert.Equal("near 44.4500 N, 26.1000 E", trips[0].StartAddress);
            Assert.Equal("-1", Assert.Single(StaticMembers.IdReportHS.Keys));
        }

        [Fact]
        public void EndOfDayReportHasATripRowForEachTripAndATotalsRow()
        {
            Truck();

            List<EndOfDayData> rows = new EndOfDayDataObj().GetALL();

            // Trip 1 runs from fix 15 to fix 25 and trip 2 from fix 49 to fix 57; the third row
            // holds the totals.
            Assert.Equal(3, rows.Count);
            Assert.Equal("1", rows[0].Trip);
            Assert.Equal(Local(T0 + 450, "MM/dd/yyyy HH:mm:ss"), rows[0].StartTime);
            Assert.Equal("LAT:44.45 , LNG:26.1", rows[0].StartAddress);
            Assert.Equal("LAT:44.48 , LNG:26.1", rows[0].StopAddress);
            // 0.03 degrees of latitude is 3.336 km; trip 2's 0.024 degrees of longitude at
            // latitude 44.48 is 1.904 km.
            Assert.Equal(3.336, Km(rows[0].Distance));
            Assert.Equal("2", rows[1].Trip);
            Assert.Equal("LAT:44.48 , LNG:26.124", rows[1].StopAddress);
            Assert.Equal(1.904, Km(rows[1].Distance));
            Assert.Equal("Total time:", rows[2].StartTime);
            // Moving time is 300 s + 240 s = 9 min, and the total distance is 3.336 + 1.904 =
            // 5.240 km.
            Assert.Equal("00:09:00", rows[2].StartAddress);
            Assert.Equal(5.240, Km(rows[2].Distance));

            StaticMembers.isInMile = true;
            // Miles divide the kilometres by about 1.609 and keep three decimals: 3.336 km gives
            // 2.073.
            Assert.Equal(new[] { "2.073", "1.183", "3.256" }, new EndOfDayDataObj().GetALL().ConvertAll(r => r.Distance));
        }

        [Fact]
        public void FleetReportHasARowForEachVehicle()
        {
            Truck();
            // This makes Van2 the reported vehicle, yet the fleet report walks FleetPosList in the
            // order the vehicles were added.
            Vehicle("Van2", T0, 44.42, 26.05, (6, 0, 0), (6, 0, 0.003), (10, 0, 0));

            List<FleetData> rows = new FleetDataObj().GetALL();

            Assert.Equal(new[] { "Truck1", "Van2" }, rows.ConvertAll(r => r.Name));
            Assert.Equal(new[] { "2", "1" }, rows.ConvertAll(r => r.Trips));
            Assert.Equal(5.240, Km(rows[0].Distance));
            // Van2 moves 0.018 degrees east at latitude 44.42 in one trip, which is 1.430 km.
            Assert.Equal(1.430, Km(rows[1].Distance));
            Assert.Equal(Local(T0 + 450, "MM/dd/yyyy HH:mm:ss"), rows[0].Start);
            Assert.Equal(Local(T0 + 1710, "MM/dd/yyyy HH:mm:ss"), rows[0].Stop);
        }

        [Fact]
        public void FleetReportInSmsModeListsTheSmsLocations()
        {
            Truck();
            StaticMembers.IsSMSLocationNotFleet = true;
            StaticMembers.SMSLocList.Add(new SMS_Location { Name = "Truck1", Data = "01/01/2026", Address = "Depot", Time = "08:10", Text_mess = "loading" });

            // The SMS list replaces the vehicle rows, so the Truck track adds none.
            FleetData row = Assert.Single(new FleetDataObj().GetALL());

            // Data maps to Start, Address to Stop, Time to Trips and Text_mess to Distance.
            Assert.Equal(new[] { "Truck1", "01/01/2026", "Depot", "08:10", "loading" }, new[] { row.Name, row.Start, row.Stop, row.Trips, row.Distance });
        }

        [Fact]
        public void SpeedingChartCountsEachSpeedBand()
        {
            foreach (string speed in new[] { "10", "25", "55", "65", "95" })
                StaticMembers.SpeedingList.Add(new SpeedData { Speed = speed, Time = "08:00" });
            StaticMembers.ReportType = rep_type.SV_SPD;

            List<ChartData> chart = new ChartDataObj().GetSpeedingChart();

            // 10 km/h lands in no listed band, and empty bands such as 70 to 90 are left out; 55
            // and 65 share one band.
            Assert.Equal(new[] { "Between 20 and 50 km/h", "Between 50 and 70 km/h", "Between 90 and 400 km/h" }, chart.ConvertAll(c => c.Name));
            Assert.Equal(new[] { 1, 2, 1 }, chart.ConvertAll(c => c.Count));
        }

        [Fact]
        public void IdleChartNeedsTwoDistinctTimes()
        {
            StaticMembers.ReportType = rep_type.SV_IDLE;
            StaticMembers.SpeedingList.Add(new SpeedData { Speed = "0", Time = "5 min" });
            StaticMembers.SpeedingList.Add(new SpeedData { Speed = "0", Time = "5 min" });
            // Two entries with one Time give no chart at all.
            Assert.Empty(new ChartDataObj().GetSpeedingChart());

            StaticMembers.SpeedingList.Add(new SpeedData { Speed = "0", Time = "10 min" });
            List<ChartData> chart = new ChartDataObj().GetSpeedingChart();

            Assert.Equal(new[] { "5 min", "10 min" }, chart.ConvertAll(c => c.Name));
            Assert.Equal(new[] { 2, 1 }, chart.ConvertAll(c => c.Count));
        }

        [Fact]
        public void AlarmChartGroupsHistoryRowsByTimeOrDuration()
        {
            StaticMembers.HistDataReport.Add(new StopData { Time = "Start", Duration = "10" });
            StaticMembers.HistDataReport.Add(new StopData { Time = "Stop", Duration = "45" });
            StaticMembers.HistDataReport.Add(new StopData { Time = "Stop", Duration = "50" });

            StaticMembers.ReportType = rep_type.START_STOP_IDLE;
            List<ChartData> chart = new ChartDataObj().GetAllAlarmChart();
            Assert.Equal(new[] { "Start", "Stop" }, chart.ConvertAll(c => c.Name));
            Assert.Equal(new[] { 1, 2 }, chart.ConvertAll(c => c.Count));

            StaticMembers.ReportType = rep_type.STOP;
            chart = new ChartDataObj().GetAllAlarmChart();
            // STOP buckets the numeric Duration instead: 10 goes into 0 to 40, and 45 and 50 into
            // 40 to 70.
            Assert.Equal(new[] { "Between 0 and 40 km/h", "Between 40 and 70 km/h" }, chart.ConvertAll(c => c.Name));
            Assert.Equal(new[] { 1, 2 }, chart.ConvertAll(c => c.Count));
        }

        [Fact]
        public void OnOffSpeedingAndLandmarkListsAreTheSharedLists()
        {
            // Each object hands back the shared list instance itself.
            Assert.Same(StaticMembers.ONOFFList, new ONOFFDataObj().GetALL());
            Assert.Same(StaticMembers.SpeedingList, new SpeedDataObj().GetALL());
            Assert.Same(StaticMembers.LandList, new LandDataObj().GetALL());
        }
    }
}
