/*
 * Dispatch docket record with edit tracking: ten values sit behind private fields, and each of
 * their setters writes the field, sets the inherited Changed flag and calls OnPropertyChanged with
 * the property name only when the new value differs from the stored one. Assigning an equal value
 * therefore does nothing, and nothing here resets Changed once it is set. DocketNumber normalises
 * its input before comparing, ReceiverID also notifies PortTerminalID, and the trailing
 * auto-properties carry names and extras without tracking.
 */
using System;

namespace LMSShared.Model
{
    public class DispatchDocketModel : DatabaseEntity
    {
        /// <summary>
        /// All tracked fields start null, so the first non-null assignment to any of them counts as
        /// a change.
        /// </summary>
        private int? _ConveyanceTypeID;
        private string _DocketNumber;
        private int? _CarrierID;
        private int? _PortID;
        private int? _ReceiverID;
        private int? _PortTerminalID;
        private string _VehicleNumber;
        private string _DeliveryAddress;
        private string _Instructions;
        private DateTime? _DispatchDate;

        public int? ConveyanceTypeID
        {
            get
            {
                return _ConveyanceTypeID;
            }
            set
            {
                // Lifted nullable comparison: null to 5 or 5 to null differs, null to null does
                // not, so clearing an already empty value raises nothing.
                if (_ConveyanceTypeID != value)
                {
                    _ConveyanceTypeID = value;
                    Changed = true;
                    OnPropertyChanged("ConveyanceTypeID");
                }
            }
        }

        public string DocketNumber
        {
            get
            {
                return _DocketNumber;
            }
            set
            {

                // Upper-cases and trims before comparing, so " ab12 " is stored as "AB12" and a
                // later "ab12" matches and raises nothing; whitespace-only input becomes an empty
                // string, while null and empty pass through unchanged.
                if (!String.IsNullOrEmpty(value))
                    value = value.ToUpper().Trim();

                // String == is ordinal and case-sensitive, so without the normalisation above
                // "ab12" and "AB12" would count as different.
                if (_DocketNumber != value)
                {
                    _DocketNumber = value;
                    Changed = true;
                    OnPropertyChanged("DocketNumber");
                }
            }
        }

        public int? CarrierID
        {
            get
            {
                return _CarrierID;
            }
            set
            {
                if (_CarrierID != value)
                {
                    _CarrierID = value;
                    Changed = true;
                    OnPropertyChanged("CarrierID");
                }
            }
        }

        public int? PortID
        {
            get
            {
                return _PortID;
            }
            set
            {
                if (_PortID != value)
                {
                    _PortID = value;
                    Changed = true;
                    OnPropertyChanged("PortID");
                }
            }
        }

        public int? ReceiverID
        {
            get
            {
                return _ReceiverID;
            }
            set
            {
                if (_ReceiverID != value)
                {
                    _ReceiverID = value;
                    Changed = true;
                    OnPropertyChanged("ReceiverID");
                    // PortTerminalID is notified too when the receiver changes, even though its
                    // field is left as it was.
                    OnPropertyChanged("PortTerminalID");
                }
            }
        }

        public int? PortTerminalID
        {
            get
            {
                return _PortTerminalID;
            }
            set
            {
                if (_PortTerminalID != value)
                {
                    _PortTerminalID = value;
                    Changed = true;
                    OnPropertyChanged("PortTerminalID");
                }
            }
        }

        public string VehicleNumber
        {
            get
            {
                return _VehicleNumber;
            }
            set
            {
                // No normalisation here, so a change only in case or in surrounding spaces counts
                // as an edit.
                if (_VehicleNumber != value)
                {
                    _VehicleNumber = value;
                    Changed = true;
                    OnPropertyChanged("VehicleNumber");
                }
            }
        }

        public string DeliveryAddress
        {
            get
            {
                return _DeliveryAddress;
            }
            set
            {
                if (_DeliveryAddress != value)
                {
                    _DeliveryAddress = value;
                    Changed = true;
                    OnPropertyChanged("DeliveryAddress");
                }
            }
        }

        public string Instructions
        {
            get
            {
                return _Instructions;
            }
            set
            {
                if (_Instructions != value)
                {
                    _Instructions = value;
                    Changed = true;
                    OnPropertyChanged("Instructions");
                }
            }
        }

        public DateTime? DispatchDate
        {
            get
            {
                return _DispatchDate;
            }
            set
            {
                // Compares the whole value including time of day, so a different time on the same
                // date counts as a change.
                if (_DispatchDate != value)
                {
                    _DispatchDate = value;
                    Changed = true;
                    OnPropertyChanged("DispatchDate");
                }
            }
        }

        /// <summary>
        /// Plain auto-properties from here on: setting them neither sets Changed nor calls
        /// OnPropertyChanged.
        /// </summary>
        public bool Portconnect { get; set; }
        public int? LocationID { get; set; }
        public string Location { get; set; }
        public string ConveyanceType { get; set; }
        public string Carrier { get; set; }
        public string Port { get; set; }
        public string Receiver { get; set; }
        public string DispatchUser { get; set; }
        public int? ContainerCount { get; set; }
    }
}
