/*
 * One processed log's outcome: id, weight, result code, barcode, grade mismatch and phyto flags,
 * grade id and dispatch date; despite the name, it holds a single entry.
 */
using System;
using System.Data.SqlClient;

namespace LMSShared.Model
{
    public class SuccessfulLogList{
        public Int32? LogId { get; set; }
        public Single? LogWeight { get; set; }
        public  bool GradeMismatch { get; set; }        
        public int result { get; set; }       
        public  string barcode { get; set; }
        public  bool PhytoPassed { get; set; }
        public  int? GradeID { get; set; }
        public DateTime DispatchDate { get; set; }        
    }
}
