/*
 * Flat carrier for one log with no behaviour, sharing many names with Log, such as SaleLength,
 * DocketLogSpecSL, Volume, DocketSLVolume, AvgSED, AvgLED and UOMID; since it has no scaling
 * methods, these hold whatever is assigned. It adds int fields Log lacks, including WSReturnCode,
 * SaveTryCount, NewDocketStatusID and ChangeTypeID.
 */
namespace LMSShared.Model
{
    using System;

    public class LogsForMobileWorker
    {
        public int ID { get; set; }

        public int DeliveryDocketID { get; set; }

        public string DocketNumber { get; set; }

        public string OpID { get; set; }

        public string Barcode { get; set; }

        /// <summary>
        /// ED1 to ED4 have no same-named counterparts in Log, whose end diameters are SED1, SED2,
        /// BarcodeEnd2ED1 and BarcodeEnd2ED2.
        /// </summary>
        public float? ED1 { get; set; }

        public float? ED2 { get; set; }

        public float? Volume { get; set; }

        public string Condition { get; set; }

        public int? RowID { get; set; }

        public int? MinSED { get; set; }

        public int? MinTolSED { get; set; }

        public int? MaxSED { get; set; }

        public int? MaxTolSED { get; set; }

        public string ScaleUser { get; set; }

        public DateTime? ScaleDate { get; set; }

        public int? UOMID { get; set; }

        public string BarcodeEnd1 { get; set; }

        public string BarcodeEnd2 { get; set; }

        public float? ED3 { get; set; }

        public float? ED4 { get; set; }

        public int LogSpecificationID { get; set; }

        public int? StatusID { get; set; }

        public bool Active { get; set; }

        public float? DocketSLVolume { get; set; }

        public string LogSpecification { get; set; }

        public string Principal { get; set; }

        public int PrincipalID { get; set; }

        public string Carrier { get; set; }

        public string Truck { get; set; }

        public string Trailer { get; set; }

        public string LoggingCrew { get; set; }

        public string LoggingContractor { get; set; }

        public float? DocketLogSpecSL { get; set; }

        public float? SaleLength { get; set; }

        public string ChangeType { get; set; }

        public int? RejectCodeID { get; set; }

        /// <summary>
        /// bool? here but plain bool in Log, so null has no Log equivalent.
        /// </summary>
        public bool? CanbeScaled { get; set; }

        public DateTime? FetchedDate { get; set; }

        /// <summary>
        /// DocketStatusID and NewDocketStatusID are separate plain ints, each 0 when unset.
        /// </summary>
        public int DocketStatusID { get; set; }

        public int TransportModeId { get; set; }

        public float? AvgSED { get; set; }

        public float? AvgLED { get; set; }

        public string FlaggedORMarked { get; set; }

        public string ForestManager { get; set; }

        public int LocationID { get; set; }

        public int WSReturnCode { get; set; }

        public int SaveTryCount { get; set; }

        public int NewDocketStatusID { get; set; }

        public int? EscaleStatusID { get; set; }

        public int ChangeTypeID { get; set; }
        
        /// <summary>
        /// A string here, whereas Logspecification and LogSpecForMixedGrade declare OOMS as int?,
        /// so copying between them needs a conversion.
        /// </summary>
        public string OOMS { get; set; }
    }
}
