/*
 * Links a trailer to a gang and job, with colour, job number and vessel name alongside; TrailerID
 * is the only non-nullable number.
 */
namespace LMSShared.Model
{
    public class GangTrailer : DatabaseEntity
    {
        public int? GangID { get; set; }
        public int TrailerID { get; set; }
        public int? GangNumber { get; set; }
        public int? JobID { get; set; }
        public string Colour { get; set; }
        public string JobNumber { get; set; }
        public string VesselName { get; set; }
    }
}
