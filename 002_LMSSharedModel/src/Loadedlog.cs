/*
 * A flat record of one loaded log and its running totals, made only of public fields.
 */
namespace LMSShared.Model
{
    public class Loadedlog
    {
        public int? LogID;
        public int? ReturnCode;
        public int? SaveTryCount;
        public int? Totalloadedlogcount;
        public float? totalloadedVolume;
        public float? totalloadedWeight;
        public int? StatusID;
        public int? ContainerID;
        /// <summary>
        /// Facenumber is the only non-nullable member, so an unset value reads as 0 rather than
        /// null.
        /// </summary>
        public int Facenumber;
        public int? LogSpecId;
        public int? RowID;
        public float? AdjustedWeight;
        public int? LotId;
        public float? LogVolume;
    }
}
