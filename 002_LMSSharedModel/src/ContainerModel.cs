/*
 * Holds one container's record as a bindable entity built on DatabaseEntity. Members with backing
 * fields go through setters that compare against the stored value, set the inherited Changed flag
 * and raise PropertyChanged. The auto-properties neither mark the record changed nor notify. The
 * TareWeight and MaxGrossWeight setters work together to derive TargetWeight once both are known.
 * ContainerHistory reuses every member and adds one more ID column.
 */
using System;

namespace LMSShared.Model
{
    /// <summary>
    /// Changed is only ever set to true in this class; nothing here clears it.
    /// </summary>
    public class ContainerModel : DatabaseEntity
    {
        /// <summary>
        /// LocationID, StatusID and PreviousPortID are plain auto-properties, so assigning them
        /// neither sets Changed nor raises PropertyChanged, and change tracking never sees edits to
        /// them.
        /// </summary>
        public int LocationID { get; set; }
        public int StatusID { get; set; }
        public int? PreviousPortID { get; set; }
        private string _ContainerNumber;
        public string ContainerNumber {
            get
            {
                return _ContainerNumber;
            }
            set
            {
                // Upper-casing happens before the comparison, so retyping "abc123" as "ABC123" is
                // not a change; the null-conditional call passes null through unchanged.
                string val = value?.ToUpper();
                if (_ContainerNumber != val)
                {
                    _ContainerNumber = val;
                    this.Changed = true;
                }
                // Unlike most setters here, this notification is raised even when the value did
                // not change, so a bound view is refreshed with the upper-cased text after every
                // assignment.
                OnPropertyChanged("ContainerNumber");
            }
        }
        private int? _SizeCodeID;
        public int? SizeCodeID {
            get
            {
                return _SizeCodeID;
            }
            set
            {
                // Notification is raised only on an actual change, as in the other tracked setters
                // apart from ContainerNumber and SealNumber.
                if (_SizeCodeID != value)
                {
                    _SizeCodeID = value;
                    this.Changed = true;
                    OnPropertyChanged("SizeCodeID");
                }
            }
        }

        private int? _ContainerReleaseID;
        public int? ContainerReleaseID {
            get
            {
                return _ContainerReleaseID;
            }
            set
            {
                if (_ContainerReleaseID != value)
                {
                    _ContainerReleaseID = value;
                    this.Changed = true;
                    OnPropertyChanged("ContainerReleaseID");
                }
            }
        }

        private bool? _PassedInspection;
        public bool? PassedInspection {
            get => _PassedInspection;
            set
            {
                if (_PassedInspection != value)
                {
                    _PassedInspection = value;
                    this.Changed = true;
                    OnPropertyChanged("PassedInspection");
                }
            }
        }
        private string _SealNumber;
        public string SealNumber {
            get
            {
                return _SealNumber;
            }
            set
            {
                // SealNumber follows the ContainerNumber pattern and notifies on every assignment,
                // but it keeps the text as given with no case change, so "ab1" and "AB1" differ.
                if (_SealNumber != value)
                {
                    _SealNumber = value;
                    this.Changed = true;
                }
                OnPropertyChanged("SealNumber");
            }
        }
        private float? _TareWeight;
        public float? TareWeight {
            get
            {
                return _TareWeight;
            }
            set
            {
                if (_TareWeight != value)
                {
                    _TareWeight = value;
                    this.Changed = true;
                    OnPropertyChanged("TareWeight");
                    // Lifted comparisons on float? are false when either side is null, so
                    // TargetWeight is recomputed only when tare is positive and max gross is set
                    // and larger. For example, tare 2200 and max gross 30480 give 28280. Otherwise
                    // TargetWeight keeps its previous value rather than being cleared.
                    if (_TareWeight > 0f && _MaxGrossWeight > _TareWeight)
                        TargetWeight = _MaxGrossWeight - _TareWeight;
                }
            }
        }
        private float? _MaxGrossWeight;
        public float? MaxGrossWeight {
            get
            {
                return _MaxGrossWeight;
            }
            set
            {
                if (_MaxGrossWeight != value)
                {
                    _MaxGrossWeight = value;
                    this.Changed = true;
                    OnPropertyChanged("MaxGrossWeight");
                    // This applies the same rule from the other side, so whichever weight is
                    // assigned last triggers the recalculation. Assigning through the TargetWeight
                    // property also sets Changed and raises its own notification.
                    if (_TareWeight > 0f && _MaxGrossWeight > _TareWeight)
                        TargetWeight = _MaxGrossWeight - _TareWeight;
                }
            }
        }
        private float? _TargetWeight;
        /// <summary>
        /// TargetWeight can be set directly, but a later change to tare or max gross overwrites
        /// that value whenever the rule above holds.
        /// </summary>
        public float? TargetWeight {
            get
            {
                return _TargetWeight;
            }
            set
            {
                if (_TargetWeight != value)
                {
                    _TargetWeight = value;
                    this.Changed = true;
                    OnPropertyChanged("TargetWeight");
                }
            }
        }
        private bool _MixedLoads;
        public bool MixedLoads {
            get
            {
                return _MixedLoads;
            }
            set
            {
                if (_MixedLoads != value)
                {
                    _MixedLoads = value;
                    this.Changed = true;
                    OnPropertyChanged("MixedLoads");
                }
            }
        }
        private DateTime? _ReceiveDate;
        public DateTime? ReceiveDate {
            get
            {
                return _ReceiveDate;
            }
            set
            {
                if (_ReceiveDate != value)
                {
                    _ReceiveDate = value;
                    this.Changed = true;
                    OnPropertyChanged("ReceiveDate");
                }
            }

        }
        private DateTime? _SealDate;
        public DateTime? SealDate {
            get
            {
                return _SealDate;
            }
            set
            {
                if (_SealDate != value)
                {
                    _SealDate = value;
                    this.Changed = true;
                    OnPropertyChanged("SealDate");
                }
            }

        }

