/*
 * Names a report and its path, with a selection flag and one flag for each output format.
 */
namespace LMSShared.Model
{
    public class VesselReport
    {
        public string ReportName { get; set; }
        public string ReportPath { get; set; }
        public bool Selected { get; set; }
        public bool pdf { get; set; }
        public bool csv { get; set; }
        public bool excel { get; set; }
    }
}
