/*
 * Entity tying a Barcode to a LiftNumber, lot, hatch and level, with scan details and LogVolume;
 * it has no behaviour. LiftNumber is int? here, a string in LogByOrder and LogReconcile.
 */
namespace LMSShared.Model
{
    using System;
    using System.Runtime.CompilerServices;

    public class LogByLift : DatabaseEntity
    {
        public string Barcode { get; set; }

        public int? LiftNumber { get; set; }

        public string ScanUser { get; set; }

        public string LotNumber { get; set; }

        public string Hatch { get; set; }

        public string Level { get; set; }

        public string Principal { get; set; }

        public string LogSpec { get; set; }

        public string UOM { get; set; }

        public decimal? LogVolume { get; set; }

        public DateTime? ScanDate { get; set; }
    }
}
