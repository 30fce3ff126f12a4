/*
 * Flat import row for one log: row, docket, barcode, principal and specification, two SED values
 * and an effective SED, weight, JAS, dates, truck, and the Inspected and Fumoed flags.
 */
using System;
using LMSShared.Model;

namespace LMSShared.Model
{
    public class tblImportlog
    {
        public string RowName { get; set; }
        /// <summary>
        /// Dates here are DateTimeOffset and keep their UTC offset, unlike the DateTime values in
        /// the other models.
        /// </summary>
        public DateTimeOffset? ReceiveDate { get; set; }
        public string DocketNumber { get; set; }
        public string Barcode { get; set; }
        public int PrincipalID { get; set; }
        public int? ForestManagerID { get; set; }
        public int LogSpecificationID { get; set; }
        public float SED1 { get; set; }
        public float SED2 { get; set; }
        public float EffSED { get; set; }
        public float Weight { get; set; }
        public float Jas { get; set; }
        public DateTimeOffset? FellDate { get; set; }
        public DateTimeOffset? ScaleDate { get; set; }
        public string Truck { get; set; }
        public bool Inspected { get; set; }
        public bool Fumoed { get; set; }
    }


}
