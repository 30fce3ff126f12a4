/*
 * Four plain records for stock reporting. StockLevelSummary is one line per location, principal,
 * forest owner, grade, length and treatment, with its volume and weight. StockSummary holds a
 * location's volumes and truck averages for today, yesterday and now. StockPosition describes one
 * row with a list of LogAgeSummary entries, each giving volume, count, weight and forest for one
 * age band.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class StockLevelSummary
    {
        public string Location { get; set; }
        public double? Volume { get; set; }
        public string Principal { get; set; }
        public string ForestOwner { get; set; }
        public string Grade { get; set; }
        /// <summary>
        /// Length is stored as text, so ordering by it is textual rather than numeric.
        /// </summary>
        public string Length { get; set; }
        public int? TreatmentID { get; set; }
        public string Treatment { get; set; }
        public int LocationID { get; set; }
        public int PrincipalID { get; set; }
        public int? ForestOwnerID { get; set; }
        public float Weight { get; set; }
        public int? ForestID { get; set; }
        public string Forest { get; set; }
        public int TransportModeId { get; set; }

    }

    public class StockSummary
    {
        public int LocationID { get; set; }
        public double? VolumeToday { get; set; }
        public double? VolumeYesterday { get; set; }
        public double? CurrentVolume { get; set; }
        public double? AvgTodaytotalTruck { get; set; }
        public double? AvgYstrdaytotalTruck { get; set; }
        public double? Avgcurrenttruck { get; set; }
    }

    public class StockPosition
    {
        public List<LogAgeSummary> LogSummary { get; set; }
        public string Status { get; set; }
        public string Phyto { get; set; }
        public string Vessel { get; set; }
        public string Grade { get; set; }
        public string Species { get; set; }
        public string Length { get; set; }
        public string RowName { get; set; }
        /// <summary>
        /// AtpVolume is decimal and RowWeight is double, while LogAgeSummary uses double, so totals
        /// across them need conversion.
        /// </summary>
        public decimal AtpVolume { get; set; }
        public double RowWeight { get; set; }
    }

    public class LogAgeSummary
    {
        public int AgeBand { get; set; }
        public double Volume { get; set; }
        public int Number { get; set; }
        public double Weight { get; set; }
        public string Forest { get; set; }
    }
}
