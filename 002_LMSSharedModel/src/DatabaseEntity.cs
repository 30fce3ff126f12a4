/*
 * Base class for the model records. It offers a Changed flag, INotifyPropertyChanged through
 * OnPropertyChanged, and shared identity, naming and audit members. Derived setters must call
 * OnPropertyChanged and set Changed themselves. The members here do this in varying ways: some
 * check for equality first, some always notify, and some always mark the record changed.
 */
using System;
using System.ComponentModel;

namespace LMSShared.Model
{
    // Any database entity implements this in order to take advantage of the
    // the code that manages this functionality in various places
    public class DatabaseEntity : INotifyPropertyChanged
    {
        private int? _MarshallerId;
        public int? MarshallerId
        {
            get { return _MarshallerId; }
            set
            {
                if (_MarshallerId != value)
                {
                    _MarshallerId = value;
                    this.OnPropertyChanged("MarshallerId");
                    this.Changed = true;
                }
            }
        }
        public string Marshaller { get; set; }
        public string ChangeUser { get; set; }
        public DateTime?  CreateDate { get; set; }
        public DateTime? ChangeDate { get; set; }
        public string ChangeType { get; set; }
        private bool _Changed;
        /// <summary>
        /// Changed raises no PropertyChanged, so anything bound to it is not told when it flips;
        /// the inequality check only skips a redundant write.
        /// </summary>
        public bool Changed
        {
            get { return _Changed; }
            set
            {
                if(_Changed != value)
                {
                    _Changed = value;
                }
            }
        }
        private bool _Selected;
        /// <summary>
        /// Exposed as bool? but stored as bool, so null is saved as false. A null assignment skips
        /// the early return and always raises PropertyChanged. Selected never touches Changed.
        /// </summary>
        public bool? Selected
        {
            get => this._Selected;
            set
            {
                bool? selected = value;
                if (this._Selected == selected.GetValueOrDefault() && selected.HasValue)
                    return;
                this._Selected = value.GetValueOrDefault();
                this.OnPropertyChanged(nameof(Selected));
            }
        }

        public string CompositeName
        {
            get
            {
                // With both names null the result is " - ".
                return $"{this.ShortName} - {this.FullName}";
            }
        }
        /// <summary>
        /// IDs start at -1, so a new entity reports IsIdValid false until a positive ID is
        /// assigned.
        /// </summary>
        private int? _ID = -1;
        public int? ID {
            get
            {
                return _ID;
            }
            set
            {
                // There is no equality check and no Changed here: every assignment raises both ID
                // and IsIdValid, since the latter is derived from ID.
                _ID = value;
                OnPropertyChanged("ID");
                OnPropertyChanged("IsIdValid");
            }
        }

        public bool IsIdValid => this.ID.GetValueOrDefault() > 0;

        private string _FullName;
        public string FullName {
            get
            {
                return _FullName;
            }
            set
            {
                // Non-empty names are trimmed; every assignment sets Changed even when the value
                // is unchanged, and ShortName and Description behave the same way.
                if (!string.IsNullOrEmpty(value))
                    value = value.Trim();
                _FullName = value;
                OnPropertyChanged("FullName");
                Changed = true;
            }
        }
        private string _ShortName;
        public string ShortName
        {
            get
            {
                return _ShortName;
            }
            set
            {
                // The value is upper-cased then trimmed, so " abc " becomes "ABC".
                if (!string.IsNullOrEmpty(value))
                    value = value.ToUpper().Trim();
                _ShortName = value;
                OnPropertyChanged("ShortName");
                Changed = true;
            }
        }
        private string _Description;
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
                Changed = true;
            }
        }
        private bool? _Active = true;
        public bool? Active
        {
            get => this._Active;
            set
            {
                bool? active = value;
                // Nullable equality treats null == null as equal, so reassigning the same value,
                // null included, returns early without notifying.
                if (this._Active == active)
                    return;
                this._Active = value;
                this.OnPropertyChanged(nameof(Active));
                this.Changed = true;
            }
        }

        public string LastModifiedBy
        {
            get => $"Last modified by: {this.ChangeUser}";
        }

        public string LastModifiedDate
        {
            get
            {
                // Reading this property has a side effect: a missing CreateDate is set to now, so
                // it becomes fixed at first read. ChangeDate wins when present, shown as
                // day/month/year with 24-hour time.
                if (!this.CreateDate.HasValue)
                    this.CreateDate = new DateTime?(DateTime.Now);
                return $"Date modified: {(this.ChangeDate.HasValue ? this.ChangeDate.GetValueOrDefault() : this.CreateDate.Value).ToString("dd/MM/yyyy HH:mm")}";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // With no subscribers the invoke is skipped.
            this.PropertyChanged?.Invoke((object)this, new PropertyChangedEventArgs(name));
        }

        public int ChangeTypeID { get; set; }
    }
}
