/*
 * Entity with a FirstCount, its counter, start and end times held as strings, and an optional
 * countSpeed.
 */
namespace LMSShared.Model
{
    public class LogcountFromImageStats : DatabaseEntity
    {
        public int FirstCount { get; set; }

        public string CountStartDateTime { get; set; }

        public string CountEndDateTime { get; set; }

        public double? countSpeed { get; set; }

        public string FirstCounter { get; set; }
    }
}
