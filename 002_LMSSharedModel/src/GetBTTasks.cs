/*
 * A public-field record of a task with its target row, target specification, pieces and NNCount.
 */
namespace LMSShared.Model
{
  public class GetBTTasks
  {
    public int ID;
    public int? TargetRowID;
    public string RowName;
    public int TargetLogSpecId;
    public int? Pieces;
    public int? NNCount;
  }
}
