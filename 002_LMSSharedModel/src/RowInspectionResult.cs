/*
 * A plain result of inspecting one row for a shipment, with the vessel, cargo details, outcome
 * text and comments; InspectionRow derives from it.
 */
namespace LMSShared.Model
{
    public class RowInspectionResult
    {
        public string Vessel { get; set; }
        public string Voyage { get; set; }
        public string Destination { get; set; }
        public string Port { get; set; }
        public int Customer { get; set; }
        public int Id { get; set; }
        public string Row { get; set; }
        public string Lot { get; set; }
        public string Species { get; set; }
        public float Volume { get; set; }
        public string Grade { get; set; }
        public float Length { get; set; }
        public string Surface { get; set; }
        public string Status { get; set; }
        public string Result { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Inspected is a plain bool that defaults to false, while WashRequired is nullable, so a
        /// value not yet decided is null rather than false.
        /// </summary>
        public bool Inspected { get; set; }
        public bool? WashRequired { get; set; }
        public string inspection { get; set; }
    }
}
