/*
 * Keeps a local cache of logs for a comma-separated set of row IDs and sends moves of those logs
 * to a target row, retrying those that fail. A 15-second timer asks the web service for logs
 * changed since the last answered poll and merges them into LogList by LogID. GetLog looks a
 * scanned barcode up in that cache; on a miss it queries the service and adds the found log's row
 * to RowIDs. MoveLogsPulloutBackTally sends a batch and queues logs whose code is neither 0 nor
 * 2100 in FailedLogs, which a 30-second timer resends. Both lists are locked on themselves, since
 * timer callbacks and callers share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSMobile.Classes;

public class PullOutBTListManager : IDisposable
{
    /// <summary>
    /// Null on the first poll, so no time is passed; each answered poll sets it for the next.
    /// </summary>
    DateTime? LastUpdated;
    /// <summary>
    /// Skips a timer tick while the previous poll is still awaiting the service.
    /// </summary>
    bool Working;
    public List<LogsForPulloutBTWorker> LogList = new List<LogsForPulloutBTWorker>();
    int _targetRowID;
    Timer thdLogListManager, failedLogsTimer;
    /// <summary>
    /// For example, current row 12 and target 30 give "12,30"; with no current row it is just "30".
    /// </summary>
    string RowIDs = "";
    public List<LogsForPulloutBTWorker> FailedLogs = new List<LogsForPulloutBTWorker>();
    public int taskID;
    public int TaskTypeId;
    int _targetlogspecId;

    public PullOutBTListManager(int? CurrentRowID, int TargetRowID,int trgtlspecid)
    {
        if (CurrentRowID != null)
            RowIDs = CurrentRowID.ToString() + ",";
        _targetRowID = TargetRowID;
        RowIDs = RowIDs + TargetRowID;
        _targetlogspecId = trgtlspecid;
        // Polling starts at once (due time 0) and repeats every 15000 ms.
        thdLogListManager = new Timer(Worker, null, 0, 15000);

        if (failedLogsTimer == null)
        {
            // The retry timer first runs after 10 s, then every 30 s.
            failedLogsTimer = new Timer(MoveFailedLogs, null, 10000, 30000);
        }
    }

    public void Dispose()
    {
        thdLogListManager.Dispose();
        failedLogsTimer.Dispose();
    }

    private async void MoveFailedLogs(object state)
    {
        if (FailedLogs == null || FailedLogs.Count <= 0) return;

        List<LogsForPulloutBTWorker> pending;
        lock (FailedLogs)
        {
            // Only logs still carrying a failure code are resent; they are copied under the lock
            // so the await below runs without holding it.
            pending = FailedLogs.Where(l => l.WSReturnCode != 0 && l.WSReturnCode != 2100).ToList();
        }
        await MoveLogsPulloutBackTally(pending);
        lock (FailedLogs)
        {
            // Entries whose code became 0 or 2100 are dropped; logs still failing stay for the
            // next tick.
            FailedLogs.RemoveAll(l => l.WSReturnCode == 0 || l.WSReturnCode == 2100);
        }
    }

    private async void Worker(object state)
    {
        if (!Working)
        {
            Working = true;
            List<LogsForPulloutBTWorker> LogList2 = await WebService.GetLogsForPulloutBTWorker(RowIDs, null, LastUpdated, _targetlogspecId);
            if (LogList2 != null)
            {
                if (LogList2.Count > 0)
                {
                    lock (LogList)
                    {
                        // Entries with the same LogID are removed before adding, so each log
                        // appears once with its newest data.
                        LogList.RemoveAll(l => LogList2.Any(n => n.LogID == l.LogID));
                        LogList.AddRange(LogList2);
                    }
                }
            }

            // Set only when the service answered, so after a failed call the next poll repeats the
            // same window; stepping back one second overlaps consecutive windows.
            if (LogList2 != null)
                LastUpdated = (new DateTime(DateTime.Now.Ticks, DateTimeKind.Utc)).AddSeconds(-1);
            
            Working = false;
        }
    }


    public async Task<LogsForPulloutBTWorker> GetLog(string _ScannedBarcode)
    {
        LogsForPulloutBTWorker log;
        lock (LogList)
        {
            // Matches the main barcode or either end barcode; the first hit wins.
            log = LogList.Where(l => l.Barcode == _ScannedBarcode || l.BarcodeEnd1 == _ScannedBarcode || l.BarcodeEnd2 == _ScannedBarcode).FirstOrDefault();
        }

        if (log == null)
        {
            var LogList2 = await WebService.GetLogsForPulloutBTWorker(RowIDs, _ScannedBarcode, null, _targetlogspecId);

            lock (LogList)
            {
                if (LogList2 != null)
                {
                    if (LogList2.Count > 0)
                    {
                        int rw = LogList2[0].RowID;
                        // Only the first returned log's row is added; for example, "12,30" plus
                        // row 45 gives "12,30,45", so later polls cover that row too.
                        if (!RowIDs.Split(',').Contains(rw.ToString()))
                        {
                            RowIDs = RowIDs + "," + rw;
                        }
                        log = LogList2.Where(l => l.Barcode == _ScannedBarcode || l.BarcodeEnd1 == _ScannedBarcode || l.BarcodeEnd2 == _ScannedBarcode).FirstOrDefault();
                        LogList.AddRange(LogList2);
                    }
                }
            }
        }
        // Null when neither the cache nor the service has the barcode.
        return log;
    }

    public async Task<JObject> MoveLogsPulloutBackTally(List<LogsForPulloutBTWorker> logs)
    {
        try
        {
            var returncode = -1;
            // LogIDs are sent as one comma-joined string, for example "5,9", together with taskID
            // and TaskTypeId, which callers set beforehand.
            var result = await WebService.MoveLogsPulloutBackTally(String.Join(",", logs.Select(l => l.LogID)), taskID, _targetRowID, TaskTypeId);

            // No answer at all (the call failed) also leaves -1, so those logs are queued too.
            foreach (KeyValuePair<string, JToken> pair in result ?? new JObject())
            {
                if (pair.Key == "Result")
                {
                    // A non-numeric Result makes Convert.ToInt32 throw, which ends in the catch
                    // below.
                    returncode = pair.Value == null ? -1 : Convert.ToInt32(pair.Value.ToString());
                    break;
                }
            }

            lock (FailedLogs)
            {
                foreach (var log in logs)
                {
                    log.WSReturnCode = returncode;
                    log.SaveTryCount = log.SaveTryCount + 1;
                    // A log already queued by LogID has its queued entry updated instead of being
                    // added again; a new log is queued only when the code is neither 0 nor 2100.
                    LogsForPulloutBTWorker log2 = FailedLogs.Where(l => l.LogID == log.LogID).FirstOrDefault();
                    if (log2 != null)
                    {
                        log2.WSReturnCode = returncode;
                        log2.SaveTryCount = log2.SaveTryCount + 1;
                    }
                    else if (returncode != 0 && returncode != 2100)
                    {
                        FailedLogs.Add(log);
                        continue;
                    }
                }
            }
            return result;
        }
        catch (Exception)
        {
            // Any exception, from the call or from parsing, returns Result 101 without touching
            // the logs or the queue.
            return JObject.FromObject(new { Result = 101 });
        }
    }
}
