/*
 * Plain record with a LogImageID, left and top margins as doubles and an UnloadedLog flag.
 */
namespace LMSShared.Model
{
    public class LogCountFromImage
    {
        public int ID { get; set; }

        public int LogImageID { get; set; }

        public double MarginLeft { get; set; }

        public double MarginTop { get; set; }

        public bool UnloadedLog { get; set; }
    }
}
