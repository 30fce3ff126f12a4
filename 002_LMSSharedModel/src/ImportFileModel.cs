/*
 * Import file record carrying status, location, profile, order, principal, type, count and yard
 * fields. It derives from DatabaseEntity, and only FileName has a custom setter.
 */
using System;

namespace LMSShared.Model
{
    public class ImportFileModel : DatabaseEntity
    {
        public int StatusID { get; set; }
        public string Status { get; set; }
        public int LocationID { get; set; }
        public string Location { get; set; }
        public int? ProfileID { get; set; }
        public int? OrderID { get; set; }
        public string OrderNumber { get; set; }
        public string JobNumber { get; set; }
        public int? PrincipalID { get; set; }
        public string Principal { get; set; }
        public int TypeID { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// The column, row, processed and error counts are nullable, so an unprocessed file can
        /// report null rather than 0.
        /// </summary>
        public int? ColumnCount { get; set; }
        public int? RowCount { get; set; }
        public int? ProcessedCount { get; set; }
        public int? ErrorCount { get; set; }
        public int? YardID { get; set; }        
        /// <summary>
        /// Public field backing FileName; writing it directly skips the OnPropertyChanged call the
        /// property setter makes.
        /// </summary>
        public string _FileName;
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                // No equality check, so assigning the same name still calls OnPropertyChanged, and
                // no Changed flag is touched.
                _FileName = value;
                OnPropertyChanged("FileName");
            }
        }
        public string YardName { get; set; }

        public int? UOMID { get; set; }
    }
}
