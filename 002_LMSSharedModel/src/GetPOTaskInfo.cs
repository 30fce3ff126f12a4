/*
 * A public-field record of a task's rows, yard and target specification, with its scanned count
 * and volume set against a target volume.
 */
namespace LMSShared.Model
{
  public class GetPOTaskInfo
  {
    public int TaskNumber;
    public string RowName;
    public string TargetRow;
    public int? RowID;
    public string YardName;
    public int? TargetRowID;
    public int TargetLogSpecID;
    public float? VolumeScanned;
    public int? ScannedCount;
    public float? TargetVolume;

  }
}
