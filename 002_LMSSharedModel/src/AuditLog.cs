/*
 * Records a barcode with two SED readings, a result value and a count of save attempts.
 */
using static LMSShared.Classes.Enums;

namespace LMSShared.Model
{
    public class AuditLog
    {
        public string Barcode { get; set; }
        public float SED1;
        public float SED2;
        public int Result;
        public int SaveTryCount;
    }
}
