/*
 * Lists the wagons of the active rake with their packet counts and opens the docket screen for a
 * tapped wagon. On each resume with a signed-in user and rail enabled, it reloads the wagons into
 * WagonLoadList and rebuilds the list adapter. A tap looks up the wagon in that field by the
 * tapped row's ID, which getrakes sets to the WagonLoadID. The last tapped wagon stays in
 * selectedWagonPacket, so the rebuilt list marks it as selected on return.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Rail_DocketActivity : AppCompatActivity
    {
        ProgressBar pgbar;

        DrawerLayout drawerLayout;

        ListView lstRakeWagon;
        /// <summary>
        /// Starts empty so a tap before the first load finds no wagon.
        /// </summary>
        List<WagonsForActiveRake> WagonLoadList = new List<WagonsForActiveRake>();
        /// <summary>
        /// Starts as an empty instance rather than null, so getrakes can read its WagonLoadID
        /// before any tap.
        /// </summary>
        WagonsForActiveRake selectedWagonPacket = new WagonsForActiveRake();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            SetContentView(Resource.Layout.Rail_dcoket);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.progressBar1);

            CommonHeader header = new CommonHeader(this, GetString(Resource.String.MainActivity_lbl_rail_depotWagon), drawerLayout, false);

            lstRakeWagon = FindViewById<ListView>(Resource.Id.lstRakeWagon);
            lstRakeWagon.ItemClick += LstRakeWagon_ItemClick;
        }
        private void LstRakeWagon_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var listView = sender as ListView;
            if (listView != null)
            {
                var adapter = listView.Adapter as LstAdapter;
                if (adapter != null)
                {
                    foreach (var item in adapter.Items)
                    {
                        // Each row's Selected flag comes from comparing its ID with e.Id, so only
                        // rows with the tapped ID are marked.
                        item.Selected = item.ID == e.Id;
                    }
                    adapter.NotifyDataSetChanged();


                    // When no loaded wagon has this ID, nothing is opened.
                    selectedWagonPacket = WagonLoadList.Where(w => w.WagonLoadID == e.Id).FirstOrDefault();
                    if (selectedWagonPacket != null){

                        // The next screen reads the wagon under "selectedWagonPacket" and
                        // "atdestination" set to false. It gets these as one JSON string extra.
                        JObject obj = JObject.FromObject(new { selectedWagonPacket, atdestination = false });

                        Intent intent = new Intent(this, typeof(Rail_AddDocketActivity));
                        intent.PutExtra("data", obj.ToString());

                        StartActivity(intent);
                        // The slide animation is set after StartActivity so it applies to this
                        // transition.
                        OverridePendingTransition(Resource.Animation.in_from_left, Resource.Animation.out_to_left);
                    }



                }
            }
        }

        protected override void OnResume()
        {

            if (MainActivity.CurrentUser != null)
            {
                if (!LMSMobile.Rail_RailMenuActivity.RailEnabled(out _))
                {
                    Finish();
                }
                else
                {
                    // Runs on every resume, so returning from the docket screen reloads the
                    // counts.
                    getrakes();
                }
            }


            base.OnResume();
        }

        async void getrakes()
        {
            pgbar.Visibility = Android.Views.ViewStates.Visible;
            WagonLoadList = await WebService.GetWagonsForActiveRake();
            var items = new List<CustomList>();
            foreach (var p in WagonLoadList)
            {
                // Each row shows the wagon number, the log-spec packet count, its colour string
                // and the log-count packet count, in that order; the display slots depend on this
                // order.
                items.Add(new CustomList
                {
                    ID = p.WagonLoadID,
                    Displaydata = new string[] { p.WagonNumber, p.PacketCountWithLogSpec.ToString(), p.PacketCountWithLogSpecColour, p.PacketCountWithLogCount.ToString() },
                    ItemType = CustomList.ListType.WagonItem,
                    Selected = selectedWagonPacket.WagonLoadID == p.WagonLoadID
                });

            }


            // A new adapter replaces the old one on each load instead of refreshing the existing
            // one.
            var customAdapter = new LstAdapter(this, items);
            lstRakeWagon.Adapter = customAdapter;
            pgbar.Visibility = Android.Views.ViewStates.Gone;
        }

        public override void OnBackPressed()
        {

            // The back key first closes an open drawer and leaves the screen only when no drawer
            // is open.
            if (this.drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                this.drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
