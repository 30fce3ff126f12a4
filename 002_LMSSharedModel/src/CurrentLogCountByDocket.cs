/*
 * Pairs a nullable log count with a float scale rate on a DatabaseEntity row.
 */
namespace LMSShared.Model
{
    public class CurrentLogCountByDocket : DatabaseEntity
    {
        public int? Logcount { get; set; }

        public float ScaleRate { get; set; }
    }
}
