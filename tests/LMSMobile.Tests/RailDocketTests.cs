/*
 * Drives the rail screens through AppRun against LmsServer's Store: docketing packets at a siding,
 * depot or destination, loading logs onto a depot docket, manifesting a rake onto a train,
 * collecting a train at its destination, and receiving wagons by scan. Rail logs in, sets the
 * location and opens one rail menu item, so each test starts on its screen. The same item opens
 * different screens for different users and locations. Several tests edit the Store under its lock
 * between steps to play another phone, then check the toasts, the screen dump and the Store
 * records, often after leaving and reopening a screen.
 */
using System;
using System.IO;
using System.Linq;
using LmsServer;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>The rail docket, manifest and receiving jobs (F4–F9), from the launcher through the Device against LmsServer.</summary>
    public class RailDocketTests
    {
        /// <summary>Logs in as the yard user, moves to location row n of the change-location list (0 Mount Maunganui, 1 Rotorua,
        /// 2 Kawerau) unless it is the first, and opens Rail and its item.</summary>
        static AppRun Rail(int location, int item, string user = "scaler", string password = "scaler2024")
        {
            // Each call starts a fresh run, with its own Device and Store.
            var run = new AppRun();
            run.Login(user, password);
            // Row 0 is where login leaves the user, so the location is changed only for another
            // row.
            if (location > 0)
            {
                run.Drawer(0);
                run.Device.Tap("lstlocations", location);
            }
            // Main item 4 is Rail; the test checks that the rail menu opened before it taps an
            // item.
            run.Device.Tap("lstmainitem", 4);
            Assert.Equal("Rail_RailMenuActivity", run.Screen);
            run.Device.Tap("lstRaillmenuitem", item);
            return run;
        }

        [Fact]
        public void DocketAWagonPacketAtTheSiding()
        {
            // Location 2, item 1 opens the siding docket screen.
            using var run = Rail(2, 1);
            Assert.Equal("Rail_DocketActivity", run.Screen);
            // Each wagon row is its name followed by two counts.
            Assert.Equal(new[] { "UK1106 | 0 | 0", "UK1201 | 1 | 1", "UK1202 | 0 | 0" }, run.Rows("lstRakeWagon"));
            run.Device.Tap("lstRakeWagon", 1);
            Assert.Equal("Rail_AddDocketActivity", run.Screen);
            Assert.Equal(new[] { "Packet 1", "Packet 2", "Packet 3" }, run.Rows("lstpacket"));

            run.Device.Tap("lstpacket", 1);
            // Button#1 starts a barcode read; the read "d12 705" comes back as docket D12705,
            // upper-cased with the space removed.
            run.Device.Tap("Button#1");
            run.Device.Barcode("d12 705");
            run.Device.Type("txtlogcount", "18");
            run.Device.Type("txtcrew", "CREW7");
            run.Device.Tap("btnFellDate");
            run.Device.Date(new DateTime(2024, 6, 3));
            run.Device.Tap("btnLogspec");
            // PickSpec with no arguments picks the spec that the later assertions find as spec 1,
            // owner 50.
            run.PickSpec();
            // The average piece size is filled with 0.9 once the spec is picked, and it is
            // overwritten with 1.4.
            Assert.Contains("txtavgpcsize EditText \"0.9\"", run.Show());
            run.Device.Type("txtavgpcsize", "1.4");
            run.Device.Tap("btnimage");
            // Tapping the image button saves the docket first, so the toast comes before the
            // camera opens.
            Assert.Equal(new[] { "Data saved" }, run.Device.Toasts);
            run.Device.Camera(run.Jpeg());
            var screen = run.Show();
            Assert.Contains("btnimage ImageButton image 80x80", screen);
            Assert.Contains("txtdocket EditText \"D12705\"", screen);
            Assert.Contains("btnFellDate Button \"03/06/2024\"", screen);

            // The docket is reached through packet 702, which now points to it as its load docket.
            var docket = run.Store.GetDocket(run.Store.GetPacket(702).LoadLocationDocketID);
            // The saved docket is at location 3, not a delivery, with transport mode 2, spec 1 and
            // 18 logs.
            Assert.Equal(("D12705", 3, false, 2, 1, 18), (docket.DocketNumber, docket.LocationID, docket.IsDelivery, docket.TransportModeId, docket.LogSpecificationID, docket.LogCount));
            Assert.Equal(("CREW7", 50, new DateTime(2024, 6, 3), 1.4f), (docket.LoggingCrew, docket.ForestOwnerID, docket.FellDate, docket.AvgPieceSize));
            Assert.Contains($"lblOpid TextView \"{docket.OpID}\"", screen);
            // One image of item type 1 is stored for the docket.
            Assert.Single(run.Store.ItemImages, i => i.ItemType == 1 && i.ItemID == docket.ID);

            run.Device.Back();
            // The wagon's counts go from 1 | 1 to 2 | 2 after the new docket.
            Assert.Equal("UK1201 | 2 | 2", run.Rows("lstRakeWagon")[1]);
            run.Device.Tap("lstRakeWagon", 1);
            run.Device.Tap("lstpacket", 1);
            Assert.Contains("btnimage ImageButton image 80x80", run.Show());
            Assert.Contains("txtlogcount EditText \"18\"", run.Show());
            // Packet 0 already has docket 701; Button#4 saves the new count and leaves its stored
            // fell date as it was.
            run.Device.Tap("lstpacket", 0);
            run.Device.Type("txtlogcount", "21");
            run.Device.Tap("Button#4");
            Assert.Equal((21, new DateTime(2024, 5, 2)), (run.Store.GetDocket(701).LogCount, run.Store.GetDocket(701).FellDate));
        }

        [Fact]
        public void DocketAndLoadAPacketAtTheDepot()
        {
            using var run = Rail(0, 1, "depot", "depot2024");
            Assert.Equal("Rail_DepotWagonActivity", run.Screen);
            Assert.Equal("UK1102 | Packet 1 | Packet 2 | Packet 3 | Packet 4", run.Rows("lstRakeWagon")[1]);
            // The extra arguments tap item 0 of the row's inner recyclerview, which is packet 1 of
            // wagon UK1102.
            run.Device.Tap("lstRakeWagon", 1, "recyclerview", 0);
            Assert.Equal("Rail_AddDepotDocketActivity", run.Screen);
            // The wagon label shows the wagon and its packet number.
            Assert.Contains("lblwagon TextView \"UK1102 - 1\"", run.Show());

            run.Device.Type("txtdocket", "D12710");
            run.Device.Type("txtlogcount", "3");
            run.Device.Tap("btnlogspec");
            run.PickSpec();
            run.Device.Tap("btnAddDocket");
            Assert.Equal(new[] { "Docket saved" }, run.Device.Toasts);
            var docket = run.Store.GetDocket(run.Store.GetPacket(605).LoadLocationDocketID);
            // The depot docket is at location 2, not a delivery, with spec 1 and 3 logs.
            Assert.Equal(("D12710", 2, false, 1, 3), (docket.DocketNumber, docket.LocationID, docket.IsDelivery, docket.LogSpecificationID, docket.LogCount));
            Assert.Contains($"lblopid TextView \"{docket.OpID}\"", run.Show());
            run.Device.Tap("btnimage");
            run.Device.Camera(run.Jpeg());
            Assert.Equal(new[] { "Image save success" }, run.Device.Toasts);
            Assert.Single(run.Store.ItemImages, i => i.ItemType == 1 && i.ItemID == docket.ID);

            // Each scan loads a log onto the new docket.
            run.Device.Scan("txtscaninput", "1200101");
            run.Device.Scan("txtscaninput", "1200102");
            var screen = run.Show();
            // To go is the docket's log count minus the logs scanned: 3 − 2 = 1.
            Assert.Contains("lblscanned TextView \"2\"", screen);
            Assert.Contains("lbltogo TextView \"1\"", screen);
            // The newest load is listed first, and both rows are marked Update.
            Assert.Equal(new[] { "1200102 | Update", "1200101 | Update" }, run.Rows("lstshownoloaded"));
            Assert.Equal(new[] { "1200101", "1200102" }, run.Store.LoadedLogs(docket.ID).Select(l => l.Barcode));

            run.Device.Back();
            // Leaving the screen sets the docket's status to 6.
            Assert.Equal(6, docket.StatusID);
            Assert.Equal("Rail_DepotWagonActivity", run.Screen);
        }

        [Fact]
        public void LoadingAtTheDepotRefusesLogsNotThereOfAnotherSpecOrOnAnotherPacket()
        {
            using var run = Rail(0, 1, "depot", "depot2024");
            run.Device.Tap("lstRakeWagon", 0, "recyclerview", 0);
            // The existing docket's spec is shown on its button, and scans must match it.
            Assert.Contains("btnlogspec Button \"Radiata A 12.1 UT\"", run.Show());
            run.Device.Scan("txtscaninput", "1200108");
            // A log the server does not know is refused as not found.
            Assert.Equal(new[] { "1200108 not found" }, run.Device.Toasts);
            run.Device.Scan("txtscaninput", "1200107");
            // A log of another spec is refused with a mismatch message.
            Assert.Equal(new[] { "1200107 logspec mismatch with the docket" }, run.Device.Toasts);
            run.Device.Back();
            // Packet 2 of the second wagon gets a new docket for the next refusal.
            run.Device.Tap("lstRakeWagon", 1, "recyclerview", 1);
            run.Device.Type("txtdocket", "D12711");
            run.Device.Type("txtlogcount", "2");
            run.Device.Tap("btnlogspec");
            run.PickSpec();
            run.Device.Tap("btnAddDocket");
            run.Device.Scan("txtscaninput", "1200106");
            // 1200106 is already on a docket for UK1101, and it stays on docket 601.
            Assert.Equal(new[] { "1200106 already loaded on UK1101" }, run.Device.Toasts);
            Assert.Equal(601, run.Store.GetLog("1200106").OutDocketID);
        }

        [Fact]
        public void ALoadTheServerRefusedIsRetriedByTheScreensTimer()
        {
            using var run = Rail(0, 1, "depot", "depot2024");
            run.Device.Tap("lstRakeWagon", 0, "recyclerview", 0);
            // Another phone holds the log on its docket while this one scans it from its list of loadable logs.
            lock (run.Store) run.Store.GetLog("1200103").OutDocketID = 703;
            // The scan is taken from the screen's list of loadable logs although the server holds
            // the log elsewhere.
            run.Device.Scan("txtscaninput", "1200103");
            // The refused load stays on the list marked Scanned, while the loads the server
            // accepted show Update.
            Assert.Equal(new[] { "1200103 | Scanned", "1200106 | Update" }, run.Rows("lstshownoloaded"));
            lock (run.Store) run.Store.GetLog("1200103").OutDocketID = null;
            // Wait(10500) gives the screen's timer time to send the held load again once the log
            // is free.
            run.Device.Wait(10500);
            Assert.Equal(new[] { "1200103 | Update", "1200106 | Update" }, run.Rows("lstshownoloaded"));
            // The retried load is accepted and puts the log on docket 601.
            Assert.Equal(601, run.Store.GetLog("1200103").OutDocketID);
        }

        [Fact]
        public void ManifestARakeOnATrain()
        {
            using var run = Rail(2, 2);
            Assert.Equal("Rail_ManifestActivity", run.Screen);
            run.Device.Pick("cmbiNrakes", "KAW-603");
            // The rake's info rows count its wagons and packets.
            Assert.Equal(new[] { "Wagons | 3", "Packed packets | 1", "Unscaled | 1", "Empty packets | 2" }, run.Rows("lstRakeinfo"));
            Assert.Contains("inTxtManifestMsg TextView \"Manifest: marshaller Port Marshalling Services, destination MTM, recipient TFP\"", run.Show());
            run.Device.Pick("cmbTrainiN", "T1102 KAWERAU - MOUNT MAUNGANUI");
            run.Device.Tap("btnManifest");
            // Manifesting asks three questions in turn: a note about the unscaled docket, one
            // about empty wagons, and the manifest itself.
            Assert.Contains("-- dialog: Note", run.Show());
            run.Device.DialogButton("positive");
            Assert.Contains("-- dialog: Having empty wagons", run.Show());
            run.Device.DialogButton("positive");
            Assert.Contains("-- dialog: Manifest", run.Show());
            run.Device.DialogButton("positive");
            Assert.Equal(new[] { "Successfully marshalled" }, run.Device.Toasts);
            // After a successful manifest the screen goes back to the rail menu.
            Assert.Equal("Rail_RailMenuActivity", run.Screen);

            var rake = run.Store.GetRake(603);
            // Rake 603 is now on train 602 and marked as manifested.
            Assert.Equal((602, true), (rake.TrainID, rake.Manifested));
            var manifest = run.Store.Manifests.Single();
            // A single manifest is stored for rake 603, with its mail recipient and AtDestination
            // false.
            Assert.Equal((603, "edi@railfreight.example", false), (manifest.RakeID, manifest.EmailTo, manifest.AtDestination));
            var docket = run.Store.GetDocket(701);
            // The rake's docket 701 gets status 7, destination 5 and InTransit true.
            Assert.Equal((7, 5, true), (docket.StatusID, docket.DestinationID, docket.InTransit));
            run.Device.Tap("lstRaillmenuitem", 2);
            // The manifested rake is gone from the picker, which now holds only its Select entry.
            Assert.Equal("cmbiNrakes Spinner = \"Select\" (0 of 1)", run.Show().Split('\n').Single(l => l.StartsWith("cmbiNrakes")));
        }

        [Fact]
        public void ManifestRefusesARakeAnotherPhonePutOnATrainOrOneWithNothingLoaded()
        {
            using var run = Rail(2, 2);
            run.Device.Pick("cmbiNrakes", "KAW-603");
            run.Device.Pick("cmbTrainiN", "T1102 KAWERAU - MOUNT MAUNGANUI");
            // Another phone has put the rake on the train before this one manifests it.
            lock (run.Store) run.Store.GetRake(603).TrainID = 602;
            ManifestPrompts(run);
            // The manifest is refused as already done, and the screen stays open with the button
            // disabled.
            Assert.Equal(new[] { "Reached, already marshalled" }, run.Device.Toasts);
            Assert.Equal("Rail_ManifestActivity", run.Screen);
            Assert.Contains("btnManifest Button \"Manifest\" [disabled]", run.Show());
            Assert.Empty(run.Store.Manifests);
            // No manifest is stored, and docket 701 keeps status 4.
            Assert.Equal(4, run.Store.GetDocket(701).StatusID);

            // At Rotorua, ROT-602 got its route on another phone but nothing is docketed on its wagon.
            lock (run.Store) (run.Store.GetRake(602).DestinationLocationID, run.Store.GetRake(602).PrincipalID) = (5, 10);
            // Back, then the location drawer, to move to row 1 before opening the manifest again.
            run.Device.Back();
            run.Drawer(0);
            run.Device.Tap("lstlocations", 1);
            run.Device.Tap("lstRaillmenuitem", 2);
            run.Device.Pick("cmbiNrakes", "ROT-602");
            run.Device.Pick("cmbTrainiN", "T1101 ROTORUA - MOUNT MAUNGANUI");
            run.Device.Tap("btnManifest");
            // Its empty wagon is warned about although no docket is unscaled.
            Assert.Contains("-- dialog: Having empty wagons", run.Show());
            run.Device.DialogButton("positive");
            // With nothing loaded, the rake is refused after the empty-wagon prompt, and its train
            // stays null.
            Assert.Equal(new[] { "Rack empty" }, run.Device.Toasts);
            Assert.Contains("btnManifest Button \"Manifest\" [disabled]", run.Show());
            Assert.Null(run.Store.GetRake(602).TrainID);
        }

        /// <summary>Manifest, then Yes to the unscaled docket, the empty wagons and the marshaller route.</summary>
        static void ManifestPrompts(AppRun run)
        {
            run.Device.Tap("btnManifest");
            // Three Yes answers, given in the order the prompts appear.
            run.Device.DialogButton("positive");
            run.Device.DialogButton("positive");
            run.Device.DialogButton("positive");
        }

        [Fact]
        public void ManifestAtTheDepotOpensTheWagonsStillToLoad()
        {
            using var run = Rail(1, 2);
            run.Device.Pick("cmbiNrakes", "ROT-601");
            Assert.Equal(new[] { "Wagons | 3", "Packed packets | 1", "Unscaled | 1", "Empty packets | 2" }, run.Rows("lstRakeinfo"));
            // Tapping the Unscaled row opens the depot wagon screen for the wagons still to load.
            run.Device.Tap("lstRakeinfo", 2);
            Assert.Equal("Rail_DepotWagonActivity", run.Screen);
            // Only the first field of each row, the wagon name, is compared for the first three
            // wagons.
            Assert.Equal(new[] { "UK1101", "UK1102", "UK1104" }, run.Rows("lstRakeWagon").Select(r => r.Split(" | ")[0]).Take(3));
            // Item 1 of the first wagon's recyclerview opens its packet 2.
            run.Device.Tap("lstRakeWagon", 0, "recyclerview", 1);
            Assert.Equal("Rail_AddDepotDocketActivity", run.Screen);
            Assert.Contains("lblwagon TextView \"UK1101 - 2\"", run.Show());
        }

        [Fact]
        public void DocketAnEmptyPacketAtTheDestination()
        {
            using var run = Rail(0, 0);
            Assert.Equal("Rail_DocketToEmptyPktActivity", run.Screen);
            run.Device.Pick("cmbTrain", "T1102 Kawerau - Mount Maunganui");
            run.Device.Pick("cmbRakes", "KAW-701");
            // The wagon starts with 1 and 0 in its counts, and only its packet 2 is offered.
            Assert.Equal(new[] { "UK1203 | 1 | 0" }, run.Rows("lstRakeWagon"));
            run.Device.Tap("lstRakeWagon", 0);
            Assert.Equal("Rail_AddDocketActivity", run.Screen);
            Assert.Equal(new[] { "Packet 2" }, run.Rows("lstpacket"));

            run.Device.Tap("lstpacket", 0);
            run.Device.Type("txtdocket", "D12720");
            run.Device.Type("txtlogcount", "9");
            run.Device.Tap("btnLogspec");
            // A spec from another owner is refused on save with the FMO message, and the default
            // spec then saves.
            run.PickSpec("Kaingaroa Timberlands", "A", "8.1/8");
            run.Device.Tap("Button#4");
            Assert.Equal(new[] { "FMO can't be empty" }, run.Device.Toasts);
            run.Device.Tap("btnLogspec");
            run.PickSpec();
            run.Device.Tap("Button#4");
            Assert.Equal(new[] { "Data saved" }, run.Device.Toasts);

            var packet = run.Store.GetPacket(707);
            // At the destination the docket is stored on the packet's destination side, and its
            // load docket stays null.
            Assert.Null(packet.LoadLocationDocketID);
            var docket = run.Store.GetDocket(packet.DestinationLocationDocketID);
            // The docket is at location 5, a delivery, with transport mode 2, spec 1, 9 logs and
            // owner 50.
            Assert.Equal(("D12720", 5, true, 2, 1, 9, 50), (docket.DocketNumber, docket.LocationID, docket.IsDelivery, docket.TransportModeId, docket.LogSpecificationID, docket.LogCount, docket.ForestOwnerID));
            Assert.Contains($"lblOpid TextView \"{docket.OpID}\"", run.Show());

            run.Device.Back();
            run.Device.Pick("cmbTrain", "T1102 Kawerau - Mount Maunganui");
            run.Device.Pick("cmbRakes", "KAW-701");
            // Reopening the rake shows the wagon's second count raised to 1.
            Assert.Equal(new[] { "UK1203 | 1 | 1" }, run.Rows("lstRakeWagon"));
        }

        [Fact]
        public void CollectATrainAtTheDestination()
        {
            // At this location and for this user, item 1 opens the manifest screen, whereas at the
            // siding the same item opened the docket screen.
            using var run = Rail(0, 1);
            Assert.Equal("Rail_ManifestActivity", run.Screen);
            run.Device.Pick("cmbTrainiN", "T1102 KAWERAU - MOUNT MAUNGANUI");
            // Collecting at the destination goes through with no prompts.
            run.Device.Tap("btnManifest");
            Assert.Equal(new[] { "Successfully marshalled" }, run.Device.Toasts);
            Assert.Equal("Rail_RailMenuActivity", run.Screen);
            // Rake 701 is made inactive, and one manifest is stored for train 602 at location 5
            // with AtDestination true.
            Assert.False(run.Store.GetRake(701).Active);
            var manifest = run.Store.Manifests.Single();
            Assert.Equal((602, 5, true), (manifest.TrainID, manifest.LocationID, manifest.AtDestination));

            run.Device.Tap("lstRaillmenuitem", 0);
            // The collected train is gone from the train picker on the empty-packet screen.
            Assert.Equal("cmbTrain Spinner = \"Select train\" (0 of 1)", run.Show().Split('\n').Single(l => l.StartsWith("cmbTrain")));
        }

        [Fact]
        public void ReceiveAWagonByManifestOrDocketNumber()
        {
            using var run = Rail(0, 2);
            Assert.Equal("Rail_ReceiveActivity", run.Screen);
            // The default mode scans a manifest barcode, and the answer names the docket and its
            // status.
            run.Device.Scan("txtRailScan", "1270201");
            Assert.Equal(new[] { "D12702 In stock" }, run.Device.Toasts);
            Assert.Equal(new[]
            {
                "Docket number: D12702", "Status: In stock", "Region: 1270201", "Product: Radiata:A:UT:12.1/12", "Customer: Tasman Forest Products",
                "Destination: Mount Maunganui Port", "Carrier: Rail Freight NZ", "Truck: UK1203", "Trailer:", "Pieces: 14", "Volumes: Regular(14) Filler(0)",
            }, run.Rows("lstRailScan"));
            // Receiving clears the docket's InTransit flag.
            Assert.False(run.Store.GetDocket(702).InTransit);

            // In manifest mode a docket number is not found, and the rows are cleared.
            run.Device.Scan("txtRailScan", "D12702");
            Assert.Equal(new[] { "Manifest not found" }, run.Device.Toasts);
            Assert.Empty(run.Rows("lstRailScan"));
            run.Device.Pick("cmbScanMode", "Docket number");
            // In docket number mode a lower-case number is accepted.
            run.Device.Scan("txtRailScan", "d12702");
            Assert.Equal(new[] { "D12702 In stock" }, run.Device.Toasts);
            // D12701 is not found by this screen.
            run.Device.Scan("txtRailScan", "D12701");
            Assert.Equal(new[] { "Docket number not found" }, run.Device.Toasts);
        }

        [Fact]
        public void DocketingAPacketRefusesEachMissingFieldAndATakenNumber()
        {
            using var run = Rail(2, 1);
            run.Device.Tap("lstRakeWagon", 2);
            // Saving with no packet picked is refused.
            run.Device.Tap("Button#4");
            Assert.Equal(new[] { "Submit not selected" }, run.Device.Toasts);
            run.Device.Tap("lstpacket", 0);
            run.Device.Tap("Button#4");
            // Each missing field is refused in turn: docket number first, then spec.
            Assert.Equal(new[] { "Docket can't be empty" }, run.Device.Toasts);
            run.Device.Type("txtdocket", "D12706");
            run.Device.Tap("Button#4");
            Assert.Equal(new[] { "Log spec can't be empty" }, run.Device.Toasts);
            run.Device.Tap("btnLogspec");
            run.PickSpec();
            // An average piece size of 6 is refused with the empty message, while 1 passes.
            run.Device.Type("txtavgpcsize", "6");
            run.Device.Tap("Button#4");
            Assert.Equal(new[] { "Average piece size can't be empty" }, run.Device.Toasts);
            run.Device.Type("txtavgpcsize", "1");
            // D12701 is already in use, so the save is refused with the server's answer as the
            // toast.
            run.Device.Type("txtdocket", "D12701");
            run.Device.Tap("Button#4");
            Assert.Equal(new[] { "2001" }, run.Device.Toasts);
            // After all the refusals, packet 704 still has no docket.
            Assert.Null(run.Store.GetPacket(704).LoadLocationDocketID);
        }
    }
}
