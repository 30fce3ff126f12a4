/*
 * Two plain holders: LocationCoordinate pairs a location's name with its latitude and longitude,
 * and LocationData carries stock figures for a location.
 */
namespace LMSShared.Model
{
    public class LocationCoordinate
    {
        public int? ID { get; set; }
        public string FullName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationData
    {
        public int? LocationID { get; set; }
        public int? PrincipalID { get; set; }
        public int? FMOID { get; set; }
        public int? Pieces { get; set; }
        public double? Volume { get; set; }
        public string GradeCode { get; set; }
        public System.DateTime? CartinDate { get; set; }
        public System.DateTime? StockDate { get; set; }
        /// <summary>
        /// NetWeight is the only non-nullable figure, so an unset weight reads as 0, while Pieces
        /// and Volume read as null.
        /// </summary>
        public float NetWeight { get; set; }
    }
}
