/*
 * Holds a job's editable header data, derived from DatabaseEntity. Tracked properties such as
 * JobNumber, ETA and the various IDs set the inherited Changed flag and call OnPropertyChanged
 * only when the value differs. The matching display strings (ConveyanceType, Type, Agent,
 * Stevedore, Stevedores) are plain auto-properties, so setting an ID does not update its text, and
 * setting the text does not update the ID. Some members, including stosEnabled, PreviousPortName,
 * ETAUTC and ETDUTC, are public fields with no tracking.
 */
using System;

namespace LMSShared.Model
{
    public class JobData : DatabaseEntity
    {
        public int LocationID { get; set; }

        private int? _ConveyanceTypeID;
        public string ConveyanceType { get; set; }

        /// <summary>
        /// Example: changing ConveyanceTypeID from 2 to 3 sets Changed and raises the notification,
        /// but ConveyanceType keeps whatever text it had.
        /// </summary>
        public int? ConveyanceTypeID
        {
            get { return _ConveyanceTypeID; }
            set
            {
                if (_ConveyanceTypeID != value)
                {
                    _ConveyanceTypeID = value;
                    Changed = true;
                    OnPropertyChanged("ConveyanceTypeID");
                }
            }
        }

        private int? _TypeID;
        public string Type{ get; set; }

        public int? TypeID
        {
            get { return _TypeID; }
            set
            {
                if (_TypeID != value)
                {
                    _TypeID = value;
                    Changed = true;
                    OnPropertyChanged("TypeID");
                }
            }
        }

        private string _JobNumber;

        public string JobNumber
        {
            get { return _JobNumber; }
            set
            {
                if (_JobNumber != value)
                {
                    _JobNumber = value;
                    Changed = true;
                    OnPropertyChanged("JobNumber");
                }
            }
        }

        private string _ConveyanceReferenceNumber;
        public bool stosEnabled;
        public string PreviousPortName;

        public string ConveyanceReferenceNumber
        {
            get { return _ConveyanceReferenceNumber; }
            // Unlike the other setters, the notification here is outside the comparison. It fires
            // on every assignment, even of the same value, while Changed is still set only on a
            // real change.
            set
            {
                if (_ConveyanceReferenceNumber != value)
                {
                    _ConveyanceReferenceNumber = value;
                    Changed = true;
                }
                OnPropertyChanged("ConveyanceReferenceNumber");
            }
        }

        private int? _PreviousPortID;

        public int? PreviousPortID
        {
            get { return _PreviousPortID; }
            set
            {
                if (_PreviousPortID != value)
                {
                    _PreviousPortID = value;
                    Changed = true;
                    OnPropertyChanged("PreviousPortID");
                }
            }
        }


        private string _StevedoreJob;
        public string StevedoreJob
        {
            get { return _StevedoreJob; }
            set
            {
                // Here the notification is raised before Changed is set, so a handler that reads
                // Changed during the notification can still see false if this is the first edit.
                if (_StevedoreJob != value)
                {
                    _StevedoreJob = value;
                    OnPropertyChanged("StevedoreJob");
                    Changed = true;
                }
            }
        }

        private DateTime? _ETA;
        public DateTime? ETA
        {
            get { return _ETA; }
            set
            {
                // DateTime equality compares ticks only, so assigning the same instant with a
                // different DateTimeKind counts as unchanged and sets nothing.
                if (_ETA != value)
                {
                    _ETA = value;
                    Changed = true;
                    OnPropertyChanged("ETA");
                }
            }
        }

        private DateTime? _ETD;
        public DateTime? ETD
        {
            get { return _ETD; }
            set
            {
                if (_ETD != value)
                {
                    _ETD = value;
                    Changed = true;
                    OnPropertyChanged("ETD");
                }
            }
        }

        private int? _StevedoreID;
        public int? StevedoreID
        {
            get { return _StevedoreID; }
            set
            {
                if (_StevedoreID != value)
                {
                    _StevedoreID = value;
                    Changed = true;
                    OnPropertyChanged("StevedoreID");
                }
            }
        }

        public string Stevedores { get; set; }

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

        public string Stevedore {get; set;}
        public DateTime? JobStart{ get; set; }
        public DateTime? JobEnd{ get; set; }
        /// <summary>
        /// ETAUTC and ETDUTC are separate fields; setting ETA or ETD does not fill them.
        /// </summary>
        public DateTime? ETAUTC;
        public DateTime? ETDUTC;
        /// <summary>
        /// The weight factors are untracked decimals, and an unset factor reads as 0.
        /// </summary>
        public decimal DeckWeightFactor { get; set; }
        public decimal HoldWeightFactor { get; set; }
    }
}
