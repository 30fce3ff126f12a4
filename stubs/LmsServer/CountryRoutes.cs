// Part of the stand-in backend replacing the LMS REST/SignalR server: the country (server) list.
using LMSShared.Model;

namespace LmsServer;

public static class CountryRoutes
{
    /// <summary>The login screen's server list; every country's WebServiceURL is this server.</summary>
    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("/lmscountryws/api/Country/getcountries", (HttpRequest r) =>
        {
            var self = $"{r.Scheme}://{r.Host}/";
            lock (store)
                return Http.Json(store.Countries.Select(c => new Countryservice
                {
                    Id = c.Id, CountryName = c.CountryName, Active = c.Active, CentralGeoPoint = c.CentralGeoPoint, WebServiceURL = self
                }).ToList());
        });
    }
}
