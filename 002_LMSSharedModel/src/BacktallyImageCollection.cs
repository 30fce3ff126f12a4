/*
 * Bundles the photos for one target row of a task with the location, user name and session id.
 */
using System.Collections.Generic;

namespace LMSShared.Model
{
    public class BacktallyImageCollection
    {
        public int rc;
        public int TaskId;
        public int TargetRowId;
        public List<ItemPhoto> RowImages;
        public int LocationID;
        public string UserName;
        public string SessionId;
    }
}
