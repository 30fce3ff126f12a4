/*
 * Carries one packet's photo file name, raw image bytes, taken flag and date text, background,
 * truck flag, and its linked docket and wagon numbers.
 */
namespace LMSShared.Model
{
    //This class is a helper class to save activecards.
    public class PersistentPacket
    {
        public string PhotoFileName { get; set; }
        public string Packetinfo { get; set; }
        public byte[] RowImage { get; set; }
        public bool PhotoTaken { get; set; }
        public string photoDate { get; set; }
        public bool IsTruckPacket { get; set; }
        public string BackGround { get; set; }
        public string AssociatedDocketNumber { get; set; }
        public string WagonNumber { get; set; }
    }
}
