// Part of the stand-in backend replacing the LMS REST/SignalR server: the stock every area shares (specs, yards, rows, dockets, logs, orders).
using LMSShared.Model;

namespace LmsServer;

public partial class Store
{
    /// <summary>Log specifications per principal (UOMID 1 JAS, 2 three-dimensional), with cut length and trims.</summary>
    public List<Logspecification> LogSpecs = new();
    public List<Yard> Yards = new();
    /// <summary>Rows; LogCount, RowVolume and the like are derived from Logs on read.</summary>
    public List<Row> Rows = new();
    /// <summary>Dockets, inbound (IsDelivery) and outbound; counts and volumes are derived from Logs on read.</summary>
    public List<Docketsummary> Dockets = new();
    public List<StoredLog> Logs = new();
    public List<OrderSummary> Orders = new();

    public Logspecification GetLogSpec(int? id) => LogSpecs.FirstOrDefault(s => s.ID == id);
    public Docketsummary GetDocket(int? id) => Dockets.FirstOrDefault(d => d.ID == id);
    public Row GetRow(int? id) => Rows.FirstOrDefault(r => r.ID == id);
    public Yard GetYard(int? id) => Yards.FirstOrDefault(y => y.ID == id);

    /// <summary>The active log with this barcode (either end), or null.</summary>
    public StoredLog GetLog(string barcode) => Logs.FirstOrDefault(l => l.Active &&
        (string.Equals(l.Barcode, barcode, StringComparison.OrdinalIgnoreCase) || string.Equals(l.BarcodeEnd2, barcode, StringComparison.OrdinalIgnoreCase)));

    /// <summary>The location of an open session, or null when the session is unknown.</summary>
    public int? SessionLocation(string sessionId) => GetSession(sessionId)?.LocationId;

    /// <summary>"Species Grade CutLength Treatment", the spec text the screens show.</summary>
    public static string SpecText(Logspecification s) => s == null ? null : $"{s.Species} {s.Grade} {s.CutLength} {s.Treatment}".Trim();
}

/// <summary>
/// A stored log: the model's Log (DocketID = delivery docket, RowID, StatusID 1 received, 2 scaled,
/// 3 loaded, 4 rejected; SED1/SED2 and BarcodeEnd2ED1/2 in cm) plus the links only the server keeps.
/// </summary>
public class StoredLog : Log
{
    /// <summary>The outbound (load-location) docket the log was loaded on.</summary>
    public int? OutDocketID;
    public int? ContainerID;
    public int? Facenumber;
    public int? LotID;
    public int? VesselLiftID;
    public DateTime ChangedUtc = DateTime.UtcNow;
}

