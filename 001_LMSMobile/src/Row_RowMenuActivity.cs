/*
 * Menu for row tasks with three entries: add a row, set rows empty, and close rows. Clicks are
 * dispatched on list position, so the order of entries in the list must match the switch. Position
 * 0 opens Row_AddRowActivity, and positions 1 and 2 open Row_ChangeRowstatusActivity with the
 * "data" extra true or false.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using System.Collections.Generic;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Row_RowMenuActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.row_rowmenu);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            CommonHeader common = new CommonHeader(this, this.GetString(Resource.String.row_rowmenu_title), drawerLayout);
            ListView lstmenuitem = FindViewById<ListView>(Resource.Id.lstmenuitem);

            var list = new List<CustomList>();
            // Click handling goes by position, not by these IDs, so reordering entries changes
            // which screen each one opens.
            list = new List<CustomList>
            {
                new CustomList() { ID = 1, Displaydata = new [] { this.GetString(Resource.String.row_addrow_title) }, ItemType = CustomList.ListType.MenuItem },
                new CustomList() { ID = 2, Displaydata = new [] { this.GetString(Resource.String.common_set) }, ItemType = CustomList.ListType.MenuItem },
                new CustomList() { ID = 3, Displaydata = new [] { this.GetString(Resource.String.common_close) }, ItemType = CustomList.ListType.MenuItem }
            };

            LstAdapter menuadp = new LstAdapter(this, list);
            lstmenuitem.Adapter = menuadp;
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;
        }

        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            switch (e.Position)
            {
                case 0:
                    Intent i3 = new Intent(this, typeof(Row_AddRowActivity));
                    this.StartActivity(i3);
                    break;
                case 1:
                    Intent i4 = new Intent(this, typeof(Row_ChangeRowstatusActivity));
                    // true selects the set-empty mode of the status screen, and false at position
                    // 2 selects open/close.
                    i4.PutExtra("data", true);
                    this.StartActivity(i4);
                    break;
                case 2:
                    Intent i5 = new Intent(this, typeof(Row_ChangeRowstatusActivity));
                    i5.PutExtra("data", false);
                    this.StartActivity(i5);
                    break;
            }
            // The slide transition runs after every click, including a position outside 0 to 2
            // where no activity is started.
            this.OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom);
        }

        public override void OnBackPressed()
        {
            // The drawer is looked up again by its resource ID instead of reusing the field; both
            // refer to the same layout view.
            var drawerLayout = FindViewById(Resource.Id.drawer_layout) as DrawerLayout;
            if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            else
                base.OnBackPressed();
        }
    }
}
