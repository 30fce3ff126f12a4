/*
 * Vehicle record on DatabaseEntity with a location, a vehicle type, two RFID strings and a colour.
 * Every setter except VehicleTypeID compares with its backing field and, only on a difference,
 * stores the value, sets Changed and calls OnPropertyChanged.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace LMSShared.Model
{
    public class Vehicle : DatabaseEntity
    {
        private int _LocationID;
        public int LocationID
        {
            get
            { return _LocationID; }
            set
            {
                // Storing and setting Changed before the call means handlers see both the new
                // value and Changed as true.
                if (_LocationID != value)
                {
                    _LocationID = value;
                    Changed = true;
                    OnPropertyChanged("LocationID");
                }
            }
        }
        /// <summary>
        /// A plain auto-property, so changing the type neither marks the vehicle changed nor calls
        /// OnPropertyChanged.
        /// </summary>
        public int VehicleTypeID { get; set; }
        private string _RFID1;
        public string RFID1
        {
            get
            { return _RFID1; }
            set
            {
                // String == is ordinal and case-sensitive, so "ab" replacing "AB" counts as a
                // change. RFID1 and RFID2 are compared and stored on their own, with no check
                // against each other.
                if (_RFID1 != value)
                {
                    _RFID1 = value;
                    Changed = true;
                    OnPropertyChanged("RFID1");
                }
            }
        }
        private string _RFID2;
        public string RFID2
        {
            get
            { return _RFID2; }
            set
            {
                if (_RFID2 != value)
                {
                    _RFID2 = value;
                    Changed = true;
                    OnPropertyChanged("RFID2");
                }
            }
        }
        private string _Colour;
        public string Colour
        {
            get
            { return _Colour; }
            set
            {
                if (_Colour != value)
                {
                    _Colour = value;
                    Changed = true;
                    OnPropertyChanged("Colour");
                }
            }
        }
    }
}
