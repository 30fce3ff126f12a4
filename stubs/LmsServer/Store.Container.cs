// Part of the stand-in backend replacing the LMS REST/SignalR server: containers, their faces, size codes, releases, loadout tasks and linked log specs.
using LMSShared.Model;

namespace LmsServer;

public partial class Store
{
    /// <summary>Containers; LogCount, LogVolume and NetWeight are derived on read. StatusID as Enums.CONTAINER_STATUS (1 Received … 5 Sealed, 6 Rejected, 7 Dispatched).</summary>
    public List<StoredContainer> Containers = new();
    /// <summary>Photo and counted logs per container face (1–6).</summary>
    public List<ContainerFace> ContainerFaces = new();
    public List<ContainerSizeCode> ContainerSizeCodes = new();
    /// <summary>Releases of a container park; Remaining is derived from the containers that took them.</summary>
    public List<ContainerRelease> ContainerReleases = new();
    /// <summary>Container-loading tasks (TaskTypeID 1) of an order; UOMID 3 loads by weight.</summary>
    public List<LoadoutTaskModel> LoadoutTasks = new();

    public StoredContainer GetContainer(int? id) => Containers.FirstOrDefault(c => c.ID == id);

    /// <summary>The logs loaded in a container (status 3).</summary>
    public IEnumerable<StoredLog> ContainerLogs(int? containerId) => Logs.Where(l => l.Active && l.StatusID == 3 && l.ContainerID == containerId);
}

/// <summary>A stored container: the model plus the order it is allocated to.</summary>
public class StoredContainer : ContainerModel
{
    public int? OrderID;
}

public class ContainerFace
{
    public int ContainerID;
    public int FaceNumber;
    public int LogCount;
    public bool IsLogcountFromImage;
    public bool? FaceClosed;
    public int? ImageID;
    public byte[] Photo;
    public string DateTaken;
    public string UploadUser;
}
