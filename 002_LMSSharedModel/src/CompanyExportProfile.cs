/*
 * Carries one export profile as seen from a company: the company's ID and names, the profile's
 * name, description and recipients, its type and handler class name, an optional location and an
 * active flag. Holds data only.
 */
namespace LMSShared.Model
{
  using System;

  public class CompanyExportProfile
  {
    public int CompanyID { get; set; }
    public string Company { get; set; }
    public string CompanyShort { get; set; }
    public int ProfileID { get; set; }
    public string ProfileName { get; set; }
    public string ProfileDescription { get; set; }
    public string SendTo { get; set; }
    public string SendCc { get; set; }
    public int TypeID { get; set; }
    public string ClassName { get; set; }
    public string Type { get; set; }
    public string TypeShort { get; set; }
    public int? LocationID { get; set; }
    public string Location { get; set; }
    public string LocationShort { get; set; }
    public bool Active { get; set; }
  }
}
