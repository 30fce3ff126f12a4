/*
 * Public-field carrier for one log: IDs, lot, spec, container, phyto, volume and weight, save and
 * return codes, plus totals such as Totalloadedlogcount and ScaleRate; only VesselLiftID is a
 * property.
 */
namespace LMSShared.Model
{
    public class LogsInOrderToLoad
    {
        public int? LogID;
        public string Barcode;
        public int? LotID;
        public string LotNumber;
        public int? LogSpecificationID;
        public int? VesselLiftID { get; set; }
        public float? AdjustedWeight;
        public bool? PhytoPassed;
        public float? LogVolume;
        public int? ContainerID;
        public int? StatusID;
        public int? ContainerStatus;
        public int? RowID;
        public string LogSpecification;
        public int? SaveTryCount;
        public int? Facenumber;
        public int? ReturnCode;


        public int? Totalloadedlogcount;
        public float? totalloadedVolume;
        public float? totalloadedWeight;
        public float? ScaleRate;

        /// <summary>
        /// A single string, not a list of IDs.
        /// </summary>
        public string LinkedLogSpecIds;
    }
}
