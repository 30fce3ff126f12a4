// Part of the stand-in backend replacing the LMS REST/SignalR server: api/rail (rakes, wagons, packets) and the company lists they use.
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;

namespace LmsServer;

public static class RailRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        // [path-enc] sid/loc/companyTypeId → the companies of that type enabled at the location.
        app.MapGet("/api/company/GetLocationEnabledCompany/{**rest}", (HttpRequest r) =>
        {
            var p = Http.PathEnc(r);
            lock (store)
            {
                if (p.Length < 3 || store.GetSession(p[0]) == null || !int.TryParse(p[1], out var loc) || !int.TryParse(p[2], out var type))
                    return Http.Json(new List<DatabaseEntity>());
                return Http.Json(store.Companies.Where(c => c.CompanyTypeID == type && Store.Ids(c.LocationIDs).Contains(loc))
                    .Select(c => new DatabaseEntity { ID = c.ID, ShortName = c.ShortName, FullName = c.FullName }).ToList());
            }
        });

        // [q-raw] {sessionid, principalid, locationid, companytypeid} → the principal's forest owners (fmos) enabled at the location.
        app.MapGet("/api/company/GetPrincipalCompanies", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var principal = store.GetCompany(q.Get<int?>("principalid"));
                if (store.GetSession(q.Get<string>("sessionid")) == null || principal == null) return Http.Json(new List<DatabaseEntity>());
                var loc = q.Get<int?>("locationid");
                return Http.Json(Store.Ids(principal.fmos).Select(id => store.GetCompany(id))
                    .Where(c => c != null && (loc == null || Store.Ids(c.LocationIDs).Contains(loc.Value)))
                    .Select(c => new DatabaseEntity { ID = c.ID, ShortName = c.ShortName, FullName = c.FullName }).ToList());
            }
        });

        var api = app.MapGroup("/api/rail");

        // [path] sid/loc → the rakes being built at the location, with their counts.
        api.MapGet("GetRakes/{sid}/{loc}", (string sid, int loc) =>
        {
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(new List<RakeResult>());
                return Http.Json(store.Rakes.Where(k => k.LocationID == loc && k.Active && k.TrainID == null)
                    .OrderBy(k => k.Sequence).ThenBy(k => k.ID).Select(k => RakeAnswer(store, k)).ToList());
            }
        });

        // [q-raw] {sessionId, railoperatorid} → the operator's wagons that no active rake holds.
        api.MapGet("GetFreeWagons", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<WagonsResult>());
                var op = q.Get<int>("railoperatorid");
                return Http.Json(store.Wagons.Where(w => w.RailOperatorID == op && !store.WagonInUse(w.ID)).Select(w => WagonAnswer(store, w)).ToList());
            }
        });

        // [q-raw] {sessionId, rakeids: [int]} → the wagons on those rakes, in order.
        api.MapGet("GetRakeWagons", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("sessionId")) == null) return Http.Json(new List<RakeWagons>());
                var ids = q.Get<int[]>("rakeids") ?? Array.Empty<int>();
                return Http.Json(ids.Select(id => store.GetRake(id)).Where(k => k != null)
                    .SelectMany(k => store.LoadsOf(k.ID).Select(l => new RakeWagons
                    {
                        WagonLoadID = l.ID, RakeID = k.ID, WagonOrder = l.Sequence, RakeOrder = k.Sequence, WagonID = l.WagonID,
                        WagonNumber = store.GetWagon(l.WagonID)?.WagonNumber, RailOperatorID = l.RailOperatorID, MaxPackets = l.MaxPackets,
                        PacketsLoaded = store.PacketsOf(l.ID).Count(p => p.LoadLocationDocketID != null),
                        PrincipalID = l.PrincipalID, DestinationLocationID = l.DestinationLocationID, RecipientMarshallerID = l.RecipientMarshallerID,
                    })).ToList());
            }
        });

        // [q-raw] {SessionID, WagonLoadID} → {WagonLoadedlst: its loaded packets, WagonAvailablelst: the empty packets of the rakes at its location}.
        api.MapGet("GetWagonLoadedAndAvailablePacket", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var load = store.GetWagonLoad(q.Get<int?>("WagonLoadID"));
                var rake = store.GetRake(load?.RakeID);
                if (store.GetSession(q.Get<string>("SessionID")) == null || rake == null)
                    return Http.Json(new JObject { ["WagonLoadedlst"] = new JArray(), ["WagonAvailablelst"] = new JArray() });
                var loaded = store.PacketsOf(load.ID).Where(p => p.LoadLocationDocketID != null).Select(p => PacketAnswer(store, p));
                var empty = store.Rakes.Where(k => k.LocationID == rake.LocationID && k.Active && k.TrainID == null).OrderBy(k => k.Sequence).ThenBy(k => k.ID)
                    .SelectMany(k => store.LoadsOf(k.ID)).SelectMany(l => store.PacketsOf(l.ID))
                    .Where(p => p.LoadLocationDocketID == null).Select(p => PacketAnswer(store, p));
                return Http.Json(new { WagonLoadedlst = loaded.ToList(), WagonAvailablelst = empty.ToList() });
            }
        });

        // [body] {SessionID, LocationId, recipientmarshallerid} → the new rake.
        api.MapPost("AddRake", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("SessionID"));
                var loc = store.GetLocation(b.Get<int?>("LocationId") ?? session?.LocationId);
                if (session == null || loc == null) return Http.Json(new RakeResult());
                var id = Store.NextId(store.Rakes, k => k.ID);
                var marshaller = b.Get<int?>("recipientmarshallerid");
                var rake = new RailRake
                {
                    ID = id, RakeName = $"{loc.ShortName}-{id}", LocationID = loc.ID ?? 0,
                    Sequence = store.Rakes.Where(k => k.LocationID == loc.ID).Select(k => k.Sequence).DefaultIfEmpty(0).Max() + 1,
                    RecipientMarshallerID = marshaller > 0 ? marshaller : null,
                };
                store.Rakes.Add(rake);
                return Http.Json(RakeAnswer(store, rake));
            }
        });

        // [body] {SessionID, DestinationLocationid, principalid, rakeId, recipientmarshallerid} → 0; the rake and all its wagons take
        // the values given (a null leaves one as it is). 103 unknown rake or a destination without a rail route from the rake's location.
        api.MapPost("SetRakeWagonDestinationPrincipal", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionID")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var rake = store.GetRake(b.Get<int?>("rakeId"));
                var dest = b.Get<int?>("DestinationLocationid");
                var principal = b.Get<int?>("principalid");
                var marshaller = b.Get<int?>("recipientmarshallerid");
                if (rake == null || (dest != null && !store.DispatchRoutes.Any(d => d.Rail && d.LocationID == rake.LocationID && d.DispatchLocationID == dest)))
                    return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                rake.DestinationLocationID = dest ?? rake.DestinationLocationID;
                rake.PrincipalID = principal ?? rake.PrincipalID;
                rake.RecipientMarshallerID = marshaller ?? rake.RecipientMarshallerID;
                foreach (var l in store.LoadsOf(rake.ID))
                {
                    l.DestinationLocationID = dest ?? l.DestinationLocationID;
                    l.PrincipalID = principal ?? l.PrincipalID;
                    l.RecipientMarshallerID = marshaller ?? l.RecipientMarshallerID;
                }
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionID, Principalid, DestinationLocationid, RakeId, LocationId, RailOperatorId, WagonID, MaxNoOfPackets, active}
        // → {rslt, WagonLoadID, FreeWagons}: the wagon joins the rake last with MaxNoOfPackets empty packets. 104102 the wagon is on
        // an active rake already (FreeWagons then lists the operator's wagons that are not free); 103 unknown rake or wagon, or no packets.
        api.MapPost("AddWagonToRake", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                JObject Answer(int rc, int? load = null, List<WagonsResult> busy = null) =>
                    new JObject { ["rslt"] = rc, ["WagonLoadID"] = load, ["FreeWagons"] = JArray.FromObject(busy ?? new List<WagonsResult>()) };
                if (store.GetSession(b.Get<string>("SessionID")) == null) return Http.Json(Answer(ReturnCode.SQL_INVALID_SESSION));
                var rake = store.GetRake(b.Get<int?>("RakeId"));
                var wagon = store.GetWagon(b.Get<int?>("WagonID"));
                var max = b.Get<int>("MaxNoOfPackets");
                if (rake == null || wagon == null || max < 1) return Http.Json(Answer(ReturnCode.GENERAL_INVALID_ID));
                if (store.WagonInUse(wagon.ID))
                    return Http.Json(Answer(ReturnCode.WAGON_NUMBER_IN_USE, null, store.Wagons
                        .Where(w => w.RailOperatorID == wagon.RailOperatorID && store.WagonInUse(w.ID)).Select(w => WagonAnswer(store, w)).ToList()));
                var load = new WagonLoad
                {
                    ID = Store.NextId(store.WagonLoads, l => l.ID), RakeID = rake.ID, WagonID = wagon.ID,
                    Sequence = store.LoadsOf(rake.ID).Select(l => l.Sequence).DefaultIfEmpty(0).Max() + 1,
                    MaxPackets = max, PrincipalID = b.Get<int?>("Principalid"), DestinationLocationID = b.Get<int?>("DestinationLocationid"),
                    RecipientMarshallerID = rake.RecipientMarshallerID, LoadLocationID = b.Get<int?>("LocationId") ?? rake.LocationID,
                    RailOperatorID = b.Get<int?>("RailOperatorId") ?? wagon.RailOperatorID,
                };
                store.WagonLoads.Add(load);
                store.AddPackets(load, max);
                if (rake.RailOperatorID == 0) rake.RailOperatorID = load.RailOperatorID;
                return Http.Json(Answer(ReturnCode.OK, load.ID));
            }
        });

        // [body] {SessionId, wagonloadid, principalid, destinationlocationid, rakeId, maxpackets} → 0: the wagon moves to the end of
        // that rake (a rake without principal or destination takes the given ones) and gets maxpackets packets.
        // 103 unknown wagon load or rake, or no packets; 104103 fewer packets than are loaded.
        api.MapPost("MovewagonToRake", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var load = store.GetWagonLoad(b.Get<int?>("wagonloadid"));
                var rake = store.GetRake(b.Get<int?>("rakeId"));
                var max = b.Get<int>("maxpackets");
                if (load == null || rake == null || max < 1) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                var packets = store.PacketsOf(load.ID);
                var empty = packets.Where(p => p.LoadLocationDocketID == null).ToList();
                if (packets.Count - empty.Count > max) return Http.Json(ReturnCode.WAGON_LOAD_LOADED);
                // Fewer packets: the empty ones go, last first.
                foreach (var p in empty.AsEnumerable().Reverse().Take(Math.Max(0, packets.Count - max))) store.Packets.Remove(p);
                load.MaxPackets = max;
                store.AddPackets(load, max);
                if (load.RakeID != rake.ID)
                {
                    load.RakeID = rake.ID;
                    load.Sequence = store.LoadsOf(rake.ID).Where(l => l != load).Select(l => l.Sequence).DefaultIfEmpty(0).Max() + 1;
                    rake.PrincipalID ??= b.Get<int?>("principalid");
                    rake.DestinationLocationID ??= b.Get<int?>("destinationlocationid");
                    if (rake.RailOperatorID == 0) rake.RailOperatorID = load.RailOperatorID;
                    load.PrincipalID = rake.PrincipalID ?? load.PrincipalID;
                    load.DestinationLocationID = rake.DestinationLocationID ?? load.DestinationLocationID;
                    load.RecipientMarshallerID = rake.RecipientMarshallerID ?? load.RecipientMarshallerID;
                }
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionId, wagonloadid} → 0: the wagon leaves its rake with its packets (and is free again).
        // 103 unknown wagon load; 104103 a packet is loaded.
        api.MapPost("DeleteWagonLoad", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var load = store.GetWagonLoad(b.Get<int?>("wagonloadid"));
                if (load == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (store.PacketsOf(load.ID).Any(p => p.LoadLocationDocketID != null)) return Http.Json(ReturnCode.WAGON_LOAD_LOADED);
                store.Packets.RemoveAll(p => p.WagonLoadID == load.ID);
                store.WagonLoads.Remove(load);
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionID, LocationId, IDs: csv of wagon load ids in their new order} → 0; each takes its place as Sequence.
        api.MapPost("ReorderWagonOrRake", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionID")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                int n = 0;
                foreach (var id in Store.Ids(b.Get<string>("IDs")))
                    if (store.GetWagonLoad(id) is WagonLoad l) l.Sequence = ++n;
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionId, currentpacketid, targetpacketid, docketid, LocationId} → 0: the packet's docket (with the logs on it)
        // and spec move to the empty target packet. 103 unknown packet or another docket; 104103 the target is loaded.
        api.MapPost("MovePacketLoad", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(b.Get<string>("SessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var from = store.GetPacket(b.Get<int?>("currentpacketid"));
                var to = store.GetPacket(b.Get<int?>("targetpacketid"));
                var docket = b.Get<int?>("docketid");
                if (from == null || to == null || from == to || from.LoadLocationDocketID == null || (docket != null && docket != from.LoadLocationDocketID))
                    return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (to.LoadLocationDocketID != null) return Http.Json(ReturnCode.WAGON_LOAD_LOADED);
                (to.LoadLocationDocketID, to.LogSpecificationID) = (from.LoadLocationDocketID, from.LogSpecificationID);
                (from.LoadLocationDocketID, from.LogSpecificationID) = (null, null);
                return Http.Json(ReturnCode.OK);
            }
        });
    }

    /// <summary>A rake with its counts, derived from its wagon loads and packets.</summary>
    static RakeResult RakeAnswer(Store store, RailRake k)
    {
        var loads = store.LoadsOf(k.ID);
        var packets = loads.SelectMany(l => store.PacketsOf(l.ID)).ToList();
        return new RakeResult
        {
            ID = k.ID, RakeName = k.RakeName, TrainID = k.TrainID, Sequence = k.Sequence,
            RakeWagonCount = loads.Count,
            LoadedPackets = packets.Count(p => p.LoadLocationDocketID != null),
            EmptyWagons = loads.Count(l => store.PacketsOf(l.ID).All(p => p.LoadLocationDocketID == null)),
            UnscaledDockets = packets.Count(p => p.LoadLocationDocketID != null && store.GetDocket(p.LoadLocationDocketID)?.StatusID != DocketStatusComplete),
            WagonsWithDestination = loads.Count(l => l.DestinationLocationID != null),
            RecipientMarshallerID = k.RecipientMarshallerID, PrincipalID = k.PrincipalID, DestinationLocationID = k.DestinationLocationID,
            RailOperatorID = k.RailOperatorID,
        };
    }

    const int DocketStatusComplete = 6;

    static WagonsResult WagonAnswer(Store store, RailWagon w) => new WagonsResult
    {
        ID = w.ID, WagonNumber = w.WagonNumber, RailOperatorID = w.RailOperatorID, MaxPackets = w.MaxPackets,
        MaxGrossWeight = w.MaxGrossWeight, TareWeight = w.TareWeight, RailOperator = store.GetCompany(w.RailOperatorID)?.FullName,
    };

    static WagonPacket PacketAnswer(Store store, RailPacket p)
    {
        var load = store.GetWagonLoad(p.WagonLoadID);
        return new WagonPacket
        {
            PacketID = p.ID, PacketNumber = p.PacketNumber, WagonLoadID = p.WagonLoadID, WagonNumber = store.GetWagon(load?.WagonID)?.WagonNumber,
            LoadLocationDocketID = p.LoadLocationDocketID, DocketNumber = store.GetDocket(p.LoadLocationDocketID)?.DocketNumber,
        };
    }
}
