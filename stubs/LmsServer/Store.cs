// Part of the stand-in backend replacing the LMS REST/SignalR server: the in-memory store and its data file.
using LMSShared.Model;
using Newtonsoft.Json;

namespace LmsServer;

/// <summary>
/// All server state, loaded from a JSON data file with one array per entity (the field names
/// below) and the area files beside it. Each area adds its own collections in its own file as `public partial class Store`;
/// its data goes into its own lmsdata.<area>.json with arrays of the same names. Handlers lock the store while they read or write.
/// </summary>
public partial class Store
{
    public List<Countryservice> Countries = new();
    public List<UserLocation> Locations = new();
    /// <summary>LocationIDs: comma-separated ids of the locations where the company is enabled.</summary>
    public List<Company> Companies = new();
    public List<User> Users = new();
    public List<Session> Sessions = new();
    /// <summary>Source → destination routes; the names in each answer are filled in on read.</summary>
    public List<SoureAndDestination> DispatchRoutes = new();

    /// <summary>The live SignalR connections and their groups; areas push with Hub.Push(group, method, json).</summary>
    [JsonIgnore] public readonly SignalR Hub = new();

    /// <summary>Loads the data file, then each area's file beside it (lmsdata.&lt;area&gt;.json), whose arrays add rows.</summary>
    public static Store Load(string path)
    {
        var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
        var dir = Path.GetDirectoryName(Path.GetFullPath(path));
        foreach (var file in Directory.GetFiles(dir, Path.GetFileNameWithoutExtension(path) + ".*.json").Order())
            JsonConvert.PopulateObject(File.ReadAllText(file), store);
        return store;
    }

    public UserLocation GetLocation(int? id) => Locations.FirstOrDefault(l => l.ID == id);
    public Company GetCompany(int? id) => Companies.FirstOrDefault(c => c.ID == id);
    public User GetUser(string name) => Users.FirstOrDefault(u => string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>The open session with this id, or null (the caller answers 1001 or an empty result).</summary>
    public Session GetSession(string sessionId) => Sessions.FirstOrDefault(s => s.SessionID == sessionId);

    public static IEnumerable<int> Ids(string csv) =>
        (csv ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(int.Parse);

    /// <summary>Next free id of a collection (ids start at 1).</summary>
    public static int NextId<T>(IEnumerable<T> rows, Func<T, int?> id) => rows.Select(r => id(r) ?? 0).DefaultIfEmpty(0).Max() + 1;
}

/// <summary>A stored user: the LocalUser fields the login answers, plus what only the server knows.</summary>
public class User : LocalUser
{
    public bool PasswordExpired;
    public bool AccessDenied;
    public bool Suspended;
    public List<int> LocationIds = new();
    /// <summary>Principal companies the user works for (UserCompanyList at each enabled location).</summary>
    public List<int> CompanyIds = new();
}

public class Session
{
    public string SessionID;
    public string UserName;
    public int? LocationId;
    public DateTime CreatedUtc;
}
