/*
 * Represents one wagon in a rake, with its load and destination locations, principal, packet list
 * and weight limits. Wagon number, packet limit, rail operator ID and the three weights record
 * edits through the inherited Changed flag. Message only notifies, so setting it never marks the
 * wagon changed.
 */
using LMSShared.Classes;
using System.Collections.Generic;

namespace LMSShared.Model
{
    public class Wagon : DatabaseEntity
    {
        public int WagonLoadId { get; set; }

        private string _WagonNumber = null;
        public string WagonNumber { get { return _WagonNumber; } set { if (_WagonNumber != value) { _WagonNumber = value; Changed = true; OnPropertyChanged("WagonNumber"); } } }

        public int Sequence { get; set; }

        public int RakeID { get; set; }

        private int _MaxPackets;
        /// <summary>
        /// MaxPackets has no initializer and so starts at 0; assigning 0 records nothing.
        /// </summary>
        public int MaxPackets { get { return _MaxPackets; } set { if (_MaxPackets != value) { _MaxPackets = value; Changed = true; OnPropertyChanged("MaxPackets"); } } }

        public float? MaxWeight { get; set; }

        public int LoadLocationID { get; set; }

        public int DestinationID { get; set; }

        public bool LoadComplete { get; set; } = false;


        public int PrincipalID { get; set; }

        /// <summary>
        /// Packets starts as null, not as an empty list, so readers must check for null before
        /// iterating.
        /// </summary>
        public List<Packet> Packets { get; set; } = null;

        public bool ForPreAdvise { get; set; } = false;

        public string RailOperator { get; set; }

        private int? _RailOperatorID = null;
        public int? RailOperatorID { get { return _RailOperatorID; } set { if (_RailOperatorID != value) { _RailOperatorID = value; Changed = true; OnPropertyChanged("RailOperatorID"); } } }

        private float? _NetWeight = null;
        /// <summary>
        /// Lifted float comparison means that going from null to 0 counts as a change, and
        /// assigning NaN always does.
        /// </summary>
        public float? NetWeight { get { return _NetWeight; } set { if (_NetWeight != value) { _NetWeight = value; Changed = true; OnPropertyChanged("NetWeight"); } } }

        private float? _TareWeight = null;
        public float? TareWeight { get { return _TareWeight; } set { if (_TareWeight != value) { _TareWeight = value; Changed = true; OnPropertyChanged("TareWeight"); } } }

        private float? _MaxGrossWeight = null;
        public float? MaxGrossWeight { get { return _MaxGrossWeight; } set { if (_MaxGrossWeight != value) { _MaxGrossWeight = value; Changed = true; OnPropertyChanged("MaxGrossWeight"); } } }

        private string _Message = null;
        /// <summary>
        /// Message is kept out of Changed, so filling it does not make the wagon count as edited.
        /// </summary>
        public string Message { get { return _Message; } set { if (_Message != value) { _Message = value; OnPropertyChanged("Message"); } } }
    }
}
