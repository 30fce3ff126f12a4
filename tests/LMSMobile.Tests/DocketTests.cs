/*
 * Drives the docket screens end to end against the server and its starting data. The Docket helper
 * logs in, opens main-menu item 1 and asserts the docket menu is on top; each test then taps a
 * lstMenu entry, fills forms through the Device and checks toasts, the dump and the Store's
 * dockets, logs and images. For the depot user a dialog comes first: positive opens the in-depot
 * truck forms and negative opens the truck-out forms. Saving a docket whose required tickets
 * change moves on to an allocate or deallocate screen, which returns to the screen that opened it.
 * Expected ids, barcodes and names are the values those screens and the Store produce for the
 * seeded dockets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LmsServer;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>The docket jobs (main menu 2), from the launcher through the Device against LmsServer.</summary>
    public class DocketTests
    {
        /// <summary>Logs in and opens the docket menu.</summary>
        static AppRun Docket(string user, string password)
        {
            var run = new AppRun();
            run.Login(user, password);
            run.Device.Tap("lstmainitem", 1);
            // Asserting the screen here stops a test at once if the login or the menu tap did not
            // land.
            Assert.Equal("Docket_DocketMenuActivity", run.Screen);
            return run;
        }

        /// <summary>Fills the add-docket form: number, principal and its spec, yard, row, count (rate from the spec).</summary>
        static void FillDocket(AppRun run, string number, string yard, string row, string count)
        {
            run.Device.Type("txtDocketnumber", number);
            run.Device.Pick("cmbPrincipal", "Tasman Forest Products");
            // Picking a principal opens the spec dialog. PickSpec(null) leaves the dialog's
            // principal as chosen and confirms the remaining fields.
            run.PickSpec(null);
            run.Device.Pick("cmbYard", yard);
            run.Device.Pick("cmbRow", row);
            run.Device.Type("txtLogCount", count);
        }

        [Fact]
        public void AddTruckDocketAtTheDepotThenAllocateItsTickets()
        {
            using var run = Docket("depot", "depot2024");
            run.Device.Tap("lstMenu", 1);
            Assert.Contains("[positive] Log into depot", run.Show());
            // The positive answer "Log into depot" leads to the in-depot add form.
            run.Device.DialogButton("positive");
            Assert.Equal("Docket_AddTruckDocketActivity", run.Screen);
            FillDocket(run, "d-7100", "Depot Yard", "D1", "4");
            // The rate comes from the chosen spec and shows as 100. It is stored as 1f, a fraction
            // of 100.
            Assert.Contains("txtScaleRate EditText \"100\"", run.Show());
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "Docket created successfully" }, run.Device.Toasts);

            // After saving, the app goes straight to ticket allocation, and the required count
            // equals the log count of 4.
            Assert.Equal("Docket_AllocateTicketsActivity", run.Screen);
            Assert.Contains("lblreqticket TextView \"Required: 4\"", run.Show());
            run.Device.Scan("txtfirstticket", "7000401");
            // Scanning the first ticket fills the last one as first plus count minus one: 7000401
            // + 4 - 1 = 7000404.
            Assert.Contains("txtsecondticket EditText \"7000404\"", run.Show());
            run.Device.Tap("Button#1");
            // The typed "d-7100" is saved as "D7100", upper-cased and with the hyphen dropped.
            Assert.Equal(new[] { "D7100 tickets allocated" }, run.Device.Toasts);
            Assert.Equal("Docket_DocketMenuActivity", run.Screen);

            var docket = run.Store.Dockets.Single(d => d.DocketNumber == "D7100");
            // Location 2 is the depot user's location, transport mode 1 belongs to this form, and
            // row id 6 is row D1.
            Assert.Equal((2, 1, 4, 1f, 6), (docket.LocationID, docket.TransportModeId, docket.LogCount, docket.ScaleRate, docket.RowID));
            // Any log whose status is not 1 maps to "?", so the comparison also checks that all
            // four logs are active and in barcode order.
            Assert.Equal(new[] { "7000401", "7000402", "7000403", "7000404" },
                run.Store.DocketLogs(docket.ID).Select(l => l.StatusID == 1 ? l.Barcode : "?").ToArray());
        }

        [Fact]
        public void PhotographDocketPackets()
        {
            using var run = Docket("scaler", "scaler2024");
            run.Device.Tap("lstMenu", 0);
            // Subset is used because the list may hold other dockets. Each row reads status,
            // number and log count.
            Assert.Subset(run.Rows("lstDocketListView").ToHashSet(), new HashSet<string> { "Ready | D7001 | 10", "Processing | D7002 | 8", "Preadviced | D7003 | 6", "Processing | D7021 | 2" });
            // The filter " 7002", with its leading space and no D, still matches D7002 alone.
            run.Device.Type("txtPhotoDOcketFilterText", " 7002");
            Assert.Equal(new[] { "Processing | D7002 | 8" }, run.Rows("lstDocketListView"));
            // The details list shows label and value pairs, which Rows returns as they appear.
            run.Device.Tap("lstDocketListView", 0);
            Assert.Equal("Docket_ImageDocketDetailsActivity", run.Screen);
            Assert.Contains("Docket number: | D7002", run.Rows("dockets"));
            Assert.Contains("Row name: | A2", run.Rows("dockets"));

            // Tapping the first packet opens the camera. The photo is stored against item 202 as
            // packet 1.
            run.Device.Tap("RecyclerView#1", 0);
            Assert.Contains("camera: waiting for a photo", run.Show());
            run.Device.Camera(run.Jpeg());
            var image = run.Store.ItemImages.Single();
            Assert.Equal((202, 1), (image.ItemID, image.PacketNumber));
            run.Device.Tap("RecyclerView#1", 0);
            // The packet's strip shows its existing photo as an empty-text row, followed by a "+"
            // row. Tapping "+" adds a second image to the same packet 1.
            Assert.Equal(new[] { "", "+" }, run.Rows("RecyclerView#2"));
            run.Device.Tap("RecyclerView#2", 1);
            run.Device.Camera(run.Jpeg());
            Assert.Equal(new int?[] { 1, 1 }, run.Store.ItemImages.Select(i => i.PacketNumber).ToArray());
            // Tapping the existing photo opens a preview dialog showing the 64x48 JPEG that
            // AppRun.Jpeg wrote.
            run.Device.Tap("RecyclerView#2", 0);
            var preview = run.Show();
            Assert.Contains("-- dialog: Image Preview", preview);
            Assert.Contains("image 64x48", preview);
        }

        [Fact]
        public void AddRowDocketTakesTheDateAsNumberAndTransportModeThree()
        {
            using var run = Docket("scaler", "scaler2024");
            run.Device.Tap("lstMenu", 2);
            Assert.Equal("Docket_AddRowDocketActivity", run.Screen);
            // The number is prefilled as eight digits, a hyphen and six digits. It is stored as
            // fourteen digits without the hyphen.
            Assert.Matches("txtDocketnumber EditText \"\\d{8}-\\d{6}\"", run.Show());
            run.Device.Pick("cmbPrincipal", "Tasman Forest Products");
            run.PickSpec(null);
            run.Device.Pick("cmbYard", "North Yard");
            run.Device.Pick("cmbRow", "A1");
            run.Device.Type("txtLogCount", "2");
            run.Device.Tap("Button#1");
            Assert.Equal("Docket_AllocateTicketsActivity", run.Screen);
            Assert.Equal(new[] { "Docket created. Allocate its tickets." }, run.Device.Toasts);
            Assert.Contains("lblreqticket TextView \"Required: 2\"", run.Show());

            var docket = run.Store.Dockets.Last();
            Assert.Matches("^\\d{14}$", docket.DocketNumber);
            // This form saves transport mode 3, against 1 on the truck form, at the scaler's
            // location 5, and row A1 is id 1.
            Assert.Equal((5, 3, 1), (docket.LocationID, docket.TransportModeId, docket.RowID));
        }

        /// <summary>Depot user: Docket → Edit → in-depot → the docket picked.</summary>
        static AppRun EditDocket(string number)
        {
            var run = Docket("depot", "depot2024");
            // lstMenu 2 with the positive answer opens the in-depot edit form, and the docket is
            // then picked from cmbDocket.
            run.Device.Tap("lstMenu", 2);
            run.Device.DialogButton("positive");
            Assert.Equal("Docket_EditTruckDocketActivity", run.Screen);
            run.Device.Pick("cmbDocket", number);
            return run;
        }

        [Fact]
        public void EditTruckDocketRaisingTheRateAllocatesTheNewTickets()
        {
            using var run = EditDocket("D7011");
            Assert.Contains("btnReallocate Button", run.Show());
            // Changing cmbDocket reloads every field. The reallocate button shows for D7011 but
            // not for D7010.
            run.Device.Pick("cmbDocket", "D7010");
            var screen = run.Show();
            Assert.Contains("lblOpid TextView \"OP00210\"", screen);
            Assert.Contains("txtScaleRate EditText \"50\"", screen);
            Assert.Contains("cmbRow Spinner = \"D1\"", screen);
            Assert.DoesNotContain("btnReallocate", screen);

            // D7010 has 4 logs, and two of them (7000101, 7000102) are already ticketed at rate
            // 50. At rate 100 all four need tickets, so 2 more are required.
            run.Device.Type("txtScaleRate", "100");
            run.Device.Tap("Button#1");
            Assert.Equal("Docket_AllocateTicketsActivity", run.Screen);
            Assert.Contains("lblreqticket TextView \"Required: 2\"", run.Show());
            run.Device.Scan("txtfirstticket", "7000103");
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "D7010 tickets allocated" }, run.Device.Toasts);
            // The allocation screen returns to the edit form it was opened from, not to the menu.
            Assert.Equal("Docket_EditTruckDocketActivity", run.Screen);

            var docket = run.Store.GetDocket(210);
            Assert.Equal((4, 1f), (docket.LogCount, docket.ScaleRate));
            Assert.Equal(new[] { "7000101", "7000102", "7000103", "7000104" }, run.Store.DocketLogs(210).Select(l => l.Barcode).ToArray());
        }

        [Fact]
        public void EditTruckDocketLoweringTheRateDeallocatesScannedTickets()
        {
            using var run = EditDocket("D7010");
            // At rate 25 only 4 × 0.25 = 1 ticket stays, so one of the two ticketed logs must be
            // scanned off. The save button is hidden until that scan is made.
            run.Device.Type("txtScaleRate", "25");
            run.Device.Tap("Button#1");
            Assert.Equal("Docket_DeallocateTicketsActivity", run.Screen);
            Assert.Contains("lblreqticket TextView \"Required: 1\"", run.Show());
            Assert.DoesNotContain("btnSave", run.Show());
            run.Device.Scan("txtScanTicket", "7000101");
            Assert.Equal(new[] { "7000101" }, run.Rows("lstbarcode"));
            run.Device.Scan("txtScanTicket", "7000102");
            // A scan beyond the required count is refused with a toast and is not added to the
            // list.
            Assert.Equal(new[] { "7000102: Too many tickets" }, run.Device.Toasts);
            Assert.Equal(new[] { "7000101" }, run.Rows("lstbarcode"));
            run.Device.Tap("btnSave");
            Assert.Equal(new[] { "Docket deallocated" }, run.Device.Toasts);

            var logs = run.Store.DocketLogs(210).ToList();
            // The scanned 7000101 loses its ticket, leaving 7000102 as the only ticketed log, and
            // the rate is stored as 0.25.
            Assert.Equal(new[] { "7000102" }, logs.Where(l => l.Ticketed).Select(l => l.Barcode).ToArray());
            Assert.Equal(3, logs.Count(l => !l.Ticketed));
            Assert.Equal(0.25f, run.Store.GetDocket(210).ScaleRate);
        }

        [Fact]
        public void RegradeACompleteDocketScaledToday()
        {
            using var run = Docket("scaler", "scaler2024");
            // lstMenu 4 is regrade. Scanning a log's barcode shows its docket.
            run.Device.Tap("lstMenu", 4);
            run.Device.Scan("txtScan", "7000201");
            Assert.Contains("Docket number: | D7020", run.Rows("lstLogInfo"));
            // The first tap opens the spec dialog, after which the button reads Confirm. The
            // second tap saves the new spec 2 and row 2 on the docket and on every one of its
            // logs.
            run.Device.Tap("btnRegrade");
            run.PickSpec("Tasman Forest Products", "K", "4.1/4");
            Assert.Contains("btnRegrade Button \"Confirm\"", run.Show());
            run.Device.Tap("btnRegrade");
            Assert.Equal(new[] { "Regraded" }, run.Device.Toasts);

            Assert.Equal(2, run.Store.GetDocket(220).LogSpecificationID);
            Assert.All(run.Store.DocketLogs(220), l => Assert.Equal((2, 2), (l.LogSpecificationID, l.RowID)));
        }

        /// <summary>
        /// Scanned as one string. The created docket takes dkt as its number, pcs as its log count,
        /// plt as its truck and carid as its carrier, and row A1 maps to row id 1.
        /// </summary>
        const string QR = "{\"dkt\":\"Q7001\",\"lsid\":1,\"pcs\":12,\"plt\":\"QRT701\",\"drv\":\"Kim\",\"fmoid\":50,\"forid\":201,\"conid\":205,\"carid\":30,\"std\":\"S7\",\"yard\":\"North Yard\",\"row\":\"A1\"}";

        [Fact]
        public void QRDocketIsCheckedThenCreated()
        {
            using var run = Docket("scaler", "scaler2024");
            run.Device.Tap("lstMenu", 5);
            Assert.Equal("Docket_QRAddTruckDocketActivity", run.Screen);
            // The scan first fills a preview list, showing the forest by name, and the docket is
            // only created by btnCreateDocket.
            run.Device.Scan("txt_Scan", QR);
            var rows = run.Rows("lstloginfo");
            Assert.Contains("Docket number | Q7001", rows);
            Assert.Contains("Forest | Kaingaroa North", rows);
            run.Device.Tap("btnCreateDocket");
            Assert.Equal(new[] { "Docket created" }, run.Device.Toasts);
            var docket = run.Store.Dockets.Single(d => d.DocketNumber == "Q7001");
            Assert.Equal((5, 10, 12, 1, 30, "QRT701"), (docket.LocationID, docket.PrincipalID, docket.LogCount, docket.RowID, docket.CarrierID, docket.Truck));

            // Button#1 starts the device scanner, and Barcode feeds it the same payload. The
            // second create is refused because the number now exists.
            run.Device.Tap("Button#1");
            run.Device.Barcode(QR);
            Assert.Equal("Docket_QRAddTruckDocketActivity", run.Screen);
            run.Device.Tap("btnCreateDocket");
            Assert.Equal(new[] { "Docket number already exists" }, run.Device.Toasts);
        }

        /// <summary>Types into a field one key at a time, as a user does (the out-docket screen takes longer bursts for scans).</summary>
        static void Key(AppRun run, string view, string text)
        {
            // Each prefix is typed in turn, so "TRK72" arrives as five Type calls from "T" to
            // "TRK72", one character longer each time.
            for (int i = 1; i <= text.Length; i++) run.Device.Type(view, text.Substring(0, i));
        }

        [Fact]
        public void TruckOutOfTheDepotLoadsLogsAndDispatches()
        {
            using var run = Docket("depot", "depot2024");
            run.Device.Tap("lstMenu", 1);
            run.Device.DialogButton("negative");
            Assert.Equal("Docket_AddTruckOutDepotDocketActivity", run.Screen);
            run.Device.Type("txtdocket", "D7200");
            Key(run, "txtTruck", "TRK72");
            run.Device.Type("txtTruck", "TR");   // deleting three characters is typing, not a scan
            Assert.Contains("txtTruck EditText \"TR\"", run.Show());
            Key(run, "txtTruck", "TRK72");
            run.Device.Pick("spnCarrier", "BTC");
            run.Device.Tap("imgbtn");
            // The add button refuses to save until a log spec is picked through btnLogspec.
            Assert.Equal(new[] { "Select a log spec" }, run.Device.Toasts);
            run.Device.Tap("btnLogspec");
            run.PickSpec();
            run.Device.Type("txtlogcount", "3");
            run.Device.Tap("imgbtn");
            Assert.Equal(new[] { "Out docket added successfully" }, run.Device.Toasts);
            // Once the out docket is added, the camera waits for a photo. The photo is stored
            // against the docket and shown on the button as a 70x70 thumbnail.
            run.Device.Camera(run.Jpeg());
            Assert.Contains("imgbtn ImageButton image 70x70", run.Show());
            var docket = run.Store.Dockets.Single(d => d.DocketNumber == "D7200");
            // IsDelivery false marks the outbound docket at depot location 2, with spec 1 and 3
            // logs.
            Assert.Equal((false, 2, "TRK72", 30, 1, 3), (docket.IsDelivery, docket.LocationID, docket.Truck, docket.CarrierID, docket.LogSpecificationID, docket.LogCount));
            Assert.Single(run.Store.ItemImages, i => i.ItemID == docket.ID);

            run.Device.Scan("txtscaninput", "7000301");
            run.Device.Scan("txtscaninput", "7000302");
            var screen = run.Show();
            Assert.Contains("lblscanned TextView \"2\"", screen);
            Assert.Contains("lbltogo TextView \"1\"", screen);
            // Two of the three logs are loaded, leaving 1 to go, and the list shows the newest
            // scan first.
            Assert.Equal(new[] { "7000302 | Loaded", "7000301 | Loaded" }, run.Rows("ListView1"));

            run.Device.Tap("btndispatch");
            // Back cancels the first dispatch prompt, so the second tap has to open it again
            // before the marshaller can be picked.
            run.Device.Back();
            run.Device.Tap("btndispatch");
            run.Device.Pick("cmbRecipientMarshaller", "ISO Marshalling");
            run.Device.DialogButton("positive");
            Assert.Equal("Docket_DocketMenuActivity", run.Screen);

            // Dispatch sets status 7, destination 5 and marshaller 21 on the out docket, and
            // status 3 on each loaded log.
            Assert.Equal((7, 5, 21), (docket.StatusID, docket.DestinationID, docket.MarshallerId));
            Assert.All(run.Store.LoadedLogs(docket.ID), l => Assert.Equal(3, l.StatusID));
            // Dispatch also creates an in-transit delivery docket with the same number at location
            // 5. It holds only the 2 loaded logs, active and in scan order.
            var inbound = run.Store.Dockets.Single(d => d.DocketNumber == "D7200" && d.LocationID == 5);
            Assert.Equal((true, true, 2), (inbound.IsDelivery, inbound.InTransit, inbound.LogCount));
            Assert.Equal(new[] { "7000301", "7000302" }, run.Store.DocketLogs(inbound.ID).Select(l => l.StatusID == 1 ? l.Barcode : "?").ToArray());
        }

        [Fact]
        public void EditingAnOutDocketResumesLoadingAndLeavingCompletesIt()
        {
            using var run = Docket("depot", "depot2024");
            // lstMenu 2 with the negative answer opens the out-docket edit form. Picking D7040
            // reloads its operation id, truck and log count.
            run.Device.Tap("lstMenu", 2);
            run.Device.DialogButton("negative");
            run.Device.Pick("spnDocket", "D7040");
            var screen = run.Show();
            Assert.Contains("lblOpid TextView \"OP00240\"", screen);
            Assert.Contains("txtTruck EditText \"TRK740\"", screen);
            Assert.Contains("txtlogcount EditText \"3\"", screen);
            run.Device.Scan("txtscaninput", "7000303");
            // 7000306 was already loaded on D7040. The new scan is listed above it and records 240
            // as its out docket.
            Assert.Equal(new[] { "7000303 | Loaded", "7000306 | Loaded" }, run.Rows("ListView1"));
            Assert.Equal(240, run.Store.GetLog("7000303").OutDocketID);
            // Leaving the screen with Back sets the docket to status 6.
            run.Device.Back();
            Assert.Equal(6, run.Store.GetDocket(240).StatusID);
        }

        [Fact]
        public void AddTruckDocketRefusesEachMissingFieldAndAnExistingNumber()
        {
            using var run = Docket("depot", "depot2024");
            run.Device.Tap("lstMenu", 1);
            run.Device.DialogButton("positive");
            // Each call taps save with one more field filled, so the toasts show the order of the
            // checks.
            void Expect(string toast)
            {
                run.Device.Tap("Button#1");
                Assert.Equal(new[] { toast }, run.Device.Toasts);
                Assert.Equal("Docket_AddTruckDocketActivity", run.Screen);
            }
            Expect("Please enter a docket number");
            run.Device.Type("txtDocketnumber", "D7010");
            Expect("Please select a principal first");
            run.Device.Pick("cmbPrincipal", "Tasman Forest Products");
            // Cancelling the spec dialog leaves the principal unselected.
            run.Device.DialogButton("negative");
            Expect("Please select a principal first");
            run.Device.Pick("cmbPrincipal", "Tasman Forest Products");
            run.PickSpec(null);
            run.Device.Type("txtScaleRate", "");
            // An empty rate fails the integer check, and 101 fails the 100 limit.
            Expect("Valid scale rate must be a valid integer");
            run.Device.Type("txtScaleRate", "101");
            Expect("Valid scale rate must be less than or equal to 100");
            run.Device.Type("txtScaleRate", "100");
            Expect("Please select yard");
            run.Device.Pick("cmbYard", "Depot Yard");
            Expect("Please select row");
            run.Device.Pick("cmbRow", "D1");
            // D7010 already exists, so the save is refused and the Store still holds a single
            // D7010.
            Expect("Duplicate docket, check");
            Assert.Single(run.Store.Dockets, d => d.DocketNumber == "D7010");
        }

        [Fact]
        public void TicketsAlreadyInUseOrNotOnTheDocketAreRefused()
        {
            using var run = EditDocket("D7010");
            run.Device.Type("txtScaleRate", "100");
            run.Device.Tap("Button#1");
            // 7000201 belongs to docket D7020, so allocation refuses it. The docket keeps its two
            // tickets and the allocation screen stays open.
            run.Device.Scan("txtfirstticket", "7000201");
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "Client already has RFC" }, run.Device.Toasts);
            Assert.Equal("Docket_AllocateTicketsActivity", run.Screen);
            Assert.Equal(2, run.Store.DocketLogs(210).Count(l => l.Ticketed));

            run.Device.Back();
            // Back returns to the edit form, and D7010 is picked again to reload its fields before
            // the rate is lowered.
            run.Device.Pick("cmbDocket", "D7010");
            run.Device.Type("txtScaleRate", "25");
            run.Device.Tap("Button#1");
            Assert.Equal("Docket_DeallocateTicketsActivity", run.Screen);
            run.Device.Scan("txtScanTicket", "7000201");
            Assert.Equal(new[] { "7000201: not my docket ticket" }, run.Device.Toasts);
            run.Device.Scan("txtScanTicket", "7000102");
            // The log's status is changed in the Store after the scan and before the save. The
            // save is then refused and the log stays active.
            run.Store.GetLog("7000102").StatusID = 2;
            run.Device.Tap("btnSave");
            Assert.Equal(new[] { "Final in-leg deallocation error" }, run.Device.Toasts);
            Assert.True(run.Store.GetLog("7000102").Active);
        }

        [Fact]
        public void RegradeQRAndTruckOutRefuseWhatTheyCannotTake()
        {
            using var run = Docket("scaler", "scaler2024");
            run.Device.Tap("lstMenu", 4);
            run.Device.Scan("txtScan", "7000211");
            // A docket still in progress cannot be regraded, so no regrade button appears.
            Assert.Equal(new[] { "DOCKET IN PROGRESS" }, run.Device.Toasts);
            Assert.DoesNotContain("btnRegrade", run.Show());
            run.Device.Back();

            run.Device.Tap("lstMenu", 5);
            run.Device.Scan("txt_Scan", "{\"pcs\":12,\"plt\":\"QRT701\",\"drv\":\"Kim\"}");
            // A payload without dkt and lsid lists both missing items in txtMsg, joined by
            // Environment.NewLine, and offers no create button.
            Assert.Contains("txtMsg TextView \"No docket" + Environment.NewLine + "No log spec", run.Show());
            Assert.DoesNotContain("btnCreateDocket", run.Show());
            // With fmoid changed to 60, the message starts with that value.
            run.Device.Scan("txt_Scan", QR.Replace("\"fmoid\":50", "\"fmoid\":60"));
            Assert.Contains("txtMsg TextView \"60 ", run.Show());

            // The run reopens the app and logs in as the depot user to reach the out-docket edit
            // form.
            run.Start();
            run.Login("depot", "depot2024");
            run.Device.Tap("lstmainitem", 1);
            run.Device.Tap("lstMenu", 2);
            run.Device.DialogButton("negative");
            run.Device.Pick("spnDocket", "D7040");
            run.Device.Scan("txtscaninput", "7000201");
            // A barcode from another docket is reported as not found. A log whose spec differs
            // from the docket's is refused, and D7040 keeps only 7000306 loaded.
            Assert.Equal(new[] { "7000201 not found" }, run.Device.Toasts);
            run.Device.Scan("txtscaninput", "7000311");
            Assert.Equal(new[] { "7000311 logspec mismatch with the docket" }, run.Device.Toasts);
            Assert.Equal(new[] { "7000306" }, run.Store.LoadedLogs(240).Select(l => l.Barcode).ToArray());
        }
    }
}
