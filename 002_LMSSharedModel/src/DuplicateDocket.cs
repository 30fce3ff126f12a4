/*
 * Extends Docketsummary with an existing log count, new row and yard targets, and a
 * duplicate-image flag.
 */
namespace LMSShared.Model
{
  public class DuplicateDocket : Docketsummary
  {
    public int? _NewYardId { get; set; }
    public int? _NewRowID { get; set; }
    public int? ExistingLogCount { get; set; }
    public int? NewRowID { get; set; }
    public int? NewYardId { get; set; }
    public bool DuplicateImageDocket { get; set; }
  }
}
