/*
 * Extends LogSearchResult with lift, vessel hatch and level, container and vessel IDs, adjusted
 * weight and reconciliation flags, adding no behaviour.
 */
namespace LMSShared.Model
{
    /// <summary>
    /// LogByOrder entity
    /// </summary>
    public class LogByOrder : LogSearchResult
    {
        public bool? AdjustedPostReconciliation { get; set; }

        public string PrincipalShort { get; set; }

        public string ForestOwnerShort { get; set; }

        public string ConveyanceReferenceNumber { get; set; }

        public string DischargePort { get; set; }

        /// <summary>
        /// Non-nullable, unlike GradeID and TreatmentID, so it is 0 when unset.
        /// </summary>
        public int SpeciesID { get; set; }

        public int? GradeID { get; set; }

        public int? TreatmentID { get; set; }

        /// <summary>
        /// A plain float beside the inherited AvgSEDinCM; nothing here derives one from the other.
        /// </summary>
        public float AvgSED { get; set; }

        public bool AutoReconcile { get; set; }

        /// <summary>
        /// Text here, while LogByLift stores LiftNumber as int?.
        /// </summary>
        public string LiftNumber { get; set; }

        public string VesselHatch { get; set; }

        public string VesselLevel { get; set; }

        public int? ContainerID { get; set; }

        public int? VesselID { get; set; }

        public string Location { get; set; }

        public bool? Empty { get; set; }

        public float? AdjustedWeight { get; set; }

        public int? LogInfo { get; set; }

        public bool? DCStatusMissing { get; set; }

        public string LotIDs { get; set; }

        public bool? ChangedBit { get; set; }
    }
}
