/*
 * Defines a delay type for a location: source, type and detail, each as display text beside an id,
 * plus a mobile flag, the creating user and a derived Status. The id and Mobile setters set the
 * inherited Changed flag only when the value differs. Unlike the other models, they call no
 * OnPropertyChanged. JobDelay derives from this class.
 */
using System;

namespace LMSShared.Model
{
    public class DelayTypeDefinition : DatabaseEntity
    {
        /// <summary>
        /// The text fields are plain; only the matching ids are tracked, so changing Source alone
        /// leaves Changed untouched.
        /// </summary>
        public string Source { get; set; }
        private int _SourceID;
        public int SourceID
        {
            get { return _SourceID; }
            set
            {
                if (_SourceID != value)
                {
                    _SourceID = value;
                    Changed = true;
                }
            }
        }
        public string Location { get; set; }
        private int _LocationID;
        public int LocationID
        {
            get { return _LocationID; }
            set
            {
                if (_LocationID != value)
                {
                    _LocationID = value;
                    Changed = true;
                }
            }
        }
        public string Type { get; set; }
        private int _TypeID;
        public int TypeID
        {
            get { return _TypeID; }
            set
            {
                if (_TypeID != value)
                {
                    _TypeID = value;
                    Changed = true;
                }
            }
        }
        public string Detail { get; set; }
        private int _DetailID;
        public int DetailID
        {
            get { return _DetailID; }
            set
            {
                if (_DetailID != value)
                {
                    _DetailID = value;
                    Changed = true;
                }
            }
        }
        private bool _Mobile;
        public bool Mobile
        {
            get { return _Mobile; }
            set
            {
                if (_Mobile != value)
                {
                    _Mobile = value;
                    Changed = true;
                }
            }
        }
        /// <summary>
        /// CreateUser is untracked as well.
        /// </summary>
        public string CreateUser { get; set; }
        /// <summary>
        /// Computed on read: "INACTIVE" only when Active equals false, otherwise "ACTIVE".
        /// </summary>
        public string Status
        {
            get
            {
                var statusStr = "ACTIVE";
                if (Active == false)
                    statusStr = "INACTIVE";
                return statusStr;
            }
        }

    }
}
