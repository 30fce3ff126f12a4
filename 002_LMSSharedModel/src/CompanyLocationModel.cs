/*
 * Holds one company's settings at one location: label formats and logo images with print flags,
 * sender, receiver and freight-payer codes, location names, and scale and docket options. The
 * string format and code setters compare the new value with the stored one. Only on a difference
 * do they store it, set the inherited Changed flag and call OnPropertyChanged. The two print flags
 * set Changed on every assignment, and the auto-properties never set it.
 */
namespace LMSShared.Model
{
    public class CompanyLocationModel : DatabaseEntity
    {

        public int CompanyID { get; set; }
        public int LocationID { get; set; }
        private string _LabelFormat;
        public string LabelFormat
        {
            get { return _LabelFormat; }
            set
            {
                if (_LabelFormat != value)
                {
                    _LabelFormat = value;
                    Changed = true;
                    OnPropertyChanged("LabelFormat");
                }
            }
        }

        /// <summary>
        /// Logo bytes are plain auto-properties held by reference. Nothing in this class keeps
        /// LabelCompanyLogoByte and CompanyLogoPCX, or LabelFscLogoByte and FscLogoPCX, in step
        /// with each other.
        /// </summary>
        public byte[] LabelCompanyLogoByte { get; set; }

        private bool _PrintCompanyLogo;
        public bool PrintCompanyLogo
        {
            get { return _PrintCompanyLogo; }
            set
            {
                // There is no equality check here, so assigning the current value still sets
                // Changed and raises the notice. For example, setting true over true marks the
                // entity changed.
                _PrintCompanyLogo = value;
                Changed = true;
                OnPropertyChanged("PrintCompanyLogo");

            }
        }

        public byte[] LabelFscLogoByte { get; set; }

        private bool _PrintFScLogo;
        public bool PrintFScLogo
        {
            get { return _PrintFScLogo; }
            set
            {
                // Same unconditional pattern as PrintCompanyLogo: any assignment, even of the
                // stored value, sets Changed.
                _PrintFScLogo = value;
                Changed = true;
                OnPropertyChanged("PrintFScLogo");
            }
        }

        private string _SenderCode;
        public string SenderCode
        {
            get { return _SenderCode; }
            set
            {
                if (_SenderCode != value)
                {
                    _SenderCode = value;
                    Changed = true;
                    OnPropertyChanged("SenderCode");
                }
            }
        }
        private string _ReceiverCode;
        public string ReceiverCode
        {
            get { return _ReceiverCode; }
            set
            {
                if (_ReceiverCode != value)
                {
                    _ReceiverCode = value;
                    Changed = true;
                    OnPropertyChanged("ReceiverCode");
                }
            }
        }
        private string _FreightPayerCode;
        public string FreightPayerCode
        {
            get { return _FreightPayerCode; }
            set
            {
                if (_FreightPayerCode != value)
                {
                    _FreightPayerCode = value;
                    Changed = true;
                    OnPropertyChanged("FreightPayerCode");
                }
            }
        }

        public byte[] CompanyLogoPCX { get; set; }
        public byte[] FscLogoPCX { get; set; }

        private string _HeaderLabelFormat;
        public string HeaderLabelFormat
        {
            get { return _HeaderLabelFormat; }
            set
            {
                if (_HeaderLabelFormat != value)
                {
                    _HeaderLabelFormat = value;
                    Changed = true;
                    OnPropertyChanged("HeaderLabelFormat");
                }
            }
        }

        private string _FooterLabelFormat;
        public string FooterLabelFormat
        {
            get { return _FooterLabelFormat; }
            set
            {
                if (_FooterLabelFormat != value)
                {
                    _FooterLabelFormat = value;
                    Changed = true;
                    OnPropertyChanged("FooterLabelFormat");
                }
            }
        }
        /// <summary>
        /// These location names sit beside LocationID as separate text, and nothing here derives
        /// them from it.
        /// </summary>
        public string Location { get; set; }
        public string LocationShort { get; set; }

        /// <summary>
        /// Enabled is text rather than a bool. Like the switches after it, it is untracked, and
        /// assigning it does not set Changed.
        /// </summary>
        public string Enabled { get; set; }
        public bool AllowImageBasedScale { get; set; }
        public bool ScaleForC3 { get; set; }

        public bool UseDocketDataProvider { get; set; }

        public bool MixFscLog { get; set; }

    }

    
}
