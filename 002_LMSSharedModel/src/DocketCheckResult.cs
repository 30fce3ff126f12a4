/*
 * Record for a docket check task on a row, built on DatabaseEntity for the shared ID and audit
 * members. Its own properties are plain, so setting them neither marks Changed nor raises
 * PropertyChanged.
 */
using System;

namespace LMSShared.Model
{
    public class DocketCheckResult : DatabaseEntity
    {
        public int RowID { get; set; }
        public string RowName { get; set; }
        public int TaskID { get; set; }
        public int DeliveryDocketID { get; set; }
        public string DocketNumber { get; set; }
        public int DocketID { get; set; }
        public int TypeID { get; set; }
        public string Type { get; set; }
        public bool Resolved { get; set; }
        public string TaskComments { get; set; }
        public string ExpectedRows { get; set; }
        public int LogDisPatched { get; set; }
        public DateTime? CloseDate { get; set; }
        public int LogSplitInRows { get; set; }
    }
}
