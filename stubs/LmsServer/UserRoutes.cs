// Part of the stand-in backend replacing the LMS REST/SignalR server: api/user (log in and out, location, password).
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json;

namespace LmsServer;

public static class UserRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        var api = app.MapGroup("/api/user");

        // [q-enc] {username, password, devicename, appversion, deviceplatform} → LocalUser with Result.
        api.MapGet("LoginUserMobileEight", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            lock (store) return Http.Json(Login(store, q.Get<string>("username"), q.Get<string>("password")));
        });

        api.MapPost("LogoutUser/{sid}", (string sid) =>
        {
            lock (store)
                return Http.Json(store.Sessions.RemoveAll(s => s.SessionID == sid) > 0 ? ReturnCode.OK : ReturnCode.SQL_INVALID_SESSION);
        });

        // [body] {sessionid, lastLocationId}: the location the next login starts at.
        api.MapPost("AddUserData", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var sid = b.Get<string>("sessionid");
            var loc = b.Get<int?>("lastLocationId");
            lock (store)
            {
                var session = store.GetSession(sid);
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var user = store.GetUser(session.UserName);
                if (loc == null || !user.LocationIds.Contains(loc.Value)) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                user.LastLocationId = session.LocationId = loc;
                return Http.Json(ReturnCode.OK);
            }
        });

        // [path] {user}/{old}/{new}, raw; a catch-all so an empty old password still gets a code.
        api.MapPost("ChangeUserPasswordMobleEight/{**rest}", (string rest) =>
        {
            var p = (rest ?? "").Split('/');
            lock (store)
            {
                var user = store.GetUser(p[0]);
                if (user == null) return Http.Json(ReturnCode.USER_INVALID_ID);
                if (p.Length != 3 || user.Password != p[1]) return Http.Json(ReturnCode.USER_INVALID_USERNAME_PASSWORD);
                if (p[2].Length < 10 || p[2] == p[1]) return Http.Json(ReturnCode.GENERAL_ERROR);
                user.Password = p[2];
                user.PasswordExpired = false;
                return Http.Json(ReturnCode.OK);
            }
        });
    }

    /// <summary>
    /// 1101 unknown user or wrong password; 1103 suspended account; 1104 access denied, or Metric
    /// under 200 for an employer type other than 12 and 3 (the app's own menu rule); 1102 password
    /// expired; else 0.
    /// </summary>
    public static int LoginCode(User u, string password) =>
        u == null || u.Password != password ? ReturnCode.USER_INVALID_USERNAME_PASSWORD
        : u.Suspended ? ReturnCode.USER_USERNAME_IN_USE
        : u.AccessDenied || (u.Metric < 200 && u.UserEmployerTypeID is not (12 or 3)) ? ReturnCode.USER_ACCESS_DENIED
        : u.PasswordExpired ? ReturnCode.USER_PASSWORD_EXPIRED
        : ReturnCode.OK;

    static LocalUser Login(Store store, string name, string password)
    {
        var user = store.GetUser(name);
        var rc = LoginCode(user, password);
        if (rc != ReturnCode.OK) return new LocalUser { Result = rc, UserName = name };

        var locId = user.LocationIds.Contains(user.LastLocationId ?? 0) ? user.LastLocationId : user.LocationIds.FirstOrDefault();
        var loc = store.GetLocation(locId);
        var session = new Session { SessionID = Guid.NewGuid().ToString("N"), UserName = user.UserName, LocationId = loc?.ID, CreatedUtc = DateTime.UtcNow };
        store.Sessions.Add(session);

        // A copy of the stored user's LocalUser fields, without the password.
        var a = JsonConvert.DeserializeObject<LocalUser>(JsonConvert.SerializeObject(user));
        user.LastLoginDate = DateTime.Now;
        a.Password = null;
        a.Result = rc;
        a.SessionID = session.SessionID;
        a.LastLocationId = loc?.ID;
        a.LastMasterLocationId = loc?.MasterLocationId;
        a.LocShortName = loc?.ShortName;
        a.LocationFullName = loc?.FullName;
        a.OnlyTruckInDocket = loc?.OnlyTruckInDocket ?? false;
        a.OnlyTruckOutDocket = loc?.OnlyTruckOutDocket ?? false;
        a.OnlyRailInDocket = loc?.OnlyRailInDocket ?? false;
        a.OnlyRailOutDocket = loc?.OnlyRailOutDocket ?? false;
        a.UserLocations = user.LocationIds.Select(id => store.GetLocation(id)).Where(l => l != null).ToList();
        // One entry per principal and location where it is enabled (screens filter on LastLocationId).
        a.UserCompanyList = (from c in user.CompanyIds.Select(id => store.GetCompany(id)).Where(c => c != null)
                             from l in Store.Ids(c.LocationIDs).Where(user.LocationIds.Contains)
                             select new UserCompany
                             {
                                 ID = c.ID, FullName = c.FullName, ShortName = c.ShortName, CompanyTypeId = c.CompanyTypeID,
                                 LocationID = l, EnabledLocationId = l, MasterLocationId = store.GetLocation(l)?.MasterLocationId,
                                 ValidateDocketNumber = c.ValidateDocketNumber ?? false, FMOs = c.fmos,
                             }).ToList();
        return a;
    }
}
