/*
 * Plain data row for one log barcode on a delivery docket, with its specification, grade,
 * principal, status and ticketing flags; it has no base class, so assigning properties records no
 * change.
 */
namespace LMSShared.Model
{
    public class TicketedLogsByDocket
    {
        public int ID { get; set; }
        public string Barcode { get; set; }
        public int DeliveryDocketID { get; set; }
        public int LogSpecificationID { get; set; }
        public int? GradeID { get; set; }
        public string Grade { get; set; }
        public int PrincipalID { get; set; }
        public string Principal { get; set; }
        public string PrincipalShort { get; set; }
        public int? StatusID { get; set; }
        public bool Ticketed { get; set; }
        public string Species { get; set; }
        public string Treatment { get; set; }
        public bool? PrintPPL { get; set; }
    }

}
