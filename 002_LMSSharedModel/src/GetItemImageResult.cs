/*
 * A flat record on DatabaseEntity describing an item and its image: name, log count, status,
 * location and locShortName, dates, specification, row and yard, image status, path and file, plus
 * transport and checkpoint fields. ItemType, ItemId and orderId sit beside these. It carries no
 * logic.
 */
namespace LMSShared.Model
{
  using System;

  public class GetItemImageResult : DatabaseEntity
  {
      public string ItemName { get; set; }
      public int LogCount { get; set; }
    public string Status { get; set; }
    public int StatusID { get; set; }
    public string Location { get; set; }
    public string locShortName { get; set; }
    public DateTime? CompleteDate { get; set; }
    public DateTime? ReceiveDate { get; set; }
    public string LogSpecification { get; set; }
    public string RowName { get; set; }
    public string YardName { get; set; }
    public int LocationID { get; set; } 
    public int? DocketImageStatus { get; set; }
    public string ProcessedImagePath { get; set; }
    public string FileImage { get; set; }
    public string ItemType { get; set; }
    public int ItemId { get; set; }
    public int orderId { get; set; }
    public int ? CarrierID { get; set; }
    public string Truck { get; set; }
    public string Trailer { get; set; }
    public int TransportModeId { get; set; }
    public bool IsDelivery { get; set; }
    public int? CheckpointId { get; set; }
  }
}
