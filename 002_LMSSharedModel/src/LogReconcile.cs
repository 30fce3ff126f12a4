/*
 * Entity keyed by a required OrderID with a nullable LogID, carrying barcode, principal, spec
 * names, sale length, lot, hatch, level, lift, status and location; it has no behaviour.
 * LiftNumber is text here, as in LogByOrder.
 */
namespace LMSShared.Model
{
    using System;

    public class LogReconcile : DatabaseEntity
    {
        public int OrderID { get; set; }

        public int? LogID { get; set; }

        public string Barcode { get; set; }

        public string Principal { get; set; }

        public string Species { get; set; }

        public string Grade { get; set; }

        public string Treatment { get; set; }

        public float? SaleLength { get; set; }

        public string LotNumber { get; set; }

        public string Hatch { get; set; }

        public string Level { get; set; }

        public string LiftNumber { get; set; }

        public DateTime? LiftDate { get; set; }

        public string Status { get; set; }

        public int? StatusID { get; set; }

        public string Location { get; set; }

        public int? LogSpecificationID { get; set; }

        public int? LotID { get; set; }
    }
}
