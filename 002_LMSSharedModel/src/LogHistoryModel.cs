/*
 * Flat history snapshot of one log: measurements, principal, carrier, location and docket details,
 * species, grade and treatment with names and short names, row, yard and status, plus user and
 * date for scaling, check scaling, rejection and regrade. It derives from DatabaseEntity and holds
 * only auto-properties, with no derived values.
 */
using System;

namespace LMSShared.Model
{
    public class LogHistoryModel : DatabaseEntity
    {
        public string Barcode { get; set; }

        /// <summary>
        /// Nullable, so a record without a date reads as null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? Date { get; set; }

        public float? SED1 { get; set; }

        public float? SED2 { get; set; }

        /// <summary>
        /// AvgSED is stored beside SED1 and SED2, not computed from them, so the three can disagree
        /// if set separately.
        /// </summary>
        public float? AvgSED { get; set; }

        public float? Volume { get; set; }

        public float? Weight { get; set; }

        public string Condition { get; set; }

        public bool Ticketed { get; set; }

        /// <summary>
        /// PrincipalID, LocationID, DocketID and LogSpecificationID are non-nullable and read 0
        /// when unset, whereas the species, grade, treatment, log type, row, yard, status and
        /// reject code IDs are nullable.
        /// </summary>
        public int PrincipalID { get; set; }
        public string Principal { get; set; }
        public string PrincipalShort { get; set; }

        public string Carrier { get; set; }

        public int LocationID { get; set; }
        public string Location { get; set; }

        public string DocketNumber { get; set; }
        public string Truck { get; set; }
        public string Trailer { get; set; }

        public int DocketID { get; set; }

        public int LogSpecificationID { get; set; }

        public int? SpeciesID { get; set; }
        public string Species { get; set; }
        public string SpeciesShort { get; set; }

        public int? GradeID { get; set; }
        public string Grade { get; set; }
        public string GradeShort { get; set; }

        public int? TreatmentID { get; set; }
        public string Treatment { get; set; }
        public string TreatmentShort { get; set; }

        public float? CutLength { get; set; }
        public float? SaleLength { get; set; }

        public int? LogTypeID { get; set; }
        public string LogType { get; set; }

        public int? RowID { get; set; }
        public string RowName { get; set; }

        public int? YardID { get; set; }
        public string YardName { get; set; }

        public int? StatusID { get; set; }
        public string Status { get; set; }

        public DateTime? ScaleDate { get; set; }

        public string ScaleUser { get; set; }

        public DateTime? CheckScaleDate { get; set; }

        public string CheckScaleUser { get; set; }

        public DateTime? RejectDate { get; set; }

        public string RejectUser { get; set; }

        public int? RejectCodeID { get; set; }
        public string RejectCode { get; set; }

        public DateTime? RegradeDate { get; set; }

        public string RegradeUser { get; set; }
    }
}
