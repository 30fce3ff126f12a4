/*
 * Order-level data built on JobData and used as the base of LotData. It carries vessel, booking,
 * status, invoice, cut-off, IVA, Fumigator, Washer and UOM values. Each editable setter compares
 * with its backing field and, on a real change, sets Changed and calls OnPropertyChanged;
 * TargetVolume, StatusID, ExportCode and InvoiceNumber notify on every assignment. StatusID also
 * turns changeUOM off once it rises above 1, and InvoiceNumber trims and upper-cases its input.
 * HoursLeft gives a countdown from FirstReconcileDateUTC that counts only hours between 07:00 and
 * 19:00. Packet is a separate display model whose width is a share of a fixed wagon width.
 */
using LMSShared.Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LMSShared.Model
{
    public class OrderSummary : JobData
    {
        public string LocationName { get; set; }
        public int? PrincipalID { get; set; }
        public string Principal { get; set; }
        private Nullable<int> _VesselID;
        public Nullable<int> VesselID
        {
            get
            {
                return _VesselID;
            }
            set
            {
                // OnPropertyChanged runs before Changed is set, so handlers that read Changed
                // during the call still see its earlier value.
                if (_VesselID != value)
                {
                    _VesselID = value;
                    OnPropertyChanged("VesselID");
                    Changed = true;
                }
            }
        }
        public string VesselName { get; set; }

        private int _TargetVolume;
        public int TargetVolume
        {
            get { return _TargetVolume; }
            set
            {
                if (_TargetVolume != value) { _TargetVolume = value; Changed = true; }
                OnPropertyChanged("TargetVolume");
            }
        }
        public bool? Dispatched { get; set; }
        /// <summary>
        /// This starts true and only the StatusID setter clears it; nothing in this class sets it
        /// back to true.
        /// </summary>
        public bool changeUOM { get; set; } = true;
        private Nullable<int> _StatusID;
        public Nullable<int> StatusID
        {
            get
            {
                return _StatusID;
            }
            set
            {
                if (_StatusID != value)
                {
                    // A lifted comparison: a null status is not above 1. Example: moving from 1 to
                    // 2 clears changeUOM, and moving back from 2 to 1 leaves it false.
                    if (value > 1)
                    {
                        changeUOM = false;
                        OnPropertyChanged("changeUOM");
                    }

                    _StatusID = value;
                    Changed = true;
                }
                OnPropertyChanged("StatusID");
            }
        }
        private Nullable<int> _BookingReferenceID;
        public Nullable<int> BookingReferenceID
        {
            get
            {
                return _BookingReferenceID;
            }
            set
            {
                if (_BookingReferenceID != value)
                {
                    _BookingReferenceID = value;
                    Changed = true;
                    OnPropertyChanged("BookingReferenceID");
                }
            }
        }
        public string BookingReferenceNumber { get; set; }
        private Nullable<bool> _MixedLoads;
        public Nullable<bool> MixedLoads
        {
            get
            {
                return _MixedLoads;
            }
            set
            {
                if (_MixedLoads != value)
                {
                    _MixedLoads = value;
                    Changed = true;
                    OnPropertyChanged("MixedLoads");
                }
            }
        }
        private string _Comments;
        public string Comments
        {
            get
            {
                return _Comments;
            }
            set
            {
                if (_Comments != value)
                {
                    _Comments = value;
                    Changed = true;
                    OnPropertyChanged("Comments");
                }
            }
        }
        private Nullable<DateTime> _CutOffDate;
        public Nullable<DateTime> CutOffDate
        {
            get
            {
                return _CutOffDate;
            }
            set
            {
                if (_CutOffDate != value)
                {
                    _CutOffDate = value;
                    Changed = true;
                    OnPropertyChanged("CutOffDate");
                }
            }
        }

        private string _ExportCode;
        public string ExportCode
        {
            get
            {
                return _ExportCode;
            }
            set
            {
                if (_ExportCode != value)
                {
                    _ExportCode = value;
                    Changed = true;
                }
                OnPropertyChanged("ExportCode");
            }
        }
        public decimal DispatchedJAS { get; set; }
        public string DischargePort { get; set; }
        public int? TaskID { get; set; }
        /// <summary>
        /// JobNumber 1234 with VesselName "Aurora" and reference "V12" gives "1234 - Aurora V12";
        /// null parts become empty, leaving trailing spaces.
        /// </summary>
        public string OrderNumberLong { get { return $@"{JobNumber} - {VesselName ?? string.Empty} {ConveyanceReferenceNumber ?? string.Empty}"; } }
        public bool? Unapproved { get; set; }
        private string _InvoiceNumber;
        public string InvoiceNumber
        {
            get
            {
                return _InvoiceNumber;
            }
            set
            {
                if (_InvoiceNumber != value)
                {
                    // The value is cut to 15 characters before upper-casing, so a 20-character
                    // entry keeps only its first 15 characters. Null is stored as is.
                    if (value != null)
                    {
                        if (value.Length > 15)
                            value = value.Substring(0, 15);
                        value = value.ToUpper();
                    }
                    _InvoiceNumber = value;
                    Changed = true;
                }
                OnPropertyChanged("InvoiceNumber");
            }
        }

        private Nullable<int> _IVA;
        public Nullable<int> IVA
        {
            get
            {
                return _IVA;
            }
            set
            {
                if (_IVA != value)
                {
                    _IVA = value;
                    OnPropertyChanged("IVA");

                    Changed = true;
                }
            }
        }
        private Nullable<int> _Fumigator;
        public Nullable<int> Fumigator
        {
            get
            {
                return _Fumigator;
            }
            set
            {
                if (_Fumigator != value)
                {
                    _Fumigator = value;
                    OnPropertyChanged("Fumigator");

                    Changed = true;
                }
            }
        }
        private Nullable<int> _Washer;
        public Nullable<int> Washer
        {
            get
            {
                return _Washer;
            }
            set
            {
                if (_Washer != value)
                {
                    _Washer = value;
                    OnPropertyChanged("Washer");

                    Changed = true;
                }
            }
        }
        /// <summary>
        /// This is a public field, not a property, so assigning it neither sets Changed nor calls
        /// OnPropertyChanged.
        /// </summary>
        public Nullable<DateTime> CutOffUTC;
        public int RetCode { get; set; }

        public Nullable<DateTime> FirstReconcileDateUTC { get; set; }
        public string featurevalue { get; set; }

        /// <summary>
        /// Gives null unless FirstReconcileDateUTC is set, Dispatched is exactly false (null does
        /// not count), TypeID is 1, stosEnabled is off and featurevalue parses as an integer number
        /// of hours to allow.
        /// </summary>
        public int? HoursLeft
        {
            get
            {
                int? retval = null;
                int req;
                if (FirstReconcileDateUTC != null && Dispatched == false && TypeID == 1 && !stosEnabled && int.TryParse(featurevalue, out req))
                {
                    double left = req;
                    double temp;
                    double day;
                    double step;
                    // Shifts the UTC time by the local zone's base offset, which leaves out any
                    // daylight-saving adjustment.
                    DateTime count = FirstReconcileDateUTC.Value.AddHours(TimeZoneInfo.Local.BaseUtcOffset.TotalHours);//start waiting

                    // A start before 07:00 is moved to 07:00 the same day, and one after 19:00 to
                    // 19:00, so time spent overnight does not count.
                    if (count.TimeOfDay < new TimeSpan(7, 0, 0))
                        count = new DateTime(count.Year, count.Month, count.Day, 7, 0, 0);//7PM-7AM window
                    else if (count.TimeOfDay > new TimeSpan(19, 0, 0))
                        count = new DateTime(count.Year, count.Month, count.Day, 19, 0, 0);

                    // Hours left in the start day's 07:00–19:00 window. A start at 15:00 gives 4,
                    // and a start moved to 19:00 gives 0.
                    day = (new DateTime(count.Year, count.Month, count.Day, 19, 0, 0) - count).TotalHours;
                    step = day;

                    // Chooses between two ways of counting. If the allowance runs past the end of
                    // the first day, the loop walks whole windows. Otherwise the deadline is start
                    // plus allowance in plain hours.
                    if (step <= left)//if job starts less than today's wait window
                    {
                        do
                        {
                            count = count.AddHours(step);
                            left -= step;

                            // Reaching 19:00 jumps 12 hours to 07:00 next day, so each later
                            // window is 12 hours. Example: start 15:00 with 10 hours allowed uses
                            // 4 hours to 19:00, jumps to 07:00, then ends at 13:00 with 6 hours
                            // used. If the allowance runs out exactly at 19:00, the count still
                            // moves to the next 07:00 before stopping.
                            if (count.TimeOfDay >= new TimeSpan(19, 0, 0))//7PM
                                count = count.AddHours(12);

                            temp = (new DateTime(count.Year, count.Month, count.Day, 19, 0, 0) - count).TotalHours;

                            // Takes another full 12-hour window while enough hours remain;
                            // otherwise it adds the remainder within the current window and ends
                            // the loop.
                            if (temp <= left)
                                step = temp;
                            else
                            {
                                count = count.AddHours(left);
                                left = 0;
                            }
                        }
                        while (left > 0);

                        // Compared with local now; the cast drops the fraction toward zero, so 2.9
                        // hours gives 2 and the result is negative once the deadline has passed.
                        retval = (int)(count - DateTime.Now).TotalHours;
                    }

                    else
                    {
                        // Here both times are UTC: hours until FirstReconcileDateUTC, plus the
                        // allowance. A start 1.5 hours ago with 3 hours allowed gives 1.
                        retval = (int)((FirstReconcileDateUTC.Value - DateTime.UtcNow).TotalHours + left);
                    }
                }

                return retval;
            }
        }
        private Nullable<int> _UOMID;
        public Nullable<int> UOMID
        {
            get
            {
                return _UOMID;
            }
            set
            {
                if (_UOMID != value)
                {
                    _UOMID = value;
                    OnPropertyChanged("UOMID");
                    Changed = true;
                }
            }
        }
        public Classes.Enums.StevedoreScanType ScanType { get; set; }
        public bool Unloaded { get; set; }
        public int JobID { get; set; }
        /// <summary>
        /// Starts at 50, so an object never assigned a value still reports 50.
        /// </summary>
        private Nullable<int> _TargetWarnVol = 50;
        public Nullable<int> TargetWarnVol
        {
            get
            {
                return _TargetWarnVol;
            }
            set
            {
                if (_TargetWarnVol != value)
                {
                    _TargetWarnVol = value;
                    OnPropertyChanged("TargetWarnVol");
                    Changed = true;
                }
            }
        }
        public string PrincipalShort { get; set; }
    }


    public class Packet
    {
        public int ID { get; set; }
        public int? LogSpecificationID { get; set; }
        public string FullName { get; set; }
        public bool Active { get; set; }
        public int? OpID { get; set; }
        public bool ShouldUseScale { get; set; }
        public bool PacketRemovable { get; set; }
        public List<Lift> Lifts { get; set; }
        public int? LoadLocationDocketID { get; set; }
        public string ConcatenateLogspec { get; set; }

        public int totalPacket { get; set; }
        public int WagonLoadID { get; set; }

        public string backcolor
        {
            get
            {
                // Lifted comparisons treat null IDs as not above 0, so the first colour string
                // appears only when a specification or load docket ID is positive.
                if (LogSpecificationID > 0 || LoadLocationDocketID > 0)
                    return "#FF008000";
                else
                    return "#FFFFFFFF"; 
            }
        }

        public double PktWidth
        {
            get
            {
                // totalPacket 4 shares the 146 wagon width into 36.5 each; 0 or a negative count
                // falls back to 100.
                double defaultwidth = 100;
                double wagonwidth = 146;

                if (totalPacket > 0)
                {
                    defaultwidth = wagonwidth / totalPacket;
                }
               
                return defaultwidth;
            }
        }
    }
}
