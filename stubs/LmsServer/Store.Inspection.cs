// Part of the stand-in backend replacing the LMS REST/SignalR server: what the inspection jobs keep (order notes, row facts, row results with photos).
using LMSShared.Model;

namespace LmsServer;

public partial class Store
{
    /// <summary>Inspection notes of orders (OrderNote).</summary>
    public List<OrderNote> OrderNotes = new();
    /// <summary>What inspection knows of a row beyond Row: the countries its logs go to, its lot and surface.</summary>
    public List<InspectionRowInfo> InspectionRowInfos = new();
    /// <summary>Every result stored for a row, in the order they came; the last one is the row's result.</summary>
    public List<RowInspection> RowInspections = new();

    /// <summary>The latest result of a row, or null when it was never inspected.</summary>
    public RowInspection LastInspection(int? rowId) => RowInspections.LastOrDefault(i => i.RowID == rowId);

    /// <summary>The active rows allocated to an order.</summary>
    public List<Row> OrderRows(int? orderId) => Rows.Where(r => r.OrderID == orderId && r.Active != false).ToList();

    /// <summary>"Re-inspection" once a row of the order has failed, else "First time" (the texts the order filter offers).</summary>
    public string InspectionStatus(int? orderId) =>
        OrderRows(orderId).Any(r => RowInspections.Any(i => i.RowID == r.ID && i.Result == "F")) ? "Re-inspection" : "First time";

    /// <summary>The row's PhytoStatus, "Passed" or "Failed" (what container loading checks), else "Not Inspected" (the texts the row filter offers).</summary>
    public string PhytoStatus(int? rowId) => GetRow(rowId)?.PhytoStatus ?? "Not Inspected";
}

public class OrderNote
{
    public int OrderID;
    public string InspectionNote;
    public DateTimeOffset CommentDate;
}

public class InspectionRowInfo
{
    public int RowID;
    /// <summary>Comma-separated.</summary>
    public string Country;
    public string Lot;
    public string Surface;
}

/// <summary>One stored inspection of a row: the result, what the inspector wrote, and the photos taken.</summary>
public class RowInspection
{
    public int RowID;
    public int? OrderID;
    /// <summary>P or F.</summary>
    public string Result;
    public string Comments;
    public string FailReason;
    public bool? WashRequired;
    public string Inspector;
    /// <summary>Local time at the row's location.</summary>
    public DateTime Date;
    public List<byte[]> Images = new();
}
