/*
 * Describes one vessel lift within an order: its lot, hatch and level, specification, counts from
 * image and scanning, start and end times, review state, and gang and crane details. All members
 * are plain properties, and none of them set the inherited Changed flag.
 */
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class VesselLiftsByOrder : DatabaseEntity
    {
        public int? LogImageID { get; set; }
        public int LotID { get; set; }
        public int StatusID { get; set; }
        public string Status { get; set; }
        public int Liftnumber { get; set; }
        public string MasterTally { get; set; }
        public string LotNumber { get; set; }
        public string Hatch { get; set; }
        public string Level { get; set; }
        public string LogSpec { get; set; }
        public string UOM { get; set; }
        /// <summary>
        /// DispatchedJAS is decimal, unlike the float volumes in other models, so it keeps exact
        /// decimal digits.
        /// </summary>
        public decimal DispatchedJAS { get; set; }
        public int ImageLogCount { get; set; }
        public int Scanned { get; set; }
        public int NNCount { get; set; }
        /// <summary>
        /// Commenced and Completed are nullable, so a lift can lack either time.
        /// </summary>
        public System.DateTime? Commenced { get; set; }
        public System.DateTime? Completed { get; set; }
        public string PhotoAvailable { get; set; }
        public int LogSpecificationID { get; set; }
        public int OrderID { get; set; }
        public int VesselSpaceID { get; set; }
        public bool Reviewed { get; set; }
        public string ReviewUser { get; set; }
        public string Conveyance { get; set; }
        public string Principal { get; set; }
        public int? JobID { get; set; }
        public int? LotPartialID { get; set; }
        public int StoSStatusID { get; set; }
        public int? GangNumber { get; set; }

        public int? GangShiftID { get; set; }

        public string CraneType { get; set; }
    }
}
