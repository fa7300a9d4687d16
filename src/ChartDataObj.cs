/*
 * Builds pie-chart slices as ChartData label and count pairs from report rows held in
 * StaticMembers, choosing what to chart by StaticMembers.ReportType. GetSpeedingChart reads
 * SpeedingList and GetAllAlarmChart reads HistDataReport. Each returns an empty list when its
 * source is null or the report type matches none of its branches. Numeric values are counted into
 * fixed bands, and time values are grouped by equal Time.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using DraraLiaLib;
/// <summary>
/// Summary description for ChartDataObj
/// </summary>
/// 
namespace ReportsLibrary
{

    //Class for PieChart
    [DataObject]
    public class ChartDataObj
    {
        
        /// <summary>
        /// The two ReportType checks are separate ifs, but ReportType holds one value, so at most
        /// one branch adds slices.
        /// </summary>
        public List<ChartData> GetSpeedingChart()
        {
            List<ChartData> lstchart = new List<ChartData>();

            if (StaticMembers.SpeedingList != null)
            {                                  
                if(StaticMembers.ReportType == rep_type.SV_SPD)
                {
                    // Each row is a half-open range [low, high), so a value equal to a high bound
                    // falls into the next band. Values below 20, or at 400 and above, are not
                    // counted, and bands with no values get no slice. For example, speeds 45, 55
                    // and 60 with isInMile set give "Between 20 and 50 mph" 1 and "Between 50 and
                    // 70 mph" 2.
                    int[,] bands = { {20, 50}, {50, 70}, {70, 90}, {90, 400}};
                    List<string> speed_list_s = new List<string>();
                    int bandCount;

                    foreach (SpeedData speed1 in StaticMembers.SpeedingList)
                    {
                        speed_list_s.Add(speed1.Speed);
                    }

                    for (int i = 0; i < bands.GetLength(0); i++)
                    {
                       
                            // Int32.Parse runs on every string again for each band. A speed that
                            // is not a whole number throws out of this method, since nothing here
                            // catches it.
                            bandCount = (from r in speed_list_s.Select(Int32.Parse)
                                                where r >= bands[i, 0] && r < bands[i, 1]
                                                select r
                                                ).Count();

                            if (bandCount > 0)
                            {
                                lstchart.Add(new ChartData(string.Format("Between {0} and {1} {2}", bands[i, 0], bands[i, 1], StaticMembers.isInMile ? "mph" : "km/h"), bandCount));
                            }
                    }
                }
                
                if (StaticMembers.ReportType == rep_type.SV_IDLE)
                {
                    var timeGroups =
                    from n in StaticMembers.SpeedingList
                    group n by n.Time into g
                    select new
                    {
                        Name = g.Key,
                        Count = g.Count()
                    };

                    // Slices are added only when there are at least two distinct Time values; a
                    // single group or none leaves the list empty.
                    if (timeGroups.Count() > 1)
                    {
                        foreach (var timeGroup in timeGroups)
                        {
                            lstchart.Add(new ChartData(timeGroup.Name.ToString(),timeGroup.Count));
                        }

                    }

                }


            }                          

            return lstchart;
        }

        public List<ChartData> GetAllAlarmChart()
        {
            List<ChartData> lstchart = new List<ChartData>();

            if (StaticMembers.HistDataReport != null)
            {


                if (StaticMembers.ReportType == rep_type.START_STOP_IDLE)
                {
                    var timeGroups =
                    from n in StaticMembers.HistDataReport
                    group n by n.Time into g
                    select new
                    {
                        Name = g.Key,
                        Count = g.Count()
                    };

                    // Unlike the SV_IDLE branch, every group is added, even when there is only
                    // one.
                    foreach (var timeGroup in timeGroups)
                    {
                        lstchart.Add(new ChartData(timeGroup.Name.ToString(),timeGroup.Count));
                    }
                }


                if (StaticMembers.ReportType == rep_type.STOP)
                {
                    // Same banding as the speed chart, but the lowest band starts at 0, so
                    // durations from 0 to 39 are counted. Each Duration must parse as a whole
                    // number.
                    int[,] bands = { { 0, 40 }, { 40, 70 }, { 70, 90 }, { 90, 400 } };
                    List<string> duration_list_s = new List<string>();
                    int bandCount;
                    foreach (StopData stopRow in StaticMembers.HistDataReport)
                    {
                        duration_list_s.Add(stopRow.Duration);
                    }

                    for (int i = 0; i < bands.GetLength(0); i++)
                    {
                        bandCount = (from r in duration_list_s.Select(Int32.Parse)
                               where r >= bands[i, 0] && r < bands[i, 1]
                               select r
                                               ).Count();
                        if (bandCount > 0)
                        {
                            lstchart.Add(new ChartData(string.Format("Between {0} and {1} {2}", bands[i, 0], bands[i, 1], StaticMembers.isInMile ? "mph" : "km/h"), bandCount));
                        }
                    }
                }



            }
            return lstchart;
        }
    }
  }
