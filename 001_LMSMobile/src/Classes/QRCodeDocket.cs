/*
 * Holds the fields of one docket as settable properties, with no behaviour. Nullable IDs and
 * lengths let absent values stay null instead of 0. IsDelivery and Active default to true and
 * TransportModeId to 1, so those are the values an object gets unless they are assigned.
 */
using LMSShared.Model;

namespace LMSMobile.Classes;

public class QRCodeDocket
{
    public int? ID { get; set; }
    public int LocationID { get; set; }
    public int? PrincipalID { get; set; }
    public string Principal { get; set; }
    public string DocketNumber { get; set; }
    /// <summary>
    /// Not nullable, so it reads 0 when never set.
    /// </summary>
    public int LogCount { get; set; }
    public int? LogSpecificationID { get; set; }
    public string Species { get; set; }
    public string Grade { get; set; }
    public string Treatment { get; set; }
    /// <summary>
    /// Floats, so lengths may carry fractions; null when unknown.
    /// </summary>
    public float? CutLength { get; set; }
    public float? SaleLength { get; set; }
    public string YardName { get; set; }
    public string RowName { get; set; }
    public string Truck { get; set; }
    public string LoggingContractor { get; set; }
    public int? ForestID { get; set; }
    public string Forest { get; set; }
    public string ForestOwner { get; set; }
    public string OpID { get; set; }
    /// <summary>
    /// New instances count as a delivery unless this is set to false.
    /// </summary>
    public bool IsDelivery { get; set; } = true;
    public string LogSpecification { get; set; }
    /// <summary>
    /// Starts at 1 unless assigned.
    /// </summary>
    public int TransportModeId { get; set; } = 1;
    public bool Active { get; set; } = true;
    public int? YardID { get; set; }
    public string ForestSkid { get; set; }
    public string DriverName { get; set; }
    public int? CarrierID { get; set; }
    public string CarrierShort { get; set; }
    public string Carrier { get; set; }
    public string PrincipalShort { get; set; }
    public int? ForestOwnerID { get; set; }
    public string FMOShort { get; set; }
    public int? LoggingContractorID { get; set; }

}
