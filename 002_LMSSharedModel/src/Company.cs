/*
 * Holds a company record: type, prefix, addresses, docket and weighbridge validation switches, lot
 * tolerance bounds, label and logo options, and a derived Status. Most editable properties go
 * through setters that compare the new value with the stored one. Only when they differ do they
 * store it, set the inherited Changed flag and call OnPropertyChanged with the property name.
 * Auto-properties such as CompanyType, IsPrincipal, LocationID and the switches near the end
 * bypass that and never set Changed. CompanyLabel, declared alongside, is a plain bag of label
 * formats and logo images with no change tracking.
 */
namespace LMSShared.Model
{
    using System;
    public class Company : DatabaseEntity
    {
        public string CompanyType { get; set; }
        public int CompanyTypeID { get; set; }

        private string _Prefix;
        public string Prefix
        {
            get { return _Prefix; }
            set
            {
                // The check uses the raw value, but the field stores it upper-cased, with null
                // turned into an empty string. So with "ABC" stored, assigning "abc" still counts
                // as a change: it stores "ABC" again, sets Changed and raises the notice.
                // Assigning null when "" is stored does the same. ToUpper follows the current
                // culture.
                if (_Prefix != value)
                {
                    _Prefix = (value ?? string.Empty).ToUpper();
                    Changed = true;
                    OnPropertyChanged("Prefix");
                }
            }
        }

        private string _StreetAddress;
        public string StreetAddress
        {
            get { return _StreetAddress; }
            set
            {
                if (_StreetAddress != value)
                {
                    _StreetAddress = value;
                    Changed = true;
                    OnPropertyChanged("StreetAddress");
                }
            }
        }

        private string _PostalAddress;
        public string PostalAddress
        {
            get { return _PostalAddress; }
            set
            {
                if (_PostalAddress != value)
                {
                    _PostalAddress = value;
                    Changed = true;
                    OnPropertyChanged("PostalAddress");
                }
            }
        }

        private string _City;
        public string City
        {
            get { return _City; }
            set
            {
                if (_City != value)
                {
                    _City = value;
                    Changed = true;
                    OnPropertyChanged("City");
                }
            }
        }
        private string _PostCode;
        public string PostCode
        {
            get { return _PostCode; }
            set
            {
                if (_PostCode != value)
                {
                    _PostCode = value;
                    Changed = true;
                    OnPropertyChanged("PostCode");
                }
            }
        }

        private string _Country;
        public string Country
        {
            get { return _Country; }
            set
            {
                if (_Country != value)
                {
                    _Country = value;
                    Changed = true;
                    OnPropertyChanged("Country");
                }
            }
        }

        private bool? _ValidateDocketNumber;
        public bool? ValidateDocketNumber
        {
            get { return _ValidateDocketNumber; }
            set
            {
                if (_ValidateDocketNumber != value)
                {
                    _ValidateDocketNumber = value;
                    Changed = true;
                    OnPropertyChanged("ValidateDocketNumber");
                }
            }
        }
        /// <summary>
        /// The min and max tolerances and their type ids are four independent nullable values. The
        /// setters check no range or ordering between them, and null is kept as its own value.
        /// </summary>
        private int? _LotMinTolerance;
        public int? LotMinTolerance
        {
            get { return _LotMinTolerance; }
            set
            {
                if (_LotMinTolerance != value)
                {
                    _LotMinTolerance = value;
                    Changed = true;
                    OnPropertyChanged("LotMinTolerance");
                }
            }
        }

        private int? _LotMinToleranceTypeID;
        public int? LotMinToleranceTypeID
        {
            get { return _LotMinToleranceTypeID; }
            set
            {
                if (_LotMinToleranceTypeID != value)
                {
                    _LotMinToleranceTypeID = value;
                    Changed = true;
                    OnPropertyChanged("LotMinToleranceTypeID");
                }
            }
        }

        private int? _LotMaxTolerance;
        public int? LotMaxTolerance
        {
            get { return _LotMaxTolerance; }
            set
            {
                if (_LotMaxTolerance != value)
                {
                    _LotMaxTolerance = value;
                    Changed = true;
                    OnPropertyChanged("LotMaxTolerance");
                }
            }
        }

