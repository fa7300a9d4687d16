using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DraraLiaLib
{
    /// <summary>
    /// The report's inputs, filled by the dispatch program before it shows a report and read by
    /// the report data objects.
    /// </summary>
    public static class StaticMembers
    {
        // Zone sizes, scaled by 0.00001 to degrees; IDLETime is in minutes.
        public static double Delta1 = 0;
        public static double Delta2 = 0;
        public static int IDLETime = 0;
        // Last stop number handed out; each new stop takes the next one as its name.
        public static int AddrCnt = 0;

        public static string NameReport = "";
        // Vehicle name -> VehicleForReports.
        public static Hashtable vehicleHT = new Hashtable();
        // PositionData of the vehicle named by NameReport.
        public static ArrayList PositionList = new ArrayList();
        public static List<FleetIdandPos> FleetPosList = new List<FleetIdandPos>();
        public static List<SMS_Location> SMSLocList = new List<SMS_Location>();
        public static List<SpeedData> SpeedingList = new List<SpeedData>();
        public static List<ONOFFData> ONOFFList = new List<ONOFFData>();
        public static List<LandData> LandList = new List<LandData>();
        public static List<StopData> HistDataReport = new List<StopData>();

        public static bool IsHistroyNotStop = false;
        public static bool IsIdle = false;
        public static bool StartStop = false;
        public static bool LATLNGforDinamicReports = false;
        public static bool is24hours = false;
        public static bool isInMile = false;
        public static bool IsSMSLocationNotFleet = false;
        public static MapTYPE MapType = MapTYPE.MapQuest;
        public static rep_type ReportType = rep_type.SV_SPD;

        // Address lookups the report asks for, and the answers: stop name -> address, "no
        // address" until the program's lookup thread writes it.
        public static ConcurrentQueue<AddrAndID> AddrGISQueue = new ConcurrentQueue<AddrAndID>();
        public static Hashtable IdReportHS = Hashtable.Synchronized(new Hashtable());
    }
}
