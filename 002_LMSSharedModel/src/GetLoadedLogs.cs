/*
 * Describes a loaded log: barcode, specification, weight, volume, container, status and image
 * details. Most members are public fields, but VesselLiftID, imagePath and StoredInAzure are
 * auto-properties. Photo holds raw bytes.
 */
namespace LMSShared.Model
{
  using System;

  public class GetLoadedLogs
  {
    public int? LogID;
    public string Barcode;
    public int? LogSpecificationID;
    public float? AdjustedWeight;
    public decimal? LogVolume;
    public int? ContainerID;
    public int? StatusID;
    public DateTime? FetchedDate;
    public float? ScaleRate;
    public int? Loginfo;
    public int? ImageLogCount;
    public bool? IsLogCountFromImage;
    public byte[] Photo;
    public int? VesselLiftID { get; set; }
    public int? LotID;
    public string imagePath { get; set; }
    public bool StoredInAzure { get; set; }
  }
}
