/*
 * Holds one user's account data for editing and listing, derived from DatabaseEntity. Most
 * settable properties follow one pattern: when the assigned value differs from the stored one,
 * they set the inherited Changed flag and call OnPropertyChanged with the property's name, so
 * assigning the same value does nothing. Display values such as Company, Status and CompanyType
 * are plain auto-properties and never set Changed. The per-location strings are rebuilt from
 * LocationList on every read, and passwordMD5 is computed from Password in the same way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class GetUserResult : DatabaseEntity
    {
        private string _UserName;
        /// <summary>
        /// Strings compare by value, so assigning an equal string held in another instance does not
        /// set Changed; null and "" differ, so replacing null with "" does.
        /// </summary>
        public string UserName
        {
            get { return _UserName; }
            set { if(_UserName != value){_UserName = value; Changed = true; OnPropertyChanged("UserName");} }
        }
        private string _FirstName;
        public string FirstName
        {
            get { return _FirstName; }
            set { if (_FirstName != value) { _FirstName = value;  Changed = true; OnPropertyChanged("FirstName"); } }
        }
        private string _LastName;
        public string LastName
        {
            get { return _LastName; }
            set { if (_LastName != value) { _LastName = value; Changed = true; OnPropertyChanged("LastName"); } }
        }
        private int? _CompanyID;
        /// <summary>
        /// The nullable comparison is lifted: going from null to null counts as unchanged, while
        /// going from null to 0 is a change.
        /// </summary>
        public int? CompanyID
        {
            get { return _CompanyID; }
            set { if (_CompanyID != value) { _CompanyID = value; Changed = true; OnPropertyChanged("CompanyID"); } }
        }
        /// <summary>
        /// Company is not linked to CompanyID, so setting one leaves the other as it was.
        /// </summary>
        public string Company { get; set; }
        public DateTime? LastLoginDate { get; set; }
        private string _EmailAddress;
        public string EmailAddress
        {
            get { return _EmailAddress; }
            set { if (_EmailAddress != value) { _EmailAddress = value;  Changed = true; OnPropertyChanged("EmailAddress"); } }
        }
        private string _Phonenumber;
        public string Phonenumber
        {
            get { return _Phonenumber; }
            set { if (_Phonenumber != value) { _Phonenumber = value;  Changed = true; OnPropertyChanged("Phonenumber"); } }
        }
        private bool? _Suspended;
        public bool? Suspended
        {
            get { return _Suspended; }
            set { if (_Suspended != value) { _Suspended = value; Changed = true; OnPropertyChanged("Suspended"); } }
        }
        public string Status { get; set; }
        private int? _CompanyTypeID;
        public int? CompanyTypeID
        {
            get { return _CompanyTypeID; }
            set { if (_CompanyTypeID != value) { _CompanyTypeID = value; Changed = true; OnPropertyChanged("CompanyTypeID"); } }
        }
        public string CompanyType { get; set; }
        private bool _AllowLMSOnline;
        public bool AllowLMSOnline
        {
            get { return _AllowLMSOnline; }
            // Besides its own notification, this setter also raises one for EmailAddress, even
            // though EmailAddress itself is not changed.
            set { if (_AllowLMSOnline != value) { _AllowLMSOnline = value; Changed = true; OnPropertyChanged("AllowLMSOnline"); OnPropertyChanged("EmailAddress"); } }
        }

        public bool PasswordExpired { get; set; }

        private string _Password;
        public string Password
        {
            get { return _Password; }
            set
            {
                // Any change raises the notification, but Changed is set only when the new
                // password is non-empty, so clearing it to null or "" does not mark the record on
                // its own.
                if (_Password != value)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                    if (!string.IsNullOrEmpty(_Password)) { Changed = true; }
                }
            }
        }
        
        private ObservableCollection<UserLocation> _LocationList;
        public ObservableCollection<UserLocation> LocationList
        {
            get { return _LocationList; }
            set
            {
                // Only assigning a different collection instance counts as a change; adding,
                // removing or editing items in the same ObservableCollection goes through no
                // setter and leaves Changed as it was.
                if (_LocationList != value)
                { 
                    _LocationList = value;
                    Changed = true;
                    OnPropertyChanged("LocationList");
                }
            }
        }
        /// <summary>
        /// The short names are sorted before joining, while the other joined strings keep list
        /// order. Example: items (ShortName "B", ID 5) and (ShortName "A", ID 3) give Locations
        /// "A,B" but LocationIds "5,3", so positions in the two strings do not match.
        /// </summary>
        public string Locations
        {
            get
            {
                string _locations = "";
                // A null list gives "", and so does an empty list, because string.Join over no
                // items returns an empty string.
                if (LocationList != null)
                {
                    _locations = string.Join(",", LocationList.Select(l => l.ShortName).OrderBy(l => l));
                    
                }
                return _locations;
            }
        }
        public string LocationIds
        {
            get
            {
                string _locationIds = "";
                if (LocationList != null)
                {
                    _locationIds = string.Join(",", LocationList.Select(l => l.ID));
                }
                return _locationIds;
            }
        }
        /// <summary>
        /// GroupIds, Counters, ImageScalers, Imagers and OrderApprovers work like LocationIds: each
        /// item's value is turned into text, the values are joined with commas in list order, and
        /// the result is rebuilt on every read.
        /// </summary>
        public string GroupIds
        {
            get
            {
                string groups = "";
                if (LocationList != null)
                {
                    groups = string.Join(",", LocationList.Select(l => l.GroupID));
                }
                return groups;
            }
        }
        public string Counters
        {
            get
            {
                string counter = "";
                if (LocationList != null)
                {
                    counter = string.Join(",", LocationList.Select(l => l.Counter));
                }
                return counter;
            }
        }
        public string ImageScalers
        {
            get
            {
                string scaler = "";
                if (LocationList != null)
                {
                    scaler = string.Join(",", LocationList.Select(l => l.ImageScaler));
                }
                return scaler;
            }
        }
        public string Imagers
        {
            get
            {
                string scaler = "";
                if (LocationList != null)
                {
                    scaler = string.Join(",", LocationList.Select(l => l.Imager));
                }
                return scaler;
            }
        }
        public string OrderApprovers
        {
            get
            {
                string approver = "";
                if (LocationList != null)
                {
                    approver = string.Join(",", LocationList.Select(l => l.OrderApprover));
                }
                return approver;
            }
        }

        /// <summary>
        /// Returns null instead of a hash when Password is null or empty; otherwise it returns
        /// GenerateMD5Hash of the current Password, worked out again on each read.
        /// </summary>
        public string passwordMD5
        {
            get
            {
                if (!string.IsNullOrEmpty(Password))
                {
                    return Password.GenerateMD5Hash();
                }
                return null;
            }
        }
    }
}
