/*
 * Configuration record for one country's service endpoints, with a nested latitude/longitude
 * point. It does not derive from DatabaseEntity, so it has no change tracking or notifications.
 */
namespace LMSShared.Model
{
    public class Countryservice
    {
        public int Id { get; set; }
        public string CountryName { get; set; }
        public string WebServiceURL { get; set; }
        public string FinalPlansURL { get; set; }
        public string ReportServiceURL { get; set; }
        public bool Active { get; set; }
        public GeoPoint CentralGeoPoint { get; set; }
        public class GeoPoint
        {
            public double Latitude { get; set; }
            public double Longitude { get; set; }
        }
    }
}