        /// <summary>
        /// From here to the end, only YardID, RejectReason and Comments are change-tracked; every
        /// other member is a plain auto-property that neither sets Changed nor notifies.
        /// </summary>
        public int? LogCount { get; set; }

        public double? ContainerVolume { get; set; }

        public double? LogWeight { get; set; }

        /// <summary>
        /// Status and SizeCode text are independent of StatusID and SizeCodeID; nothing here keeps
        /// them in step.
        /// </summary>
        public string Status { get; set; }

        public string SizeCode { get; set; }

        private int? _YardID;
        public int? YardID {
            get
            {
                return _YardID;
            }
            set
            {
                if (_YardID != value)
                {
                    _YardID = value;
                    Changed = true;
                    OnPropertyChanged("YardID");
                }
            }
        }

        public string YardName { get; set; }

        public double? GrossWeight { get; set; }

        public string ReleaseNumber { get; set; }

        public string BookingReferenceNumber { get; set; }

        public string EligibleJobNumbers { get; set; }

        public string LoadPort { get; set; }

        public string Principal { get; set; }

        public string JobNumber { get; set; }

        public string LotNumber { get; set; }

        private string _RejectReason;

        public string RejectReason {
            get { return _RejectReason; }
            set
            {
                if (_RejectReason != value)
                {
                    _RejectReason = value;
                    this.Changed = true;
                    OnPropertyChanged("RejectReason");
                }
            }
        }

        public int? DispatchDocketID { get; set; }

        public string DispatchDocket { get; set; }

        public DateTime? DispatchDate { get; set; }

        public string PhytoRequirement { get; set; }

        public string PhytoStatus { get; set; }

        public string PhytoFTreatRef { get; set; }

        public string PhytoITreatRef { get; set; }

        private string _Comments;

        public string Comments {
            get { return _Comments; }
            set
            {
                if (_Comments != value)
                {
                    _Comments = value;
                    this.Changed = true;
                    OnPropertyChanged("Comments");
                }
            }
        }

        public string PONumber { get; set; }

        public string VesselName { get; set; }

        public string Voyage { get; set; }

        public DateTime? ETA { get; set; }

        public DateTime? ETD { get; set; }

        public DateTime? CutOffDate { get; set; }

        public int? PrincipalID { get; set; }

        public string HasNNLogs { get; set; }

        public string PhotoAvailable { get; set; }

        public bool? Datasent { get; set; }
        public double? LogAdjustedWeight { get; set; }
        public double? LogVolume { get; set; }
        public string Logspecs
        {
            get;
            set;
        }
        public int? BookingReferenceID { get; set; }

        public string HoverOver { get; set; }
        /// <summary>
        /// ReceiveDateUTC is separate from ReceiveDate and is not tracked; no code here converts
        /// between the two.
        /// </summary>
        public DateTime? ReceiveDateUTC { get; set; }
        public string AllFacesCounted { get; set; }

    }

    /// <summary>
    /// ContainerID is separate from the ID inherited through DatabaseEntity; nothing here links the
    /// two.
    /// </summary>
    public class ContainerHistory : ContainerModel
    {
        public int ContainerID { get; set; }
    }
}
