/*
 * Holds one result record: an ID, a location, an optional row, a status, a return code and a
 * duplicates string.
 */
using Android.Runtime;

namespace LMSMobile.Classes
{
    public class ManifestTrainResult
    {
        public int ID { get; set; }
        public int LocationID { get; set; }
        public int? RowID { get; set; }
        public int StatusID { get; set; }
        public int ReturnCode { get; set; }
        public string Duplicates { get; set; }
    }
}
