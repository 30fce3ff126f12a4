/*
 * Shows the quality menu: a drawer layout with a shared header and a list of five menu entries,
 * each of which opens a quality-control screen when tapped. OnCreate builds the list once and
 * hands it to LstAdapter. The click handler picks a screen by the tapped row's position, so the
 * order of entries in the list and the order of cases in the switch must match. The back button
 * closes the navigation drawer first and leaves the screen only when the drawer is already closed.
 */
using Android.App;
using Android.OS;
using AndroidX.DrawerLayout.Widget;
using AndroidX.AppCompat.App;
using LMSMobile.Classes;
using System;
using Android.Widget;
using Android.Content;
using System.Collections.Generic;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Yard_QualityMenuActivity : AppCompatActivity
    {
        /// <summary>
        /// Kept as a field because OnBackPressed needs it to check and close the drawer.
        /// </summary>
        private DrawerLayout drawerLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.LMS_QualityMenu);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

            // The returned header is not kept in a field, and nothing else in this class refers to
            // it.
            var header = new CommonHeader(this, GetString(Resource.String.lbl_quality), drawerLayout, false);

            var lstmenuitem = FindViewById<ListView>(Resource.Id.lstmenuitem);
            // The IDs (1, 2, 4, 5, 6) are not used for navigation. The click handler goes by list
            // position, so the nth entry here opens case n-1 below.
            List<CustomList> lst = new List<CustomList>
                {
                new CustomList
                {
                    //QC Whole Log
                    ID = 1,
                    Displaydata = new string[] { GetString(Resource.String.lbl_qc_wholelog) },
                    ItemType= CustomList.ListType.MenuItem
                },
                new CustomList
                {
                    //QC Log
                    ID = 2,
                    Displaydata = new string[] { GetString(Resource.String.lbl_qc_log) },
                    ItemType = CustomList.ListType.MenuItem
                },
                new CustomList
                {
                    //QC Check Scale
                    ID = 4,
                    Displaydata = new string[] { GetString(Resource.String.lbl_qc) + " " + GetString(Resource.String.lbl_checkscale) },
                    ItemType = CustomList.ListType.MenuItem
                },
                new CustomList
                {
                    //Reject/Unreject
                    ID = 5,
                    Displaydata = new string[] { GetString(Resource.String.lbl_rejectunreject) },
                    ItemType= CustomList.ListType.MenuItem
                },
                new CustomList
                {
                    //Change Log Spec
                    ID = 6,
                    Displaydata = new string[] { GetString(Resource.String.lbl_changelogspec) },
                    ItemType= CustomList.ListType.MenuItem
                }
            };
            lstmenuitem.Adapter = new LstAdapter(this, lst);
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;
        }


        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Position is zero-based. For example, tapping the third row (ID 4, check scale) gives
            // 2, which opens Yard_QCCheckScaleActivity.
            switch (e.Position)
            {
                case 0:
                    // Wholelog
                    Intent whollog = new Intent(this, typeof(Yard_QCActivity));
                    StartActivity(whollog);
                    break;
                case 1:
                    // Log
                    Intent log = new Intent(this, typeof(Yard_QCCondtionsActivity));
                    StartActivity(log);
                    break;
                case 2:
                    //QC CheckScale
                    Intent checkscale = new Intent(this, typeof(Yard_QCCheckScaleActivity));
                    StartActivity(checkscale);
                    break;
                case 3:
                    // Reject/Unreject
                    Intent rej = new Intent(this, typeof(Yard_RejectUnrejectActivity));
                    // Reject/unreject and change log spec can be opened from other places too. The
                    // "quality" extra marks the launch as coming from this menu, and
                    // Yard_RegradeActivity reads it to choose its title and its lookup service.
                    rej.PutExtra("quality", true);
                    StartActivity(rej);
                    break;
                case 4:
                    // Change Log Spec
                    Intent logspec = new Intent(this, typeof(Yard_RegradeActivity));
                    logspec.PutExtra("quality", true);
                    StartActivity(logspec);
                    break;
            }
            // Applies a fade to the screen just started. It runs after the switch for every tapped
            // row.
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        public override void OnBackPressed()
        {
            // Back first closes an open drawer and stays on this screen. Only a back press with
            // the drawer closed leaves the screen.
            if (drawerLayout.IsDrawerOpen((int)Android.Views.GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)Android.Views.GravityFlags.Start);

            }
            else
            {
                base.OnBackPressed();
            }
        }

    }
}
