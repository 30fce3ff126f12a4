/*
 * Flat record of one log keyed by ID and barcode, holding status, principal, location, order, lot,
 * specification, lift, vessel, docket, row and yard values. It does not derive from DatabaseEntity
 * and has no change notification.
 */
namespace LMSShared.Model
{
    public class LogByLiftNumber
    {
        public int ID { get; set; }

        public string Barcode { get; set; }

        /// <summary>
        /// StatusID, LotID, GradeID and TreatmentID are nullable, while PrincipalID, LocationID,
        /// OrderID, SpeciesID, RowID and YardID are not and read 0 when unset.
        /// </summary>
        public int? StatusID { get; set; }
        public string Status { get; set; }

        public int PrincipalID { get; set; }
        public string Principal { get; set; }
        public string PrincipalShort { get; set; }

        public int LocationID { get; set; }
        public string Location { get; set; }

        public int OrderID { get; set; }
        public string JobNumber { get; set; }

        public string ConveyanceReferenceNumber { get; set; }

        public int? LotID { get; set; }
        public string LotNumber { get; set; }

        public int LogSpecificationID { get; set; }

        public int SpeciesID { get; set; }
        public string Species { get; set; }

        public int? GradeID { get; set; }
        public string Grade { get; set; }

        public int? TreatmentID { get; set; }
        public string Treatment { get; set; }

        public float CutLength { get; set; }
        public float SaleLength { get; set; }

        /// <summary>
        /// Volume is nullable here, unlike CutLength and SaleLength, which read 0 when unset.
        /// </summary>
        public float? Volume { get; set; }

        public bool AutoReconcile { get; set; }

        public string LiftNumber { get; set; }
        public string VesselHatch { get; set; }
        public string VesselLevel { get; set; }

        public string DocketNumber { get; set; }

        public int RowID { get; set; }
        public string RowName { get; set; }

        public int YardID { get; set; }
        public string YardName { get; set; }
    }
}
