/*
 * A record for one loaded docket, derived from DatabaseEntity. It holds counts, specification,
 * carrier and vehicle details, and the docket image, either as Photo bytes or as imagePath
 * together with the StoredInAzure flag. Nothing here sets Changed.
 */
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class LoadedDocket : DatabaseEntity
    {
        public int? LoadLocationDocketID { get; set; }
        public int LogCount { get; set; }
        public string DocketNumber { get; set; }
        public string LogSpec { get; set; }
        public int? LogSpecificationID { get; set; }
        public int? PrincipalID { get; set; }
        public byte[] Photo { get; set; }
        public int Scanned { get; set; }
        public string OpID { get; set; }
        public int? CarrierID { get; set; }
        public string Truck { get; set; }
        public string Trailer { get; set; }
        public string imagePath { get; set; }
        public bool StoredInAzure { get; set; }
    }
}
