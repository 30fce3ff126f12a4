/*
 * One task's scan counts, scanned volume, log id text, and docket, row and log spec ids, held as
 * public fields.
 */
using System.Data.SqlClient;
using Dapper;

namespace LMSShared.Model
{
    public class TaskData
    {
        public int TaskId;
        public int scannedCount;
        public int NNCount;
        public float ScannedVolume;
        public string LogIds;
        public int DocketID;
        public int RowID;
        public int LogSpecId;
    }
}
