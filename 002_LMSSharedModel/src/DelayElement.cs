/*
 * A delay element entity that adds only its element type id to DatabaseEntity.
 */
namespace LMSShared.Model
{
    public class DelayElement : DatabaseEntity
    {
        public int DelayElementTypeID { get; set; }
    }
}
