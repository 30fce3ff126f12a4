/*
 * Maps one input column index to an output column under a profile, with format, multiplier and
 * required flag; FormatString alone calls OnPropertyChanged when set.
 */
namespace LMSShared.Model
{
    public class ImportMappingsModel : DatabaseEntity
    {        
        public int ProfileID { get; set; }
        public int InputColumnIndex { get; set; }
        public string OutputColumn { get; set; }
        public string DataFormat { get; set; }
        private string _FormatString;
        public string FormatString
        {
            get
            {
                return _FormatString;
            }
            set
            {
                // No equality check, so every assignment notifies, including one that repeats the
                // current value.
                _FormatString = value;
                OnPropertyChanged("FormatString");
            }
        }
        public float? Multiplier { get; set; }
        public bool Required { get; set; }
    }
}
