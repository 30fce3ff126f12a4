// Part of the stand-in backend replacing the LMS REST/SignalR server: api/task, api/row, api/yard,
// log/LookuplogForBTPO and the back-tally photos (Itemimage, Row).
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;

namespace LmsServer;

public static class YardRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        MapSpecsAndYards(app, store);
        MapRows(app, store);
        MapTasks(app, store);
    }

    static int? Loc(string loc) => int.TryParse(loc?.Trim(), out var l) ? l : null;

    // ---- yards ----

    static void MapSpecsAndYards(WebApplication app, Store store)
    {
        // [path] sid/0/spec/open|null/loc → yards of the location with rows of the spec (or a linked one), open rows only when open is true.
        app.MapGet("/api/yard/GetYardsForLogSpec/{sid}/{zero}/{specId}/{open}/{loc}", (string sid, int specId, string open, string loc) =>
        {
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new List<Yard>());
                var specs = store.WithLinkedSpecs(specId);
                bool? onlyOpen = bool.TryParse(open, out var o) ? o : null;
                var yardIds = store.Rows.Where(r => r.Active != false && r.LocationID == Loc(loc) && specs.Contains(r.LogSpecificationID ?? 0)
                        && (onlyOpen == null || r.Open == onlyOpen)).Select(r => r.YardID).ToHashSet();
                return Http.Json(store.Yards.Where(y => yardIds.Contains(y.ID) && y.Active != false).Select(y => new Yard
                {
                    ID = y.ID, YardName = y.YardName, LocationID = y.LocationID, Active = true, LogSpecificationID = specId,
                    LinkedLogspecs = specs.Count > 1 ? string.Join(",", specs) : null,
                }).ToList());
            }
        });

        // [q-enc] {sessionId, locationID, id} → the location's yards.
        app.MapGet("/api/yard/GetYards", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            var id = q.Get<int?>("id");
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<Yard>());
                return Http.Json(store.Yards.Where(y => y.LocationID == q.Get<int>("locationID") && (id == null || y.ID == id)).ToList());
            }
        });

    }

    // ---- rows and their photos ----

    static void MapRows(WebApplication app, Store store)
    {
        // [path] sid/yard (0 = all)/loc → the rows with their spec, flags and stock.
        app.MapGet("/api/row/GetRowsMobile/{sid}/{yardId}/{loc}", (string sid, int yardId, string loc) =>
        {
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new List<Row>());
                return Http.Json(store.Rows.Where(r => r.Active != false && r.LocationID == Loc(loc) && (yardId == 0 || r.YardID == yardId))
                    .Select(r => RowView(store, r)).ToList());
            }
        });

        // [body] {SessionId, YardId, LocationId, LogSpecificationId, RowName} → returnCode 0, 2304 blank name, 2301 name in use at the location.
        app.MapPost("/api/row/AddRow", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionId")) == null) return Http.Json(new { returnCode = ReturnCode.SQL_INVALID_SESSION });
                var (rc, _) = AddRow(store, b.Get<string>("RowName"), b.Get<int?>("YardId"), b.Get<int?>("LocationId"), b.Get<int?>("LogSpecificationId"), null);
                return Http.Json(new { returnCode = rc });
            }
        });

        // [path+body] sid; {Rows: "id,", ChangeType: open|close|pe|not pe} → returnCode 0; 102310 when setting a locked row empty or not.
        app.MapPost("/api/row/UpdateRows/{sid}", async (string sid, HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new { returnCode = ReturnCode.SQL_INVALID_SESSION });
                var rows = Store.Ids(b.Get<string>("Rows")).Select(id => store.GetRow(id)).ToList();
                var change = (b.Get<string>("ChangeType") ?? "").Trim().ToLowerInvariant();
                if (rows.Count == 0 || rows.Any(x => x == null)) return Http.Json(new { returnCode = ReturnCode.GENERAL_INVALID_ID });
                if (change.EndsWith("pe") && rows.Any(x => x.Locked)) return Http.Json(new { returnCode = ReturnCode.ROW_NOT_ALLOCATED });
                foreach (var row in rows)
                    switch (change)
                    {
                        case "open": row.Open = true; break;
                        case "close": row.Open = false; break;
                        case "pe": row.Empty = true; break;
                        case "not pe": row.Empty = false; break;
                        default: return Http.Json(new { returnCode = ReturnCode.GENERAL_ERROR });
                    }
                return Http.Json(new { returnCode = ReturnCode.OK });
            }
        });

        // [q-raw] {sessionId, itemid, ItemType} → the item's active photos in their order.
        app.MapGet("/api/Itemimage/GetItemImagesById", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<ItemPhoto>());
                return Http.Json(store.RowImages.Where(i => i.ItemID == q.Get<int>("itemid") && i.ItemType == q.Get<int>("ItemType") && i.Active == true)
                    .OrderBy(i => i.PacketNumber)
                    .Select(i => new ItemPhoto { ID = i.ID, Photo = i.Photo, Active = true, PacketNumber = i.PacketNumber, DateTaken = i.DateTaken }).ToList());
            }
        });

        // [body] {_data: {TaskId, TargetRowId, RowImages, UserName, SessionId}} → returncode, imageid (of the last photo).
        app.MapPost("/api/Row/UploadBacktallyImage", async (HttpRequest r) =>
        {
            var data = (await Http.Body(r)).Get<JObject>("_data") ?? new JObject();
            lock (store)
            {
                if (store.GetSession(data.Get<string>("SessionId")) == null) return Http.Json(new { returncode = ReturnCode.SQL_INVALID_SESSION });
                int? id = null;
                foreach (var photo in data.Get<List<ItemPhoto>>("RowImages") ?? new List<ItemPhoto>())
                {
                    id = Store.NextId(store.RowImages, i => i.ID);
                    store.RowImages.Add(new RowImage
                    {
                        ID = id, ItemID = data.Get<int>("TargetRowId"), TaskID = data.Get<int?>("TaskId"), Photo = photo.Photo, Active = true,
                        PacketNumber = photo.PacketNumber, DateTaken = photo.DateTaken, UploadUser = data.Get<string>("UserName"),
                    });
                }
                return Http.Json(new { returncode = id == null ? ReturnCode.GENERAL_ERROR : ReturnCode.OK, imageid = id });
            }
        });

        // [body] {sessionId, images: [{ID, PacketNumber, Active, Changed}]} → 0: inactive ones are deleted, changed ones take their new place.
        app.MapPost("/api/Row/UpdateLogBacktallyImages", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("sessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                foreach (var change in b.Get<List<ItemPhoto>>("images") ?? new List<ItemPhoto>())
                {
                    var image = store.RowImages.FirstOrDefault(i => i.ID == change.ID);
                    if (image == null) continue;
                    if (change.Active == false) image.Active = false;
                    else if (change.Changed) image.PacketNumber = change.PacketNumber;
                }
                return Http.Json(ReturnCode.OK);
            }
        });
    }

    /// <summary>A row as the screens read it: names, spec, flags, and its stock (scaled logs) counted now.</summary>
    static Row RowView(Store store, Row r)
    {
        var spec = store.GetLogSpec(r.LogSpecificationID);
        var stock = store.LogsInRow(r.ID).ToList();
        var order = store.Orders.FirstOrDefault(o => o.ID == r.OrderID);
        decimal volume = (decimal)Math.Round(stock.Sum(l => l.Volume ?? 0), 3);
        return new Row
        {
            ID = r.ID, RowName = r.RowName, YardID = r.YardID, YardName = store.GetYard(r.YardID)?.YardName, LocationID = r.LocationID,
            LogSpecificationID = r.LogSpecificationID, PrincipalID = r.PrincipalID, Principal = spec?.Principal, PrincipalShort = spec?.PrincipalShort,
            Species = spec?.Species, SpeciesID = spec?.SpeciesID, Grade = spec?.Grade, GradeID = spec?.GradeID, Treatment = spec?.Treatment, TreatmentID = spec?.TreatmentID,
            CutLength = spec?.CutLength ?? 0, SaleLength = spec?.SaleLength ?? 0, UOM = spec?.UOM,
            Open = r.Open, Empty = r.Empty, Locked = r.Locked, OrderID = r.OrderID, JobNumber = order?.JobNumber, VesselName = order?.VesselName,
            LogCount = stock.Count, RowVolume = volume, ATPVolume = r.OrderID == null ? volume : 0, Active = true,
        };
    }

    /// <summary>Adds a row at the location (2304 blank name, 2301 name in use there); returns the code and the new row.</summary>
    static (int, Row) AddRow(Store store, string name, int? yardId, int? loc, int? specId, int? orderId)
    {
        name = name?.Trim().ToUpperInvariant();
        if (string.IsNullOrEmpty(name)) return (ReturnCode.ROW_NAME_BLANK, null);
        if (store.Rows.Any(r => r.Active != false && r.LocationID == loc && string.Equals(r.RowName, name, StringComparison.OrdinalIgnoreCase)))
            return (ReturnCode.ROW_DUPLICATE_NAME, null);
        var spec = store.GetLogSpec(specId);
        if (store.GetYard(yardId) == null || spec == null) return (ReturnCode.GENERAL_INVALID_ID, null);
        var row = new Row { ID = Store.NextId(store.Rows, x => x.ID), RowName = name, YardID = yardId, LocationID = loc, LogSpecificationID = specId, PrincipalID = spec.PrincipalID, Open = true, Active = true, OrderID = orderId };
        store.Rows.Add(row);
        return (ReturnCode.OK, row);
    }

    // ---- tasks ----

    static void MapTasks(WebApplication app, Store store)
    {
        // [q-raw] {sessionId, locationId} → the open tasks of the location, with their row names and moved-log count.
        app.MapGet("/api/task/GetTasks", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<TaskModel>());
                return Http.Json(store.Tasks.Where(t => t.LocationID == q.Get<int>("locationId") && t.CloseDate == null).Select(t => new TaskModel
                {
                    ID = t.ID, TaskTypeID = t.TaskTypeID, LocationID = t.LocationID, RowID = t.RowID, RowName = store.GetRow(t.RowID ?? t.TargetRowID)?.RowName,
                    TargetRowID = t.TargetRowID, TargetRow = store.GetRow(t.TargetRowID)?.RowName, TargetLogSpecId = t.TargetLogSpecId, OrderID = t.OrderID,
                    StartDate = t.StartDate, CloseDate = t.CloseDate, Pieces = t.Pieces, NNCount = t.NNCount, LogCount = store.TaskLogs.Count(l => l.TaskID == t.ID),
                }).ToList());
            }
        });

        // [q-raw] {sessionId, taskId} → the pull-out header; TaskNumber 0 when unknown.
        app.MapGet("/api/task/GetPOTaskInfo", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var t = store.GetSession(q.Get<string>("sessionId")) == null ? null : store.GetTask(q.Get<int>("taskId"));
                if (t == null) return Http.Json(new GetPOTaskInfo());
                var (count, volume) = Moved(store, t);
                var source = store.GetRow(t.RowID);
                var left = store.LogsInRow(t.RowID).Where(l => l.LogSpecificationID == t.TargetLogSpecId).Sum(l => l.Volume ?? 0);
                return Http.Json(new GetPOTaskInfo
                {
                    TaskNumber = t.ID ?? 0, RowID = t.RowID, RowName = source?.RowName ?? "", YardName = store.GetYard(source?.YardID)?.YardName,
                    TargetRowID = t.TargetRowID, TargetRow = store.GetRow(t.TargetRowID)?.RowName ?? "", TargetLogSpecID = t.TargetLogSpecId ?? 0,
                    ScannedCount = count, VolumeScanned = volume, TargetVolume = (float)Math.Round(volume + left, 3),
                });
            }
        });

        // [q-raw] {sessionId, locationId, RowIDs, Barcode, lastupdated} → the scaled logs of the rows (changed since lastupdated), or the one with the barcode.
        app.MapGet("/api/task/GetLogsForPulloutBTWorker", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<LogsForPulloutBTWorker>());
                var barcode = q.Get<string>("Barcode");
                var since = q.Get<DateTime?>("lastupdated");
                var rows = Store.Ids(q.Get<string>("RowIDs")).ToHashSet();
                var logs = store.Logs.Where(l => l.Active && l.StatusID == 2 && l.RowID != null && l.LocationID == q.Get<int>("locationId")
                    && (barcode != null ? new[] { l.Barcode, l.BarcodeEnd1, l.BarcodeEnd2 }.Contains(barcode, StringComparer.OrdinalIgnoreCase)
                        : rows.Contains(l.RowID.Value) && (since == null || l.ChangedUtc > since.Value.ToUniversalTime())));
                return Http.Json(logs.Select(l => new LogsForPulloutBTWorker
                {
                    LogID = l.ID, Barcode = l.Barcode, BarcodeEnd1 = l.BarcodeEnd1, BarcodeEnd2 = l.BarcodeEnd2, Volume = l.Volume, RowID = l.RowID.Value,
                    LogSpecificationID = l.LogSpecificationID, UOMID = l.UOMID, LogSpecification = Store.SpecText(store.GetLogSpec(l.LogSpecificationID)),
                }).ToList());
            }
        });

        // [path+body] sid/task/type/" loc"; {StartDate, CloseDate, pieces, nncount}: each given field is set (start, update, close) → 0.
        app.MapPost("/api/task/UpdateTask/{sid}/{taskId}/{typeId}/{loc}", async (string sid, int taskId, HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var t = store.GetTask(taskId);
                if (t == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                t.StartDate = b.Get<DateTime?>("StartDate") ?? t.StartDate;
                t.Pieces = b.Get<int?>("pieces") ?? t.Pieces;
                t.NNCount = b.Get<int?>("nncount") ?? t.NNCount;
                t.CloseDate = b.Get<DateTime?>("CloseDate") ?? t.CloseDate;
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionId, TaskType 2|3, locationId, RowId, NewRowId, YardId, LogspecificationId, NewRowName, OrderId}
        // → {Result (0; 102307 an open task exists, its id answered; 2304 no target row), ID, TargetRowID, NewRowName}.
        app.MapPost("/api/task/AddBTOrPullOutTask", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("SessionId"));
                if (session == null) return Http.Json(new { Result = ReturnCode.SQL_INVALID_SESSION });
                return Http.Json(AddTask(store, b, b.Get<int?>("locationId") ?? session.LocationId));
            }
        });

        // [body] {SessionId, logIds csv, taskID, _targetRowID} → the logs lie in the target row; {Result (2100 an unknown log), ScannedVolume, ScannedCount, ExpectedCount}.
        app.MapPost("/api/task/MoveLogsPulloutBackTally", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionId")) == null) return Http.Json(new { Result = ReturnCode.SQL_INVALID_SESSION });
                var t = store.GetTask(b.Get<int>("taskID"));
                if (t == null) return Http.Json(new { Result = ReturnCode.GENERAL_INVALID_ID });
                var target = b.Get<int>("_targetRowID") is var given && given > 0 ? given : t.TargetRowID;
                int rc = ReturnCode.OK;
                foreach (var id in Store.Ids(b.Get<string>("logIds")))
                {
                    var log = store.Logs.FirstOrDefault(l => l.ID == id && l.Active);
                    if (log == null) { rc = ReturnCode.LOG_INVALID_ID; continue; }
                    if (!store.TaskLogs.Any(x => x.TaskID == t.ID && x.LogID == id))
                        store.TaskLogs.Add(new TaskLog { TaskID = t.ID.Value, LogID = id, FromRowID = log.RowID });
                    log.RowID = target;
                    log.ChangedUtc = DateTime.UtcNow;
                }
                var (count, volume) = Moved(store, t);
                return Http.Json(new { Result = rc, ScannedVolume = volume, ScannedCount = count, ExpectedCount = Math.Max(t.Pieces ?? 0, count) });
            }
        });

        // [body] the back-tally summary; kept as the e-mail sent to the location.
        app.MapPost("/api/task/SendEmailBackTally", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                store.BackTallyEmails.Add(b);
                return Http.Json(ReturnCode.OK);
            }
        });

        // [q-raw] {SessionID, locationID, TaskType, LogBarcode} → {log: LogSearchResult or null, bttask: the open back-tally task of the log's row or null}.
        app.MapGet("/api/log/LookuplogForBTPO", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionID"));
                var log = store.GetLog(q.Get<string>("LogBarcode") ?? "") is var l && l != null && l.LocationID == loc ? l : null;
                var bt = log?.RowID == null ? null : store.Tasks.FirstOrDefault(t => t.TaskTypeID == 3 && t.CloseDate == null && t.RowID == log.RowID);
                return Http.Json(new
                {
                    log = log == null ? null : LogForTask(store, log),
                    bttask = bt == null ? null : new GetBTTasks
                    {
                        ID = bt.ID.Value, TargetRowID = bt.TargetRowID, RowName = store.GetRow(bt.TargetRowID)?.RowName, TargetLogSpecId = bt.TargetLogSpecId ?? 0,
                        Pieces = bt.Pieces, NNCount = bt.NNCount,
                    },
                });
            }
        });
    }

    /// <summary>The count and volume (3 decimals) of the logs a task has moved.</summary>
    static (int, float) Moved(Store store, TaskModel t)
    {
        var ids = store.TaskLogs.Where(x => x.TaskID == t.ID).Select(x => x.LogID).ToHashSet();
        return (ids.Count, (float)Math.Round(store.Logs.Where(l => ids.Contains(l.ID)).Sum(l => l.Volume ?? 0), 3));
    }

    /// <summary>A log as the lookups read it: its docket, row and yard, spec, ends and scaling.</summary>
    static LogSearchResult LogForTask(Store store, StoredLog l)
    {
        var spec = store.GetLogSpec(l.LogSpecificationID);
        var row = store.GetRow(l.RowID);
        var order = store.Orders.FirstOrDefault(o => o.ID == row?.OrderID);
        var docket = store.GetDocket(l.DocketID);
        return new LogSearchResult
        {
            ID = l.ID, Barcode = l.Barcode, BarcodeEnd1 = l.BarcodeEnd1, BarcodeEnd2 = l.BarcodeEnd2, StatusID = l.StatusID ?? 0, Status = l.Status, LocationID = l.LocationID,
            Volume = l.Volume, Weight = l.Weight, Condition = l.Condition, RejectCodeID = l.RejectCodeID, RejectCode = l.RejectCode, ScaleUser = l.ScaleUser, ScaleDate = l.ScaleDate,
            SED1inCM = l.SED1, SED2inCM = l.SED2, AvgSEDinCM = l.AvgSED ?? (l.SED1 + l.SED2) / 2, LED1inCM = l.BarcodeEnd2ED1, LED2inCM = l.BarcodeEnd2ED2,
            RowID = l.RowID, RowName = row?.RowName, YardID = row?.YardID, YardName = store.GetYard(row?.YardID)?.YardName, Open = row?.Open, Locked = row?.Locked,
            LogSpecificationID = l.LogSpecificationID, PrincipalID = spec?.PrincipalID ?? 0, Principal = spec?.Principal, Species = spec?.Species, Grade = spec?.Grade,
            Treatment = spec?.Treatment, SaleLength = spec?.SaleLength ?? 0, CutLength = spec?.CutLength ?? 0, UOM = spec?.UOM, UOMID = spec?.UOMID ?? 0,
            MinTrim = spec?.MinTrim, MaxTrim = spec?.MaxTrim, LotID = l.LotID,
            OrderID = row?.OrderID, JobNumber = order?.JobNumber, VesselName = order?.VesselName, DeliveryDocketID = l.DocketID,
            DocketNumber = docket?.DocketNumber, DocketStatusID = docket?.StatusID ?? 0, Truck = docket?.Truck, Trailer = docket?.Trailer, Carrier = docket?.Carrier,
            LoggingCrew = docket?.LoggingCrew, LoggingContractor = docket?.LoggingContractor, IsDelivery = docket?.IsDelivery ?? false, TransportModeId = docket?.TransportModeId ?? 0,
        };
    }

    /// <summary>
    /// A pull-out (2) or back-tally (3) task from the source row to the chosen row, or to a new row
    /// named NewRowName in the yard. A back-tally expects the scaled logs of its spec in the source row.
    /// </summary>
    static object AddTask(Store store, JObject b, int? loc)
    {
        int type = b.Get<int>("TaskType"), spec = b.Get<int>("LogspecificationId");
        int? source = b.Get<int?>("RowId"), targetId = b.Get<int?>("NewRowId"), yard = b.Get<int?>("YardId");
        var name = b.Get<string>("NewRowName")?.Trim();
        bool Named(TaskModel t) => string.Equals(store.GetRow(t.TargetRowID)?.RowName, name, StringComparison.OrdinalIgnoreCase);
        var open = store.Tasks.FirstOrDefault(t => t.TaskTypeID == type && t.CloseDate == null && t.LocationID == loc && t.TargetLogSpecId == spec
            && (source != null ? t.RowID == source && (type == 3 || t.TargetRowID == targetId || targetId is null or 0 && Named(t)) : Named(t)));
        if (open != null)
            return new { Result = ReturnCode.TASK_ALREADY_OPEN, ID = open.ID, TargetRowID = open.TargetRowID, NewRowName = store.GetRow(open.TargetRowID)?.RowName };

        var target = targetId > 0 ? store.GetRow(targetId) : null;
        if (target == null && !string.IsNullOrEmpty(name))
        {
            target = store.Rows.FirstOrDefault(r => r.Active != false && r.LocationID == loc && string.Equals(r.RowName, name, StringComparison.OrdinalIgnoreCase));
            if (target == null)
            {
                var (rc, row) = AddRow(store, name, yard, loc, spec, b.Get<int?>("OrderId"));
                if (rc != ReturnCode.OK) return new { Result = rc };
                target = row;
            }
        }
        if (target == null) return new { Result = ReturnCode.ROW_NAME_BLANK };

        var task = new TaskModel
        {
            ID = Store.NextId(store.Tasks, t => t.ID), TaskTypeID = type, LocationID = loc ?? 0, RowID = source, YardID = yard, TargetRowID = target.ID,
            TargetLogSpecId = spec, OrderID = b.Get<int?>("OrderId"), CreateDate = DateTime.UtcNow,
            Pieces = type == 3 && source != null ? store.LogsInRow(source).Count(l => l.LogSpecificationID == spec) : null,
        };
        store.Tasks.Add(task);
        return new { Result = ReturnCode.OK, ID = task.ID, TargetRowID = target.ID, NewRowName = target.RowName };
    }
}
