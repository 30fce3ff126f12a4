/*
 * Drives the yard quality screens through AppRun and checks both the screen and the Store: check
 * scale and QC check scale readings, QC conditions, reject and unreject, regrade with a move,
 * docket check of a row, and scaling audit. Screens are reached by menu index, with the Quality
 * menu nested as item 3 of the yard menu. Text here reads a view from the run.Show() dump, so it
 * works for any view type, and two tests use the HTTP API as a second phone or session. Tests that
 * rely on a timer or a push wait on the screen before they assert.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>
    /// The yard's quality and checking jobs (check scale, QC, reject, regrade, docket check, scaling
    /// audit), from the launcher as the yard user at Mount Maunganui, on the logs of lmsdata.quality.json.
    /// </summary>
    public class QualityTests
    {
        /// <summary>Logs in as the yard user and opens item n of the Package (yard) menu.</summary>
        static AppRun Yard(int item) => AppRun.Menu(2, item);

        /// <summary>Opens item n of the Quality menu.</summary>
        static AppRun Quality(int item)
        {
            // The Quality menu is item 3 of the yard menu, so its items are one tap deeper.
            var run = Yard(3);
            run.Device.Tap("lstmenuitem", item);
            return run;
        }

        /// <summary>The text a view shows ("" when it shows none).</summary>
        static string Text(AppRun run, string view)
        {
            // Matches the view name followed by a space, so txtScan does not match a txtScanTicket
            // line; a view that is missing from the dump fails the test with its name.
            var line = run.Show().Split('\n').FirstOrDefault(l => l.StartsWith(view + " ")) ?? throw new Xunit.Sdk.XunitException(view + " is not shown");
            // The text is whatever lies between the first and the last quote on the line, so
            // quotes inside the text are kept; switch_t1 Switch "JAS" [off] gives JAS.
            int from = line.IndexOf('"'), to = line.LastIndexOf('"');
            // A line with no quoted part, or with only one quote, gives "".
            return from < 0 || to <= from ? "" : line.Substring(from + 1, to - from - 1);
        }

        static void ScanAll(AppRun run, string view, params string[] codes)
        {
            // Scans the codes in the order given; tickets and readings go into the same box, so
            // the order matters.
            foreach (var code in codes) run.Device.Scan(view, code);
        }

        [Fact]
        public void CheckScaleSendsTheReadingsOnItsTimer()
        {
            // Check scale sends its readings on a timer, so rows and Store records appear only
            // after the wait further down.
            using var run = Yard(2);
            Assert.Equal("Yard_CheckScaleActivity", run.Screen);
            // The dialog shown on opening is accepted before any scanning.
            run.Device.DialogButton("positive");
            // The condition changed before the pair is done: only the last one chosen is kept.
            run.Device.Pick("cmbCondition", "SPL");
            run.Device.Pick("cmbCondition", "BRK");
            run.Device.Scan("txtScanTicket", "9000101");
            // The reading 17 is refused with an error sound, and the pair for 9000101 is still
            // taken from the later readings 30 and 36.
            run.Device.Scan("txtScanTicket", "17");
            Assert.Equal(new[] { "error" }, run.Device.Sounds);
            // 30 and 36 complete the pair for 9000101; 9999999 is an unknown ticket, and its
            // readings 30 and 30 are shown against it but never stored.
            ScanAll(run, "txtScanTicket", "30", "36", "9999999", "30", "30");
            // Wait(7000) lets the screen's timer run and send what is buffered.
            run.Device.Wait(7000);

            var rows = run.Rows("lstscans");
            // The newest scan is listed first.
            Assert.Equal(2, rows.Length);
            Assert.StartsWith("9999999 ", rows[0]);
            Assert.EndsWith("| Unknown", rows[0]);
            Assert.StartsWith("9000101 ", rows[1]);
            Assert.EndsWith("| Saved | recheck", rows[1]);
            // Both tickets count toward the session total, including the unknown one.
            Assert.Equal("Checkscaled this session = 2", Text(run, "txtTotalScan"));
            var check = Assert.Single(run.Store.LogCheckScales);
            // One record is saved for log 4001, with the condition picked last and QCCheckScale
            // false.
            Assert.Equal((4001, "BRK", false), (check.LogID, check.CheckCondition, check.QCCheckScale));
            // Readings are divided by 100 on save: 30 becomes 0.30 and 36 becomes 0.36.
            Assert.Equal((0.30f, 0.36f), (check.SED1, check.SED2));
        }

        [Fact]
        public void QcWholeLogAddsAndRemovesConditionsAndOpensTheLengthCheck()
        {
            using var run = Quality(0);
            run.Device.Scan("txt_scan", "9000101");
            // The log starts with one condition, Knot, and its info rows are label | value pairs.
            Assert.Equal(new[] { "Barcode: | 9000101", "Condition count: | 1", "Log spec: | Radiata:A:UT:12", "Grinded ESED: | 30" }, run.Rows("lstLoginfo"));
            Assert.Equal(new[] { "Knot" }, run.Rows("lstappliedcondition"));

            // Picking a condition that is not yet applied adds it and raises the condition count.
            run.Device.Pick("cmbCondition", "Sweep");
            Assert.Equal(new[] { "Knot", "Sweep" }, run.Rows("lstappliedcondition"));
            Assert.Equal("Condition count: | 2", run.Rows("lstLoginfo")[1]);
            // Picking a condition that is already applied asks before removing it.
            run.Device.Pick("cmbCondition", "Knot");
            Assert.Contains("Remove QC condition Knot", run.Show());
            run.Device.DialogButton("positive");
            Assert.Equal(new[] { "Sweep" }, run.Rows("lstappliedcondition"));
            // QC record 401 keeps only condition id 403, the one left after Knot was removed.
            Assert.Equal(new[] { 403 }, run.Store.QCLogs.Single(q => q.ID == 401).ConditionIds);

            // The length check opens with the scanned barcode carried over.
            run.Device.Tap("btnLegthCheck");
            Assert.Equal("Scale_LengthCheckActivity", run.Screen);
            Assert.Contains("txtscanned EditText \"9000101\"", run.Show());
        }

        [Fact]
        public void QcLogShowsTheConditionsOnALog()
        {
            // This screen only shows a log's conditions and offers nothing to change.
            using var run = Quality(1);
            run.Device.Scan("txt_scan", "9000101");
            Assert.Equal("Condition Count: | 1", run.Rows("lstLoginfo")[1]);
            Assert.Equal(new[] { "Knot" }, run.Rows("lstappliedcondition"));
            run.Device.Scan("txt_scan", "9999999");
            // An unknown ticket raises a toast, and the condition list from the previous log
            // disappears from the screen.
            Assert.Equal(new[] { "9999999 Invalid Ticket!" }, run.Device.Toasts);
            Assert.DoesNotContain("lstappliedcondition", run.Show());
        }

        /// <summary>
        /// Unlike the check scale screen, QC check scale saves each pair as soon as its second
        /// reading is scanned, with no timer.
        /// </summary>
        [Fact]
        public void QcCheckScaleSavesEachPairAtOnce()
        {
            using var run = Quality(2);
            run.Device.Scan("txtScanTicket", "9000102");
            Assert.Equal("9000102", Text(run, "lblscanval"));
            run.Device.Scan("txtScanTicket", "30");
            // The switch is set between the two readings; the record saved below has condition "Y"
            // and QCCheckScale true.
            run.Device.Check("switch_t1", true);
            run.Device.Scan("txtScanTicket", "34");
            Assert.StartsWith("QC saved successfully:9000102", run.Device.Toasts.Single());
            // After the save, the ticket and both SED labels are cleared and the switch is turned
            // off, ready for the next log.
            Assert.Equal(("", "", ""), (Text(run, "lblscanval"), Text(run, "lblValMinSED"), Text(run, "lblValMaxSED")));
            Assert.Contains("switch_t1 Switch \"JAS\" [off]", run.Show());
            var check = Assert.Single(run.Store.LogCheckScales);
            // Readings are divided by 100 here too: 30 becomes 0.30 and 34 becomes 0.34.
            Assert.Equal((4002, "Y", true, 0.30f, 0.34f), (check.LogID, check.CheckCondition, check.QCCheckScale, check.SED1, check.SED2));
        }

        [Fact]
        public void RejectAndUnrejectALog()
        {
            using var run = Yard(4);
            run.Device.Scan("txt_scan", "9000103");
            Assert.Equal("Status: | Received", run.Rows("lstLoginfo")[3]);
            // The reject button is not shown until a reject code has been picked.
            Assert.DoesNotContain("btnRejectUnreject", run.Show());
            run.Device.Pick("cmbrejectcode", "Rot");
            run.Device.Tap("btnRejectUnreject");
            Assert.Equal("Status: | Reject received", run.Rows("lstLoginfo")[3]);
            Assert.Equal("Unreject", Text(run, "btnRejectUnreject"));
            var log = run.Store.Logs.Single(l => l.ID == 4003);
            // Rejecting sets status 4 and reject code 402 for log 4003.
            Assert.Equal((4, 402), (log.StatusID, log.RejectCodeID));

            // The same button now unrejects, and the info row goes back to Received.
            run.Device.Tap("btnRejectUnreject");
            Assert.Equal(new[] { "Saved Unreject" }, run.Device.Toasts);
            Assert.Equal("Status: | Received", run.Rows("lstLoginfo")[3]);
            // Unrejecting puts status 2 back and clears the reject code.
            Assert.Equal((2, (int?)null), (log.StatusID, log.RejectCodeID));
        }

        [Fact]
        public void RejectRefusesLogsItCannotHold()
        {
            using var run = Yard(4);
            void Refused(string barcode, string toast)
            {
                run.Device.Scan("txt_scan", barcode);
                Assert.Equal(new[] { toast }, run.Device.Toasts);
                Assert.Equal(new[] { "error" }, run.Device.Sounds);
                // After a refusal the reject code picker is not shown, so the log cannot be
                // rejected.
                Assert.DoesNotContain("cmbrejectcode", run.Show());
            }
            Refused("9000107", "9000107 correct the SED");
            Refused("9000106", "9000106 merchant process not completed");
            Refused("9000108", "9000108 Set aside received");
            // Back, then item 3 twice, reaches item 3 of the Quality menu, which refuses the same
            // log with its own message.
            run.Device.Back();
            run.Device.Tap("lstmenuitem", 3);
            run.Device.Tap("lstmenuitem", 3);
            Refused("9000107", "Barcode 9000107 cannot hold");
            // No QC record was created for log 4007 by either screen.
            Assert.DoesNotContain(run.Store.QCLogs, q => q.LogID == 4007);
        }

        [Fact]
        public void RegradeChangesTheSpecAndMovesTheLog()
        {
            using var run = Yard(5);
            run.Device.Scan("txt_scan", "9000105");
            run.Device.Pick("cmblogspec", "Radiata KS 6.1 MB");
            // A spec whose SED does not match asks for confirmation; after a second confirmation,
            // a dialog asks for the yard and row to move the log to.
            run.Device.Tap("btnRegrade");
            Assert.Contains("Change log spec with SED mismatch?", run.Show());
            run.Device.DialogButton("positive");
            run.Device.DialogButton("positive");
            // The two pickers in the move dialog are addressed by position, as Spinner#1 and
            // Spinner#2.
            run.Device.Pick("Spinner#1", "North Yard");
            run.Device.Pick("Spinner#2", "Q3");
            run.Device.DialogButton("positive");
            Assert.Equal("Log spec: | Radiata:KS:MB:6", run.Rows("lstLoginfo")[2]);
            var log = run.Store.Logs.Single(l => l.ID == 4005);
            // The log now has spec 3 and row 403, the row picked in the dialog.
            Assert.Equal((3, 403), (log.LogSpecificationID, log.RowID));

            run.Device.Back();
            run.Device.Tap("lstmenuitem", 3);
            run.Device.Tap("lstmenuitem", 4);
            run.Device.Scan("txt_scan", "9000102");
            run.Device.Pick("cmblogspec", "Radiata K 4.1 UT");
            run.Device.Tap("btnRegrade");
            // A spec without an SED mismatch asks only the plain change question.
            Assert.Contains("-- dialog: Change log spec?", run.Show());
            // Answering No keeps the log's spec 2 and row 401.
            run.Device.DialogButton("negative");
            Assert.Equal("Log spec: | Radiata:K:UT:4", run.Rows("lstLoginfo")[2]);
            log = run.Store.Logs.Single(l => l.ID == 4002);
            Assert.Equal((2, 401), (log.LogSpecificationID, log.RowID));
        }

        [Fact]
        public void DocketCheckOfARow()
        {
            using var run = Yard(6);
            // Row Q1 is listed as open with 2 and 0 in its two count columns.
            Assert.Contains("Q1 | Open | 2 | 0", run.Rows("lstRows"));
            // The filter is typed in lower case and still finds Q1.
            run.Device.Type("txtFilter", "q1");
            run.Device.Tap("lstRows", 0);
            run.Device.Scan("txtscan", "9000106");
            // A docket from another row is refused with a prompt, and No keeps the confirm screen
            // open.
            Assert.Contains("Docket does not belong to this row", run.Show());
            run.Device.DialogButton("negative");
            run.Device.Scan("txtscan", "9000101");
            Assert.Equal("Yard_DocketcheckActivity", run.Screen);
            // Missing is expected minus found: 2 − 0 = 2.
            Assert.Equal(("2", "0", "2"), (Text(run, "lblExpected"), Text(run, "lblFound"), Text(run, "lblmissing")));

            run.Device.Scan("txtScan", "9000102");
            // Finding 9000102 gives found 1 and missing 1, with a success sound.
            Assert.Equal(("1", "1"), (Text(run, "lblFound"), Text(run, "lblmissing")));
            Assert.Equal(new[] { "success" }, run.Device.Sounds);
            run.Device.Scan("txtScan", "9999999");
            Assert.Equal(new[] { "error" }, run.Device.Sounds);
            // 9000106 belongs to another row, so scanning it here opens the move prompt.
            run.Device.Scan("txtScan", "9000106");
            // Back on the move prompt: the next scan of the docket asks again.
            run.Device.Back();
            // Going Back on the prompt does not settle it, and scanning the same docket again asks
            // again.
            run.Device.Scan("txtScan", "9000106");
            // A move the server does not confirm (the docket is gone there) is no find, and is asked again.
            var docket = run.Store.GetDocket(404);
            // With the docket gone from the server, confirming the move fails, plays the error
            // sound and leaves found at 1.
            lock (run.Store) run.Store.Dockets.Remove(docket);
            run.Device.DialogButton("positive");
            Assert.Equal(new[] { "error" }, run.Device.Sounds);
            Assert.Equal("1", Text(run, "lblFound"));
            // With the docket restored, the same scan and confirm now succeed.
            lock (run.Store) run.Store.Dockets.Add(docket);
            run.Device.Scan("txtScan", "9000106");
            run.Device.DialogButton("positive");
            // Log 4006 has moved to row 401.
            Assert.Equal(401, run.Store.Logs.Single(l => l.ID == 4006).RowID);

            run.Device.Tap("lblmissing");
            // The missing list shows docket 9402; tapping it lists its logs, and tapping a log
            // opens the log lookup.
            Assert.Equal(new[] { "9402" }, run.Rows("lstloglist"));
            run.Device.Tap("lstloglist", 0);
            Assert.Equal(new[] { "9000103", "9000104" }, run.Rows("lstloglist"));
            run.Device.Tap("lstloglist", 1);
            Assert.Equal("Scale_LoglookupActivity", run.Screen);
            Assert.Equal("9000104", Text(run, "textview_barcode"));
            run.Device.Back();
            run.Device.Back();
            run.Device.Back();
            // The moved docket raises expected as well as found, giving 3, 2 and 1.
            Assert.Equal(("3", "2", "1"), (Text(run, "lblExpected"), Text(run, "lblFound"), Text(run, "lblmissing")));

            // Button#2 finishes the check; the row list shows the new counts, the row's tasks of
            // type 1 are closed, and a check of type 3 is stored for docket 402.
            run.Device.Tap("Button#2");
            Assert.Contains("Q1 | Open | 3 | 1", run.Rows("lstRows"));
            Assert.All(run.Store.Tasks.Where(t => t.TaskTypeID == 1 && t.RowID == 401), t => Assert.NotNull(t.CloseDate));
            Assert.Contains(run.Store.DocketChecks, c => c.DeliveryDocketID == 402 && c.TypeID == 3);
        }

        [Fact]
        public void ADocketCheckTaskFromTheTaskListFollowsAnotherDevice()
        {
            using var run = Yard(0);
            // The task row is found by its text rather than a fixed position, so the test does not
            // depend on the order of the task list.
            run.Device.Tap("lstmenuitem", Array.IndexOf(run.Rows("lstmenuitem"), "300 DC-C7 | X"), "TaskName");
            Assert.Equal("Yard_DocketcheckRowconfimActivity", run.Screen);
            run.Device.Scan("txtscan", "8000112");
            // Scanning the docket log fills in the task and the row.
            Assert.Equal(("300", "C7"), (Text(run, "lblTask"), Text(run, "lblRow")));
            Assert.Equal(("1", "0", "1"), (Text(run, "lblExpected"), Text(run, "lblFound"), Text(run, "lblmissing")));

            // Another phone on the same task finds docket 8300 in the row.
            using var phone = new HttpClient { BaseAddress = new Uri(run.Server.Urls.First() + "/api/") };
            var login = JObject.FromObject(new { username = "scaler", password = "scaler2024" }).ToString();
            // A second session logs in over the API, and its session id is read from the JSON
            // answer.
            var sid = (string)JObject.Parse(phone.GetStringAsync("user/LoginUserMobileEight?jsondatastring=" + HttpUtility.UrlEncode(login)).Result)["SessionID"];
            // The body reports that docket 300 was found in row 307 for task 300, which is this
            // screen's task.
            var found = JsonConvert.SerializeObject(new { sessionId = sid, targetrowid = 307, searchrowid = 307, locationID = 1, taskId = 300, deliverydocketId = 300, logbarcode = "8000112", checkLogspecId = 1, multiplerows = false, scanned = true });
            // The app joins the task's SignalR group once its connection is up; until then a push is lost, so the phone tries again.
            for (int i = 0; i < 20 && Text(run, "lblFound") == "0"; i++)
            {
                // EnsureSuccessStatusCode throws if the server refuses the post, which fails the
                // test.
                phone.PostAsync("docket/AddDocketChecks", new StringContent(found, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                // There are at most 20 tries, each followed by Wait(250) so the push has time to
                // reach the screen.
                run.Device.Wait(250);
            }
            // Found and missing move to 1 and 0 from the push alone.
            Assert.Equal(("1", "0"), (Text(run, "lblFound"), Text(run, "lblmissing")));
        }

        [Fact]
        public void ScalingAuditCountsAndListsTheAuditedLogs()
        {
            using var run = Yard(7);
            // A ticket and its two readings make one audit, and the count rises by one for each
            // completed trio.
            ScanAll(run, "txtScanTicket", "9000101", "30", "32");
            Assert.Equal("1", Text(run, "valscaled"));
            ScanAll(run, "txtScanTicket", "9000102", "30", "34");
            Assert.Equal("2", Text(run, "valscaled"));
            Assert.Equal(new[] { "9000101", "9000102" }, run.Store.LogAudits.Select(a => a.Barcode));
            // Readings are divided by 100 here too, so 34 becomes 0.34.
            Assert.Equal((0.30f, 0.34f), (run.Store.LogAudits[1].SED1, run.Store.LogAudits[1].SED2));

            // Tapping the count opens the list of audited logs.
            run.Device.Tap("infoscaled");
            Assert.Equal("Yard_DocketlistActivity", run.Screen);
            Assert.Equal(new[] { "9000101", "9000102" }, run.Rows("lstloglist"));
        }
    }
}
