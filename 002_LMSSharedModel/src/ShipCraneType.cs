/*
 * Crane type record on DatabaseEntity with one extra integer, MaxJAS.
 */
namespace LMSShared.Model
{
    public class ShipCraneType : DatabaseEntity
    {
        public int MaxJAS { get; set; }
    }
}
