// Part of the stand-in backend replacing the LMS REST/SignalR server: the yard's tasks, their moved logs, linked specs, row photos and back-tally e-mails.
using LMSShared.Model;
using Newtonsoft.Json.Linq;

namespace LmsServer;

public partial class Store
{
    /// <summary>
    /// Yard tasks (TaskTypeID 1 docket check, 2 pull-out, 3 back-tally, 9 check scale): RowID the
    /// source row, TargetRowID the row the logs go to, TargetLogSpecId their spec, Pieces the logs
    /// expected (back-tally), CloseDate set when closed. Names and counts are filled in on read.
    /// </summary>
    public List<TaskModel> Tasks = new();
    /// <summary>The logs a pull-out or back-tally task has moved.</summary>
    public List<TaskLog> TaskLogs = new();
    /// <summary>Pairs of specs that may share a row (and a container face).</summary>
    public List<LinkedLogspecs> LinkedLogspecs = new();
    /// <summary>Back-tally photos of a target row (ItemType 4); Active false once deleted.</summary>
    public List<RowImage> RowImages = new();
    /// <summary>The back-tally summaries sent to the location's e-mail, as the app sent them.</summary>
    public List<JObject> BackTallyEmails = new();

    public TaskModel GetTask(int? id) => Tasks.FirstOrDefault(t => t.ID == id);

    /// <summary>Logs in stock (scaled, StatusID 2) in a row.</summary>
    public IEnumerable<StoredLog> LogsInRow(int? rowId) => Logs.Where(l => l.Active && l.StatusID == 2 && l.RowID == rowId);

    /// <summary>The spec and the specs linked to it.</summary>
    public List<int> WithLinkedSpecs(int specId) =>
        LinkedLogspecs.Where(p => p.LogspecId1 == specId || p.LogspecId2 == specId)
            .SelectMany(p => new[] { p.LogspecId1, p.LogspecId2 }).Append(specId).Distinct().ToList();
}

public class TaskLog
{
    public int TaskID;
    public int LogID;
    public int? FromRowID;
    public DateTime MovedUtc = DateTime.UtcNow;
}

public class RowImage : ItemPhoto
{
    public int ItemID;
    public int ItemType = 4;
    public int? TaskID;
}
