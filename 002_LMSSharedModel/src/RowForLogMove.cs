/*
 * Flat record that pairs a yard row and its log batch (docket, piece count, principal, species,
 * grade, treatment and lengths) with destination yard and row IDs in ToYardID and ToRowID. It has
 * no behaviour.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LMSShared.Model
{
    public class RowForLogMove
    {
        public int RowID { get; set; }
        public string YardName { get; set; }
        public string RowName { get; set; }
        public int LogSpecificationID { get; set; }
        public string DocketNumber { get; set; }
        public int? Pcs { get; set; }
        public string Principal { get; set; }
        public string Species { get; set; }
        public string Grade { get; set; }
        public string Treatment { get; set; }
        public float CutLength { get; set; }
        public float SaleLength { get; set; }
        public int ToYardID { get; set; }
        public int ToRowID { get; set; }
    }
}
