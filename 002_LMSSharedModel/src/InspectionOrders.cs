/*
 * Two plain data holders with no change tracking: InspectionOrders describes one order with its
 * vessel, job and inspection dates, and InspectionOrderDetail holds one note with its timestamp.
 */
using System;

namespace LMSShared.Model
{
    public class InspectionOrders
    {
        public int ID { get; set; }      
        public string ShortName { get; set; }
        public string FullName { get; set; }
        public string JobNumber { get; set; }
        public string VesselName { get; set; }
        public string InspectionStatus { get; set; }
        /// <summary>
        /// ETA and ETD are not nullable, so an unset value reads as DateTime.MinValue, unlike the
        /// nullable LastInspection.
        /// </summary>
        public DateTime ETA { get; set; }
        public DateTime ETD { get; set; }
        public DateTime? LastInspection { get; set; }
        public string LastInspector { get; set; }
        public string Discharge { get; set; }

        
    }
    public class InspectionOrderDetail
    {
        public string InspectionNote { get; set; }
        public DateTimeOffset? CommentDate { get; set; }
    }
}
