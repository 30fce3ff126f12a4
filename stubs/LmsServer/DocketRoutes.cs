// Part of the stand-in backend replacing the LMS REST/SignalR server: the docket routes (inbound truck and row dockets,
// ticket allocation, photos, regrade, QR dockets, outbound depot dockets) and the reads their screens share with other areas.
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;

namespace LmsServer;

public static class DocketRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        // Dockets seeded as Processing or Complete without a scale date were scaled the day the server starts.
        foreach (var d in store.Dockets.Where(d => d.StatusID is 5 or 6 && d.ScaleDate == null))
        {
            d.ScaleDate = DateTime.Now;
            foreach (var l in store.DocketLogs(d.ID).Where(l => l.StatusID == 2)) l.ScaleDate = DateTime.Now;
        }

        var docket = app.MapGroup("/api/docket");

        // [q-enc] {SessionID, locationID}: the inbound dockets at the location not yet complete, with their photo state.
        docket.MapGet("GetDocketImageCapture", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionID"));
                return Http.Json(store.Dockets.Where(d => d.LocationID == loc && d.IsDelivery && d.StatusID < 6).OrderBy(d => d.DocketNumber)
                    .Select(store.Project).Select(d => new DocketImageCapture
                    {
                        id = d.ID ?? 0, Status = d.Status, DocketNumber = d.DocketNumber, LogCount = d.LogCount, PhotoAvailable = d.PhotoAvailable,
                        BackColor = d.PhotoAvailable == "/Assets/NoCamera.png" ? "#FFFFFF" : "#90EE90",
                    }).ToList());
            }
        });

        // [q-enc] {SessionID, docketID}: the docket's facts and one entry per photo (packet number and JPEG).
        docket.MapGet("GetDocketImagesThumbNails", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            lock (store)
            {
                var stored = store.GetDocket(q.Get<int?>("docketID"));
                if (store.SessionLocation(q.Get<string>("SessionID")) == null || stored == null) return Http.Json(new DocketInfoWithLogRanges());
                var d = store.Project(stored);
                return Http.Json(new DocketInfoWithLogRanges
                {
                    ID = d.ID ?? 0, DocketNumber = d.DocketNumber, StatusID = d.StatusID, Status = d.Status, LogCount = d.LogCount, Principal = d.Principal,
                    ForestOwner = d.ForestOwner, Carrier = d.Carrier, Truck = d.Truck, LogSpecification = d.LogSpecification, YardName = d.YardName,
                    RowName = d.RowName, UOM = d.UOM, NetWeight = d.NetWeight, ScaleRate = d.ScaleRate, FellDate = d.FellDate?.ToString("yyyy-MM-dd"),
                    TransportModeId = d.TransportModeId, BarcodeRanges = new List<BarcodeRange>(),
                    DocketPackets = store.ItemImages.Where(i => i.ItemType == 1 && i.ItemID == d.ID && i.Active == true).OrderBy(i => i.PacketNumber)
                        .Select(i => new DocketPacket { PacketNumber = i.PacketNumber ?? 1, Photo = i.Photo }).ToList(),
                });
            }
        });

        // [q-enc] {SessionID, locationID}: the open dockets at the location (inbound until complete, outbound until dispatched).
        docket.MapGet("GetDockets", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionID"));
                return Http.Json(store.Dockets.Where(d => d.LocationID == loc && d.InTransit != true && d.StatusID < (d.IsDelivery ? 6 : 7))
                    .Select(store.Project).ToList());
            }
        });

        // [path] sid/docketId: the docket with its ticketed count, for editing.
        docket.MapGet("GetDocketMobileAllocation/{sid}/{id:int}", (string sid, int id) =>
        {
            lock (store)
            {
                var d = store.GetDocket(id);
                return Http.Json(store.GetSession(sid) == null || d == null ? new Docketsummary() : store.Project(d));
            }
        });

        // [q-enc] {SessionID, locationID, Scannedbarcode | ScanTypeDocket}: the inbound docket of a log at the location, or by docket number.
        docket.MapGet("GetDeliveryDocketSummaryMobile", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionID"));
                var barcode = q.Get<string>("Scannedbarcode");
                var number = q.Get<string>("ScanTypeDocket");
                Docketsummary d = null;
                if (!string.IsNullOrWhiteSpace(barcode)) d = store.GetDocket(store.GetLogAt(loc, barcode.Trim())?.DocketID);
                else if (!string.IsNullOrWhiteSpace(number))
                    d = store.Dockets.FirstOrDefault(x => x.LocationID == loc && x.IsDelivery && string.Equals(x.DocketNumber, number.Trim(), StringComparison.OrdinalIgnoreCase));
                return Http.Json(d == null || d.LocationID != loc ? new Docketsummary() : store.Project(d));
            }
        });

        // [path] sid/docketId: the rows holding the docket's logs (its own row when it has none).
        docket.MapGet("GetRowsByDocket/{sid}/{id:int}", (string sid, int id) =>
        {
            lock (store)
            {
                var d = store.GetDocket(id);
                if (store.GetSession(sid) == null || d == null) return Http.Json(new List<Row>());
                var rowIds = store.DocketLogs(id).Select(l => l.RowID).Where(x => x > 0).Distinct().DefaultIfEmpty(d.RowID);
                return Http.Json(rowIds.Select(store.GetRow).Where(x => x != null).ToList());
            }
        });

        // [body] {sessionId, doc, packetid}: a new inbound (Ready) or outbound docket → {rc, id, opid}; 2001 when its number exists.
        docket.MapPost("AddDocket", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var doc = b.Get<JObject>("doc")?.ToObject<Docketsummary>();
            lock (store)
            {
                var loc = store.SessionLocation(b.Get<string>("sessionId"));
                if (loc == null) return Http.Json(new JObject { ["rc"] = ReturnCode.SQL_INVALID_SESSION });
                int rc = CheckDocket(store, doc, loc);
                if (rc != ReturnCode.OK) return Http.Json(new JObject { ["rc"] = rc });
                doc.ID = Store.NextId(store.Dockets, d => d.ID);
                doc.LocationID = loc.Value;
                doc.OpID = Store.OpId(doc.ID);
                doc.StatusID = (int)Enums.DOCKET_STATUS.Ready;
                doc.YardID = store.GetRow(doc.RowID)?.YardID;
                doc.CreateDate = DateTime.Now;
                doc.ChangeUser = store.GetSession(b.Get<string>("sessionId")).UserName;
                store.Dockets.Add(doc);
                return Http.Json(new JObject { ["rc"] = ReturnCode.OK, ["id"] = doc.ID, ["opid"] = doc.OpID });
            }
        });

        // [body] {sessionId, docket, recordhistory}: changes the header fields sent (null = unchanged) → bare int.
        docket.MapPost("UpdateDocket", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var doc = b.Get<JObject>("docket")?.ToObject<Docketsummary>();
            lock (store)
            {
                var loc = store.SessionLocation(b.Get<string>("sessionId"));
                if (loc == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var d = store.GetDocket(doc?.ID);
                if (d == null || d.LocationID != loc) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (doc.LogSpecificationID > 0 && store.GetLogSpec(doc.LogSpecificationID) == null) return Http.Json(ReturnCode.LOGSPECIFICATION_INVALID_ID);
                var number = string.IsNullOrWhiteSpace(doc.DocketNumber) ? d.DocketNumber : doc.DocketNumber;
                var principal = doc.PrincipalID > 0 ? doc.PrincipalID : d.PrincipalID;
                if (store.Dockets.Any(x => x != d && x.LocationID == d.LocationID && x.PrincipalID == principal && x.IsDelivery == d.IsDelivery
                        && string.Equals(x.DocketNumber, number, StringComparison.OrdinalIgnoreCase)))
                    return Http.Json(ReturnCode.DELIVERYDOCKET_DUPLICATE);
                d.DocketNumber = number;
                d.PrincipalID = principal;
                if (doc.LogSpecificationID > 0) d.LogSpecificationID = doc.LogSpecificationID;
                if (doc.RowID > 0) { d.RowID = doc.RowID; d.YardID = store.GetRow(doc.RowID)?.YardID; }
                if (!d.IsDelivery)
                {
                    d.Truck = doc.Truck; d.Trailer = doc.Trailer;
                    if (doc.CarrierID > 0) d.CarrierID = doc.CarrierID;
                    if (doc.LogCount > 0) d.LogCount = doc.LogCount;
                }
                d.ChangeDate = DateTime.Now;
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {sessionId, docketId, logcount, scalerate, lstbarcode, newLogScanned, pseudologstoadd …}: tickets onto (new logs, status 1)
        // or off a docket, pseudo logs added or taken, the docket's count and rate set → bare int (2103 ticket in use, 2101 log not unscaled).
        docket.MapPost("MobileAllocationDeallocation", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var start = DateTime.UtcNow;
            lock (store)
            {
                var loc = store.SessionLocation(b.Get<string>("sessionId"));
                if (loc == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var d = store.GetDocket(b.Get<int?>("docketId"));
                if (d == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                var barcodes = (b.Get<List<string>>("lstbarcode") ?? new()).Select(x => x.Trim().ToUpperInvariant()).ToList();
                bool allocate = b.Get<bool?>("newLogScanned") ?? true;
                var mine = store.DocketLogs(d.ID).ToList();
                if (allocate)
                {
                    if (barcodes.Distinct().Count() != barcodes.Count || barcodes.Any(x => store.GetLog(x) != null)) return Http.Json(ReturnCode.LOG_DUPLICATES_FOUND);
                }
                else
                {
                    var off = barcodes.Select(x => mine.FirstOrDefault(l => string.Equals(l.Barcode, x, StringComparison.OrdinalIgnoreCase))).ToList();
                    if (off.Any(l => l == null)) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                    if (off.Any(l => l.StatusID != 1)) return Http.Json(ReturnCode.LOG_STATUS_INVALID);
                    off.ForEach(l => { l.Active = false; l.ChangedUtc = DateTime.UtcNow; });
                }
                int pseudo = b.Get<int?>("pseudologstoadd") ?? 0;
                if (pseudo < 0 && mine.Count(l => !l.Ticketed && l.StatusID == 1) < -pseudo) return Http.Json(ReturnCode.LOG_STATUS_INVALID);
                if (allocate) foreach (var x in barcodes) NewLog(store, d, x);
                for (int i = 0; i < pseudo; i++) NewLog(store, d, null);
                foreach (var l in mine.Where(l => !l.Ticketed && l.StatusID == 1 && l.Active).Take(Math.Max(0, -pseudo)).ToList())
                {
                    l.Active = false; l.ChangedUtc = DateTime.UtcNow;
                }
                if (b.Get<int?>("logcount") > 0) d.LogCount = b.Get<int>("logcount");
                if (b.Get<float?>("scalerate") > 0) d.ScaleRate = b.Get<float>("scalerate");
                if (b.Get<int?>("logspecificationId") > 0) d.LogSpecificationID = b.Get<int>("logspecificationId");
                d.ChangeDate = DateTime.Now;
                ScaleRoutes.PushScaled(store, d, store.Logs.Where(l => l.DocketID == d.ID && l.ChangedUtc >= start).ToList());
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {docketId, rowId, logspecificationId (new) …}: the docket and its logs take the new spec, and move to an open row of it
        // at the location when there is one → {rc}.
        docket.MapPost("RegradeDocket", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var loc = store.SessionLocation(b.Get<string>("SessionId"));
                var d = store.GetDocket(b.Get<int?>("docketId"));
                var spec = store.GetLogSpec(b.Get<int?>("logspecificationId"));
                int rc = loc == null ? ReturnCode.SQL_INVALID_SESSION : d == null || d.LocationID != loc ? ReturnCode.GENERAL_INVALID_ID
                    : spec == null ? ReturnCode.LOGSPECIFICATION_INVALID_ID : ReturnCode.OK;
                if (rc != ReturnCode.OK) return Http.Json(new JObject { ["rc"] = rc });
                var row = store.Rows.Where(x => x.LocationID == loc && x.LogSpecificationID == spec.ID && x.Open && !x.Locked).OrderBy(x => x.RowName).FirstOrDefault();
                d.LogSpecificationID = spec.ID;
                d.PrincipalID = spec.PrincipalID;
                if (row != null) { d.RowID = row.ID; d.YardID = row.YardID; }
                foreach (var l in store.DocketLogs(d.ID))
                {
                    l.LogSpecificationID = spec.ID ?? 0;
                    l.PrincipalID = spec.PrincipalID;
                    if (row != null && b.Get<bool?>("moveLogs") != false) l.RowID = row.ID;
                    l.ChangedUtc = DateTime.UtcNow;
                }
                return Http.Json(new JObject { ["rc"] = ReturnCode.OK });
            }
        });

        // [q-raw] {SessionID, docket: QRCodeDocket}: checks the QR docket and fills in its names → {rc, docket}; no change.
        docket.MapGet("GetDocketDataforQRCode", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            var qr = q.Get<JObject>("docket") ?? new JObject();
            lock (store)
            {
                int rc = store.SessionLocation(q.Get<string>("SessionID")) == null ? ReturnCode.SQL_INVALID_SESSION : CheckQR(store, qr);
                return Http.Json(new JObject { ["rc"] = rc, ["docket"] = qr });
            }
        });

        // [body] {sessionId, docket: QRCodeDocket}: creates the inbound truck docket (Ready) → {rc, docket}; 2001 when its number exists.
        docket.MapPost("AddDocketfromjsondata", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var qr = b.Get<JObject>("docket") ?? new JObject();
            lock (store)
            {
                var loc = store.SessionLocation(b.Get<string>("sessionId"));
                int rc = loc == null ? ReturnCode.SQL_INVALID_SESSION : CheckQR(store, qr);
                var doc = new Docketsummary
                {
                    LocationID = loc ?? 0, PrincipalID = qr.Get<int?>("PrincipalID"), LogSpecificationID = qr.Get<int?>("LogSpecificationID"),
                    DocketNumber = qr.Get<string>("DocketNumber")?.Trim().ToUpperInvariant(), LogCount = qr.Get<int>("LogCount"), RowID = qr.Get<int?>("RowID"),
                    YardID = qr.Get<int?>("YardID"), TransportModeId = 1, IsDelivery = true, InTransit = false, Confirmed = false, ScaleRate = 1,
                    Truck = qr.Get<string>("Truck"), DriverName = qr.Get<string>("DriverName"), ForestSkid = qr.Get<string>("ForestSkid"),
                    ForestOwnerID = qr.Get<int?>("ForestOwnerID"), ForestID = qr.Get<int?>("ForestID"), LoggingContractorID = qr.Get<int?>("LoggingContractorID"),
                    CarrierID = qr.Get<int?>("CarrierID"),
                };
                if (rc == ReturnCode.OK) rc = CheckDocket(store, doc, loc);
                if (rc != ReturnCode.OK) return Http.Json(new JObject { ["rc"] = rc, ["docket"] = qr });
                doc.ID = Store.NextId(store.Dockets, d => d.ID);
                doc.OpID = Store.OpId(doc.ID);
                doc.StatusID = (int)Enums.DOCKET_STATUS.Ready;
                doc.CreateDate = doc.FellDate = DateTime.Now;
                store.Dockets.Add(doc);
                qr["ID"] = doc.ID;
                qr["OpID"] = doc.OpID;
                return Http.Json(new JObject { ["rc"] = ReturnCode.OK, ["docket"] = qr });
            }
        });

        // [body] {sessionId, docket (ID, DestinationID), marshallerid}: the out-docket (7) and its loaded logs (3) leave; an in-transit
        // inbound docket with copies of the logs (status 1) waits at the destination → bare int (102009 when already dispatched).
        docket.MapPost("DispatchOutTruckDocket", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var sent = b.Get<JObject>("docket")?.ToObject<Docketsummary>() ?? new Docketsummary();
            int marshaller = b.Get<int>("marshallerid");
            lock (store)
            {
                var loc = store.SessionLocation(b.Get<string>("sessionId"));
                if (loc == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var d = store.GetDocket(sent.ID);
                if (d == null || d.IsDelivery || d.LocationID != loc) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (d.StatusID == (int)Enums.DOCKET_STATUS.Dispatched) return Http.Json(ReturnCode.DELIVERYDOCKET_ALREADY_DISPATCHED);
                if (!store.DispatchRoutes.Any(x => x.LocationID == loc && x.DispatchLocationID == sent.DestinationID && x.Truck && x.RecipientMarshallerID == marshaller))
                    return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                var loaded = store.LoadedLogs(d.ID).ToList();
                d.StatusID = (int)Enums.DOCKET_STATUS.Dispatched;
                d.DestinationID = sent.DestinationID;
                d.LMSDestination = sent.LMSDestination;
                d.MarshallerId = marshaller;
                d.CompleteDate = DateTime.Now;
                var inbound = Store.Copy(d);
                inbound.ID = Store.NextId(store.Dockets, x => x.ID);
                inbound.OpID = Store.OpId(inbound.ID);
                inbound.LocationID = sent.DestinationID ?? 0;
                inbound.IsDelivery = true;
                inbound.InTransit = true;
                inbound.TransportModeId = (int)Enums.DOCKET_TRANSPORTMODE.Truck;
                inbound.StatusID = (int)Enums.DOCKET_STATUS.Pre_advised;
                inbound.LogCount = loaded.Count;
                inbound.RowID = inbound.YardID = inbound.DestinationID = null;
                inbound.ScaleRate = 1;
                store.Dockets.Add(inbound);
                foreach (var l in loaded)
                {
                    l.StatusID = 3;
                    l.ChangedUtc = DateTime.UtcNow;
                    var copy = Store.Copy(l);
                    copy.ID = Store.NextId(store.Logs, x => x.ID);
                    copy.DocketID = inbound.ID ?? 0;
                    copy.LocationID = inbound.LocationID;
                    copy.StatusID = 1;
                    copy.RowID = null;
                    copy.OutDocketID = null;
                    copy.SED1 = copy.SED2 = copy.Volume = null;
                    copy.ScaleDate = null;
                    store.Logs.Add(copy);
                }
                return Http.Json(ReturnCode.OK);
            }
        });

        // [path+body] sid; {LocationID, DocketId, UserName, NoOfPackets, photo, dateTaken}: a docket or packet photo → bare int.
        app.MapPost("/api/Itemimage/UploadLogDocketImage/{sid}", async (string sid, HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.GetSession(sid) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var d = store.GetDocket(b.Get<int?>("DocketId"));
                var photo = b.Get<byte[]>("photo");
                if (d == null || photo == null || photo.Length == 0) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                store.ItemImages.Add(new StoredImage
                {
                    ID = Store.NextId(store.ItemImages, i => i.ID), ItemType = 1, ItemID = d.ID ?? 0, PacketNumber = b.Get<int?>("NoOfPackets") ?? 1,
                    Photo = photo, Active = true, UploadUser = b.Get<string>("UserName"), DateTaken = DateTime.Now,
                });
                d.PhotoAvailable = "/Assets/Camera.png";
                return Http.Json(ReturnCode.OK);
            }
        });

        MapOutDocket(app, store);
    }

    /// <summary>2600 unknown spec; 2001 when a docket with the number exists at the location for the principal and direction.</summary>
    static int CheckDocket(Store store, Docketsummary doc, int? loc)
    {
        if (doc == null || string.IsNullOrWhiteSpace(doc.DocketNumber)) return ReturnCode.GENERAL_ERROR;
        var spec = store.GetLogSpec(doc.LogSpecificationID);
        if (spec == null) return ReturnCode.LOGSPECIFICATION_INVALID_ID;
        doc.PrincipalID ??= spec.PrincipalID;
        return store.Dockets.Any(x => x.LocationID == loc && x.PrincipalID == doc.PrincipalID && x.IsDelivery == doc.IsDelivery
                && string.Equals(x.DocketNumber, doc.DocketNumber, StringComparison.OrdinalIgnoreCase))
            ? ReturnCode.DELIVERYDOCKET_DUPLICATE : ReturnCode.OK;
    }

    /// <summary>
    /// Checks a QR docket (spec, forest owner of the principal, forest of the owner, logging contractor, carrier) and fills in the
    /// names, yard and row it names (matched without spaces or case, as the scanner may send them).
    /// </summary>
    static int CheckQR(Store store, JObject qr)
    {
        static string Key(string s) => (s ?? "").Replace(" ", "").ToUpperInvariant();
        if (string.IsNullOrWhiteSpace(qr.Get<string>("DocketNumber"))) return ReturnCode.GENERAL_ERROR;
        var spec = store.GetLogSpec(qr.Get<int?>("LogSpecificationID"));
        if (spec == null) return ReturnCode.LOGSPECIFICATION_INVALID_ID;
        var principal = store.GetCompany(spec.PrincipalID);
        qr["PrincipalID"] = spec.PrincipalID; qr["Principal"] = principal?.FullName; qr["PrincipalShort"] = principal?.ShortName;
        qr["Species"] = spec.Species; qr["Grade"] = spec.Grade; qr["Treatment"] = spec.Treatment;
        qr["CutLength"] = spec.CutLength; qr["SaleLength"] = spec.SaleLength; qr["LogSpecification"] = Store.SpecText(spec);
        var fmoId = qr.Get<int?>("ForestOwnerID");
        if (fmoId != null)
        {
            var fmo = store.GetCompany(fmoId);
            if (string.IsNullOrWhiteSpace(principal?.fmos)) return ReturnCode.PRINCIPAL_HAS_NO_FMO;
            if (fmo == null || fmo.CompanyTypeID != (int)Enums.COMPANY_TYPE.ForestOwner) return ReturnCode.INVALID_FMO;
            if (!Store.Ids(principal.fmos).Contains(fmoId.Value)) return ReturnCode.WRONG_PRINCIPAL_FMO;
            qr["ForestOwner"] = fmo.FullName; qr["FMOShort"] = fmo.ShortName;
        }
        var forestId = qr.Get<int?>("ForestID");
        if (forestId != null)
        {
            var forest = store.Forests.FirstOrDefault(f => f.ID == forestId);
            if (forest == null || (fmoId != null && forest.ForestOwnerId != fmoId)) return ReturnCode.INVALID_FOREST;
            qr["Forest"] = forest.FullName;
        }
        var contractorId = qr.Get<int?>("LoggingContractorID");
        if (contractorId != null)
        {
            var contractor = store.GetCompany(contractorId);
            if (contractor == null || contractor.CompanyTypeID != (int)Enums.COMPANY_TYPE.LoggingContractor) return ReturnCode.INVALID_LOGGINGCONTRACTOR;
            qr["LoggingContractor"] = contractor.FullName;
        }
        var carrierId = qr.Get<int?>("CarrierID");
        if (carrierId != null)
        {
            var carrier = store.GetCompany(carrierId);
            if (carrier == null || carrier.CompanyTypeID != (int)Enums.COMPANY_TYPE.Carrier) return ReturnCode.INVALID_CARRIER;
            qr["Carrier"] = carrier.FullName; qr["CarrierShort"] = carrier.ShortName;
        }
        var loc = qr.Get<int?>("LocationID");
        var yard = store.Yards.FirstOrDefault(y => y.LocationID == loc && Key(y.YardName) == Key(qr.Get<string>("YardName")));
        var row = store.Rows.FirstOrDefault(x => x.LocationID == loc && (yard == null || x.YardID == yard.ID) && Key(x.RowName) == Key(qr.Get<string>("RowName")));
        if (row != null) { qr["RowID"] = row.ID; qr["RowName"] = row.RowName; yard ??= store.GetYard(row.YardID); }
        if (yard != null) { qr["YardID"] = yard.ID; qr["YardName"] = yard.YardName; }
        return ReturnCode.OK;
    }

    /// <summary>A ticketed (barcode) or pseudo (null) log of an inbound docket, received and unscaled.</summary>
    static void NewLog(Store store, Docketsummary d, string barcode)
    {
        var spec = store.GetLogSpec(d.LogSpecificationID);
        store.Logs.Add(new StoredLog
        {
            ID = Store.NextId(store.Logs, l => l.ID), Barcode = barcode, Ticketed = barcode != null, Active = true, DocketID = d.ID ?? 0,
            DocketNumber = d.DocketNumber, LogSpecificationID = d.LogSpecificationID ?? 0, PrincipalID = d.PrincipalID ?? 0, LocationID = d.LocationID,
            RowID = d.RowID, YardID = d.YardID, StatusID = 1, UOMID = spec?.UOMID, CreateDate = DateTime.Now, ChangedUtc = DateTime.UtcNow,
            BarcodeEnd1 = barcode != null && spec?.UOMID == 2 ? barcode + "-1" : null, BarcodeEnd2 = barcode != null && spec?.UOMID == 2 ? barcode + "-2" : null,
        });
    }

    /// <summary>Outbound depot dockets: loading logs that lie at the depot, and the end of loading.</summary>
    static void MapOutDocket(WebApplication app, Store store)
    {
        var rail = app.MapGroup("/api/rail");

        // [q-raw] {SessionID, PacketID?, docketID?}: the out-docket (given, or the rail packet's) with its loading progress and first photo.
        rail.MapGet("GetLoadedDocket", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var d = store.GetDocket(q.Get<int?>("docketID") ?? store.GetPacket(q.Get<int?>("PacketID"))?.LoadLocationDocketID);
                if (store.SessionLocation(q.Get<string>("SessionID")) == null || d == null) return Http.Json(new LoadedDocket());
                return Http.Json(new LoadedDocket
                {
                    ID = d.ID, LoadLocationDocketID = d.ID, LogCount = d.LogCount, DocketNumber = d.DocketNumber, LogSpec = Store.SpecText(store.GetLogSpec(d.LogSpecificationID)),
                    LogSpecificationID = d.LogSpecificationID, PrincipalID = d.PrincipalID, Scanned = store.LoadedLogs(d.ID).Count(), OpID = d.OpID,
                    CarrierID = d.CarrierID, Truck = d.Truck, Trailer = d.Trailer,
                    Photo = store.ItemImages.Where(i => i.ItemType == 1 && i.ItemID == d.ID && i.Active == true).Select(i => i.Photo).FirstOrDefault(),
                });
            }
        });

        // [q-raw] {SessionId, LogspecificationId, barcode?, fetchdate?, loadlocationdocketid}: logs in stock at the location of the spec
        // (any spec when a barcode is asked for) not yet on a docket, and those loaded on one, changed since fetchdate.
        rail.MapGet("GetloadableLogsAtdepot", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionId"));
                var spec = q.Get<int?>("LogspecificationId");
                var barcode = q.Get<string>("barcode");
                var docketId = q.Get<int?>("loadlocationdocketid");
                var since = q.Get<DateTime?>("fetchdate")?.ToUniversalTime();
                var logs = store.LogsAt(loc).Where(l => l.Barcode != null && (since == null || l.ChangedUtc >= since));
                logs = string.IsNullOrWhiteSpace(barcode)
                    ? logs.Where(l => (l.StatusID == 2 && l.OutDocketID == null && l.LogSpecificationID == spec) || (l.OutDocketID == docketId && docketId > 0))
                    : logs.Where(l => string.Equals(l.Barcode, barcode.Trim(), StringComparison.OrdinalIgnoreCase) && l.StatusID == 2);
                return Http.Json(logs.Select(l =>
                {
                    var outDocket = store.GetDocket(l.OutDocketID);
                    return new LoadableLogsAtdepot
                    {
                        ID = l.ID, Barcode = l.Barcode, Loaded = l.OutDocketID != null, LogSpecificationID = l.LogSpecificationID,
                        LoadDate = l.OutDocketID != null ? l.ChangedUtc.ToLocalTime() : null, DocketId = l.OutDocketID, LogCount = outDocket?.LogCount ?? 0,
                        Wagonnumber = store.WagonOfDocket(l.OutDocketID) ?? outDocket?.DocketNumber,
                    };
                }).ToList());
            }
        });

        // [body] {SessionId, LogspecificationId, barcode, LoadLocationDocketId, logid}: loads a log in stock at the location onto the
        // out-docket → bare int (2100 no such log here, 2101 not in stock or on another docket, 2600 spec differs).
        rail.MapPost("LoadlogtoDispatch", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                var loc = store.SessionLocation(b.Get<string>("SessionId"));
                if (loc == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var d = store.GetDocket(b.Get<int?>("LoadLocationDocketId"));
                var log = store.LogsAt(loc).FirstOrDefault(l => l.ID == b.Get<int>("logid"));
                if (d == null || d.LocationID != loc || log == null) return Http.Json(ReturnCode.LOG_INVALID_ID);
                if (log.OutDocketID == d.ID) return Http.Json(ReturnCode.OK);
                if (log.StatusID != 2 || log.OutDocketID != null || d.StatusID == (int)Enums.DOCKET_STATUS.Dispatched) return Http.Json(ReturnCode.LOG_STATUS_INVALID);
                if (log.LogSpecificationID != d.LogSpecificationID) return Http.Json(ReturnCode.LOGSPECIFICATION_INVALID_ID);
                log.OutDocketID = d.ID;
                log.ChangedUtc = DateTime.UtcNow;
                if (d.StatusID < (int)Enums.DOCKET_STATUS.Processing) d.StatusID = (int)Enums.DOCKET_STATUS.Processing;
                return Http.Json(ReturnCode.OK);
            }
        });

        // [body] {SessionId, loadlocationdocketid, locationId}: loading of the out-docket is finished (Complete until it is dispatched).
        rail.MapPost("CompleteOutDocket", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            lock (store)
            {
                if (store.SessionLocation(b.Get<string>("SessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var d = store.GetDocket(b.Get<int?>("loadlocationdocketid"));
                if (d == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (d.StatusID < (int)Enums.DOCKET_STATUS.Complete) { d.StatusID = (int)Enums.DOCKET_STATUS.Complete; d.CompleteDate = DateTime.Now; }
                return Http.Json(ReturnCode.OK);
            }
        });
    }
}
