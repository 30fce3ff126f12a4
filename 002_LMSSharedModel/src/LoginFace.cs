/*
 * Plain record linking a FaceId to a log's ID, Barcode, LogSpec and grade IDs, logspec text,
 * volume and weight.
 */
namespace LMSShared.Model
{
    public class LoginFace
    {
        public int FaceId { get; set; }

        public int LogId { get; set; }

        public int LogSpecId { get; set; }

        public int GradeId { get; set; }

        public string logspec { get; set; }

        public float Logvolume { get; set; }

        public string Barcode { get; set; }

        public float LogWeight { get; set; }
    }
}
