// Part of the stand-in backend replacing the LMS REST/SignalR server: api/container, task/GetLoadoutTasks and the log specs the container screens read.
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LmsServer;

/// <summary>
/// Containers: receive, edit, inspect and seal (AddUpdateContainer), load by scanning
/// (DispatchLogstoContainerWorkerNew, UnDispatchLogFromContainerMobile, addnns) or by weight
/// (DispatchLogstoContainerByWeight), face photos. Loads push updateContainerTask to
/// "{loc}ContainerTask", photos push containerFaceLift to "facelift".
/// </summary>
public static class ContainerRoutes
{
    const int Received = 1, Ready = 3, Processing = 4, Sealed = 5, Rejected = 6, Dispatched = 7;

    public static void Map(WebApplication app, Store store)
    {
        var api = app.MapGroup("/api/container");

        // [q-enc] {SessionID, LocationID, toInspect, toSeal}: "-Select-" and the containers at the
        // location; to inspect: not yet loaded; to seal: loaded or sealed; else all not dispatched.
        api.MapGet("GetContainersDetailMobile", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            bool toInspect = q.Get<bool>("toInspect"), toSeal = q.Get<bool>("toSeal");
            lock (store)
            {
                if (store.GetSession(q.Get<string>("SessionID")) == null) return Http.Json(new List<ContainerByOrder>());
                var loc = q.Get<int?>("LocationID");
                var list = store.Containers.Where(c => c.LocationID == loc && c.StatusID != Dispatched)
                    .Where(c => toInspect ? c.StatusID < Processing || c.StatusID == Rejected : !toSeal || c.StatusID is Processing or Sealed)
                    .OrderBy(c => c.ContainerNumber).Select(c => View(store, c)).Prepend(new ContainerByOrder { ID = 0, ContainerNumber = "-Select-" });
                return Http.Json(list.ToList());
            }
        });

