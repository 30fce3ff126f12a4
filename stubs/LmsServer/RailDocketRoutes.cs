// Part of the stand-in backend replacing the LMS REST/SignalR server: api/rail packet dockets, trains, manifests and receiving.
using LMSShared.Classes;
using LMSShared.Model;

namespace LmsServer;

public static class RailDocketRoutes
{
    const int Rail = (int)Enums.DOCKET_TRANSPORTMODE.Rail;

    public static void Map(WebApplication app, Store store)
    {
        var api = app.MapGroup("/api/rail");

        // [path] sid → the wagons of the rakes being built at the session's location, in order, with their docketed packets counted.
        api.MapGet("GetWagonsForActiveRake/{sid}", (string sid) =>
        {
            lock (store)
            {
                var loc = store.SessionLocation(sid);
                return Http.Json(BuildingRakes(store, loc).SelectMany(k => store.LoadsOf(k.ID).Select(l =>
                {
                    var dockets = store.PacketsOf(l.ID).Select(p => store.GetDocket(p.LoadLocationDocketID)).Where(d => d != null).ToList();
                    return new WagonsForActiveRake
                    {
                        ID = l.ID, WagonLoadID = l.ID, RakeID = k.ID, Sequence = l.Sequence, WagonID = l.WagonID, WagonNumber = store.GetWagon(l.WagonID)?.WagonNumber,
                        RailOperatorID = l.RailOperatorID, PrincipalID = l.PrincipalID, Principal = store.GetCompany(l.PrincipalID)?.FullName, MaxPacketForRake = l.MaxPackets,
                        PacketCountWithLogSpec = dockets.Count(d => d.LogSpecificationID > 0), PacketCountWithLogCount = dockets.Count(d => d.LogCount > 0),
                    };
                })).ToList());
            }
        });

        // [path] sid/wagonLoadId/atDestination → the wagon's packets with their load-location dockets, or at the destination its
        // packets that came empty, with their destination dockets.
        api.MapGet("GetWagonLoadPackets/{sid}/{id:int}/{atDestination:bool}", (string sid, int id, bool atDestination) =>
        {
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new List<WagonLoadPackets>());
                return Http.Json(store.PacketsOf(id).Where(p => !atDestination || p.LoadLocationDocketID == null)
                    .Select(p => PacketDocket(store, p, atDestination)).ToList());
            }
        });

        // [body] {SessionId, DocketNumber, LoggingCrew, PacketID, PacketLogSpecificationID, logcount, ForestOwnerID, locationId, DocketID,
        // FellDate, IsDelivery, AvgPieceSize} → {rc, WagonDocket}: creates or updates the packet's load-location docket (on a rake being
        // built at the location) or its destination docket (an empty packet of a rake on a train to the location). 103 unknown packet
        // or not here, 111 the rake is manifested, 2600 unknown spec, 100 no number, 104109 a forest owner not of the principal,
        // 2001 the number is taken at the location for the principal.
        api.MapPost("AddUpdateWagonDocket", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                IResult Answer(int rc, WagonLoadPackets docket = null) => Http.Json(new { rc, WagonDocket = docket });
                var loc = store.SessionLocation(b.Get<string>("SessionId"));
                if (loc == null) return Answer(ReturnCode.SQL_INVALID_SESSION);
                var packet = store.GetPacket(b.Get<int?>("PacketID"));
                var rake = store.GetRake(store.GetWagonLoad(packet?.WagonLoadID)?.RakeID);
                var delivery = b.Get<bool>("IsDelivery");
                if (rake == null || (delivery ? !store.RakesBoundFor(loc).Contains(rake) || packet.LoadLocationDocketID != null : rake.LocationID != loc))
                    return Answer(ReturnCode.GENERAL_INVALID_ID);
                if (!delivery && rake.TrainID != null) return Answer(ReturnCode.GENERAL_NOT_AUTHORIZED);
                var spec = store.GetLogSpec(b.Get<int?>("PacketLogSpecificationID"));
                if (spec == null) return Answer(ReturnCode.LOGSPECIFICATION_INVALID_ID);
                var number = b.Get<string>("DocketNumber")?.Trim().ToUpperInvariant();
                if (string.IsNullOrEmpty(number)) return Answer(ReturnCode.GENERAL_ERROR);
                var fmo = b.Get<int?>("ForestOwnerID");
                if (fmo != null && !Store.Ids(store.GetCompany(spec.PrincipalID)?.fmos).Contains(fmo.Value)) return Answer(ReturnCode.WRONG_PRINCIPAL_FMO);
                var id = delivery ? packet.DestinationLocationDocketID : packet.LoadLocationDocketID;
                var given = b.Get<int?>("DocketID");
                if (given > 0 && given != id) return Answer(ReturnCode.GENERAL_INVALID_ID);
                var d = store.GetDocket(id);
                if (store.Dockets.Any(x => x != d && x.LocationID == loc && x.PrincipalID == spec.PrincipalID && x.IsDelivery == delivery
                        && string.Equals(x.DocketNumber, number, StringComparison.OrdinalIgnoreCase)))
                    return Answer(ReturnCode.DELIVERYDOCKET_DUPLICATE);
                if (d == null)
                {
                    d = new Docketsummary
                    {
                        ID = Store.NextId(store.Dockets, x => x.ID), LocationID = loc.Value, IsDelivery = delivery, TransportModeId = Rail,
                        StatusID = (int)Enums.DOCKET_STATUS.Ready, InTransit = false, CreateDate = DateTime.Now, ScaleRate = 1,
                    };
                    d.OpID = Store.OpId(d.ID);
                    store.Dockets.Add(d);
                    if (delivery) packet.DestinationLocationDocketID = d.ID; else packet.LoadLocationDocketID = d.ID;
                }
                d.DocketNumber = number;
                d.PrincipalID = spec.PrincipalID;
                d.LogSpecificationID = spec.ID;
                d.LogCount = b.Get<int>("logcount");
                d.LoggingCrew = b.Get<string>("LoggingCrew");
                d.ForestOwnerID = fmo;
                d.FellDate = b.Get<DateTime?>("FellDate");
                d.AvgPieceSize = b.Get<float?>("AvgPieceSize");
                if (!delivery) packet.LogSpecificationID = spec.ID;
                var answer = PacketDocket(store, packet, delivery);
                answer.ID = d.ID;
                return Answer(ReturnCode.OK, answer);
            }
        });

        // [q-raw] {sessionId, locationId} → the wagons of the rakes being built at the location with their packets, each with its
        // out-docket's spec and the logs loaded on it.
        api.MapGet("GetWagonsAtDepot", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var session = store.GetSession(q.Get<string>("sessionId"));
                if (session == null) return Http.Json(new List<WagonAtDepot>());
                return Http.Json(BuildingRakes(store, q.Get<int?>("locationId") ?? session.LocationId).SelectMany(k => store.LoadsOf(k.ID).Select(l => new WagonAtDepot
                {
                    ID = l.ID, WagonLoadID = l.ID, RakeID = k.ID, Sequence = l.Sequence, WagonID = l.WagonID, WagonNumber = store.GetWagon(l.WagonID)?.WagonNumber,
                    PrincipalID = l.PrincipalID,
                    Packets = store.PacketsOf(l.ID).Select(p =>
                    {
                        var spec = store.GetLogSpec(store.GetDocket(p.LoadLocationDocketID)?.LogSpecificationID ?? p.LogSpecificationID);
                        return new PacketAtDepot
                        {
                            ID = p.ID, PacketNumber = p.PacketNumber, LoadLocationDocketID = p.LoadLocationDocketID, LogSpecificationID = spec?.ID,
                            LogSpec = Store.SpecText(spec), Scanned = store.LoadedLogs(p.LoadLocationDocketID).Count(),
                            PacketColor = p.LoadLocationDocketID == null ? "#FFFFFFFF" : "#FF90EE90",
                        };
                    }).ToList(),
                })).ToList());
            }
        });

        // [q-raw] {sessionId, locationId} → one row per empty packet of the rakes on a train to the location.
        api.MapGet("GetDispatchedRakeEmptyPackets", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var session = store.GetSession(q.Get<string>("sessionId"));
                if (session == null) return Http.Json(new List<DispatchedRakeEmptyPackets>());
                return Http.Json(store.RakesBoundFor(q.Get<int?>("locationId") ?? session.LocationId).SelectMany(k => store.LoadsOf(k.ID)
                    .SelectMany(l => store.PacketsOf(l.ID).Where(p => p.LoadLocationDocketID == null).Select(p => new DispatchedRakeEmptyPackets
                    {
                        TrainID = k.TrainID, RakeID = k.ID, WagonLoadID = l.ID, PacketID = p.ID, LoadLocationID = k.LocationID,
                        DestinationLocationID = k.DestinationLocationID, Train = store.GetTrain(k.TrainID)?.ShortName, RakeName = k.RakeName,
                        WagonNumber = store.GetWagon(l.WagonID)?.WagonNumber, PacketNumber = p.PacketNumber, LoadLocationDocketID = p.LoadLocationDocketID,
                        DestinationLocationDocketID = p.DestinationLocationDocketID, LogSpecificationID = store.GetDocket(p.DestinationLocationDocketID)?.LogSpecificationID,
                    }))).ToList());
            }
        });

        // [q-raw] {sessionId, locationId, active, closed} → the open trains leaving the location, then those bringing rakes to it (InBound).
        api.MapGet("GetTrains", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var session = store.GetSession(q.Get<string>("sessionId"));
                if (session == null) return Http.Json(new List<TrainResult>());
                var loc = q.Get<int?>("locationId") ?? session.LocationId;
                var inbound = store.RakesBoundFor(loc).Select(k => k.TrainID).ToHashSet();
                return Http.Json(store.Trains.Where(t => t.Active && !t.Closed && t.LocationID == loc)
                    .Concat(store.Trains.Where(t => inbound.Contains(t.ID) && t.LocationID != loc))
                    .Select(t => new TrainResult
                    {
                        ID = t.ID, ShortName = t.ShortName, EmailsDataTransfer = t.EmailsDataTransfer, RailOperatorID = t.RailOperatorID,
                        RailOperator = store.GetCompany(t.RailOperatorID)?.FullName, InBound = t.LocationID != loc,
                    }).ToList());
            }
        });

        // [body] {sessionId, emailTo, _rake, trainid, LocationID, afterscaled} → bare int. Dispatch: the rake goes on the train (it leaves
        // the rakes being built; its packets' out-dockets and their logs are dispatched to the rake's destination); 111 already on a
        // train, 104104 no destination or no loaded packet. At the destination (afterscaled): the train's rakes bound here are
        // collected (their journey is over); 111 nothing to collect. 103 unknown train or rake, or not at this location.
        api.MapPost("ManifestTrain", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("sessionId"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var loc = b.Get<int?>("LocationID") ?? session.LocationId ?? 0;
                var train = store.GetTrain(b.Get<int?>("trainid"));
                if (train == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                var manifest = new RailManifest
                {
                    ID = Store.NextId(store.Manifests, m => m.ID), TrainID = train.ID, LocationID = loc, EmailTo = b.Get<string>("emailTo"), Date = DateTime.Now,
                };
                if (b.Get<bool>("afterscaled"))
                {
                    var arriving = store.RakesBoundFor(loc).Where(k => k.TrainID == train.ID).ToList();
                    if (arriving.Count == 0) return Http.Json(ReturnCode.GENERAL_NOT_AUTHORIZED);
                    foreach (var k in arriving) k.Active = false;
                    manifest.AtDestination = true;
                    store.Manifests.Add(manifest);
                    return Http.Json(ReturnCode.OK);
                }
                var rake = store.GetRake(b.Get<Newtonsoft.Json.Linq.JObject>("_rake")?.Get<int?>("ID"));
                if (rake == null || rake.LocationID != loc || train.LocationID != loc) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (rake.TrainID != null || !rake.Active) return Http.Json(ReturnCode.GENERAL_NOT_AUTHORIZED);
                var loaded = store.LoadsOf(rake.ID).SelectMany(l => store.PacketsOf(l.ID)).Select(p => store.GetDocket(p.LoadLocationDocketID)).Where(d => d != null).ToList();
                if (rake.DestinationLocationID == null || loaded.Count == 0) return Http.Json(ReturnCode.NO_MANIFEST_DESTINATION);
                rake.TrainID = train.ID;
                rake.Manifested = true;
                foreach (var d in loaded)
                {
                    d.StatusID = (int)Enums.DOCKET_STATUS.Dispatched;
                    d.DestinationID = rake.DestinationLocationID;
                    d.MarshallerId = rake.RecipientMarshallerID;
                    d.InTransit = true;
                    d.CompleteDate ??= DateTime.Now;
                    foreach (var l in store.LoadedLogs(d.ID)) { l.StatusID = 3; l.ChangedUtc = DateTime.UtcNow; }
                }
                manifest.RakeID = rake.ID;
                store.Manifests.Add(manifest);
                return Http.Json(ReturnCode.OK);
            }
        });

        // [path] sid/loc/text/isDocket → the rail docket arriving at the location with that docket number (isDocket) or manifest
        // number (its OpID): a packet's out-docket dispatched here or a destination docket given here. It is received (no longer
        // in transit). Not found: an empty docket (ID -1).
        api.MapGet("GetDeliveryDocketSummaryMobile/{sid}/{loc:int}/{text}/{isDocket:bool}", (string sid, int loc, string text, bool isDocket) =>
        {
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new Docketsummary());
                var d = store.Dockets.FirstOrDefault(x => x.TransportModeId == Rail
                    && (x.IsDelivery ? x.LocationID == loc : x.DestinationID == loc && x.StatusID == (int)Enums.DOCKET_STATUS.Dispatched)
                    && string.Equals(isDocket ? x.DocketNumber : x.OpID, text.Trim(), StringComparison.OrdinalIgnoreCase));
                if (d == null) return Http.Json(new Docketsummary());
                d.InTransit = false;
                d.ReceiveDate = DateTime.Now;
                var answer = store.Project(d);
                var load = store.GetWagonLoad(store.PacketOfDocket(d.ID)?.WagonLoadID);
                answer.RowName ??= store.GetLocation(loc)?.FullName;
                answer.Carrier ??= store.GetCompany(load?.RailOperatorID)?.FullName;
                answer.Truck ??= store.GetWagon(load?.WagonID)?.WagonNumber;
                return Http.Json(answer);
            }
        });
    }

    /// <summary>The rakes being built at a location (active, not yet on a train), in their order.</summary>
    static IEnumerable<RailRake> BuildingRakes(Store store, int? loc) =>
        store.Rakes.Where(k => k.LocationID == loc && k.Active && k.TrainID == null).OrderBy(k => k.Sequence).ThenBy(k => k.ID);

    /// <summary>A packet with its load-location docket, or at the destination with its destination docket.</summary>
    static WagonLoadPackets PacketDocket(Store store, RailPacket p, bool atDestination)
    {
        var load = store.GetWagonLoad(p.WagonLoadID);
        var wagon = store.GetWagon(load?.WagonID);
        var d = store.GetDocket(atDestination ? p.DestinationLocationDocketID : p.LoadLocationDocketID);
        var spec = store.GetLogSpec(d?.LogSpecificationID ?? (atDestination ? null : p.LogSpecificationID));
        return new WagonLoadPackets
        {
            ID = p.ID, FullName = p.PacketNumber, LoadLocationDocketID = p.LoadLocationDocketID, DestinationLocationDocketID = p.DestinationLocationDocketID,
            WagonLoadID = p.WagonLoadID, LogCount = d?.LogCount ?? 0, DocketNumber = d?.DocketNumber, FellDate = d?.FellDate, LogSpec = Store.SpecText(spec),
            LogSpecificationID = spec?.ID, PrincipalID = spec?.PrincipalID ?? load?.PrincipalID, ForestOwnerID = d?.ForestOwnerID, LoggingCrew = d?.LoggingCrew,
            AvgPieceSize = d?.AvgPieceSize, OpID = d?.OpID, WagonNumber = wagon?.WagonNumber, MaxGrossWeight = wagon?.MaxGrossWeight, TareWeight = wagon?.TareWeight,
            Sequence = int.TryParse(p.PacketNumber, out var n) ? n : 0,
        };
    }
}
