// Part of the stand-in backend replacing the LMS REST/SignalR server: the stock every area shares (specs, yards, rows, dockets, logs, orders).
using LMSShared.Model;
using Newtonsoft.Json;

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

/// <summary>The answers built from the stock: names and derived counts filled in on read.</summary>
public partial class Store
{
    /// <summary>A copy of the docket with its names, spec and the counts and volumes of its logs.</summary>
    public Docketsummary DocketView(Docketsummary d)
    {
        var v = JsonConvert.DeserializeObject<Docketsummary>(JsonConvert.SerializeObject(d));
        var spec = GetLogSpec(d.LogSpecificationID);
        var row = GetRow(d.RowID);
        var logs = Logs.Where(l => l.Active && l.DocketID == d.ID).ToList();
        v.Principal = GetCompany(d.PrincipalID)?.FullName;
        v.PrincipalShort = GetCompany(d.PrincipalID)?.ShortName;
        v.Carrier = GetCompany(d.CarrierID)?.FullName;
        v.CarrierShort = GetCompany(d.CarrierID)?.ShortName;
        v.ForestOwner ??= GetCompany(d.ForestOwnerID)?.FullName;
        v.RowName = row?.RowName;
        v.YardID = row?.YardID;
        v.YardName = GetYard(row?.YardID)?.YardName;
        if (spec != null)
        {
            v.Species = spec.Species; v.Grade = spec.Grade; v.Treatment = spec.Treatment;
            v.CutLength = spec.CutLength; v.SaleLength = spec.SaleLength; v.MinTrim = spec.MinTrim; v.MaxTrim = spec.MaxTrim;
            v.UOMID = spec.UOMID; v.UOM = spec.UOM; v.LogSpecification = SpecText(spec);
        }
        v.StockCount = logs.Count(l => l.StatusID == 2);
        v.LogVolume = logs.Sum(l => l.Volume ?? 0);
        v.StockVolume = logs.Where(l => l.StatusID == 2).Sum(l => l.Volume ?? 0);
        return v;
    }

    /// <summary>A log as the scaling screens read it (ends in cm, or in metres for a SignalR push).</summary>
    public LogsForMobileWorker WorkerView(StoredLog l, bool metres = false)
    {
        var spec = GetLogSpec(l.LogSpecificationID);
        var docket = GetDocket(l.DocketID);
        float f = metres ? 0.01f : 1f;
        return new LogsForMobileWorker
        {
            ID = l.ID, DeliveryDocketID = l.DocketID, DocketNumber = docket?.DocketNumber, OpID = docket?.OpID, Barcode = l.Barcode,
            BarcodeEnd1 = l.BarcodeEnd1 ?? "", BarcodeEnd2 = l.BarcodeEnd2 ?? "",
            ED1 = l.SED1 * f, ED2 = l.SED2 * f, ED3 = l.BarcodeEnd2ED1, ED4 = l.BarcodeEnd2ED2, Volume = l.Volume, Condition = l.Condition,
            RowID = l.RowID, ScaleUser = l.ScaleUser, ScaleDate = l.ScaleDate, UOMID = spec?.UOMID, LogSpecificationID = l.LogSpecificationID,
            LogSpecification = SpecText(spec), StatusID = l.StatusID, Active = l.Active, DocketStatusID = docket?.StatusID ?? 0,
            FetchedDate = DateTime.UtcNow, PrincipalID = l.PrincipalID, FlaggedORMarked = l.FlaggedORMarked, RejectCodeID = l.RejectCodeID,
            SaleLength = spec?.SaleLength,
        };
    }
}
