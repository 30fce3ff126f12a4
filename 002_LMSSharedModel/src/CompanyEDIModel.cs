/*
 * Per-company settings record holding email, FTP, phone-number and code fields; it derives from
 * DatabaseEntity and has only auto-properties.
 */
namespace LMSShared.Model
{
    public class CompanyEDIModel : DatabaseEntity
    {
        public int CompanyID { get; set; }
        public string EDIEmail { get; set; }
        public string ftpSite { get; set; }
        public string ftpUsername { get; set; }
        public string ftpPath { get; set; }
        /// <summary>
        /// Non-nullable bool, so it reads false when never set.
        /// </summary>
        public bool ftpDocketImage { get; set; }
        public string ftpPassword { get; set; }
        public string EmailsDataTransfer { get; set; }
        public string EmailsReport { get; set; }
        public string PhoneNumbersDataTransfer { get; set; }
        public string PhoneNumbersReport { get; set; }
        /// <summary>
        /// LocationID is nullable while CompanyID is not, so a record can exist with no location.
        /// </summary>
        public int? LocationID { get; set; }
        public string Location { get; set; }
        public string Portconnectcompanycode { get; set; }
        public string Kotahicode { get; set; }
        public bool Sendxmldata { get; set; }
    }
}
