// Part of the stand-in backend replacing the LMS REST/SignalR server: the rail dockets (packet dockets, manifests) beside the rail stock.
using LMSShared.Model;

namespace LmsServer;

public partial class Store
{
    /// <summary>The manifests sent (the EDI e-mail of a rake put on a train, or of a train collected at its destination).</summary>
    public List<RailManifest> Manifests = new();

    public RailTrain GetTrain(int? id) => Trains.FirstOrDefault(t => t.ID == id);

    /// <summary>The packet a docket is on (as its load-location or its destination docket), or null.</summary>
    public RailPacket PacketOfDocket(int? docketId) =>
        docketId > 0 ? Packets.FirstOrDefault(p => p.LoadLocationDocketID == docketId || p.DestinationLocationDocketID == docketId) : null;

    /// <summary>The wagon number of the packet a docket is on, or null.</summary>
    public string WagonOfDocket(int? docketId) => GetWagon(GetWagonLoad(PacketOfDocket(docketId)?.WagonLoadID)?.WagonID)?.WagonNumber;

    /// <summary>Rakes on a train whose journey to the location is not over.</summary>
    public IEnumerable<RailRake> RakesBoundFor(int? locationId) => Rakes.Where(k => k.Active && k.TrainID != null && k.DestinationLocationID == locationId);
}

public class RailManifest
{
    public int ID;
    public int TrainID;
    public int? RakeID;
    public int LocationID;
    public string EmailTo;
    /// <summary>True when the train was collected at its destination.</summary>
    public bool AtDestination;
    public DateTime Date;
}
