namespace LMSMobile.Classes
{
    /// <summary>
    /// Filter kinds. The id is sent as the "ID" extra and forms the SharedPreferences key
    /// "RowFilter" + id: the row filter uses 0 to 2, the order filter 3 to 6, so the two screens
    /// keep separate selections.
    /// </summary>
    public enum enumFilter
    {
        Status = 0,
        Result = 1,
        Country = 2,
        People = 3,
        JobNumber = 4,
        VesselName = 5,
        InspectionType = 6
    }

    /// <summary>
    /// The row filter's selections, read back under the same keys the row filter writes.
    /// </summary>
    public enum FilterSelection
    {
        Statuses = enumFilter.Status,
        PhytoStatus = enumFilter.Result,
        Countries = enumFilter.Country
    }
}
