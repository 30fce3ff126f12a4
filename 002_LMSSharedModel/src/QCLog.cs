/*
 * Holds one log's quality check record: measured and cut lengths, diameter readings, species,
 * grade and treatment text, docket, barcode, status and specification id.
 */
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class QCLog : DatabaseEntity
    {
        public int? LogID { get; set; }
        public float? ActualLength { get; set; }
        /// <summary>
        /// CutLength, SaleLength, PrincipalID and LogSpecificationID are non-nullable and read 0
        /// when unset, while the other measurements stay null.
        /// </summary>
        public float CutLength { get; set; }        
        public int PrincipalID { get; set; }        
        public int? RejectCodeID { get; set; }
        public int? ConditionCount { get; set; }
        public float? EFFSED { get; set; }
        public string Species { get; set; }
        public string Grade { get; set; }
        public string Treatment { get; set; }
        public float SaleLength { get; set; }
        public string DocketNumber { get; set; }
        public float? SED1 { get; set; }
        public float? SED2 { get; set; }
        public string Status { get; set; }
        public int LogSpecificationID { get; set; }
        public string Barcode { get; set; }
        public float? BarcodeEnd2ED1 { get; set; }
        public float? BarcodeEnd2ED2 { get; set; }
        public string UOM { get; set; }
        public int? StatusID { get; set; }
    }
}
