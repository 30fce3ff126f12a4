/*
 * Runs the ship loading, delay and unloading jobs end to end through AppRun, logging in as the
 * scaler or the stevedore and driving the job, lift, scan-lift and delay screens on the Device.
 * Text pulls one view's quoted text out of the Show dump, and WaitFor polls that dump while device
 * time advances. Post plays a second phone by calling the server's REST routes with the seeded
 * scaler session. Assertions cover both what the screens show and what the server's Store holds,
 * since scans and lift changes reach the Store through the app's timers and calls.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using LMSShared.Classes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>The ship jobs H1–H4: select a job, load a lift to the ship, record a delay, unload a lift.</summary>
    public class ShipTests
    {
        /// <summary>The text a view shows, as the Device describes it (id Kind "text").</summary>
        static string Text(AppRun run, string view)
        {
            // Show renders one view per line. The first trimmed line starting with the id followed
            // by a space is taken, so lblSCANNED would not match lblSCANNEDVALUE.
            var line = run.Show().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(view + " ")) ?? "";
            int a = line.IndexOf('"'), b = line.LastIndexOf('"');
            // Returns the text between the first and last quotes, so lbltOTTO TextView "120" gives
            // 120. A missing view, or a line without two quotes, gives an empty string.
            return b > a ? line.Substring(a + 1, b - a - 1) : "";
        }

        /// <summary>Main menu item → vessel, principal, job → Start.</summary>
        static void StartJob(AppRun run, int menuItem, string vessel, string principal, string job)
        {
            // The menu index differs by user: the scaler's ship job is row 6 and the stevedore's
            // is row 0.
            run.Device.Tap("lstmainitem", menuItem);
            run.Device.Pick("sp_vessel", vessel);
            run.Device.Pick("sp_principal", principal);
            run.Device.Pick("sp_joborder", job);
            // Button#1 is Start. The screen stays on job selection until a job is chosen.
            run.Device.Tap("Button#1");
        }

        /// <summary>The scaler at the lift screen of J1001 with lot L901, hold LH2 and its spec chosen.</summary>
        static AppRun LoadingL901()
        {
            var run = new AppRun();
            run.Login("scaler", "scaler2024");
            StartJob(run, 6, "Pacific Star", "Tasman Forest Products", "J1001");
            // The three lot entries appear only after the live connection loads them, so picking
            // before this wait would not find L901.
            WaitFor(run, "cmblot Spinner = \"-SELECT LOT-\" (0 of 3)");
            run.Device.Pick("cmblot", "L901");
            run.Device.Pick("cmbvesplace", "LH2");
            run.Device.Pick("cmblogspec", "Radiata A 12.1 UT");
            return run;
        }

        /// <summary>The lift screens load their lots once their live connection is up: wait as the user does until they show.</summary>
        static void WaitFor(AppRun run, string shown)
        {
            // Up to 150 waits of 100 ms, which is 15 s of device time. If the text never appears,
            // the final Contains fails and shows the last dump.
            for (int i = 0; i < 150 && !run.Show().Contains(shown); i++) run.Device.Wait(100);
            Assert.Contains(shown, run.Show());
        }

        static void NewLift(AppRun run, string trailer)
        {
            // Type then Enter submits the trailer text, which the app normalises (tr 1499 becomes
            // TR1499), and Save then opens the lift.
            run.Device.Type("txt_scaninput", trailer);
            run.Device.Enter("txt_scaninput");
            run.Device.Tap("btnSave");
        }

        /// <summary>A second phone: the REST call it would make, with the seeded scaler session.</summary>
        static JToken Post(AppRun run, string route, object body)
        {
            using var http = new HttpClient();
            // The answer's status is not checked. The body is parsed as JSON, which callers read
            // either as an object with an ID or as a bare return code.
            var answer = http.PostAsync(run.Server.Urls.First() + "/api/" + route,
                new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json")).Result;
            return JToken.Parse(answer.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void H1_TheJobChosenShowsItsDetailsAndStartOpensTheLiftScreenOfTheEmployerType()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            run.Device.Tap("lstmainitem", 6);
            Assert.Equal("Stos_SelectJobActivity", run.Screen);
            // Start with nothing chosen leaves the screen unchanged.
            run.Device.Tap("Button#1");
            Assert.Equal("Stos_SelectJobActivity", run.Screen);
            Assert.Contains("sp_vessel Spinner = \"-SELECT-\" (0 of 2)", run.Show());
            run.Device.Pick("sp_vessel", "Pacific Star");
            run.Device.Pick("sp_principal", "Tasman Forest Products");
            run.Device.Pick("sp_joborder", "J1001");
            Assert.Equal("Shipping line: Port Marshalling Services", Text(run, "lblstevedore"));
            Assert.Equal("Stevedore manager: ISO Marshalling", Text(run, "lblagent"));
            Assert.Equal("ETA: 20-12-2026 08:00", Text(run, "lbleta"));
            Assert.Equal("ETD: 23-12-2026 18:00", Text(run, "lbletd"));
            // Choosing the 0 entry clears the job, and Start refuses again.
            run.Device.Pick("sp_joborder", "0");
            run.Device.Tap("Button#1");
            Assert.Equal("Stos_SelectJobActivity", run.Screen);
            run.Device.Pick("sp_joborder", "J1001");
            run.Device.Tap("Button#1");
            Assert.Equal("Stos_LiftActivity", run.Screen);
            WaitFor(run, "cmblot Spinner = \"-SELECT LOT-\" (0 of 3)");

            // The same run starts the app again, and the stevedore's login reaches
            // Stol_LiftActivity instead of Stos_LiftActivity.
            run.Start();
            run.Login("stevedore", "steve2024");
            StartJob(run, 0, "Southern Cross", "Kaingaroa Timberlands", "J1003");
            Assert.Equal("Stol_LiftActivity", run.Screen);
            WaitFor(run, "spnlot Spinner = \"-SELECT MODE-\" (0 of 2)");
        }

        [Fact]
        public void H2_ALiftIsOpenedScannedCountedPhotographedAndCompleted()
        {
            using var run = LoadingL901();
            // Opening figures for L901 at hold LH2: total 120, scanned 5, to go 116.
            Assert.Equal(new[] { "120", "5", "116" }, new[] { "lbltOTTO", "lblSCANNEDVALUE", "lblTOGovalue" }.Select(v => Text(run, v)));
            NewLift(run, "tr 1499");
            Assert.Equal("Stos_ScanLiftActivity", run.Screen);
            // The new lift is number 2 of the lot, and its trailer is upper-cased with the space
            // removed.
            Assert.Equal(new[] { "L901", "TR1499", "2" }, new[] { "txtlot", "txttransport", "txtlift" }.Select(v => Text(run, v)));
            run.Device.Scan("txt_scaninput", "1400101");
            run.Device.Scan("txt_scaninput", "1400102");
            Assert.Equal("2", Text(run, "txtscanned"));
            // The app's upload timer sends the scans 1 s after the screen opened, then every 7 s.
            var lift = run.Store.VesselLifts.Single(l => l.Conveyance == "TR1499");
            // Polls up to 8 s of device time until both scans are stored against the lift, then
            // expects both in status 3.
            for (int i = 0; i < 80 && run.Store.Logs.Count(l => l.VesselLiftID == lift.ID) < 2; i++) run.Device.Wait(100);
            Assert.Equal(new[] { 9001, 9002 }, run.Store.Logs.Where(l => l.VesselLiftID == lift.ID && l.StatusID == 3).Select(l => l.ID));
            // A count of 4 sets the lift's image log count on the server. To go then reads 2, that
            // is 4 less the 2 scanned.
            run.Device.Type("txtcount", "4");
            run.Device.Enter("txtcount");
            Assert.Equal(4, lift.ImageLogCount);
            run.Device.Tap("btnimage");
            run.Device.Camera(run.Jpeg());
            Assert.Equal(new[] { "Loading image" }, run.Device.Toasts);
            Assert.Equal("2", Text(run, "txttogo"));
            // Button#1 completes the lift once a photo exists. Completion sets status 2, stores
            // one image and moves the lot figures to 7 scanned and 113 to go.
            run.Device.Tap("Button#1");
            Assert.Equal("Stos_LiftActivity", run.Screen);
            Assert.Equal(2, lift.StatusID);
            Assert.Single(run.Store.LiftImages, i => i.VesselLiftID == lift.ID);
            Assert.Equal(new[] { "7", "113" }, new[] { "lblSCANNEDVALUE", "lblTOGovalue" }.Select(v => Text(run, v)));
            run.Device.Tab("tabs", 1);
            // The lifts tab lists the newest first, as conveyance, lift number and status.
            Assert.Equal(new[] { "TR1499 | 2 | Completed", "TR1401 | 1 | Completed" }, run.Rows("lst_lifts"));
        }

        [Fact]
        public void H2_RefusedScansShowTheirMessageAndAreRecorded()
        {
            using var run = LoadingL901();
            NewLift(run, "TR1498");
            run.Device.Type("txtcount", "");   // an empty count box takes the lift's own count
            // Each barcode draws a different refusal: spec mismatch, another lot, row not
            // allocated, phyto failed, already loaded, and not found.
            foreach (var barcode in new[] { "1400107", "1400108", "1400109", "1400110", "1400115", "1499999" })
            {
                run.Device.Scan("txt_scaninput", barcode);
                run.Device.Wait(100);   // unknown barcodes are looked up off the UI thread
            }
            // The screen list puts the latest refusal first, while the Store keeps the error
            // messages in scan order and in its own wording.
            Assert.Equal(new[]
            {
                "1499999 | Ticket not found", "1400115 | Already loaded. Try again", "1400110 | Phyto failed",
                "1400109 | Row not allocated", "1400108 | Log is in another lot", "1400107 | Log spec mismatch",
            }, run.Rows("lstlifts"));
            Assert.Equal(new[] { "1400107 log spec mismatch", "1400108 log allocated to different lot", "1400109 row not allocated", "1400110 phyto failed", "1400115 already loaded in L901", "1499999 not found" },
                run.Store.ScanErrors.Select(e => e.Barcode + " " + e.ErrorMessage));
            Assert.Equal("0", Text(run, "txtscanned"));

            // No photo yet: the lift stays open.
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "Take the lift photo first" }, run.Device.Toasts);
            Assert.Equal("Stos_ScanLiftActivity", run.Screen);

            // The trailer still carries an open lift; lot L902 has no gang.
            run.Device.Back();
            // TR1498 still carries the open lift from above, so a second lift on that trailer is
            // refused.
            NewLift(run, "TR1498");
            Assert.Equal(new[] { "TRAILER_ALREADY_ASSIGNED" }, run.Device.Toasts);
            run.Device.Pick("cmblot", "L902");
            run.Device.Pick("cmbvesplace", "LH3");
            run.Device.Pick("cmblogspec", "Radiata A 12.1 UT");
            // L902 at hold LH3 has no gang, so a warning shows and opening a lift fails without
            // storing one.
            Assert.Contains("No Gang associated", Text(run, "lblTOGologspecmsg"));
            NewLift(run, "TR1497");
            Assert.Equal(new[] { "Gang number missing" }, run.Device.Toasts);
            Assert.DoesNotContain(run.Store.VesselLifts, l => l.Conveyance == "TR1497");
        }

        [Fact]
        public void H2_AnotherDeviceLoadingTheLotMovesTheFiguresAndTheLiftList()
        {
            using var run = LoadingL901();
            // Adds a lift on L901 as another session, then dispatches three logs to it in one
            // call.
            var lift = Post(run, "lot/AddVesselLift", new { SessionID = "seed-session-scaler", Vessellift = new { LotID = 901, LotPartialID = 901, LogSpecificationID = 1, JobID = 1, Conveyance = "TR1496", LocationID = 5, GangShiftID = 901 } });
            var rc = Post(run, "order/DispatchLogsInLiftToVesselNew", new { sessionId = "seed-session-scaler", logs = new[] { new { LogID = 9003 }, new { LogID = 9008 }, new { LogID = 9004 } }, _data = new { ID = (int)lift["ID"], VesselSpaceID = 901, OrderID = 1 } });
            // The call returns LOG_ALLOCATED_TO_DIFFERENT_LOT, yet two of the three logs end up on
            // the lift, so one refused log does not undo the others.
            Assert.Equal(ReturnCode.LOG_ALLOCATED_TO_DIFFERENT_LOT, (int)rc);
            // This app made no call here, so its figures can only move from 5 to 7 through the
            // live connection, and the test waits for that.
            WaitFor(run, "lblSCANNEDVALUE TextView \"7\"");
            Assert.Equal("113", Text(run, "lblTOGovalue"));
            run.Device.Tab("tabs", 1);
            // The other device's lift shows as OPEN, with number 2, above the older completed
            // lift.
            Assert.Equal(new[] { "TR1496 | 2 | OPEN", "TR1401 | 1 | Completed" }, run.Rows("lst_lifts"));
            Assert.Equal(2, run.Store.Logs.Count(l => l.VesselLiftID == (int)lift["ID"]));
        }

        [Fact]
        public void H3_ADelayIsChosenTimedAndStored()
        {
            using var run = LoadingL901();
            run.Device.Tap("btnDelay");
            Assert.Equal("Stos_AddDelayActivity", run.Screen);
            // The delay screen is headed with the lot, hold number and spec of the lift screen it
            // came from.
            Assert.Equal("L901 2 Radiata A 12.1 UT", Text(run, "lbllotdetails"));
            run.Device.Tap("btnSelectDelay");
            // Spinner#1 and Spinner#4 are the first and fourth pickers of the delay dialog. The
            // chosen text lists three levels, and the middle one is not picked here.
            run.Device.Pick("Spinner#1", "Stevedore");
            run.Device.Pick("Spinner#4", "Crane breakdown");
            run.Device.DialogButton("positive");
            Assert.Equal("Stevedore Wharf Equipment Crane breakdown", Text(run, "lblselecteddelay"));
            // Stopping before starting only shows a toast.
            run.Device.Tap("btnStopDelay");
            Assert.Equal(new[] { "Delay not started" }, run.Device.Toasts);
            run.Device.Tap("btnStartDelay");
            for (int i = 0; i < 50 && Text(run, "txtTimer") == "00:00:00"; i++) run.Device.Wait(100);   // the clock ticks each second
            Assert.NotEqual("00:00:00", Text(run, "txtTimer"));
            // Stop stores one delay with the delay type, lot, hatch 2 and gang shift, and an end
            // later than its start.
            run.Device.Tap("btnStopDelay");
            var delay = Assert.Single(run.Store.JobDelays);
            Assert.Equal((901, 901, "2", 901), (delay.DelayTypeDefinitionID, delay.LotID.Value, delay.Hatch, delay.GangShiftID.Value));
            Assert.True(delay.EndDateUTC > delay.StartDateUTC);
        }

        [Fact]
        public void H4_AnUnloadLiftIsOpenedScannedAndCompletedAndItsSummarySent()
        {
            using var run = new AppRun();
            run.Login("stevedore", "steve2024");
            StartJob(run, 0, "Southern Cross", "Kaingaroa Timberlands", "J1003");
            WaitFor(run, "spnlot Spinner = \"-SELECT MODE-\" (0 of 2)");
            run.Device.Pick("spnlot", "L903");
            run.Device.Pick("spnVesselspace", "LH1");
            run.Device.Pick("spnLogspec", "Radiata A 8.1 UT");
            // Unload figures for L903 at hold LH1: a plan of 40.0 less 0.8 loaded leaves 39.2.
            Assert.Equal(new[] { "40.0", "0.8", "39.2" }, new[] { "txtplan", "txtloaded", "txtremain" }.Select(v => Text(run, v)));
            run.Device.Tab("tabs", 1);
            Assert.Equal(new[] { "TRK1402 | 1 | dispatched" }, run.Rows("lstlifts"));
            run.Device.Tab("tabs", 0);
            // trk 88 becomes TRK88, as in the loading job.
            run.Device.Type("txt_scaninput", "trk 88");
            run.Device.Enter("txt_scaninput");
            run.Device.Tap("btnsave");
            Assert.Equal("Stol_ScanLiftActivity", run.Screen);
            run.Device.Scan("txtscaninput", "1400111");
            run.Device.Scan("txtscaninput", "1400112");
            // 1400117 is not in the lift's local data, so the app looks it up on the server and
            // refuses it with its earlier status. 1499998 is looked up and not found.
            run.Device.Scan("txtscaninput", "1400117");
            Assert.Equal(new[] { "Looking up log from server", "1400117 scanned before: Loaded" }, run.Device.Toasts);
            run.Device.Scan("txtscaninput", "1499998");
            Assert.Equal(new[] { "Looking up log from server", "Log 1499998 not found" }, run.Device.Toasts);
            Assert.Equal("2", Text(run, "txtscanned"));
            var lift = run.Store.VesselLifts.Single(l => l.Conveyance == "TRK88");
            // Only the two accepted logs are stored against TRK88, and the lift carries log spec
            // 4.
            Assert.Equal(new[] { 9011, 9012 }, run.Store.Logs.Where(l => l.VesselLiftID == lift.ID).Select(l => l.ID));
            Assert.Equal(4, lift.LogSpecificationID);
            run.Device.Type("txtcount", "2");
            run.Device.Enter("txtcount");
            run.Device.Tap("btnimage");
            run.Device.Camera(run.Jpeg());
            // After the count and photo, Button#1 completes the lift, stores its summary and
            // returns with loaded 2.4 and remaining 37.6, that is 40.0 less 2.4.
            run.Device.Tap("Button#1");
            Assert.Equal("Stol_LiftActivity", run.Screen);
            Assert.Equal(2, lift.StatusID);
            Assert.Contains(run.Store.LiftSummaries, s => s.VesselLiftID == lift.ID && s.EmailTo == "mtm@lms.example" && s.ScannedCount == 4);
            Assert.Equal("2.4", Text(run, "txtloaded"));
            Assert.Equal("37.6", Text(run, "txtremain"));
            run.Device.Tab("tabs", 1);
            Assert.Equal(new[] { "TRK88 | 2 | Completed", "TRK1402 | 1 | dispatched" }, run.Rows("lstlifts"));
            // Row 1, the dispatched TRK1402, reopens on the scan screen, while row 0, the
            // completed TRK88, is refused with Lift not found.
            run.Device.Tap("lstlifts", 1);
            Assert.Equal("Stol_ScanLiftActivity", run.Screen);
            Assert.Equal("TRK1402", Text(run, "txttransport"));
            run.Device.Back();
            run.Device.Tab("tabs", 1);
            run.Device.Tap("lstlifts", 0);
            Assert.Equal(new[] { "Lift not found" }, run.Device.Toasts);
        }
    }
}
