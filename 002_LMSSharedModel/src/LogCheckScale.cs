/*
 * Sets a log's original scaling beside a check scaling: original SED, condition and volume, the
 * check values and their differences, and who scaled each and when.
 */
using System;

namespace LMSShared.Model
{
    public class LogCheckScale : DatabaseEntity
    {
        public int LogID { get; set; }

        public string Barcode { get; set; }

        public int RowID { get; set; }

        public string YardName { get; set; }

        public string RowName { get; set; }

        public float? SED1inCM { get; set; }

        public float? SED2inCM { get; set; }

        public float? AvgSEDinCM { get; set; }

        public string Condition { get; set; }

        /// <summary>
        /// Non-nullable float reading 0 when unset, whereas CheckVolume can be null.
        /// </summary>
        public float Volume { get; set; }

        public float? CheckSED1inCM { get; set; }

        public float? CheckSED2inCM { get; set; }

        public float? CheckAvgSEDinCM { get; set; }

        /// <summary>
        /// Stored as given; nothing here derives the differences from the scaled and check figures,
        /// so whoever fills the record must keep them consistent.
        /// </summary>
        public float? DiffAvgSEDinCM { get; set; }

        public string CheckCondition { get; set; }

        public float? CheckVolume { get; set; }

        public float? DiffVolume { get; set; }

        public DateTime? ScaleDate { get; set; }

        public string ScaleUser { get; set; }

        public DateTime? CheckScaleDate { get; set; }

        public string CheckScaleUser { get; set; }

        public string DocketNumber { get; set; }
    }
}
