// Part of the stand-in backend replacing the LMS REST/SignalR server: the inspection routes (order/GetOrdersForInspection, order/GetOrdersDetailForMobile, row/GetRowsForInspection, row/GetInspectionRow, row/ReceiveInspectionData).
using LMSShared.Classes;
using LMSShared.Model;

namespace LmsServer;

public static class InspectionRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        // [q-raw] {sessionId} → the orders at the session's location that have rows allocated.
        app.MapGet("/api/order/GetOrdersForInspection", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("sessionId"));
                return Http.Json(store.Orders.Where(o => loc != null && o.LocationID == loc && store.OrderRows(o.ID).Any())
                    .Select(o => InspectionOrder(store, o)).ToList());
            }
        });

        // [q-raw] {SessionId, OrderId} → the order's inspection notes, oldest first.
        app.MapGet("/api/order/GetOrdersDetailForMobile", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("SessionId")) == null) return Http.Json(new List<InspectionOrderDetail>());
                var id = q.Get<int>("OrderId");
                return Http.Json(store.OrderNotes.Where(n => n.OrderID == id).OrderBy(n => n.CommentDate)
                    .Select(n => new InspectionOrderDetail { InspectionNote = n.InspectionNote, CommentDate = n.CommentDate }).ToList());
            }
        });

        // [q-raw] {SessionId, OrderId} → the rows allocated to the order with their latest result.
        app.MapGet("/api/row/GetRowsForInspection", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                if (store.GetSession(q.Get<string>("SessionId")) == null) return Http.Json(new List<InspectionRows>());
                return Http.Json(store.OrderRows(q.Get<int>("OrderId")).OrderBy(row => row.RowName).Select(row =>
                {
                    var logs = RowLogs(store, row);
                    return new InspectionRows
                    {
                        ID = row.ID.Value, RowName = row.RowName, Status = row.Open ? "Open" : "Closed",
                        Country = store.InspectionRowInfos.FirstOrDefault(i => i.RowID == row.ID)?.Country ?? "",
                        RowVolume = Math.Round(logs.Sum(l => (double)l.Volume.GetValueOrDefault()), 3), LogCount = logs.Count,
                        PhytoStatus = store.PhytoStatus(row.ID),
                    };
                }).ToList());
            }
        });

        // [q-raw] {SessionId, rowId} → the row's inspection form: its order, spec, volume and latest result.
        app.MapGet("/api/row/GetInspectionRow", (HttpRequest r) =>
        {
            var q = Http.QueryRaw(r);
            lock (store)
            {
                var row = store.GetRow(q.Get<int>("rowId"));
                if (store.GetSession(q.Get<string>("SessionId")) == null || row == null) return Http.Json(null);
                var order = store.Orders.FirstOrDefault(o => o.ID == row.OrderID);
                var spec = store.GetLogSpec(row.LogSpecificationID);
                var info = store.InspectionRowInfos.FirstOrDefault(i => i.RowID == row.ID);
                var last = store.LastInspection(row.ID);
                return Http.Json(new InspectionRow
                {
                    Id = row.ID.Value, Row = row.RowName, Lot = info?.Lot, Surface = info?.Surface,
                    Status = row.Open ? "Open" : "Closed",
                    Vessel = order?.VesselName, Destination = order?.DischargePort, Port = store.GetLocation(row.LocationID)?.FullName,
                    Customer = order?.PrincipalID ?? 0, CustomerName = order?.Principal, OrderID = order?.ID ?? 0, JobNumber = order?.JobNumber,
                    inspection = order == null ? null : store.InspectionStatus(order.ID),
                    Species = spec?.Species, Grade = spec?.Grade, Length = (float)(spec?.SaleLength ?? 0), CutLength = (float)(spec?.CutLength ?? 0),
                    Volume = (float)Math.Round(RowLogs(store, row).Sum(l => l.Volume.GetValueOrDefault()), 3),
                    EmailAddress = store.GetLocation(row.LocationID)?.LocationEmail,
                    Inspected = last != null, Result = last?.Result, Comments = last?.Comments, WashRequired = last?.WashRequired, FailReason = last?.FailReason,
                });
            }
        });

        // [body] {SessionID, AuthorisedBy, jobno, failreason, LocationId, rowInfo, images} → 0, or 1001 / 103.
        // The row is found by its name at the location (rowInfo carries no id); a fail's reasons
        // come from the comment the app writes ("... Fail Reason: a,b").
        app.MapPost("/api/row/ReceiveInspectionData", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var info = b.Get<RowInspectionResult>("rowInfo") ?? new RowInspectionResult();
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("SessionID"));
                if (session == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var loc = b.Get<int?>("LocationId") ?? session.LocationId;
                var jobno = b.Get<string>("jobno");
                var row = store.Rows.Where(x => x.Active != false && x.LocationID == loc && string.Equals(x.RowName, info.Row, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(x => store.Orders.Any(o => o.ID == x.OrderID && o.JobNumber == jobno)).FirstOrDefault();
                if (row == null || (info.Result != "P" && info.Result != "F")) return Http.Json(ReturnCode.GENERAL_INVALID_ID);

                row.PhytoStatus = info.Result == "P" ? "Passed" : "Failed";
                const string marker = " Fail Reason: ";
                var at = info.Comments?.LastIndexOf(marker) ?? -1;
                store.RowInspections.Add(new RowInspection
                {
                    RowID = row.ID.Value, OrderID = row.OrderID, Result = info.Result, Comments = info.Comments, WashRequired = info.WashRequired,
                    FailReason = info.Result == "P" ? null : at >= 0 ? info.Comments[(at + marker.Length)..] : b.Get<string>("failreason"),
                    Inspector = store.GetUser(b.Get<string>("AuthorisedBy")) is User u ? $"{u.FirstName} {u.LastName}".Trim() : b.Get<string>("AuthorisedBy"), Date = LocalNow(store.GetLocation(row.LocationID)),
                    Images = b.Get<List<byte[]>>("images") ?? new(),
                });
                return Http.Json(ReturnCode.OK);
            }
        });
    }

    /// <summary>An order as the inspector's list shows it; its last inspection is the latest result on its rows.</summary>
    static InspectionOrders InspectionOrder(Store store, OrderSummary o)
    {
        var rowIds = store.OrderRows(o.ID).Select(x => x.ID).ToList();
        var last = store.RowInspections.LastOrDefault(i => rowIds.Contains(i.RowID));
        return new InspectionOrders
        {
            ID = o.ID.Value, ShortName = o.PrincipalShort, FullName = o.Principal, JobNumber = o.JobNumber, VesselName = o.VesselName,
            InspectionStatus = store.InspectionStatus(o.ID), ETA = o.ETA.GetValueOrDefault(), ETD = o.ETD.GetValueOrDefault(),
            LastInspection = last?.Date, LastInspector = last?.Inspector, Discharge = o.DischargePort,
        };
    }

    static List<StoredLog> RowLogs(Store store, Row row) => store.Logs.Where(l => l.Active && l.RowID == row.ID).ToList();

    static DateTime LocalNow(UserLocation location)
    {
        try { return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, location?.TimeZoneID ?? "UTC"); }
        catch (TimeZoneNotFoundException) { return DateTime.UtcNow; }
    }
}
