/*
 * Nested data shapes: ATSLocation holds a list of ATSJob entries, AtsTrailerDataForTractor holds a
 * list of Face results for one trailer, and ATSUnitdata carries a ticket's failure reason and
 * specification. None derive from DatabaseEntity and none contain logic.
 */
using System.Collections.Generic;

namespace LMSShared.Model
{
    public class ATSLocation
    {
        public int LocationID { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// Not initialised, so it stays null until assigned and callers iterating it must handle
        /// null.
        /// </summary>
        public List<ATSJob> Jobs { get; set; }
    }

    public class ATSJob
    {
        public int JobID { get; set; }
        public string Job { get; set; }
        public bool Completed { get; set; }
    }

    public class AtsTrailerDataForTractor
    {
        public int ID { get; set; }
        public int TruckID { get; set; }
        public string ProcessedAt { get; set; }
        /// <summary>
        /// Nullable long, unlike the int IDs around it.
        /// </summary>
        public long? LiftID { get; set; }
        public bool FailedtoProcess { get; set; }
        public string Trailer { get; set; }
        /// <summary>
        /// Not initialised either, so a trailer with no faces assigned reads null rather than an
        /// empty list.
        /// </summary>
        public List<Face> Faces { get; set; }
        public string Gang { get; set; }
        public string Place { get; set; }
        public string Vessel { get; set; }
        public string Berth { get; set; }
        public string Tractor { get; set; }
        public bool GangAllocated { get; set; }
    }

    public class Face
    {
        public string FaceName { get; set; }
        public int FaceNumber { get; set; }
        /// <summary>
        /// Nullable, giving three states: true, false, or null when not set.
        /// </summary>
        public bool? Successful { get; set; }
        public string FailReason { get; set; }
    }

    public class ATSUnitdata
    {
        public int ID { get; set; }
        public string Ticket { get; set; }
        public string FailReason { get; set; }
        public string LogSpecification { get; set; }
    }

}
