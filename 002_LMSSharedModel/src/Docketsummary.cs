/*
 * Holds one docket's summary row: counts, volumes, log specification, yard placement, transport,
 * crew, weighbridge and status details. It builds on the DatabaseEntity base and uses its
 * CreateDate, Changed flag and OnPropertyChanged. Plain auto-properties only carry data. The
 * hand-written setters compare the new value with the stored one and raise OnPropertyChanged only
 * on a real change, so a bound view refreshes only when something differs. Only the SEDVariance
 * and OOMS setters also set Changed. ReceiveDate and DocketDate fall back to CreateDate when
 * unset, and Selectable is derived from StatusID.
 */
namespace LMSShared.Model
{
  using System;

  public class Docketsummary : DatabaseEntity
  {

    public int LocationID { get; set; }

    public int? PrincipalID { get; set; }
    public string Principal { get; set; }

    public string DocketNumber { get; set; }
    public int LogCount { get; set; }
    /// <summary>
    /// Starts as "#00000000" rather than null, so a new summary reads that string until the setter
    /// replaces it; assigning exactly "#00000000" to a fresh object therefore raises nothing and
    /// leaves Changed untouched.
    /// </summary>
    private string _SEDVariance = "#00000000";
    public string SEDVariance
    {
      get { return _SEDVariance; }
      // Uppercases any non-null input before comparing, so the check runs on the normalised form:
      // with "#ABCDEF12" stored, setting "#abcdef12" counts as no change. Null is stored as null.
      // A real change sets Changed and raises the notification.
      set
      {
        string x = value;
        if (value != null)
          x = value.ToUpper();
        if (_SEDVariance != x)
        {
          _SEDVariance = x;
          Changed = true;
          OnPropertyChanged("SEDVariance");
        }
      }
    }
    public int? StockCount { get; set; }
    public float ScaleRate { get; set; }
    public double? LogVolume { get; set; }
    public double? StockVolume { get; set; }
    public double? AvgSED { get; set; }
    public double? AvgLED { get; set; }
    private DateTime? _ReceiveDate;
    public DateTime? ReceiveDate
    {
      get
      {
        // When no receive date was set, reads CreateDate and caches it in the backing field, so a
        // later change to CreateDate no longer shows here; the getter raises no notification for
        // this. If CreateDate is also null, the field stays null and the lookup repeats on the
        // next read.
        if (!_ReceiveDate.HasValue)
          _ReceiveDate = CreateDate;
        return _ReceiveDate;
      }
      set
      {
        // Assigning null clears the cached value, so the next read falls back to CreateDate again.
        if (_ReceiveDate != value)
        {
          _ReceiveDate = value;
          OnPropertyChanged("ReceiveDate");
        }
      }
    }
    string _Comments;
    public string Comments
    {
      get
      { return _Comments; }
      set
      {
        if (_Comments != value)
        {
          _Comments = value;
          OnPropertyChanged("Comments");
        }
      }
    }
    public int? LogSpecificationID { get; set; }
    public string Species { get; set; }
    public string Grade { get; set; }
    public string Treatment { get; set; }
    public float? CutLength { get; set; }
    private float? _SaleLength;
    public float? SaleLength
    {
      get { return _SaleLength; }
      // Stores the value only when it differs but, unlike its neighbours, raises no change
      // notification, so a bound view does not refresh from this setter.
      set
      {
        if (_SaleLength != value)
          _SaleLength = value;
      }
    }
    public string RowName { get; set; }
    public int? RowID { get; set; }
    public string YardName { get; set; }
    public string Carrier { get; set; }
    private string _Truck;
    public string Truck
    {
      get { return _Truck; }
      set
      {
        // A change of truck raises notifications for both Truck and Trailer, and the Trailer
        // setter does the same, so anything bound to either refreshes when one of the pair
        // changes.
        if (_Truck != value)
        {
          _Truck = value;
          OnPropertyChanged("Truck");
          OnPropertyChanged("Trailer");
        }
      }
    }
    private string _Trailer;
    public string Trailer
    {
      get { return _Trailer; }
      set
      {
        if (_Trailer != value)
        {
          _Trailer = value;
          OnPropertyChanged("Trailer");
          OnPropertyChanged("Truck");
        }
      }
    }
    public string LoggingContractor { get; set; }
    private string _LoggingCrew;
    public string LoggingCrew
    {
      get { return _LoggingCrew; }
      set
      {
        if (_LoggingCrew != value)
        {
          _LoggingCrew = value;
          OnPropertyChanged("LoggingCrew");
        }
      }
    }
    private string _LoadingCrew;
    public string LoadingCrew
    {
      get { return _LoadingCrew; }
      set
      {
        if (_LoadingCrew != value)
        {
          _LoadingCrew = value;
          OnPropertyChanged("LoadingCrew");
        }
      }
    }
    private DateTime? _FellDate;
    public DateTime? FellDate
    {
      get { return _FellDate; }
      set
      {
        // Besides FellDate, raises a notification named "WeighDate", but only while DateWeighed
        // holds a value; with DateWeighed null, only the FellDate notification is sent.
        if (_FellDate != value)
        {
          _FellDate = value;
          OnPropertyChanged("FellDate");
          if (_DateWeighed.HasValue)
            OnPropertyChanged("WeighDate");
        }
      }
    }
    public int? ForestID { get; set; }
    public string Forest { get; set; }
    public string ForestOwner { get; set; }
    public int StatusID { get; set; }
    public bool? HasMixedLogSpec { get; set; }
    public string OpID { get; set; }
    public int? UOMID { get; set; }
    public string DCStatus { get; set; }
    private bool? _Checked;
    public bool? Checked
    {
      get { return _Checked; }
      set
      {
        if (_Checked != value)
        {
          _Checked = value;
          OnPropertyChanged("Checked");
        }
      }
    }

