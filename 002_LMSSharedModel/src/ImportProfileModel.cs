/*
 * Import profile settings record naming the company and type, with nullable SkipRows and UOMID and
 * a RailData flag; plain auto-properties only.
 */
using System;

namespace LMSShared.Model
{
    public class ImportProfileModel : DatabaseEntity
    {
        public string ProfileName { get; set; }
        public int CompanyID { get; set; }
        public string Company { get; set; }
        public int TypeID { get; set; }
        public string Type { get; set; }
        public int? SkipRows { get; set; }
        public int? UOMID { get; set; }
        public bool RailData { get; set; }
    }
}
