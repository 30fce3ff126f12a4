/*
 * Lift record on a vessel, built on LotPartial and adding lift number, tally, photo and log-image
 * fields, scan and NN counts, times, UOM and Conveyance. ImageLogCount falls back to Scanned
 * whenever it is unset or zero. MatchesLogSpec checks a specification ID against the lift's own
 * and its linked list.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LMSShared.Model
{
    public class VesselLift : LotPartial
    {
        public int? Liftnumber { get; set; }
        public int LotPartialID { get; set; }
        public string MasterTally { get; set; }
        public string PhotoAvailable { get; set; }

        private int? _ImageLogCount = 0;//allow for flagging and autoreset
        public int? ImageLogCount
        {
            get
            {
                // While the field is null or 0, each read copies Scanned: Scanned 12 gives 12.
                // Setting 0 makes the next read take Scanned again, and a null Scanned leaves it
                // null.
                if (!_ImageLogCount.HasValue || _ImageLogCount == 0)
                    _ImageLogCount = Scanned;
                return _ImageLogCount;
            }
            set
            {
                if (_ImageLogCount != value)
                    _ImageLogCount = value;
            }
        }
        public int? Scanned { get; set; }
        public int? NNCount { get; set; }
        public DateTime? Commenced { get; set; }
        public DateTime? Completed { get; set; }
        public string UOM { get; set; }
        public int? LogImageID { get; set; }
        public string LinkedLogSpecIds { get; set; }

        /// <summary>
        /// True when the lift is of the given spec, or its comma-separated LinkedLogSpecIds list
        /// holds it.
        /// </summary>
        public bool MatchesLogSpec(int logSpecificationId)
        {
            // LinkedLogSpecIds "4, 7" matches 7 because each entry is trimmed. Entries are
            // compared as text, so "07" does not match 7, and a null LogSpecificationID never
            // equals the argument.
            return LogSpecificationID == logSpecificationId
                || (LinkedLogSpecIds != null && LinkedLogSpecIds.Split(',').Any(ls => ls.Trim() == logSpecificationId.ToString()));
        }

        public string Conveyance { get; set; }
    }

}
