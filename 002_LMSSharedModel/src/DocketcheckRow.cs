/*
 * Summary row for a docket check, with nullable counts of required and error dockets per row and a
 * nullable open flag.
 */
namespace LMSShared.Model
{
    public class DocketcheckRow
    {
        public int? RowID { get; set; }
        public string RowName { get; set; }
        public int? RowLogSpecID { get; set; }
        public int? RequiredDocketCount { get; set; }
        public int? ErrorDocketCount { get; set; }
        public string YardName { get; set; }
        public bool? open { get; set; }
    }
}
