/*
 * Checks the rules CalcStops applies: Zones loads a track with get_position, marks each fix with
 * calculate_zone, and the tests read each fix's Type back. With the 30 s interval that Tracks
 * registers, 4.1 intervals is 123 s. That is the bound both for a pause to become a stop and for a
 * time gap to split the track.
 */
using System.Collections;
using DraraLiaLib;
using Xunit;

namespace ReportsLibrary.Tests
{
    /// <summary>
    /// The rules the reports rest on: when a pause is a stop, when a gap starts a new segment,
    /// the time format and the distance.
    /// </summary>
    public class CalcStopsTests : Tracks
    {
        private static CalcStops Zones(ArrayList track)
        {
            CalcStops calc = new CalcStops(true);
            calc.get_position(track);
            calc.calculate_zone();
            return calc;
        }

        private static car_state_e TypeAt(CalcStops calc, int index)
        {
            return ((PositionData)calc.Positions[index]).Type;
        }

        [Fact]
        public void APauseBecomesAStopOnlyAfterMoreThan4Point1GpsIntervals()
        {
            // Fixes 9 to 13 lie in one place for 120 s, under 4.1 x 30 s.
            CalcStops calc = Zones(Vehicle("Car", T0, 44.0, 26.0, (10, 0.003, 0), (4, 0, 0), (10, 0.003, 0)));
            for (int i = 1; i < 16; i++)
                Assert.Equal(car_state_e.CAR_MOVE, TypeAt(calc, i));

            // Fixes 9 to 14 lie in one place for 150 s.
            calc = Zones(Vehicle("Car", T0, 44.0, 26.0, (10, 0.003, 0), (5, 0, 0), (10, 0.003, 0)));
            // 150 s exceeds 123 s, where 120 s above did not, and fix 9, where the car arrives,
            // joins the stop.
            Assert.Equal(car_state_e.CAR_MOVE, TypeAt(calc, 8));
            for (int i = 9; i < 15; i++)
                Assert.Equal(car_state_e.CAR_STOP, TypeAt(calc, i));
            Assert.Equal(car_state_e.CAR_MOVE, TypeAt(calc, 15));
        }

        [Fact]
        public void EachStopIsCentredOnItsOwnPoints()
        {
            // Fixes 25 to 49 and 57 to 73 lie at the two stops.
            CalcStops calc = Zones(Truck());
            for (int i = 25; i < 74; i++)
                Assert.Equal(i < 50 || i > 56 ? car_state_e.CAR_STOP : car_state_e.CAR_MOVE, TypeAt(calc, i));
        }

        [Fact]
        public void AGapOfMoreThan4Point1GpsIntervalsStartsANewSegment()
        {
            ArrayList track = Vehicle("Car", T0, 44.0, 26.0, (20, 0.003, 0));
            for (int i = 10; i < 20; i++)
                ((PositionData)track[i]).TimeGMT += 90;
            // A 90 s shift turns the 30 s step from fix 9 to fix 10 into 120 s, still within 123
            // s, so nothing splits.
            Assert.Equal(car_state_e.CAR_MOVE, TypeAt(Zones(track), 10));

            for (int i = 10; i < 20; i++)
                ((PositionData)track[i]).TimeGMT += 10;
            CalcStops calc = Zones(track);
            // 10 s more makes the gap 130 s: fix 9 closes one segment as a stop and fix 10 opens
            // the next as a start.
            Assert.Equal(car_state_e.CAR_STOP, TypeAt(calc, 9));
            Assert.Equal(car_state_e.CAR_START, TypeAt(calc, 10));
        }

        [Fact]
        public void TimesAre12HourWhenIs24HoursIsCleared()
        {
            Truck();
            StaticMembers.is24hours = false;

            // The first stop begins at fix 25, T0 + 750, and the first trip at fix 15, T0 + 450.
            Assert.Equal(Local(T0 + 750, "hh:mm tt"), new StopDataObj().GetALL()[0].Time);
            Assert.Equal(Local(T0 + 450, "MM/dd/yyyy hh:mm:ss tt"), new EndOfDayDataObj().GetALL()[0].StartTime);
        }

        [Fact]
        public void DistanceIsInKilometresOverTheTimeWindow()
        {
            CalcStops calc = new CalcStops(true);
            calc.get_position(Vehicle("Car", T0, 44.0, 26.0, (11, 0.001, 0)));

            // Each 0.001 degree step of latitude is about 0.1112 km: the full window covers all 10
            // steps, and T0 + 60 to T0 + 150 covers the 3 steps from fix 2 to fix 5.
            Assert.Equal(1.112, System.Math.Round(calc.calcDistance(T0, T0 + 300), 3));
            Assert.Equal(0.334, System.Math.Round(calc.calcDistance(T0 + 60, T0 + 150), 3));
        }
    }
}
