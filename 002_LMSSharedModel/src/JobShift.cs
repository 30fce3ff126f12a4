/*
 * Describes one work shift of a job, with its times, gangs and berth; Hours is its only computed
 * value.
 */
using System;

namespace LMSShared.Model
{ 
    public class JobShift : DatabaseEntity
    {
        public int JobID { get; set; }
        public int Shift { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Gangs { get; set; }
        public string GangShiftColour { get; set; }
        /// <summary>
        /// Hours is rounded to two places. Example: 08:00 to 16:20 is 8.333… hours and reads as
        /// 8.33. An end time before the start time gives a negative value.
        /// </summary>
        public double Hours { get { return Math.Round((EndTime - StartTime).TotalHours, 2); } }
        public string Warnings { get; set; }
        public string Berth { get; set; }
        public string SSSupervisor { get; set; }
    }
}
