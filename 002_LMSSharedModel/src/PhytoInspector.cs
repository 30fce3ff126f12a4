/*
 * Links a location, by id, name and short name, to its IVA principal and company name, with the
 * list of company choices and a nullable principal id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web;

namespace LMSShared.Model
{
    public class PhytoInspector
    {
        public string Location { get; set; }
        public string LocationShort { get; set; }
        public int LocationID { get; set; }
        public int? PrincipalIVAID { get; set; }
        public int? PrincipalID { get; set; } //not in database used for manual click against row
        public string IVACompany { get; set; }
        public List<DatabaseEntity> IVACompanyList { get; set; }
    }

}
