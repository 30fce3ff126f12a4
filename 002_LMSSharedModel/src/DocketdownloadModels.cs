/*
 * Plain download shapes for dockets, with no change tracking. DocketLMSScaler carries one docket's
 * header (carrier, principal, forest owner, location and time zone) and holds its logs as a list
 * of LMSScalerLog. DocketDateMinMaxSED bundles SED limits and tolerances with separate lists of
 * DocketMinSED and DocketMaxSED entries, which have identical members.
 */
using System.Collections.Generic;

namespace LMSShared.Model
{
    public class DocketLMSScaler
    {
        public int ID { get; set; }
        public string DocketNumber { get; set; }
        public int? CarrierID { get; set; }
        public string Carrier { get; set; }
        public string CarrierShort { get; set; }
        public int? PrincipalID { get; set; }
        public string Principal { get; set; }
        public string PrincipalShort { get; set; }
        public int? ForestOwnerID { get; set; }
        public string ForestOwner { get; set; }
        public string FMOShort { get; set; }
        public int LocationID { get; set; } 
        public int StatusID { get; set; }
        public string Truck { get; set; }
        public string Trailer { get; set; }
        public string LoggingCrew { get; set; }
        public string LoggingContractor { get; set; }
        public int TransportModeId { get; set; }
        /// <summary>
        /// SaleLength exists on both the docket and each log; nothing here keeps them in step.
        /// </summary>
        public float SaleLength { get; set; }
        public string OpID { get; set; }
        public int? LogSpecificationID { get; set; }
        public string LogSpecification { get; set; }    

        public string Location { get; set; }
        /// <summary>
        /// TimeZoneID is only carried; no time here is converted with it.
        /// </summary>
        public string TimeZoneID { get; set; }

        /// <summary>
        /// Logs stays null until assigned.
        /// </summary>
        public List<LMSScalerLog> Logs { get; set; }
    }

    public class LMSScalerLog
    {
        public int ID { get; set; }
        public string Barcode { get; set; }
        public int LogSpecificationID { get; set; }
        public int? RejectCodeID { get; set; }
        public int StatusID { get; set; }
        /// <summary>
        /// SED1 and SED2 are nullable, so a missing measurement is null rather than 0.
        /// </summary>
        public float? SED1 { get; set; }
        public float? SED2 { get; set; }
        public float SaleLength { get; set; }
        public int? LogInfo { get; set; }

    }

    public class DocketDateMinMaxSED
    {
        public int? MinSED { get; set; }
        public int? MinTolSED { get; set; }
        
        public int? MaxSED { get; set; }
        public int? MaxTolSED { get; set; }
        public List<DocketMinSED> DocketsMinSED { get; set; }

        public List<DocketMaxSED> DocketsMaxSED { get; set; }

    }

    public class DocketMinSED
    {
        public int ID { get; set; }

        public string DocketNumber { get; set; }

        public int? RowID { get; set; }
    }

    public class DocketMaxSED
    {
        public int ID { get; set; }

        public string DocketNumber { get; set; }

        public int? RowID { get; set; }
    }
}
