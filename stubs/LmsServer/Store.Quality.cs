// Part of the stand-in backend replacing the LMS REST/SignalR server: the quality and checking data (QC logs, conditions, reject codes, check scales, audits, docket checks).
using LMSShared.Model;

namespace LmsServer;

public partial class Store
{
    /// <summary>Reject codes per principal (FullName shown; Enabled false ones are left out when the app asks for enabled codes).</summary>
    public List<RejectCode> RejectCodes = new();
    /// <summary>QC conditions per principal.</summary>
    public List<QCCondition> QCConditions = new();
    /// <summary>Conditions for check scaling (ID, ShortName).</summary>
    public List<DatabaseEntity> CheckScaleConditions = new();
    /// <summary>QC records of logs; created on the first GetQCLog of a scaled log.</summary>
    public List<StoredQCLog> QCLogs = new();
    /// <summary>Grade SED range (cm) of each grade, shown with the log specs (GradeMinSED/GradeMaxSED).</summary>
    public List<GradeRange> GradeRanges = new();
    public List<LogCheckScale> LogCheckScales = new();
    public List<LogAudit> LogAudits = new();
    /// <summary>Docket checks of a row: TypeID 1 found, 3 missing; the latest one of a docket in a row counts.</summary>
    public List<DocketCheck> DocketChecks = new();
    public List<DocketCheckedLog> DocketCheckedLogs = new();
}

public class RejectCode
{
    public int ID;
    public string FullName;
    public int PrincipalID;
    public bool Enabled = true;
}

public class QCCondition
{
    public int ID;
    public string FullName;
    public int PrincipalID;
}

public class StoredQCLog
{
    public int ID;
    public int LogID;
    public float? ActualLength;
    public int? RejectCodeID;
    public List<int> ConditionIds = new();
}

public class GradeRange
{
    public int GradeID;
    public int MinSED;
    public int MaxSED;
}

public class LogCheckScale
{
    public int LogID;
    public string Barcode;
    public float SED1;
    public float SED2;
    public string CheckCondition;
    public bool QCCheckScale;
    public string UserName;
    public int? LocationID;
    public DateTime CheckedUtc = DateTime.UtcNow;
}

public class LogAudit
{
    public string Barcode;
    public float SED1;
    public float SED2;
    public string UserName;
    public int? LocationID;
    public DateTime AuditedUtc = DateTime.UtcNow;
}

public class DocketCheck
{
    public int TaskID;
    public int RowID;
    public int DeliveryDocketID;
    public int TypeID;
    public bool Resolved;
    public bool Scanned;
    public DateTime CheckedUtc = DateTime.UtcNow;
}

public class DocketCheckedLog
{
    public int TaskID;
    public int RowID;
    public string Barcode;
    public bool Scanned;
    public DateTime CheckedUtc = DateTime.UtcNow;
}
