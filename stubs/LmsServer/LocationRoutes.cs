// Part of the stand-in backend replacing the LMS REST/SignalR server: api/location (dispatch routes).
using LMSShared.Model;

namespace LmsServer;

public static class LocationRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        // [path] sid → the routes from or to the user's locations, with their names filled in.
        app.MapGet("/api/location/GetDispatchAndSourceLocations/{sid}", (string sid) =>
        {
            lock (store)
            {
                var session = store.GetSession(sid);
                if (session == null) return Http.Json(new List<SoureAndDestination>());
                var mine = store.GetUser(session.UserName).LocationIds;
                return Http.Json(store.DispatchRoutes
                    .Where(d => mine.Contains(d.LocationID) || mine.Contains(d.DispatchLocationID))
                    .Select(d => new SoureAndDestination
                    {
                        LocationID = d.LocationID, DispatchLocationID = d.DispatchLocationID, Rail = d.Rail, Truck = d.Truck,
                        RecipientMarshallerID = d.RecipientMarshallerID,
                        Marshaller = store.GetCompany(d.RecipientMarshallerID)?.FullName,
                        SourceLocation = store.GetLocation(d.LocationID)?.FullName,
                        DespatchLocation = store.GetLocation(d.DispatchLocationID)?.FullName,
                    }).ToList());
            }
        });
    }
}
