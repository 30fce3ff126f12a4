/*
 * A name and email pair carried on the DatabaseEntity base.
 */
namespace LMSShared.Model
{
  public class EmailData : DatabaseEntity
  {
    public string Name { get; set; }
    public string Email { get; set; }
  }
}