        private int? _LotMaxToleranceTypeID;
        public int? LotMaxToleranceTypeID
        {
            get { return _LotMaxToleranceTypeID; }
            set
            {
                if (_LotMaxToleranceTypeID != value)
                {
                    _LotMaxToleranceTypeID = value;
                    Changed = true;
                    OnPropertyChanged("LotMaxToleranceTypeID");
                }
            }
        }
        /// <summary>
        /// Like every auto-property in this class, IsPrincipal and IsForestOwner neither set
        /// Changed nor call OnPropertyChanged.
        /// </summary>
        public bool IsPrincipal { get; set; }
        public bool IsForestOwner { get; set; }

        private bool? _PrintPPL;
        public bool? PrintPPL
        {
            get { return _PrintPPL; }
            set
            {
                if (_PrintPPL != value)
                {
                    _PrintPPL = value;
                    Changed = true;
                    OnPropertyChanged("PrintPPL");
                }
            }
        }

        public int? LocationID { get; set; }
        public bool CurrentLocation { get; set; }

        /// <summary>
        /// The logo bytes are held by reference. Editing the array in place is not an assignment,
        /// and this auto-property would not set Changed either way.
        /// </summary>
        public byte[] CompanyLogo { get; set; }
    
        private string _FIPSCode;
        public string FIPSCode
        {
            get { return _FIPSCode; }
            set
            {
                if (_FIPSCode != value)
                {
                    _FIPSCode = value;
                    Changed = true;
                    OnPropertyChanged("FIPSCode");
                }
            }
        }

        /// <summary>
        /// Unlike the nullable ValidateDocketNumber, this flag is a plain bool, so a new Company
        /// reads false rather than null.
        /// </summary>
        private bool _ValidateWeighBridge;
        public bool ValidateWeighBridge
        {
            get { return _ValidateWeighBridge; }
            set
            {
                if (_ValidateWeighBridge != value)
                {
                    _ValidateWeighBridge = value;
                    Changed = true;
                    OnPropertyChanged("ValidateWeighBridge");
                }
            }
        }
        public string fmos { get; set; }
        public string LocationIDs { get; set; }
                
        public bool stosEnabled { get; set; }

        public bool Portconnect { get; set; }

        public string C3ScaleLocation { get; set; }
        /// <summary>
        /// Computed on each read and never stored. Inactivity is checked first, so a principal
        /// whose Active equals false reports "InActive"; otherwise IsPrincipal picks "Principal"
        /// over "Active". No setter here raises a notice for Status itself.
        /// </summary>
        public string Status
        {
            get
            {
                if (Active == false)
                    return "InActive";
                else if (IsPrincipal)
                    return "Principal";
                else
                    return "Active";
            }
        }
        /// <summary>
        /// Starts false, not null, so a fresh Company reports false. A later assignment of null
        /// differs from false and counts as a change.
        /// </summary>
        private bool? _SubSupplierRequired = false;
        public bool? SubSupplierRequired
        {
            get { return _SubSupplierRequired; }
            set
            {
                if (_SubSupplierRequired != value)
                {
                    _SubSupplierRequired = value;
                    Changed = true;
                    OnPropertyChanged("SubSupplierRequired");
                }
            }
        }
        public bool? UseDocketDataProvider { get; set; }
        public bool MixFscLog { get; set; }
    }
    
    /// <summary>
    /// Label printing settings: body, header and footer formats, the two logo images as PCX bytes,
    /// and flags for which to print. It has no base type, so nothing here tracks changes.
    /// </summary>
    public class CompanyLabel
    {
        public string LabelFormat { get; set; }
        public string HeaderLabelFormat { get; set; }
        public string FooterLabelFormat { get; set; }
        public byte[] FSCLogoPCX { get; set; }
        public byte[] CompanyLogoPCX { get; set; }
        public bool printCompanyLogo { get; set; }
        public bool printFscLogo { get; set; }
        public bool FscDocket { get; set; }
    }

}
