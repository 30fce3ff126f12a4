/*
 * Links a weighbridge to a location with a default flag; the subclass adds a weighbridge ID and an
 * optional principal link.
 */
namespace LMSShared.Model
{
    public class WeighBridge : DatabaseEntity
    {
        public int LocationID { get; set; }
        public bool IsDefault { get; set; }
    }

    public class PrincipalWeighBridge : WeighBridge
    {
        public int WeighBridgeID { get; set; }
        public int? PrincipalID { get; set; }
    }
}
