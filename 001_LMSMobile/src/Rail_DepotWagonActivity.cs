/*
 * Shows the wagons at the depot in a list. Each time the screen resumes with a signed-in user, it
 * loads them from the web service if rail is enabled and closes the screen if not. An intent flag
 * can narrow the list to wagons with at least one packet that has no load-location docket or is
 * not scanned. The back key closes an open drawer before leaving the screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using System.Collections.Generic;
using System.Linq;
namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Rail_DepotWagonActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        private ProgressBar pgbar;
        private ListView lstRakeWagon;

        private bool OnlyUnscaledOREmptypkts;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Rail_depotWagon);
            drawerLayout = (DrawerLayout)FindViewById(Resource.Id.drawer_layout);
            CommonHeader header = new CommonHeader(this, GetString(Resource.String.MainActivity_lbl_rail_depotWagon), drawerLayout, false);
            pgbar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
            lstRakeWagon = FindViewById<ListView>(Resource.Id.lstRakeWagon);

            // The flag defaults to false when the extra is absent, and then every wagon is shown.
            this.OnlyUnscaledOREmptypkts = Intent.GetBooleanExtra("OnlyUnscaledOREmptypkts", false);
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
                    getwagons();
                }
            }
            // With no signed-in user neither branch runs, so the list stays as it was.
            base.OnResume();
        }

        async void getwagons()
        {

            pgbar.Visibility = Android.Views.ViewStates.Visible;
            var WagonDepotList = await WebService.GetWagonsAtDepot();

            if(OnlyUnscaledOREmptypkts)
                WagonDepotList = WagonDepotList.Where(w => w.Packets.Any(p => !p.LoadLocationDocketID.HasValue || p.Scanned == 0)).ToList();

            var adapter = lstRakeWagon.Adapter as DynamicListAdapter;
            // After the first load the adapter is reused and refreshed in place. Only the first
            // load creates an adapter and resets the static selected packet ID to 0.
            if (adapter != null)
            {
                adapter.Items = new List<WagonAtDepot>();
                adapter.Items = WagonDepotList;
                adapter.NotifyDataSetChanged();
            }
            else
            {
                var lstAdapter = new DynamicListAdapter(this, WagonDepotList);
                DynamicListAdapter.SelectedPktId = 0;
                lstRakeWagon.Adapter = lstAdapter;
            }
            pgbar.Visibility = Android.Views.ViewStates.Gone;
        }

        public override void OnBackPressed()
        {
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
