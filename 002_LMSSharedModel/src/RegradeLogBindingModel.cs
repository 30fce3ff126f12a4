/*
 * Request data for regrading a log: session id, target log specification and row, a quality flag,
 * plus a move flag and an optional EffSED value.
 */
using System.Data.SqlClient;


namespace LMSShared.Model
{
    public class RegradeLogBindingModel : DatabaseEntity
    {
        public string sessionId { get; set; }
        public int LogSpecID { get; set; }
        public int TargetRowID { get; set; }
        public bool Quality { get; set; }

        //3.14 - pass any new details by Designated Grading 
        public bool MoveLog { get; set; }
        public float? EffSED { get; set; }
    }
}
