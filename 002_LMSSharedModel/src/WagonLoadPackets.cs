/*
 * Carries one packet loaded onto a rail wagon: its docket, log specification, owner and weight
 * details, plus a display colour. Every value is a plain auto-property except
 * PacketSelectedColour, the only one that raises a change notice through the base class's
 * OnPropertyChanged.
 */
using System;

namespace LMSShared.Model
{
    public class WagonLoadPackets : DatabaseEntity
    {
        /// <summary>
        /// Starts with a fixed colour string, so a new packet already has a colour before any is
        /// set.
        /// </summary>
        private string _PacketSelectedColour = "#FF0000FF"; 

        public int? LoadLocationDocketID { get; set; }
        public int? DestinationLocationDocketID { get; set; }
        public int WagonLoadID { get; set; }
        public int LogCount { get; set; }
        public string DocketNumber { get; set; }
        public DateTime? FellDate { get; set; }
        public string LogSpec { get; set; }
        public int? LogSpecificationID { get; set; }
        public int? PrincipalID { get; set; }

        public string PacketSelectedColour
        {
            get { return _PacketSelectedColour; }
            // A value is stored and announced only when it differs, so setting the same colour
            // twice raises a single notice.
            set
            {
                if (_PacketSelectedColour != value)
                {
                    _PacketSelectedColour = value;
                    OnPropertyChanged("PacketSelectedColour");
                } 
            }
        }

        public int? ForestOwnerID { get; set; }
        public string LoggingCrew { get; set; }
        public float? AvgPieceSize { get; set; }
        public string OpID { get; set; }
        public string WagonNumber { get; set; }
        public float? MaxGrossWeight { get; set; }
        public float? NetWeight { get; set; }
        public float? TareWeight { get; set; }
        public int Sequence { get; set; }
    }
}
