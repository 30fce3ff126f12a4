/*
 * Holds a booking reference for a location, with agent, shipper, order and container release
 * details. The reference number and the agent and shipper ids go through setters that compare the
 * new value with the stored one and, on a difference, store it and set the inherited Changed flag.
 * The other members are plain auto-properties that never set Changed.
 */
namespace LMSShared.Model
{
    public class BookingReferenceModel : DatabaseEntity
    {
        public int LocationID { get; set; }
        private string _BookingReferenceNumber;
        public string BookingReferenceNumber
        {
            get { return _BookingReferenceNumber; }
            set
            {
                if (_BookingReferenceNumber != value)
                {
                    _BookingReferenceNumber = value;
                    Changed = true;
                }
                // Unlike AgentID and ShipperID, the change notice here is raised on every
                // assignment, even of an equal value; only the Changed flag depends on the
                // comparison.
                OnPropertyChanged("BookingReferenceNumber");

            }
        }

        private int? _AgentID;
        public int? AgentID
        {
            get { return _AgentID; }
            set
            {
                if (_AgentID != value)
                {
                    _AgentID = value;
                    Changed = true;
                    OnPropertyChanged("AgentID");
                }
            }
        }
        public string Agent { get; set; }
        public string AgentShort { get; set; }
        public string ContainerRelease { get; set; }

        public int? OrderId { get; set; }


        private int? _ShipperID;
        public int? ShipperID
        {
            get { return _ShipperID; }

            set
            {
                if (_ShipperID != value)
                {
                    _ShipperID = value;
                    Changed = true;
                    OnPropertyChanged("ShipperID");
                }
            }
        }
        public bool? DeActivate { get; set; }
    }
}
