/*
 * Describes one wagon in a rake with its owner and packet counts, and derives a colour by
 * comparing two of those counts. SelectedColor and PacketCountWithLogCount announce their changes,
 * while PacketCountWithLogSpec stores new values silently. As a result, only a change to
 * PacketCountWithLogCount makes bindings re-read PacketCountWithLogSpecColour.
 */
namespace LMSShared.Model
{
    public class WagonsForActiveRake : DatabaseEntity
    {
        public int WagonLoadID { get; set; }
        public int RakeID { get; set; }
        public int Sequence { get; set; }
        public int WagonID { get; set; }
        public string WagonNumber { get; set; }
        public int RailOperatorID { get; set; }
        public int? PrincipalID { get; set; }
        public string Principal { get; set; }
        public int MaxPacketForRake { get; set; }

        /// <summary>
        /// Default colour string for a new wagon; the setter below notifies only when the value
        /// actually changes.
        /// </summary>
        private string _SelectedColor = "#00FFFFFF";
        public string SelectedColor
        {
            get { return _SelectedColor; }
            set
            {
                if (_SelectedColor != value)
                {
                    _SelectedColor = value;
                    OnPropertyChanged("SelectedColor");
                }
            }
        }

        private int? _PacketCountWithLogSpec = 0;
        public int? PacketCountWithLogSpec
        {
            get
            {
                return _PacketCountWithLogSpec;
            }
            set
            {
                if (_PacketCountWithLogSpec != value)
                {
                    _PacketCountWithLogSpec = value;
                }
            }
        }

        private int? _PacketCountWithLogCount = 0;
        public int? PacketCountWithLogCount
        {
            get
            {
                return _PacketCountWithLogCount;
            }
            set
            {
                if (_PacketCountWithLogCount != value)
                {
                    _PacketCountWithLogCount = value;
                    // Raises the notice for the computed colour rather than for this property,
                    // because the colour depends on this count.
                    OnPropertyChanged("PacketCountWithLogSpecColour");
                }
            }
        }

        public string PacketCountWithLogSpecColour
        {
            get
            {
                // This is a lifted comparison: if either count is null, the test is false and the
                // second colour is returned. For example, 5 against 3 gives the first colour,
                // while 3 against 3 or null against 3 gives the second.
                if (PacketCountWithLogSpec > PacketCountWithLogCount)
                {
                    return "#FF0000FF";
                }
                else
                {
                    return "#FFFF0000";
                }
            }

        }
    }
}
