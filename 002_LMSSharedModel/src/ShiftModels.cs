/*
 * ShiftTemplate is a DatabaseEntity with an enabled flag and a Pattern string. TemplatedShift
 * holds one shift at a Position under a template through ShiftTemplateID. Its StartTime and
 * EndTime are times of day, filled by the StartDateTime and EndDateTime setters, and Hours gives
 * the length between them, counting an end before the start as past midnight.
 */
using System;

namespace LMSShared.Model
{
    public class ShiftTemplate : DatabaseEntity
    {
        public bool? Enabled { get; set; }
        public string Pattern { get; set; }
    }
    public class TemplatedShift : DatabaseEntity
    {
        public int ShiftTemplateID { get; set; }
        public int Position { get; set; }

        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        /// <summary>
        /// 22:00 to 06:00 gives -16 + 24 = 8, and 07:00 to 15:20 gives 8.33 after rounding to two
        /// places. Equal times give 0, and a missing time also gives 0.
        /// </summary>
        public double Hours
        {
            get
            {
                if (StartTime != null && EndTime != null)
                {
                    if (StartTime > EndTime)
                        return Math.Round((EndTime.Value - StartTime.Value).TotalHours + 24,2);
                    else
                        return Math.Round((EndTime.Value - StartTime.Value).TotalHours,2);

                }
                else
                    return 0;
            }
        }
        public string Warnings { get; set; }

        private DateTime _EndDateTime;
        public DateTime EndDateTime
        {
            get
            {
                return _EndDateTime;
            }
            set
            {
                if (_EndDateTime != value)
                {
                    // Keeps only the time-of-day part of the value. Setting EndTime directly does
                    // not update EndDateTime, and neither setter sets Changed.
                    EndTime = value - value.Date;
                    _EndDateTime = value;
                }
            }
        }

        private DateTime _StartDateTime;
        public DateTime StartDateTime
        {
            get
            {
                return _StartDateTime;
            }
            set
            {
                if (_StartDateTime != value)
                {
                    StartTime = value - value.Date;
                    _StartDateTime = value;
                }
            }
        }

    }
}
