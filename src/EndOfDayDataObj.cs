/*
 * Builds the rows of an end-of-day trip report for one vehicle from StaticMembers.PositionList.
 * GetALL first runs a CalcStops instance over the positions, then walks its StopsList twice. The
 * first walk measures one distance per trip into dist_list. The second turns each move followed by
 * a stop into an EndOfDayData row, whose distance is taken from dist_list in the same order. For
 * the MapQuest and GIS map types it first hands every stop to StaticMembers.AddrGISQueue and polls
 * the shared IdReportHS table until its entries no longer read "no address", then removes its own
 * keys at the end. A final row carries the total time and distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using DraraLiaLib;
using System.ComponentModel;


namespace ReportsLibrary
{
    /// <summary>
    /// Summary description for EndOfDayDataObj
    /// </summary>
    [DataObject]
    public class EndOfDayDataObj
    {
        [DataObjectMethod(DataObjectMethodType.Select)]
        public List<EndOfDayData> GetALL() 
        {
            // The CalcStops steps are called in this order. Only create_stop_list is guarded, so
            // if it throws, the exception is caught and the report is built from whatever
            // StopsList then holds.
            CalcStops calc_pos = new CalcStops(true);
            calc_pos.get_position(StaticMembers.PositionList);
            calc_pos.calculate_zone();
            calc_pos.calc_zone_with_delta2();
            try
            {
                calc_pos.create_stop_list();
            }catch (Exception e){SM.Debug("Error create stop list: "+ e.ToString());}

            // With StaticMembers.StartStop set, two further passes run over the same CalcStops
            // instance before StopsList is read.
            if (StaticMembers.StartStop)
            {
                calc_pos.StartStopCalc();
                calc_pos.StartStopCalcPosition();
            }

            ArrayList dist_list = new ArrayList();          

            bool another_car=true;
            double dist_one=0.0;

            int start =0;
            int lastStop=0;
            int lastStart=0;
            int totalTime =0;
            int lastUnixTimeInSecs =0;

            SM.Debug("Stop Count:" + calc_pos.StopsList.Count); 
            
            if (calc_pos.StopsList.Count > 1)
            {
                Stops current = null;
                foreach (Stops stop_temp in calc_pos.StopsList)
                {
                    if (current != null)
                    {
                        // Each adjacent pair is measured unless it is a stop followed by a move.
                        // For [move A, stop B, move C, stop D], pair A,B measures A.stop to
                        // B.start, and B,C is skipped and sets another_car. C,D then measures from
                        // C.stop to D.start, giving two distances for two trips. For two stops in
                        // a row, the second pair measures from lastStart, the end of the earlier
                        // stop.
                        if ((current.type != car_state_e.stop) || (stop_temp.type != car_state_e.move))
                        {
                            if (another_car)
                            {
                                lastStop = current.stop;
                                another_car = false;
                            }
                            else
                            {
                                lastStop = lastStart;
                            }
                            start = stop_temp.start;
                            lastStart = stop_temp.stop;
                            dist_one = calc_pos.calcDistance(lastStop, start);
                            dist_list.Add(dist_one);
                        }
                        else
                        {
                            another_car = true;
                        }
                    }
                    current = stop_temp;

                }

            }

            // lastTrip starts at -1 so the first stop that closes a trip reads dist_list[0].
            int trip = 0;
            int lastTrip =-1;
            double dist_temp = 0.0;
            bool new_trip = false;
            int lastStopTime = 0;
            double total_distance = 0.0;
            string lastStopAddress = "";
            ArrayList report_keys = new ArrayList();

            if (!StaticMembers.LATLNGforDinamicReports)
            {
                try
                {
                    if ((StaticMembers.MapType == MapTYPE.MapQuest) || (StaticMembers.MapType == MapTYPE.GIS))
                    {
                        foreach (Stops stopData in calc_pos.StopsList)
                        {
                            // Convert.ToInt32 needs each stop name to be a whole number. If one is
                            // not, the outer catch ends the queueing and skips the wait below.
                            StaticMembers.AddrGISQueue.Enqueue(new AddrAndID(Convert.ToInt32(stopData.name), stopData.lat, stopData.lng));
                            // A stop name that is already a key is set back to "no address".
                            StaticMembers.IdReportHS[stopData.name] = "no address";
                            // Only this report's keys are kept, so the loop below waits on them and
                            // the cleanup at the end removes them, leaving other reports' keys.
                            report_keys.Add(stopData.name);
                        }

                        bool not_found = true;
                        int nr = 0;
                        
                        // Each pass sleeps 240 ms for every key still reading "no address", so a
                        // pass with 5 pending keys waits 1.2 s. The loop ends after a pass finds
                        // none pending or after the eleventh pass, and any stop still unresolved
                        // then shows "no address" in the report.
                        while (not_found)
                        {
                            nr = nr + 1;
                            not_found = false;

                            foreach (string key_one in report_keys)
                            {
                                if ((string)StaticMembers.IdReportHS[key_one] == "no address")
                                {
                                    SM.Debug("Sta 240 msecunda");
                                    System.Threading.Thread.Sleep(240);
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
                catch (Exception ex1)
                {
                    SM.Debug("Erorr on compute adress for report:" + ex1.ToString());
                }
            }


            //Fil in the list witch will be in the report
            List<EndOfDayData> endOfDayDataL = new List<EndOfDayData>();
            // recordStart makes a stop that is the very first entry close no trip; it is cleared
            // after the first entry, whatever its type.
            bool recordStart = true;
            EndOfDayData trip1 = null;
            foreach (Stops stopData in calc_pos.StopsList)
            {

                // A move opens a trip row whose start time is the move entry's stop field;
                // continue then skips the stop handling below.
                if (stopData.type == car_state_e.move)
                {

                    try
                    {
                        trip1 = new EndOfDayData();
                        trip++;
                        trip1.Trip = Convert.ToString(trip);

                        //Load start info
                        if (StaticMembers.is24hours)
                        {
                            trip1.StartTime = new ConvertDT().GetDTLocalFromSeconds(stopData.stop).ToString("MM/dd/yyyy HH:mm:ss");
                        }
                        else
                        {
                            trip1.StartTime = new ConvertDT().GetDTLocalFromSeconds(stopData.stop).ToString("MM/dd/yyyy hh:mm:ss tt");
                        }

                        lastUnixTimeInSecs = stopData.stop;

                        // With LATLNGforDinamicReports off and a map type other than GIS or
                        // MapQuest, no start address is set.
                        if (!StaticMembers.LATLNGforDinamicReports)
                        {
                            if ((StaticMembers.MapType == MapTYPE.GIS) || (StaticMembers.MapType == MapTYPE.MapQuest))
                            {
                                trip1.StartAddress = StaticMembers.IdReportHS[stopData.name].ToString();
                            }
                        }
                        else
                        {
                            trip1.StartAddress = "LAT:" + Math.Round(stopData.lat, 5) + " , LNG:" + Math.Round(stopData.lng, 5);

                        }
                        new_trip = false;
                        recordStart = false;
                        continue;

                    }
                    catch (Exception ey)
                    {
                        SM.Debug("Address null exceptie la getlist:" + ey.ToString());
                        continue;
                    }

                }

                if (!recordStart)
                {
                    try
                    {

                        // new_trip is set after a stop closes a row. A stop that directly follows
                        // another stop therefore opens a row of its own, starting at the earlier
                        // stop's end time and address.
                        if (new_trip)
                        {
                            trip1 = new EndOfDayData();
                            trip++;
                            trip1.Trip = Convert.ToString(trip);

                            if (StaticMembers.is24hours)
                            {
                                trip1.StartTime = new ConvertDT().GetDTLocalFromSeconds(lastStopTime).ToString("MM/dd/yyyy HH:mm:ss");
                            }
                            else
                            {
                                trip1.StartTime = new ConvertDT().GetDTLocalFromSeconds(lastStopTime).ToString("MM/dd/yyyy hh:mm:ss tt");
                            }
                            lastUnixTimeInSecs = lastStopTime;

                            trip1.StartAddress = lastStopAddress;

                        }

                        // lastTrip advances for every stop handled here, even when trip1 is null,
                        // and indexes dist_list in the order the pairs were measured.
                        lastTrip++;

                        if (trip1 != null)
                        {
                            // Adds the seconds from the trip start to this stop's start; a start
                            // at 1000 and a stop starting at 1900 add 900.
                            totalTime += stopData.start - lastUnixTimeInSecs;

                            // StopTime uses the default DateTime.ToString, so it follows the
                            // current culture rather than the fixed pattern used for StartTime.
                            trip1.StopTime = new ConvertDT().GetDTLocalFromSeconds(stopData.start).ToString();
                            if (!StaticMembers.LATLNGforDinamicReports)
                            {
                                if ((StaticMembers.MapType == MapTYPE.GIS) || (StaticMembers.MapType == MapTYPE.MapQuest))
                                {
                                    trip1.StopAddress = StaticMembers.IdReportHS[stopData.name].ToString();
                                }
                            }
                            else
                            {
                                trip1.StopAddress = "LAT:" + Math.Round(stopData.lat, 5) + " , LNG:" + Math.Round(stopData.lng, 5);

                            }

                            dist_temp = (double)dist_list[lastTrip];
                            total_distance += dist_temp;

                            // Treats the distance as kilometres and rounds the miles to three
                            // decimals. 10 km gives 6.21371192, which times 1000 rounds to 6214,
                            // so the result is "6.214".
                            if (StaticMembers.isInMile)
                            {
                                trip1.Distance = (Math.Round(dist_temp * 0.621371192 * 1000)/1000).ToString();
                            }
                            else
                            {
                                trip1.Distance = dist_temp.ToString();
                            }
                            if (trip1 != null) endOfDayDataL.Add(trip1);

                        }
                        // Remembers this stop's end time and address for a row that a following
                        // stop would open.
                        new_trip = true;
                        lastStopTime = stopData.stop;
                        if (!StaticMembers.LATLNGforDinamicReports)
                        {
                            if ((StaticMembers.MapType == MapTYPE.GIS) || (StaticMembers.MapType == MapTYPE.MapQuest))
                            {
                                lastStopAddress = StaticMembers.IdReportHS[stopData.name].ToString();

                            }
                        }
                        else
                        {
                            lastStopAddress = "LAT:" + Math.Round(stopData.lat, 5) + " , LNG:" + Math.Round(stopData.lng, 5);
                        }
                    }
                    catch (Exception ex1)
                    {
                        SM.Debug("eroare DriverList= " + ex1.ToString());
                    }
                }
                recordStart = false;
                continue;
            }

            // The totals row is added only when at least one move opened a trip.
            if (trip > 0)
            {
                trip1 = new EndOfDayData();
                trip1.Trip = "";
                trip1.StartTime = "Total time:";
                SM.Debug("Total time is:" + totalTime);
                // Formats totalTime as hours, minutes and seconds, each padded to two digits: 3725
                // s gives "01:02:05". More than 99 hours prints all hour digits.
                trip1.StartAddress = string.Format("{0:00}", totalTime / 3600) + ":" + string.Format("{0:00}", (totalTime % 3600) / 60) + ":" + string.Format("{0:00}", totalTime % 60);
                trip1.StopTime = "";
                trip1.StopAddress = "Total distance:";
                if (StaticMembers.isInMile)
                {
                    trip1.Distance = (Math.Round(total_distance * 0.621371192 * 1000)/1000).ToString();
                }
                else
                {
                    trip1.Distance = total_distance.ToString();
                }

                endOfDayDataL.Add(trip1);
            }

            // report_keys is only filled for these map types, so other types have nothing to
            // remove.
            if((StaticMembers.MapType == MapTYPE.GIS) || (StaticMembers.MapType == MapTYPE.MapQuest)){
                
                foreach(string key_one in report_keys){
                    StaticMembers.IdReportHS.Remove(key_one);
                }
                report_keys.Clear();
            }

            return endOfDayDataL;

        }



    }
}
