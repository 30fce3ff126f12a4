/*
 * Groups the packets on one wagon at a depot with the wagon's load, rake, sequence and number.
 * Only replacing the packet list sends a notification, and nothing here sets Changed.
 */
using LMSShared.Classes;
using System.Collections.Generic;

namespace LMSShared.Model
{
    public class WagonAtDepot : DatabaseEntity
    {
        public int WagonLoadID{ get; set; }

        public int RakeID { get; set; }

        public int Sequence { get; set; }

        public int WagonID { get; set; }

        public string WagonNumber { get; set; }

        public int? PrincipalID { get; set; }

        /// <summary>
        /// The list starts empty, so reads return a list unless null is assigned.
        /// </summary>
        private List<PacketAtDepot> _Packets = new List<PacketAtDepot>();

        public List<PacketAtDepot> Packets
        {
            get { return _Packets; }
            // The comparison is by reference, so adding or removing packets inside the current
            // list sends no notification.
            set
            {
                // Only a different list is stored and announced.
                if (_Packets != value)
                {
                    _Packets = value;
                    OnPropertyChanged("Packets");
                }
            }
        }
    }
}
