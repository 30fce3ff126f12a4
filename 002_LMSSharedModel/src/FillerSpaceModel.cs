/*
 * Record for one filler-space entry tied to a vessel space and job, with bale, weight, sequence,
 * hatch and level values; every numeric value here is nullable.
 */
namespace LMSShared.Model
{
    public class FillerSpaceModel : DatabaseEntity
    {
        public int? VesselSpaceID { get; set; }
        public int? JobID { get; set; }
        public int? Bale { get; set; }
        public decimal? Weight { get; set; }
        public int? Sequence { get; set; }
        public int? FillerSpaceBale { get; set; }
        public string Hatch { get; set; }
        public string Level {get; set;}       
    }
}
