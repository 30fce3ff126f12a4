/*
 * Describes a log tied to a docket that is to be found: barcode and its two end values, plus
 * specification, status, row, task and principal IDs and names, all as public fields.
 */
namespace LMSShared.Model
{
  public class DocketToLocate
  {
    public int? LogID;
    public int? DeliveryDocketID;
    public string Barcode;
    public string BarcodeEnd1;
    public string BarcodeEnd2;
    public int? LogSpecificationID;
    public int? StatusID;
    public int? RowID;
    public int? TaskID;
    public int? TypeID;
    public bool? Resolved;
    public string DocketNumber;
    public int? PrincipalID;
    public string Principal;
    public string LogSpecification;
    public string RowName;

  }
}
