/*
 * Flags whether a location is enabled, with an optional marshallerlocationid alongside it.
 */
namespace LMSShared.Model
{
  public class EnabledLocation
  {
    public int? LocationId { get; set; }
    public bool Enabled { get; set; }
    public int? marshallerlocationid { get; set; }
  }
}
