/*
 * Lot-level order record built on OrderSummary, adding lot number, contract, customer, volume
 * limits, TargetAvgSED, port and FSC details. Most setters follow one pattern: compare with the
 * backing field, store the value and set Changed only on a real change, then call
 * OnPropertyChanged. Some of them call it on every assignment, others only when the value changed.
 * The read-only members togo and NotReconciled are worked out from the stored volumes and status
 * on each read and keep no state of their own.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LMSShared.Model
{
    public class LotData : OrderSummary
    {
        private string _LotNumber;
        private string _StoSStatus;
        public string LotNumber
        {
            // The getter writes back: a null or blank stored number becomes "" on read, so the
            // upper-casing below never sees null and callers always get a string.
            get
            {
                if (string.IsNullOrWhiteSpace(_LotNumber)) _LotNumber = "";
                return _LotNumber.ToUpper();
            }
            set
            {
                if (_LotNumber != value)
                {
                    // A null or blank value is not stored and does not set Changed; only a
                    // non-blank value is upper-cased into the field and marks the object changed.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        _LotNumber = value.ToUpper();
                        Changed = true;

                    }

                    OnPropertyChanged("LotNumber");

                }
            }
        }
        public string StoSStatus
        {
            get
            {
                return _StoSStatus;
            }
            // This setter has no change check: every assignment calls OnPropertyChanged, and it
            // never sets Changed.
            set
            {
                _StoSStatus = value;
                OnPropertyChanged("StoSStatus");
            }
        }
        /// <summary>
        /// Grade and Customer are plain auto-properties, so editing them neither sets Changed nor
        /// calls OnPropertyChanged.
        /// </summary>
        public string Grade { get; set; }
        private string _Contract;
        public string Contract
        {
            get
            {
                return _Contract;
            }
            set
            {
                if (_Contract != value)
                {
                    _Contract = value;
                    Changed = true;
                    OnPropertyChanged("Contract");
                }
            }
        }
        public string Customer { get; set; }

        private Nullable<int> _MinVolume;
        public Nullable<int> MinVolume
        {
            get
            { return _MinVolume; }
            // This setter calls OnPropertyChanged on every assignment but sets Changed only when
            // the value differs; MaxVolume, LotToVolume and TargetAvgSED follow the same rule.
            set
            {
                if (_MinVolume != value)
                {
                    _MinVolume = value;
                    Changed = true;
                }
                OnPropertyChanged("MinVolume");
            }
        }
        private Nullable<int> _MaxVolume;
        public Nullable<int> MaxVolume
        {
            get
            { return _MaxVolume; }
            set
            {
                if (_MaxVolume != value)
                {
                    _MaxVolume = value;
                    Changed = true;
                }
                OnPropertyChanged("MaxVolume");
            }
        }

        private int _LotToVolume;
        public int LotToVolume
        {
            get
            { return _LotToVolume; }
            set
            {
                if (_LotToVolume != value)
                {
                    _LotToVolume = value;
                    Changed = true;
                }
                OnPropertyChanged("LotToVolume");
            }
        }
        private decimal _AllocatedVolume;
        public decimal AllocatedVolume
        {
            get
            { return _AllocatedVolume; }
            // Unlike the neighbouring volume setters, a new value here calls OnPropertyChanged but
            // never sets Changed.
            set
            {
                if (_AllocatedVolume != value)
                {
                    _AllocatedVolume = value;
                    OnPropertyChanged("AllocatedVolume");
                }
            }
        }
        /// <summary>
        /// PlannedVolume is a plain auto-property with no notification; togo reads it to choose its
        /// baseline.
        /// </summary>
        public int PlannedVolume { get; set; }
        private Nullable<float> _TargetAvgSED;
        public Nullable<float> TargetAvgSED
        {
            get
            { return _TargetAvgSED; }
            set
            {
                if (_TargetAvgSED != value)
                {
                    _TargetAvgSED = value;
                    Changed = true;
                }
                OnPropertyChanged("TargetAvgSED");
            }
        }
        public Nullable<decimal> AllocatedAvgSED { get; set; }

        public string PhytoRequirement { get; set; }
        public int OrderID { get; set; }
        private Nullable<int> _CustomerID;
        public Nullable<int> CustomerID
        {
            get
            { return _CustomerID; }
            // This setter notifies only on a real change, unlike MinVolume, which notifies on
            // every set.
            set
            {
                if (_CustomerID != value)
                {
                    _CustomerID = value;
                    Changed = true;
                 OnPropertyChanged("CustomerID");
                }
            }
        }
        private Nullable<int> _DischargePortID;
        public Nullable<int> DischargePortID
        {
            get
            { return _DischargePortID; }
            set
            {
                if (_DischargePortID != value)
                {
                    _DischargePortID = value;
                    Changed = true;
                OnPropertyChanged("DischargePortID");
                }
            }
        }
        /// <summary>
        /// A PlannedVolume of 0 means no plan, so LotToVolume is the baseline. Example: LotToVolume
        /// 500, PlannedVolume 0 and DispatchedJAS 120.5 give 379.5, while PlannedVolume 400 gives
        /// 279.5. The result is negative once dispatch passes the baseline.
        /// </summary>
        public decimal togo { get { return PlannedVolume == 0 ? LotToVolume - DispatchedJAS : PlannedVolume - DispatchedJAS; } }
        public int StoSStatusID { get; set; }
        public string Country { get; set; }
        public int CountryID { get; set; }
        public string Places { get; set; }
        /// <summary>
        /// True for any StoSStatusID below 5, including the default 0.
        /// </summary>
        public bool NotReconciled => StoSStatusID < 5;
        private bool _FscLot = false;
        /// <summary>
        /// FscLot starts false, so assigning false to a new object is no change and sets nothing.
        /// </summary>
        public bool FscLot
        {
            get
            { return _FscLot; }
            set
            {
                if (_FscLot != value)
                {
                    _FscLot = value;
                    Changed = true;
                    OnPropertyChanged("FscLot");
                }
            }
        }

        public LotData() : base() { }

    }
}
