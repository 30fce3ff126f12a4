/*
 * Extends LotData with ReceivePortID. Setting it to a different value marks the object Changed and
 * calls OnPropertyChanged, while assigning the same value again does nothing.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace LMSShared.Model
{
    public class UnloadLotData : LotData
    {
        private Nullable<int> _ReceivePortID;
        public Nullable<int> ReceivePortID
        {
            get
            { return _ReceivePortID; }
            set
            {
                if (_ReceivePortID != value)
                {
                    _ReceivePortID = value;
                    Changed = true;
                    OnPropertyChanged("ReceivePortID");
                }
            }
        }
    }
}
