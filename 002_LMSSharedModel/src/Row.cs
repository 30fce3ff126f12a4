/*
 * Represents one stock row in a yard with its log specification, volumes, weight and status, for
 * list display and editing. Of the properties declared here, only YardID, LogSpecificationID,
 * RowName, DocketCheckDate, Comments, WeightAdjustmentFactor and FscRow mark the inherited Changed
 * flag, and all but WeightAdjustmentFactor also raise a property change notification. Every other
 * property is a plain value that editing leaves unflagged. LoadedStatus drives two derived values:
 * it overrides ColourDisplayStatus and decides whether EstRemainingVolume reports its stored
 * estimate or RowVolume. RowLogSpecDetailsList can nest further Row objects.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace LMSShared.Model
{
        public class Row:DatabaseEntity 
        {
            public Row()
            {
                // ID is assigned before Changed is cleared, so a new row starts unflagged whatever
                // the inherited ID setter does.
                ID=-1;
                Changed = false;
            }

            private int? _YardID;
            public int? YardID
            {
                get { return _YardID; }
                set
                {
                    if(_YardID != value)
                    {
                        _YardID = value;
                        Changed = true;
                        OnPropertyChanged("YardID");
                    }
                }
            }
            private int? _LogSpecificationID;
            
            public int? LogSpecificationID
            {
                get { return _LogSpecificationID; }
                set
                {
                    if(_LogSpecificationID != value)
                    {
                        _LogSpecificationID = value;
                        Changed = true;
                        OnPropertyChanged("LogSpecificationID");
                    }              
                }
            }
                        
            private string _RowName;
            public string RowName
            {
                get { return _RowName; }
                set
                {
                    // Non-empty names are upper-cased and trimmed before the change test, so " a12
                    // " becomes "A12" and assigning "a12" over "A12" changes nothing. A name of
                    // only spaces becomes an empty string, while null stays null.
                    if(!string.IsNullOrEmpty(value))
                    {
                        value = value.ToUpper().Trim();
                    }
                    
                    if(_RowName != value)
                    {
                        _RowName=value;
                        Changed = true;
                        OnPropertyChanged("RowName");
                    }
             }
            }
            
            private DateTime? _DocketCheckDate;
            public DateTime? DocketCheckDate
            {
                get { return _DocketCheckDate; }
                set
                {
                    if(_DocketCheckDate != value)
                    {
                        _DocketCheckDate = value;
                        Changed = true;
                        OnPropertyChanged("DocketCheckDate");
                        
                    }
                }
            }

            private string _Comments;
            public string Comments
            {
                get { return _Comments; }
                set
                {
                    if(_Comments != value)
                    {
                        _Comments = value;
                        Changed = true;
                        OnPropertyChanged("Comments");
                    }
                }
            }
            
            private decimal _WeightAdjustmentFactor;
            public decimal WeightAdjustmentFactor
            {
                get { return _WeightAdjustmentFactor; }
                set
                {
                    // Marks Changed but raises no property change notification, unlike the other
                    // tracked setters here.
                    if(_WeightAdjustmentFactor != value)
                    {
                        _WeightAdjustmentFactor = value;
                        Changed = true;
                    }
                }
            }

            public string YardName{ get; set; }
            public int? PrincipalID { get; set; }
            public string Principal{ get; set; }
            public string PrincipalShort{ get; set; }
            public int? SpeciesID { get; set; }
            public string Species{ get; set; }
            public int? GradeID { get; set; }
            public string Grade{get;set;}
            public string Treatment{ get; set;}
            public int? TreatmentID{ get; set; }
            /// <summary>
            /// Volumes and weights in this class are decimal, while CutLength, SaleLength and
            /// AvgSEDInCM are float, so arithmetic that mixes them needs explicit conversions.
            /// </summary>
            public float CutLength{ get; set; }
            public float SaleLength{ get; set; }
            public bool Open{ get; set;}
            public string Status{ get; set;}
            public string AgeProfile{ get; set;}
            public int? LogCount{ get; set;}
            public decimal RowVolume{ get; set;}
            public decimal? ATPVolume { get; set; }

            public string JobNumber { get; set; }
            public decimal RowWeight{ get; set;}
            public float? AvgSEDInCM{ get; set;}

            public int MaxAge{ get; set;}
            public string DocketCheckStatus{ get; set;}
            public string DocketCheckUser{ get; set;}
            public string PhytoStatus{ get; set;}
            public decimal? AdjustedWeight{ get; set;}
            public decimal? WeightReductionFactor{ get; set;}
            public bool HasMixedLogs{ get; set;}
            public bool HasImportedData{ get; set; }
            public int? InspectionTaskID{ get; set;}
            public string UOM{ get;set;}
            public bool Dispatchable { get; set; }
            public bool Empty { get; set; }
            public bool Locked { get; set; }
            public DateTime? RowFellDate { get; set; }
            public bool HasPseudoLogs{ get; set; }
            public decimal? TargetVolume{ get; set; }
            public bool Deck { get; set; }
            public string VesselName { get; set; }
            //used for the colour in the list which tell you the status
            public string ColourDisplayStatus
            {
                get
                {
                    // Checked in order: a non-blank LoadedStatus wins, then Empty gives "PE", then
                    // Locked. A row that is both empty and locked shows "PE".
                    if (!string.IsNullOrWhiteSpace(LoadedStatus)) { return LoadedStatus; };
                    if (Empty) { return "PE"; };
                    if (Locked) { return "Locked"; }

                    return Status;
                }
            }


            //this is an estimated volume ie I've chopped this amount off the row either for output or export
            //Calculated: RowVolume-ATPVolume.
            //ATPVolume: is the total volume of all in process dockets. This can be changed.
            public decimal AllocatedVolume
            {
                // Example: RowVolume 120 and ATPVolume 45 give 75. A null ATPVolume counts as 0,
                // giving 120, and an ATPVolume above RowVolume gives a negative result.
                get { return RowVolume - ATPVolume.GetValueOrDefault(); }
            }

            //in location
            public bool TargetVolumeExceeded
            {
                get
                {
                    // A null or zero target never counts as exceeded, and the test is strict:
                    // RowVolume 100 against a target of 100 gives false, while 100.5 gives true.
                    return (TargetVolume.HasValue && TargetVolume != 0 && RowVolume > TargetVolume);
                }
            }

            public bool UpdateRow { get; set; }
            public int? OrderID { get; set; }

            /// <summary>
            /// Also in location fragment for Dispatch Location Details page            
            /// </summary>
            public int? LocationID { get; set; }

            public decimal NNRowVolume { get; set; }

            private decimal _EstRemainingVolume;
            public decimal EstRemainingVolume
            {
                get
                {
                    // With a blank LoadedStatus the stored estimate is ignored and RowVolume is
                    // returned, so a value set here only shows once LoadedStatus has text.
                    if (string.IsNullOrWhiteSpace(_LoadedStatus))
                        return RowVolume;
                    return _EstRemainingVolume;
                }
                set { _EstRemainingVolume = value; }
            }

            private bool _FscRow;
            public bool FscRow
            {
                get { return _FscRow; }
                set
                {
                    if(_FscRow != value)
                    {
                        _FscRow = value;
                        Changed = true;
                        OnPropertyChanged("FscRow");
                    }
                }
            }

            private string _LoadedStatus;
            public string LoadedStatus
            {
                get { return _LoadedStatus; }
                // A plain setter: changing it neither marks Changed nor raises a notification,
                // although ColourDisplayStatus and EstRemainingVolume both read it.
                set { _LoadedStatus = value; }
            }

            public bool IsMarshaller { get; set; }

            /// <summary>
            /// Holds further Row objects and is null until assigned.
            /// </summary>
            public List<Row> RowLogSpecDetailsList { get; set; }

            //for mnemonic description in destination location popup
            public string LinkedLogspecs { get; set; }
    }
}
