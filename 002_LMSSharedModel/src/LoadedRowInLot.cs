/*
 * Plain data holder for one row within a lot: its name, piece count, Jas, open and empty flags,
 * its log specification, rowStatus, and the TargetVolume and Loaded figures. It has no logic;
 * every member is an auto-property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LMSShared.Model
{
    public class LoadedRowInLot
    {
        public int RowID { get; set; }
        public string RowName { get; set; }
        public int? Pcs { get; set; }
        public double? Jas { get; set; }
        public bool Open { get; set; }
        public bool Empty { get; set; }
        public int LogSpecificationID { get; set; }
        public string LogSpecification { get; set; }
        public string rowStatus { get; set; }
        public float TargetVolume { get; set; }
        public float Loaded { get; set; }

    }

}
