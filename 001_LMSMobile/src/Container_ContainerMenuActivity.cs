/*
 * Shows the container menu with five entries (receive, edit, inspect, seal and tasks) and opens
 * the matching activity with a slide transition when one is tapped. OnCreate builds the list rows,
 * which LstAdapter renders. The click handler maps the row position, not the row's ID, to an
 * activity. Pressing back closes the navigation drawer first when it is open.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using System;
using System.Collections.Generic;
using CustomList = LMSMobile.Classes.CustomList;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Container_ContainerMenuActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.mobile_container_containermenu);
            drawerLayout = (DrawerLayout)this.FindViewById(Resource.Id.drawer_layout);
            // The header is built after the drawer is found, because the drawer is passed into it.
            new CommonHeader(this, GetString(Resource.String.txtContainersmall), drawerLayout, false, false);
            var lstmenuitem = FindViewById<ListView>(Resource.Id.lstmenuitem);
            // Row order here must match the switch in Lstmenuitem_ItemClick, because that handler
            // reads e.Position: moving a row without moving its case opens the wrong screen. IDs
            // 1–5 equal position plus one, but the handler does not read them.
            List<CustomList> customlist = new List<CustomList>
            {
                new CustomList()
                {
                    ID = 1,
                    Displaydata = new string[] { GetString(Resource.String.txtReceive) },
                    ItemType = CustomList.ListType.MenuItem
                },
                new CustomList()
                {
                    ID = 2,
                    Displaydata = new string[] { GetString(Resource.String.txtEdit) },
                    ItemType = CustomList.ListType.MenuItem
                },
                new CustomList()
                {
                    ID = 3,
                    Displaydata = new string[] { GetString(Resource.String.txtinspect) },
                    ItemType = CustomList.ListType.MenuItem
                },
                new CustomList()
                {
                    ID = 4,
                    Displaydata = new string[] { GetString(Resource.String.txtseal) },
                    ItemType = CustomList.ListType.MenuItem
                   },
                    new CustomList()
                    {
                         ID = 5,
                          Displaydata = new string[] { GetString(Resource.String.txttask) },
                          ItemType = CustomList.ListType.MenuItem
                    }
            };


            LstAdapter lstadapter = new LstAdapter(this, customlist);
            lstmenuitem.Adapter = lstadapter;
            // The handler is attached after the adapter is set, so taps always resolve against the
            // five rows above.
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;
        }

        #region "Events"
        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            // Position 0 is the first row (receive) and 4 is the last (tasks); a position outside
            // 0–4 starts nothing but still applies the transition.
            switch (e.Position)
            {
                case 0:
                    Intent intentreceive = new Intent(this, typeof(Container_ReceiveContainerActivity));
                    this.StartActivity(intentreceive);
                    break;
                case 1:
                    Intent intentedit = new Intent(this, typeof(Container_EditContainerActivity));
                    this.StartActivity(intentedit);
                    break;
                case 2:
                    Intent intentaprvlreprvl = new Intent(this, typeof(Container_InspectContainerActivity));
                    this.StartActivity(intentaprvlreprvl);
                    break;
                case 3:
                    Intent intentseal = new Intent(this, typeof(Container_SealContainerActivity));
                    this.StartActivity(intentseal);
                    break;
                case 4:
                    Intent intenttask = new Intent(this, typeof(Container_TasksActivity));
                    this.StartActivity(intenttask);
                    break;


            }
            // The slide animation is set right after StartActivity, since
            // OverridePendingTransition must follow the start call to affect it.
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }


        #endregion

        public override void OnBackPressed()
        {

            // With the drawer open, back only closes it; with the drawer closed, the activity
            // finishes as normal.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start) == true)
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
