/*
 * Lot, log and reconcile ids; LogID and LogReconcileID are public fields.
 */
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class ReconcileLogParameter
    {
        public int LotID { get; set; }
        public int LogID;
        public int LogReconcileID;
    }
}
