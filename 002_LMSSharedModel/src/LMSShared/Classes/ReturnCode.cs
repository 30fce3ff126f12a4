/*
 * Defines the application's numeric result codes as public integer constants grouped by entity
 * (users, dockets, logs, rows, orders, containers and so on), with 0 for success, and turns a code
 * back into readable text. GetReturnCodeText and GetReturnCodeMessage both scan the class's public
 * fields by reflection and match on value. The constant's name is therefore the only text source,
 * and renaming a constant changes what they return. Both fall back to the code's decimal string
 * when no field matches or reflection throws. IsPasswordStrong is a separate static check and
 * shares no state with the lookups.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Text.RegularExpressions;

namespace LMSShared.Classes
{
    /// <summary>
    /// Holds no instance state; an instance is created only so the lookups have an object to pass
    /// to FieldInfo.GetValue. Every member is a const, so its value is compiled into each assembly
    /// that references it, and a changed number reaches those assemblies only after they are
    /// rebuilt.
    /// </summary>
    public class ReturnCode
    {

        /// <summary>
        /// Success value; every other constant here is non-zero, so a zero result cannot be
        /// confused with any listed condition.
        /// </summary>
        public const int OK = 0;

        /// <summary>
        /// General codes use 100-105, 111, 1205 and 100105-100109. The reverse lookups match on
        /// value alone, so each number must stay unique across the whole class, or a lookup returns
        /// whichever matching field reflection lists first.
        /// </summary>
        public const int GENERAL_ERROR = 100;
        public const int GENERAL_EXCEPTION = 101;
        public const int GENERAL_ROW_IN_USE = 102;
        public const int GENERAL_INVALID_ID = 103;
        public const int GENERAL_CANCEL = 104;
        public const int EXCEPTION_IN_CONTROLLER = 105;
        public const int GENERAL_SQL_DEADLOCK_VICTIM = 1205;
        public const int GENERAL_NO_CHANGES = 100105;
        public const int GENERAL_SQL_INJECTION_THREAT = 100106;
        public const int GENERAL_NO_NETWORK = 100107;
        public const int GENERAL_WEBSERVICE_ERROR = 100108;
        public const int CONFIG_INFO_MISSING = 100109;
        public const int GENERAL_NOT_AUTHORIZED = 111;

        public const int SQL_INVALID_RLSID = 1000;
        public const int SQL_INVALID_SESSION = 1001;

        public const int USER_INVALID_ID = 1100;
        public const int USER_INVALID_USERNAME_PASSWORD = 1101;
        public const int USER_PASSWORD_EXPIRED = 1102;
        public const int USER_USERNAME_IN_USE = 1103;
        public const int USER_ACCESS_DENIED = 1104;
        public const int USER_INVALID_EMAIL = 1105;
        public const int EMAIL_NOT_SENT = 1106;
        public const int REPORT_NOT_BUILT = 1107;
        public const int USER_NO_EMAIL_OR_PHONE = 1108;

        public const int DELIVERYDOCKET_INVALID_ID = 2000;
        public const int DELIVERYDOCKET_DUPLICATE = 2001;
        /// <summary>
        /// The docket group continues at 102002 rather than 2002. Several groups keep their first
        /// codes in a four-digit range and put later ones 100000 higher: ROW uses 2300-2304 and
        /// then 102304-102313. A new code has to be checked against both ranges.
        /// </summary>
        public const int DELIVERYDOCKET_NO_SCALED_LOGS = 102002;
        public const int DELIVERYDOCKET_STATUS_INVALID = 102003;
        public const int DELIVERYDOCKET_NOT_INTRANSIT = 102004;
        public const int DELIVERYDOCKET_ALREADY_COMPLETE = 102005;
        public const int PREADVISE_DATA_INCOMPLETE = 102006;
        public const int INVALID_TRAIN_UNIQUE_IDENTIFIER = 102007;
        public const int DOCKET_NOT_SENT_TO_LMS_LOCATION = 102008;
        public const int DELIVERYDOCKET_ALREADY_DISPATCHED = 102009;

        public const int LOG_INVALID_ID = 2100;
        public const int LOG_STATUS_INVALID = 2101;
        public const int LOG_NOT_FOUND = 2102;
        public const int LOG_DUPLICATES_FOUND = 2103;
        public const int LOG_ALREADY_IN_ROW = 2104;
        public const int LOG_NO_VOLUME = 2105;
        public const int LOG_NOT_MANUALLY_RECONCILED = 102105;
        public const int LOG_NOT_ALLOCATED_TO_ORDER = 102106;
        public const int LOG_NOT_ALLOCATED_TO_CONTAINER = 102107;
        public const int LOG_INSUFFICIENT_COUNT = 102108;
        public const int LOG_INVALID_ROW = 102109;
        public const int LOG_INVALID_LOGSPECIFICATION = 102110;
        public const int LOG_FAILED_PHYTO_VALIDATION = 102111;
        public const int LOG_INVALID_SED = 102112;
        public const int LOG_ALREADY_IN_CONTAINER = 102113;
        public const int LOG_AVGPIECESIZE_UNDEFINED = 102114;
        public const int LOG_SCALED_BY_SCALING = 102115;
        public const int LOG_NOT_DISPATCHED = 102116;
        public const int LOG_ALREADY_DISPATCHED = 102117;
        public const int LOG_ALREADY_IN_DOCKET = 102118;
        public const int LOG_ALLOCATED_TO_WRONG_DOCKET = 102119;
        public const int LOG_REJECTED = 102120;
        public const int LOG_ALLOCATED_TO_DIFFERENT_LOT = 102121;
        public const int LOG_TICKET_LENGTH_INVALID = 102122;
        public const int LOG_NOT_REVIEWED = 102123;

        public const int COMPANY_INVALID_ID = 2200;
        public const int COMPANY_SEQUENCE_NOT_FOUND = 2201;
        public const int COMPANY_FULLNAME_IN_USE = 2202;
        public const int COMPANY_SHORTNAME_IN_USE = 2203;
        public const int COMPANY_TICKET_PREFIX_IN_USE = 2204;
        public const int COMPANY_RELATIONSHIP_EXISTS = 2205;
        public const int COMPANY_ADDRESS_INCOMPLETE = 2206;
        public const int SHIPPINGAGENT_CODE_MISSING = 2207;
        public const int CARTIN_MESSAGE_FOR_SAME_TIME_LOCATION_AND_LOGSPEC_EXISTS = 2208;

        public const int ROW_INVALID_ID = 2300;
        public const int ROW_DUPLICATE_NAME = 2301;
        public const int ROW_INVALID_STATUS = 2302;
        public const int ROW_INVALID_LOGSPECIFICATION = 2303;
        public const int ROW_NAME_BLANK = 2304;
        public const int ROW_ALREADY_IN_ROWGROUP = 102304;
        public const int ROW_HAS_ALLOCATION = 102305;
        public const int ROW_HAS_OPEN_PHYTO_TASKS = 102306;
        public const int ROW_LOCKED = 102308;
        public const int ROW_NOT_ALLOCATED = 102310;
        public const int TARGET_ROW_INVALID = 102311;
        public const int ROW_HAS_NONFSC_LOGS = 102312;
        public const int ROW_FAILED_PHYTO = 102313;
        /// <summary>
        /// These two task codes fill the 102307 and 102309 gaps among the row codes, so every
        /// number from 102304 to 102313 is already taken.
        /// </summary>
        public const int TASK_ALREADY_OPEN = 102307;
        public const int INVALID_TASK = 102309;

        public const int YARD_INVALID_ID = 2350;
        public const int YARD_DUPLICATE_NAME = 2351;

        public const int LOCATION_INVALID_ID = 2400;
        public const int LOCATION_DUPLICATE = 2401;
        public const int LOCATION_SEQUENCE_NOT_FOUND = 2402;
        public const int LOCATION_NO_OWNER = 102403;

        public const int DOCKETCHECK_INVALID_ID = 2500;
        public const int DOCKETCHECK_DUPLICATE = 2501;
        public const int DOCKETCHECK_STATUS_INVALID = 102502;

        public const int LOGSPECIFICATION_INVALID_ID = 2600;
        public const int LOGSPECIFICATION_DUPLICATE = 2601;
        public const int LOGSPECIFICATION_INUSE = 2602;

        public const int SPECIES_INVALID_ID = 2610;
        public const int SPECIES_DUPLICATE = 2611;

        public const int GRADE_INVALID_ID = 2620;
        public const int GRADE_DUPLICATE = 2621;

        public const int TREATMENT_INVALID_ID = 2630;
        public const int TREATMENT_DUPLICATE = 2631;

        public const int REJECTCODE_INVALID_ID = 2700;
        public const int REJECTCODE_DUPLICATE = 2701;

        public const int ORDER_INVALID_ID = 2800;
        public const int ORDER_HAS_LOTS = 102801;
        public const int ORDER_DISPATCHED = 102803;
        public const int ORDER_NO_ALLOCATIONS = 102804;
        public const int ORDER_NON_EXCLUSIVE_ALLOCATIONS = 102805;
        public const int ORDER_NON_FULL_ROW_ALLOCATIONS = 102806;
        public const int ORDER_HAS_ROW_ALLOCATIONS = 102807;
        /// <summary>
        /// The later order and job codes jump to 120298-120305 instead of continuing the 1028xx
        /// range.
        /// </summary>
        public const int ORDER_ETA_LESS_THAN_ETD = 120298;
        public const int ORDER_ETA_OR_ETD_NULL = 120299;
        public const int ORDER_JOBNUMBER_NOT_UNIQUE = 120300;
        public const int ORDER_VOYAGE_NOT_UNIQUE = 120301;
        public const int ORDER_PRINCIPAL_USED_FOR_JOB = 120302;
        public const int ORDER_TARGET_VOLUME_INVALID = 120303;
        public const int ORDER_HAS_NO_LOT = 120304;
        public const int JOB_STEVEDORE_OR_MARSHALLER_MISSING = 120305;

        public const int LOT_INVALID_ID = 2900;
        public const int LOT_HAS_LOTDETAILS = 102901;
        public const int LOT_IN_USE = 102902;
        public const int LOT_DUPLICATE_LOTNUMBER = 102903;
        public const int SPACE_HAS_VALID_LIFT = 102904;
        public const int LOT_NO_CONTRACT = 102905;
        public const int LOT_TO_VOLUME = 102906;

        public const int LOTDETAIL_INVALID_ID = 3000;
        public const int LOTDETAIL_ALLOCATION_INVALID_ORDER = 103001;
        public const int LOTDETAIL_ALLOCATION_INVALID_DESTINATION_COUNTRY = 103002;
        public const int LOTPARTIAL_PROECESSING = 103003;
        public const int LOTPARTIAL_PAUSED = 103004;
        public const int LOTPARTIAL_COMPLETE = 103005;
        public const int HATCH_NOT_FOUND = 103006;
        public const int LEVEL_NOT_FOUND = 103007;
        public const int LOTPARTIAL_NOT_FOUND = 103008;
        public const int LOTPARTIAL_PAUSED_TARGET_REACHED = 103009;
        public const int LOTDETAIL_HAS_LOTPARTIAL = 103010;

        public const int PORT_INVALID_ID = 3100;
        public const int PORT_DUPLICATE = 3101;

        public const int COUNTRY_INVALID_ID = 3200;
        public const int COUNTRY_DUPLICATE = 3201;

        public const int PHYTOTYPE_INVALID_ID = 3300;
        public const int PHYTOTYPE_DUPLICATE = 3301;

        public const int ROWGROUP_INVALID_ID = 103400;
        public const int ROWGROUP_ALLOCATION_INVALID_ORDER = 103401;
        public const int ROWGROUP_ALLOCATION_INVALID_DESTINATION_COUNTRY = 103402;
        public const int ROWGROUP_HAS_ALLOCATION = 103403;

        public const int VESSEL_INVALID_ID = 103500;
        public const int VESSEL_DUPLICATE = 103501;

        public const int RECONCILE_MULTIPLE_ORDERS = 103600;
        public const int RECONCILE_JOBNUMBER_MISMATCH = 103601;
        public const int RECONCILE_UNDEFINED_LOTS = 103602;
        public const int RECONCILE_UNDEFINED_LOT = 103603;

        public const int BOOKINGREFERENCE_INVALID_ID = 103700;
        public const int BOOKINGREFERENCE_DUPLICATE = 103701;
        public const int BOOKINGREFERENCE_IN_USE = 103702;
        public const int BOOKINGREFERENCE_INACTIVE_ID = 103703;
        public const int BOOKINGREFERENCE_NO_SHIPPER_ID = 103704;

        public const int CONTAINERRELEASE_INVALID_ID = 103800;
        public const int CONTAINERRELEASE_DUPLICATE = 103801;
        public const int CONTAINERRELEASE_IN_USE = 103802;

        public const int CONTAINER_INVALID_ID = 103900;
        public const int CONTAINER_NUMBER_DUPLICATE = 103901;
        public const int CONTAINER_NUMBER_DUPLICATE_FOR_RELEASE = 103902;
        public const int CONTAINER_INVALID_STATUS = 103903;
        public const int CONTAINER_IN_USE = 103904;
        public const int CONTAINER_INVALID_CONTAINERRELEASE = 103905;
        public const int CONTAINER_INVALID_LOT = 103906;
        public const int CONTAINER_INVALID_LOGSPECIFICATION = 103907;
        public const int CONTAINER_OVERLOADED = 103908;
        public const int CONTAINER_DUPLICATE_SEALNUMBER = 103909;
        public const int CONTAINER_IMAGE_COUNTED = 103910;
        public const int CONTAINER_XML_DATA_NOT_SENT = 103911;

        public const int DISPATCHDOCKET_INVALID_ID = 104001;

        public const int DATAEXPORT_INVALID_CLASSNAME = 104100;
        public const int DATAEXPORT_CLASS_EXCEPTION = 104101;
        public const int WAGON_NUMBER_IN_USE = 104102;
        public const int WAGON_LOAD_LOADED = 104103;
        public const int NO_MANIFEST_DESTINATION = 104104;
        public const int WRONG_FTP_INFO = 104105;
        public const int IMAGE_NOT_SAVED = 104106;
        public const int PRINCIPAL_HAS_NO_FMO = 104107;
        public const int INVALID_FMO = 104108;
        public const int WRONG_PRINCIPAL_FMO = 104109;
        public const int INVALID_FOREST = 104110;
        public const int INVALID_LOGGINGCONTRACTOR = 104111;
        public const int INVALID_CARRIER = 104112;

        public const int DUPLICATE_DELAY = 105000;
        public const int INVALID_DELAY_DURATION = 105001;

        public const int TRAILER_DUPLICATE = 105002;
        public const int RFID1_IN_USE_TRAILER = 105003;
        public const int RFID2_IN_USE_TRAILER = 105004;
        public const int RFID1_IN_USE_TRACTOR = 105005;
        public const int RFID2_IN_USE_TRACTOR = 105006;
        public const int TRACTOR_DUPLICATE = 105007;
        public const int TRAILER_ALREADY_ASSIGNED = 105008;

        public const int IMPORT_MAPPING_LOT_NOT_DEFINED = 106000;
        public const int IMPORT_MAPPING_DUPLICATE_BARCODE = 106001;

        public const int DUPLICATE_SHIFT = 107000;
        public const int SHIFT_IN_USE = 107001;
        public const int SHIFT_NOT_AVAILABLE = 107002;

        /// <summary>
        /// These codes use their own five-digit range, 10011-10022, apart from both the four-digit
        /// and six-digit groups.
        /// </summary>
        public const int NOTHING_TO_PROCESS = 10011;
        public const int ODD_NUMBER_OF_PACKETS = 10012;
        public const int ALL_UNRECOGNISED_TICKETS = 10013;
        public const int NO_LOTPARTIAL = 10014;
        public const int MISMATCH_JOB = 10015;
        public const int MIXED_LOGSPEC_FOUND = 10016;
        public const int NO_LOTPARTIAL_FOR_LOGSPEC = 10017;
        public const int LOTPARTIAL_LOGSPEC_MISMATCH = 10018;
        public const int PHYTO_FAILED = 10019;
        public const int LOAD_HAS_UNRECOGNISED_TICKETS = 10020;
        public const int OTHER_PACKET_FAILED = 10021;
        public const int OTHER_FACE_FAILED = 10022;

        /// <summary>
        /// Returns the constant's exact name for a code: 1101 gives
        /// "USER_INVALID_USERNAME_PASSWORD", and an unknown code such as 9999 gives "9999".
        /// GetFields with no flags also returns public static fields, which is where const members
        /// appear, and GetValue on a static field ignores the object passed.
        /// </summary>
        public static string GetReturnCodeText(int rc)
        {
            // Default result, kept when nothing matches or reflection throws.
            string rcString = rc.ToString();

            try
            {
                ReturnCode rcObj = new ReturnCode();

                FieldInfo[] fields = rcObj.GetType().GetFields();

                if (fields != null)
                {
                    foreach (var fi in fields)
                    {
                        // The as int? conversion yields null for any non-int field, and null never
                        // equals rc, so such fields are skipped instead of throwing.
                        int? i = fi.GetValue(rcObj) as int?;
                        if (i == rc)
                        {
                            rcString = fi.Name;
                            // Stops at the first match, so the first field reflection returns with
                            // this value supplies the name.
                            break;
                        }
                    }
                }
            }
            catch
            { 
            }

            return rcString;
        }

        /// <summary>
        /// Same lookup as GetReturnCodeText, but it returns the name as lower-case words: 1101
        /// gives "user invalid username password" and 0 gives "ok". An unknown code still returns
        /// the number as text.
        /// </summary>
        public static string GetReturnCodeMessage(int rc)
        {
            string rcString = rc.ToString();

            try
            {
                ReturnCode rcObj = new ReturnCode();

                // This unboxes with a direct cast, unlike the as int? test above, so a non-int
                // public field would throw InvalidCastException. The catch below then keeps the
                // plain number. FirstOrDefault stops at the first match and gives null when no
                // field matches.
                FieldInfo field = rcObj.GetType().GetFields().Where(fi => (int)fi.GetValue(rcObj) == rc).FirstOrDefault();

                if (field != null)
                {
                    rcString = field.Name.ToLower().Replace('_', ' ');
                }
            }
            catch
            {
            }

            return rcString;
        }

        /// <summary>
        /// Accepts a password of at least 8 characters that contains at least two of three kinds:
        /// an upper-case A-Z letter, a digit, and a non-word character. Lower-case letters count
        /// only toward length. The three patterns are tried in turn and any match returns true.
        /// "Password1" passes the first, "password1!" passes the third, and "Password" fails all
        /// three. A null argument makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public static bool IsPasswordStrong(string pswd)
        {

            //password must be 8 characters with 1 upper-case letter and 1 number
            Regex regex = new Regex(@"^(?=.{8,})(?=.*[A-Z])(?=.*[\d]).*$");
            // The (?=.{8,}) lookahead counts only characters before a line break, because . does
            // not match \n.
            if (regex.IsMatch(pswd))
            {
                return true;
            }

            //password must be 8 characters with 1 upper-case letter and 1 special character
            regex = new Regex(@"^(?=.{8,})(?=.*[A-Z])(?=.*[\W]).*$");
            // \W matches anything that is not a letter, digit or underscore, so an underscore does
            // not count as the special character.
            if (regex.IsMatch(pswd))
            {
                return true;
            }


            //password must be 8 characters with 1 number and 1 special character
            regex = new Regex(@"^(?=.{8,})(?=.*[\d])(?=.*[\W]).*$");
            // Covers passwords with no upper-case letter, such as "abcdefg1!".
            if (regex.IsMatch(pswd))
            {
                return true;
            }

            // Reached when the password is shorter than 8 characters or has fewer than two of the
            // three character kinds.
            return false;
        }

    }
}
