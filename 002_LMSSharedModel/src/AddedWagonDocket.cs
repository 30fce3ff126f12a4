/*
 * Carries one wagon docket's id, log count, OpID, log specification text and id, docket number,
 * fell date and forest owner, plus a nullable ResultCode field.
 */
using System;

namespace LMSShared.Model
{

    public class AddedWagonDocket
    {
        public Nullable<int> ResultCode;
        public int ID { get; set; }
        public int LogCount { get; set; }
        public string OpID { get; set; }
        public string LogSpec { get; set; }
        public int? LogSpecificationID { get; set; }
        public string DocketNumber { get; set; }
        public DateTime? FellDate { get; set; }
        public int? ForestOwnerID { get; set; }

    }
}
