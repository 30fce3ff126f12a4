/*
 * Holds the shared enumerations and one small data class, all nested inside Enums so callers write
 * Enums.X. Most enums start at 0 with an Unknown, None or first-status member, so a default or
 * unset value has a name; the others start at 1, which leaves 0 with no name. Some assign numbers
 * explicitly, and a few of these reuse or skip values, which matters wherever the enums are stored
 * or sent as integers. SERVER_LOCATION and SERVICE_TYPE feed Consts.GetService, and LOTSTATUS
 * borrows its numbers from StoSStatusLOT.
 */
using System;

namespace LMSShared.Classes
{
    public class Enums
    {
        /// <summary>
        /// A plain name-and-number pair with no change notification; Type is an int, not
        /// PRINTER_TYPE, so it accepts any integer.
        /// </summary>
        public class PrinterType
        {
            public string TypeName { get; set; }
            public int Type { get; set; }
        }

        public enum COMPANY_TYPE
        {
            Unknown,
            Principal,
            ForestOwner,
            Customer,
            Carrier,
            Marshaller,
            Weighbridge,
            LoggingOrganisation,
            Harvester,
            ShippingAgent,
            Logistics,
            PhytoContractor,
            PhytoInspector,
            PhytoWasher,
            LoggingContractor,
            LoadingContractor,
            Stevedore,
            ContainerPark,
            Receiver,
            Rail_Operator,
            Shipper,
            /// <summary>
            /// BUYER is an alias with Customer's value, 3, so the two compare equal and cannot be
            /// told apart as numbers.
            /// </summary>
            BUYER = Customer,
        }

        public enum CONVEYANCE_TYPE
        {
            Unknown,
            Ship,
            Truck,
            Rail,
            Transfer,
        }

        public enum CRANE_TYPE
        {
            MHC = 1,
            SC,
        }

        public enum DATA_ERROR_TYPE
        {
            None,
            Required_Data_Missing,
            Date_Format_Error,
            Numeric_Format_Error,
            Columns_Missing,
            Mapping_Error,
            Logspec_notfound,
            Principal_notfound,
            Species_notfound,
            Grade_notfound,
            Treatment_notfound
        }

        public enum DELAY_TYPE
        {
            Source = 1,
            Location,
            Type,
            Details
        }

        public enum DOCKETCHECK_TYPE
        {
            Unknown,
            Found,
            Unexpected,
            Missing
        }

        public enum DOCKET_STATUS
        {
            Unknown,
            Initial,
            Pre_advised,
            Arrived,
            Ready,
            Processing,
            Complete,
            Dispatched
        }

        /// <summary>
        /// Shares several names with CONVEYANCE_TYPE but not their numbers: Truck is 1 here and 2
        /// there, and Ship is 3 here and 1 there, so a cast between the two by number changes the
        /// meaning.
        /// </summary>
        public enum DOCKET_TRANSPORTMODE
        {
            Truck = 1,
            Rail,
            Ship,
            Road,
            Transfer
        }

        public enum ESCALE_STATUS
        {
            None = 1,
            Escaled = 2,
            Reviewed = 3,
            Reviewed_Scaled = 4
        }

        public enum EXPORTDATA_TYPE
        {
            Unknown,
            ContainerLoadout,
            BulkLoadout
        }

        public enum IMPORTFILE_TYPE
        {
            Unknown,
            Reconciliation,
            LogData,
            S2SLogData,
            All
        }

        public enum ITEM_TYPE
        {
            Docket = 1,
            Container,
            Lift,
            Backtally
        }

        public enum LOADOUTTASK_TYPE
        {
            Unknown,
            ContainerLoad,
            Phyto
        }

        public enum LOGSPEC_TYPE
        {
            Species = 1,
            Grade,
            Treatment,
            LogType
        }

        public enum LOGSPEC_UOM
        {
            JAS = 1,
            ThreeDScaling,
            Weight,
            Brereton,
            LBF,
            KN,
            CM
        }

        public enum LOCATION_TYPE
        {
            Unknown,
            Region,
            Forest
        }

        public enum LOG_IMAGE_TYPE
        {
            Docket,
            Containerface,
            Lift
        }

        public enum LOG_STATUS
        {
            Unknown,
            Initial,
            Received,
            Dispatched,
            Rejected
        }

        /// <summary>
        /// Numbers rise through the role order from None up to MegaAdmin, with gaps between them,
        /// so roles can be ordered by comparing their numbers.
        /// </summary>
        public enum Metric
        {
            None = 0,
            Viewer = 100,
            Trucker = 125,
            /// <summary>
            /// RailLoader repeats Trucker's 125, so the two are the same value and cannot be told
            /// apart.
            /// </summary>
            RailLoader= 125,
            Principal = 175,
            Operator = 200,
            Supervisor = 300,
            Manager = 400,
            SSSupervisor = 425,
            InventorySplst = 450,
            Administrator = 500,
            Superadministrator = 999,
            MegaAdmin = 2000,
        }

        public enum ORDER_TYPE
        {
            Unknown,
            Bulk,
            Container
        }

        public enum PHYTO_TYPE
        {
            INS = 1,
            WSH,
            SCR,
            FMB
        }

