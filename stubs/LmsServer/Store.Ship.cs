// Part of the stand-in backend replacing the LMS REST/SignalR server: the ship jobs' state (vessel spaces, lots, lifts, delays).
using LMSShared.Model;

namespace LmsServer;

public partial class Store
{
    /// <summary>Orders (of Orders) that are imports to unload; every other order with lots is an export to load.</summary>
    public List<int> ImportOrderIds = new();
    /// <summary>Holds of a vessel: VesselSpace on screen is Level + Hatch.</summary>
    public List<VesselSpace> VesselSpaces = new();
    public List<ShipLot> Lots = new();
    /// <summary>Lot × hold × log spec; DispatchedJAS and togo are derived from the logs on its lifts.</summary>
    public List<ShipLotPartial> LotPartials = new();
    /// <summary>Gang shifts (ID = GangShiftID, GangNumber).</summary>
    public List<GangShift> GangShifts = new();
    /// <summary>Lifts; Scanned and DispatchedJAS are derived from the logs with their VesselLiftID.</summary>
    public List<ShipLift> VesselLifts = new();
    public List<LiftImage> LiftImages = new();
    public List<DelayTypeDefinition> DelayTypes = new();
    public List<JobDelay> JobDelays = new();
    public List<ScanError> ScanErrors = new();
    /// <summary>The lift summaries sent when a scan screen is left (to the location's e-mail for unloading).</summary>
    public List<LiftSummary> LiftSummaries = new();

    public OrderSummary GetShipOrder(int? id) => Orders.FirstOrDefault(o => o.ID == id);
    public ShipLot GetShipLot(int? id) => Lots.FirstOrDefault(l => l.ID == id);
    public ShipLift GetShipLift(int? id) => VesselLifts.FirstOrDefault(l => l.ID == id);
    public VesselSpace GetVesselSpace(int? id) => VesselSpaces.FirstOrDefault(v => v.ID == id);
}

public class ShipLot
{
    public int ID;
    public string LotNumber;
    public int OrderID;
    /// <summary>The lot's target: the volume allocated to it.</summary>
    public decimal AllocatedVolume;
}

public class ShipLotPartial
{
    public int ID;
    public int LotID;
    public int VesselSpaceID;
    public int LogSpecificationID;
    /// <summary>StoSStatusLOT: 2 Ready, 3 Processing, 4 Complete.</summary>
    public int StatusID = 2;
    public bool Paused;
    public int? GangShiftID;
    public int PlannedVolume;
    public int LogSpecTargetVolume;
}

public class ShipLift
{
    public int ID;
    public int LotPartialID;
    public int LotID;
    public int VesselSpaceID;
    public int OrderID;
    public int? JobID;
    public int Liftnumber;
    public string Conveyance;
    /// <summary>VESSELLIFT_STATUS: 1 Processing, 2 Completed.</summary>
    public int StatusID = 1;
    public bool IsUnload;
    /// <summary>0 until an unload lift gets its first log.</summary>
    public int LogSpecificationID;
    public int? GangShiftID;
    public int LocationID;
    public int ImageLogCount;
    public DateTime? Commenced;
    public DateTime? Completed;
}

public class LiftImage
{
    public int ID;
    public int VesselLiftID;
    public byte[] Photo;
    public string DateTaken;
    public string UserName;
}

public class ScanError
{
    public string Barcode;
    public string ErrorMessage;
    public int? LogID;
    public int? LotID;
    public int? LiftNumber;
    public string UserName;
    public DateTime Utc;
}

public class LiftSummary
{
    public int VesselLiftID;
    public string EmailTo;
    public string LogIds;
    public int ScannedCount;
    public List<string> Barcodes = new();
    public string UserName;
}
