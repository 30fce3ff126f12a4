/*
 * Result row for one docket of the day, holding display names rather than IDs for principal,
 * owner, carrier, truck, specification, yard and row, along with log count, weights, fell date and
 * image details. Nothing here reacts to assignment.
 */
using System;

namespace LMSShared.Model
{
    public class TodayDocketResult
    {
        public int ID { get; set; }
        public string DocketNumber { get; set; }
        public string Principal { get; set; }
        public int StatusID { get; set; }
        public string ProcessedImagePath { get; set; }
        public string ForestOwner { get; set; }
        public string Carrier { get; set; }
        public string Truck { get; set; }
        public string LogSpecification { get; set; }
        public string YardName { get; set; }
        public string RowName { get; set; }
        public int LogCount { get; set; }
        public float NetWeight { get; set; }
        public float ScaleRate { get; set; }
        public DateTime? FellDate { get; set; }
        public bool LoadImageExists { get; set; }
        public int TransportModeId { get; set; }
    }
}
