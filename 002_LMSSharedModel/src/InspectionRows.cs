/*
 * Plain data holders for inspection rows: InspectionRows summarises a row's status, volume and log
 * count, while InspectionRow extends RowInspectionResult with order and customer details.
 */
namespace LMSShared.Model
{
    public class InspectionRows
    {
        public int ID { get; set; }
        public string RowName { get; set; }
        public string Status { get; set; }
        public string Country { get; set; }
        public double RowVolume { get; set; }
        public int LogCount { get; set; }
        public string PhytoStatus { get; set; }
    }

    /// <summary>
    /// Length, Status and Comments come from RowInspectionResult, so CutLength and FailReason sit
    /// beside those members rather than replacing them.
    /// </summary>
    public class InspectionRow : RowInspectionResult
    {
        public string CustomerName { get; set; }
        public float CutLength { get; set; }
        public int OrderID { get; set; }
        public string JobNumber { get; set; }
        public string EmailAddress { get; set; }
        public string FailReason { get; set; }
    }
}
