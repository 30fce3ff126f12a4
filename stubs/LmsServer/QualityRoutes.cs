// Part of the stand-in backend replacing the LMS REST/SignalR server: quality, check scale, reject, regrade, scaling audit and progressive docket check routes.
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json;

namespace LmsServer;

public static class QualityRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        // [q-raw] {sessionid, principalid, getenabled} → the principal's reject codes.
        app.MapGet("/api/company/GetRejectCodes", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            var principal = q.Get<int>("principalid");
            var enabled = q.Get<bool>("getenabled");
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionid")) == null) return Http.Json(new List<DatabaseEntity>());
                return Http.Json(store.RejectCodes.Where(c => c.PrincipalID == principal && (c.Enabled || !enabled))
                    .Select(c => new DatabaseEntity { ID = c.ID, FullName = c.FullName, ShortName = c.FullName }).ToList());
            }
        });

        // [q-enc] {SessionId, LocationID, DocketID, Barcode, fromDate} → the logs of a docket or with a barcode, at the session's location.
        app.MapGet("/api/log/GetLogsForMobileWorker", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            var docketId = q.Get<int?>("DocketID");
            var barcode = q.Get<string>("Barcode");
            var from = q.Get<DateTime?>("fromDate");
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionId"));
                if (loc == null) return Http.Json(new List<LogsForMobileWorker>());
                return Http.Json(store.Logs.Where(l => l.LocationID == loc
                        && (docketId == null || l.DocketID == docketId)
                        && (string.IsNullOrEmpty(barcode) || Is(l.Barcode, barcode) || Is(l.BarcodeEnd1, barcode) || Is(l.BarcodeEnd2, barcode))
                        && (from == null || l.ChangedUtc > from))
                    .Select(l =>
                    {
                        var v = store.MobileLog(l);
                        v.AvgSED = EffSed(l) / 100;
                        return v;
                    }).ToList());
            }
        });

        // [q-enc] {SessionId, LocationID, Barcode} → the active logs with this barcode at the location.
        app.MapGet("/api/log/LogsSearchByBarcodeMobile", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            var barcode = q.Get<string>("Barcode");
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionId"));
                return Http.Json(store.Logs.Where(l => l.Active && l.LocationID == loc && (Is(l.Barcode, barcode) || Is(l.BarcodeEnd1, barcode) || Is(l.BarcodeEnd2, barcode)))
                    .Select(l => Search(store, l)).ToList());
            }
        });

        // [path-enc] sid/barcode → the log's QC record, made on the first lookup of a scaled log; ID 0 when there is none.
        app.MapGet("/api/log/GetQCLog/{**rest}", (HttpRequest r) =>
        {
            var p = Http.PathEnc(r);
            lock (store)
            {
                var log = LogAt(store, p[0], p.ElementAtOrDefault(1));
                var qc = log == null ? null : store.QCLogs.FirstOrDefault(x => x.LogID == log.ID);
                if (qc == null && log != null && log.StatusID >= 2 && log.Volume != null)
                    store.QCLogs.Add(qc = new StoredQCLog { ID = Store.NextId(store.QCLogs, x => x.ID), LogID = log.ID });
                return Http.Json(qc == null ? new QCLog { ID = 0 } : ToQCLog(store, qc, log));
            }
        });

        // [path-enc] sid/principalId → {"id": "name"} of the principal's QC conditions.
        app.MapGet("/api/log/GetQCConditions/{**rest}", (HttpRequest r) =>
        {
            var p = Http.PathEnc(r);
            lock (store)
            {
                if (store.GetSession(p[0]) == null || !int.TryParse(p.ElementAtOrDefault(1), out var principal)) return Http.Json(new Dictionary<int, string>());
                return Http.Json(store.QCConditions.Where(c => c.PrincipalID == principal).ToDictionary(c => c.ID, c => c.FullName));
            }
        });

        // [path-enc] sid/qcLogId → {"id": "name"} of the conditions on the QC log.
        app.MapGet("/api/log/GetConditionsOnLog/{**rest}", (HttpRequest r) =>
        {
            var p = Http.PathEnc(r);
            lock (store)
            {
                var qc = store.GetSession(p[0]) == null ? null : store.QCLogs.FirstOrDefault(x => x.ID.ToString() == p.ElementAtOrDefault(1));
                if (qc == null) return Http.Json(new Dictionary<int, string>());
                return Http.Json(qc.ConditionIds.ToDictionary(id => id, id => store.QCConditions.FirstOrDefault(c => c.ID == id)?.FullName));
            }
        });

        // [body] {sessionId, qcLogId, conditionId}: adds the condition to the QC log, or removes it when it is on.
        app.MapPost("/api/log/AddRemoveConditionsQCLog", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var qc = store.QCLogs.FirstOrDefault(x => x.ID == b.Get<int>("qcLogId"));
                var condition = b.Get<int>("conditionId");
                if (store.GetSession(b.Get<string>("sessionId")) == null || qc == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (!qc.ConditionIds.Remove(condition)) qc.ConditionIds.Add(condition);
                return Http.Json(ReturnCode.OK);
            }
        });

        // [path-enc] sid → the check-scale conditions.
        app.MapGet("/api/log/GetCheckScaleConditions/{**rest}", (HttpRequest r) =>
        {
            var p = Http.PathEnc(r);
            lock (store) return Http.Json(store.GetSession(p[0]) == null ? new List<DatabaseEntity>() : store.CheckScaleConditions);
        });

        // [body] {sessionID, logBarcode, effSizeMin, effSizeMax (m), checkCondition, QCCheckScale, locationID} → 0, or 2100 for an unknown ticket.
        app.MapPost("/api/log/AddLogCheckScale", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("sessionID"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var log = LogAt(store, session.SessionID, b.Get<string>("logBarcode"));
                if (log == null) return Http.Json(ReturnCode.LOG_INVALID_ID);
                store.LogCheckScales.Add(new LogCheckScale
                {
                    LogID = log.ID, Barcode = log.Barcode, SED1 = b.Get<float>("effSizeMin"), SED2 = b.Get<float>("effSizeMax"),
                    CheckCondition = b.Get<string>("checkCondition"), QCCheckScale = b.Get<bool>("QCCheckScale"), UserName = session.UserName, LocationID = session.LocationId,
                });
                log.CheckScaleDate = DateTime.Now;
                log.CheckScaleUser = session.UserName;
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {sessionId, qcLogId, rejectCodeId (null = unreject), logData} → 0; the log (and QC log) read rejected (4) or scaled (2) after.
        app.MapPost("/api/log/RejectUnrejectLog", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("sessionId"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var logId = b["logData"]?.ToObject<LogsForMobileWorker>()?.ID;
                var log = store.Logs.FirstOrDefault(l => l.ID == logId && l.Active);
                if (log == null) return Http.Json(ReturnCode.LOG_INVALID_ID);
                if (log.Volume == null) return Http.Json(ReturnCode.LOG_NO_VOLUME);
                var code = b.Get<int?>("rejectCodeId");
                if (code != null && !store.RejectCodes.Any(c => c.ID == code)) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                log.StatusID = code == null ? 2 : 4;
                log.RejectCodeID = code;
                log.RejectCode = store.RejectCodes.FirstOrDefault(c => c.ID == code)?.FullName;
                log.RejectDate = code == null ? null : DateTime.Now;
                log.RejectUser = code == null ? null : session.UserName;
                log.ChangedUtc = DateTime.UtcNow;
                var qc = store.QCLogs.FirstOrDefault(x => x.ID == b.Get<int>("qcLogId"));
                if (qc != null) qc.RejectCodeID = code;
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionId, ID (QC-log id when Quality), EffSED, LogSpecID, TargetRowID, MoveLog, Quality} → 0; the log has the new spec (and row).
        app.MapPost("/api/log/RegradeLog", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("SessionId"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var id = b.Get<int>("ID");
                if (b.Get<bool>("Quality")) id = store.QCLogs.FirstOrDefault(x => x.ID == id)?.LogID ?? 0;
                var log = store.Logs.FirstOrDefault(l => l.ID == id && l.Active);
                if (log == null) return Http.Json(ReturnCode.LOG_INVALID_ID);
                var spec = store.GetLogSpec(b.Get<int>("LogSpecID"));
                if (spec == null || spec.PrincipalID != log.PrincipalID) return Http.Json(ReturnCode.LOG_INVALID_LOGSPECIFICATION);
                if (b.Get<bool>("MoveLog"))
                {
                    var row = store.GetRow(b.Get<int>("TargetRowID"));
                    if (row == null || row.LocationID != log.LocationID) return Http.Json(ReturnCode.LOG_INVALID_ROW);
                    if (row.Locked) return Http.Json(ReturnCode.ROW_LOCKED);
                    log.RowID = row.ID;
                    log.RowName = row.RowName;
                    log.YardID = row.YardID;
                }
                log.LogSpecificationID = spec.ID.Value;
                log.LogSpecification = Store.SpecText(spec);
                log.SpeciesID = spec.SpeciesID;
                log.Species = spec.Species;
                log.GradeID = spec.GradeID;
                log.Grade = spec.Grade;
                log.TreatmentID = spec.TreatmentID;
                log.Treatment = spec.Treatment;
                log.CutLength = spec.CutLength;
                log.SaleLength = spec.SaleLength;
                log.UOMID = spec.UOMID;
                log.RegradeDate = DateTime.Now;
                log.RegradeUser = session.UserName;
                log.ChangedUtc = DateTime.UtcNow;
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {sessionId, locationId, logs: [AuditLog]}: one audit a barcode and user, the latest reading kept.
        app.MapPost("/api/log/AddUpdateLogAudit", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("sessionId"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                foreach (var a in b["logs"]?.ToObject<List<AuditLog>>() ?? new())
                {
                    store.LogAudits.RemoveAll(x => Is(x.Barcode, a.Barcode) && x.UserName == session.UserName);
                    store.LogAudits.Add(new LogAudit { Barcode = a.Barcode, SED1 = a.SED1, SED2 = a.SED2, UserName = session.UserName, LocationID = b.Get<int?>("locationId") });
                }
                return Http.Json(ReturnCode.OK);
            }
        });

        // [path] sid/principalId/orderId/loc → the principal's specs, or (0, order) those of the order, with grade SED ranges.
        app.MapGet("/api/logspec/GetLogSpecificationsByPrincipal/{sid}/{principal}/{order}/{loc}", (string sid, int principal, int order, string loc) =>
        {
            lock (store)
            {
                var session = store.GetSession(sid);
                if (session == null) return Http.Json(new List<LogSpecificationForMobile>());
                // With an order: the specs of its lots and of the rows allocated to it.
                var ids = store.Rows.Where(w => order > 0 && w.OrderID == order).Select(w => w.LogSpecificationID)
                    .Concat(store.LotPartials.Where(p => store.Lots.Any(l => l.ID == p.LotID && l.OrderID == order)).Select(p => (int?)p.LogSpecificationID)).ToHashSet();
                return Http.Json(store.LogSpecs.Where(s => s.Active != false && (order > 0 ? ids.Contains(s.ID) : s.PrincipalID == principal)).Select(s =>
                {
                    var range = store.GradeRanges.FirstOrDefault(g => g.GradeID == s.GradeID);
                    return new LogSpecificationForMobile
                    {
                        ID = s.ID.Value, CutLength = s.CutLength, SaleLength = s.SaleLength, ScaleRate = (float)Math.Round((s.ScaleRate ?? 1) * 100), PrincipalID = s.PrincipalID,
                        Principal = s.PrincipalShort, AvgPieceSize = s.AvgPieceSize, ConcatenateLogspec = Store.SpecText(s),
                        RowExists = store.Rows.Any(w => w.LogSpecificationID == s.ID && w.LocationID == session.LocationId),
                        Species = new Species { SpeciesID = s.SpeciesID, ShortCode = s.Species },
                        Grade = new Grade { GradeID = s.GradeID, ShortCode = s.Grade, FullName = s.Grade, GradeMinSED = range?.MinSED, GradeMaxSED = range?.MaxSED },
                        Treatment = new Treatment { TreatmentID = s.TreatmentID, ShortCode = s.Treatment, FullName = s.Treatment },
                        UOM = new UOM { UOMID = s.UOMID, ShortCode = s.UOM, FullName = s.UOM },
                        SCLengths = new SaleCutLengths { CutLength = s.CutLength, SaleLength = s.SaleLength, SaleCutLength = $"{s.CutLength}/{s.SaleLength}" },
                    };
                }).ToList());
            }
        });

        // [path] sid/logspecId → every row (open or closed) of the spec at the session's location, with its yard.
        app.MapGet("/api/row/GetYardsForLogSpecWithClosedRows/{sid}/{logspec}", (string sid, int logspec) =>
        {
            lock (store)
            {
                var loc = store.SessionLocation(sid);
                return Http.Json(store.Rows.Where(w => w.LocationID == loc && w.LogSpecificationID == logspec && w.Active != false)
                    .Select(w => new Row { ID = w.ID, RowName = w.RowName, YardID = w.YardID, YardName = store.GetYard(w.YardID)?.YardName, LogSpecificationID = w.LogSpecificationID, Open = w.Open, Locked = w.Locked })
                    .ToList());
            }
        });

        // [q-raw] {SessionID, locationID, rowName ("" = all)} → the location's rows holding dockets, with docket and error counts.
        app.MapGet("/api/row/GetProgressiveDocketCheckRows", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            var name = q.Get<string>("rowName");
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionID"));
                return Http.Json(store.Rows.Where(w => w.LocationID == loc && w.Active != false && (string.IsNullOrEmpty(name) || Is(w.RowName, name)))
                    .Select(w => (row: w, dockets: RowDockets(store, w.ID.Value)))
                    .Where(x => x.dockets.Count > 0)
                    .Select(x => new DocketcheckRow
                    {
                        RowID = x.row.ID, RowName = x.row.RowName, RowLogSpecID = x.row.LogSpecificationID, YardName = store.GetYard(x.row.YardID)?.YardName, open = x.row.Open,
                        RequiredDocketCount = x.dockets.Count,
                        ErrorDocketCount = x.dockets.Count(d => LastCheck(store, x.row.ID.Value, d)?.TypeID == 3),
                    }).ToList());
            }
        });

        // [path-enc] sid/rowId/loc → one entry a log of every docket in the row, with the row's open docket-check task (opened here if none).
        app.MapGet("/api/docket/GetDocketsProgressiveDocketCheck/{**rest}", (HttpRequest r) =>
        {
            var p = Http.PathEnc(r);
            lock (store)
            {
                var session = store.GetSession(p[0]);
                var row = int.TryParse(p.ElementAtOrDefault(1), out var rowId) ? store.GetRow(rowId) : null;
                if (session == null || row == null) return Http.Json(new List<DocketToLocate>());
                var task = store.Tasks.FirstOrDefault(t => t.TaskTypeID == 1 && t.RowID == rowId && t.CloseDate == null);
                if (task == null)
                    store.Tasks.Add(task = new TaskModel
                    {
                        ID = Store.NextId(store.Tasks, t => t.ID), TaskTypeID = 1, TaskType = "DC", LocationID = row.LocationID ?? 0, RowID = rowId, RowName = row.RowName,
                        YardID = row.YardID, YardName = store.GetYard(row.YardID)?.YardName, StartDate = DateTime.Now, Status = "Open",
                    });
                return Http.Json(RowLogs(store, rowId).Select(l =>
                {
                    var check = LastCheck(store, rowId, l.DocketID);
                    var docket = store.GetDocket(l.DocketID);
                    return new DocketToLocate
                    {
                        LogID = l.ID, DeliveryDocketID = l.DocketID, Barcode = l.Barcode, BarcodeEnd1 = l.BarcodeEnd1, BarcodeEnd2 = l.BarcodeEnd2,
                        LogSpecificationID = l.LogSpecificationID, StatusID = l.StatusID, RowID = l.RowID, TaskID = task.ID, TypeID = check?.TypeID,
                        Resolved = check?.Resolved, DocketNumber = docket?.DocketNumber, PrincipalID = l.PrincipalID, Principal = store.GetCompany(l.PrincipalID)?.ShortName,
                        LogSpecification = Store.SpecText(store.GetLogSpec(l.LogSpecificationID)), RowName = row.RowName,
                    };
                }).ToList());
            }
        });

        // [path-enc] sid/barcode/docketId/loc → the logs of the docket ("null", id) or of the docket that owns the barcode (barcode, 0).
        app.MapGet("/api/docket/GetUnidentifiedLogs/{**rest}", (HttpRequest r) =>
        {
            var p = Http.PathEnc(r);
            lock (store)
            {
                var loc = store.SessionLocation(p[0]);
                int.TryParse(p.ElementAtOrDefault(2), out var docketId);
                if (docketId == 0) docketId = LogAt(store, p[0], p.ElementAtOrDefault(1))?.DocketID ?? 0;
                var logs = store.Logs.Where(l => l.Active && l.LocationID == loc && l.DocketID == docketId && l.DocketID > 0 && l.StatusID != 3).ToList();
                var rows = logs.Select(l => l.RowID).Distinct().Count();
                return Http.Json(logs.Select(l =>
                {
                    var docket = store.GetDocket(l.DocketID);
                    return new UnidentifiedLog
                    {
                        DeliveryDocketID = l.DocketID, DocketNumber = docket?.DocketNumber, Barcode = l.Barcode, BarcodeEnd1 = l.BarcodeEnd1, BarcodeEnd2 = l.BarcodeEnd2,
                        RowID = l.RowID, RowName = store.GetRow(l.RowID)?.RowName, LogSpecificationID = l.LogSpecificationID, MultipleRows = rows > 1 ? 1 : 0,
                        PrincipalID = l.PrincipalID, Principal = store.GetCompany(l.PrincipalID)?.ShortName, LogSpecification = Store.SpecText(store.GetLogSpec(l.LogSpecificationID)),
                        Volume = l.Volume, ScaleDate = l.ScaleDate,
                    };
                }).ToList());
            }
        });

        // [body] {sessionId, targetrowid, searchrowid, locationID, taskId, deliverydocketId, logbarcode, checkLogspecId, multiplerows, scanned}:
        // the docket is found in the target row (its logs move there from another row); pushes updateTask to "<taskId>Task".
        app.MapPost("/api/docket/AddDocketChecks", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var result = new List<DocketCheckClass>();
                var target = store.GetRow(b.Get<int>("targetrowid"));
                var docketId = b.Get<int>("deliverydocketId");
                var taskId = b.Get<int>("taskId");
                if (store.GetSession(b.Get<string>("sessionId")) == null || target == null || store.GetDocket(docketId) == null) return Http.Json(result);
                foreach (var l in store.Logs.Where(l => l.Active && l.DocketID == docketId && l.StatusID != 3 && l.RowID != target.ID))
                {
                    l.RowID = target.ID;
                    l.RowName = target.RowName;
                    l.YardID = target.YardID;
                    l.ChangedUtc = DateTime.UtcNow;
                }
                store.DocketChecks.Add(new DocketCheck { TaskID = taskId, RowID = target.ID.Value, DeliveryDocketID = docketId, TypeID = 1, Resolved = true, Scanned = b.Get<bool>("scanned") });
                result.Add(new DocketCheckClass
                {
                    DocketID = docketId, Barcode = b.Get<string>("logbarcode"), RowID = target.ID.Value, LogSpecId = b.Get<int>("checkLogspecId"),
                    MultipleRows = b.Get<bool>("multiplerows"), Result = ReturnCode.OK, Scanned = b.Get<bool>("scanned"),
                });
                store.Hub.Push(taskId + "Task", "updateTask", JsonConvert.SerializeObject(new[]
                {
                    new TaskData { TaskId = taskId, DocketID = docketId, RowID = target.ID.Value, LogSpecId = b.Get<int>("checkLogspecId") },
                }));
                return Http.Json(result);
            }
        });

        // [path+body] sid; {rowId, taskID, logBarcode, scanned}: every barcode scanned in a docket check.
        app.MapPost("/api/docket/AddDocketCheckedLogs/{sid}", async (HttpRequest r, string sid) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                store.DocketCheckedLogs.Add(new DocketCheckedLog { TaskID = b.Get<int>("taskID"), RowID = b.Get<int>("rowId"), Barcode = b.Get<string>("logBarcode"), Scanned = b.Get<bool>("scanned") });
                return Http.Json(ReturnCode.OK);
            }
        });

        // [path] sid/rowId/taskId/closetask/loc: the row's dockets not found are checked missing; True also closes the task.
        app.MapPost("/api/docket/CreateMissingDocketChecksMobile/{sid}/{rowId}/{taskId}/{close}/{loc}", (string sid, int rowId, int taskId, string close, string loc) =>
        {
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                foreach (var d in RowDockets(store, rowId).Where(d => LastCheck(store, rowId, d)?.TypeID != 1))
                    if (!store.DocketChecks.Any(c => c.TaskID == taskId && c.RowID == rowId && c.DeliveryDocketID == d && c.TypeID == 3))
                        store.DocketChecks.Add(new DocketCheck { TaskID = taskId, RowID = rowId, DeliveryDocketID = d, TypeID = 3 });
                var task = store.Tasks.FirstOrDefault(t => t.ID == taskId);
                if (task != null && bool.TryParse(close, out var c) && c && task.CloseDate == null)
                {
                    task.CloseDate = DateTime.Now;
                    task.Status = "Closed";
                }
                return Http.Json(ReturnCode.OK);
            }
        });
    }

    static bool Is(string a, string b) => !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    /// <summary>The active log with this barcode at the session's location, or null.</summary>
    static StoredLog LogAt(Store store, string sid, string barcode)
    {
        var loc = store.SessionLocation(sid);
        return loc == null || string.IsNullOrEmpty(barcode) ? null
            : store.Logs.FirstOrDefault(l => l.Active && l.LocationID == loc && (Is(l.Barcode, barcode) || Is(l.BarcodeEnd1, barcode) || Is(l.BarcodeEnd2, barcode)));
    }

    /// <summary>The logs lying in a row: active and not loaded out.</summary>
    static List<StoredLog> RowLogs(Store store, int rowId) => store.Logs.Where(l => l.Active && l.RowID == rowId && l.DocketID > 0 && l.StatusID != 3).ToList();

    static List<int> RowDockets(Store store, int rowId) => RowLogs(store, rowId).Select(l => l.DocketID).Distinct().ToList();

    /// <summary>The latest check of a docket in a row: a docket found stays found from one check to the next.</summary>
    static DocketCheck LastCheck(Store store, int rowId, int docketId) =>
        store.DocketChecks.LastOrDefault(c => c.RowID == rowId && c.DeliveryDocketID == docketId);

    /// <summary>Effective SED (cm): the smaller end diameter.</summary>
    static float? EffSed(StoredLog l) => l.SED1 == null || l.SED2 == null ? l.SED1 ?? l.SED2 : Math.Min(l.SED1.Value, l.SED2.Value);

    static string StatusText(int? status) => status switch { 1 => "Received", 2 => "Scaled", 3 => "Loaded", 4 => "Rejected", 7 => "Set aside", _ => "" };

    static LogSearchResult Search(Store store, StoredLog l)
    {
        var docket = store.GetDocket(l.DocketID);
        var spec = store.GetLogSpec(l.LogSpecificationID);
        var row = store.GetRow(l.RowID);
        var lot = store.GetShipLot(store.GetShipLift(l.VesselLiftID)?.LotID ?? l.LotID);
        return new LogSearchResult
        {
            ID = l.ID, Status = StatusText(l.StatusID), StatusID = l.StatusID ?? 0, Barcode = l.Barcode, BarcodeEnd1 = l.BarcodeEnd1, BarcodeEnd2 = l.BarcodeEnd2,
            DocketNumber = docket?.DocketNumber, DeliveryDocketID = l.DocketID, DocketStatusID = docket?.StatusID ?? 0, IsDelivery = docket?.IsDelivery ?? false,
            RowID = l.RowID, RowName = row?.RowName, Open = row?.Open, Locked = row?.Locked, YardID = row?.YardID, YardName = store.GetYard(row?.YardID)?.YardName,
            PrincipalID = l.PrincipalID, Principal = store.GetCompany(l.PrincipalID)?.ShortName, LogSpecificationID = l.LogSpecificationID,
            Species = spec?.Species, Grade = spec?.Grade, Treatment = spec?.Treatment, SaleLength = spec?.SaleLength ?? 0, CutLength = spec?.CutLength ?? 0,
            UOM = spec?.UOM, UOMID = spec?.UOMID ?? 0, MinTrim = spec?.MinTrim, MaxTrim = spec?.MaxTrim,
            SED1inCM = l.SED1, SED2inCM = l.SED2, AvgSEDinCM = EffSed(l), LED1inCM = l.BarcodeEnd2ED1, LED2inCM = l.BarcodeEnd2ED2,
            Volume = l.Volume, Weight = l.Weight, Condition = l.Condition, RejectCodeID = l.RejectCodeID, RejectCode = store.RejectCodes.FirstOrDefault(c => c.ID == l.RejectCodeID)?.FullName,
            ScaleUser = l.ScaleUser, ScaleDate = l.ScaleDate, LocationID = l.LocationID, Truck = docket?.Truck, Carrier = docket?.Carrier,
            CurrentPhytoStatus = row == null ? null : store.PhytoStatus(row.ID), LotNumber = lot?.LotNumber, VesselName = store.GetShipOrder(lot?.OrderID)?.VesselName,
        };
    }

    static QCLog ToQCLog(Store store, StoredQCLog qc, StoredLog l)
    {
        var spec = store.GetLogSpec(l.LogSpecificationID);
        return new QCLog
        {
            ID = qc.ID, LogID = l.ID, ActualLength = qc.ActualLength, CutLength = spec?.CutLength ?? 0, PrincipalID = l.PrincipalID,
            RejectCodeID = qc.RejectCodeID ?? l.RejectCodeID, ConditionCount = qc.ConditionIds.Count, EFFSED = EffSed(l),
            Species = spec?.Species, Grade = spec?.Grade, Treatment = spec?.Treatment, SaleLength = spec?.SaleLength ?? 0,
            DocketNumber = store.GetDocket(l.DocketID)?.DocketNumber, SED1 = l.SED1, SED2 = l.SED2, BarcodeEnd2ED1 = l.BarcodeEnd2ED1, BarcodeEnd2ED2 = l.BarcodeEnd2ED2,
            Status = StatusText(l.StatusID), StatusID = l.StatusID, LogSpecificationID = l.LogSpecificationID, Barcode = l.Barcode, UOM = spec?.UOM,
        };
    }
}
