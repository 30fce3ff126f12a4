/*
 * Builds service addresses by joining a host base chosen by server location with a path suffix
 * chosen by service type. The constants hold those pieces: one base per location, with report and
 * SignalR hosts kept apart from the web service hosts, plus five suffixes. GetService is the only
 * logic, and it reads no state, so it can be called from anywhere and in any order.
 */
namespace LMSShared.Classes
{
    public class Consts
    {
        /// <summary>
        /// Each base ends in a slash and no suffix begins with one, so joining a base and a suffix
        /// gives exactly one separator between them.
        /// </summary>
        public const string NZ_SERVICE = "https://lms.nzhost.example/LMS/LMSWS/";
        public const string NZ__REPORT_SERVICE = "https://rpt1.nzhost.example/";

        public const string US_SERVICE = "https://usaweb1.apphost.example/LMS/LMSWS/";
        public const string US_REPORT_SERVICE = "https://usarpt1.apphost.example/";

        public const string AU_SERVICE = "https://ausweb1.apphost.example/LMS/LMSWS/";
        public const string AU_REPORT_SERVICE = "https://ausrpt1.apphost.example/";

        public const string NZPREP_SERVICE = "https://web6.nzhost.example/LMS/LMSWS/";
        public const string NZPREP__REPORT_SERVICE = "https://rpt2.nzhost.example/";

        public const string UAT_SERVICE = "https://web7.nzhost.example/LMS/LMSWS/";
        public const string UAT_REPORT_SERVICE = "https://rpt3.nzhost.example/";
        public const string UAT_SIGNALR_SERVICE = "https://sgr7.nzhost.example/LMS/SignalR/";

        public const string TRAINING_SERVICE = "https://web7.nzhost.example/LMSTraining/LMSWS/";
        public const string TRAINING_REPORT_SERVICE = "https://rpttest.nzhost.example/";
        public const string TRAIN_SIGNALR_SERVICE = "https://sgr7.nzhost.example/LMSTraining/signalr/";


        public const string API = "api/";
        public const string WEB = "lmsservice.asmx";
        public const string SIGNALR = "signalr";
        public const string ReportAdmin = "MELDELIN/forms/login.aspx";
        /// <summary>
        /// This suffix ends in a query parameter with nothing after it, so GetService returns it
        /// with that parameter still empty.
        /// </summary>
        public const string Report = "MELDELIN/Forms/Reports.aspx?tp=";

        /// <summary>
        /// Starts from an empty string and appends in two independent steps, so any location can be
        /// paired with any type. For example, UAT_SERVICE with Web gives the UAT_SERVICE base
        /// followed by the WEB suffix.
        /// </summary>
        public static string GetService(Enums.SERVER_LOCATION location, Enums.SERVICE_TYPE type)
        {
            string url = "";
            // A location that matches no case leaves url empty, so the result is just the suffix.
            switch (location)
            {
                // Most case names match the constant they append, but the REPORT_ locations map to
                // constants that put REPORT after the region name.
                case Enums.SERVER_LOCATION.NZ_SERVICE:
                    url += NZ_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.REPORT_NZ_SERVICE:
                    url += NZ__REPORT_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.US_SERVICE:
                    url += US_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.REPORT_US_SERVICE:
                    url += US_REPORT_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.AU_SERVICE:
                    url += AU_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.REPORT_AU_SERVICE:
                    url += AU_REPORT_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.NZPREP_SERVICE:
                    url += NZPREP_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.REPORT_NZPREP_SERVICE:
                    url += NZPREP__REPORT_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.UAT_SERVICE:
                    url += UAT_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.UAT_SIGNALR_SERVICE:
                    url += UAT_SIGNALR_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.REPORT_UAT_SERVICE:
                    url += UAT_REPORT_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.TRAINING_SERVICE:
                    url += TRAINING_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.REPORT_TRAINING_SERVICE:
                    url += TRAINING_REPORT_SERVICE;
                    break;
                case Enums.SERVER_LOCATION.TRAIN_SIGNALR_SERVICE:
                    url += TRAIN_SIGNALR_SERVICE;
                    break;
            }

            // A type that matches no case adds nothing, so the result is just the base.
            switch (type)
            {
                case Enums.SERVICE_TYPE.Web:
                    url += WEB;
                    break;
                case Enums.SERVICE_TYPE.SignalR:
                    url += SIGNALR;
                    break;
                case Enums.SERVICE_TYPE.ReportAdmin:
                    url += ReportAdmin;
                    break;
                case Enums.SERVICE_TYPE.Report:
                    url += Report;
                    break;
                case Enums.SERVICE_TYPE.api:
                    url += API;
                    break;
            }

            // If neither switch matches, this is an empty string, not null.
            return url;
        }
    }
}
