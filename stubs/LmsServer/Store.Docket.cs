// Part of the stand-in backend replacing the LMS REST/SignalR server: what the docket screens need beside the shared stock (photos, forests) and the docket projections.
using System.Globalization;
using LMSShared.Model;
using Newtonsoft.Json;

namespace LmsServer;

public partial class Store
{
    /// <summary>Photos of items (ItemType 1 docket: ItemID = docket id, PacketNumber = packet).</summary>
    public List<StoredImage> ItemImages = new();
    /// <summary>Forests with their owner (ForestOwnerId, a company of type 2).</summary>
    public List<Forest> Forests = new();

    /// <summary>Active logs at a location (each location keeps its own copy of a log that travelled).</summary>
    public IEnumerable<StoredLog> LogsAt(int? locationId) => Logs.Where(l => l.Active && l.LocationID == locationId);

    /// <summary>The active log with this barcode (either end) at a location, or null.</summary>
    public StoredLog GetLogAt(int? locationId, string barcode) => LogsAt(locationId).FirstOrDefault(l =>
        string.Equals(l.Barcode, barcode, StringComparison.OrdinalIgnoreCase) || string.Equals(l.BarcodeEnd1, barcode, StringComparison.OrdinalIgnoreCase)
        || string.Equals(l.BarcodeEnd2, barcode, StringComparison.OrdinalIgnoreCase));

    /// <summary>The logs an inbound docket delivered (its own logs, pseudo ones included).</summary>
    public IEnumerable<StoredLog> DocketLogs(int? docketId) => Logs.Where(l => l.Active && l.DocketID == docketId && docketId > 0);

    /// <summary>The logs loaded on an outbound docket.</summary>
    public IEnumerable<StoredLog> LoadedLogs(int? docketId) => Logs.Where(l => l.Active && l.OutDocketID == docketId && docketId > 0);

    public static T Copy<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

    /// <summary>A copy of the stored docket with the names, spec, row and counts the screens read filled in.</summary>
    public Docketsummary Project(Docketsummary stored)
    {
        var d = Copy(stored);
        var spec = GetLogSpec(d.LogSpecificationID);
        var row = GetRow(d.RowID);
        d.Principal = GetCompany(d.PrincipalID)?.FullName;
        d.PrincipalShort = GetCompany(d.PrincipalID)?.ShortName;
        d.Carrier = GetCompany(d.CarrierID)?.FullName;
        d.CarrierShort = GetCompany(d.CarrierID)?.ShortName;
        d.ForestOwner = GetCompany(d.ForestOwnerID)?.FullName;
        d.Forest = Forests.FirstOrDefault(f => f.ID == d.ForestID)?.FullName;
        if (spec != null)
        {
            d.Species = spec.Species; d.Grade = spec.Grade; d.Treatment = spec.Treatment;
            d.CutLength = spec.CutLength; d.SaleLength = spec.SaleLength; d.UOMID = spec.UOMID; d.UOM = spec.UOM;
            d.MinTrim = spec.MinTrim; d.MaxTrim = spec.MaxTrim; d.LogSpecification = SpecText(spec);
        }
        d.RowName = row?.RowName;
        d.YardID = row?.YardID ?? d.YardID;
        d.YardName = GetYard(d.YardID)?.YardName;
        var logs = (d.IsDelivery ? DocketLogs(d.ID) : LoadedLogs(d.ID)).ToList();
        d.TicketedLogcount = logs.Count(l => l.Ticketed);
        d.StockCount = logs.Count(l => l.StatusID == 2);
        d.LogVolume = logs.Sum(l => l.Volume ?? 0);
        d.StockVolume = logs.Where(l => l.StatusID == 2).Sum(l => l.Volume ?? 0);
        d.Status = DocketStatusName(d.StatusID);
        d.PhotoAvailable = ItemImages.Any(i => i.ItemType == 1 && i.ItemID == d.ID && i.Active == true) ? "/Assets/Camera.png" : "/Assets/NoCamera.png";
        return d;
    }

    public static string DocketStatusName(int statusId) => statusId switch
    {
        1 => "Initial", 2 => "Pre-advised", 3 => "Arrived", 4 => "Ready", 5 => "Processing", 6 => "Complete", 7 => "Dispatched", _ => "Unknown",
    };

    /// <summary>A log as the mobile workers read it (end diameters in cm).</summary>
    public LogsForMobileWorker MobileLog(StoredLog l)
    {
        var d = GetDocket(l.DocketID);
        var spec = GetLogSpec(l.LogSpecificationID);
        return new LogsForMobileWorker
        {
            ID = l.ID, DeliveryDocketID = l.DocketID, DocketNumber = d?.DocketNumber, OpID = d?.OpID, Barcode = l.Barcode,
            BarcodeEnd1 = l.BarcodeEnd1 ?? "", BarcodeEnd2 = l.BarcodeEnd2 ?? "", ED1 = l.SED1, ED2 = l.SED2, ED3 = l.BarcodeEnd2ED1, ED4 = l.BarcodeEnd2ED2,
            Volume = l.Volume, Condition = l.Condition, RowID = l.RowID, ScaleUser = l.ScaleUser, ScaleDate = l.ScaleDate, UOMID = spec?.UOMID,
            LogSpecificationID = l.LogSpecificationID, StatusID = l.StatusID, Active = l.Active, LogSpecification = SpecText(spec),
            Principal = GetCompany(l.PrincipalID)?.FullName, PrincipalID = l.PrincipalID, SaleLength = spec?.SaleLength, RejectCodeID = l.RejectCodeID,
            FetchedDate = DateTime.UtcNow, DocketStatusID = d?.StatusID ?? 0, TransportModeId = d?.TransportModeId ?? 0, LocationID = l.LocationID,
            FlaggedORMarked = l.FlaggedORMarked, Carrier = GetCompany(d?.CarrierID)?.FullName, Truck = d?.Truck, Trailer = d?.Trailer,
            MinSED = l.MinSED, MaxSED = l.MaxSED, MinTolSED = l.MinTolSED, MaxTolSED = l.MaxTolSED, CanbeScaled = l.StatusID == 1,
        };
    }

    /// <summary>Operation ids of new dockets: "OP" and the docket id.</summary>
    public static string OpId(int? docketId) => $"OP{docketId:00000}";
}

/// <summary>A stored photo: the model's ItemPhoto plus what it belongs to (ItemType 1 docket, 2 container, 3 lift, 4 back-tally).</summary>
public class StoredImage : ItemPhoto
{
    public int ItemType;
    public int ItemID;
}
