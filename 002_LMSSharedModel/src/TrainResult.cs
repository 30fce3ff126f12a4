/*
 * Holds a train record's rail operator and direction. Only InBound and RailOperatorID record edits
 * through Changed, while EmailsDataTransfer and the operator name are plain properties.
 */
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class TrainResult : DatabaseEntity
    {
        public string EmailsDataTransfer { get; set; }
        public string RailOperator { get; set; }
        private bool _InBound = false;
        public bool InBound { get { return _InBound; } set { if (_InBound != value) { _InBound = value; Changed = true; OnPropertyChanged("InBound"); } } }
        private int? _RailOperatorID = null;
        public int? RailOperatorID { get { return _RailOperatorID; } set { if (_RailOperatorID != value) { _RailOperatorID = value; Changed = true; OnPropertyChanged("RailOperatorID"); } } }
    }
}
