/*
 * Records one movement of a log from one point to another, with date, user, reason and reference,
 * plus principal, carrier, location, docket and specification details; auto-properties only on a
 * DatabaseEntity.
 */
using System;

namespace LMSShared.Model
{
    public class LogMovementModel : DatabaseEntity
    {
        public string Barcode { get; set; }

        public DateTime? Date { get; set; }

        public string User { get; set; }

        /// <summary>
        /// FromID and ToID are nullable and paired with the From and To names; nothing here keeps
        /// an id and its name in step.
        /// </summary>
        public int? FromID { get; set; }
        public string From { get; set; }

        public int? ToID { get; set; }
        public string To { get; set; }

        public string Reason { get; set; }

        public string Reference { get; set; }

        /// <summary>
        /// PrincipalID is nullable here, unlike in LogHistoryModel, while LocationID, DocketID and
        /// LogSpecificationID still read 0 when unset.
        /// </summary>
        public int? PrincipalID { get; set; }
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
    }
}
