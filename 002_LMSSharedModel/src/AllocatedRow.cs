/*
 * Holds one flat allocated-row record with principal, job, vessel, lot, species, grade, treatment,
 * length and volume fields. It derives from DatabaseEntity and adds no behaviour, so every
 * property is a plain settable value.
 */
namespace LMSShared.Model
{
    public class AllocatedRow : DatabaseEntity
    {
        public string RowName { get; set; }
        public string Principal { get; set; }
        public string PrincipalShort { get; set; }
        public string JobNumber { get; set; }
        public string VesselName { get; set; }
        public string ConveyanceReferenceNumber { get; set; }
        public string LotNumber { get; set; }

        /// <summary>
        /// Nullable number kept beside the string LotNumber; nothing here keeps the two in step.
        /// </summary>
        public int? LotNumberNumber { get; set; }

        public string Species { get; set; }

        public string Grade { get; set; }        

        public string Treatment { get; set; }

        public float SaleLength { get; set; }
        public float CutLength { get; set; }

        public string AllocationType { get; set; }

        public decimal? Volume { get; set; }

        /// <summary>
        /// RowVolume is a non-nullable decimal that reads 0 when unset, unlike the nullable Volume
        /// above.
        /// </summary>
        public decimal RowVolume { get; set; }

        public string PhytoStatus { get; set; }
    }
}
