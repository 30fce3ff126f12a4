/*
 * Sets up the yard landing screen: a fixed list of eight menu entries, each showing one string
 * resource, with a tap on an entry starting the matching yard screen. The click handler chooses
 * the screen by the tapped position, not by the entries' ID values, so the order of the items in
 * OnCreate must match the cases in the switch. Back closes the open navigation drawer before it
 * leaves the screen.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Widget;
using Android.Content;
using Android.Views;
using LMSMobile.Classes;
using AndroidX.DrawerLayout.Widget;

namespace LMSMobile
{
    //Yard landing screen
    [Activity(Theme = "@style/AppTheme",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Yard_YardMenuActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.yard_yardmenulayout);          
            // Kept in a field so that OnBackPressed can check and close the drawer.
            drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.drawer_layout);
            var header = new CommonHeader(this, GetString(Resource.String.Yard_Menu_Title), drawerLayout, false, false);
            var lstmenuitem = FindViewById<ListView>(Resource.Id.lstmenuitem);

            // Positions 0 to 7 of this list are what the click switch reads. The IDs 1 to 8 set
            // here are not used by the handler, so adding or reordering an entry means changing
            // the switch as well.
            List<CustomList> items = new List<CustomList>();
            items.Add(new CustomList { ID = 1, Displaydata = new string[] {GetString(Resource.String.Yard_Menu_Title_SeeTasks) }, ItemType = CustomList.ListType.MenuItem });           
            items.Add(new CustomList { ID = 2, Displaydata = new string[] { GetString(Resource.String.ROW_Rowmenu_Title) }, ItemType = CustomList.ListType.MenuItem });
            items.Add(new CustomList { ID = 3, Displaydata = new string[] { GetString(Resource.String.Yard_Menu_Title_CheckScale) }, ItemType = CustomList.ListType.MenuItem });
            items.Add(new CustomList { ID = 4, Displaydata = new string[] { GetString(Resource.String.Yard_QualityMenutTile) }, ItemType = CustomList.ListType.MenuItem });
            items.Add(new CustomList { ID = 5, Displaydata = new string[] { GetString(Resource.String.Yard_RejectUnrejectTile) }, ItemType = CustomList.ListType.MenuItem });
            items.Add(new CustomList { ID = 6, Displaydata = new string[] { GetString(Resource.String.Yard_RegradeTile) }, ItemType = CustomList.ListType.MenuItem });
            items.Add(new CustomList { ID = 7, Displaydata = new string[] { GetString(Resource.String.Yard_ProgssiveDocket) }, ItemType = CustomList.ListType.MenuItem });
            items.Add(new CustomList { ID = 8, Displaydata = new string[] { GetString(Resource.String.Yard_ScalingAuditTile) }, ItemType = CustomList.ListType.MenuItem });



            // LstAdapter renders each CustomList from its Displaydata and ItemType.
            var adapter = new LstAdapter(this, items);
            lstmenuitem.Adapter = adapter;
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;


        }

        /// <summary>
        /// Each position from 0 to 7 starts one activity. The task list at position 0, for example,
        /// opens Yard_TasksActivity.
        /// </summary>
        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            switch (e.Position)
            {
                case 0:
                    Intent mytasks = new Intent(this, typeof(Yard_TasksActivity));
                    StartActivity(mytasks);
                    break;
                case 1:
                    Intent row = new Intent(this, typeof(Row_RowMenuActivity));
                    StartActivity(row);
                    break;



                case 2:
                    Intent checkscale = new Intent(this, typeof(Yard_CheckScaleActivity));
                    StartActivity(checkscale);
                    break;

                case 3:
                    Intent yardq = new Intent(this, typeof(Yard_QualityMenuActivity));
                    StartActivity(yardq);
                    break;

                case 4:
                    Intent Rejectinfo = new Intent(this, typeof(Yard_RejectUnrejectActivity));
                    StartActivity(Rejectinfo);
                    break;

                case 5:
                    Intent Regrade = new Intent(this, typeof(Yard_RegradeActivity));
                    StartActivity(Regrade);
                    break;

                case 6:
                    Intent progressivedc = new Intent(this, typeof(Yard_ProgressiveDCRowlistActivity));
                    StartActivity(progressivedc);
                    break;

                case 7:
                    Intent yrdscaling = new Intent(this, typeof(Yard_ScalingAuditActivity));
                    StartActivity(yrdscaling);
                    break;


            }
            // Runs after the switch for every tap, so the fade also applies to the activity that
            // was just started.
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        public override void OnBackPressed()
        {

            // With the drawer open, Back only closes it, and a second Back leaves the menu.
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {

                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
