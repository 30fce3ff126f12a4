/*
 * Drives the app's yard-task and row screens end to end through a scripted device, then checks
 * both what the screens show and what the server's store holds afterward. Each test gets a fresh
 * AppRun from Open, which logs in and picks an item of the third launcher menu, and disposes it
 * with using. Screens are checked through run.Screen, list contents through run.Rows, single views
 * through the Text helper, and messages through run.Device.Toasts, which the assertions expect to
 * hold only the messages of the latest action. Anything the app queues for its background worker
 * is checked only after waiting Worker milliseconds.
 */
using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>The yard-task and row jobs (Package menu), from the launcher, against LmsServer's yard data.</summary>
    public class YardTests
    {
        /// <summary>Logs in and opens Package → See tasks (item 0) or the Row menu (item 1).</summary>
        static AppRun Open(int yardMenuItem, string user = "scaler", string password = "scaler2024") => AppRun.Menu(2, yardMenuItem, user, password);

        /// <summary>
        /// Dumps the current screen, trims each line and returns the first one that begins with the
        /// view id plus a space. The space keeps "txtScan" from matching "txtScanTicket". When no
        /// line matches it returns an empty string rather than null, so a missing view makes the
        /// Contains checks fail instead of throwing.
        /// </summary>
        static string Text(AppRun run, string view) =>
            run.Show().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(view + " ")) ?? "";

        /// <summary>The time the app's worker needs to send the queued logs (it runs every 7 s).</summary>
        const int Worker = 7000;

        /// <summary>
        /// The list shows the open tasks with the highest id first, so index 0 is 303, 1 is 302, 2
        /// is 301 and 3 is 300.
        /// </summary>
        [Fact]
        public void TheTaskListOpensPullOutAndBackTallyTasksAndClosesATask()
        {
            using var run = Open(0);
            Assert.Equal("Yard_TasksActivity", run.Screen);
            Assert.Equal(new[] { "303 CS-C1 | X", "302 BT-C8 | X", "301 PO-C8 | X", "300 DC-C7 | X" }, run.Rows("lstmenuitem"));

            // Index 2 is task 301, a pull-out task whose target row is C2.
            run.Device.Tap("lstmenuitem", 2, "TaskName");
            Assert.Equal("Yard_PulloutActivity", run.Screen);
            Assert.Contains("\"Pullout 301 yard row:\"", Text(run, "txtPulloutNumber"));
            Assert.Contains("\"Pullout to: C2\"", Text(run, "txtRow"));
            // Gives the screen time to load the task's logs before the scan, which the expected
            // message depends on.
            run.Device.Wait(1500);
            // The target row's logs are known to the screen, so one of them is reported, not moved.
            run.Device.Scan("txtScan", "8000105");
            Assert.Equal("8000105 not found, exists in another row, log scanned", run.Device.Toasts.Single());
            run.Device.Back();

            run.Device.Tap("lstmenuitem", 1, "TaskName");
            Assert.Equal("Yard_BacktallyActivity", run.Screen);
            Assert.Contains("C8-BT", Text(run, "txtname"));
            run.Device.Wait(1500);
            Assert.Contains("\"2\"", Text(run, "txtLogcount"));
            run.Device.Scan("txtScan", "8000999");
            Assert.Equal("8000999 not found", run.Device.Toasts.Single());
            run.Device.Back();

            // Index 3 is task 300, which opens the docket-check row-confirm screen for row C7.
            run.Device.Tap("lstmenuitem", 3, "TaskName");
            Assert.Equal("Yard_DocketcheckRowconfimActivity", run.Screen);
            Assert.Contains("C7", Text(run, "lblconfirmrow"));
            run.Device.Back();

            run.Device.Tap("lstmenuitem", 0, "TaskName");
            Assert.Equal("Yard_TasksActivity", run.Screen);
            // Closing removes the row from the list at once and sets CloseDate in the store.
            run.Device.Tap("lstmenuitem", 0, "btnClose");
            Assert.Equal(new[] { "302 BT-C8 | X", "301 PO-C8 | X", "300 DC-C7 | X" }, run.Rows("lstmenuitem"));
            Assert.NotNull(run.Store.GetTask(303).CloseDate);
            // Leaving and reopening the list reloads it from the server, which shows that the
            // close was kept there and not only on the screen.
            run.Device.Back();
            run.Device.Tap("lstmenuitem", 0);
            Assert.DoesNotContain("303 CS-C1 | X", run.Rows("lstmenuitem"));

            // With the server gone the pull-out task does not load, and a scan is answered, not dropped.
            run.Server.StopAsync().GetAwaiter().GetResult();
            // With 303 gone, index 1 is now task 301.
            run.Device.Tap("lstmenuitem", 1, "TaskName");
            run.Device.Scan("txtScan", "8000110");
            // Only the count is checked, because the wording of the message shown when the server
            // is down is not fixed here.
            Assert.Single(run.Device.Toasts);
        }

        [Fact]
        public void APullOutTaskIsAddedFromACameraScanAndProcessed()
        {
            using var run = Open(0);
            // Button#1 on the task list opens the add-task screen; on that screen Button#1 starts
            // the camera, and Barcode returns its result.
            run.Device.Tap("Button#1");
            Assert.Equal("Yard_AddTaskActivity", run.Screen);
            run.Device.Tap("Button#1");
            run.Device.Barcode("8000101");
            Assert.Equal(new[] { "Ticket: | 8000101", "Yard: | North Yard", "Log spec: | Radiata:A:12/12.1:UT", "Associated row: | C1", "Job: | J1001" }, run.Rows("lstloginfo"));
            run.Device.Pick("cmbtoyard", "South Yard");
            run.Device.Pick("cmbtorow", "C2");
            run.Device.Tap("btnAddTask");
            Assert.Equal("Task 305 created", run.Device.Toasts.Single());
            // Once the task exists, a second tap on the same button opens it on the pull-out
            // screen.
            run.Device.Tap("btnAddTask");

            Assert.Equal("Yard_PulloutActivity", run.Screen);
            Assert.Contains("\"Pullout 305 yard row:\"", Text(run, "txtPulloutNumber"));
            Assert.Contains("\"North Yard C1\"", Text(run, "txtYardRow"));
            var task = run.Store.GetTask(305);
            // Source row 300 is the log's row C1, and target row 301 is the C2 picked above.
            Assert.Equal((2, 300, 301, 1), (task.TaskTypeID, task.RowID, task.TargetRowID, task.TargetLogSpecId));
            Assert.NotNull(task.StartDate);
        }

        [Fact]
        public void AddingAPullOutTaskRefusesWhatCannotBePulledOut()
        {
            using var run = Open(0);
            run.Device.Tap("Button#1");
            // Scans one ticket on the add-task screen and returns the single message it raised, or
            // null if there was none.
            string Scan(string barcode)
            {
                run.Device.Scan("txtScanTicket", barcode);
                return run.Device.Toasts.SingleOrDefault();
            }
            // Each refusal has its own message, checked in turn for an unscaled log, a log in a
            // locked row, a dispatched log and an unknown ticket.
            Assert.Equal("Log not scaled", Scan("8000108"));
            Assert.Equal("Row locked", Scan("8000106"));
            Assert.Equal("Log dispatched", Scan("8000109"));
            Assert.Equal("Log does not exist", Scan("8000999"));

            // No yard chosen: no target row.
            Assert.Null(Scan("8000101"));
            run.Device.Tap("btnAddTask");
            Assert.Equal("No row", run.Device.Toasts.Single());

            Scan("8000101");
            run.Device.Pick("cmbtoyard", "South Yard");
            // A new row the server refuses, then an existing row: the task goes to that row.
            run.Device.Pick("cmbtorow", "Create new row");
            // The store is shared with the running server, so it is changed under its lock.
            // Removing South Yard makes the new-row request fail, and the yard is put back before
            // the next steps need it.
            var southYard = run.Store.Yards.Single(y => y.YardName == "South Yard");
            lock (run.Store) run.Store.Yards.Remove(southYard);
            run.Device.Tap("btnAddTask");
            Assert.Single(run.Device.Toasts);
            lock (run.Store) run.Store.Yards.Add(southYard);
            run.Device.Pick("cmbtorow", "C2");
            run.Device.Tap("btnAddTask");
            Assert.Equal("Task 305 created", run.Device.Toasts.Single());
            Assert.Equal(301, run.Store.GetTask(305).TargetRowID);
            // A second log from the same source row to the same target row C2 is refused with the
            // id of the existing task, 305, instead of creating another task.
            Scan("8000102");
            run.Device.Pick("cmbtoyard", "South Yard");
            run.Device.Pick("cmbtorow", "C2");
            run.Device.Tap("btnAddTask");
            Assert.Equal("Task 305 already created", run.Device.Toasts.Single());
            // With "Create new row" as the target, another task from row 300 is allowed (306), so
            // two open type-2 tasks share that source row.
            Scan("8000103");
            run.Device.Pick("cmbtoyard", "South Yard");
            run.Device.Pick("cmbtorow", "Create new row");
            run.Device.Tap("btnAddTask");
            Assert.Equal("Task 306 created", run.Device.Toasts.Single());
            Assert.Equal(2, run.Store.Tasks.Count(t => t.TaskTypeID == 2 && t.RowID == 300 && t.CloseDate == null));

            // A log of another spec gets the yards of its own spec, so South Yard offers C6 of the linked spec.
            Scan("8000104");
            run.Device.Pick("cmbtoyard", "South Yard");
            run.Device.Pick("cmbtorow", "C6");
            // With the server gone the task cannot be added, and the button stays for a retry.
            run.Server.StopAsync().GetAwaiter().GetResult();
            // There is no assertion: the second tap only checks that the button still responds
            // after the failed add.
            run.Device.Tap("btnAddTask");
            run.Device.Tap("btnAddTask");
        }

        [Fact]
        public void ABackTallyTaskIsAddedForATaggedLogAndForUntaggedLogs()
        {
            using var run = Open(0);
            run.Device.Tap("Button#1");
            run.Device.Pick("cmbtasktype", "Backtally");
            // A log with no vessel cannot be back-tallied.
            run.Device.Scan("txtScanTicket", "8000105");
            Assert.Equal("No vessel", run.Device.Toasts.Single());

            run.Device.Scan("txtScanTicket", "8000102");
            Assert.Contains("To row: | C1-BT", run.Rows("lstloginfo"));
            // The first tap shows the row-name field and the second creates the row. The name
            // typed as "z9" comes back uppercased and followed by the log spec and a suffix.
            run.Device.Tap("btnNewRow");
            run.Device.Type("txtrowname", "z9");
            run.Device.Tap("btnNewRow");
            string row = run.Rows("lstloginfo").Last().Replace("To row: | ", "");
            Assert.StartsWith("Z9-RadiataAUT120-", row);
            run.Device.Tap("btnAddTask");
            Assert.Equal("Task 305 created", run.Device.Toasts.Single());
            run.Device.Tap("btnAddTask");
            Assert.Equal("Yard_BacktallyActivity", run.Screen);
            // The row is stored and shown uppercased, in yard 1.
            Assert.Contains(row.ToUpperInvariant(), Text(run, "txtname"));
            run.Device.Wait(1500);
            Assert.Contains("\"3\"", Text(run, "txtLogcount"));
            Assert.Contains(run.Store.Rows, r => r.RowName == row.ToUpperInvariant() && r.YardID == 1);

            // Logs without a ticket: the base data of a new back-tally row.
            run.Device.Back();
            run.Device.Tap("Button#1");
            run.Device.Pick("cmbtasktype", "Backtally");
            // "NN" stands for logs without a ticket, and scanning it opens the base-data screen
            // instead of looking up a log.
            run.Device.Scan("txtScanTicket", "NN");
            Assert.Equal("Yard_BackTallyBaseDataActivity", run.Screen);
            run.Device.Tap("btnSave");
            Assert.Equal("Select job order", run.Device.Toasts.Single());
            run.Device.Pick("cmbVessel", "Tasman Voyager");
            run.Device.Pick("cmbPrincipal", "Kaingaroa Timberlands");
            run.Device.Pick("cmbOrder", "J8001");
            // Spinners 2 to 6 pick the parts of the log spec, and the dialog's positive button
            // confirms them into the label checked below.
            for (int i = 2; i <= 6; i++) run.Device.Pick("Spinner#" + i, "1");
            run.Device.DialogButton("positive");
            Assert.Contains("\"Radiata A 8.1 UT\"", Text(run, "lbllogspec"));
            run.Device.Pick("cmbYard", "South Yard");
            run.Device.Type("txtRow", "n1");
            run.Device.Tap("btnSave");
            Assert.Equal("Task 306 created", run.Device.Toasts.Single());
            // As on the add-task screen, a second tap after the task is created opens it.
            run.Device.Tap("btnSave");
            Assert.Equal("Yard_BacktallyActivity", run.Screen);
            Assert.Contains("N1-RADIATA A 8.1 UT-BT", Text(run, "txtname"));
            var task = run.Store.GetTask(306);
            // The back-tally task has type 3, no source row, order 300 and spec 4.
            Assert.Equal((3, (int?)null, 300, 4), (task.TaskTypeID, task.RowID, task.OrderID, task.TargetLogSpecId));
            Assert.NotNull(task.StartDate);
            // The screen works the task just made: a scan is moved into its row.
            run.Device.Scan("txtScan", "8000105");
            // The move is sent by the background worker, so the store only shows the new row after
            // Worker milliseconds.
            run.Device.Wait(Worker);
            Assert.Equal(task.TargetRowID, run.Store.Logs.Single(l => l.Barcode == "8000105").RowID);
        }

        [Fact]
        public void PullingOutMovesTheScannedLogsIntoTheTargetRow()
        {
            // This test logs in as a different user from the default one.
            using var run = Open(0, "yarder", "yarder2024");
            run.Device.Tap("lstmenuitem", 2, "TaskName");
            Assert.Contains("\"Target volume: 1.024 JAS\"", Text(run, "txtTargetVolume"));
            run.Device.Wait(1500);
            // Two tickets read as one scan are split (ticket length 7).
            run.Device.Scan("txtScan", "80001108000111");
            // The two toasts are sorted before comparing because their order is not fixed.
            Assert.Equal(new[] { "Log scanned: 8000110", "Log scanned: 8000111" }, run.Device.Toasts.OrderBy(t => t));
            run.Device.Scan("txtScan", "8000104");
            // A log whose spec is not the task's is refused and stays in its row.
            Assert.Equal("8000104 profile not in task task log spec", run.Device.Toasts.Single());
            // Count and JAS update only after the worker has sent the scans: 2 logs with 1.024
            // JAS, the full target volume.
            run.Device.Wait(Worker);
            Assert.Contains("\"2\"", Text(run, "txtCount"));
            Assert.Contains("\"1.024\"", Text(run, "txtJAS"));
            // Button#1 finishes the pull-out and goes back to the task list.
            run.Device.Tap("Button#1");

            Assert.Equal("Yard_TasksActivity", run.Screen);
            Assert.All(run.Store.Logs.Where(l => l.Barcode is "8000110" or "8000111"), l => Assert.Equal(301, l.RowID));
            Assert.Equal(300, run.Store.Logs.Single(l => l.Barcode == "8000104").RowID);
            // A log lookup (main menu Logs) shows the log in its new row.
            run.Device.Back();
            run.Device.Back();
            // Item 5 of the main menu is the log lookup.
            run.Device.Tap("lstmainitem", 5);
            run.Device.Scan("txtScanTicket", "8000111");
            Assert.Contains("Row | C2", run.Rows("lstlogLookup"));
        }

        [Fact]
        public void BackTallyingFlagsAnotherSpecAndKeepsTheTaskOpenWhenLogsAreMissing()
        {
            using var run = Open(0);
            run.Device.Tap("lstmenuitem", 1, "TaskName");
            run.Device.Wait(1500);
            // The task starts with 2 untagged (NN) logs expected.
            Assert.Contains("\"2\"", Text(run, "lblNN"));
            // A log of another spec is listed with its spec and flagged by a beep instead of a
            // message.
            run.Device.Scan("txtScan", "8000104");
            Assert.Equal(new[] { "8000104  Radiata K 4.1 UT" }, run.Rows("lstLogs"));
            Assert.Equal("flag_beeper", run.Device.Sounds.Single());
            // Scanning "NN" counts one untagged log without a message, taking the NN count from 2
            // to 1.
            run.Device.Scan("txtScan", "NN");
            Assert.Empty(run.Device.Toasts);
            run.Device.Wait(Worker);
            Assert.Contains("\"1\"", Text(run, "lblScanned"));
            Assert.Contains("\"1\"", Text(run, "lblNN"));

            // Button#2 asks for verification in a dialog before the results are sent.
            run.Device.Tap("Button#2");
            Assert.Contains("Proceed with verification?", run.Show());
            run.Device.DialogButton("positive");
            Assert.Equal("Yard_TasksActivity", run.Screen);
            var task = run.Store.GetTask(302);
            // Pieces and NNCount are saved, but CloseDate stays null because logs are still
            // missing.
            Assert.Equal((2, 1, (DateTime?)null), (task.Pieces, task.NNCount, task.CloseDate));
            // The log of the other spec is moved into row 306.
            Assert.Equal(306, run.Store.Logs.Single(l => l.Barcode == "8000104").RowID);
            // Exactly one back-tally mail is recorded, naming the row and the moved log.
            var mail = run.Store.BackTallyEmails.Single();
            Assert.Equal(("mtm@lms.example", "C8-BT", "8000104  Radiata K 4.1 UT"), ((string)mail["Toemails"], (string)mail["Rowname"], (string)mail["LogsMoved"]));
        }

        [Fact]
        public void BackTallyPhotosAreAddedReorderedAndDeleted()
        {
            using var run = Open(0);
            run.Device.Tap("lstmenuitem", 1, "TaskName");
            run.Device.Tap("Button#1");
            Assert.Equal("Yard_BacktallyPhotosActivity", run.Screen);
            // The task's row starts with two photos.
            Assert.Equal(2, run.Rows("rowImgs").Length);

            // Writes a plain 400x300 JPEG into the run's data folder so the camera has a real
            // image to return.
            var photo = Path.Combine(run.DataFolder, "row.jpg");
            using (var bitmap = new SKBitmap(400, 300))
            {
                bitmap.Erase(SKColors.SaddleBrown);
                File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            }
            run.Device.Tap("Button#1");
            run.Device.Camera(photo);
            Assert.Equal(3, run.Rows("rowImgs").Length);
            // The new image is the one for item 306 with an id above the existing 301.
            var added = run.Store.RowImages.Single(i => i.ItemID == 306 && i.ID > 301);

            // Deleting entry 0 and dragging entry 1 to position 0 should leave the new photo ahead
            // of 301. Button#2 saves, and the store is checked for active images ordered by
            // PacketNumber.
            run.Device.Tap("rowImgs", 0, "btnDelete");
            run.Device.DialogButton("positive");
            run.Device.Drag("rowImgs", 1, 0);
            run.Device.Tap("Button#2");
            Assert.Equal("Yard_BacktallyActivity", run.Screen);
            var shown = run.Store.RowImages.Where(i => i.ItemID == 306 && i.Active == true).OrderBy(i => i.PacketNumber).Select(i => i.ID);
            Assert.Equal(new int?[] { added.ID, 301 }, shown);

            run.Device.Tap("Button#1");
            // Reopening the photo screen shows two photos, which shows that the delete was kept.
            Assert.Equal(2, run.Rows("rowImgs").Length);
        }

        [Fact]
        public void ARowIsAddedOnceEachFieldIsGivenAndItsNameIsNew()
        {
            using var run = Open(1);
            run.Device.Tap("lstmenuitem", 0);
            Assert.Equal("Row_AddRowActivity", run.Screen);
            // Taps Add and returns its single message.
            string Add()
            {
                run.Device.Tap("Button#1");
                return run.Device.Toasts.Single();
            }
            // The checks run in a fixed order (name, log spec, yard, then unique name), so each
            // field is filled in only after its message has been seen.
            Assert.Equal("Please enter row name", Add());
            run.Device.Type("txtrowname", "C1");
            Assert.Equal("Failed: select a log spec", Add());
            run.Device.Pick("lstprincipals", "Tasman Forest Products");
            run.Device.Pick("Spinner#2", "Radiata");
            run.Device.Pick("Spinner#3", "KS");
            run.Device.Pick("Spinner#4", "1");
            run.Device.Pick("Spinner#5", "MB");
            run.Device.Pick("Spinner#6", "3D");
            run.Device.DialogButton("positive");
            Assert.Contains("\"Radiata KS 6.1 MB\"", Text(run, "lblLogspec"));
            Assert.Equal("Failed: select a yard", Add());
            run.Device.Pick("lstyards", "South Yard");
            // C1 is refused as a duplicate name.
            Assert.Equal("Row name C1 already exists. Choose another name", Add());
            run.Device.Type("txtrowname", "r8");
            // "r8" is accepted and saved as R8 in South Yard (id 2) with spec 3 and location 5,
            // marked open, and the screen returns to the row menu.
            Assert.Equal("Row name r8 success", Add());
            Assert.Equal("Row_RowMenuActivity", run.Screen);
            var row = run.Store.Rows.Single(r => r.RowName == "R8");
            Assert.Equal((2, 3, 5, true), (row.YardID, row.LogSpecificationID, row.LocationID, row.Open));

            run.Device.Tap("lstmenuitem", 1);
            run.Device.Type("txtFilter", "R8");
            Assert.Equal(new[] { "South Yard | R8 | Open" }, run.Rows("lstrow"));
        }

        [Fact]
        public void ARowIsSetAndUnsetEmptyButALockedOneRefuses()
        {
            using var run = Open(1);
            run.Device.Tap("lstmenuitem", 1);
            run.Device.Type("txtFilter", "C5");
            Assert.Equal(new[] { "North Yard | C5 | Empty" }, run.Rows("lstrow"));
            // Tapping a row asks to toggle its Empty flag, here unsetting it on row 304 and then
            // setting it again.
            run.Device.Tap("lstrow", 0);
            Assert.Contains("Unset row empty?", run.Show());
            run.Device.DialogButton("positive");
            Assert.Equal(new[] { "North Yard | C5 | Open" }, run.Rows("lstrow"));
            Assert.False(run.Store.GetRow(304).Empty);
            run.Device.Tap("lstrow", 0);
            run.Device.DialogButton("positive");
            Assert.Equal(new[] { "North Yard | C5 | Empty" }, run.Rows("lstrow"));
            Assert.True(run.Store.GetRow(304).Empty);

            // B3 is refused as already suspended, and its Empty flag stays false.
            run.Device.Type("txtFilter", "B3");
            run.Device.Tap("lstrow", 0);
            run.Device.DialogButton("positive");
            Assert.Equal("Failed: already suspended", run.Device.Toasts.Single());
            Assert.False(run.Store.GetRow(5).Empty);
        }

        [Fact]
        public void ARowIsOpenedAndClosedAndLockedRowsAreNotOffered()
        {
            using var run = Open(1);
            run.Device.Tap("lstmenuitem", 2);
            // The open/close list leaves out the locked rows C3 and B3.
            Assert.DoesNotContain(run.Rows("lstrow"), r => r.Contains("| C3 |") || r.Contains("| B3 |"));
            run.Device.Type("txtFilter", "C4");
            Assert.Equal(new[] { "South Yard | C4 | Closed" }, run.Rows("lstrow"));
            // Confirming toggles Open on row 303 (C4), first opening it and then closing it.
            run.Device.Tap("lstrow", 0);
            run.Device.DialogButton("positive");
            Assert.Equal(new[] { "South Yard | C4 | Open" }, run.Rows("lstrow"));
            Assert.True(run.Store.GetRow(303).Open);
            run.Device.Tap("lstrow", 0);
            Assert.Contains("Close row C4?", run.Show());
            run.Device.DialogButton("positive");
            Assert.Equal(new[] { "South Yard | C4 | Closed" }, run.Rows("lstrow"));
            Assert.False(run.Store.GetRow(303).Open);
        }
    }
}
