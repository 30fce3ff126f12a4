/*
 * Maps a row id to a vessel level and hatch.
 */
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class ReconciliationRowStats
    {
        public int RowID { get; set; }
        public string VesselLevel { get; set; }
        public string VesselHatch { get; set; }
    }
}
