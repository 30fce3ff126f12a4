/*
 * Holds a vessel lift's status and number, plus the vessel space and lot ids it links to.
 */
namespace LMSShared.Model
{
    public class AddVesselLift : DatabaseEntity
    {
        public string Status { get; set; }
        public int Liftnumber { get; set; }
        public int VesselSpaceId;
        public int LotId;
    }
}
