/*
 * Flat dashboard record for one truck, combining job, trailer, gang, lift and front and back
 * results with failure, machine, specification and lot fields. It derives from DatabaseEntity and
 * every value is a plain settable property.
 */
namespace LMSShared.Model
{
    public class DashboardData : DatabaseEntity
    {
        public int TruckID { get; set; }
        /// <summary>
        /// JobID is nullable while TruckID is not, so a row can exist for a truck with no job.
        /// </summary>
        public int? JobID { get; set; }
        public string Location { get; set; }
        public string JobNumber { get; set; }
        public string TT { get; set; }
        public string Trailer { get; set; }
        public string Gang { get; set; }
        public string Result { get; set; }
        /// <summary>
        /// Held as a string rather than a date, so any formatting is left to whoever fills it.
        /// </summary>
        public string ProcessedAt { get; set; }
        public string Lift { get; set; }
        public string LiftResult { get; set; }
        public string Front1 { get; set; }
        public string Back1 { get; set; }
        public string Front2 { get; set; }
        public string Back2 { get; set; }
        public string FailReason { get; set; }
        public string MachineId { get; set; }
        public string LogSpecification { get; set; }
        public string LotNumber { get; set; }
    }
}
