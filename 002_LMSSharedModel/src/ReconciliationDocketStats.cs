/*
 * Per-docket reconciliation figures for one log specification: dispatched count, lot and lift
 * numbers, vessel level, logs available and row id. DispatchedCount and LotID may be null.
 */
using System;
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class ReconciliationDocketStats
    {
        public Int32? DispatchedCount { get; set; }
        public Int32 DeliveryDocketID { get; set; }
        public Int32 LogSpecificationID { get; set; }
        public Int32? LotID { get; set; }
        public string LiftNumber { get; set; }
        public string VesselLevel { get; set; }
        public string LotNumber { get; set; }
        public int LogsAvailable { set; get; }
        public int RowID { set; get; }
    }
}