        // [path] sid/loc: {yards, type} pick lists; always an object.
        api.MapGet("GetContainersYardTypeRelease/{sid}/{loc}", (string sid, int loc) =>
        {
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new JObject());
                return Http.Json(new
                {
                    yards = store.Yards.Where(y => y.LocationID == loc && y.Active != false).ToList(),
                    type = store.ContainerSizeCodes.Prepend(new ContainerSizeCode { ID = 0, FullName = "-Select-" }).ToList(),
                });
            }
        });

        // [q-enc] {SessionID, LocationID, containerID}: the releases with room left, and the container's own.
        api.MapGet("GetContainerReleases", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("SessionID")) == null) return Http.Json(new List<ContainerRelease>());
                var loc = q.Get<int?>("LocationID");
                var own = store.GetContainer(q.Get<int?>("containerID"))?.ContainerReleaseID;
                foreach (var rel in store.ContainerReleases)
                    rel.Remaining = rel.Quantity - store.Containers.Count(c => c.ContainerReleaseID == rel.ID && c.StatusID != Dispatched);
                return Http.Json(store.ContainerReleases.Where(rel => rel.LocationID == loc && (rel.Remaining > 0 || rel.ID == own)).ToList());
            }
        });

        // [path] sid/orderId: "-Select-" and the order's containers still open for loading.
        api.MapGet("GetContainersByOrderMobile/{sid}/{orderId}", (string sid, int orderId) =>
        {
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new List<ContainerByOrder>());
                return Http.Json(store.Containers.Where(c => c.OrderID == orderId && c.StatusID < Sealed).OrderBy(c => c.ContainerNumber)
                    .Select(c => View(store, c)).Prepend(new ContainerByOrder { ID = 0, ContainerNumber = "-Select-" }).ToList());
            }
        });

        api.MapGet("GetLoadedLogsByContainer/{sid}/{containerId}/{loc}", (string sid, int containerId) =>
        {
            lock (store)
                return Http.Json(store.GetSession(sid) == null ? new List<LogsInOrderToLoad>() : store.ContainerLogs(containerId).Select(l => ToLoad(store, l)).ToList());
        });

        // [path] sid/orderId/loc/barcode: the scanned log when the order takes it (in one of its
        // rows at the location, or already in one of its containers), else nothing.
        api.MapGet("GetLogsInOrderToLoad/{sid}/{orderId}/{loc}/{barcode}", (string sid, int orderId, int loc, string barcode) =>
        {
            lock (store)
            {
                var log = store.GetSession(sid) == null ? null : store.GetLog(barcode);
                var row = store.GetRow(log?.RowID);
                bool inOrder = log != null && (log.StatusID == 3
                    ? store.GetContainer(log.ContainerID)?.OrderID == orderId
                    : log.StatusID == 2 && row?.OrderID == orderId && row.LocationID == loc);
                return Http.Json(inOrder ? new List<LogsInOrderToLoad> { ToLoad(store, log) } : new List<LogsInOrderToLoad>());
            }
        });

        // [path] sid/loc/containerId: each face with a photo, a count or logs.
        api.MapGet("GetContainerFaceImagesThumbNails/{sid}/{loc}/{containerId}", (string sid, int loc, int containerId) =>
        {
            lock (store)
            {
                var c = store.GetSession(sid) == null ? null : store.GetContainer(containerId);
                if (c == null) return Http.Json(new List<ContainerfaceImage>());
                var logs = store.ContainerLogs(containerId).ToList();
                var faces = new List<ContainerfaceImage>();
                for (int n = 1; n <= 6; n++)
                {
                    var face = Face(store, containerId, n, false);
                    var onFace = logs.Where(l => l.Facenumber == n).ToList();
                    if (face == null && onFace.Count == 0) continue;
                    faces.Add(new ContainerfaceImage
                    {
                        ID = face?.ImageID ?? 0, ContainerId = containerId, facenumber = n, Photo = face?.Photo,
                        Logcount = face?.LogCount ?? 0, IsLogcountFromImage = face?.IsLogcountFromImage ?? false, FaceClosed = face?.FaceClosed,
                        LoadedReallogcount = onFace.Count(l => l.Barcode != null), LocationID = c.LocationID, containerNumber = c.ContainerNumber, StatusID = c.StatusID,
                        loginFace = onFace.Select(l => new LoginFace
                        {
                            FaceId = n, LogId = l.ID, LogSpecId = l.LogSpecificationID, GradeId = l.GradeID ?? 0, Barcode = l.Barcode,
                            logspec = Store.SpecText(store.GetLogSpec(l.LogSpecificationID)), Logvolume = l.Volume ?? 0, LogWeight = l.Weight ?? 0,
                        }).ToList(),
                    });
                }
                return Http.Json(faces);
            }
        });

        // [body] {SessionID, locationID, _data: ContainerModel}: receive (no ID), full edit (YardID
        // given), inspection, seal; untouched fields come as null and stay.
        api.MapPost("AddUpdateContainer", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var d = b.GetValue("_data", StringComparison.OrdinalIgnoreCase) as JObject ?? new JObject();
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionID")) == null) return Http.Json(new { returncode = ReturnCode.SQL_INVALID_SESSION });
                var loc = b.Get<int?>("locationID") ?? d.Get<int>("LocationID");
                var number = d.Get<string>("ContainerNumber")?.Trim().ToUpper();
                var c = store.GetContainer(d.Get<int?>("ID"));
                if (c == null && d.Get<int?>("ID") > 0) return Http.Json(new { returncode = ReturnCode.CONTAINER_INVALID_ID });
                if (number != null && store.Containers.Any(o => o != c && o.ContainerNumber == number && o.StatusID != Dispatched))
                    return Http.Json(new { returncode = ReturnCode.CONTAINER_NUMBER_DUPLICATE });
                var seal = d.Get<string>("SealNumber")?.Trim().ToUpper();
                if (!string.IsNullOrEmpty(seal))
                {
                    if (c == null || c.StatusID is not (Processing or Sealed)) return Http.Json(new { returncode = ReturnCode.CONTAINER_INVALID_STATUS });
                    if (store.Containers.Any(o => o != c && o.SealNumber == seal)) return Http.Json(new { returncode = ReturnCode.CONTAINER_DUPLICATE_SEALNUMBER });
                }
                if (c == null)
                {
                    if (string.IsNullOrEmpty(number)) return Http.Json(new { returncode = ReturnCode.GENERAL_ERROR });
                    c = new StoredContainer { ID = Store.NextId(store.Containers, x => x.ID), LocationID = loc, StatusID = Received, ReceiveDate = DateTime.UtcNow };
                    store.Containers.Add(c);
                }
                if (number != null) c.ContainerNumber = number;
                bool full = d.Get<int?>("YardID") != null;
                if (full) { c.YardID = d.Get<int?>("YardID"); c.MixedLoads = d.Get<bool>("MixedLoads"); }
                if (full || d.Get<int?>("SizeCodeID") != null) c.SizeCodeID = d.Get<int?>("SizeCodeID");
                if (full || d.Get<int?>("ContainerReleaseID") != null) c.ContainerReleaseID = d.Get<int?>("ContainerReleaseID");
                if (d.Get<float?>("TareWeight") != null) c.TareWeight = d.Get<float?>("TareWeight");
                if (d.Get<float?>("MaxGrossWeight") != null) c.MaxGrossWeight = d.Get<float?>("MaxGrossWeight");
                if (d.Get<float?>("TargetWeight") != null) c.TargetWeight = d.Get<float?>("TargetWeight");
                var passed = d.Get<bool?>("PassedInspection");
                if (passed != null && string.IsNullOrEmpty(seal))
                {
                    c.PassedInspection = passed;
                    c.RejectReason = passed == false ? d.Get<string>("RejectReason") : null;
                    if (passed == false && c.StatusID < Processing) c.StatusID = Rejected;
                    if (passed == true && c.StatusID is Received or 2 or Rejected) c.StatusID = Ready;
                }
                if (!string.IsNullOrEmpty(seal)) { c.SealNumber = seal; c.SealDate = DateTime.UtcNow; c.StatusID = Sealed; }
                return Http.Json(new { returncode = ReturnCode.OK, id = c.ID });
            }
        });

        // [body] {SessionID, containernumber, userName, datetaken, containerid, locationID, facenumber, photo, LogCount}.
        api.MapPost("UploadContainerFaceImage", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var c = store.GetContainer(b.Get<int?>("containerid"));
                int n = b.Get<int>("facenumber");
                if (store.GetSession(b.Get<string>("SessionID")) == null || c == null || n is < 1 or > 6)
                    return Http.Json(new UploadLogContainerfaceImageResult { ReturnCode = ReturnCode.CONTAINER_INVALID_ID });
                var face = Face(store, c.ID.Value, n, true);
                face.ImageID = store.ContainerFaces.Max(f => f.ImageID ?? 0) + 1;
                face.Photo = b.Get<byte[]>("photo");
                face.DateTaken = b.Get<string>("datetaken");
                face.UploadUser = b.Get<string>("userName");
                if (b.Get<int>("LogCount") > 0) face.LogCount = b.Get<int>("LogCount");
                store.Hub.Push("facelift", "containerFaceLift", JsonConvert.SerializeObject(new DocketContainerImage
                {
                    ItemId = c.ID.Value, ItemName = c.ContainerNumber, FaceLifttNumber = n, Photo = face.Photo, LogCount = face.LogCount,
                    IsLogcountFromImage = face.IsLogcountFromImage, LocationID = c.LocationID, StatusID = c.StatusID,
                }));
                return Http.Json(new UploadLogContainerfaceImageResult { ReturnCode = ReturnCode.OK, NewLogImageId = face.ImageID, ContainerStatusID = c.StatusID });
            }
        });

        // [body] {SessionID, containerid, locationid, facenumber}: the loader left the face; untagged
        // (NN) logs make up the face's counted logs that were not scanned.
        api.MapPost("addnns", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var c = store.GetContainer(b.Get<int?>("containerid"));
                var face = c == null ? null : Face(store, c.ID.Value, b.Get<int>("facenumber"), false);
                if (store.GetSession(b.Get<string>("SessionID")) == null || face == null) return Http.Json(ReturnCode.OK);
                var onFace = store.ContainerLogs(c.ID).Where(l => l.Facenumber == face.FaceNumber).ToList();
                var spec = store.GetLogSpec(onFace.FirstOrDefault()?.LogSpecificationID);
                for (int i = onFace.Count; i < face.LogCount && spec != null; i++)
                    store.Logs.Add(Pseudo(store, c, face.FaceNumber, spec));
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionID, LocationID, logs}: loads each log on its container face; the answer
        // carries each log's ReturnCode and StatusID, the loaded ones are pushed.
        api.MapPost("DispatchLogstoContainerWorkerNew", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var sent = b.Get<List<LogsInOrderToLoad>>("logs") ?? new();
            lock (store)
            {
                var sid = b.Get<string>("SessionID");
                var answer = new List<LogsInOrderToLoad>();
                var loaded = new List<LogsInOrderToLoad>();
                foreach (var item in sent)
                {
                    var log = store.Logs.FirstOrDefault(l => l.ID == item.LogID && l.Active);
                    var c = store.GetContainer(item.ContainerID);
                    int rc = store.GetSession(sid) == null ? ReturnCode.SQL_INVALID_SESSION
                        : log == null || c == null || item.Facenumber is not (>= 1 and <= 6) ? ReturnCode.GENERAL_INVALID_ID
                        : c.StatusID >= Sealed ? ReturnCode.CONTAINER_INVALID_STATUS
                        : log.StatusID == 3 ? (log.ContainerID == c.ID ? ReturnCode.OK : ReturnCode.LOG_ALREADY_IN_CONTAINER)
                        : log.StatusID != 2 || store.GetRow(log.RowID)?.OrderID != c.OrderID ? ReturnCode.LOG_NOT_ALLOCATED_TO_ORDER
                        : ReturnCode.OK;
                    if (rc == ReturnCode.OK && log.StatusID != 3)
                    {
                        log.StatusID = 3; log.ContainerID = c.ID; log.Facenumber = item.Facenumber; log.ChangedUtc = DateTime.UtcNow;
                        if (c.StatusID < Processing || c.StatusID == Rejected) c.StatusID = Processing;
                        loaded.Add(ToLoad(store, log));
                    }
                    var back = log == null ? item : ToLoad(store, log);
                    back.ReturnCode = rc;
                    back.StatusID = log?.StatusID ?? item.StatusID;
                    answer.Add(back);
                }
                foreach (var l in loaded) Totals(store, l, l.ContainerID);
                var loc = b.Get<int?>("LocationID") ?? store.SessionLocation(sid);
                if (loaded.Count > 0) store.Hub.Push(loc + "ContainerTask", "updateContainerTask", JsonConvert.SerializeObject(loaded));
                return Http.Json(answer);
            }
        });

        // [path+body] sid, {containerID, LocationID, logbarcode, facenumber}: takes a log back out (returnCode).
        api.MapPost("UnDispatchLogFromContainerMobile/{sid}", async (string sid, HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new { returnCode = ReturnCode.SQL_INVALID_SESSION });
                var containerId = b.Get<int?>("containerID");
                var log = store.GetLog(b.Get<string>("logbarcode"));
                if (log == null || log.StatusID != 3 || log.ContainerID != containerId)
                    return Http.Json(new { returnCode = ReturnCode.LOG_NOT_ALLOCATED_TO_CONTAINER });
                var removed = ToLoad(store, log);
                log.StatusID = 2; log.ContainerID = null; log.Facenumber = null; log.ChangedUtc = DateTime.UtcNow;
                var c = store.GetContainer(containerId);
                if (c.StatusID == Processing && !store.ContainerLogs(c.ID).Any()) c.StatusID = Ready;
                Totals(store, removed, containerId);
                removed.StatusID = 2;
                removed.LogVolume = removed.totalloadedVolume = -(log.Volume ?? 0);
                store.Hub.Push((b.Get<int?>("LocationID") ?? store.SessionLocation(sid)) + "ContainerTask", "updateContainerTask",
                    JsonConvert.SerializeObject(new[] { removed }));
                return Http.Json(new { returnCode = ReturnCode.OK });
            }
        });

        // [body] {sessionId, locationId, containerId, logCount, logspecificationId, faceNumber, orderId}:
        // logCount untagged logs of the spec on the face, weighed at the spec's average piece size; bare int.
        api.MapPost("DispatchLogstoContainerByWeight", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var c = store.GetContainer(b.Get<int?>("containerId"));
                var spec = store.GetLogSpec(b.Get<int?>("logspecificationId"));
                int count = b.Get<int>("logCount"), n = b.Get<int>("faceNumber");
                if (store.GetSession(b.Get<string>("sessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                if (c == null || spec == null || count < 1 || n is < 1 or > 6) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (c.StatusID >= Sealed && c.StatusID != Rejected) return Http.Json(ReturnCode.CONTAINER_INVALID_STATUS);
                if (!c.MixedLoads && store.ContainerLogs(c.ID).Any(l => l.LogSpecificationID != spec.ID)) return Http.Json(ReturnCode.CONTAINER_INVALID_LOGSPECIFICATION);
                for (int i = 0; i < count; i++) store.Logs.Add(Pseudo(store, c, n, spec));
                if (c.StatusID < Processing || c.StatusID == Rejected) c.StatusID = Processing;
                var logs = store.ContainerLogs(c.ID).ToList();
                var face = logs.Where(l => l.Facenumber == n).ToList();
                store.Hub.Push((b.Get<int?>("locationId") ?? c.LocationID) + "ContainerTask", "updateContainerTask", JsonConvert.SerializeObject(new
                {
                    containerid = c.ID, totalcontainerweight = Math.Round(logs.Sum(l => l.Weight ?? 0), 3), totallogcount = logs.Count,
                    facenumber = n, logweightbyface = Math.Round(face.Sum(l => l.Weight ?? 0), 3), logcountbyface = face.Count,
                }));
                return Http.Json(ReturnCode.OK);
            }
        });

        // [q-raw] {sessionId, taskTypeId}: the open loadout tasks of that type at the session's location.
        app.MapGet("/api/task/GetLoadoutTasks", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("sessionId"));
                return Http.Json(store.LoadoutTasks.Where(t => loc != null && t.LocationID == loc && t.TaskTypeID == q.Get<int?>("taskTypeId") && t.CloseDate == null).ToList());
            }
        });

        // [q-raw] {sessionId, locationId}: the linked spec pairs.
        app.MapGet("/api/Logspec/GetLinkedLogspecs", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
                return Http.Json(store.GetSession(q.Get<string>("sessionId")) == null ? new List<LinkedLogspecs>() : store.LinkedLogspecs);
        });
    }

    static ContainerFace Face(Store store, int containerId, int n, bool create)
    {
        var face = store.ContainerFaces.FirstOrDefault(f => f.ContainerID == containerId && f.FaceNumber == n);
        if (face == null && create) store.ContainerFaces.Add(face = new ContainerFace { ContainerID = containerId, FaceNumber = n });
        return face;
    }

    /// <summary>An untagged log loaded on a container face, sized at the spec's average piece.</summary>
    static StoredLog Pseudo(Store store, StoredContainer c, int face, Logspecification spec) => new StoredLog
    {
        ID = Store.NextId(store.Logs, l => l.ID), Active = true, StatusID = 3, ContainerID = c.ID, Facenumber = face, LocationID = c.LocationID,
        LogSpecificationID = spec.ID.Value, LogSpecification = Store.SpecText(spec), PrincipalID = spec.PrincipalID, UOMID = spec.UOMID,
        Volume = spec.AvgPieceSize, Weight = spec.AvgPieceSize, CreateDate = DateTime.UtcNow,
    };

    static LogsInOrderToLoad ToLoad(Store store, StoredLog l) => new LogsInOrderToLoad
    {
        LogID = l.ID, Barcode = l.Barcode, LogSpecificationID = l.LogSpecificationID, LogSpecification = Store.SpecText(store.GetLogSpec(l.LogSpecificationID)),
        LogVolume = l.Volume, AdjustedWeight = l.Weight, ContainerID = l.ContainerID, Facenumber = l.Facenumber, StatusID = l.StatusID, RowID = l.RowID,
        LotID = l.LotID, ContainerStatus = store.GetContainer(l.ContainerID)?.StatusID, ScaleRate = store.GetLogSpec(l.LogSpecificationID)?.ScaleRate,
        PhytoPassed = store.GetRow(l.RowID)?.PhytoStatus != "Failed",
    };

    /// <summary>Fills a pushed log's container totals.</summary>
    static void Totals(Store store, LogsInOrderToLoad l, int? containerId)
    {
        var logs = store.ContainerLogs(containerId).ToList();
        l.Totalloadedlogcount = logs.Count;
        l.totalloadedVolume = (float)Math.Round(logs.Sum(x => x.Volume ?? 0), 3);
        l.totalloadedWeight = (float)Math.Round(logs.Sum(x => x.Weight ?? 0), 3);
    }

    /// <summary>A container as the screens read it: counts, volume and net weight from its logs; no seal yet reads "" (the seal screen compares it).</summary>
    static ContainerByOrder View(Store store, StoredContainer c)
    {
        var logs = store.ContainerLogs(c.ID).ToList();
        var spec = store.GetLogSpec(logs.FirstOrDefault()?.LogSpecificationID);
        return new ContainerByOrder
        {
            ID = c.ID, LocationID = c.LocationID, StatusID = c.StatusID, ContainerNumber = c.ContainerNumber, SizeCodeID = c.SizeCodeID, YardID = c.YardID ?? 0,
            MaxGrossWeight = c.MaxGrossWeight, TareWeight = c.TareWeight, TargetWeight = c.TargetWeight, MixedLoads = c.MixedLoads,
            HasMixedLoads = logs.Select(l => l.LogSpecificationID).Distinct().Count() > 1, ContainerReleaseID = c.ContainerReleaseID,
            PassedInspection = c.PassedInspection, RejectReason = c.RejectReason, SealNumber = c.SealNumber ?? "", SealDate = c.SealDate,
            LogCount = logs.Count, LogVolume = Math.Round(logs.Sum(l => (double)(l.Volume ?? 0)), 3), LogWeight = Math.Round(logs.Sum(l => (double)(l.Weight ?? 0)), 3),
            NetWeight = c.MaxGrossWeight - c.TareWeight, ScaleRate = spec?.ScaleRate, PrincipalID = spec?.PrincipalID, Principal = spec?.PrincipalShort,
            ReleaseNumber = store.ContainerReleases.FirstOrDefault(x => x.ID == c.ContainerReleaseID)?.ReleaseNumber,
        };
    }
}
