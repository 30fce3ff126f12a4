/*
 * Flat record of docket details: location email, transport, crew and log specification names, plus
 * SED limits and tolerances. The limits are nullable integers, so a missing limit stays null
 * rather than 0.
 */
namespace LMSShared.Model
{
    public class DocketDatatoEmail
    {
       public string LocationEmail { get; set; }

        public string FullName { get; set; }

        public string Carrier { get; set; }

        public string ForestManager { get; set; }

        public string LoggingContractor { get; set; }

        public string LogSpecification { get; set; }

        public string Truck { get; set; }

        public string Trailer { get; set; }

        public string LoggingCrew { get; set; }

        public int? MinSED { get; set; }

        public int? MinTolSED { get; set; }

        public int? MaxSED { get; set; }

        public int? MaxTolSED { get; set; }

        public int? RowID { get; set; }
    }
}
