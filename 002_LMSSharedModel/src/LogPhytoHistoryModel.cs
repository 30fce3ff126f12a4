/*
 * History row for one phyto entry on a log, with type, contractor, treatment date, expiry hours
 * and change audit values; it does not derive from DatabaseEntity.
 */
using System;

namespace LMSShared.Model
{
    public class LogPhytoHistoryModel
    {
        public int LogID { get; set; }
        public int PhytoTypeID { get; set; }
        public string PhytoType { get; set; }
        public string PhytoTypeShort { get; set; }
        public string Contractor { get; set; }
        public string ContractorShort { get; set; }
        public DateTime? TreatmentDate { get; set; }
        public float? ExpiryHours { get; set; }
        /// <summary>
        /// Stored as given, not computed here from TreatmentDate and ExpiryHours.
        /// </summary>
        public float? HoursUntilExpiry { get; set; }
        public string TreatmentReference { get; set; }
        /// <summary>
        /// Non-nullable DateTimeOffset, so it carries an offset and reads DateTimeOffset.MinValue
        /// when unset, while ChangeDate can be null.
        /// </summary>
        public DateTimeOffset CreateDate { get; set; }
        public DateTimeOffset? ChangeDate { get; set; }
        public string ChangeType { get; set; }
        public string ChangeUser { get; set; }
        public string Status { get; set; }
    }
}
