/*
 * Pairs a log id with the new barcode to assign to that log.
 */
namespace LMSShared.Model
{
    public class LogWithNewBarcode
    {
        public int LogID { get; set; }
        public string NewBarcode { get; set; }
    }
}
