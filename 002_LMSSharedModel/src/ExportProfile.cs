/*
 * Holds one export profile: its name, handler class name, type ID and name, To and Cc recipients,
 * description and active flag.
 */
namespace LMSShared.Model
{
  using System;

  public class ExportProfile
  {
    public int ID { get; set; }
    public string ProfileName { get; set; }
    public string ClassName { get; set; }
    public int TypeID { get; set; }
    public string Type { get; set; }
    public string SendTo { get; set; }
    public string SendCc { get; set; }
    public string Description { get; set; }
    public bool Active { get; set; }
  }
}
