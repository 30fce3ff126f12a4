/*
 * Plain string record linking a user name to company type, location, group and employer, with no
 * behaviour.
 */
namespace LMSShared.Model
{
    public class CompanyAssociatedUserModel
    {
        public string UserName { get; set; }
        public string CompanyType { get; set; }
        public string Location { get; set; }
        public string GroupName { get; set; }
        public string UserEmployer { get; set; }
    }
}
