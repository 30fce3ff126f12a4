/*
 * Builds the rail menu for the user's current location from a source/destination list passed in as
 * JSON. The menu shows dispatch entries, receive entries, both, or closes itself when neither
 * applies. OnCreate deserializes the "data" extra into a static list, and OnResume rebuilds the
 * menu each time the screen returns while a user is logged in. RailEnabled reads that static list
 * and is also called by Rail_ReceiveActivity; while the list is null, every rail option reads as
 * disabled. Clicks map the fixed item numbers 1–6 to their screens.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Android.Widget;
using System.Collections.Generic;
using LMSMobile.Classes;
using LMSShared.Model;
using Android.Views;
using Android.Content;
using Newtonsoft.Json;
using System.Linq;

namespace LMSMobile
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class Rail_RailMenuActivity : AppCompatActivity
    {
        /// <summary>
        /// Static so other activities can check rail access through RailEnabled; it is replaced
        /// each time this activity is created.
        /// </summary>
        public static List<SoureAndDestination> SoureAndDestinationList { get; set; }
        DrawerLayout drawerLayout;
        ListView lstmenuitem;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.RailMenuHolder);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout1);
            CommonHeader common = new CommonHeader(this, GetString(Resource.String.Rail), drawerLayout);
            lstmenuitem = FindViewById<ListView>(Resource.Id.lstRaillmenuitem);
            SoureAndDestinationList = JsonConvert.DeserializeObject<List<SoureAndDestination>>(Intent.GetStringExtra("data"));
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;
        }
        protected override void OnResume()
        {
            // The menu is only built with a logged-in user, because RailEnabled dereferences
            // CurrentUser and LastLocationId.Value.
            if (MainActivity.CurrentUser != null)
            {
                bindrailmenu();
            }
            base.OnResume();
        }
        /// <summary>
        /// Returns whether dispatch is enabled and reports receive access through ReceiveRail.
        /// Dispatch needs an entry whose LocationID is the user's last location and whose Rail flag
        /// is set. Receive needs an entry whose DispatchLocationID is that location, with the Rail
        /// flag ignored. Both branches set ReceiveRail the same way, so the two results are
        /// independent. Example: with entries {LocationID 7, Rail true} and {DispatchLocationID 9},
        /// a user at 7 gets true/false and a user at 9 gets false/true.
        /// </summary>
        public static bool RailEnabled(out bool ReceiveRail)
        {
            bool RailDispatchEnabled = false;
            ReceiveRail = false;
            if (SoureAndDestinationList != null)
            {
                // Nullable .Value throws if LastLocationId has no value, so callers need a user
                // with a last location set.
                List<SoureAndDestination> DispatchList = SoureAndDestinationList.Where(s => s.LocationID == MainActivity.CurrentUser.LastLocationId.Value && s.Rail).ToList();
                List<SoureAndDestination> ReceiveList = SoureAndDestinationList.Where(s => s.DispatchLocationID == MainActivity.CurrentUser.LastLocationId.Value).ToList();
                if (DispatchList.Count > 0)
                {
                    RailDispatchEnabled = true;
                    if (ReceiveList.Count > 0)
                    {
                        ReceiveRail = true;
                    }
                }
                else if (ReceiveList.Count > 0)
                {
                    ReceiveRail = true;
                }
            }
            return RailDispatchEnabled;
        }
        void bindrailmenu()
        {

            bool RaildispatchEnabled = RailEnabled(out bool ReceiveRail);
            List<CustomList> lst = new List<CustomList>();
            if (RaildispatchEnabled)
            {
                // These item numbers must stay in step with the cases in Lstmenuitem_ItemClick,
                // which switches on the clicked item's id.
                lst.Add(new CustomList { ID = 1, Displaydata = new string[] { GetString(Resource.String.ManageRakes) }, ItemType = CustomList.ListType.MenuItem });
                lst.Add(new CustomList { ID = 2, Displaydata = new string[] { GetString(Resource.String.Docket) }, ItemType = CustomList.ListType.MenuItem });
                lst.Add(new CustomList { ID = 3, Displaydata = new string[] { GetString(Resource.String.MstDispatch) }, ItemType = CustomList.ListType.MenuItem });
            }
            if (ReceiveRail)
            {

                lst.Add(new CustomList { ID = 4, Displaydata = new string[] { GetString(Resource.String.DocketToEmptyPkt) }, ItemType = CustomList.ListType.MenuItem });
                lst.Add(new CustomList { ID = 5, Displaydata = new string[] { GetString(Resource.String.MstCollect) }, ItemType = CustomList.ListType.MenuItem });
                lst.Add(new CustomList { ID = 6, Displaydata = new string[] { GetString(Resource.String.ReceiveWagon) }, ItemType = CustomList.ListType.MenuItem });
            }
            LstAdapter adapter = new LstAdapter(this, lst);
            lstmenuitem.Adapter = adapter;
            // With neither group enabled, an empty adapter is set and the activity closes itself,
            // so the user never sees a blank menu.
            if (!RaildispatchEnabled && !ReceiveRail)
            {
                Finish();
            }
        }
        void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            switch (e.Id)
            {
                case 1:
                    Intent intent = new Intent(this, typeof(Rail_ManageRakesActivity));
                    StartActivity(intent);
                    break;
                case 2:
                    Intent intent1;
                    // Takes IsDepot of the first user location matching LastLocationId; if no
                    // location matches, FirstOrDefault yields false and the docket screen opens.
                    var depot = MainActivity.CurrentUser.UserLocations.Where(l => l.ID == MainActivity.CurrentUser.LastLocationId).Select(l => l.IsDepot).FirstOrDefault();
                    if (depot)
                    {
                        intent1 = new Intent(this, typeof(Rail_DepotWagonActivity));
                    }
                    else
                    {
                        intent1 = new Intent(this, typeof(Rail_DocketActivity));
                    }
                    StartActivity(intent1);
                    break;
                case 3:
                    Intent intent2 = new Intent(this, typeof(Rail_ManifestActivity));
                    // Dispatch and collect share the manifest screen; "atdestination" false here
                    // and true for item 5 tells it which side it serves.
                    intent2.PutExtra("atdestination", false);
                    StartActivity(intent2);
                    break;
                case 4:
                    Intent intent3 = new Intent(this, typeof(Rail_DocketToEmptyPktActivity));
                    StartActivity(intent3);
                    break;
                case 5:
                    Intent intent4 = new Intent(this, typeof(Rail_ManifestActivity));
                    intent4.PutExtra("atdestination", true);
                    StartActivity(intent4);
                    break;
                case 6:
                    Intent intent5 = new Intent(this, typeof(Rail_ReceiveActivity));
                    StartActivity(intent5);
                    break;
            }
            // The slide transition runs after every click, including an id that matches no case.
            OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
        }
        public override void OnBackPressed()
        {
            // Back first closes an open navigation drawer and only leaves the screen when the
            // drawer is already shut.
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
                base.OnBackPressed();
        }
    }
}
