/*
 * Size code record whose class and dimensions are public fields rather than properties.
 */
namespace LMSShared.Model
{
    public class ContainerSizeCode : DatabaseEntity
    {
        public string Class;
        public float? _Length;
        public float? Width;
        public float? Height;

    }
}
