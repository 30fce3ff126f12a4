/*
 * Drives the scaling screens end to end through AppRun: it logs in as the scaler, taps, picks and
 * scans on the Device, then checks the rendered view text from Show and Rows, toasts, sounds and
 * the server's Store. The helpers build on each other: PreScale reaches the docket search, Scaling
 * adds a ticket search and Proceed, and Key feeds values into the scale screen's scan box. Uploads
 * and refreshes run on the app's timers, so tests advance device time with Wait before reading the
 * Store.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>The scale and log-lookup jobs, from the launcher through the Device against LmsServer.</summary>
    public class ScaleTests
    {
        /// <summary>Logs in as the scaler and opens Scale → Start scaling.</summary>
        static AppRun PreScale()
        {
            var run = new AppRun();
            run.Login("scaler", "scaler2024");
            run.Device.Tap("lstmainitem", 0);
            run.Device.Tap("listpanel", 0);
            return run;
        }

        /// <summary>Finds the docket by one of its tickets and proceeds to scaling; the screen's first timer tick loads its logs.</summary>
        static AppRun Scaling(string ticket)
        {
            var run = PreScale();
            run.Device.Pick("cmbScanMode", "Barcode");
            run.Device.Scan("txtScan", ticket);
            run.Device.Tap("proceedBtn");
            // 1500 ms covers that first tick; with a shorter wait the counters are not yet loaded
            // when the tests read them.
            run.Device.Wait(1500);
            return run;
        }

        static void Key(AppRun run, params string[] values)
        {
            // Each value goes in as a separate scan, so a log is keyed as its ticket, then the
            // first SED, then the second SED.
            foreach (var v in values) run.Device.Scan("txtScanTicket", v);
        }

        [Fact]
        public void FindingADocketShowsItsInfoAndProceedOnlyWhenItCanBeScaled()
        {
            using var run = PreScale();
            run.Device.Pick("cmbScanMode", "Barcode");
            // Ticket 6000011 of docket D6101 in Barcode mode fills the info list and offers
            // Proceed, with one success sound.
            run.Device.Scan("txtScan", "6000011");
            Assert.Equal("Truck number 6101", run.Rows("lstDocketInfo")[0]);
            Assert.Contains("Delivery logs: 4", run.Rows("lstDocketInfo"));
            Assert.Contains("txtDocketStatus TextView \"D6101\"", run.Show());
            Assert.Contains("proceedBtn Button", run.Show());
            Assert.Equal(new[] { "success" }, run.Device.Sounds);

            // In PO number mode the docket number is typed directly. D6103 is refused with a
            // Docket issue toast, while D6104 is shown but gets no Proceed, so finding a docket
            // and being allowed to scale it are separate checks.
            run.Device.Pick("cmbScanMode", "PO number");
            run.Device.Scan("txtScan", "D6103");
            Assert.DoesNotContain("proceedBtn", run.Show());
            Assert.Equal(new[] { "Docket issue" }, run.Device.Toasts);
            run.Device.Scan("txtScan", "D6104");
            Assert.DoesNotContain("proceedBtn", run.Show());
            Assert.Contains("txtDocketStatus TextView \"D6104\"", run.Show());
            // An unknown docket puts its number in the status text and empties the info list left
            // by the previous search.
            run.Device.Scan("txtScan", "D9999");
            Assert.Contains("txtDocketStatus TextView \"Docket not found D9999\"", run.Show());
            Assert.Empty(run.Rows("lstDocketInfo"));
        }

        [Fact]
        public void ScalingALogSendsItsEndsWithTheTimerAndCountsFollowTheServer()
        {
            using var run = Scaling("6000011");
            Assert.Equal("Scale_ScaleActivity", run.Screen);
            Assert.Contains("TotalLogCount TextView \"4\"", run.Show());
            // Ticket, 30 and 32 complete one log on the device: scaled moves from 0 to 1 and to go
            // from 4 to 3 before anything is sent.
            Key(run, "6000011", "30", "32");
            Assert.Contains("ScaledCount TextView \"1\"", run.Show());
            Assert.Contains("ToGoCount TextView \"3\"", run.Show());
            // Seven seconds of device time let the upload timer send the log. The Store then holds
            // status 2, both SEDs, a volume of 1.387 and the scaling user, and docket 101 has
            // moved to status 5.
            run.Device.Wait(7000);
            var log = run.Store.Logs.First(l => l.Barcode == "6000011");
            Assert.Equal((2, 30f, 32f, 1.387f, "scaler"), (log.StatusID.Value, log.SED1.Value, log.SED2.Value, log.Volume.Value, log.ScaleUser));
            Assert.Equal(5, run.Store.GetDocket(101).StatusID);

            // Another scaler scales a log of the same docket: the push moves the counters.
            var body = "{\"sessionId\":\"seed-session-scaler\",\"locationId\":5,\"scaleinrow\":false,\"logs\":[{\"ID\":1012,\"DeliveryDocketID\":101,\"ED1\":40,\"ED2\":44,\"StatusID\":2}]}";
            using var http = new HttpClient();
            // A plain HttpClient bypasses the app, so any counter change seen after the
            // half-second wait can only have come from the server.
            http.PostAsync(run.Server.Urls.First() + "/api/log/ScaleLogs", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            run.Device.Wait(500);
            Assert.Contains("ScaledCount TextView \"2\"", run.Show());
            Assert.Contains("ToGoCount TextView \"2\"", run.Show());

            // Button#2 leaves the scale screen and goes back to the docket search.
            run.Device.Tap("Button#2");
            Assert.Equal("Scale_PreScaleActivity", run.Screen);
        }

        [Fact]
        public void ATwoEndLogIsScaledAndItsDocketCompleteOnlyOnceBothEndsAreIn()
        {
            // Docket 102 starts at 2 scaled and 2 to go, and each end of a two-end log counts on
            // its own in these figures.
            using var run = Scaling("6000022");
            Assert.Contains("ScaledCount TextView \"2\"", run.Show());
            Assert.Contains("ToGoCount TextView \"2\"", run.Show());
            Key(run, "6000022-1", "30", "32");
            run.Device.Wait(7000);
            // After the first end the log stays at status 1 and the docket at 5. The second end's
            // ticket, 6000022-2, is then the only to-go entry.
            Assert.Equal((1, 5), (run.Store.Logs.First(l => l.ID == 1022).StatusID.Value, run.Store.GetDocket(102).StatusID));
            Assert.Contains("ScaledCount TextView \"3\"", run.Show());
            Assert.Contains("ToGoCount TextView \"1\"", run.Show());
            run.Device.Tap("ToGoCount");
            Assert.Equal(new[] { "6000022-2" }, run.Rows("barcodelist"));
            run.Device.Back();
            Key(run, "6000022-2", "28", "30");
            run.Device.Wait(7000);
            // With both ends in, the log reaches status 2 and the docket 6, and the counters read
            // 4 scaled and 0 to go.
            Assert.Equal((2, 6), (run.Store.Logs.First(l => l.ID == 1022).StatusID.Value, run.Store.GetDocket(102).StatusID));
            Assert.Contains("ScaledCount TextView \"4\"", run.Show());
            Assert.Contains("ToGoCount TextView \"0\"", run.Show());
        }

        [Fact]
        public void EachRefusalOfTheScaleScreenShowsItsMessage()
        {
            using var run = Scaling("6000011");
            // Msg reads the lblMsg line from its opening quote to the end of the line, which is
            // why the assertions start with a quote character.
            string Msg() => run.Show().Split("lblMsg TextView ")[1].Split('\n')[0];
            // 6000031 is refused with a message naming docket D6101 and the ticket.
            Key(run, "6000031");
            Assert.StartsWith("\"#D6101-6000031 ticket not valid", Msg());
            // After 201 is refused as an SED, 31 is refused too. Then 30 and 32 complete 6000012,
            // and scanning it again reports it as already scaled.
            Key(run, "6000012", "201");
            Assert.Contains("201 is invalid SED", Msg());
            Key(run, "31");
            Assert.Contains("31 is invalid SED", Msg());
            Key(run, "30", "32");
            Key(run, "6000012");
            Assert.StartsWith("\"#6000012-Has been scaled", Msg());

            // The office completes the docket meanwhile: the server refuses the next log (102005).
            run.Store.GetDocket(101).StatusID = 6;
            // Changing the docket in the Store skips the app, so the refusal only shows after the
            // upload timer sends 6000013, and that log keeps status 1.
            Key(run, "6000013", "30", "34");
            run.Device.Wait(7000);
            Assert.StartsWith("\"Stack not ready", Msg());
            Assert.Equal(1, run.Store.Logs.First(l => l.Barcode == "6000013").StatusID);
        }

        [Fact]
        public void TheScaledAndToGoCountsListTheirBarcodes()
        {
            using var run = Scaling("6000011");
            Key(run, "6000011", "30", "32");
            // Tapping a counter opens the list for that set. After one log, scaled lists 6000011,
            // and to go lists the other three in this order with a count line of 3.
            run.Device.Tap("ScaledCount");
            Assert.Equal("Scale_ScaleListActivity", run.Screen);
            Assert.Equal(new[] { "6000011" }, run.Rows("barcodelist"));
            Assert.Contains("dockenumber TextView \"D6101\"", run.Show());
            run.Device.Back();
            run.Device.Tap("ToGoCount");
            Assert.Equal(new[] { "6000012", "6000013", "NN1014" }, run.Rows("barcodelist"));
            Assert.Contains("txtlogcount TextView \"To go :3\"", run.Show());
        }

        [Fact]
        public void AddingTicketsToTheDocketBeingScaledAllocatesThem()
        {
            using var run = Scaling("6000011");
            // Button#1 and then row 0 of the next list reach the add-ticket screen.
            run.Device.Tap("Button#1");
            run.Device.Tap("listpanel", 0);
            Assert.Equal("Scale_AddticketActivity", run.Screen);
            // 6000031 is already allocated, so saving is refused with Ticket in use.
            Key(run, "6000031");
            run.Device.Tap("btnSave");
            Assert.Equal(new[] { "Ticket in use, contact LMS." }, run.Device.Toasts);

            run.Device.Back();
            run.Device.Tap("listpanel", 0);
            // Scanning the same ticket twice toasts once. Saving then raises docket 101 to 5 logs
            // and allocates 6000019 to it.
            Key(run, "6000019", "6000019");
            Assert.Equal(new[] { "6000019 already scanned" }, run.Device.Toasts);
            run.Device.Tap("btnSave");
            Assert.Equal(new[] { "Docket edited" }, run.Device.Toasts);
            Assert.Equal(5, run.Store.GetDocket(101).LogCount);
            Assert.Equal(101, run.Store.GetLog("6000019").DocketID);
            run.Device.Back();
            // Back on the scale screen, the next timer tick reloads the logs, so the total reads 5
            // only after the wait.
            run.Device.Wait(1500);
            Assert.Contains("TotalLogCount TextView \"5\"", run.Show());
        }

        [Fact]
        public void ALengthCheckRecordsTheLengthAndAskedOutsideTheTrims()
        {
            using var run = PreScale();
            // Back from the docket search lands on the scale menu, where row 1 is the length
            // check.
            run.Device.Back();
            run.Device.Tap("listpanel", 1);
            run.Device.Scan("txtscanned", "6000011");
            // Keys 1, 1, . and 5 enter 11.5 on the on-screen keypad. The confirmation text
            // contains 12.05, and the positive button stores 11.5 on docket 101.
            foreach (var key in new[] { "1", "1", ".", "5" }) run.Device.Tap(Key(key));
            run.Device.Tap("btnokd");
            Assert.Contains("12.05", run.Show());
            run.Device.DialogButton("positive");
            Assert.Equal(11.5f, run.Store.GetDocket(101).ActualLength);
            Assert.Equal("Scale_ScaleMenuActivity", run.Screen);

            // A docket whose length check is due opens it from Proceed, and scaling follows.
            run.Device.Tap("listpanel", 0);
            run.Device.Pick("cmbScanMode", "Barcode");
            // Docket 105 has a length check due, so Proceed opens the length check with ticket
            // 6000051 filled in and locked, before scaling.
            run.Device.Scan("txtScan", "6000051");
            run.Device.Tap("proceedBtn");
            Assert.Contains("txtscanned EditText \"6000051\" [disabled]", run.Show());
            foreach (var key in new[] { "8", ".", "1" }) run.Device.Tap(Key(key));
            run.Device.Tap("btnokd");
            Assert.Equal("Scale_ScaleActivity", run.Screen);
            // Entering 8.1 stores the length and marks the forced check done, and the app
            // continues to the scale screen.
            Assert.Equal((8.1f, true), (run.Store.GetDocket(105).ActualLength.Value, run.Store.GetDocket(105).ForceLengthCheckDone.Value));
        }

        /// <summary>
        /// Maps a keypad key to its button id: . is Button#10, 0 is Button#11 and any other digit d
        /// is Button#d, so 5 gives Button#5. Any other text throws from int.Parse.
        /// </summary>
        static string Key(string key) => "Button#" + (key == "." ? 10 : key == "0" ? 11 : int.Parse(key));

        [Fact]
        public void LogLookupShowsTheLogAndItsDocket()
        {
            using var run = new AppRun();
            run.Login("scaler", "scaler2024");
            // Main menu row 5 opens log lookup directly, without going through the scale menu.
            run.Device.Tap("lstmainitem", 5);
            run.Device.Scan("txtScanTicket", "6000021");
            Assert.Contains("textview_open TextView \"Open\"", run.Show());
            Assert.Contains("Scale volume | 0.508", run.Rows("lstlogLookup"));
            Assert.Contains("Status | Scaled", run.Rows("lstlogLookup"));
            Assert.Equal(new[] { "success" }, run.Device.Sounds);
            // btnDocket opens the log's docket, and scanning another ticket there returns to log
            // lookup showing that log.
            run.Device.Tap("btnDocket");
            Assert.Equal("Scale_DocketDetailActivity", run.Screen);
            Assert.Contains("Total logs | 2", run.Rows("lstloginfo"));
            run.Device.Scan("txtScanTicket", "6000011");
            Assert.Equal("Scale_LoglookupActivity", run.Screen);
            Assert.Contains("textview_barcode TextView \"6000011\"", run.Show());
            // The lookup also shows shipping fields: a failed PS status for 1400110, and vessel
            // and lot for 1400115.
            run.Device.Scan("txtScanTicket", "1400110");
            Assert.Contains("PS status | Failed", run.Rows("lstlogLookup"));
            run.Device.Scan("txtScanTicket", "1400115");
            Assert.Contains("Vessel name | Pacific Star", run.Rows("lstlogLookup"));
            Assert.Contains("Lot | L901", run.Rows("lstlogLookup"));

            // An unknown ticket gives a no data found toast and the error sound instead of
            // success.
            run.Device.Scan("txtScanTicket", "6999999");
            Assert.Equal(new[] { "6999999 no data found" }, run.Device.Toasts);
            Assert.Equal(new[] { "error" }, run.Device.Sounds);
        }
    }
}
