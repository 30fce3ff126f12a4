/*
 * Describes a barcode recorded against a delivery docket, with both barcode ends, row,
 * specification, principal, phyto, vessel, lot, volume and scale date; none of its properties set
 * Changed.
 */
using LMSShared.Classes;
using System;

namespace LMSShared.Model
{
    public class UnidentifiedLog: DatabaseEntity
    {
        public int DeliveryDocketID { get; set; }
        public string DocketNumber { get; set; }
        public string Barcode { get; set; }
        public int? RowID { get; set; }
        public string BarcodeEnd1 { get; set; }
        public string BarcodeEnd2 { get; set; }
        public int LogSpecificationID { get; set; }
        /// <summary>
        /// MultipleRows and Resolved are held as int rather than bool, so callers compare numbers,
        /// not true or false.
        /// </summary>
        public int MultipleRows { get; set; }
        public int Resolved { get; set; }
        public int? PrincipalID { get; set; }
        public string Principal { get; set; }
        public string LogSpecification { get; set; }
        public string RowName { get; set; }
        public string Phyto { get; set; }
        public string VesselName { get; set; }
        public string LotNumber { get; set; }
        public float? Volume { get; set; }
        public DateTime? ScaleDate { get; set; }
    }
}
