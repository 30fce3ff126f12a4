/*
 * Carries one task row: a task type, source row and yard, target row and yard, links to a docket,
 * contractor, phyto type and order, and volume, counts, dates and status. The ID properties,
 * Volume, TargetDate and Comments are the tracked fields. Their setters act only on a real change,
 * then set the inherited Changed flag and pass the property name to OnPropertyChanged. The display
 * names, counts, flags and other dates are plain properties that record nothing when assigned.
 */
using System;
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class TaskModel : DatabaseEntity
    {
        private int? _TaskTypeID = null;
        /// <summary>
        /// Nullable comparison treats null and null as equal, so clearing an ID that is already
        /// null does nothing, while going from 5 to null counts as a change.
        /// </summary>
        public int? TaskTypeID { get { return _TaskTypeID; } set { if (_TaskTypeID != value) { _TaskTypeID = value; Changed = true; OnPropertyChanged("TaskTypeID"); }; } }
        public string TaskType { get; set; }
        public int LocationID { get; set; }
        private int? _RowID = null;
        public int? RowID { get { return _RowID; } set { if (_RowID != value) { _RowID = value; Changed = true; OnPropertyChanged("RowID"); } } }

        public string RowName { get; set; }
        public int? YardID { get; set; }
        public string YardName { get; set; }
        private int? _TargetRowID = null;
        public int? TargetRowID { get { return _TargetRowID; } set { if (_TargetRowID != value) { _TargetRowID = value; Changed = true; OnPropertyChanged("TargetRowID"); } } }

        public string TargetRow { get; set; }
        public int? TargetYardID { get; set; }
        public string TargetYardName { get; set; }
        private int? _DeliveryDocketID = null;
        public int? DeliveryDocketID { get { return _DeliveryDocketID; } set { if (_DeliveryDocketID != value) { _DeliveryDocketID = value; Changed = true; OnPropertyChanged("DeliveryDocketID"); } } }

        public string DocketNumber { get; set; }
        private int? _ContractorID = null;
        public int? ContractorID { get { return _ContractorID; } set { if (_ContractorID != value) { _ContractorID = value; Changed = true; OnPropertyChanged("ContractorID"); } } }

        public string Contractor { get; set; }
        public string ContractorShort { get; set; }
        private int? _PhytoTypeID = null;
        public int? PhytoTypeID { get { return _PhytoTypeID; } set { if (_PhytoTypeID != value) { _PhytoTypeID = value; Changed = true; OnPropertyChanged("PhytoTypeID"); } } }

        public string PhytoType { get; set; }
        public string PhytoTypeShort { get; set; }
        private int? _OrderID = null;
        public int? OrderID { get { return _OrderID; } set { if (_OrderID != value) { _OrderID = value; Changed = true; OnPropertyChanged("OrderID"); } } }

        private float? _Volume = null;
        /// <summary>
        /// Lifted float comparison means that assigning NaN always counts as a change, because NaN
        /// never equals itself.
        /// </summary>
        public float? Volume { get { return _Volume; } set { if (_Volume != value) { _Volume = value; Changed = true; OnPropertyChanged("Volume"); } } }

        public float? VolumeScanned { get; set; }
        public int? ScannedCount { get; set; }
        public int? Pieces { get; set; }
        private DateTime? _TargetDate = null;
        /// <summary>
        /// DateTime equality compares ticks only, so a value with the same ticks but a different
        /// Kind is not recorded as a change.
        /// </summary>
        public DateTime? TargetDate { get { return _TargetDate; } set { if (_TargetDate != value) { _TargetDate = value; Changed = true; OnPropertyChanged("TargetDate"); } } }

        public DateTime? StartDate { get; set; }
        public DateTime? LastDate { get; set; }
        public DateTime? CloseDate { get; set; }

        private string _Comments = null;
        /// <summary>
        /// String comparison here is ordinal and case-sensitive, so changing "abc" to "ABC" sets
        /// Changed.
        /// </summary>
        public string Comments { get { return _Comments; } set { if (_Comments != value) { _Comments = value; Changed = true; OnPropertyChanged("Comments"); } } }

        public bool Internal { get; set; }
        public string Status { get; set; }
        public int? LogCount { get; set; }
        public int? TargetLogSpecId { get; set; }
        public int? NNCount { get; set; }
    }
}
