/*
 * Mutable working record for checking one docket barcode against a row and log specification; all
 * of its members are public fields.
 */
namespace LMSShared.Model
{
    public class DocketCheckClass
    {
        public int DocketID;
        public string Barcode;
        public int RowID;
        public int LogSpecId;
        public bool MultipleRows;
        public int Result;
        public int SaveTry;
        public bool Scanned;
    }
}
