/*
 * Summarises one rake of a train for display: name, order, wagon and packet counts, colour, and
 * principal, destination and rail operator ids. Only Expandable and PPLDestinationCarrierList
 * raise notifications, and neither marks the inherited Changed flag.
 */
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class RakeResult : DatabaseEntity
    {
        public string RakeName { get; set; }
        public int? TrainID { get; set; }
        public int Sequence { get; set; }
        public string SelectedColor { get; set; }
        public int RakeWagonCount { get; set; }
        public int? LoadedPackets { get; set; }
        public int? EmptyWagons { get; set; }
        public int? UnscaledDockets { get; set; }
        public int WagonsWithDestination { get; set; }
        public int? RecipientMarshallerID { get; set; }

        //Added in 3.2
        bool _Expandable = false;
        public bool Expandable
        {
            get
            {
                return _Expandable;
            }
            set
            {
                // Notifies only on an actual change; the value starts false.
                if (_Expandable != value)
                {
                    _Expandable = value;
                    OnPropertyChanged("Expandable");
                }
            }
        }
        public string WagonCountStatus { get; set; }

        PPLDestinationCarrier _PPLDestinationCarrierList;
        public PPLDestinationCarrier PPLDestinationCarrierList
        {
            get
            {
                return _PPLDestinationCarrierList;
            }
            set
            {
                // The test compares references, since PPLDestinationCarrier defines no equality,
                // so assigning a different object with identical contents still notifies.
                if (_PPLDestinationCarrierList != value)
                {
                    _PPLDestinationCarrierList = value;
                    OnPropertyChanged("PPLDestinationCarrierList");
                }
            }
        }

        public int? PrincipalID { get; set; }
        public int? DestinationLocationID { get; set; }
        public int RailOperatorID { get; set; }
    }
}
