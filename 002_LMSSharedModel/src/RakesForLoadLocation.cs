/*
 * Two flat records for rail loading at a location. RakesForLoadLocation carries rake, wagon, wagon
 * load, packet and lift ids, with their names, order numbers, weights, log specification details
 * and status flags, in one object. RakeWagons carries a wagon load's position by wagon and rake
 * order, its packet capacity and count, a colour, and principal, destination and marshaller ids.
 */
using System;
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class RakesForLoadLocation
    {
        public int RakeID { get; set; }
        public int WagonID { get; set; }
        public int WagonloadID { get; set; }
        public int? TrainID { get; set; }
        public int PacketID { get; set; }
        public int? LiftID { get; set; }
        public string RakeName { get; set; }

        public string WagonNumber { get; set; }
        public string PacketNumber { get; set; }
        public int? PrincipalID { get; set; }
        public int? DestinationLocationID { get; set; }

        /// <summary>
        /// RakeSequence orders rakes and WagonLoadSequence orders wagon loads. MaxPackets here is
        /// non-nullable and reads 0 when unset, unlike the nullable MaxPackets in RakeWagons.
        /// </summary>
        public int RakeSequence { get; set; }
        public int WagonLoadSequence { get; set; }
        public int MaxPackets { get; set; }

        public int? PacketOpID { get; set; }

        public bool ShouldUseLoadrite { get; set; }

        public int? LoadLocationDocketID { get; set; }
        /// <summary>
        /// WagonMaxWeight is a non-nullable float while LiftWeight is nullable, so a missing lift
        /// weight stays null rather than 0.
        /// </summary>
        public float WagonMaxWeight { get; set; }
        public float? LiftWeight { get; set; }
        public int? LiftRowID { get; set; }
        public bool LoadComplete { get; set; }
        public DateTime? LiftCreateDate { get; set; }
        public int? LogSpecificationID { get; set; }
        public string Species { get; set; }
        public string Grade { get; set; }
        public string Treatment { get; set; }
        public float? SaleLength { get; set; }
        public float? CutLength { get; set; }
        public int? UOMID { get; set; }
        /// <summary>
        /// These three flags are nullable, so null stays distinct from false.
        /// </summary>
        public bool? LoadOperation { get; set; }
        public bool? UsedScales { get; set; }
        public bool? PacketRemovable { get; set; }
        public int RailOperatorID { get; set; }
        public float? AvgPieceSize { get; set; }
        
    }

    public class RakeWagons
    {
        public int WagonLoadID { get; set; }
        public int RakeID { get; set; }
        public int WagonOrder { get; set; }
        public int RakeOrder { get; set; }
        public int WagonID { get; set; }
        public string WagonNumber { get; set; }
        public int RailOperatorID { get; set; }
        public int? MaxPackets { get; set; }
        public int? PacketsLoaded { get; set; }
        public string SelectedColor { get; set; }
        public int? PrincipalID { get; set; }
        public int? DestinationLocationID { get; set; }
        public int? RecipientMarshallerID { get; set; }
    }
}
