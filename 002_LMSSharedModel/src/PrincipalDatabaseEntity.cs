/*
 * Adds an optional principal id to DatabaseEntity; null means none is set.
 */
namespace LMSShared.Model
{
    public class PrincipalDatabaseEntity : DatabaseEntity
    {
        public int? PrincipalID { get; set; }
    }
}
