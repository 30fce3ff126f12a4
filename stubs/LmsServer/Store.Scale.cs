// Part of the stand-in backend replacing the LMS REST/SignalR server: quality-control records of logs (length check).
using LMSShared.Model;

namespace LmsServer;

public partial class Store
{
    /// <summary>One QC record per log, made on its first lookup (ID, LogID, ActualLength).</summary>
    public List<QCLog> QCLogs = new();
}
