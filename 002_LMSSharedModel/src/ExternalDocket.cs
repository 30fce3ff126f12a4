/*
 * Mirrors a docket record with journey, load, gang, customer, grade, weight and transport details
 * as flat nullable properties, plus a non-nullable LastUpdated and a Message. It carries data
 * only. The types are mixed: several dates, such as DeliveryDate, FellingDate and UpliftDate, are
 * strings while the timing fields are nullable DateTime, and weights and volumes are decimal
 * rather than the float used in Docketsummary.
 */
namespace LMSShared.Model
{
  using System;

  public class ExternalDocket
  {
    /// <summary>
    /// AtCustomer, AtGang, Empty and Loaded are nullable ints, not bools, so each can hold any
    /// integer or null.
    /// </summary>
    public int? AtCustomer { get; set; }
    public DateTime? AtCustomerTime { get; set; }
    public int? AtGang { get; set; }
    public string Compartment { get; set; }
    public string CustomerCode { get; set; }
    public string CutAsGrade { get; set; }
    public string DeliveryDate { get; set; }
    public string Docket { get; set; }
    public string DocketIssuer { get; set; }
    public int? Empty { get; set; }
    public DateTime? EndTime { get; set; }
    public string ExportLength { get; set; }
    public string FellingDate { get; set; }
    public string Forest { get; set; }
    public string ForestName { get; set; }
    public DateTime? GangArrivalTime { get; set; }
    public string GangCode { get; set; }
    public decimal? GrossWeight { get; set; }
    public decimal? JASVolume { get; set; }
    public int? JourneyNo { get; set; }
    public string JourneyStatus { get; set; }
    public string JourneyTruckCode { get; set; }
    public string LicensePlate { get; set; }
    public string LoadLength { get; set; }
    public int? LoadPieces { get; set; }
    public int? Loaded { get; set; }
    public DateTime? LoadedTime { get; set; }
    public string LoaderCode { get; set; }
    public string LoaderContractor { get; set; }
    public string LogOrg { get; set; }
    public string LoggerCode { get; set; }
    public string MajorGrade { get; set; }
    public string MasterGrade { get; set; }
    public decimal? NettWeight { get; set; }
    public string Operation { get; set; }
    public decimal? Quantity { get; set; }
    public string Setting { get; set; }
    public string SoldAsGrade { get; set; }
    public string Species { get; set; }
    public DateTime? StartTime { get; set; }
    public decimal? TareWeight { get; set; }
    public string Trailer { get; set; }
    public string Treatment { get; set; }
    public string TruckCode { get; set; }
    public string TruckContractor { get; set; }
    public string TruckDriver { get; set; }
    public string UpliftDate { get; set; }
    public int? UpliftID { get; set; }
    /// <summary>
    /// Unlike the other date fields, LastUpdated is non-nullable and reads DateTime.MinValue when
    /// never set.
    /// </summary>
    public DateTime LastUpdated { get; set; }
    public string Message { get; set; }

  }
}
