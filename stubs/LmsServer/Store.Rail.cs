// Part of the stand-in backend replacing the LMS REST/SignalR server: the rail stock (trains, rakes, wagons, wagon loads, packets).
namespace LmsServer;

public partial class Store
{
    /// <summary>Trains of a rail operator (company type 19) leaving a location; ManifestTrain puts rakes on them.</summary>
    public List<RailTrain> Trains = new();
    /// <summary>Rakes; a rake is being built at its location while it is Active and has no TrainID.</summary>
    public List<RailRake> Rakes = new();
    /// <summary>The operators' wagons; a wagon is free while no wagon load of an active rake holds it.</summary>
    public List<RailWagon> Wagons = new();
    /// <summary>A wagon on a rake (ID = WagonLoadID), ordered in its rake by Sequence.</summary>
    public List<WagonLoad> WagonLoads = new();
    /// <summary>The packets of a wagon load (MaxPackets of them); loaded once it has a load-location docket.</summary>
    public List<RailPacket> Packets = new();

    public RailRake GetRake(int? id) => Rakes.FirstOrDefault(r => r.ID == id);
    public RailWagon GetWagon(int? id) => Wagons.FirstOrDefault(w => w.ID == id);
    public WagonLoad GetWagonLoad(int? id) => WagonLoads.FirstOrDefault(l => l.ID == id);
    public RailPacket GetPacket(int? id) => Packets.FirstOrDefault(p => p.ID == id);

    /// <summary>The wagon loads of a rake in their order.</summary>
    public List<WagonLoad> LoadsOf(int rakeId) => WagonLoads.Where(l => l.RakeID == rakeId).OrderBy(l => l.Sequence).ThenBy(l => l.ID).ToList();

    /// <summary>The packets of a wagon load in their order.</summary>
    public List<RailPacket> PacketsOf(int wagonLoadId) => Packets.Where(p => p.WagonLoadID == wagonLoadId).OrderBy(p => p.ID).ToList();

    public bool WagonInUse(int wagonId) => WagonLoads.Any(l => l.WagonID == wagonId && GetRake(l.RakeID)?.Active == true);

    /// <summary>Adds empty packets to a wagon load up to count, numbered after the last one.</summary>
    public void AddPackets(WagonLoad load, int count)
    {
        for (int n = PacketsOf(load.ID).Count + 1; n <= count; n++)
            Packets.Add(new RailPacket { ID = NextId(Packets, p => p.ID), WagonLoadID = load.ID, PacketNumber = n.ToString() });
    }
}

public class RailTrain
{
    public int ID;
    public string ShortName;
    public int LocationID;
    public int? RailOperatorID;
    /// <summary>Where the manifest (EDI) goes; the app sends it back as emailTo.</summary>
    public string EmailsDataTransfer;
    public bool InBound;
    public bool Active = true;
    public bool Closed;
}

public class RailRake
{
    public int ID;
    public string RakeName;
    public int LocationID;
    public int? TrainID;
    public int Sequence;
    public int? RecipientMarshallerID;
    public int? PrincipalID;
    public int? DestinationLocationID;
    public int RailOperatorID;
    /// <summary>False once the rake's journey is over (its wagons are free again).</summary>
    public bool Active = true;
    public bool Manifested;
}

public class RailWagon
{
    public int ID;
    public string WagonNumber;
    public int RailOperatorID;
    public int? MaxPackets;
    public float? MaxGrossWeight;
    public float? TareWeight;
}

public class WagonLoad
{
    public int ID;
    public int RakeID;
    public int WagonID;
    public int Sequence;
    public int MaxPackets;
    public int? PrincipalID;
    public int? DestinationLocationID;
    public int? RecipientMarshallerID;
    public int LoadLocationID;
    public int RailOperatorID;
    public bool LoadComplete;
}

public class RailPacket
{
    public int ID;
    public int WagonLoadID;
    public string PacketNumber;
    public int? LogSpecificationID;
    /// <summary>The out-docket loaded into the packet at the load location (Dockets).</summary>
    public int? LoadLocationDocketID;
    /// <summary>The docket given to the packet at the destination.</summary>
    public int? DestinationLocationDocketID;
}
