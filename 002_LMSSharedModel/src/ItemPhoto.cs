/*
 * Describes one photo record derived from DatabaseEntity: the image as bytes or as a path, counts
 * taken from the image, and who uploaded and counted it. No member here sets the inherited Changed
 * flag.
 */
using System;
using System.Collections.Generic;

namespace LMSShared.Model
{
    public class ItemPhoto : DatabaseEntity
    {
        public byte[] Photo { get; set; }
        public int ImageLogCount { get; set; }
        public string UploadUser { get; set; }
        public DateTime? DateTaken { get; set; }
        public string ChangeUsername { get; set; }
        public int? PacketNumber { get; set; }

        public List<LogCountFromImage> Margins { get; set; }

        public string img_path { get; set; }
        public int? Facenumber { get; set; }
        public bool IsLogcountFromImage { get; set; }
        public int? FirstCount { get; set; }
        public string NewId { get; set; }
        public bool StoredInAzure { get; set; }
        /// <summary>
        /// FirstCounterUsername and ProcessedDocketImagePath are public fields, not properties.
        /// </summary>
        public string FirstCounterUsername;
        public string ProcessedDocketImagePath;
    }
}
