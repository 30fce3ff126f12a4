/*
 * Shows packets from dispatched rakes as a drill-down from train to rake to wagon, and opens the
 * docket screen for a tapped wagon. Each resume fetches the whole packet list once into
 * RakeWagonPktList. The train spinner, the rake spinner and the wagon list are then all filtered
 * in memory from that one list, so each level depends on the selection above it. Tapping a wagon
 * remembers it in selectedWagonPacket, so it stays highlighted when the wagon list is rebuilt, and
 * passes it to Rail_AddDocketActivity.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Android.Widget;
using System.Collections.Generic;
using LMSMobile.Classes;
using LMSShared.Model;
using System;
using System.Linq;
using LMSShared.Classes;
using Android.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.Content;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Rail_DocketToEmptyPktActivity : AppCompatActivity
    {
        ProgressBar pgbar;
        DrawerLayout drawerLayout;
        ListView lstRakeWagon;
        Spinner cmbTrain;
        Spinner cmbRakes;
        /// <summary>
        /// Holds one row per packet, so a wagon or rake appears in several rows; every list on
        /// screen is derived from this by filtering and de-duplicating.
        /// </summary>
        List<DispatchedRakeEmptyPackets> RakeWagonPktList = new List<DispatchedRakeEmptyPackets>();
        /// <summary>
        /// Keeps the last tapped wagon so the wagon list can re-mark it as selected after a rake is
        /// chosen again.
        /// </summary>
        WagonsForActiveRake selectedWagonPacket = new WagonsForActiveRake();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Rail_DocketToEmptyPktLayout);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            pgbar.BringToFront();
            new CommonHeader(this, GetString(Resource.String.RailDocketEmptyPackets), drawerLayout);
            lstRakeWagon = FindViewById<ListView>(Resource.Id.lstRakeWagon);
            lstRakeWagon.ItemClick += LstRakeWagon_ItemClick;
            cmbTrain = FindViewById<Spinner>(Resource.Id.cmbTrain);
            cmbTrain.ItemSelected += CmbTrain_ItemSelected;
            cmbRakes = FindViewById<Spinner>(Resource.Id.cmbRakes);
            cmbRakes.ItemSelected += CmbRakes_ItemSelected;
        }

        /// <summary>
        /// The data is reloaded on every resume, including on return from the docket screen, so the
        /// counts reflect newly added dockets; with no current user nothing is loaded.
        /// </summary>
        protected override void OnResume()
        {
            if (MainActivity.CurrentUser != null)
            {
                // Only the out flag is checked here, not the return value; when it is false the
                // screen closes instead of loading.
                Rail_RailMenuActivity.RailEnabled(out bool isRail);
                if (!isRail)
                    Finish();
                else
                    GetDispatchedRakes();
            }
            base.OnResume();
        }

        private async void GetDispatchedRakes()
        {
            pgbar.Visibility = ViewStates.Visible;
            RakeWagonPktList = await WebService.GetDispatchedRakeEmptyPackets();
            // The placeholder entry has ID -1, which the selection handler ignores because it only
            // acts on IDs above zero.
            List<CustomList> trainList = new List<CustomList>
            {
                new CustomList{ID=-1,Displaydata=new string[]{this.GetString(Resource.String.SelectTrain)},ItemType=CustomList.ListType.ScanMode}
            };
            // Packets are reduced to one entry per TrainID and sorted by train name. TrainID is
            // read with .Value, so every row is expected to carry one.
            foreach (DispatchedRakeEmptyPackets train in RakeWagonPktList.DistinctBy(t => t.TrainID).OrderBy(t => t.Train))
            {
                trainList.Add(new CustomList { ID = train.TrainID.Value, Displaydata = new string[] { train.Train }, ItemType = CustomList.ListType.ScanMode });
            }
            LstAdapter adapter = new LstAdapter(this, trainList);
            cmbTrain.Adapter = adapter;
            pgbar.Visibility = ViewStates.Gone;
        }

        private void CmbTrain_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var item = cmbTrain.SelectedItem;

            CustomList train = item as CustomList;
            // Choosing the placeholder leaves the rake spinner as it was; only a real train
            // rebuilds it.
            if (train != null && train.ID > 0)
            {
                List<CustomList> rakeList = new List<CustomList>
                {
                    new CustomList{ID=-1,Displaydata=new string[]{this.GetString(Resource.String.SelectTrain)},ItemType=CustomList.ListType.ScanMode}
                };
                // Only rakes of the chosen train are offered, one entry per RakeID, sorted by rake
                // name.
                foreach (DispatchedRakeEmptyPackets rakes in RakeWagonPktList.Where(t => t.TrainID == train.ID)
                    .DistinctBy(r => r.RakeID).OrderBy(r => r.RakeName))
                {
                    rakeList.Add(new CustomList { ID = rakes.RakeID, Displaydata = new string[] { rakes.RakeName }, ItemType = CustomList.ListType.ScanMode });
                }
                LstAdapter adapter = new LstAdapter(this, rakeList);
                cmbRakes.Adapter = adapter;
            }

        }
        private void CmbRakes_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var item = cmbRakes.SelectedItem;

            CustomList rake = item as CustomList;
            if (rake != null && rake.ID > 0)
            {
                List<CustomList> lstRakeWagons = new List<CustomList>();
                // Rows are walked in wagon-number order, and the first row seen for each
                // WagonLoadID produces that wagon's single list entry.
                foreach (DispatchedRakeEmptyPackets item1 in RakeWagonPktList.Where(r => r.RakeID == rake.ID)
                    .OrderBy(r => r.WagonNumber))
                {
                    if (!lstRakeWagons.Any(w => w.ID == item1.WagonLoadID))
                    {
                        // All packets of this wagon on this rake are gathered to count how many
                        // exist and how many already have a destination docket.
                        List<DispatchedRakeEmptyPackets> wagonWisePktList = RakeWagonPktList.Where(r => r.RakeID == rake.ID &&
                            r.WagonLoadID == item1.WagonLoadID).ToList();

                        int totalPktCount = wagonWisePktList.Count();
                        int destinationDockettedCount = wagonWisePktList.Where(r => r.DestinationLocationDocketID.HasValue).Count();

                        // The colour flags unfinished wagons: 10 packets with 7 docketed gives red
                        // "#FFFF0000", while 10 with 10 gives blue "#FF0000FF".
                        string foreColor = totalPktCount > destinationDockettedCount ? "#FFFF0000" : "#FF0000FF";

                        // The adapter reads Displaydata by position: wagon number, total packets,
                        // colour, then docketed count.
                        lstRakeWagons.Add(new CustomList
                        {
                            ID = item1.WagonLoadID,
                            Displaydata = new string[] { item1.WagonNumber, totalPktCount.ToString(), foreColor, destinationDockettedCount.ToString() },
                            ItemType = CustomList.ListType.WagonItem,
                            Selected = selectedWagonPacket.WagonLoadID == item1.WagonLoadID ? true : false


                        });
                    }


                }
                LstAdapter adapter = new LstAdapter(this, lstRakeWagons);
                lstRakeWagon.Adapter = adapter;
            }

        }
        private void LstRakeWagon_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ListView lst = sender as ListView;
            if (lst != null)
            {
                LstAdapter lstAdapter = lst.Adapter as LstAdapter;
                if (lstAdapter != null)
                {
                    foreach (var item in lstAdapter.Items)
                    {
                        // Clearing every other item keeps a single highlighted row before the
                        // adapter redraws.
                        item.Selected = item.ID == e.Id;
                    }
                    lstAdapter.NotifyDataSetChanged();
                    // Any packet row of the tapped wagon supplies its number and load ID; its
                    // PacketID becomes the ID passed on.
                    DispatchedRakeEmptyPackets packetDetail
                   = RakeWagonPktList.Where(w => w.WagonLoadID == e.Id).FirstOrDefault();
                    selectedWagonPacket = new WagonsForActiveRake { WagonNumber = packetDetail.WagonNumber, WagonLoadID = packetDetail.WagonLoadID, ID = packetDetail.PacketID };
                    if (selectedWagonPacket != null)
                    {
                        // The next screen receives the wagon and the at-destination flag as one
                        // JSON string under the "data" key.
                        JObject jsonData = JObject.FromObject(new { selectedWagonPacket, atdestination = true });
                        var nextActivity = new Intent(this, typeof(Rail_AddDocketActivity));
                        nextActivity.PutExtra("data", jsonData.ToString());
                        StartActivity(nextActivity);
                        OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
                    }
                }
            }
        }
        /// <summary>
        /// An open navigation drawer is closed first, so the back key only leaves the screen once
        /// the drawer is shut.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
