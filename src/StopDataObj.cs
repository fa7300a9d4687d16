/*
 * Builds the rows of a stop report, one StopData per stop entry, from StaticMembers.PositionList.
 * When IsHistroyNotStop is set, it returns StaticMembers.HistDataReport unchanged instead. The
 * stop list comes from CalcStops, either by the zone steps or, when IsIdle is set, by
 * create_stop_list_EON with IDLETime. For the MapQuest and GIS map types, stop addresses are
 * requested through AddrGISQueue and read back from the shared IdReportHS table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using DraraLiaLib;
/// <summary>
/// Summary description for StopDataObj
/// </summary>
/// 
namespace ReportsLibrary
{
    [DataObject]
    public class StopDataObj
    {

        [DataObjectMethod(DataObjectMethodType.Select)]
        public List<StopData> GetALL()
        {

            if (!StaticMembers.IsHistroyNotStop)
            {

                CalcStops calc_pos = new CalcStops(true);
                calc_pos.get_position(StaticMembers.PositionList);
                try
                {

                    // Only one of the two ways of building StopsList runs. An exception from
                    // either is caught, and the report uses whatever StopsList then holds.
                    if (!StaticMembers.IsIdle)
                    {
                        calc_pos.calculate_zone();
                        calc_pos.calc_zone_with_delta2();
                        calc_pos.create_stop_list();
                    }
                    else
                    {
                        calc_pos.create_stop_list_EON(StaticMembers.IDLETime);

                    }

                }
                catch (Exception e)
                {
                    SM.Debug("Database connection failed:" + e.ToString());
                }

                if (StaticMembers.StartStop)
                {
                    calc_pos.StartStopCalc();
                    calc_pos.StartStopCalcPosition();
                }

                List<StopData> stops = new List<StopData>();
                ArrayList report_keys = new ArrayList();

                if (!StaticMembers.LATLNGforDinamicReports)
                {
                    try
                    {
                        if ((StaticMembers.MapType == MapTYPE.MapQuest) || (StaticMembers.MapType == MapTYPE.GIS))
                        {
                            foreach (Stops stopData in calc_pos.StopsList)
                            {
                                // As in the end-of-day report, each stop name must convert to a
                                // whole number. A failure ends the queueing and skips the wait
                                // through the outer catch.
                                StaticMembers.AddrGISQueue.Enqueue(new AddrAndID(Convert.ToInt32(stopData.name), stopData.lat, stopData.lng));
                                // A stop name that is already a key is set back to "no address".
                                StaticMembers.IdReportHS[stopData.name] = "no address";
                                report_keys.Add(stopData.name);
                            }

                            bool not_found = true;
                            int nr = 0;

                            // Each pass sleeps 180 ms for every key still reading "no address".
                            // The loop stops once a pass finds none pending or after the eleventh
                            // pass, leaving unresolved stops as "no address".
                            while (not_found)
                            {
                                nr = nr + 1;
                                not_found = false;

                                foreach (string key_temp in report_keys)
                                {
                                    if ((string)StaticMembers.IdReportHS[key_temp] == "no address")
                                    {
                                        SM.Debug("Sta 180 msec");
                                        System.Threading.Thread.Sleep(180);
                                        not_found = true;
                                    }
                                }
                                if (nr > 10)
                                {
                                    not_found = false;
                                }
                            }
                        }

                    }
                    catch (Exception ex3)
                    {
                        SM.Debug("Erorr on compute adress for report:" + ex3.ToString());
                    }
                }


                //Fill in the list witch be  in the report
                long timp_de_stop = 0;
                long timp_de_start = 0;
                int tm_de_more = 0;
                int tm_de_more_rez_min = 0;
                StopData stopdata = null;
                string two_tm_more = "";
                // i starts at -1 and is raised first in each pass, so it is the index of the
                // current entry and lets the next entry be read.
                int i = -1;

                foreach (Stops stopData in calc_pos.StopsList)
                {
                    i = i + 1;

                    if (stopData.type == car_state_e.stop)
                    {
                        stopdata = new StopData();
                        try
                        {
                            // Data is the local date of the stop's start; Time is its time of day,
                            // in 12-hour form when is24hours is off.
                            stopdata.Data = new ConvertDT().GetDTLocalFromSeconds(stopData.start).Date.ToShortDateString();

                            stopdata.Time = new ConvertDT().TimeOfDayHHMMLocal(stopData.start, !StaticMembers.is24hours);

                            // With LATLNGforDinamicReports off and a map type other than GIS or
                            // MapQuest, Location stays unset.
                            if (!StaticMembers.LATLNGforDinamicReports)
                            {
                                if ((StaticMembers.MapType == MapTYPE.GIS) || (StaticMembers.MapType == MapTYPE.MapQuest))
                                {
                                    stopdata.Location = StaticMembers.IdReportHS[stopData.name].ToString();
                                }
                            }
                            else
                            {
                                stopdata.Location = "LAT:" + Math.Round(stopData.lat, 5) + " , LNG:" + Math.Round(stopData.lng, 5);

                            }

                            timp_de_stop = stopData.stop;
                            timp_de_start = stopData.start;


                            // A stop followed by a move is measured to that move's stop field
                            // rather than its own. The bounds check keeps the last entry from
                            // looking past the end of the list.
                            if ((i < calc_pos.StopsList.Count - 1) && (((Stops)calc_pos.StopsList[i + 1]).type == car_state_e.move))
                            {
                                timp_de_stop = ((Stops)calc_pos.StopsList[i + 1]).stop;
                            }


                            tm_de_more = (int)(timp_de_stop - timp_de_start);
                            // The minutes left over after the whole hours. For example, 3725 s
                            // gives 2.
                            tm_de_more_rez_min = (int)((tm_de_more - tm_de_more / 3600 * 3600) / 60);
                            two_tm_more = "";

                            // Hours are padded to at least two digits and minutes to two, and
                            // seconds are dropped: 3725 s gives "01:02", and 36000 s gives
                            // "10:00".
                            if (tm_de_more / 3600 >= 10)
                            {
                                two_tm_more = two_tm_more + (tm_de_more / 3600).ToString() + ":";
                            }
                            else
                            {
                                two_tm_more = two_tm_more + "0" + (tm_de_more / 3600).ToString() + ":";
                            }

                            if (tm_de_more_rez_min >= 10)
                            {
                                two_tm_more += tm_de_more_rez_min.ToString();
                            }
                            else
                            {
                                two_tm_more = two_tm_more + "0" + tm_de_more_rez_min.ToString();
                            }
                            stopdata.Duration = two_tm_more;
                        }
                        catch (Exception ex4)
                        {
                            SM.Debug("EX:" + ex4.ToString());
                        }
                        // The row is added even when the try failed part way, so it can carry only
                        // the fields set before the error.
                        stops.Add(stopdata);

                    }
                }

                // Removes this report's keys so that the lookup table does not grow from one
                // report to the next.
                if ((StaticMembers.MapType == MapTYPE.GIS) || (StaticMembers.MapType == MapTYPE.MapQuest))
                {

                    foreach (string key_one in report_keys)
                    {
                        StaticMembers.IdReportHS.Remove(key_one);
                    }
                    report_keys.Clear();
                }
                return stops;
            }
            else
            {
                // In this mode no stop calculation or address lookup runs.
                return StaticMembers.HistDataReport;
            }
        }

    }

}
