/*
 * Turns a track of GPS positions into per-point movement labels and a list of stops for reports.
 * get_position copies input points into Positions. calculate_zone labels each point CAR_MOVE,
 * CAR_START or CAR_STOP from a reference box of size Delta1 and from time gaps, and
 * calc_zone_with_delta2 then smooths those labels and joins dwells whose starts lie within Delta2
 * of each other. create_stop_list groups non-moving runs into Stops and widens them over nearby
 * moving points, while create_stop_list_EON builds stops from speed, distance and the usual
 * sampling interval without using the labels. StartStopCalc merges stops with equal names and
 * records the indices that StartStopCalcPosition later reads, and all these methods share the
 * count cursor and other instance fields.
 */
using System;
using System.Collections;
using DraraLiaLib;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace ReportsLibrary
{
    public class CalcStops
    {
        /// <summary>
        /// These are static, so all instances share them; calculate_zone clears them when a new
        /// segment or a new reference begins.
        /// </summary>
        public static ArrayList LATAver = new ArrayList();
        public static ArrayList LNGAver = new ArrayList();
        /// <summary>
        /// Working copy of the track; the labelling methods rewrite the Type of these elements in
        /// place, so the order in which they run decides the final labels.
        /// </summary>
        public ArrayList Positions = new ArrayList();
        /// <summary>
        /// Cleared and refilled by create_stop_list and create_stop_list_EON; StartStopCalc removes
        /// merged entries from it.
        /// </summary>
        public ArrayList StopsList = new ArrayList();
        /// <summary>
        /// Half-width of the square box in degrees, Delta1 or Delta2 times 0.00001; for example
        /// Delta1 = 20 gives 0.0002, so a point is inside when both coordinates are within ±0.0002
        /// of the reference, bounds excluded.
        /// </summary>
        private double delta = 0;
        /// <summary>
        /// Centre of the current dwell box: first the point that opened it, then the running mean
        /// of LATAver and LNGAver once a stop is confirmed.
        /// </summary>
        private double stopreflat = 0, stopreflng = 0;
        /// <summary>
        /// Time of the point that opened the current box; a stop is confirmed only when a later
        /// point inside the box is more than gps_interval × 4.1 after it.
        /// </summary>
        private long stoptime = 0;
        /// <summary>
        /// First index relabelled when the stop is confirmed; the element just before it decides
        /// whether that run becomes CAR_START or CAR_STOP.
        /// </summary>
        private int startidx = 0;
        private bool stopset = false;
        /// <summary>
        /// Open-group bookkeeping for create_stop_list and create_stop_list_EON: entry time, time
        /// of the latest point, and index of the group's first position.
        /// </summary>
        private int entertime;
        private int exittime;
        private int startcount;

        public CalcStops(bool CalcAddrParam)
        {
            CalcAddr = CalcAddrParam;
        }

        /// <summary>
        /// Appends a new PositionData built from each input element, so later relabelling changes
        /// these objects and not the caller's; repeated calls append rather than replace, and null
        /// input leaves Positions as it was.
        /// </summary>
        public void get_position(ArrayList ListIN)
        {
            if (ListIN == null)
                return;

            foreach (PositionData SDG in ListIN)
            {
                Positions.Add(new PositionData(SDG.Lat, SDG.Lng, SDG.Address, SDG.TimeGMT, SDG.Type, SDG.Speed));
            }
        }

        /// <summary>
        /// Arithmetic mean of boxed doubles; an empty list returns 0 instead of dividing by zero,
        /// and an element that isn't a double throws InvalidCastException in the foreach.
        /// </summary>
        public static double GetAverage(ArrayList Values)
        {
            double Avarage = 0;

            foreach (double j in Values)
                Avarage += j;
            if (Values.Count != 0)
                Avarage /= Values.Count;
            return Avarage;
        }

        /// <summary>
        /// Labels every point in one pass using count as cursor; the look-ahead branch can move
        /// count forward by up to six points, so those points are not visited again by the outer
        /// loop.
        /// </summary>
        public void calculate_zone()
        {
            // Delta1 scaled to degrees, for example 15 gives 0.00015.
            delta = StaticMembers.Delta1 * 0.00001;
            if (Positions.Count > 0)
            {
                stopreflat = ((PositionData)Positions[0]).Lat;
                stopreflng = ((PositionData)Positions[0]).Lng;
                stoptime = ((PositionData)Positions[0]).TimeGMT;
                startidx = 0;
                // Starts at -1 because the loop increments count before using it.
                count = -1;
                stopset = false;

                PositionData LastElem = null;
                PositionData new_item;
                while (count < Positions.Count - 1)
                {
                    count++;
                    new_item = ((PositionData)Positions[count]);
                    ((PositionData)Positions[count]).Type = car_state_e.CAR_MOVE;
                    // A new segment starts at the first point or after a gap longer than 4.1
                    // sampling intervals, for example gps_interval 30 needs more than 123 between
                    // this point and the last kept one. While a stop is confirmed, a gap does not
                    // split it and the point goes on to the box test.
                    if (LastElem == null || new_item.TimeGMT - LastElem.TimeGMT > (((VehicleForReports)StaticMembers.vehicleHT[StaticMembers.NameReport]).gps_interval * 4.1))
                    {
                        if (!stopset)
                        {
                            ((PositionData)Positions[count]).Type = car_state_e.CAR_START;
                            // The point before the gap closes the previous segment as CAR_STOP if
                            // it was still moving.
                            if (LastElem != null)
                                if (LastElem.Type == car_state_e.CAR_MOVE)
                                    ((PositionData)Positions[count - 1]).Type = car_state_e.CAR_STOP;

                            //init parameters for new data
                            LATAver.Clear();
                            LNGAver.Clear();
                            stopreflat = ((PositionData)Positions[count]).Lat;
                            stopreflng = ((PositionData)Positions[count]).Lng;
                            LATAver.Add(stopreflat);
                            LNGAver.Add(stopreflng);
                            stoptime = ((PositionData)Positions[count]).TimeGMT;
                            // startidx skips the START point itself, so when the stop is confirmed
                            // the run after it sees a CAR_START predecessor and is labelled
                            // CAR_START as well.
                            startidx = count + 1;
                            LastElem = new_item;
                            continue;
                        }
                    }

                    if (new_item.Lat < stopreflat + delta && new_item.Lat > stopreflat - delta && new_item.Lng < stopreflng + delta && new_item.Lng > stopreflng - delta)
                    {
                        if (!stopset)
                        {
                            // Points inside the box stay MOVE until one arrives more than 4.1
                            // intervals after stoptime; then the whole run back to startidx is
                            // relabelled at once.
                            if (new_item.TimeGMT > stoptime + (((VehicleForReports)StaticMembers.vehicleHT[StaticMembers.NameReport]).gps_interval * 4.1))
                            {
                                stopset = true;
                                for (int i = startidx; i <= count; i++)
                                {
                                    if (startidx > 0 && ((PositionData)Positions[startidx - 1]).Type == car_state_e.CAR_START)
                                        ((PositionData)Positions[i]).Type = car_state_e.CAR_START;
                                    else
                                        ((PositionData)Positions[i]).Type = car_state_e.CAR_STOP;
                                    // Either way the opening point is in the averages: the gap
                                    // branch adds it directly, and after an outlier reset startidx
                                    // equals its index so this loop adds it.
                                    LATAver.Add(((PositionData)Positions[i]).Lat);
                                    LNGAver.Add(((PositionData)Positions[i]).Lng);
                                }
                                // The reference moves to the mean of all points gathered, so the
                                // box follows the centre of the dwell rather than its first fix.
                                stopreflat = GetAverage(LATAver);
                                stopreflng = GetAverage(LNGAver);
                            }
                        }
                        else
                        {
                            // Each further point inside a confirmed stop takes the same label as
                            // the run and shifts the mean.
                            if (startidx > 0 && ((PositionData)Positions[startidx - 1]).Type == car_state_e.CAR_START)
                                ((PositionData)Positions[count]).Type = car_state_e.CAR_START;
                            else
                                ((PositionData)Positions[count]).Type = car_state_e.CAR_STOP;
                            LATAver.Add(((PositionData)Positions[count]).Lat);
                            LNGAver.Add(((PositionData)Positions[count]).Lng);
                            stopreflat = GetAverage(LATAver);
                            stopreflng = GetAverage(LNGAver);
                        }
                        LastElem = new_item;
                    }
                    else
                    {
                        // The point is outside the box: look ahead up to six points for two
                        // consecutive points back inside, which treats this one as jitter rather
                        // than a departure.
                        int delta_count = 0;
                        bool set = true;
                        while (delta_count < 6 && set != false)
                        {
                            delta_count++;
                            // The pair needs index count + k + 1 to exist, so near the end of the
                            // list the look-ahead ends with set false and the reference is not
                            // reset.
                            if (count + delta_count + 1 < Positions.Count)
                            {
                                if (((PositionData)Positions[count + delta_count]).Lat < stopreflat + delta && ((PositionData)Positions[count + delta_count]).Lat > stopreflat - delta && ((PositionData)Positions[count + delta_count]).Lng < stopreflng + delta && ((PositionData)Positions[count + delta_count]).Lng > stopreflng - delta && ((PositionData)Positions[count + delta_count + 1]).Lat < stopreflat + delta && ((PositionData)Positions[count + delta_count + 1]).Lat > stopreflat - delta && ((PositionData)Positions[count + delta_count + 1]).Lng < stopreflng + delta && ((PositionData)Positions[count + delta_count + 1]).Lng > stopreflng - delta)
                                {
                                    // A confirmed stop absorbs the outlier and the skipped points
                                    // with its own label; an unconfirmed box leaves them moving.
                                    if (stopset)
                                    {
                                        if (startidx > 0 && ((PositionData)Positions[startidx - 1]).Type == car_state_e.CAR_START)
                                        {
                                            ((PositionData)Positions[count]).Type = car_state_e.CAR_START;
                                            for (int j = 1; j <= delta_count; j++)
                                                ((PositionData)Positions[count + j]).Type = car_state_e.CAR_START;
                                        }
                                        else
                                        {
                                            ((PositionData)Positions[count]).Type = car_state_e.CAR_STOP;
                                            for (int j = 1; j <= delta_count; j++)
                                                ((PositionData)Positions[count + j]).Type = car_state_e.CAR_STOP;
                                        }
                                    }
                                    else
                                        for (int i = 1; i <= delta_count; i++)
                                            ((PositionData)Positions[count + i]).Type = car_state_e.CAR_MOVE;

                                    // The outer loop resumes at the second point of the pair, the
                                    // first having been labelled here.
                                    count += delta_count;
                                    set = false;
                                }
                                else
                                    set = true;
                            }
                            else
                                set = false;
                        }

                        // No return within six points, so a new unconfirmed box opens on this
                        // point with empty averages.
                        if (set)
                        {
                            LATAver.Clear();
                            LNGAver.Clear();
                            stopreflat = new_item.Lat;
                            stopreflng = new_item.Lng;
                            stoptime = new_item.TimeGMT;
                            // Unlike the gap branch, startidx is this point itself, so a later
                            // confirmation relabels it too.
                            startidx = count;
                            stopset = false;
                            LastElem = new_item;
                        }
                    }
                }
            }

            // A track that ends while still moving gets its final point marked CAR_STOP.
            if(this.count!=-1)
            if (((PositionData)Positions[Positions.Count - 1]).Type == car_state_e.CAR_MOVE)
                ((PositionData)Positions[Positions.Count - 1]).Type = car_state_e.CAR_STOP;
        }

        /// <summary>
        /// Sums DistanceCalc legs between successive points whose TimeGMT lies in [start, stop],
        /// inclusive at both ends; points outside are skipped without resetting last, and fewer
        /// than two matching points give 0.
        /// </summary>
        public double calcDistance(int start, int stop)
        {
            PositionData last = null;
            double dist = 0;
            foreach (PositionData Pos in Positions)
            {
                if (Pos.TimeGMT >= start && Pos.TimeGMT <= stop)
                {
                    if (last != null)
                    {
                        DistanceCalc actDist = new DistanceCalc(last.Lat, last.Lng, Pos.Lat, Pos.Lng);
                        dist += actDist.GetDistance();
                    }
                    last = Pos;
                }
            }
            return dist;
        }

        /// <summary>
        /// A stop removed by StartStopCalc: its index in StopsList before any removal, and its end
        /// time, which is copied onto the stop before it.
        /// </summary>
        private struct IndexCut
        {
            public int IndCut;
            public int LastTime;
        }

        /// <summary>
        /// first is true while walking a STOP run; idxread is where the latest moving stretch
        /// began; startlat and startlng hold the first point of the previous STOP run.
        /// </summary>
        bool first;
        int idxread;
        double startlat;
        double startlng;
        long zone1OUTtime;
        /// <summary>
        /// Second pass over calculate_zone's labels: turns START runs wedged between stops into
        /// STOP, drops lone START points inside motion, joins stop runs whose first points lie
        /// within Delta2 of each other, then repeats the first filter. An exception in a filter is
        /// logged and the pass carries on.
        /// </summary>
        public void calc_zone_with_delta2()
        {
            first = false;
            idxread = 0;

            zone1OUTtime = 0; if (Positions.Count != 0) zone1OUTtime = ((PositionData)Positions[0]).TimeGMT;
            startlat = 0;
            startlng = 0;
            count = -1;

            // Delta2 is scaled the same way as Delta1.
            delta = StaticMembers.Delta2 * 0.00001;

            try
            {

                #region Remove small filters
                for (int i = 0; i < Positions.Count; i++)
                {
                    // A STOP followed by a START run: scan on to see whether the run ends in MOVE
                    // or STOP. For labels S T T S at i..i+3 the scan ends with j = i+4, so k
                    // covers i+1 and i+2 and both become STOP; a run that reaches the end of the
                    // list stays unchanged.
                    if (((PositionData)Positions[i]).Type == car_state_e.CAR_STOP && i + 1 < Positions.Count && ((PositionData)Positions[i + 1]).Type == car_state_e.CAR_START)
                    {
                        int j = i + 2;
                        car_state_e updtit = car_state_e.CAR_START;
                        while (j < Positions.Count && updtit == car_state_e.CAR_START)
                        {
                            if (((PositionData)Positions[j]).Type == car_state_e.CAR_MOVE)
                                updtit = car_state_e.CAR_MOVE;
                            else if (((PositionData)Positions[j]).Type == car_state_e.CAR_STOP)
                                updtit = car_state_e.CAR_STOP;
                            j++;
                        }

                        if (updtit == car_state_e.CAR_STOP)
                        {
                            for (int k = i + 1; k < j - 1; k++)
                                ((PositionData)Positions[k]).Type = car_state_e.CAR_STOP;
                        }
                    }
                }


                for (int i = 0; i < Positions.Count; i++)
                {
                    // A single START between two MOVE points becomes MOVE.
                    if (((PositionData)Positions[i]).Type == car_state_e.CAR_MOVE && i + 1 < Positions.Count && ((PositionData)Positions[i + 1]).Type == car_state_e.CAR_START && i + 2 < Positions.Count && ((PositionData)Positions[i + 2]).Type == car_state_e.CAR_MOVE)
                        ((PositionData)Positions[i + 1]).Type = car_state_e.CAR_MOVE;
                }

                #endregion
            }
            catch (Exception ex)
            {

                SM.Debug("Error on CAR_STOP CAR_START CAR_STOP filter" + ex.ToString());
            }

            foreach (PositionData pos in Positions)
            {
                count++;

                // At the first STOP of a run, if it lies within Delta2 of the previous run's first
                // point, every point from the start of the moving stretch up to here becomes STOP,
                // joining the two stops. Before any run startlat and startlng are 0, so the first
                // run is compared with 0,0.
                if (pos.Type == car_state_e.CAR_STOP && !first)
                {
                    if (pos.Lat > startlat - delta && pos.Lat < startlat + delta && pos.Lng > startlng - delta && pos.Lng < startlng + delta)
                        for (int i = idxread; i < count; i++)
                            ((PositionData)Positions[i]).Type = pos.Type;

                    startlat = pos.Lat;
                    startlng = pos.Lng;
                    first = true;
                }

                if (pos.Type == car_state_e.CAR_STOP && first)
                {
                    zone1OUTtime = pos.TimeGMT;
                }
                // The first MOVE ends the run and marks where the next moving stretch begins;
                // START points change neither flag.
                if (pos.Type == car_state_e.CAR_MOVE && first)
                {
                    first = false;
                    idxread = count;
                }
            }

            #region Merge small surounds
            // The first filter runs again, now on the joined labels.
            try
            {
                for (int i = 0; i < Positions.Count; i++)
                {
                    if (((PositionData)Positions[i]).Type == car_state_e.CAR_STOP && i + 1 < Positions.Count && ((PositionData)Positions[i + 1]).Type == car_state_e.CAR_START)
                    {
                        int j = i + 2;
                        car_state_e updtit = car_state_e.CAR_START;
                        while (j < Positions.Count && updtit == car_state_e.CAR_START)
                        {
                            if (((PositionData)Positions[j]).Type == car_state_e.CAR_MOVE)
                                updtit = car_state_e.CAR_MOVE;
                            else if (((PositionData)Positions[j]).Type == car_state_e.CAR_STOP)
                                updtit = car_state_e.CAR_STOP;
                            j++;
                        }

                        if (updtit == car_state_e.CAR_STOP)
                        {
                            for (int k = i + 1; k < j - 1; k++)
                                ((PositionData)Positions[k]).Type = car_state_e.CAR_STOP;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SM.Debug("Error on CAR_STOP CAR_START CAR_STOP filter" + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Builds one Stops entry for positions StartCount to StopCount - 1 of the list passed in.
        /// The location is their mean, divided only when there are at least two, so one point keeps
        /// its own coordinates and an empty range gives 0,0. The name is the next value of
        /// StaticMembers.AddrCnt as text, for example 42 becomes "43".
        /// </summary>
        public Stops Create_new_Stop(int StartCount, int StopCount, ArrayList Positions, int EnterTime, int ExitTime, car_state_e type)
        {
            double Latrot = 0, Lonrot = 0;

            for (int i = StartCount; i < StopCount; i++)
            {
                Latrot += ((PositionData)Positions[i]).Lat;
                Lonrot += ((PositionData)Positions[i]).Lng;
            }
            if ((StopCount - StartCount) > 1)
            {
                Latrot /= (StopCount - StartCount);
                Lonrot /= (StopCount - StartCount);
            }

            Stops St = new Stops();
            StaticMembers.AddrCnt++;
            St.name = StaticMembers.AddrCnt.ToString();
			St.start = EnterTime;
			St.stop = ExitTime;
			St.lat = Latrot;
			St.lng = Lonrot;
			St.type = type;
            return St;
        }

        bool CalcAddr;
        /// <summary>
        /// Groups runs of non-MOVE points into Stops entries, splitting where START changes to STOP
        /// or back and closing a run at the next MOVE point or at the end of the list. Each stop is
        /// then widened in both directions over adjacent MOVE points inside the Delta1 box around
        /// its centre, which are relabelled START before it and STOP after it. Any exception is
        /// rethrown as ArgumentException.
        /// </summary>
        public void create_stop_list()
        {
            bool TypeExist = false, StopCreated = false;
            try
            {
                entertime = 0;
                exittime = 0;
                count = -1;
                startcount = 0;
                StopsList.Clear();
                car_state_e tmptype = car_state_e.CAR_MOVE;
                car_state_e type = car_state_e.CAR_MOVE;
                foreach (PositionData cur in Positions)
                {
                    count++;
                    if (cur.Type != car_state_e.CAR_MOVE)
                    {
                        // A switch between START and STOP inside a non-moving run: a STOP group is
                        // emitted at once, ending before this point; a START group is not, and
                        // StopCreated then keeps the MOVE branch from emitting the group that
                        // follows.
                        if (cur.Type != tmptype)
                        {
                            if (TypeExist)
                            {
                                if (type == car_state_e.CAR_STOP)
                                {
                                    StopsList.Add(Create_new_Stop(startcount, count, Positions, entertime, exittime, type));
                                    StopCreated = false;
                                }
                                else
                                    StopCreated = true;
                                // The new group begins at this point with this point's type.
                                entertime = cur.TimeGMT;
                                startcount = count;
                                type = cur.Type;
                            }
                            else
                                TypeExist = true;
                        }
                        TypeExist = true;
                    }
                    else
                        TypeExist = false;

                    tmptype = cur.Type;

                    if (TypeExist)
                    {
                        // entertime 0 means no group is open, so the first non-moving point after
                        // motion opens one.
                        if (entertime == 0)
                        {
                            entertime = cur.TimeGMT;
                            startcount = count;
                            type = cur.Type;
                        }
                    }
                    else
                    {
                        // A MOVE point closes the open group; exittime still holds the previous
                        // point's time here, so the stop ends at the last non-moving point.
                        if (entertime != 0 && !StopCreated)
                        {
                            StopsList.Add(Create_new_Stop(startcount, count, Positions, entertime, exittime, type));
                            entertime = 0;
                        }
                        if (cur.Type == car_state_e.CAR_MOVE)
                        {
                            exittime = 0;
                            StopCreated = false;
                        }
                    }

                    // Set after all checks so that the code above always sees the previous point's
                    // time.
                    exittime = cur.TimeGMT;
                }

                // A group still open at the end includes the last point, hence count + 1 as
                // exclusive end.
                if (entertime != 0)
                    StopsList.Add(Create_new_Stop(startcount, count + 1, Positions, entertime, exittime, type));
                delta = StaticMembers.Delta1 * 0.00001;
                foreach (Stops St in StopsList)
                {
                    // Index of the first position whose time equals the stop start; if none
                    // matches, MyCount ends at the last index.
                    int MyCount = -1;
                    foreach (PositionData PosAct in Positions)
                    {
                        MyCount++;
                        if (PosAct.TimeGMT == St.start)
                            break;
                    }

                    int Count = MyCount;
                    bool FoundChange = true;
                    // Walk back while the earlier point is MOVE and inside the box, moving the
                    // start to it and relabelling it START; the first miss ends the walk.
                    while (Count > 0 && FoundChange != false)
                    {
                        Count--;
                        if (((PositionData)Positions[Count]).Lat < St.lat + delta && ((PositionData)Positions[Count]).Lat > St.lat - delta && ((PositionData)Positions[Count]).Lng < St.lng + delta && ((PositionData)Positions[Count]).Lng > St.lng - delta && ((PositionData)Positions[Count]).Type == car_state_e.CAR_MOVE)
                        {
                            St.start = ((PositionData)Positions[Count]).TimeGMT;
                            ((PositionData)Positions[Count]).Type = car_state_e.CAR_START;
                        }
                        else
                            FoundChange = false;
                    }

                    MyCount = -1;
                    foreach (PositionData PosAct in Positions)
                    {
                        MyCount++;
                        if (PosAct.TimeGMT == St.stop)
                            break;
                    }

                    Count = MyCount;
                    FoundChange = true;
                    // The same walk forward from the stop end, relabelling each joined point STOP.
                    while (Count < Positions.Count - 1 && FoundChange != false)
                    {
                        Count++;
                        if (((PositionData)Positions[Count]).Lat < St.lat + delta && ((PositionData)Positions[Count]).Lat > St.lat - delta && ((PositionData)Positions[Count]).Lng < St.lng + delta && ((PositionData)Positions[Count]).Lng > St.lng - delta && ((PositionData)Positions[Count]).Type == car_state_e.CAR_MOVE)
                        {
                            St.stop = ((PositionData)Positions[Count]).TimeGMT;
                            ((PositionData)Positions[Count]).Type = car_state_e.CAR_STOP;
                        }
                        else
                            FoundChange = false;
                    }
                }
             }
            catch(Exception E)
            {
                throw (new ArgumentException("Error on create StopList:" + E.ToString()));
            }
        }

        /// <summary>
        /// Builds stops without using the labels. It first finds the most common interval between
        /// points, then treats a point as still stopped when it comes within 2.5 intervals of the
        /// previous one, has Speed below 5 and lies within 0.0003 of the reference in both
        /// coordinates. A run is kept only if it lasts at least IdleTime × 60 in TimeGMT units, for
        /// example IdleTime 5 needs 300. Returns StopsList itself, cleared and refilled.
        /// </summary>
        public ArrayList create_stop_list_EON(int IdleTime)
        {
            entertime = 0;
            exittime = 0;
            count = -1;

            startcount = -1;

            double lat = 0, lon = 0;

            long last_time_gmt = 0;
            long diff_time = 0;

// just to config //

            long calc_stop_diff_time = 30;

            // This local delta hides the field, so the Delta1 and Delta2 settings play no part
            // here.
            double delta = 0.0003;     //  ~= 30meters          

// end config //

            StopsList.Clear();

            car_state_e type = car_state_e.CAR_STOP;
            try
            {
                // Interval histogram: each entry's timeGMT is the interval that created it and
                // type counts its members; a new interval joins the first entry within ±10%.
                // Intervals 30, 31, 60, 29 give 30 with count 3 and 60 with count 1.
                ArrayList lastTimeVals = new ArrayList();
                bool FirstDiffTimeSaved = false;
                foreach (PositionData pos in Positions)
                {
                    // The first point has no predecessor, so it only seeds last_time_gmt.
                    if (FirstDiffTimeSaved == false)
                    {
                        FirstDiffTimeSaved = true;
                    }
                    else
                    {
                        diff_time = pos.TimeGMT - last_time_gmt;
                        bool ValueFound = false;
                        foreach (Time_And_Type Analyzed_value in lastTimeVals)
                        {
                            if (Analyzed_value.timeGMT * 0.9 <= diff_time && Analyzed_value.timeGMT * 1.1 >= diff_time)
                            {
                                ValueFound = true;
                                Analyzed_value.type++;
                                break;
                            }
                        }
                        if (ValueFound == false)
                        {
                            Time_And_Type NewValue = new Time_And_Type();
                            NewValue.timeGMT = diff_time;
                            NewValue.type = 1;
                            lastTimeVals.Add(NewValue);
                        }
                    }
                    last_time_gmt = pos.TimeGMT;
                }
				{
					int curMaxCount = 0;
					// The entry with the highest count wins; the strict comparison keeps the
					// earlier entry on a tie, and with fewer than two points the default 30 stays.
					foreach(Time_And_Type checkTimeVal in lastTimeVals)
						if(checkTimeVal.type > curMaxCount)
						{
							calc_stop_diff_time = checkTimeVal.timeGMT;
							curMaxCount = checkTimeVal.type;
						}

					foreach (PositionData cur in Positions)
					{



						count++;
						// With interval 30 the gap must be under 75. exittime and the reference
						// start at 0, so the first point normally takes the else branch and seeds
						// them.
						if (((cur.TimeGMT - exittime) < calc_stop_diff_time * 2.5) && cur.Speed < 5 && Math.Abs(cur.Lat - lat) < 	delta && Math.Abs(cur.Lng - lon) < delta)
						{
							// The first matching point starts the stop at the previous point,
							// which is the one that became the reference.
							if (startcount == -1)
							{
								startcount = count - 1;
								entertime = exittime;
							}
							// Lat and lon become the midpoint of the reference and this point.
							lat = Math.Min(cur.Lat, lat) + Math.Abs(cur.Lat - lat) / 2;
							lon = Math.Min(cur.Lng, lon) + Math.Abs(cur.Lng - lon) / 2;
						}
						else
						{
							// Leaving a stop: it is kept if long enough, ending at the previous
							// point; in every case this point becomes the new reference and
							// entertime.
							if (startcount != -1 && ((exittime - entertime) >= (IdleTime * 60)))
							{
								StopsList.Add(Create_new_Stop(startcount, count, Positions, entertime, exittime, type));
							}
							startcount = -1;
							entertime = cur.TimeGMT;
							lat = cur.Lat;
							lon = cur.Lng;
						}
						exittime = cur.TimeGMT;
					}
					// A stop still open at the end includes the last point.
					if (startcount != -1 && ((exittime - entertime) >= (IdleTime * 60)))
					{
						StopsList.Add(Create_new_Stop(startcount, count + 1, Positions, entertime, exittime, type));
					}
				}
			}
			catch (Exception E)
			{
				throw (new ArgumentException("Error on creta EON:" + E.ToString()));
			}
			return StopsList;
		}

        /// <summary>
        /// Merges each non-START stop whose name equals the name of the stop just before it into
        /// that predecessor: the first pass records index and end time, the second copies the end
        /// time back and removes the entry. Indices are offset by the removals already made, so
        /// records 3 and 4 remove original 3, then original 4 at index 3, and original 2 takes both
        /// end times in turn, ending with 4's. IndexRemove is cleared first and kept for
        /// StartStopCalcPosition.
        /// </summary>
        public void StartStopCalc()
        {
            IndexRemove.Clear();
            int ind = -1;
            string lastname = "";
            foreach (Stops St in StopsList)
            {
                ind++;
                // A null name is never merged, and since lastname then becomes null, the stop
                // after it is not merged either.
                if (St.type != car_state_e.CAR_START && St.name != null && St.name.CompareTo(lastname) == 0)
                {
                    IndexCut UC = new IndexCut();
                    UC.IndCut = ind;
                    UC.LastTime = St.stop;
                    IndexRemove.Add(UC);
                }
                lastname = St.name;
            }

            {
                int tmpInd = -1;
                foreach (IndexCut UC in IndexRemove)
                {
                    tmpInd++;
                    
                    ((Stops)StopsList[UC.IndCut - tmpInd - 1]).stop = UC.LastTime;
                    StopsList.RemoveAt(UC.IndCut - tmpInd);
                }
            }
        }

        private ArrayList IndexRemove = new ArrayList();
        /// <summary>
        /// Relabels positions to follow the merged stop list: STOP runs are counted in order, and
        /// when a run's ordinal equals an IndCut recorded by StartStopCalc, every point from the
        /// start of the preceding run up to this one becomes STOP, joining it to the stop before.
        /// StartStopCalc has to run first to fill IndexRemove.
        /// </summary>
        public void StartStopCalcPosition()
        {
            count = -1;
            int startind = -1;
            int stopind = -1;
            bool find;
            car_state_e type = car_state_e.CAR_STOP;
            // The first point's type is the starting state, so it is not counted as a change;
            // either way the first STOP run gets ordinal 0.
            if (Positions.Count != 0)
                type = ((PositionData)Positions[0]).Type;
            if (type == car_state_e.CAR_STOP)
                stopind = 0;

            foreach (PositionData cur in Positions)
            {
                count++;
                if (type != cur.Type)
                {
                    type = cur.Type;
                    if (cur.Type == car_state_e.CAR_STOP)
                    {
                        stopind++;
                        find = false;
                        foreach (IndexCut UC in IndexRemove)
                        {
                            if (UC.IndCut == stopind)
                                find = true;
                        }
                        type = car_state_e.CAR_STOP;
                        if (find)
                            for (int i = startind; i < count; i++)
                                ((PositionData)Positions[i]).Type = car_state_e.CAR_STOP;
                    }
                    // startind marks where the latest run began, so a relabel covers the run that
                    // separated the two stops.
                    startind = count;
                }
            }
        }

        /// <summary>
        /// Shared cursor: each walking method resets it to -1 and increments it before use, and
        /// calculate_zone's final check reads it.
        /// </summary>
        private int count = -1;
    }

    /// <summary>
    /// Bucket of the interval histogram in create_stop_list_EON: timeGMT is the bucket's interval
    /// and type counts the intervals that fell into it.
    /// </summary>
    public class Time_And_Type
    {
        public long timeGMT;
        public int type;
    }
}
