/*
 * Models a location for one user: printer, owner, time zone, codes, many docket and check flags,
 * and the user's group and permission flags. Most backed properties act only on a real change,
 * calling OnPropertyChanged before setting the inherited Changed flag. The plain auto-properties
 * record nothing. UserCompanies is derived from UserCompaniesList whenever that list is present;
 * otherwise it falls back to its last stored string.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class UserLocation : DatabaseEntity
    {
        public string OriginalShortName { get; set; }
        public int TypeID { get; set; }
        /// <summary>
        /// Strings compare ordinally, so a change in letter case alone still sets Changed.
        /// </summary>
        private string _TicketPrinterAddress = null;
        public string TicketPrinterAddress { get { return _TicketPrinterAddress; } set { if (_TicketPrinterAddress != value) { _TicketPrinterAddress = value; OnPropertyChanged("TicketPrinterAddress"); Changed = true; } } }
        public int? TicketPrinterType { get; set; }

        private int? _OwnerID = null;
        public int? OwnerID { get { return _OwnerID; } set { if (_OwnerID != value) { _OwnerID = value; OnPropertyChanged("OwnerID"); Changed = true; } } }
        public string OwnerShort { get; set; }

        private string _TimeZoneID = null;
        public string TimeZoneID { get { return _TimeZoneID; } set { if (_TimeZoneID != value) { _TimeZoneID = value; OnPropertyChanged("TimeZoneID"); Changed = true; } } }

        private bool? _Fsc = null;
        /// <summary>
        /// A nullable bool has three states, so moving between null and false counts as a change.
        /// </summary>
        public bool? Fsc { get { return _Fsc; } set { if (_Fsc != value) { _Fsc = value; OnPropertyChanged("Fsc"); Changed = true; } } }

        private string _LocationEmail = null;
        public string LocationEmail { get { return _LocationEmail; } set { if (_LocationEmail != value) { _LocationEmail = value; OnPropertyChanged("LocationEmail"); Changed = true; } } }

        private string _ProfitCentreCode = null;
        public string ProfitCentreCode { get { return _ProfitCentreCode; } set { if (_ProfitCentreCode != value) { _ProfitCentreCode = value; OnPropertyChanged("ProfitCentreCode"); Changed = true; } } }

        private bool _ManualCountUpdatable = false;
        public bool ManualCountUpdatable { get { return _ManualCountUpdatable; } set { if (_ManualCountUpdatable != value) { _ManualCountUpdatable = value; OnPropertyChanged("ManualCountUpdatable"); Changed = true; } } }

        /// <summary>
        /// CompanyRequired defaults to true and, like the other auto-properties, does not touch
        /// Changed when assigned.
        /// </summary>
        public bool CompanyRequired { get; set; } = true;
        private bool _OnlyTruckInDocket = false;
        public bool OnlyTruckInDocket { get { return _OnlyTruckInDocket; } set { if (_OnlyTruckInDocket != value) { _OnlyTruckInDocket = value; OnPropertyChanged("OnlyTruckInDocket"); Changed = true; } } }
        private bool _OnlyTruckOutDocket = false;
        public bool OnlyTruckOutDocket { get { return _OnlyTruckOutDocket; } set { if (_OnlyTruckOutDocket != value) { _OnlyTruckOutDocket = value; OnPropertyChanged("OnlyTruckOutDocket"); Changed = true; } } }
        private bool _OnlyRailInDocket = false;
        public bool OnlyRailInDocket { get { return _OnlyRailInDocket; } set { if (_OnlyRailInDocket != value) { _OnlyRailInDocket = value; OnPropertyChanged("OnlyRailInDocket"); Changed = true; } } }
        private bool _OnlyRailOutDocket = false;
        public bool OnlyRailOutDocket { get { return _OnlyRailOutDocket; } set { if (_OnlyRailOutDocket != value) { _OnlyRailOutDocket = value; OnPropertyChanged("OnlyRailOutDocket"); Changed = true; } } }
        private string _KiwiRailLocationCode = null;
        public string KiwiRailLocationCode { get { return _KiwiRailLocationCode; } set { if (_KiwiRailLocationCode != value) { _KiwiRailLocationCode = value; OnPropertyChanged("KiwiRailLocationCode"); Changed = true; } } }
        private string _FIPSCode = null;
        public string FIPSCode { get { return _FIPSCode; } set { if (_FIPSCode != value) { _FIPSCode = value; OnPropertyChanged("FIPSCode"); Changed = true; } } }
        private bool _ForceLengthCheck = false;
        public bool ForceLengthCheck { get { return _ForceLengthCheck; } set { if (_ForceLengthCheck != value) { _ForceLengthCheck = value; OnPropertyChanged("ForceLengthCheck"); Changed = true; } } }
        private bool _DPLanguage = false;
        public bool DPLanguage { get { return _DPLanguage; } set { if (_DPLanguage != value) { _DPLanguage = value; OnPropertyChanged("DPLanguage"); Changed = true; } } }
        private string _UNPortCode = null;
        public string UNPortCode { get { return _UNPortCode; } set { if (_UNPortCode != value) { _UNPortCode = value; OnPropertyChanged("UNPortCode"); Changed = true; } } }
        /// <summary>
        /// ForwardDocket starts at false, not null, even though its type allows null.
        /// </summary>
        public bool? ForwardDocket { get; set; } = false;
        public int? UserID { get; set; }
        public int? GroupID { get; set; }
        public string GroupName { get; set; }
        public int? Metric { get; set; }
        public bool? Counter { get; set; }
        public bool? OrderApprover { get; set; }
        public bool? Imager { get; set; }
        public bool? ImageScaler { get; set; }

        /// <summary>
        /// MasterLocationId is a plain int, unlike UserCompany's nullable one, so a missing value
        /// reads as 0.
        /// </summary>
        public int MasterLocationId { get; set; }

        /// <summary>
        /// Backing store for UserCompanies; the getter overwrites it from UserCompaniesList
        /// whenever that list is not null.
        /// </summary>
        private string _UserCompanies = "";

        private ObservableCollection<UserCompany> _UserCompaniesList = null;
        /// <summary>
        /// Assigning the list always notifies, even when it is the same list, and leaves Changed
        /// alone. It notifies only under this name, not under UserCompanies.
        /// </summary>
        public ObservableCollection<UserCompany> UserCompaniesList { get { return _UserCompaniesList; } set { _UserCompaniesList = value; OnPropertyChanged("UserCompaniesList"); } }
        
        public string UserCompanies
        {
            get
            {
                // When there is no list, the getter returns whatever was last set or computed,
                // starting from the empty string.
                if (UserCompaniesList != null)
                {
                    // Builds a sorted, comma-separated list of distinct short names. Short names
                    // B, A, B give "A,B", and an empty list gives an empty string. OrderBy uses
                    // the default culture-aware string order, and a null name joins as an empty
                    // entry.
                    _UserCompanies = String.Join(",", UserCompaniesList.DistinctBy(c => c.ShortName).Select(c => c.ShortName).OrderBy(c => c));
                }
                return _UserCompanies;
            }
            set
            {
                // There is no equality check, so every assignment notifies and sets Changed; while
                // UserCompaniesList is non-null, the value stored here is replaced on the next
                // read.
                _UserCompanies = value;
                OnPropertyChanged("UserCompanies");
                Changed = true;
            }
        }

        private bool _IsDepot = false;
        public bool IsDepot { get { return _IsDepot; } set { if (_IsDepot != value) { _IsDepot = value; OnPropertyChanged("IsDepot"); Changed = true; } } }
        private int _WeightUnitID = 0;
        /// <summary>
        /// WeightUnitID starts at 0, and setting 0 again records nothing.
        /// </summary>
        public int WeightUnitID { get { return _WeightUnitID; } set { if (_WeightUnitID != value) { _WeightUnitID = value; OnPropertyChanged("WeightUnitID"); Changed = true; } } }
        
        private bool _HasShadowRow = false;
        public bool HasShadowRow { get { return _HasShadowRow; } set { if (_HasShadowRow != value) { _HasShadowRow = value; OnPropertyChanged("HasShadowRow"); Changed = true; } } }
        private bool _RowDocket = false;
        public bool RowDocket { get { return _RowDocket; } set { if (_RowDocket != value) { _RowDocket = value; OnPropertyChanged("RowDocket"); Changed = true; } } }
    }
}
