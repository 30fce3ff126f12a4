/*
 * Holds an ID with full and short names; MobileUser.UserCompanyList is a list of these.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LMSShared.Model
{
    public class MobilePrincipal
    {
        public int ID { get; set; }
        public string FullName { get; set; }
        public string ShortName { get; set; }
    }
}
