/*
 * Base of LogByOrder holding one log as a flat row: status, docket, row and yard, principal and
 * spec names, lengths, diameters, volume and weight, reject, phyto, scale, confirm, lot, vessel
 * and order details. It has no behaviour, and many of its names match Log's, though often with
 * different nullability, as noted below.
 */
namespace LMSShared.Model
{
    using System;

    /// <summary>
    /// Log search result
    /// </summary>
    public class LogSearchResult : DatabaseEntity
    {
        public string Status { get; set; }

        public int StatusID { get; set; }

        public string Barcode { get; set; }

        public string DocketNumber { get; set; }

        public int? RowID { get; set; }

        public string RowName { get; set; }

        public int PrincipalID { get; set; }

        public string Principal { get; set; }

        public string Species { get; set; }

        public string Grade { get; set; }

        /// <summary>
        /// Non-nullable here but float? in Log, so an unset length reads 0.
        /// </summary>
        public float SaleLength { get; set; }

        public float CutLength { get; set; }

        public string Treatment { get; set; }

        public string UOM { get; set; }

        public string LogType { get; set; }

        /// <summary>
        /// The InCM names set these apart from Log's SED1, SED2, AvgSED and AvgLED, which Log's own
        /// methods treat as metres.
        /// </summary>
        public float? SED1inCM { get; set; }

        public float? SED2inCM { get; set; }

        public float? AvgSEDinCM { get; set; }

        public float? LED1inCM { get; set; }

        public float? LED2inCM { get; set; }

        public float? AvgLEDinCM { get; set; }

        public float? Volume { get; set; }

        public float? Weight { get; set; }

        public string Condition { get; set; }

        public string RejectCode { get; set; }

        public int? RejectCodeID { get; set; }

        public string PhytoFTreatRef { get; set; }

        public string PhytoITreatRef { get; set; }

        /// <summary>
        /// LogSpecificationID, UOMID and the other plain int IDs default to 0 when unset, whereas
        /// Log's UOMID is int? and BothEndScale tests it against 2 and 4.
        /// </summary>
        public int LogSpecificationID { get; set; }

        public int UOMID { get; set; }

        public string ScaleUser { get; set; }

        public DateTime? ScaleDate { get; set; }

        public int? LotID { get; set; }

        public string VesselName { get; set; }

        public string LotNumber { get; set; }

        public string Customer { get; set; }

        public string JobNumber { get; set; }

        public int LocationID { get; set; }

        public float? ActualLength { get; set; }

        public int? UserCompanyID { get; set; }

        public int? UserLocationID { get; set; }

        public int DeliveryDocketID { get; set; }

        public string YardName { get; set; }

        public string Truck { get; set; }

        public string Trailer { get; set; }

        public string LoggingCrew { get; set; }

        public string Carrier { get; set; }

        public string LoggingContractor { get; set; }

        public string ConfirmUser { get; set; }

        public DateTime? ConfirmDate { get; set; }

        /// <summary>
        /// SEDVariance is text, not a number.
        /// </summary>
        public string SEDVariance { get; set; }

        public string BarcodeEnd1 { get; set; }

        public string BarcodeEnd2 { get; set; }

        public float? MinTrim { get; set; }

        public float? MaxTrim { get; set; }

        /// <summary>
        /// Open, Locked and LogSpecMisMatch are bool?, so null is a third state distinct from
        /// false.
        /// </summary>
        public bool? Open { get; set; }

        public int DocketStatusID { get; set; }

        public int? YardID { get; set; }

        public int? OrderID { get; set; }

        public bool? Locked { get; set; }

        public bool? LogSpecMisMatch { get; set; }

        public int? TrainUniqIdentifier { get; set; }

        public string CurrentPhytoStatus { get; set; }

        public int? EscaleStatusID { get; set; }

        public string EscaleStatus { get; set; }
        
        public string ExpectedRow { get; set; }
        
        /// <summary>
        /// ExpectedRow, Scanned and Hit are strings rather than bools.
        /// </summary>
        public string Scanned { get; set; }
        
        public string Hit { get; set; }
        
        public bool IsDelivery { get; set; }
        
        /// <summary>
        /// TransportModeId is non-nullable here, but int? in Log.
        /// </summary>
        public int TransportModeId { get; set; }
        
        public string LogFlagged { get; set; }

        public string ContainerNumber { get; set; }

        /// <summary>
        /// Nullable, while DeliveryDocketID is a plain int that is 0 when unset.
        /// </summary>
        public int? RailDocketID { get; set; }
    }
}
