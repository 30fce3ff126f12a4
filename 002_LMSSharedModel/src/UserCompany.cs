/*
 * One company attached to a user at a location, with carrier names, roles, type, location links
 * and optional access flags; UserLocation joins these by their inherited ShortName.
 */
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class UserCompany : DatabaseEntity
    {
        public string Carrier { get; set; }
        public string CarrierShortName { get; set; }
        public int? LocationID { get; set; }

        public bool ValidateDocketNumber { get; set; }
        public string CompanyRoles { get; set; }
        public int CompanyTypeId { get; set; }

        public int? MasterLocationId { get; set; }
        public int? EnabledLocationId { get; set; }
        public string FMOs { get; set; }
        public bool? AllowGalleryAccess { get; set; }
        public bool? SubSupplierRequired { get; set; }
    }
}
