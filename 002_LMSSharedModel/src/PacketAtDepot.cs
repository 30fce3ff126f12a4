/*
 * Holds one packet as listed at a depot, with its specification and docket links, colour strings
 * and scanned count; WagonAtDepot keeps a list of these.
 */
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class PacketAtDepot : DatabaseEntity
    {
        public int? LogSpecificationID { get; set; }
        public int? LoadLocationDocketID { get; set; }
        public string PacketNumber { get; set; }

        private string _PacketSelectedColour = "";
        /// <summary>
        /// OnPropertyChanged is called only on an actual change, and Changed is never set here.
        /// </summary>
        public string PacketSelectedColour { get { return _PacketSelectedColour; } set { if (_PacketSelectedColour != value) { _PacketSelectedColour = value; OnPropertyChanged("PacketSelectedColour"); } } }

        public string PacketColor { get; set; } = "#FFFFFFFF";
        public string LogSpec { get; set; }
        public int Scanned { get; set; }
    }
}
