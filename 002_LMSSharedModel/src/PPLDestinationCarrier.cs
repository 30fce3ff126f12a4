/*
 * Holds the principal, destination and rail operator choice lists for a rake, together with the
 * selected ids.
 */
using System.Collections.Generic;

namespace LMSShared.Model
{
    public class PPLDestinationCarrier
    {
        public List<UserCompany> PrincipalListRake { get; set; }
        public List<DatabaseEntity> DestinationLocationListRake { get; set; }
        public List<Company> RailsListRake { get; set; }
        public int DestinationLocationId { get; set; }
        /// <summary>
        /// The backing field starts at -1, so Principalid reads -1 until it is set, while the other
        /// ids read 0.
        /// </summary>
        int _Principalid = -1;
        public int Principalid
        {
            get
            {
                return _Principalid;
            }
            set { _Principalid = value; }
        }
        public int RailId { get; set; }
    }
}
