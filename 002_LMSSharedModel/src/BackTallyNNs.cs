/*
 * Plain back-tally record pairing a barcode and task with piece, scanned and NN counts and the
 * specification, yard and row fields; it does not derive from DatabaseEntity and has no logic.
 */
namespace LMSShared.Model
{
    public class BackTallyNNs
    {       

        public string Barcode { get; set; }

        public int TaskID { get; set; }

        public int? Pieces { get; set; }

        public int? ScannedCount { get; set; }
        public int? NNCount { get; set; }

        public string PrincipalShort { get; set; }

        public string Species { get; set; }

        public string Grade { get; set; }

        public float SaleLength { get; set; }

        public string Treatment { get; set; }

        public int LogSpecID { get; set; }

        public string YardName { get; set; }
        public string RowName { get; set; }

        public int? TargetRowID { get; set; }

        /// <summary>
        /// Nullable, so an untouched row reads as null rather than false.
        /// </summary>
        public bool? Selected { get; set; }

    }
}
