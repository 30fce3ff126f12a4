/*
 * A plain link between a packet, its docket, and the wagon load and wagon it sits on, with no
 * change notification and no base class.
 */
namespace LMSShared.Model
{
    public class WagonPacket
    {
        public string DocketNumber { get; set; }
        public int? LoadLocationDocketID { get; set; }
        public int PacketID { get; set; }
        public string PacketNumber { get; set; }
        public int WagonLoadID { get; set; }
        public string WagonNumber { get; set; }
    }
}
