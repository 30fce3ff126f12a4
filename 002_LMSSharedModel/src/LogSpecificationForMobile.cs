/*
 * Flattens a log specification for mobile use: ids, lengths, scale rate, principal, average piece
 * size and a concatenated text form, with nested Species, Grade, Treatment, UOM and sale/cut
 * length objects. The nested members are public fields created with the instance, so they start
 * non-null, with null ids and codes.
 */
using LMSShared.Classes;
using System;

namespace LMSShared.Model
{
    public class LogSpecificationForMobile
    {
        public int ID { get; set; }
        public float? CutLength { get; set; }
        public float? SaleLength { get; set; }
        public float? ScaleRate { get; set; }
        public int? PrincipalID { get; set; }
        public string Principal { get; set; }
        public bool? RowExists { get; set; }
        public float? AvgPieceSize { get; set; }
        public string ConcatenateLogspec { get; set; }
        public Species Species = new Species();
        public Grade Grade = new Grade();
        public Treatment Treatment = new Treatment();
        public UOM UOM = new UOM();
        /// <summary>
        /// SaleCutLengths uses plain floats that start at 0. In this code they are unrelated to the
        /// nullable CutLength and SaleLength above.
        /// </summary>
        public SaleCutLengths SCLengths = new SaleCutLengths();
    }

    public class UOM
    {
        public Nullable<int> UOMID { get; set; }
        public string ShortCode { get; set; }
        public string FullName { get; set; }
    }

    public class Species
    {
        public Nullable<int> SpeciesID { get; set; }
        public string ShortCode { get; set; }
    }

    public class Grade
    {
        public Nullable<int> GradeID { get; set; }
        public string ShortCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Optional SED bounds for the grade; nothing here checks min against max.
        /// </summary>
        public Nullable<int> GradeMinSED { get; set; }
        public Nullable<int> GradeMaxSED { get; set; }
    }

    public class Treatment
    {
        public Nullable<int> TreatmentID { get; set; }
        public string ShortCode { get; set; }
        public string FullName { get; set; }
    }

    public class SaleCutLengths
    {
        public float CutLength { get; set; }
        public float SaleLength { get; set; }
        public string SaleCutLength { get; set; }

    }
}
