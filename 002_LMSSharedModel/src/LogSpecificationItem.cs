/*
 * Extends Logspecification with SED limits, parent IDs, comments and a FIPS code, and shows the
 * inherited ScaleRate as a percentage.
 */
namespace LMSShared.Model
{
    /// <summary>
    /// CLR object class LogSpecification
    /// </summary>
    public class LogSpecificationItem : Logspecification
    {
        public int? MinSED { get; set; }
        public int? MinTolSED { get; set; }
        public int? MaxSED { get; set; }
        public int? MaxTolSED { get; set; }
        public int? AvgSED { get; set; }

        public int? ParentGradeId { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// Reads 0 when ScaleRate is null; writing 12.5 stores 0.125 through the ScaleRate setter,
        /// which ignores negatives and raises a change only on a new value.
        /// </summary>
        public float ScaleRatePercent
        {
            get
            {
                return ScaleRate == null ? 0 : (float)ScaleRate * 100;
            }
            set
            {
                ScaleRate = value / 100;
            }
        }

        /// <summary>
        /// FIPS Code
        /// </summary>
        public string FIPSCode { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        public int? ParentId { get; set; }
    }
}
