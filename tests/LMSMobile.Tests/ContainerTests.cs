/*
 * Drives the container screens end to end through AppRun. Each test logs in, opens one item of the
 * container menu and works the emulated Device by typing, picking, scanning, tapping and taking
 * photos. It then checks what the screen shows and what the server's Store now holds. Several
 * tests leave a screen and open it again, which proves that saved values are read back from the
 * server and not just left on the page. Figures that change only when the server pushes an update
 * are polled with WaitFor, and some tests edit the Store under its lock to play a second device
 * acting on the same data.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Android.Widget;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>
    /// The container jobs (Container, main menu 4), from the launcher as the yard user at Mount
    /// Maunganui, against the containers, releases and loadout tasks of lmsdata.container.json.
    /// </summary>
    public class ContainerTests
    {
        /// <summary>Logs in as the yard user and opens item n of the container menu (0 Receive … 4 Tasks).</summary>
        static AppRun Open(int item) => AppRun.Menu(3, item);

        /// <summary>
        /// Casts whatever Device.Find returns to TextView, so the cast throws for a view of another
        /// type; buttons and edit boxes can be read this way too.
        /// </summary>
        static string Text(AppRun run, string view) => ((TextView)run.Device.Find(view)).Text;

        /// <summary>Waits, as the user watching the screen, until a server push has changed what it shows.</summary>
        static void WaitFor(AppRun run, Func<bool> shown)
        {
            // Polls up to 50 times with Wait(100) between tries and stops as soon as the condition
            // holds, so a push that arrives early costs only one short wait.
            for (int i = 0; i < 50 && !shown(); i++) run.Device.Wait(100);
            // The condition is checked once more after the loop, so a change that lands during the
            // last wait still passes; on failure the assertion message is the whole screen dump.
            Assert.True(shown(), run.Show());
        }

        /// <summary>
        /// A rejecting inspection opens a reason dialog mid-form, so the reason must be answered
        /// there before the weights and the mixed-load box are filled in.
        /// </summary>
        [Fact]
        public void ReceiveSavesTheContainerWithItsRejectReason()
        {
            using var run = Open(0);
            Assert.Equal("Container_ReceiveContainerActivity", run.Screen);
            // The number is typed in lower case, while the toast and the Store lookup below use
            // upper case, so the screen upper-cases it before saving.
            run.Device.Type("txtcontainernumber", "tclu1000174");
            run.Device.Pick("cmbType", "40ft high cube");
            run.Device.Pick("cmbYard", "North Yard");
            run.Device.Pick("cmbRelease", "REL10500");
            // Picking a rejecting inspection opens a dialog whose only text box is addressed as
            // EditText#1.
            run.Device.Pick("cmbinspection", "Issues rejecting");
            Assert.Contains("-- dialog: Enter reason", run.Show());
            run.Device.Type("EditText#1", "Dented door");
            run.Device.DialogButton("positive");
            run.Device.Type("txttarewt", "2300");
            run.Device.Type("txtgross", "30480");
            run.Device.Check("chkMixed", true);
            // Button#1 is the save button of this screen; the toast below confirms the save.
            run.Device.Tap("Button#1");

            Assert.Equal(new[] { "TCLU1000174 saved successfully" }, run.Device.Toasts);
            // After a successful save the release picker is disabled, although the rest of the
            // form stays on screen.
            Assert.Contains("cmbRelease Spinner [disabled]", run.Show());
            var c = run.Store.Containers.Single(x => x.ContainerNumber == "TCLU1000174");
            // The picks resolve to ids from the data file (yard 1, size code 502, release 500),
            // the weights come back as floats, and the new container has status 6.
            Assert.Equal((1, 502, 500, false, "Dented door", 2300f, 30480f, true, 6),
                (c.YardID, c.SizeCodeID, c.ContainerReleaseID, c.PassedInspection, c.RejectReason, c.TareWeight, c.MaxGrossWeight, c.MixedLoads, c.StatusID));

            // Back to the menu and into item 1, the edit screen, to show that the type saved for
            // the new container is read back from the server.
            run.Device.Back();
            run.Device.Tap("lstmenuitem", 1);
            run.Device.Pick("cmbcontainer", "TCLU1000174");
            Assert.Contains("cmbcntnrtype Spinner = \"40ft high cube\"", run.Show());
        }

        /// <summary>
        /// Each Expect call retypes all three fields, so no value carries over between attempts,
        /// and the attempts are ordered so that each one passes the earlier checks and fails a
        /// later one.
        /// </summary>
        [Fact]
        public void ReceiveRefusesEachFieldLeftOutOrOutOfRange()
        {
            using var run = Open(0);
            // The count taken here lets the last assertion prove that none of the refused attempts
            // added a container.
            int before = run.Store.Containers.Count;
            void Expect(string number, string tare, string gross, string toast)
            {
                run.Device.Type("txtcontainernumber", number);
                run.Device.Type("txttarewt", tare);
                run.Device.Type("txtgross", gross);
                run.Device.Tap("Button#1");
                // Every refused attempt must give exactly one toast and exactly one error sound.
                Assert.Equal(new[] { toast }, run.Device.Toasts);
                Assert.Equal(new[] { "error" }, run.Device.Sounds);
            }
            Expect("", "2200", "30000", "Invalid Container");
            // This number is refused with the same message as an empty one, while ...174 passes
            // the number check and reaches the yard check.
            Expect("TCLU1000175", "2200", "30000", "Invalid Container");
            // With no yard picked yet, the yard is the first check to fail.
            Expect("TCLU1000174", "2200", "30000", "Select yard");
            run.Device.Pick("cmbYard", "North Yard");
            // A tare of 30000 above a gross of 2200 is refused as a tare weight issue, not as an
            // invalid weight.
            Expect("TCLU1000174", "30000", "2200", "Tare weight issue");
            // With both weights empty the gross message appears, so gross is checked before tare.
            Expect("TCLU1000174", "", "", "Gross weight invalid");
            // A gross of 100000 is refused as invalid even though the tare is valid and below it.
            Expect("TCLU1000174", "2200", "100000", "Gross weight invalid");
            Expect("TCLU1000174", "", "30000", "Tare weight invalid");
            // Every field is valid here, but ...106 already exists in the data, so it is refused
            // as already arrived.
            Expect("TCLU1000106", "2200", "30000", "Already arrived");

            // Cancelling the reject reason puts the inspection back to OK.
            run.Device.Pick("cmbinspection", "Issues rejecting");
            // The negative button cancels the reason dialog.
            run.Device.DialogButton("negative");
            Assert.Contains("cmbinspection Spinner = \"-OK-\"", run.Show());
            // After all the refusals and the cancelled reject, the Store still holds the same
            // number of containers.
            Assert.Equal(before, run.Store.Containers.Count);
        }

        /// <summary>
        /// Edits the existing container ...106, which is id 500 in the Store, and then reopens it
        /// to check that every changed field is shown from the saved record.
        /// </summary>
        [Fact]
        public void EditChangesTheContainerAndTheNextPickShowsIt()
        {
            using var run = Open(1);
            run.Device.Pick("cmbcontainer", "TCLU1000106");
            run.Device.Pick("cmbcntnrtype", "40ft general purpose");
            run.Device.Pick("cmbyard", "South Yard");
            run.Device.Pick("cmbcntnrreleasetype", "REL10500");
            // Reject opens the same reason dialog as on the receive screen, with its text box
            // again at EditText#1.
            run.Device.Pick("cmbinspection", "Reject");
            run.Device.Type("EditText#1", "Bent corner post");
            run.Device.DialogButton("positive");
            run.Device.Type("txttarewt", "2250");
            run.Device.Type("txtgross", "30100");
            run.Device.Check("chkmixedload", true);
            run.Device.Tap("Button#1");

            Assert.Equal(new[] { "TCLU1000106 edited" }, run.Device.Toasts);
            // Container 500 is the one the toast names, TCLU1000106.
            var c = run.Store.GetContainer(500);
            Assert.Equal((2, 501, 500, false, "Bent corner post", 2250f, 30100f, true),
                (c.YardID, c.SizeCodeID, c.ContainerReleaseID, c.PassedInspection, c.RejectReason, c.TareWeight, c.MaxGrossWeight, c.MixedLoads));

            run.Device.Back();
            run.Device.Tap("lstmenuitem", 1);
            run.Device.Pick("cmbcontainer", "TCLU1000106");
            var screen = run.Show();
            Assert.Contains("cmbcntnrtype Spinner = \"40ft general purpose\"", screen);
            Assert.Contains("cmbyard Spinner = \"South Yard\"", screen);
            // The release comes back disabled, as on the receive screen after a save, but it keeps
            // the release that was picked.
            Assert.Contains("cmbcntnrreleasetype Spinner [disabled] = \"REL10500\"", screen);
            Assert.Contains("txtgross EditText \"30100\"", screen);
            Assert.Contains("chkmixedload CheckBox \"Mixed load\" [on]", screen);
        }

        /// <summary>
        /// One inspect screen handles three containers in turn: a fail that needs a reason, a pass
        /// of a container that had a stored reason, and a pass of a container that had already
        /// passed.
        /// </summary>
        [Fact]
        public void InspectPassesOrFailsWithAReasonAndSendsNothingUnchanged()
        {
            using var run = Open(2);
            run.Device.Pick("cmbContainer", "TCLU1000106");
            run.Device.Tap("btnFail");
            // Button#3 submits; this first try is refused because a fail needs a reason and none
            // has been typed yet.
            run.Device.Tap("Button#3");
            Assert.Equal(new[] { "Fail reason" }, run.Device.Toasts);
            run.Device.Type("txtreason", "Hole in roof");
            run.Device.Tap("Button#3");
            Assert.Equal(new[] { "Inspection container Completed" }, run.Device.Toasts);
            // The fail is stored with the typed reason and status 6.
            Assert.Equal((false, "Hole in roof", 6), (run.Store.GetContainer(500).PassedInspection, run.Store.GetContainer(500).RejectReason, run.Store.GetContainer(500).StatusID));

            run.Device.Pick("cmbContainer", "TCLU1000127");
            // ...127 already has a stored reason, and the screen loads it into the reason box when
            // the container is picked.
            Assert.Contains("txtreason EditText \"Damaged floor\"", run.Show());
            run.Device.Tap("btnPass");
            run.Device.Tap("Button#3");
            Assert.Equal(new[] { "Inspection container Completed" }, run.Device.Toasts);
            // Passing container 502 gives status 3.
            Assert.Equal((true, 3), (run.Store.GetContainer(502).PassedInspection, run.Store.GetContainer(502).StatusID));

            run.Device.Pick("cmbContainer", "TCLU1000111");
            run.Device.Tap("btnPass");
            run.Device.Tap("Button#3");
            // No toast appears because ...111 had already passed, so a submit that changes nothing
            // sends nothing.
            Assert.Empty(run.Device.Toasts);
            Assert.True(run.Store.GetContainer(501).PassedInspection);
        }

        /// <summary>
        /// A first seal number is refused with the server's issue message; a second one, typed in
        /// lower case, is accepted, upper-cased and locks the container with status 5.
        /// </summary>
        [Fact]
        public void SealShowsTheContainerInfoAndLocksIt()
        {
            using var run = Open(3);
            run.Device.Pick("cmbContainer", "TCLU1000148");
            // Each info row is a label and a value separated by " | "; the cargo weight of 27800
            // is the net weight 30000 minus the VGM 2200.
            Assert.Equal(new[] { "Net weight: | 30000", "VGM: | 2200", "Cargo weight: | 27800", "Weighing: | 1.6", "Container status: | Loaded" }, run.Rows("lstcontainerinfo"));
            run.Device.Type("txtsealnumber", "SL10503");
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "Issue 103909" }, run.Device.Toasts);

            run.Device.Type("txtsealnumber", "sl10504");
            run.Device.Tap("Button#1");
            Assert.Equal(new[] { "Locked" }, run.Device.Toasts);
            var c = run.Store.GetContainer(504);
            Assert.Equal(("SL10504", 5), (c.SealNumber, c.StatusID));

            // Reopening the screen shows the lock and the seal as they were read back from the
            // server.
            run.Device.Back();
            run.Device.Tap("lstmenuitem", 3);
            run.Device.Pick("cmbContainer", "TCLU1000148");
            Assert.Equal("Container status: | Locked", run.Rows("lstcontainerinfo").Last());
            Assert.Equal("SL10504", Text(run, "txtsealnumber"));
        }

        /// <summary>
        /// Tests loading from the task list: logs are scanned in and out, a face is photographed,
        /// and the container's list of logs is opened.
        /// </summary>
        [Fact]
        public void LoadByScanningLoadsAndUnloadsLogsPhotographsTheFaceAndListsTheLogs()
        {
            using var run = Open(4);
            // The rows are task 501 (by weight) and task 500 (scan); row 1 opens task 500's scan
            // screen, while the by-weight test taps row 0.
            Assert.Equal(new[] { "501  C/L - J10501 TFP by weight", "500  C/L - J10500 TFP to Qingdao" }, run.Rows("lstLoadingWork"));
            run.Device.Tap("lstLoadingWork", 1);
            Assert.Equal("Container_LoadContainerActivity", run.Screen);
            run.Device.Pick("cmbContainer", "TCLU1000148");
            run.Device.Pick("cmbFace", "1");
            // Face 1 already holds 2 logs in the data, with volume 1.6 and a single spec, so the
            // label shows Single.
            Assert.Equal(("Single", "2", "1.6", "2"), (Text(run, "lblMixed"), Text(run, "lblPieces"), Text(run, "lblVolume"), Text(run, "lblfacePieces")));
            // Face 1 has no count of its own, so the count box offers the number of its logs.
            Assert.Equal("2", Text(run, "txtLogCount"));

            run.Device.Scan("etxtscaninput", "1000101");
            Assert.Equal("Added: 1000101", Text(run, "lblMsg"));
            // The piece count changes only when the server's push arrives, so it is polled here
            // and not read at once.
            WaitFor(run, () => Text(run, "lblPieces") == "3");
            Assert.Equal(("3", "Log spec: Radiata A 12.1 UT"), (Text(run, "lblfacePieces"), Text(run, "lblLogspec")));
            run.Device.Scan("etxtscaninput", "1000107");
            WaitFor(run, () => Text(run, "lblPieces") == "4");
            // After the scan, log 1000107 has status 3, container 504 (TCLU1000148) and face 1.
            Assert.Equal((3, 504, 1), (run.Store.GetLog("1000107").StatusID, run.Store.GetLog("1000107").ContainerID, run.Store.GetLog("1000107").Facenumber));

            run.Device.Tap("btnimage");
            run.Device.Camera(run.Jpeg());
            // The photo reaches the button only after the screen has handled the camera result, so
            // the screen is polled for the 64x48 image.
            WaitFor(run, () => run.Show().Contains("btnimage ImageButton image 64x48"));
            // The photo is stored on the face record for container 504, face 1.
            Assert.NotEmpty(run.Store.ContainerFaces.Single(f => f.ContainerID == 504 && f.FaceNumber == 1).Photo);

            run.Device.Tap("lblPieces");
            Assert.Equal("Container_LogsActivity", run.Screen);
            // The list order is not part of the check, so the rows are sorted; 1000109 and 1000110
            // were the face's two logs before the scans.
            Assert.Equal(new[] { "1000101", "1000107", "1000109", "1000110" }, run.Rows("lstinspection").OrderBy(b => b));
            run.Device.Back();

            // In adjust mode, scanning a log that is already loaded removes it from the container.
            run.Device.Pick("cmbmode", "Adjust container");
            run.Device.Pick("cmbContainer", "TCLU1000148");
            run.Device.Scan("etxtscaninput", "1000101");
            Assert.Equal("1000101 removed from container", Text(run, "lblMsg"));
            WaitFor(run, () => Text(run, "lblPieces") == "3");
            // The removed log goes back to status 2 with no container.
            Assert.Equal((2, null), (run.Store.GetLog("1000101").StatusID, run.Store.GetLog("1000101").ContainerID));

            // A log on face 2 of a container whose face 1 holds only a photo is taken out of face 2.
            run.Device.Pick("cmbmode", "Scan container");
            run.Device.Pick("cmbContainer", "TCLU1000153");
            run.Device.Pick("cmbFace", "1");
            run.Device.Tap("btnimage");
            run.Device.Camera(run.Jpeg());
            // Face 2 is picked after the photo is taken, so the scanned log lands on face 2, while
            // face 1 has a face record but no logs.
            run.Device.Pick("cmbFace", "2");
            run.Device.Scan("etxtscaninput", "1000102");
            WaitFor(run, () => Text(run, "lblPieces") == "1");
            run.Device.Pick("cmbmode", "Adjust container");
            run.Device.Pick("cmbContainer", "TCLU1000153");
            // Removal has to find the log on face 2 even though face 1 of this container already
            // has a record.
            run.Device.Scan("etxtscaninput", "1000102");
            Assert.Equal("1000102 removed from container", Text(run, "lblMsg"));
        }

        /// <summary>
        /// Each refusal shows its message in lblMsg and plays the error sound; at the end,
        /// container 504 still holds only its two starting logs.
        /// </summary>
        [Fact]
        public void LoadByScanningRefusesLogsTheContainerCannotTake()
        {
            using var run = Open(4);
            run.Device.Tap("lstLoadingWork", 1);
            run.Device.Pick("cmbContainer", "TCLU1000148");
            void Expect(string barcode, string message)
            {
                run.Device.Scan("etxtscaninput", barcode);
                Assert.Equal(message, Text(run, "lblMsg"));
                Assert.Contains("sound: error", run.Show());
            }
            // A container is picked but no face yet, and the scan is still refused with the
            // message to select a container.
            Expect("1000101", "Select container first");
            run.Device.Pick("cmbFace", "1");
            // 1000108 is not queued for this task.
            Expect("1000108", "1000108 log not in queue to load");
            // The server finds 1000107 by its end tag, but the screen loads only by the log's own barcode.
            lock (run.Store) run.Store.GetLog("1000107").BarcodeEnd2 = "1000107E";
            Expect("1000107E", "1000107E log not in queue to load");
            // On face 1, which holds one spec, a log of another spec is refused because the
            // container is not mixed.
            Expect("1000105", "Log: 1000105 container not mixed logs");
            Expect("1000111", "Log: 1000111\r\nDuplicate log: loaded in another container");
            Expect("1000112", "Log: 1000112\r\nFirst saw class");
            run.Device.Pick("cmbFace", "2");
            // On face 2 the refusal goes the other way and names the mixed logs.
            Expect("1000106", "Log: 1000106 container has mixed logs");
            // None of the refused scans added a log, so the container still has its two.
            Assert.Equal(2, run.Store.ContainerLogs(504).Count());
        }

        /// <summary>
        /// A second client posts a load straight to the server API, and the open screen must update
        /// from the hub push without any action on the device.
        /// </summary>
        [Fact]
        public void LogsLoadedFromAnotherDeviceMoveTheFiguresThroughTheHub()
        {
            using var run = Open(4);
            run.Device.Tap("lstLoadingWork", 1);
            run.Device.Pick("cmbContainer", "TCLU1000148");
            run.Device.Pick("cmbFace", "1");
            Assert.Equal("2", Text(run, "lblPieces"));

            // The other device loads log 1000103 into the same face of the same task.
            using var http = new HttpClient { BaseAddress = new Uri(run.Server.Urls.First() + "/api/") };
            // The body reuses the app's current session id, so the server takes the post as coming
            // from the same user; log 5002 goes into container 504, face 1, with status 3.
            var body = $"{{\"SessionID\":\"{MainActivity.CurrentUser.SessionID}\",\"LocationID\":5,\"logs\":[{{\"LogID\":5002,\"Barcode\":\"1000103\",\"ContainerID\":504,\"Facenumber\":1,\"StatusID\":3}}]}}";
            // Reading .Result blocks the test until the post has completed.
            var answer = http.PostAsync("container/DispatchLogstoContainerWorkerNew", new StringContent(body, Encoding.UTF8, "application/json")).Result;
            Assert.True(answer.IsSuccessStatusCode);

            WaitFor(run, () => Text(run, "lblPieces") == "3");
            // The volume rises from 1.6 to 2.5, so log 1000103 adds 0.9, on the face as well as on
            // the container.
            Assert.Equal(("3", "2.5", "2.5"), (Text(run, "lblfacePieces"), Text(run, "lblVolume"), Text(run, "lblfaceVolume")));
        }

        /// <summary>
        /// Loading by weight creates a face's logs from a spec and a count, with no scanning, and
        /// then takes the face photo.
        /// </summary>
        [Fact]
        public void LoadByWeightProcessesAFaceAndTakesItsPhoto()
        {
            using var run = Open(4);
            // Giving container 505 order 501 puts it in the by-weight task; like every direct
            // Store edit in these tests, it is made under the Store's lock.
            lock (run.Store) run.Store.GetContainer(505).OrderID = 501;
            // Row 0 is task 501, the by-weight task, which opens a different screen from the scan
            // task.
            run.Device.Tap("lstLoadingWork", 0);
            Assert.Equal("Container_LoadContainerByWeightActivity", run.Screen);
            run.Device.Pick("Cnt_Cmb_Cntnr_IntransitLoc", "TCLU1000169");
            run.Device.Pick("Cnt_Cmb_Face", "1");
            Assert.Equal("Not mixed", Text(run, "Cnt_Lbl_Mixed"));
            run.Device.Pick("Cnt_Cmb_LogSpec", "Radiata A 12.1 UT");
            run.Device.Type("Cnt_Txt_LogCount", "5");
            // Processing the face creates as many logs as the count box holds, here 5.
            run.Device.Tap("Cnt_Btn_ProcessFace");
            Assert.Equal(new[] { "Success" }, run.Device.Toasts);
            WaitFor(run, () => Text(run, "Cnt_Lbl_Pieces") == "5");
            // Five logs give a weight of 4.5, that is 0.9 each, shown the same way for the
            // container and for the face.
            Assert.Equal(("4.5", "5", "4.5"), (Text(run, "Cnt_Lbl_Weight"), Text(run, "Cnt_Lbl_FacePieces"), Text(run, "Cnt_Lbl_FaceWeight")));
            // All five logs are on face 1 of container 506 with spec 1.
            Assert.Equal(5, run.Store.ContainerLogs(506).Count(l => l.Facenumber == 1 && l.LogSpecificationID == 1));

            run.Device.Tap("Cnt_Btn_limg");
            run.Device.Camera(run.Jpeg());
            // The face photo is saved at once, with its own toast.
            Assert.Equal(new[] { "Face lift Success" }, run.Device.Toasts);
            Assert.Contains("Cnt_Btn_limg ImageButton image 64x48", run.Show());

            // An empty container shows no weight or pieces of the one before.
            run.Device.Pick("Cnt_Cmb_Cntnr_IntransitLoc", "TCLU1000153");
            // Switching to an empty container resets weight and pieces to 0, so figures from the
            // previous container are not left on screen.
            Assert.Equal(("0", "0"), (Text(run, "Cnt_Lbl_Weight"), Text(run, "Cnt_Lbl_Pieces")));
        }
    }
}
