/*
 * Port record on DatabaseEntity adding country names, CountryID and a time-zone string. CountryID
 * and TimeZone set Changed only when the new value differs, and unlike the lot and order models
 * they make no OnPropertyChanged call.
 */
using System;

namespace LMSShared.Model
{
    public class PortModel : DatabaseEntity
    {
        public string Country { get; set; }
        public string CountryShort { get; set; }
        private int _CountryID;
        public int CountryID
        {
            get { return _CountryID; }
            set
            {
                if (value != _CountryID)
                {
                    _CountryID = value;
                    Changed = true;
                }
            }
        }
        private string _TimeZone;
        public string TimeZone
        {
            get { return _TimeZone; }
            set
            {
                if (value != _TimeZone)
                {
                    _TimeZone = value;
                    Changed = true;
                }
            }
        }
    }
}
