/*
 * Describes one named checkpoint at a location. CheckpointName sets Changed and raises a
 * notification only when given a different value, while LocationID is a plain property that marks
 * nothing.
 */
namespace LMSShared.Model
{
    public class LocationCheckpoint : DatabaseEntity
    {
        private string _CheckpointName;
        public string CheckpointName
        {
            get { return _CheckpointName; }
            set
            {
                if (_CheckpointName != value)
                {
                    _CheckpointName = value;
                    Changed = true;
                    OnPropertyChanged("CheckpointName");
                }
            }
        }

        public int LocationID { get; set; }
    }
}
