/*
 * Public-field carrier for one log's barcodes, volume, row, spec and UOM, plus WSReturnCode and
 * SaveTryCount integers; it has no behaviour.
 */
namespace LMSShared.Model
{
    public class LogsForPulloutBTWorker
    {
        public int LogID;
        public string Barcode;
        public string BarcodeEnd1;
        public string BarcodeEnd2;
        public float? Volume;
        public int RowID;
        public int LogSpecificationID;
        public int? UOMID;
        public string LogSpecification;
        public int WSReturnCode;
        public int SaveTryCount;
    }
}
