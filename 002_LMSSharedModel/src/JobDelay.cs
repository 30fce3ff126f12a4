/*
 * Records one delay against a job or lot and keeps start, end and duration in minutes consistent.
 * Setting StartDate or EndDate recomputes Duration from their difference when both are present.
 * Setting Duration moves EndDate to StartDate plus that many minutes. JobDelay's own setters call
 * OnPropertyChanged for each value they touch, but unlike the inherited id setters they never set
 * Changed.
 */
using static LMSShared.Classes.Enums;

using System;

namespace LMSShared.Model
{
    public class JobDelay : DelayTypeDefinition
    {
        public string Hatch { get; set; }

        private int? _LotID;
        public int? LotID {
            get { return _LotID; }
            set
            {
                if (_LotID != value)
                {
                    _LotID = value;
                    OnPropertyChanged("LotID");
                }
            }
        }

        /// <summary>
        /// Both dates default to DateTime.Now, read separately. The initialisers bypass the
        /// setters, so a new instance has Duration 0 until a date or Duration is set.
        /// </summary>
        private DateTime? _StartDate = DateTime.Now;
        public DateTime? StartDate {
            get { return _StartDate; }
            set
            {
                if (_StartDate != value)
                {
                    _StartDate = value;
                    OnPropertyChanged("StartDate");
                    if (_StartDate != null && _EndDate != null)
                    {
                        // The cast truncates the minutes: 08:00 to 09:30:50 gives 90. An end
                        // before the start gives a negative value.
                        _Duration = (int)(((DateTime)_EndDate) - ((DateTime)_StartDate)).TotalMinutes;
                        OnPropertyChanged("Duration");
                    }
                }
            }
        }

        private DateTime? _EndDate = DateTime.Now;
        public DateTime? EndDate {
            get { return _EndDate; }
            set
            {
                if (_EndDate != value)
                {
                    _EndDate = value;
                    OnPropertyChanged("EndDate");
                    if (_StartDate != null && _EndDate != null)
                    {
                        _Duration = (int)(((DateTime)_EndDate) - ((DateTime)_StartDate)).TotalMinutes;
                        OnPropertyChanged("Duration");
                    }
                }
            }
        }
        public int DelayTypeDefinitionID { get; set; }
        public int? JobID { get; set; }
        public string LotNumber { get; set; }
        /// <summary>
        /// Nothing here keeps these UTC copies in step with StartDate and EndDate.
        /// </summary>
        public DateTime? StartDateUTC { get; set; }
        public DateTime? EndDateUTC { get; set; }
        private int _Duration;
        public int Duration
        {
            get { return _Duration; }
            // With StartDate null, only the duration is stored and EndDate stays as it was. An
            // equal value changes nothing.
            set
            {
                if (_Duration != value)
                {
                    _Duration = value;
                    OnPropertyChanged("Duration");
                    // The backing field is written so the EndDate setter does not recompute the
                    // duration; the EndDate change notice is raised here instead.
                    if (_StartDate != null)
                    {
                        _EndDate = ((DateTime)_StartDate).AddMinutes(_Duration);
                        OnPropertyChanged("EndDate");
                    }
                }
            }
        }
        public int? GangShiftID { get; set; }
        public int? GangNumber { get; set; }

    }
}
