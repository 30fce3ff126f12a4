/*
 * Holds one wagon's weights, packet limit and rail operator as plain properties; the weights and
 * the limit are nullable, but RailOperatorID always has a value.
 */
namespace LMSShared.Model
{
    public class WagonsResult : DatabaseEntity
    {
        public string WagonNumber { get; set; }
        public int RailOperatorID { get; set; }
        public float? NetWeight { get; set; }
        public int? MaxPackets { get; set; }
        public float? MaxGrossWeight { get; set; }
        public float? TareWeight { get; set; }
        public bool ForPreAdvise { get; set; }
        public string RailOperator { get; set; }
    }
}
