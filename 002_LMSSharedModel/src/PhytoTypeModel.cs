/*
 * Holds a phyto type rule for a country: the type, an active date range, a recurring season and an
 * expiry in hours, plus a port and shipment date that are not change-tracked. Most tracked setters
 * store a value only when it changes, set the inherited Changed flag and raise a notification with
 * the property name. The season setters first move each date into year 9000, so only month and day
 * count. ShipmentDateString and ShipmentDate are linked only through the string setter.
 */
using System;
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class PhytoTypeModel : DatabaseEntity
    {
        private int? _CountryID;
        private int? _PhytoTypeID;
        private DateTime? _StartDate;
        private DateTime? _EndDate;
        private DateTime? _SeasonStartDate;
        private DateTime? _SeasonEndDate;
        private float? _ExpiryHours;

        public int? CountryID
        {
            get { return _CountryID; }
            set
            {
                if (_CountryID != value)
                {
                    _CountryID = value;
                    Changed = true;
                    OnPropertyChanged("CountryID");
                }
            }
        }

        public string Country { get; set; }
        public string CountryShort { get; set; }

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

        public DateTime? StartDate
        {
            get { return _StartDate; }
            set
            {
                if (_StartDate != value)
                {
                    _StartDate = value;
                    Changed = true;
                    OnPropertyChanged("StartDate");
                }
            }
        }

        public DateTime? EndDate
        {
            get { return _EndDate; }
            set
            {
                if (_EndDate != value)
                {
                    _EndDate = value;
                    Changed = true;
                    OnPropertyChanged("EndDate");
                }
            }
        }

        public DateTime? SeasonStartDate
        {
            get { return _SeasonStartDate; }
            set
            {
                if (_SeasonStartDate != value)
                {
                    // The inequality test runs on the raw value before this shift, so assigning
                    // the same month and day with a real year still sets Changed, although the
                    // stored value stays the same. Example: 2023-03-15 becomes 9000-03-15 through
                    // AddYears(6977); 9000 is not a leap year, so AddYears turns 29 February into
                    // 28 February.
                    if(value != null)
                        value = ((DateTime)value).AddYears(9000 - ((DateTime)value).Year);
                    _SeasonStartDate = value;
                    Changed = true;
                }
                // Raised on every assignment, even when the value did not change, unlike the other
                // tracked setters.
                OnPropertyChanged("SeasonStartDate");
            }
        }

        public DateTime? SeasonEndDate
        {
            get { return _SeasonEndDate; }
            set
            {
                if (_SeasonEndDate != value)
                {
                    // Uses the same year-9000 shift as SeasonStartDate, so a season end and start
                    // compare by month and day only.
                    if(value != null)
                        value = ((DateTime)value).AddYears(9000 - ((DateTime)value).Year);
                    _SeasonEndDate = value;
                    Changed = true;
                }
                OnPropertyChanged("SeasonEndDate");
            }
        }

        public float? ExpiryHours
        {
            get { return _ExpiryHours; }
            set
            {
                if (_ExpiryHours != value)
                {
                    _ExpiryHours = value;
                    Changed = true;
                    OnPropertyChanged("ExpiryHours");
                }
            }
        }
                
        public int? PortID { get; set; }

        public DateTime? ShipmentDate { get; set; }

        /// <summary>
        /// Starts as the construction date in yyyy-MM-dd form while ShipmentDate stays null, so the
        /// two disagree until a valid string is assigned.
        /// </summary>
        string _ShipmentDateString = DateTime.Now.ToString("yyyy-MM-dd");
        public string ShipmentDateString
        {
            get
            {
                return _ShipmentDateString;
            }
            set
            {
                DateTime _shipmentDate;
                // Text that TryParse rejects, including null, is ignored, and both the string and
                // ShipmentDate keep their old values; accepted text is stored as given, not
                // reformatted.
                if(DateTime.TryParse(value, out _shipmentDate))
                {
                    ShipmentDate = _shipmentDate;
                    _ShipmentDateString = value;
                }
            }
        }

    }
}
