// Part of the stand-in backend replacing the LMS REST/SignalR server: scaling (docket lookup, ScaleLogs, tickets, length check).
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json;

namespace LmsServer;

public static class ScaleRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        // [q-enc] {SessionID, locationID, docketid}: the docket's details, as a one-element list.
        app.MapGet("/api/docket/GetDocketsFaster", (HttpRequest r) =>
        {
            var q = Http.QueryEnc(r);
            lock (store)
            {
                var loc = store.SessionLocation(q.Get<string>("SessionID"));
                var docket = store.GetDocket(q.Get<int?>("docketid"));
                return Http.Json(docket == null || docket.LocationID != loc ? new List<Docketsummary>() : new List<Docketsummary> { store.Project(docket) });
            }
        });

        // [body] {sessionId, locationId, logs, outofspeclogcount, scaleinrow}: one code per log, in order.
        app.MapPost("/api/log/ScaleLogs", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var sent = b.Get<List<LogsForMobileWorker>>("logs") ?? new();
            lock (store)
            {
                var session = store.GetSession(b.Get<string>("sessionId"));
                var codes = sent.Select(s => Scale(store, session, s)).ToList();
                foreach (var group in sent.Zip(codes).Where(p => p.Second == ReturnCode.OK).GroupBy(p => p.First.DeliveryDocketID))
                    PushScaled(store, store.GetDocket(group.Key), group.Select(p => store.Logs.First(l => l.ID == p.First.ID)).ToList());
                return Http.Json(codes);
            }
        });

        // [body] {sessionId, QcLogId, docket}: the measured length of the docket's logs (and of the QC log).
        app.MapPost("/api/log/CorrectQCActuallength", async (HttpRequest r) =>
        {
            var b = await Http.Body(r);
            var sent = b.Get<Docketsummary>("docket");
            lock (store)
            {
                if (store.GetSession(b.Get<string>("sessionId")) == null) return Http.Json(ReturnCode.SQL_INVALID_SESSION);
                var docket = store.GetDocket(sent?.ID);
                var qc = store.QCLogs.FirstOrDefault(q => q.ID == b.Get<int?>("QcLogId"));
                if (docket == null && qc == null) return Http.Json(ReturnCode.GENERAL_INVALID_ID);
                if (docket != null)
                {
                    docket.ActualLength = sent.ActualLength;
                    docket.ForceLengthCheckDone = true;
                }
                if (qc != null) qc.ActualLength = sent?.ActualLength;
                return Http.Json(ReturnCode.OK);
            }
        });

    }

    /// <summary>
    /// Saves one log's ends: 102005 when its docket is already complete (UOM 1), 2100 for an unknown log.
    /// The volume comes from the spec's sale length (JAS for UOM 1, both ends for UOM 2 and 4). A UOM 2
    /// or 4 log is scaled once both its ends have their diameters; the docket is Processing, and
    /// Complete once none of its logs is left unscaled.
    /// </summary>
    static int Scale(Store store, Session session, LogsForMobileWorker sent)
    {
        if (session == null) return ReturnCode.SQL_INVALID_SESSION;
        var log = store.Logs.FirstOrDefault(l => l.ID == sent.ID && l.Active);
        var docket = store.GetDocket(log?.DocketID);
        var spec = store.GetLogSpec(log?.LogSpecificationID);
        if (log == null || docket == null || spec == null) return ReturnCode.LOG_INVALID_ID;
        if (docket.StatusID >= 6 && spec.UOMID == 1) return ReturnCode.DELIVERYDOCKET_ALREADY_COMPLETE;
        log.SED1 = sent.ED1; log.SED2 = sent.ED2; log.BarcodeEnd2ED1 = sent.ED3; log.BarcodeEnd2ED2 = sent.ED4;
        log.Condition = sent.Condition; log.FlaggedORMarked = sent.FlaggedORMarked;
        log.ScaleUser = session.UserName; log.ScaleDate = DateTime.Now; log.ChangedUtc = DateTime.UtcNow;
        log.StatusID = spec.UOMID == 1 || new[] { sent.ED1, sent.ED2, sent.ED3, sent.ED4 }.All(e => e > 0) ? 2 : 1;
        if (spec.UOMID == 1)
            log.Volume = Log.GetJasVolume(spec.SaleLength, (sent.ED1 ?? 0) / 100, (sent.ED2 ?? 0) / 100);
        else
        {
            var ends = new Log { UOMID = spec.UOMID, SaleLength = spec.SaleLength, SED1 = sent.ED1 / 100, SED2 = sent.ED2 / 100, BarcodeEnd2ED1 = sent.ED3 / 100, BarcodeEnd2ED2 = sent.ED4 / 100 };
            ends.BothEndScale();
            log.Volume = ends.Volume;
        }
        docket.StatusID = store.Logs.Any(l => l.Active && l.DocketID == docket.ID && l.StatusID == 1) ? 5 : 6;
        docket.ScaleDate ??= DateTime.Now;
        return ReturnCode.OK;
    }

    /// <summary>scalelogUpdate to "&lt;docketId&gt;Scalelog": the changed logs, ends in metres.</summary>
    public static void PushScaled(Store store, Docketsummary docket, List<StoredLog> logs) =>
        store.Hub.Push(docket.ID + "Scalelog", "scalelogUpdate", JsonConvert.SerializeObject(logs.Select(l =>
        {
            var v = store.MobileLog(l);
            v.ED1 /= 100;
            v.ED2 /= 100;
            return v;
        }).ToList()));
}
