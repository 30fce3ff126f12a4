using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSShared.Model
{
    /// <summary>
    /// Gang shift whose crane type and the MHCActive/SCActive flags are kept in step: crane type 1
    /// goes with MHCActive and 2 with SCActive.
    /// </summary>
    public class GangShift : DatabaseEntity
    {
        private bool? _MHCActive = false;
        private bool? _SCActive = false;
        private int? _CraneTypeID;

        public int GangID { get; set; }
        public int? JobShiftID { get; set; }
        public int GangNumber { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Rounded to two places; 08:00 to 16:20 gives 8.33. Either time missing gives 0. An end
        /// before the start gives a negative result.
        /// </summary>
        public double Hours
        {
            get
            {
                if (!StartTime.HasValue || !EndTime.HasValue)
                    return 0;

                return Math.Round((EndTime.Value - StartTime.Value).TotalHours, 2);
            }
        }

        public int? CraneTypeID
        {
            get
            {
                return _CraneTypeID;
            }
            // A null type leaves both flags as they were. No notifications are raised from this
            // setter.
            set
            {
                _CraneTypeID = value;

                if (_CraneTypeID.HasValue)
                {
                    _MHCActive = _CraneTypeID == 1;
                    _SCActive = _CraneTypeID == 2;
                }
            }
        }

        /// <summary>
        /// Looks up the active crane type in ShipCraneTypes; 0 when the list is null or has no
        /// match.
        /// </summary>
        public int MaxJAS
        {
            get
            {
                if (ShipCraneTypes != null)
                {
                    return ShipCraneTypes.Where(c => c.ID == _CraneTypeID).Select(c => c.MaxJAS).FirstOrDefault();
                }

                return 0;
            }
        }

        public bool? MHCActive
        {
            get
            {
                return _MHCActive;
            }
            // Setting the flag forces SCActive to its negation and the crane type to 1, or to 2
            // when the value is false. Null sets both flags to null.
            set
            {
                if (_MHCActive != value)
                {
                    _MHCActive = value;
                    _SCActive = !_MHCActive;
                    _CraneTypeID = _MHCActive == false ? 2 : 1;

                    OnPropertyChanged("MaxJAS");
                }
            }
        }

        public bool? SCActive
        {
            get
            {
                return _SCActive;
            }
            // Mirrors MHCActive: forces the other flag to its negation and the crane type to 2,
            // or to 1 when the value is false. Only MaxJAS is notified.
            set
            {
                if (_SCActive != value)
                {
                    _SCActive = value;
                    _MHCActive = !_SCActive;
                    _CraneTypeID = _SCActive == false ? 1 : 2;

                    OnPropertyChanged("MaxJAS");
                }
            }
        }

        public List<ShipCraneType> ShipCraneTypes { get; set; }
    }
}
