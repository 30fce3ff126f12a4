/*
 * Extends LogByOrder with dispatch date and user, a nullable scale rate and a per-docket log
 * total.
 */
using System;

namespace LMSShared.Model
{
    public class LogByContainer : LogByOrder
    {
        public DateTime? DispatchDate { get; set; }
        public string DispatchUser { get; set; }
        public float? ScaleRate { get; set; }
        public int TotalLogsPerDocket { get; set; }
    }
}
