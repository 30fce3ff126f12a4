/*
 * Per-group record of boolean flags for the listed applications and the scanner, derived from
 * DatabaseEntity; each flag reads false until set.
 */
namespace LMSShared.Model
{
    public class LMSApplication : DatabaseEntity
    {
        public int GroupID { get; set; }
        public bool LMSOnline { get; set; }
        public bool LMSDesktop { get; set; }
        public bool LMSMobile { get; set; }
        public bool LMSTablet { get; set; }
        public bool LMSMini { get; set; }
        public bool Scanner { get; set; }
        public string GroupName { get; set; }
    }
}