        public enum POSTRECONADJUSTMENT_TYPE
        {
            Unknown,
            ChangeLogSpec,
            ChangeOwner,
            ChangeLot,
            ChangePlace,
            UnmixGrade
        }

        public enum PRINTER_STATUS
        {
            OK,
            GeneralError,
            Offline,
            TimedOut,
            OutOfPaper,
            PrintHeadLifted,
            RibbonEnd,
            MediaError,
            SensorError,
            HeadError
        }

        public enum PRINTER_TYPE
        {
            Unknown,
            IntermecPD42,
            SatoCL
        }

        public enum RAKE_STATUS
        {
            Created,
            Loading,
            Loaded,
            Processing,
            ScalingComplete,
            Manifested
        }

        public enum REPORTTYPE
        {
            StockPosition = 1,
            DailyCartIn,
            CartInByCarrier,
            DocketReport,
            LogListByRow,
            VesselStowagePlan,
            LogList,
            LogListCSV,
            LoadedForestByLot,
            AgentManifest,
            LogListForCheckScale,
            CartInByForest,
            CartInByForestCSV,
            Allocations,
            StockRejects,
            CheckScale,
            RowAnalysis
        }

        /// <summary>
        /// Numbers are explicit, from 0 to 13, and each one maps to a single base constant in
        /// Consts.GetService. Report locations take the odd numbers 1 to 9, but the SignalR and
        /// training entries after 9 break that pattern.
        /// </summary>
        public enum SERVER_LOCATION
        {
            NZ_SERVICE = 0,
            REPORT_NZ_SERVICE = 1,
            US_SERVICE = 2,
            REPORT_US_SERVICE = 3,
            AU_SERVICE = 4,
            REPORT_AU_SERVICE = 5,
            NZPREP_SERVICE = 6,
            REPORT_NZPREP_SERVICE = 7,
            UAT_SERVICE = 8,
            REPORT_UAT_SERVICE = 9,
            UAT_SIGNALR_SERVICE = 10,
            TRAINING_SERVICE = 11,
            REPORT_TRAINING_SERVICE = 12,
            TRAIN_SIGNALR_SERVICE = 13,
        }

        /// <summary>
        /// Chooses the suffix that GetService appends; api is written in lower case, unlike the
        /// other members.
        /// </summary>
        public enum SERVICE_TYPE
        {
            Web = 0,
            SignalR = 1,
            ReportAdmin = 2,
            Report = 3,
            api = 4
        }

        public enum SEVERITY_LEVEL
        {
            Information = 1,
            Warning,
            Error
        }

        /// <summary>
        /// Starts at 0, so a default value means Today.
        /// </summary>
        public enum CART_IN_PERIOD
        {
            Today,
            Yesterday,
            ThisWeek,
            ThisMonth
        };

        public enum SUBSCRIPTION_TYPE
        {
            Dockets,
            Rows,
            FlashMessage,
            DesktopRow,
            DesktopDocket,
            LoadRail
        }

        public enum TASK_TYPE
        {
            Unknown,
            DocketCheck,
            PullOut,
            BackTally,
            RowMove,
            Phyto,
            /// <summary>
            /// Jumps from 5 to 8, leaving 6 and 7 unnamed; DocketMove is 8 and CheckScale is 9.
            /// </summary>
            DocketMove = 8,
            CheckScale = 9
        }

        public enum TOLERANCE_TYPE
        {
            Unknown,
            JAS,
            Percentage
        }

        public enum VESSELLIFT_STATUS
        {
            /// <summary>
            /// Counts from 1, so OPEN is 4 and dispatched is 5.
            /// </summary>
            Processing = 1,
            Completed,
            Dumped,
            /// <summary>
            /// Compared by name with the server's status text.
            /// </summary>
            OPEN,
            dispatched
        }

        public enum VEHICLE_TYPE
        {
            Tractor = 1,
            Trailer
        }


        public enum StevedoreScanType
        {
            FullScan,
            PartialScan,
            ZeroScan
        }

        public enum WEIGHT_UNIT
        {
            Tonnes = 1,
            Pounds
        }

        public enum WAGON_STATUS
        {
            Created,
            Loading,
            Loaded,
            Processing,
            Finished
        }

        public enum CONTAINER_STATUS
        {
            Unknown,
            Received,
            Allocated,
            Ready,
            Processing,
            Sealed,
            Rejected,
            Dispatched
        }

        public enum StoSStatusLOT
        {
            /// <summary>
            /// Numbered 1 to 7. LOTSTATUS takes its values from these numbers, so reordering
            /// members here shifts it as well.
            /// </summary>
            Created = 1,
            Ready,
            Processing,
            Complete,
            Reconciled,
            Paused,
            PhytoMismatch
        }

        /// <summary>
        /// Lot statuses as StoSStatusLOT numbers them; a status above INPROGRESS is finished.
        /// </summary>
        public enum LOTSTATUS
        {
            /// <summary>
            /// ORDERED takes Ready's number, 2, and INPROGRESS takes Processing's, 3. By the rule
            /// above, Complete (4) through PhytoMismatch (7) therefore count as finished.
            /// </summary>
            ORDERED = StoSStatusLOT.Ready,
            INPROGRESS = StoSStatusLOT.Processing
        }
    }
}
