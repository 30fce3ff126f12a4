/*
 * Pairs a source location with a dispatch location by id and name, with rail and truck flags and
 * an optional recipient marshaller.
 */
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class SoureAndDestination
    {
        public int LocationID { get; set; }
        public int DispatchLocationID { get; set; }
        public bool Rail { get; set; }
        public bool Truck { get; set; }
        public int? RecipientMarshallerID { get; set; }
        public string Marshaller { get; set; }
        public string SourceLocation { get; set; }
        public string DespatchLocation { get; set; }
    }
}
