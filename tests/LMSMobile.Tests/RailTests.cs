/*
 * Exercises the rail rake screens and checks the Store after each action to confirm that changes
 * reach the server. OpenManageRakes logs in, switches location through the drawer, and opens Rail
 * and then Manage rakes. OpenWagonList goes on to the first rake's Wagon list tab. Some steps
 * change the Store under a lock while a screen is open, which makes server data change between the
 * read and the save, and the tests then check the message that results.
 */
using System.Linq;
using LmsServer;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>The rail rake jobs (F1–F3), from the launcher through the Device against LmsServer.</summary>
    public class RailTests
    {
        /// <summary>The yard user at Rotorua Depot (rail out to Mount Maunganui), in Rail → Manage rakes.</summary>
        static void OpenManageRakes(AppRun run)
        {
            run.Login("scaler", "scaler2024");
            // Drawer entry 0 opens the location list, and index 1 switches location before the
            // main menu is used.
            run.Drawer(0);
            run.Device.Tap("lstlocations", 1);
            run.Device.Tap("lstmainitem", 4);
            run.Device.Tap("lstRaillmenuitem", 0);
            Assert.Equal("Rail_ManageRakesActivity", run.Screen);
        }

        /// <summary>Manage rakes → the fully assigned rake ROT-601 → its Wagon list tab.</summary>
        static void OpenWagonList(AppRun run)
        {
            OpenManageRakes(run);
            // Tapping rake 0 opens its screen, and tab 1 is the Wagon list.
            run.Device.Tap("lvExpandable", 0);
            run.Device.Tab("sliding_tabs", 1);
        }

        [Fact]
        public void ManageRakesSetsARakesRoutingOpensAssignedRakesAndAddsARake()
        {
            using var run = new AppRun();
            OpenManageRakes(run);
            Assert.Equal(new[] { "ROT-601     3/3", "ROT-602     0/1" }, run.Rows("lvExpandable"));

            // Tapping ROT-602 expands it in place. Its child row appears at list index 2, with
            // destination, principal and marshaller pickers and a Save button.
            run.Device.Tap("lvExpandable", 1);
            run.Device.Pick("lvExpandable", 2, "cmbPrinciples", "Kaingaroa Timberlands");
            Assert.Equal("Mount Maunganui Port | Kaingaroa Timberlands | Port Marshalling Services | Save", run.Rows("lvExpandable")[2]);
            run.Device.Tap("lvExpandable", 2, "btnSave");
            // After saving, ROT-602 reads 1/1. The store holds destination 5, principal 11 and
            // marshaller 20, and its wagon load 604 takes destination 5 too.
            Assert.Equal(new[] { "ROT-601     3/3", "ROT-602     1/1" }, run.Rows("lvExpandable"));
            var rake = run.Store.GetRake(602);
            Assert.Equal((5, 11, 20), (rake.DestinationLocationID, rake.PrincipalID, rake.RecipientMarshallerID));
            Assert.Equal(5, run.Store.GetWagonLoad(604).DestinationLocationID);

            run.Device.Tap("lvExpandable", 0);
            Assert.Equal("Rail_AddWagonActivity", run.Screen);
            Assert.Contains("lblRakeName TextView \"ROT-601\"", run.Show());
            run.Device.Back();

            run.Device.Tap("Button#1");
            run.Device.Pick("cmbDestination", "Mount Maunganui Port");
            // NextId is read before btnSaverake because the save adds the rake. The label ROT-{id}
            // and the later lookups rely on that predicted id.
            var id = Store.NextId(run.Store.Rakes, k => k.ID);
            run.Device.Tap("btnSaverake");
            Assert.Contains($"lblRakeName TextView \"ROT-{id}\"", run.Show());
            Assert.Equal((2, 20), (run.Store.GetRake(id).LocationID, run.Store.GetRake(id).RecipientMarshallerID));
            run.Device.Back();
            Assert.Equal($"ROT-{id}     0/0", run.Rows("lvExpandable").Last());
        }

        [Fact]
        public void AddWagonPutsAFreeWagonOnTheRakeWithEmptyPackets()
        {
            using var run = new AppRun();
            OpenManageRakes(run);
            run.Device.Tap("lvExpandable", 0);
            run.Device.Type("txtFilter", "UK110");
            // The prefix filter lists only UK1103 and UK1107, while UK1101, UK1102 and UK1104,
            // already on ROT-601, are left out.
            Assert.Equal(new[] { "UK1103", "UK1107" }, run.Rows("cmbWagon"));
            run.Device.Tap("cmbWagon", 0);
            // Choosing a wagon fills the packet count with 3. Typing 2 and pressing Enter
            // overrides it before the save.
            Assert.Contains("txtmaxpkts EditText \"3\"", run.Show());
            run.Device.Type("txtmaxpkts", "2");
            run.Device.Enter("txtmaxpkts");
            run.Device.Tap("btnSave");
            Assert.Equal(new[] { "Wagon added" }, run.Device.Toasts);

            var load = run.Store.WagonLoads.Single(l => l.WagonID == 603);
            // The new load joins rake 601 with 2 packets and sequence 4, after the three wagons
            // already on it. Its packets are numbered "1" and "2" and none is loaded.
            Assert.Equal((601, 2, 4), (load.RakeID, load.MaxPackets, load.Sequence));
            Assert.Equal(new[] { "1", "2" }, run.Store.PacketsOf(load.ID).Select(p => p.PacketNumber));
            Assert.All(run.Store.PacketsOf(load.ID), p => Assert.Null(p.LoadLocationDocketID));
            run.Device.Type("txtFilter", "UK11");
            // UK1103 is now taken, so only UK1107 matches "UK11".
            Assert.Equal(new[] { "UK1107" }, run.Rows("cmbWagon"));
            run.Device.Tab("sliding_tabs", 1);
            Assert.Equal("UK1103 | 2 | Move | Edit | Delete", run.Rows("RecyclerViewlist").Last());
        }

        [Fact]
        public void WagonListChangesAreKeptOnTheServer()
        {
            using var run = new AppRun();
            OpenWagonList(run);
            Assert.Equal(new[] { "UK1101 | 4 | Move | Edit | Delete", "UK1102 | 4 | Move | Edit | Delete", "UK1104 | 2 | Move | Edit | Delete" }, run.Rows("RecyclerViewlist"));

            // Move the loaded packet 1 of UK1101 to the empty packet 2 of UK1102.
            run.Device.Tap("RecyclerViewlist", 0, "btnMove");
            run.Device.Pick("cmbToWagonNumber", "UK1102");
            run.Device.Pick("cmbToWagonToSearch", "1");
            run.Device.DialogButton("positive");
            Assert.Null(run.Store.GetPacket(601).LoadLocationDocketID);
            Assert.Equal(601, run.Store.GetPacket(606).LoadLocationDocketID);

            // Closing list item 2, UK1104, deletes load 603 and frees wagon 604.
            run.Device.Tap("RecyclerViewlist", 2, "btnClose");
            Assert.Equal(new[] { "UK1104 deleted successfully" }, run.Device.Toasts);
            Assert.Null(run.Store.GetWagonLoad(603));
            Assert.False(run.Store.WagonInUse(604));

            // Dragging item 1 to position 0 swaps the wagons, and LoadsOf returns the loads in the
            // new order, 602 then 601.
            run.Device.Drag("RecyclerViewlist", 1, 0);
            Assert.Equal(new[] { "UK1102 | 4 | Move | Edit | Delete", "UK1101 | 4 | Move | Edit | Delete" }, run.Rows("RecyclerViewlist"));
            Assert.Equal(new[] { 602, 601 }, run.Store.LoadsOf(601).Select(l => l.ID));

            run.Device.Tap("RecyclerViewlist", 1, "btnEdit");
            // Editing the packet count to 5 grows load 601 to five packets.
            run.Device.Type("edtpacktRangegp", "5");
            run.Device.DialogButton("positive");
            Assert.Equal("UK1101 | 5 | Move | Edit | Delete", run.Rows("RecyclerViewlist")[1]);
            Assert.Equal(5, run.Store.PacketsOf(601).Count);

            run.Device.Tap("RecyclerViewlist", 1, "btnEdit");
            var id = Store.NextId(run.Store.Rakes, k => k.ID);
            // Choosing "0" in cmbRake moves the load onto a new rake, whose id was predicted
            // beforehand. The wagon leaves this list, and the new rake has principal 10 and
            // destination 5.
            run.Device.Pick("cmbRake", "0");
            run.Device.DialogButton("positive");
            Assert.Equal(new[] { "UK1102 | 4 | Move | Edit | Delete" }, run.Rows("RecyclerViewlist"));
            var moved = run.Store.GetWagonLoad(601);
            Assert.Equal(($"ROT-{id}", 10, 5), (run.Store.GetRake(moved.RakeID).RakeName, run.Store.GetRake(moved.RakeID).PrincipalID, moved.DestinationLocationID));
        }

        [Fact]
        public void RakeChangesThatCannotBeDoneShowWhy()
        {
            using var run = new AppRun();
            OpenManageRakes(run);
            run.Device.Tap("lvExpandable", 0);
            // Saving with no wagon chosen only shows a toast.
            run.Device.Tap("btnSave");
            Assert.Equal(new[] { "Please select Wagon" }, run.Device.Toasts);

            // UK1107 goes onto the Kawerau rake while the user chooses it here.
            run.Device.Type("txtFilter", "UK1107");
            run.Device.Tap("cmbWagon", 0);
            // Adding a load for wagon 607 under the lock has the server assign the wagon elsewhere
            // after it was chosen here. The save then reports the clash, and the store still holds
            // just one load for 607.
            lock (run.Store) run.Store.WagonLoads.Add(new WagonLoad { ID = 690, RakeID = 603, WagonID = 607, Sequence = 2, MaxPackets = 4, LoadLocationID = 3, RailOperatorID = 40 });
            run.Device.Tap("btnSave");
            Assert.Equal(new[] { "UK1107 wagon assigned" }, run.Device.Toasts);
            Assert.Single(run.Store.WagonLoads, l => l.WagonID == 607);

            run.Device.Tab("sliding_tabs", 1);
            // The first wagon has a loaded packet, so deleting it is refused.
            run.Device.Tap("RecyclerViewlist", 0, "btnClose");
            Assert.Equal(new[] { "Rake has packets" }, run.Device.Toasts);
            // UK1102 has no loaded packets, so the move dialog only shows a message.
            run.Device.Tap("RecyclerViewlist", 1, "btnMove");
            Assert.Contains("No Loaded Packets to Move", run.Show());
            run.Device.DialogButton("positive");

            // UK1102 gets loaded on the server after the list was read.
            lock (run.Store) run.Store.GetPacket(605).LoadLocationDocketID = 601;
            run.Device.Tap("RecyclerViewlist", 1, "btnClose");
            Assert.Equal(new[] { "Delete error 104103" }, run.Device.Toasts);
            Assert.NotNull(run.Store.GetWagonLoad(602));
        }
    }
}
