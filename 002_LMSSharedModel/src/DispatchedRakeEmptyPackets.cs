/*
 * Flat row describing one packet on a wagon within a rake, and optionally a train, with load and
 * destination locations and their dockets. It is a plain data holder without change tracking or
 * notifications.
 */
namespace LMSShared.Model
{
    public class DispatchedRakeEmptyPackets
    {
        public int? TrainID { get; set; }

        public int RakeID { get; set; }

        public int WagonLoadID { get; set; }

        public int PacketID { get; set; }

        public int? LoadLocationID { get; set; }

        public int? DestinationLocationID { get; set; }

        public string Train { get; set; }

        public string RakeName { get; set; }

        public string WagonNumber { get; set; }

        public string PacketNumber { get; set; }

        public int? LoadLocationDocketID { get; set; }

        public int? DestinationLocationDocketID { get; set; }
        public int? LogSpecificationID { get; set; }
    }
}
