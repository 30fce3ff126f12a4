/*
 * Entity for one Logspecification: principal, species, grade, treatment and log type with full and
 * short names, sale and cut lengths, trims, UOM and location details. ScaleRate, ActualScaleRate
 * and OrdersOnly keep backing fields and call OnPropertyChanged only when the stored value
 * changes; the rest are auto-properties.
 */
namespace LMSShared.Model
{
    using System;

    public class Logspecification : DatabaseEntity
    {
        private float? _ScaleRate;
        private float? _ActualScaleRate;
        private bool _OrdersOnly = false;

        public int PrincipalID { get; set; }

        public string Principal { get; set; }

        public string PrincipalShort { get; set; }

        public int SpeciesID { get; set; }

        public string Species { get; set; }

        public string SpeciesShort { get; set; }

        public int? GradeID { get; set; }

        public string Grade { get; set; }

        public string GradeShort { get; set; }

        public int? TreatmentID { get; set; }

        public string Treatment { get; set; }

        public string TreatmentShort { get; set; }

        public float SaleLength { get; set; }

        public float CutLength { get; set; }

        public float? AvgPieceSize { get; set; }

        public string LogType { get; set; }

        public string LogTypeShort { get; set; }

        public float? MinTrim { get; set; }

        public float? MaxTrim { get; set; }

        public bool Random { get; set; }

        public string UOM { get; set; }

        public int? UOMID { get; set; }

        public int? LogTypeID { get; set; }

        public float? ScaleRate
        {
            get { return _ScaleRate; }
            set
            {
                // A negative value is dropped silently, and so is null once a rate is stored,
                // because null >= 0 is false; the rate can change but never go back to null here.
                if (_ScaleRate != value && value >= 0)
                {
                    _ScaleRate = value;
                    OnPropertyChanged("ScaleRate");
                }
            }
        }

        public float? ActualScaleRate
        {
            get { return _ActualScaleRate; }
            set
            {
                // Same guard as ScaleRate: equal, negative or null values are ignored without a
                // change event.
                if (_ActualScaleRate != value && value >= 0)
                {
                    _ActualScaleRate = value;
                    OnPropertyChanged("ActualScaleRate");
                }
            }
        }

        public bool? CurrentLocation { get; set; }

        public int? LocationID { get; set; }

        public int? MasterLocationId { get; set; }

        public bool HasRelationship { get; set; }

        public bool OrdersOnly
        {
            get { return _OrdersOnly; }
            set
            {
                // Defaults to false and notifies only when the value flips.
                if (_OrdersOnly != value)
                {
                    _OrdersOnly = value;
                    OnPropertyChanged("OrdersOnly");
                }
            }
        }

        /// <summary>
        /// int? here and in LogSpecForMixedGrade, but a string in LogsForMobileWorker.
        /// </summary>
        public int? OOMS { get; set; }

        public string Message { get; set; }
    }
}
