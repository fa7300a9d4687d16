/*
 * Builds one summary row per vehicle for a fleet report. In the usual mode it runs a fresh
 * CalcStops over each FleetIdandPos position list and sums the distances between stop-list
 * entries. It also counts trips and takes the first and last entries' times as the row's start and
 * stop. When StaticMembers.IsSMSLocationNotFleet is set, it instead copies each SMS_Location into
 * a FleetData row. Shared state is only read, apart from StaticMembers.NameReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using DraraLiaLib;
/// <summary>
/// Summary description for FleetDataObj
/// </summary>
/// 
namespace ReportsLibrary
{
    [DataObject]
    public class FleetDataObj
    {
        [DataObjectMethod(DataObjectMethodType.Select)]
        public List<FleetData> GetALL()
        {
            double distanceOneVehicle = 0.0;

            List<FleetData> fleetDataL = new List<FleetData>();


            if (!StaticMembers.IsSMSLocationNotFleet)
            {
                foreach (FleetIdandPos fip1 in StaticMembers.FleetPosList)
                {
                    CalcStops calc_pos1 = new CalcStops(true);
                    calc_pos1.get_position(fip1.Position);
                    try
                    {

                        // NameReport is set to each vehicle's name before that vehicle's CalcStops
                        // steps run, and is left holding the last vehicle's name after the loop.
                        // The steps share one try, so a failure in any of them skips the ones
                        // after it, for that vehicle only.
                        StaticMembers.NameReport = fip1.Name;
                        calc_pos1.calculate_zone();
                        calc_pos1.calc_zone_with_delta2();
                        calc_pos1.create_stop_list();
                    }
                    catch (Exception e1)
                    {
                        SM.Debug("Database connection failed" + e1.ToString());
                    }

                    if (StaticMembers.StartStop)
                    {
                        calc_pos1.StartStopCalc();
                        calc_pos1.StartStopCalcPosition();
                    }

                    // Reset for each vehicle, so every row carries only its own distance.
                    distanceOneVehicle = 0.0;

                    bool another_car = true;
                    int stp=0;
                    int strt=0;
                    int lastUnixTimeInSecs=0;
                    if (calc_pos1.StopsList.Count > 1)
                    {
                        Stops current1 = null;
                        foreach (Stops stopData1 in calc_pos1.StopsList)
                        {
                            if (current1 != null)
                            {
                                // This uses the same pairing rule as the end-of-day report: a stop
                                // followed by a move is skipped, and the next pair measures from
                                // that stop's end.
                                if ((current1.type != car_state_e.stop) || (stopData1.type != car_state_e.move))
                                {
                                    // another_car picks the start point. For the first pair, or
                                    // after a skipped pair, it is the current entry's stop;
                                    // otherwise it is the stop of the entry measured last.
                                    if (another_car)
                                    {
                                        stp = current1.stop;
                                        another_car = false;
                                    }
                                    else
                                    {
                                        stp = lastUnixTimeInSecs;
                                    }
                                    strt = stopData1.start;
                                    lastUnixTimeInSecs = stopData1.stop;
                                    distanceOneVehicle = distanceOneVehicle + calc_pos1.calcDistance(stp, strt);
                                }
                                else
                                {
                                    another_car = true;
                                }



                            }
                            current1 = stopData1;


                        }

                    }

                    //Calc Trips

                    int trips = 0;
                    Stops current = null;
                    // Counts one trip for each move entry and one more for each stop that directly
                    // follows a stop: [move, stop, stop, move, stop] gives 2 + 1 = 3.
                    foreach (Stops stopData1 in calc_pos1.StopsList)
                    {
                        if (stopData1.type == car_state_e.move)
                        {
                            trips++;
                        }


                        if ((current != null) && (current.type == car_state_e.stop) && (stopData1.type == car_state_e.stop))
                        {
                            trips++;
                        }



                        current = stopData1;
                    }

                    FleetData fleetdat = new FleetData();
                    fleetdat.Name = fip1.Name;
                    // Miles are rounded to three decimals, as in the end-of-day report; kilometres
                    // are printed unrounded.
                    if (StaticMembers.isInMile)
                    {
                        fleetdat.Distance = (Math.Round(distanceOneVehicle * 0.621371192 * 1000)/1000).ToString();
                    }
                    else
                    {
                        fleetdat.Distance = distanceOneVehicle.ToString();
                    }

                    // With fewer than two entries, Trips is "0" and Start and Stop stay empty,
                    // whatever the counting loop found.
                    if ((calc_pos1.StopsList.Count == 0) || (calc_pos1.StopsList.Count == 1))
                    {
                        fleetdat.Trips = "0";
                    }
                    else
                    {
                        fleetdat.Trips = trips.ToString();
                    }

                    fleetdat.Start = "";
                    fleetdat.Stop = "";
                    if ((calc_pos1.StopsList.Count != 0) && (calc_pos1.StopsList.Count != 1))
                    {
                        if (StaticMembers.is24hours)
                        {
                            // Start is the first entry's stop field and Stop is the last entry's
                            // start field.
                            fleetdat.Start = new ConvertDT().GetDTLocalFromSeconds(((Stops)calc_pos1.StopsList[0]).stop).ToString("MM/dd/yyyy HH:mm:ss");

                            fleetdat.Stop = new ConvertDT().GetDTLocalFromSeconds(((Stops)calc_pos1.StopsList[calc_pos1.StopsList.Count - 1]).start).ToString("MM/dd/yyyy HH:mm:ss");

                        }
                        else
                        {
                            fleetdat.Start = new ConvertDT().GetDTLocalFromSeconds(((Stops)calc_pos1.StopsList[0]).stop).ToString("MM/dd/yyyy hh:mm:ss tt");

                            fleetdat.Stop = new ConvertDT().GetDTLocalFromSeconds(((Stops)calc_pos1.StopsList[calc_pos1.StopsList.Count - 1]).start).ToString("MM/dd/yyyy hh:mm:ss tt");

                        }
                    }

                    fleetDataL.Add(fleetdat);
                }

            }
            else
            {
                foreach (SMS_Location sms_loc in StaticMembers.SMSLocList)
                {
                    FleetData fleetRow1 = new FleetData();
                    fleetRow1.Name = sms_loc.Name;
                    // The SMS columns reuse the fleet fields: Data goes in Start, Address in Stop,
                    // Time in Trips and Text_mess in Distance.
                    fleetRow1.Start = sms_loc.Data;
                    fleetRow1.Stop = sms_loc.Address;
                    fleetRow1.Trips = sms_loc.Time;
                    fleetRow1.Distance = sms_loc.Text_mess;

                    fleetDataL.Add(fleetRow1);

                }

            }

            return fleetDataL;

        }


    }
}
