// Part of the stand-in backend replacing the LMS REST/SignalR server: api/order, api/lot and api/stos for the ship jobs (loading and unloading lifts).
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LmsServer;

/// <summary>
/// Orders (export jobs to load, import jobs to unload), their lots and lot partials, lifts and the
/// logs scanned onto them, lift photos and counts, delays. Each write pushes what the screens
/// listening for it handle: updateLift to "{loc}Lift" and "Lift", updateLot to "{loc}Lot",
/// logDispatched to "{lift}VesselLift".
/// </summary>
public static class ShipRoutes
{
    const int Processing = 1, Completed = 2;
    const int LotReady = 2, LotProcessing = 3, LotComplete = 4;

    public static void Map(WebApplication app, Store store)
    {
        var order = app.MapGroup("/api/order");
        var lot = app.MapGroup("/api/lot");

        // [q-enc] {SessionID, locationID, orderId}: the export orders at the location (or the one asked for).
        order.MapGet("GetOrdersSummary", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            var orderId = q.Get<int?>("orderId");
            lock (store)
            {
                if (store.GetSession(q.Get<string>("SessionID")) == null) return Http.Json(new List<OrderSummary>());
                var loc = int.TryParse(q.Get<string>("locationID"), out var l) ? l : 0;
                return Http.Json(store.Orders.Where(o => o.LocationID == loc && !store.ImportOrderIds.Contains(o.ID ?? 0) && (orderId == null || o.ID == orderId)).ToList());
            }
        });

