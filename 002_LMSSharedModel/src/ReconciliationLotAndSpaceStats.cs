/*
 * Log count and volume for a principal and log specification in one lot, vessel hatch and level;
 * both totals may be null.
 */
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class ReconciliationLotAndSpaceStats
    {
        public  int PrincipalID{get;set;}
        public  int LogSpecificationID{get;set;}
        public  int? LotID{get;set;}
        public  string LotNumber{get;set;}
        public  string VesselHatch{get;set;}
        public  string VesselLevel{get;set;}
        public int? LogCount {get;set; }
        public double? Volume {get;set; }
    }
}
