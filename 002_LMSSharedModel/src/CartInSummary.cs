/*
 * Summarises cart-in volume by location, principal, forest owner, grade and length, for a period
 * and transport mode.
 */
using static LMSShared.Classes.Enums;

namespace LMSShared.Model
{
    public class CartInSummary
    {
        public string Location { get; set; }
        public double? Volume { get; set; }
        public string Principal { get; set; }
        public string ForestOwner { get; set; }
        public string Grade { get; set; }
        public string Length { get; set; }
        public int LocationID { get; set; }
        public int PrincipalID { get; set; }
        public int? ForestOwnerID { get; set; }
        public CART_IN_PERIOD CartInPeriod { get; set; }
        public DOCKET_TRANSPORTMODE CartInTransport { get; set; }

        /// <summary>
        /// A shallow copy is enough here: every member is a string, number or enum, so the copy
        /// shares nothing mutable with the source.
        /// </summary>
        public CartInSummary Clone()
        {
            return MemberwiseClone() as CartInSummary;
        }
    }

}
