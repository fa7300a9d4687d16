// Stand-in for the map's reverse-geocoding service and the dispatch program's address lookup
// thread: no geocoder can be reached or shipped here. The address it writes is made from the
// coordinates it is given.
using System;
using System.Globalization;
using System.Threading;
using DraraLiaLib;

namespace ReportsStubs
{
    public static class Geocoder
    {
        private static Thread worker;

        /// <summary>
        /// Starts the lookup thread once: it answers each AddrAndID a report queues on
        /// StaticMembers.AddrGISQueue by writing an address into StaticMembers.IdReportHS.
        /// </summary>
        public static void Start()
        {
            lock (typeof(Geocoder))
            {
                if (worker != null)
                    return;
                worker = new Thread(Run) { IsBackground = true };
                worker.Start();
            }
        }

        private static string Address(double lat, double lng)
        {
            return string.Format(CultureInfo.InvariantCulture, "near {0:0.0000} {1}, {2:0.0000} {3}", Math.Abs(lat), lat < 0 ? "S" : "N", Math.Abs(lng), lng < 0 ? "W" : "E");
        }

        private static void Run()
        {
            while (true)
            {
                AddrAndID lookup;
                if (!StaticMembers.AddrGISQueue.TryDequeue(out lookup))
                {
                    Thread.Sleep(20);
                    continue;
                }
                // The report queues a lookup before it sets its key to "no address": wait a while
                // for that, then drop the lookup.
                string key = lookup.id.ToString();
                for (int tries = 0; tries < 100 && (string)StaticMembers.IdReportHS[key] != "no address"; tries++)
                    Thread.Sleep(10);
                lock (StaticMembers.IdReportHS.SyncRoot)
                {
                    if ((string)StaticMembers.IdReportHS[key] == "no address")
                        StaticMembers.IdReportHS[key] = Address(lookup.lat, lookup.lng);
                }
            }
        }
    }
}
