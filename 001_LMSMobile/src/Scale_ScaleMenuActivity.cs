/*
 * Top-level scaling menu: a fixed three-item list whose taps open the pre-scale, length check or
 * log lookup screens, all inside a drawer layout. Header setup is wrapped so a failure there is
 * reported through the error-email service instead of stopping the screen. The back key closes an
 * open drawer before it leaves the activity.
 */
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using LMSMobile.Classes;
using System.Collections.Generic;
using LMSShared.Model;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using Android.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class Scale_ScaleMenuActivity : AppCompatActivity
	{
        /// <summary>
        /// Assigned only when header setup gets that far; the back handler looks the drawer up
        /// again on its own rather than using this field.
        /// </summary>
        private DrawerLayout drawerLayout;
        protected override void OnCreate(Bundle savedInstanceState)
		{
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ScaleMenu);
            var lstmenuitem = (ListView)FindViewById(Resource.Id.listpanel);   // linking listview widget with its id
            List<CustomList> _lst = new List<CustomList>();
			// Items are added in display order, and the click handler switches on list position
			// rather than on ID, so reordering here needs the same change in the switch.
			_lst.Add(new CustomList() { ID = 1, Displaydata = new string[] { GetString(Resource.String.startscaling) }, ItemType = CustomList.ListType.MenuItem });
			_lst.Add(new CustomList() { ID = 2, Displaydata = new string[] { GetString(Resource.String.LengthCheck) }, ItemType = CustomList.ListType.MenuItem });
            _lst.Add(new CustomList() { ID = 3, Displaydata = new string[] { GetString(Resource.String.logexsplookup) }, ItemType = CustomList.ListType.MenuItem });
            var adapter = new LstAdapter(this, _lst);
            lstmenuitem.Adapter = adapter;
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;
            try
            {
                drawerLayout = (DrawerLayout)FindViewById(Resource.Id.drawer_layout);
                CommonHeader obj = new CommonHeader(this, GetString(Resource.String.Scale), drawerLayout, false, false);
            }
            catch (Exception ex)
            {
                // The exception message is mailed under a fixed context label, and OnCreate then
                // returns normally with the list already wired up.
                WebService.SendErrorEmail("Scale_ScaleMenuActivity OnStart", ex.Message);
            }
        }

        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            switch (e.Position)
            {
                case 0:   //start scaling
                    var obj = new Intent(this, typeof(Scale_PreScaleActivity));
                    this.StartActivity(obj);
                    break;
                case 1:  //Lengthcheck
                    var obj3 = new Intent(this, typeof(Scale_LengthCheckActivity));
                    this.StartActivity(obj3);
                    break;
                case 2:  //log lookup
                    var obj2 = new Intent(this, typeof(Scale_LoglookupActivity));
                    this.StartActivity(obj2);
                    break;
            }
            // Runs after every tap, applying the right_in/left_out transition to whichever screen
            // was just started.
            OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
        }

        public override void OnBackPressed()
        {
            DrawerLayout drawerLayout = (DrawerLayout)FindViewById(Resource.Id.drawer_layout);
            // While the navigation drawer is open, back only closes it; otherwise the default back
            // behaviour leaves the activity.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
                return;
            }
            base.OnBackPressed();
        }
    }
}
