/*
 * Holds three lot models. LotDetailsDetail adds specification, species, grade, treatment and
 * length details to LotData. LotPartial builds on it with vessel-space, stow-factor, gang and
 * sequencing fields. LotPartialGang stands alone and builds a display name for a gang and its
 * shift. Among the new ID setters only LogSpecificationID sets Changed; the others just call
 * OnPropertyChanged when the value differs. UnPlannedVolume, VesselSpace, StowFactorMultiplier,
 * togo and Gangname are worked out on each read from stored fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LMSShared.Model
{
    public class LotDetailsDetail : LotData
    {
        private int _LotID;
        public int LotID
        {
            get
            { return _LotID; }
            // LotID, SpeciesID, GradeID and TreatmentID call OnPropertyChanged on a change but
            // never set Changed, so editing them alone does not mark the object changed.
            set
            {
                if (_LotID != value)
                {
                    _LotID = value;
                    OnPropertyChanged("LotID");
                }
            }
        }
        private Nullable<int> _LogSpecificationID;
        public Nullable<int> LogSpecificationID
        {
            get
            { return _LogSpecificationID; }
            set
            {
                if (_LogSpecificationID != value)
                {
                    _LogSpecificationID = value;
                    Changed = true;
                    OnPropertyChanged("LogSpecificationID");
                }
            }
        }
        private Nullable<int> _SpeciesID;
        public Nullable<int> SpeciesID
        {
            get
            { return _SpeciesID; }
            set
            {
                if (_SpeciesID != value)
                {
                    _SpeciesID = value;
                    OnPropertyChanged("SpeciesID");
                }
            }
        }
        public string Species { get; set; }
        private Nullable<int> _GradeID;
        public Nullable<int> GradeID
        {
            get
            { return _GradeID; }
            set
            {
                if (_GradeID != value)
                {
                    _GradeID = value;
                    OnPropertyChanged("GradeID");
                }
            }
        }
        private Nullable<int> _TreatmentID;
        public Nullable<int> TreatmentID
        {
            get
            { return _TreatmentID; }
            set
            {
                if (_TreatmentID != value)
                {
                    _TreatmentID = value;
                    OnPropertyChanged("TreatmentID");
                }
            }
        }
        public string Treatment { get; set; }
        public float CutLength { get; set; }
        public float SaleLength { get; set; }
        public Nullable<float> PercentageLotTarget { get; set; }
        /// <summary>
        /// LotToVolume 500 and PlannedVolume 320 give 180. The value goes negative when more is
        /// planned than the lot holds.
        /// </summary>
        public decimal UnPlannedVolume { get { return LotToVolume - PlannedVolume; } }
        private string _LotDetailStoSStaus;
        public string LotDetailStoSStaus
        {
            get
            {
                return _LotDetailStoSStaus;
            }
            set
            {
                if (_LotDetailStoSStaus != value)
                {
                    _LotDetailStoSStaus = value;
                    OnPropertyChanged("LotDetailStoSStaus");
                }
            }
        }
        /// <summary>
        /// This is set on its own, apart from LogSpecificationID; nothing here keeps the two in
        /// step.
        /// </summary>
        public string LogSpecification { get; set; }
        public LotDetailsDetail() : base() { }

    }

    public class LotPartial : LotDetailsDetail
    {
        public int LotDetailID { get; set; }

        public string Hatch { get; set; }
        public string Level { get; set; }
        public int Bale { get; set; }
        private decimal? _Stowfactor;
        public decimal? Stowfactor
        {
            get
            {
                // The first read while null copies SpaceStowfactor into the field. A later change
                // to SpaceStowfactor then has no effect until Stowfactor is set back to null.
                if (!_Stowfactor.HasValue)
                    _Stowfactor = SpaceStowfactor;
                return _Stowfactor;
            }
            set { _Stowfactor = value; }
        }
        public decimal SpaceStowfactor { get; set; }
        public int VesselSpaceID { get; set; }
        /// <summary>
        /// The two strings are joined with Level first: Level "A" and Hatch "3" give "A3", and a
        /// null part adds nothing.
        /// </summary>
        public string VesselSpace { get { return Level + Hatch; } }

        /// <summary>
        /// PlannedVolume 200 with Stowfactor 1.5 gives 300. Reading this also triggers the lazy
        /// fill of Stowfactor.
        /// </summary>
        public decimal StowFactorMultiplier { get { return PlannedVolume * (Stowfactor ?? SpaceStowfactor); } }

        public int? Sequence { get; set; }
        public int? MaxNNs { get; set; }
        public bool? Maxnnincount { get; set; }

        public string Status { get; set; }
        /// <summary>
        /// This hides LotData.togo and always uses PlannedVolume, so PlannedVolume 0 with
        /// DispatchedJAS 30 gives -30. Code that holds the object through a LotData reference gets
        /// the base calculation instead.
        /// </summary>
        public decimal togo { get { return PlannedVolume - DispatchedJAS; } }
        public int LogSpecTargetVolume { get; set; }
        public int? GangNumber { get; set; }
        public bool? AutoComplete { get; set; }
        public bool? Paused { get; set; }
        public int? GangShiftID { get; set; }
        public bool PhytoMismatch { get; set; }
        public int RowID { get; set; }
        public bool IsFillerSpace { get; set; }
        public decimal? FillerSpaceWeight { get; set; }

    }
    public class LotPartialGang
    {
        public int GangID { get; set; }
        public int GangNumber { get; set; }
        public int? GangShiftID { get; set; }
        public string BackgroundColour { get; set; }
        public bool Available { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// With both times set, this gives the gang number, a colon, then start and end in
        /// day-month-year hour:minute form joined by a hyphen. If either time is missing it gives
        /// e.g. "3:no shift".
        /// </summary>
        public string Gangname
        {
            get
            {
                if (StartTime != null && EndTime != null)
                    return $@"{GangNumber}:{StartTime.Value.ToString("dd-MM-yyyy HH:mm")}-{EndTime.Value.ToString("dd-MM-yyyy HH:mm")}";
                else
                    return $@"{GangNumber}:no shift";
            }
        }
    }
}
