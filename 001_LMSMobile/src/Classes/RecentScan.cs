/*
 * Adds per-scan state to GetLoadedLogs: upload flags, scan time, try count, return code and
 * message.
 */
using System;
using LMSShared.Model;

namespace LMSMobile.Classes;

public class RecentScan : GetLoadedLogs
{
    public bool uploaded { get; set; }
    public DateTime ScannedDate { get; set; }
    public int SaveTryCount { get; set; }
    public int ReturnCode { get; set; }
    public bool uploadable { get; set; }
    public string Message { get; set; }
}
