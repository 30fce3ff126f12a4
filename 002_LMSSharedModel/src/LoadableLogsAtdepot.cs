/*
 * A record for one barcoded item that can be loaded at a depot, with its loaded state, wagon,
 * docket, retry count and return code. All members are plain auto-properties with no change
 * tracking.
 */
using System;

namespace LMSShared.Model
{
    public class LoadableLogsAtdepot : DatabaseEntity
    {
        public string Barcode { get; set; }
        public bool? Loaded { get; set; }
        public string Wagonnumber { get; set; }
        public int? LogSpecificationID { get; set; }
        public int SaveTryCount { get; set; }
        public int ReturnCode { get; set; }
        public DateTime? LoadDate { get; set; }
        public string LoadStatus { get; set; }
        public int? DocketId { get; set; }
        public int LogCount { get; set; }
        public bool? Imagecounted { get; set; }
    }
}
