/*
 * Drives the inspection screens end to end through an AppRun, whose Device taps, types and reads
 * widgets, then checks both the rendered lists and what the Store kept. Each test builds its own
 * AppRun in a using block, so saved filters and stored row results cannot leak from one test into
 * another. OpenOrders logs in and opens the first main-menu item, and OpenRows goes on from there
 * to the rows of the fourth order. Rows flattens a ListView into one-line strings so a whole list
 * can be compared with a literal array. On the filter screens btnOrders is the confirm button, so
 * one tap leaves a value list and the next applies the filter.
 */
using System.IO;
using System.Linq;
using Android.Widget;
using Phone;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>
    /// The inspection jobs (inspector/inspect2024 at Napier Port), from the launcher through the
    /// Device against LmsServer. Orders 800-803 sort as ALE 13801, ALE 13802, ETE 13803, HBF 13800;
    /// order 13800 has rows 13A-EAST, 13B-WEST, 13C, 13D-NORTH, 13E.
    /// </summary>
    public class InspectionTests
    {
        [Fact]
        public void G1_TheFilterNarrowsTheOrderListAndIsKeptAtTheNextVisit()
        {
            using var run = new AppRun();
            OpenOrders(run);
            // With no filter applied all four orders show, sorted by the first column and then by
            // job number.
            Assert.Equal(new[] { "ALE | 13801 | Kotuku Spirit | First time", "ALE | 13802 | Ocean Kauri | First time",
                "ETE | 13803 | Ocean Kauri | First time", "HBF | 13800 | Kotuku Spirit | Re-inspection" }, Rows(run, "LstRow"));

            // From the order list btnOrders opens the filter's kind list, where "All" means every
            // value of that kind is ticked.
            run.Device.Tap("btnOrders");
            Assert.Equal("OrderFilter_Activity", run.Screen);
            Assert.Equal(new[] { "People | All", "Job number | All", "Vessel name | All", "Status | All" }, Rows(run, "LstRow"));
            // Index 2 is the vessel-name kind, and its screen lists each distinct vessel name
            // once.
            run.Device.Tap("LstRow", 2);
            Assert.Equal(new[] { "Kotuku Spirit", "Ocean Kauri" }, Rows(run, "LstRow"));
            // Tapping a ticked value unticks it, and Show marks each entry [on] or [off]. The "\r"
            // is stripped so the two-line pattern matches whatever newline the dump uses.
            run.Device.Tap("LstRow", 1);
            Assert.Contains("[0] Kotuku Spirit [on]\n  [1] Ocean Kauri [off]", run.Show().Replace("\r", ""));
            run.Device.Tap("btnOrders");
            // A kind with some but not all values ticked reads "Partial".
            Assert.Equal(new[] { "People | All", "Job number | All", "Vessel name | Partial", "Status | All" }, Rows(run, "LstRow"));
            // This second tap leaves the kind list and applies the filter, so only the two orders
            // for the still-ticked vessel remain.
            run.Device.Tap("btnOrders");

            Assert.Equal("InspectionOrdersActivity", run.Screen);
            Assert.Equal(new[] { "ALE | 13801 | Kotuku Spirit | First time", "HBF | 13800 | Kotuku Spirit | Re-inspection" }, Rows(run, "LstRow"));
            Assert.Contains("btnOrders Button \"No filter\"", run.Show());

            // The order list is left and opened again from the main menu, and still shows two
            // rows, so the filter outlives the activity.
            run.Device.Back();
            run.Device.Tap("lstmainitem", 0);
            Assert.Equal(2, Rows(run, "LstRow").Length);
        }

        [Fact]
        public void G2_AnOrdersDetailShowsTheOrderAndItsNotes()
        {
            using var run = new AppRun();
            OpenOrders(run);
            // In the sorted list index 3 is order 13800, the only re-inspection order.
            run.Device.Tap("LstRow", 3);
            Assert.Equal("OrderDetailActivity", run.Screen);
            // The screen is read once and each field is checked as a substring, so the order of
            // the fields on the screen is not tested.
            var screen = run.Show();
            foreach (var shown in new[] { "txtJobNumber TextView \"13800\"", "txtVesselName TextView \"Kotuku Spirit\"", "txtFullName TextView \"Hawkes Bay Forests\"",
                "txtEta TextView \"20 Dec 2026 07:30 AM\"", "txtEtd TextView \"22 Dec 2026 04:00 PM\"", "txtDischarge TextView \"Qingdao\"",
                "txtInspectionStatus TextView \"Re-inspection\"", "txtLastInspection TextView \"11 Dec 2026 02:20 PM\"", "txtLastInspector TextView \"Ivy Inspector\"",
                "Insects found on row 13E; re-inspect after fumigation", "Fumigation booked for 15 Dec" })
                Assert.Contains(shown, screen);
        }

        [Fact]
        public void G3_PassingARowStoresTheResultAndPhotosAndTheRowListShowsIt()
        {
            using var run = new AppRun();
            OpenRows(run);
            // The row list shortens each row name to the part before the dash, so 13A-EAST appears
            // as 13A.
            Assert.Equal(new[] { "13A | Open | China | 1.46 | Not Inspected | 2", "13B | Open | China,India | 2.19 | Passed | 3", "13C | Closed | India | 0.61 | Not Inspected | 1",
                "13D | Closed | Korea | 1.35 | Passed | 2", "13E | Open | Korea | 0.66 | Failed | 1" }, Rows(run, "lstRows"));

            run.Device.Tap("lstRows", 0);
            Assert.Equal("RowInspectionActivity", run.Screen);
            Assert.Contains("lblRowName TextView \"13A-EAST\"", run.Show());
            Assert.Contains("lblDesc TextView \"Order: Radiata:A:11:11.1\"", run.Show());
            // Tapping the first photo slot and feeding the camera a JPEG fills that slot. The
            // pattern then expects slot 0 with an empty label and slot 1 showing "+" for another
            // photo.
            run.Device.Tap("RecyclerView#1", 0);
            run.Device.Camera(run.Jpeg());
            Assert.Matches("RecyclerView#1 RecyclerView\n *\\[0\\] \n *\\[1\\] \\+", run.Show().Replace("\r", ""));
            run.Device.Type("txtComment", "Clean, no bark");
            run.Device.Tap("btnFinishComment");
            run.Device.Check("cbWashRequired", true);
            // Button#1 passes the row, and the positive dialog answer confirms it before lblreason
            // reads Success.
            run.Device.Tap("Button#1");
            run.Device.DialogButton("positive");
            Assert.Contains("lblreason TextView \"Success\"", run.Show());

            // Last() takes the newest stored inspection, and the tuple compares six fields at
            // once: row 800, result "P", the comment, the wash flag, the inspector name and one
            // image.
            var stored = run.Store.RowInspections.Last();
            Assert.Equal((800, "P", "Clean, no bark", true, "Ivy Inspector", 1), (stored.RowID, stored.Result, stored.Comments, stored.WashRequired, stored.Inspector, stored.Images.Count));
            // 0xFF 0xD8 is the JPEG start-of-image marker, which shows the camera bytes were
            // stored as images.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, stored.Images[0].Take(2));
            run.Device.Back();
            // The row list is read again on return: 13A now shows Passed, and its last column
            // stays 2.
            Assert.Equal("13A | Open | China | 1.46 | Passed | 2", Rows(run, "lstRows")[0]);
        }

        [Fact]
        public void G3_FailingARowStoresItsReasonsAndTheOrderTurnsToReInspection()
        {
            using var run = new AppRun();
            OpenOrders(run);
            // Order 0 is 13801. Button#1 opens its rows, row 1 is chosen, and Button#2 opens the
            // fail-reason screen.
            run.Device.Tap("LstRow", 0);
            run.Device.Tap("Button#1");
            run.Device.Tap("lstRows", 1);
            run.Device.Tap("Button#2");
            Assert.Equal("FailReson_Activity", run.Screen);
            // Submitting with no reason ticked is refused with a message dialog, which must be
            // dismissed before ticking.
            run.Device.Tap("buttonFilter");
            Assert.Contains("Please select at least one option", run.Show());
            run.Device.DialogButton("positive");
            // Reasons 2 and 3 are ticked, and the store joins their texts with a comma. Comments
            // gets the same text after " Fail Reason: ", with its leading space.
            run.Device.Tap("filters", 2);
            run.Device.Tap("filters", 3);
            run.Device.Tap("buttonFilter");
            Assert.Contains("Are you sure you'd like to fail this row?", run.Show());
            run.Device.DialogButton("positive");

            var screen = run.Show();
            Assert.Contains("lblreason TextView \"Fail\"", screen);
            Assert.Contains("lblBalanceRow TextView \"Fungi,Insects\"", screen);
            var stored = run.Store.RowInspections.Last();
            Assert.Equal((806, "F", "Fungi,Insects", " Fail Reason: Fungi,Insects"), (stored.RowID, stored.Result, stored.FailReason, stored.Comments));

            // One Back returns to the rows, where row 1 is Failed. Two more reach the order list,
            // where order 13801 has turned to Re-inspection.
            run.Device.Back();
            Assert.EndsWith("| Failed | 1", Rows(run, "lstRows")[1]);
            run.Device.Back();
            run.Device.Back();
            Assert.Equal("ALE | 13801 | Kotuku Spirit | Re-inspection", Rows(run, "LstRow")[0]);
        }

        [Fact]
        public void EachFilterKindNarrowsItsListAndTheOrderAndRowFiltersStayApart()
        {
            using var run = new AppRun();
            OpenOrders(run);
            // Order filter: untick a value of one kind, apply, then tick it again.
            void OrderFilter(int kind, int value, int expected)
            {
                run.Device.Tap("btnOrders");
                run.Device.Tap("LstRow", kind);
                run.Device.Tap("LstRow", value);
                run.Device.Tap("btnOrders");
                run.Device.Tap("btnOrders");
                Assert.Equal(expected, Rows(run, "LstRow").Length);
                run.Device.Tap("btnOrders");
                run.Device.Tap("LstRow", kind);
                run.Device.Tap("LstRow", value);
                run.Device.Tap("btnOrders");
                run.Device.Tap("btnOrders");
                Assert.Equal(4, Rows(run, "LstRow").Length);
            }
            OrderFilter(0, 0, 3);   // people: without HBF
            OrderFilter(1, 0, 3);   // job numbers: without 13801 (vessel names: G1)
            // Only one order is not First time, so a single order remains.
            OrderFilter(3, 0, 1);   // inspection types: without First time

            // Unticking every value is refused.
            run.Device.Tap("btnOrders");
            // Both inspection types are unticked, so applying leaves the app on the value screen,
            // Filter_Activity, with a refusal message.
            run.Device.Tap("LstRow", 3);
            run.Device.Tap("LstRow", 0);
            run.Device.Tap("LstRow", 1);
            run.Device.Tap("btnOrders");
            Assert.Equal("Filter_Activity", run.Screen);
            Assert.Contains("Please select at least one option", run.Show());
            run.Device.DialogButton("positive");
            // Ticking value 1 again leaves only Re-inspection ticked. That filter stays in place
            // for the rest of the test.
            run.Device.Tap("LstRow", 1);
            run.Device.Tap("btnOrders");
            run.Device.Tap("btnOrders");
            Assert.Equal(new[] { "HBF | 13800 | Kotuku Spirit | Re-inspection" }, Rows(run, "LstRow"));

            // Row filters: status, result and country, each on its own key.
            run.Device.Tap("LstRow", 0);
            run.Device.Tap("Button#1");
            // Sets a row filter through btnFilter and lstRowFilters, unticks one value, and
            // returns to the rows with btnOrders and Button#1. Nothing is undone between calls, so
            // each expected list narrows the one before it. Split(' ')[0] keeps only the row name.
            void RowFilter(int kind, int value, params string[] expected)
            {
                run.Device.Tap("btnFilter");
                run.Device.Tap("lstRowFilters", kind);
                run.Device.Tap("LstRow", value);
                run.Device.Tap("btnOrders");
                run.Device.Tap("Button#1");
                Assert.Equal(expected, Rows(run, "lstRows").Select(r => r.Split(' ')[0]));
                Assert.Contains("btnFilter Button \"Active Filter\"", run.Show());
            }
            RowFilter(0, 1, "13A", "13B", "13E");     // status: Open only
            RowFilter(1, 2, "13B", "13E");            // result: not Not Inspected
            RowFilter(2, 2, "13B");                   // country: without Korea (13B goes to China and India)
            run.Device.Tap("btnFilter");
            // All three kinds read Mixed because each one has a value unticked.
            Assert.Equal(new[] { "Row Status | Mixed", "Inspection Status | Mixed", "Country | Mixed" }, Rows(run, "lstRowFilters"));

            // Three Backs return to the order list, which still holds one order, so the row
            // filters left the order filter unchanged.
            run.Device.Back();
            run.Device.Back();
            run.Device.Back();
            Assert.Equal("InspectionOrdersActivity", run.Screen);
            Assert.Single(Rows(run, "LstRow"));
        }

        /// <summary>
        /// The final assertion makes a failed login or menu tap show up here rather than in a later
        /// step.
        /// </summary>
        static void OpenOrders(AppRun run)
        {
            run.Login("inspector", "inspect2024");
            run.Device.Tap("lstmainitem", 0);
            Assert.Equal("InspectionOrdersActivity", run.Screen);
        }

        /// <summary>The rows of order 13800.</summary>
        static void OpenRows(AppRun run)
        {
            OpenOrders(run);
            run.Device.Tap("LstRow", 3);
            run.Device.Tap("Button#1");
            Assert.Equal("RowSelectionActivity", run.Screen);
        }

        /// <summary>The texts of each row of a list, a row's lines joined with " ".</summary>
        static string[] Rows(AppRun run, string list) =>
            ((ListView)run.Device.Find(list)).Rows.Select(r => Device.TextOf(r).Replace("\r", "").Replace("\n | ", " | ").Replace("\n", " | ")).ToArray();
    }
}
