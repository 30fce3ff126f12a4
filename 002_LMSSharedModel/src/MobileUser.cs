/*
 * Login and session profile for a mobile user: user name, password and remember-me flag, last
 * location and carrier IDs, truck and trailer, country, employer, Metric, group name, and the
 * locations and companies open to the user. LastLoginDate is kept as a string rather than a
 * DateTime.
 */
using System.Collections.Generic;


namespace LMSShared.Model
{
    public class MobileUser
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }

        public int LastLocationId { get; set; }
        public string Truck { get; set; }
        public int LastCarrierId { get; set; }
        public string Trailer { get; set; }

        public int UserCountry { get; set; }
        public string locShortName { get; set; }
        
        public string carrier { get; set; }
        public string UserEmployer { get; set; }
        public int Metric { get; set; }

        /// <summary>
        /// Neither list is created here; callers must assign them before iterating.
        /// </summary>
        public List<MobileLocation> UserLocations { get; set; }
        public List<MobilePrincipal> UserCompanyList { get; set; }

        public string GroupName { get; set; }

        public string LastLoginDate { get; set; }
    }
}