        // [q-raw] {sessionId, closed}: the import orders to unload at the user's locations (closed = also those unloaded).
        order.MapGet("GetOrdersDetailToUnload", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            var closed = q.Get<bool>("closed");
            lock (store)
            {
                var session = store.GetSession(q.Get<string>("sessionId"));
                if (session == null) return Http.Json(new List<OrderSummary>());
                var mine = store.GetUser(session.UserName).LocationIds;
                return Http.Json(store.Orders.Where(o => store.ImportOrderIds.Contains(o.ID ?? 0) && mine.Contains(o.LocationID) && (closed || !o.Unloaded)).ToList());
            }
        });

        // [q-raw] {sessionId, Orderid}: the lot partials (lot × hold × spec) of a loading job.
        order.MapGet("GetLotsVesselSpace", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<LotPartial>());
                var orderId = q.Get<int>("Orderid");
                return Http.Json(PartialsOf(store, orderId).Select(p => Partial(store, p)).ToList());
            }
        });

        // [q-plain] sessionId, orderid: the lots and holds of an unload job; ID is the lot's id.
        order.MapGet("GetUnloadLotsVesselSpace", (string sessionId, string orderid) =>
        {
            lock (store)
            {
                if (store.GetSession(sessionId) == null || !int.TryParse(orderid, out var orderId)) return Http.Json(new List<LotPartial>());
                return Http.Json(PartialsOf(store, orderId).Select(p =>
                {
                    var a = Partial(store, p);
                    a.ID = p.LotID;
                    a.AllocatedVolume = p.PlannedVolume;
                    return a;
                }).ToList());
            }
        });

        // [q-raw] {SessionId, lotId, vesselspaceId (null = all holds)}: the lifts of a lot.
        order.MapGet("GetVesselLiftsByLot", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("SessionId")) == null) return Http.Json(new List<VesselLift>());
                return Http.Json(LiftsOf(store, q.Get<int>("lotId"), q.Get<int?>("vesselspaceId")));
            }
        });

        // [q-plain] sessionid, VesselSpaceId, LotId: the lifts of an unload lot and hold.
        order.MapGet("GetUnloadLiftsByLot", (string sessionid, string VesselSpaceId, string LotId) =>
        {
            lock (store)
            {
                if (store.GetSession(sessionid) == null || !int.TryParse(LotId, out var lotId)) return Http.Json(new List<VesselLift>());
                return Http.Json(LiftsOf(store, lotId, int.TryParse(VesselSpaceId, out var vs) ? vs : null));
            }
        });

        // [q-raw] {SessionID, OrderID, VesselLiftID, FetchDate}: a first row with the lift's count and photo,
        // then the logs on the lift (changed since FetchDate when given).
        order.MapGet("GetLoadedLogs", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var lift = store.GetShipLift(q.Get<int?>("VesselLiftID"));
                if (store.GetSession(q.Get<string>("SessionID")) == null || lift == null) return Http.Json(new List<GetLoadedLogs>());
                var since = q.Get<DateTime?>("FetchDate")?.ToUniversalTime();
                var info = LoadedLog(store, lift, null);
                info.Photo = store.LiftImages.LastOrDefault(i => i.VesselLiftID == lift.ID)?.Photo;
                info.FetchedDate = DateTime.UtcNow;
                var list = new List<GetLoadedLogs> { info };
                list.AddRange(LogsOn(store, lift).Where(l => since == null || l.ChangedUtc >= since).Select(l => LoadedLog(store, lift, l)));
                return Http.Json(list);
            }
        });

        // [q-raw] {sessionId, barcode (null = all), lotId, locationId}: the logs of the lot, or the log with
        // the barcode with ReturnCode 102106 (in no lot) or 102121 (in another lot).
        lot.MapGet("GetLogsInOrderToLoadByLot", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            var barcode = q.Get<string>("barcode");
            var lotId = q.Get<int>("lotId");
            var loc = q.Get<int>("locationId");
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<LogsInOrderToLoad>());
                var logs = barcode == null
                    ? store.Logs.Where(l => l.Active && l.LocationID == loc && l.LotID == lotId && l.StatusID is 2 or 3)
                    : store.Logs.Where(l => l.Active && l.LocationID == loc && string.Equals(l.Barcode, barcode, StringComparison.OrdinalIgnoreCase));
                return Http.Json(logs.Select(l => new LogsInOrderToLoad
                {
                    LogID = l.ID, Barcode = l.Barcode, LotID = l.LotID, LotNumber = store.GetShipLot(l.LotID)?.LotNumber,
                    LogSpecificationID = l.LogSpecificationID, LogSpecification = Store.SpecText(store.GetLogSpec(l.LogSpecificationID)),
                    VesselLiftID = l.VesselLiftID, LogVolume = l.Volume, AdjustedWeight = l.Weight, StatusID = l.StatusID, RowID = l.RowID,
                    PhytoPassed = store.GetRow(l.RowID)?.PhytoStatus != "Failed",
                    ReturnCode = l.LotID == null ? ReturnCode.LOG_NOT_ALLOCATED_TO_ORDER : l.LotID != lotId ? ReturnCode.LOG_ALLOCATED_TO_DIFFERENT_LOT : ReturnCode.OK,
                }).ToList());
            }
        });

        // [body] {SessionID, Vessellift {LotPartialID, Conveyance, JobID, GangShiftID …}}: opens a loading lift;
        // the answer is the lift, or ID null with RetCode.
        lot.MapPost("AddVesselLift", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var v = b.Get<JObject>("Vessellift") ?? new JObject();
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("SessionID"));
                var p = store.LotPartials.FirstOrDefault(x => x.ID == v.Get<int?>("LotPartialID"));
                var conveyance = v.Get<string>("Conveyance")?.Trim().ToUpperInvariant();
                int rc = session == null ? ReturnCode.SQL_INVALID_SESSION
                    : p == null ? ReturnCode.LOTPARTIAL_NOT_FOUND
                    : p.Paused ? ReturnCode.LOTPARTIAL_PAUSED
                    : p.StatusID is not (LotReady or LotProcessing) ? ReturnCode.LOTPARTIAL_COMPLETE
                    : Gang(store, p) == null ? ReturnCode.SHIFT_NOT_AVAILABLE
                    : string.IsNullOrEmpty(conveyance) ? ReturnCode.GENERAL_ERROR
                    : store.VesselLifts.Any(l => l.StatusID == Processing && l.LocationID == session.LocationId && l.Conveyance == conveyance) ? ReturnCode.TRAILER_ALREADY_ASSIGNED
                    : ReturnCode.OK;
                if (rc != ReturnCode.OK) return Http.Json(new VesselLift { ID = null, RetCode = rc });
                var lift = NewLift(store, p, session, conveyance, unload: false);
                lift.JobID = v.Get<int?>("JobID") ?? store.GetShipOrder(lift.OrderID)?.JobID;
                PushLift(store, lift, Processing, Jas(store, lift));
                return Http.Json(Lift(store, lift));
            }
        });

        // [body] {SessionID, conveyance, orderid, vesselspaceid, lotid}: opens an unload lift (spec 0 until its first log).
        lot.MapPost("AddUnloadLift", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("SessionID"));
                var lotId = b.Get<int>("lotid");
                var p = store.LotPartials.FirstOrDefault(x => x.LotID == lotId && x.VesselSpaceID == b.Get<int>("vesselspaceid"));
                var conveyance = b.Get<string>("conveyance")?.Trim().ToUpperInvariant();
                if (session == null || p == null || store.GetShipLot(lotId)?.OrderID != b.Get<int>("orderid") || string.IsNullOrEmpty(conveyance))
                    return Http.Json(new VesselLift { ID = null, RetCode = session == null ? ReturnCode.SQL_INVALID_SESSION : ReturnCode.LOTPARTIAL_NOT_FOUND });
                var lift = NewLift(store, p, session, conveyance, unload: true);
                PushLift(store, lift, Processing, 0);
                return Http.Json(Lift(store, lift));
            }
        });

        // [body] {SessionID, VesselLiftID, LogCount, photo (null = the count only) …} → 0.
        lot.MapPost("UploadLogLiftImage", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var lift = store.GetShipLift(b.Get<int?>("VesselLiftID"));
                if (store.GetSession(b.Get<string>("SessionID")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                if (lift == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                var photo = b.Get<byte[]>("photo");
                if (photo == null) lift.ImageLogCount = b.Get<int>("LogCount");
                else store.LiftImages.Add(new LiftImage
                {
                    ID = Store.NextId(store.LiftImages, i => i.ID), VesselLiftID = lift.ID, Photo = photo,
                    DateTaken = b.Get<string>("DateTaken"), UserName = b.Get<string>("UserName"),
                });
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {sessionId, locationId, vesselliftID, actionid 2}: completes the lift; 104106 while it has no photo.
        // A loading lot partial whose plan is reached completes with it.
        lot.MapPost("UpdateLift", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var lift = store.GetShipLift(b.Get<int?>("vesselliftID"));
                if (store.GetSession(b.Get<string>("sessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                if (lift == null || b.Get<int>("actionid") != Completed) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (lift.StatusID == Completed) return Http.Json(ReturnCode.OK);
                if (!store.LiftImages.Any(i => i.VesselLiftID == lift.ID)) return Http.Json(ReturnCode.IMAGE_NOT_SAVED);
                lift.StatusID = Completed;
                lift.Completed = DateTime.Now;
                PushLift(store, lift, Completed, Jas(store, lift));
                var p = store.LotPartials.FirstOrDefault(x => x.ID == lift.LotPartialID);
                if (!lift.IsUnload && p != null && PartialJas(store, p) >= p.PlannedVolume
                    && !store.VesselLifts.Any(l => l.LotPartialID == p.ID && l.StatusID == Processing))
                {
                    p.StatusID = LotComplete;
                    PushLot(store, p, lift.LocationID);
                }
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {sessionId, logs [RecentScan], _data VesselLift}: loads (or unloads) the logs onto the lift.
        // One code for the batch: 0, or the first refusal.
        order.MapPost("DispatchLogsInLiftToVesselNew", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("sessionId"));
                var lift = store.GetShipLift(b.Get<JObject>("_data")?.Get<int?>("ID"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                if (lift == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                var ids = (b.Get<JArray>("logs") ?? new JArray()).OfType<JObject>().Select(l => l.Get<int?>("LogID")).ToList();
                return Http.Json(Dispatch(store, lift, ids, session.UserName));
            }
        });

        // [body] {sessionId, LogIds csv, _data VesselLift, UserName, EmailTo, scannedcount, barcodes …}: on leaving a
        // scan screen, loads the logs not yet confirmed and keeps the lift summary for EmailTo.
        order.MapPost("DispatchLogsInLiftToVessel", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("sessionId"));
                var lift = store.GetShipLift(b.Get<JObject>("_data")?.Get<int?>("ID"));
                if (session == null || lift == null) return Http.Json(new JObject { ["rc"] = session == null ? ReturnCode.SQL_INVALID_SESSION : ReturnCode.GENERAL_INVALID_ID });
                var logIds = b.Get<string>("LogIds");
                var rc = Dispatch(store, lift, Store.Ids(logIds).Select(i => (int?)i).ToList(), session.UserName);
                store.LiftSummaries.Add(new LiftSummary
                {
                    VesselLiftID = lift.ID, EmailTo = b.Get<string>("EmailTo"), LogIds = logIds, ScannedCount = b.Get<int>("scannedcount"),
                    Barcodes = b.Get<List<string>>("barcodes") ?? new List<string>(), UserName = session.UserName,
                });
                return Http.Json(new JObject { ["rc"] = rc });
            }
        });

        // [body] {SessionID, barcode, errormessage, logid, lotid, liftnumber}: a refused lift scan.
        order.MapPost("SaveScanError", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("SessionID"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                store.ScanErrors.Add(new ScanError
                {
                    Barcode = b.Get<string>("barcode"), ErrorMessage = b.Get<string>("errormessage"), LogID = b.Get<int?>("logid"),
                    LotID = b.Get<int?>("lotid"), LiftNumber = b.Get<int?>("liftnumber"), UserName = session.UserName, Utc = DateTime.UtcNow,
                });
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionId, jobdelay {DelayTypeDefinitionID, StartDateUTC, EndDateUTC, LotID, Hatch, GangShiftID}}.
        order.MapPost("AddUpdateJobDelay", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var delay = b.Get<JObject>("jobdelay")?.ToObject<JobDelay>();
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("SessionId"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var type = store.DelayTypes.FirstOrDefault(d => d.ID == delay?.DelayTypeDefinitionID);
                if (type == null || store.GetShipLot(delay.LotID) == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (delay.StartDateUTC == null || delay.EndDateUTC == null || delay.EndDateUTC < delay.StartDateUTC) return Http.Json(ReturnCode.INVALID_DELAY_DURATION);
                if (store.JobDelays.Any(d => d.LotID == delay.LotID && d.DelayTypeDefinitionID == delay.DelayTypeDefinitionID && d.StartDateUTC == delay.StartDateUTC))
                    return Http.Json(ReturnCode.DUPLICATE_DELAY);
                delay.ID = Store.NextId(store.JobDelays, d => d.ID);
                delay.Source = type.Source; delay.Location = type.Location; delay.Type = type.Type; delay.Detail = type.Detail;
                delay.LotNumber = store.GetShipLot(delay.LotID)?.LotNumber;
                delay.GangNumber = store.GangShifts.FirstOrDefault(g => g.ID == delay.GangShiftID)?.GangNumber;
                delay.JobID = store.GetShipOrder(store.GetShipLot(delay.LotID)?.OrderID)?.JobID;
                delay.CreateUser = session.UserName;
                store.JobDelays.Add(delay);
                return Http.Json(ReturnCode.OK);
            }
        });

        // [q-raw] {sessionId, active, loadDelayTypes}: the delay catalogue for the phone.
        app.MapGet("/api/stos/GetDelayTypeDefinition", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<DelayTypeDefinition>());
                var active = q.Get<bool>("active");
                return Http.Json(store.DelayTypes.Where(d => d.Mobile && (!active || d.Active != false)).ToList());
            }
        });
    }

    static IEnumerable<ShipLotPartial> PartialsOf(Store store, int orderId) =>
        store.LotPartials.Where(p => store.GetShipLot(p.LotID)?.OrderID == orderId);

    static GangShift Gang(Store store, ShipLotPartial p) => store.GangShifts.FirstOrDefault(g => g.ID == p.GangShiftID && g.GangNumber > 0);

    static IEnumerable<StoredLog> LogsOn(Store store, ShipLift lift) => store.Logs.Where(l => l.Active && l.VesselLiftID == lift.ID && l.StatusID == 3);

    static decimal Jas(Store store, ShipLift lift) => LogsOn(store, lift).Sum(l => (decimal)(l.Volume ?? 0));

    static decimal PartialJas(Store store, ShipLotPartial p) => store.VesselLifts.Where(l => l.LotPartialID == p.ID).Sum(l => Jas(store, l));

    static string LiftStatus(ShipLift lift) =>
        lift.StatusID == Completed ? Enums.VESSELLIFT_STATUS.Completed.ToString()
        : lift.IsUnload ? Enums.VESSELLIFT_STATUS.dispatched.ToString() : Enums.VESSELLIFT_STATUS.OPEN.ToString();

    static ShipLift NewLift(Store store, ShipLotPartial p, Session session, string conveyance, bool unload)
    {
        var lot = store.GetShipLot(p.LotID);
        var lift = new ShipLift
        {
            ID = Store.NextId(store.VesselLifts, l => l.ID), LotPartialID = p.ID, LotID = p.LotID, VesselSpaceID = p.VesselSpaceID,
            OrderID = lot.OrderID, JobID = store.GetShipOrder(lot.OrderID)?.JobID, Conveyance = conveyance, IsUnload = unload,
            LogSpecificationID = unload ? 0 : p.LogSpecificationID, GangShiftID = p.GangShiftID, LocationID = session.LocationId ?? 0,
            Liftnumber = store.VesselLifts.Where(l => l.LotPartialID == p.ID).Select(l => l.Liftnumber).DefaultIfEmpty(0).Max() + 1,
            Commenced = DateTime.Now,
        };
        store.VesselLifts.Add(lift);
        return lift;
    }

    /// <summary>
    /// Puts the logs on the lift: a log of the lift's lot in stock (2) becomes 3 with the lift's id;
    /// refused: unknown (2102), in no lot (102106), in another lot (102121), already loaded (102117),
    /// phyto failed (102111), another spec (10018), lift completed (100). Pushes what changed.
    /// </summary>
    static int Dispatch(Store store, ShipLift lift, List<int?> logIds, string user)
    {
        if (lift.StatusID == Completed) return ReturnCode.GENERAL_ERROR;
        int rc = ReturnCode.OK;
        var done = new List<StoredLog>();
        foreach (var id in logIds)
        {
            var log = store.Logs.FirstOrDefault(l => l.Active && l.ID == id);
            int code = log == null ? ReturnCode.LOG_NOT_FOUND
                : log.VesselLiftID == lift.ID && log.StatusID == 3 ? -1
                : log.LotID == null ? ReturnCode.LOG_NOT_ALLOCATED_TO_ORDER
                : log.LotID != lift.LotID ? ReturnCode.LOG_ALLOCATED_TO_DIFFERENT_LOT
                : log.StatusID != 2 ? ReturnCode.LOG_ALREADY_DISPATCHED
                : store.GetRow(log.RowID)?.PhytoStatus == "Failed" ? ReturnCode.LOG_FAILED_PHYTO_VALIDATION
                : lift.LogSpecificationID > 0 && log.LogSpecificationID != lift.LogSpecificationID ? ReturnCode.LOTPARTIAL_LOGSPEC_MISMATCH
                : ReturnCode.OK;
            if (code > 0 && rc == ReturnCode.OK) rc = code;
            if (code != ReturnCode.OK) continue;
            if (lift.LogSpecificationID == 0) lift.LogSpecificationID = log.LogSpecificationID;
            log.StatusID = 3;
            log.VesselLiftID = lift.ID;
            log.LocationID = lift.LocationID;
            log.ChangeUser = user;
            log.ChangeDate = DateTime.Now;
            log.ChangedUtc = DateTime.UtcNow;
            done.Add(log);
        }
        if (done.Count == 0) return rc;

        store.Hub.Push(lift.ID + "VesselLift", "logDispatched", JsonConvert.SerializeObject(done.Select(l => LoadedLog(store, lift, l)).ToList()));
        PushLift(store, lift, 0, done.Sum(l => (decimal)(l.Volume ?? 0)));
        var p = store.LotPartials.FirstOrDefault(x => x.ID == lift.LotPartialID);
        if (!lift.IsUnload && p != null)
        {
            if (p.StatusID == LotReady) p.StatusID = LotProcessing;
            PushLot(store, p, lift.LocationID);
        }
        return rc;
    }

    /// <summary>updateLift: StatusID 0 carries a JAS increment, 1 or 2 the lift's total.</summary>
    static void PushLift(Store store, ShipLift lift, int statusId, decimal jas)
    {
        var vs = store.GetVesselSpace(lift.VesselSpaceID);
        var payload = JsonConvert.SerializeObject(new VesselLiftsByOrder
        {
            ID = lift.ID, OrderID = lift.OrderID, LotID = lift.LotID, LotPartialID = lift.LotPartialID, VesselSpaceID = lift.VesselSpaceID,
            Liftnumber = lift.Liftnumber, LotNumber = store.GetShipLot(lift.LotID)?.LotNumber, Hatch = vs?.Hatch, Level = vs?.Level,
            LogSpecificationID = lift.LogSpecificationID, Conveyance = lift.Conveyance, Status = LiftStatus(lift), StatusID = statusId,
            DispatchedJAS = jas, JobID = lift.JobID, GangShiftID = lift.GangShiftID, Scanned = LogsOn(store, lift).Count(),
        });
        store.Hub.Push(lift.LocationID + "Lift", "updateLift", payload);
        store.Hub.Push("Lift", "updateLift", payload);
    }

    static void PushLot(Store store, ShipLotPartial p, int loc) =>
        store.Hub.Push(loc + "Lot", "updateLot", JsonConvert.SerializeObject(new { lotpartials = new[] { Partial(store, p) } }));

    static LotPartial Partial(Store store, ShipLotPartial p)
    {
        var lot = store.GetShipLot(p.LotID);
        var vs = store.GetVesselSpace(p.VesselSpaceID);
        var order = store.GetShipOrder(lot?.OrderID);
        return new LotPartial
        {
            ID = p.ID, LotID = p.LotID, LotNumber = lot?.LotNumber, OrderID = lot?.OrderID ?? 0, JobID = order?.JobID ?? 0, JobNumber = order?.JobNumber,
            VesselSpaceID = p.VesselSpaceID, Hatch = vs?.Hatch, Level = vs?.Level, LogSpecificationID = p.LogSpecificationID,
            LogSpecification = Store.SpecText(store.GetLogSpec(p.LogSpecificationID)), GangShiftID = p.GangShiftID, GangNumber = Gang(store, p)?.GangNumber,
            PlannedVolume = p.PlannedVolume, LogSpecTargetVolume = p.LogSpecTargetVolume, AllocatedVolume = lot?.AllocatedVolume ?? 0,
            DispatchedJAS = PartialJas(store, p), StatusID = p.StatusID, Status = ((Enums.StoSStatusLOT)p.StatusID).ToString(), Paused = p.Paused, Active = true,
        };
    }

    static List<VesselLift> LiftsOf(Store store, int lotId, int? vesselSpaceId) =>
        store.VesselLifts.Where(l => l.LotID == lotId && (vesselSpaceId == null || l.VesselSpaceID == vesselSpaceId))
            .OrderBy(l => l.Liftnumber).Select(l => Lift(store, l)).ToList();

    static VesselLift Lift(Store store, ShipLift lift)
    {
        var vs = store.GetVesselSpace(lift.VesselSpaceID);
        var p = store.LotPartials.FirstOrDefault(x => x.ID == lift.LotPartialID);
        return new VesselLift
        {
            ID = lift.ID, LotPartialID = lift.LotPartialID, LotID = lift.LotID, VesselSpaceID = lift.VesselSpaceID, OrderID = lift.OrderID,
            JobID = lift.JobID ?? 0, Liftnumber = lift.Liftnumber, LotNumber = store.GetShipLot(lift.LotID)?.LotNumber, Hatch = vs?.Hatch, Level = vs?.Level,
            Conveyance = lift.Conveyance, StatusID = lift.StatusID, Status = LiftStatus(lift), LogSpecificationID = lift.LogSpecificationID,
            LogSpecification = Store.SpecText(store.GetLogSpec(lift.LogSpecificationID)), LogSpecTargetVolume = p?.LogSpecTargetVolume ?? 0,
            DispatchedJAS = Jas(store, lift), Scanned = LogsOn(store, lift).Count(), ImageLogCount = lift.ImageLogCount, GangShiftID = lift.GangShiftID,
            Commenced = lift.Commenced, Completed = lift.Completed, LocationID = lift.LocationID,
            PhotoAvailable = store.LiftImages.Any(i => i.VesselLiftID == lift.ID) ? "Y" : "N",
        };
    }

    /// <summary>A log on the lift as GetLoadedLogs and logDispatched send it; with log null, the lift's info row.</summary>
    static GetLoadedLogs LoadedLog(Store store, ShipLift lift, StoredLog log) => new GetLoadedLogs
    {
        LogID = log?.ID, Barcode = log?.Barcode, LogSpecificationID = log?.LogSpecificationID, LogVolume = (decimal?)log?.Volume,
        AdjustedWeight = log?.Weight, StatusID = log?.StatusID, VesselLiftID = lift.ID, LotID = lift.LotID, FetchedDate = log?.ChangedUtc,
        ImageLogCount = lift.ImageLogCount, IsLogCountFromImage = false,
    };
}