    public string LogSpecification { get; set; }
    public string UOM { get; set; }
    public string PhotoAvailable { get; set; }
    public bool IsDelivery { get; set; }
    public int TransportModeId { get; set; }
    public bool? LengthCheckComplete { get; set; }
    public bool? InTransit { get; set; }
    public int? YardID { get; set; }
    public string Status { get; set; }
    public string InOut { get; set; }
    public bool? Confirmed { get; set; }
    public string ConfirmUser { get; set; }
    private int? _DestinationID;
    public int? DestinationID
    {
      get { return _DestinationID; }
      set
      {
        if (_DestinationID != value)
        {
          _DestinationID = value;
          OnPropertyChanged("DestinationID");
        }
      }
    }
    public bool? LMSDestination { get; set; }
    public int? DocketImageStatus { get; set; }
    public string ProcessedImagePath { get; set; }
    public string FileImage { get; set; }

    private string _ForestCompartment;
    public string ForestCompartment
    {
      get { return _ForestCompartment; }
      set
      {
        if (_ForestCompartment != value)
        {
          _ForestCompartment = value;
          OnPropertyChanged("ForestCompartment");
        }
      }
    }
    public DateTime? CompleteDate { get; set; }
    public DateTime? CorrectedDate { get; set; }
    private string _DriverName;
    public string DriverName
    {
      get { return _DriverName; }
      set
      {
        if (_DriverName != value)
        {
          _DriverName = value;
          OnPropertyChanged("DriverName");
        }
      }
    }
    public int? CarrierID { get; set; }
    public string CarrierShort { get; set; }
    public string PrincipalShort { get; set; }
    public int? TicketsToPrint { get; set; }
    public int? FlaggedLogs { get; set; }
    public bool? Fsc { get; set; }
    public bool? IsPrinting { get; set; }
    public string FMOShort { get; set; }
    public int? ForestOwnerID { get; set; }
    public string CompanyIds { get; set; }
    public int? LoggingOrganisationID { get; set; }
    public int? CustomerID { get; set; }
    public string CheckUser { get; set; }
    public DateTime? CheckedDate { get; set; }
    private int? _LoggingContractorID;
    public int? LoggingContractorID
    {
      get { return _LoggingContractorID; }
      set
      {
        if (_LoggingContractorID != value)
        {
          _LoggingContractorID = value;
          OnPropertyChanged("LoggingContractorID");
        }
      }
    }
    private DateTime? _DocketDate;
    public DateTime? DocketDate
    {
      get
      {
        // Same fallback as ReceiveDate: an unset docket date is filled from CreateDate on first
        // read and kept, and setting null brings the fallback back.
        if (!_DocketDate.HasValue)
          _DocketDate = CreateDate;
        return _DocketDate;
      }
      set
      {
        if (_DocketDate != value)
        {
          _DocketDate = value;
          OnPropertyChanged("DocketDate");
        }
      }
    }
    /// <summary>
    /// Backing field for ScaleRef; because it is public, writing it directly skips both the
    /// normalisation and the notification in the setter.
    /// </summary>
    public string _ScaleRef;
    public string ScaleRef
    {
      get { return _ScaleRef; }
      set
      {
        // Non-empty input is uppercased and trimmed before comparing, so " ab12 " is stored as
        // "AB12" and a later "ab12" raises nothing. A whitespace-only value such as "  " passes
        // the IsNullOrEmpty check and trims to "", while null and "" are stored unchanged.
        if (!string.IsNullOrEmpty(value))
          value = (value ?? "").ToUpper().Trim();
        if (_ScaleRef != value)
        {
          _ScaleRef = value;
          OnPropertyChanged("ScaleRef");
        }
      }
    }
    private int? _HarvestOperationID;
    public int? HarvestOperationID
    {
      get { return _HarvestOperationID; }
      set
      {
        if (_HarvestOperationID != value)
        {
          _HarvestOperationID = value;
          OnPropertyChanged("HarvestOperationID");
        }
      }
    }
    private int? _LoadingContractorID;
    public int? LoadingContractorID
    {
      get { return _LoadingContractorID; }
      set
      {
        if (_LoadingContractorID != value)
        {
          _LoadingContractorID = value;
          OnPropertyChanged("LoadingContractorID");
        }
      }
    }
    private string _Weighbridge;
    public string Weighbridge
    {
      get { return _Weighbridge; }
      set
      {
        if (_Weighbridge != value)
        {
          _Weighbridge = value;
          OnPropertyChanged("Weighbridge");
        }
      }
    }
    private int? _WeighbridgeID;
    public int? WeighbridgeID
    {
      get { return _WeighbridgeID; }
      set
      {
        if (_WeighbridgeID != value)
        {
          _WeighbridgeID = value;
          OnPropertyChanged("WeighbridgeID");
        }
      }
    }
    private DateTime? _DateWeighed;
    public DateTime? DateWeighed
    {
      get { return _DateWeighed; }
      set
      {
        if (_DateWeighed != value)
        {
          _DateWeighed = value;
          OnPropertyChanged("DateWeighed");
        }
      }
    }
    private string _ForestSkid;
    public string ForestSkid
    {
      get
      { return _ForestSkid; }
      set
      {
        if (_ForestSkid != value)
        {
          _ForestSkid = value;
          OnPropertyChanged("ForestSkid");
        }
      }
    }
    /// <summary>
    /// A plain field rather than a property, so it takes part in no change notification.
    /// </summary>
    public int DocketOrder;
    public int? CheckpointId { get; set; }
    public string CheckpointName { get; set; }
    public bool? ForceLengthCheckDone { get; set; }
    public float? MinTrim { get; set; }
    public float? MaxTrim { get; set; }
    public float? ActualLength { get; set; }
    public int? LogID { get; set; }
    public int? TicketedLogcount { get; set; }
    public string LocationEmail { get; set; }
    public string AllPacketsCounted { get; set; }
    public int? Age { get; set; }
    public int? DocketCheckID { get; set; }
    public string DocketCheckStatus { get; set; }
    public DateTime? CompleteUTCDate { get; set; }
    public DateTime? ReceiveUTCDate { get; set; }
    public DateTime? DocketUTCDate { get; set; }
    public DateTime? WeighUTCDate { get; set; }
    public DateTime? FellUTCDate { get; set; }
    public int EscaleStatusID { get; set; }
    public string EscaleStatus { get; set; }
    public int? LoadId { get; set; }
    /// <summary>
    /// NetWeight is a non-nullable float and reads 0 when never set, whereas GrossWeight and
    /// TareWeight below stay null.
    /// </summary>
    public float NetWeight { get; set; }
    public float? GrossWeight { get; set; }
    public float? TareWeight { get; set; }
    private float? _AvgPieceSize;
    public float? AvgPieceSize
    {
      get { return _AvgPieceSize; }
      set
      {
        if (_AvgPieceSize != value)
        {
          _AvgPieceSize = value;
          OnPropertyChanged("AvgPieceSize");
        }
      }
    }
    public string Reviewed { get; set; }
    public DateTime? ScaleDate { get; set; }
    public int? SubsupplierID { get; set; }
    public string Subsupplier { get; set; }
    public int? ContractID { get; set; }
    public string ForestContract { get; set; }

    /// <summary>
    /// Defaults to "#00000000" like SEDVariance, and its setter follows the same rules: non-null
    /// input is uppercased, and only a real change sets Changed and notifies.
    /// </summary>
    private string _OOMS = "#00000000";
    public string OOMS
    {
      get { return _OOMS; }
      set
      {
        string x = value;
        if (value != null)
          x = value.ToUpper();
        if (_OOMS != x)
        {
          _OOMS = x;
          Changed = true;
          OnPropertyChanged("OOMS");
        }
      }
    }

    public bool Selectable
    {
      get
      {
        // True for any StatusID below 7, so status 6 is selectable and 7 or above is not; it has
        // no backing field and raises no notification when StatusID changes.
        return StatusID < 7;
      }
    }
  }
}
