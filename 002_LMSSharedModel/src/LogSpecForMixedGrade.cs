/*
 * Plain record of one logspec's species, treatment, lengths, UOM, grade with ChildGrade text and
 * SED limits; OOMS is int? here, as in Logspecification.
 */
namespace LMSShared.Model
{
    public class LogSpecForMixedGrade
    {
        public int logspecID { get; set; }

        public int SpeciesID { get; set; }

        public int? TreatmentID { get; set; }

        public float SaleLength { get; set; }

        public float CutLength { get; set; }

        public int? UOMID { get; set; }

        public int? GradeID { get; set; }

        public string ChildGrade { get; set; }

        public int? MinSED { get; set; }

        public int? MaxSED { get; set; }

        public int? OOMS { get; set; }
    }
}
