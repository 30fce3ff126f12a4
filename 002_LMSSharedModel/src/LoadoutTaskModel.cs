/*
 * Holds one loadout task for editing, derived from DatabaseEntity. The selected IDs, Comments,
 * TargetDate and TreatmentReference use tracked setters that set the inherited Changed flag and
 * call OnPropertyChanged only when the value differs. Their display texts (TaskType, Contractor,
 * PhytoType and their short forms, ContainerNumber) and the dates StartDate, LastDate and
 * CloseDate are plain auto-properties, so changing them neither marks the task as changed nor
 * raises a notification.
 */
using System;

namespace LMSShared.Model
{
    public class LoadoutTaskModel : DatabaseEntity
    {
        private int? _TaskTypeID;
        public int? TaskTypeID
        {
            get { return _TaskTypeID; }
            set
            {
                // Nullable comparison: going from null to null counts as unchanged, so clearing an
                // already empty TaskTypeID does nothing, while going from null to 0 is a change.
                if (_TaskTypeID != value)
                {
                    _TaskTypeID = value;
                    Changed = true;
                    OnPropertyChanged("TaskTypeID");
                }
            }
        }
        public string TaskType { get; set; }
        
        /// <summary>
        /// LocationID is untracked, so moving a task to another location does not, on its own, set
        /// Changed.
        /// </summary>
        public int LocationID { get; set; }

        private int? _OrderID;
        public int? OrderID
        {
            get { return _OrderID; }
            set
            {
                if (_OrderID != value)
                {
                    _OrderID = value;
                    Changed = true;
                    OnPropertyChanged("OrderID");
                }
            }
        }

        private string _Comments;
        public string Comments
        {
            get { return _Comments; }
            set
            {
                // Strings compare by value, and null and "" count as different, so replacing a
                // null comment with "" marks the task as changed.
                if (_Comments != value)
                {
                    _Comments = value;
                    Changed = true;
                    OnPropertyChanged("Comments");
                }
            }
        }

        /// <summary>
        /// Unlike the other IDs, UOMID has no tracked setter, so changing only the unit does not
        /// set Changed.
        /// </summary>
        public int? UOMID { get; set; }
        public string JobNumber { get; set; }

        private int? _ContainerID;
        public int? ContainerID
        {
            get { return _ContainerID; }
            set
            {
                if (_ContainerID != value)
                {
                    _ContainerID = value;
                    Changed = true;
                    OnPropertyChanged("ContainerID");
                }
            }
        }
        public string ContainerNumber { get; set; }

        private int? _ContractorID;
        public int? ContractorID
        {
            get { return _ContractorID; }
            set
            {
                if (_ContractorID != value)
                {
                    _ContractorID = value;
                    Changed = true;
                    OnPropertyChanged("ContractorID");
                }
            }
        }
        public string Contractor { get; set; }
        public string ContractorShort { get; set; }

        private int? _PhytoTypeID;
        public int? PhytoTypeID
        {
            get { return _PhytoTypeID; }
            set
            {
                if (_PhytoTypeID != value)
                {
                    _PhytoTypeID = value;
                    Changed = true;
                    OnPropertyChanged("PhytoTypeID");
                }
            }
        }
        public string PhytoType { get; set; }
        public string PhytoTypeShort { get; set; }

        private DateTime? _TargetDate;
        public DateTime? TargetDate
        {
            get { return _TargetDate; }
            set
            {
                // DateTime equality compares ticks only, so the same instant with a different
                // DateTimeKind counts as unchanged.
                if (_TargetDate != value)
                {
                    _TargetDate = value;
                    Changed = true;
                    OnPropertyChanged("TargetDate");
                }
            }
        }

        public DateTime? StartDate { get; set; }

        public DateTime? LastDate { get; set; }
        public DateTime? CloseDate { get; set; }
        /// <summary>
        /// Internal, Status, BookingReferenceNumber and VesselName are also untracked.
        /// </summary>
        public bool Internal { get; set; }
        public string Status { get; set; }
        public string BookingReferenceNumber { get; set; }
        public string VesselName { get; set; }

        public string UOM { get; set; }

        private string _TreatmentReference;
        public string TreatmentReference
        {
            get { return _TreatmentReference; }
            set
            {
                if (_TreatmentReference != value)
                {
                    _TreatmentReference = value;
                    Changed = true;
                    OnPropertyChanged("TreatmentReference");
                }
            }
        }
    }
}
