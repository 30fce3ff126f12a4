/*
 * A plain record for one lift of a packet, with its weight, time and flags for loading and use of
 * scales; it does not derive from DatabaseEntity and tracks no changes.
 */
using System;

namespace LMSShared.Model
{
    public class Lift
    {
        public int ID { get; set; }
        public string ShortName { get; set; }
        public string FullName { get; set; }
        public bool Active { get; set; }
        public float Weight { get; set; }
        /// <summary>
        /// DtTime keeps an offset, while DateTimeString holds a separate text form; neither is
        /// derived from the other here.
        /// </summary>
        public DateTimeOffset? DtTime { get; set; }
        public int OriginRowId { get; set; }
        public int PacketId { get; set; }
        public bool LoadOperation { get; set; }
        public bool UsedScales { get; set; }
        public string DateTimeString { get; set; }
        public string PackedOpID { get; set; }
        public int ReturnResult { get; set; }
    }
}
