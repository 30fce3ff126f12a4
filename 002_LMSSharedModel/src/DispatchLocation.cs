/*
 * Dispatch location record with rail and truck flags. Only CurrentMarshallers is change-tracked:
 * it sets Changed and raises PropertyChanged when its value differs. The other properties are
 * plain.
 */
namespace LMSShared.Model
{
    public class DispatchLocation : DatabaseEntity
    {
        public int? LocationID { get; set; }

        public int? DispatchLocationID { get; set; }

        public bool? Rail { get; set; }

        public bool? Truck { get; set; }

        private string _CurrentMarshallers;
        public string CurrentMarshallers {
            get
            {
                return _CurrentMarshallers;
            }
            set
            {
                if (_CurrentMarshallers != value)
                {
                    _CurrentMarshallers = value;
                    this.Changed = true;
                    OnPropertyChanged("CurrentMarshallers");
                }
            }
        }
    }
}
