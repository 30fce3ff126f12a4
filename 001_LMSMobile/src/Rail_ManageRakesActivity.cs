/*
 * Lists the rail rakes visible to the current user in an expandable list, and opens the rake
 * editor for new or fully assigned rakes. On each resume it builds principal and dispatch-location
 * lists from the user's data for their last location. It fetches rakes from the web service and
 * pairs every rake with one shared carrier of those lists as its child data. Expanding a rake
 * whose wagons all have a destination collapses it again and opens Rail_AddWagonActivity with that
 * rake. Otherwise the rake stays expanded and shows its child data.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Android.Widget;
using System.Collections.Generic;
using LMSMobile.Classes;
using LMSShared.Model;
using Android.Views;
using System;
using System.Linq;
using LMSShared.Classes;
using Newtonsoft.Json;
using Android.Content;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Rail_ManageRakesActivity : AppCompatActivity
    {
        ProgressBar pgbar;
        ExpandableListView lvExpandable;
        DrawerLayout drawerLayout;
        ExpandableListAdapter expandableListAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Rail_ManageRakesLayout);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            new CommonHeader(this, GetString(Resource.String.ManageRake), drawerLayout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            lvExpandable = FindViewById<ExpandableListView>(Resource.Id.lvExpandable);
            lvExpandable.GroupExpand += LvExpandable_GroupExpand;

        }

        /// <summary>
        /// LastLocationId is read with .Value throughout, so this assumes the current user has a
        /// last location set.
        /// </summary>
        private async void getrakes()
        {
            pgbar.Visibility = ViewStates.Visible;
            List<DatabaseEntity> principals = new List<DatabaseEntity>();
            // Only companies whose LocationID and EnabledLocationId both equal the user's last
            // location become principals.
            foreach (UserCompany entity in MainActivity.CurrentUser.UserCompanyList.Where(uc => (uc.LocationID == MainActivity.CurrentUser.LastLocationId.Value && uc.EnabledLocationId == MainActivity.CurrentUser.LastLocationId.Value)))
            {
                principals.Add(new DatabaseEntity { ID = entity.ID, FullName = entity.FullName });
            }
            List<DatabaseEntity> dispatchlocationlist = new List<DatabaseEntity>();
            // Rail source-and-destination entries for the current location are mapped to the
            // user's own locations by DispatchLocationID; entries with no matching user location
            // are dropped.
            foreach (SoureAndDestination item in Rail_RailMenuActivity.SoureAndDestinationList.Where(d => d.LocationID == MainActivity.CurrentUser.LastLocationId.Value && d.Rail))
            {
                UserLocation loc = MainActivity.CurrentUser.UserLocations.Where(l => l.ID == item.DispatchLocationID).FirstOrDefault();
                if (loc != null)
                {
                    dispatchlocationlist.Add(new DatabaseEntity { ID = loc.ID, FullName = loc.FullName });
                }
            }
            List<RakeResult> RakeResults = await WebService.GetRakes();
            List<JRakeResult> jRakeResults = new List<JRakeResult>();
            // Rakes are reduced to one per ID, and a null ID becomes 0 in the copy.
            foreach (RakeResult rakeResult in RakeResults.DistinctBy(r => r.ID))
            {

                jRakeResults.Add(new JRakeResult
                {
                    ID = rakeResult.ID.GetValueOrDefault(),
                    DestinationLocationID = rakeResult.DestinationLocationID,
                    PrincipalID = rakeResult.PrincipalID,
                    RailOperatorID = rakeResult.RailOperatorID,
                    RakeName = rakeResult.RakeName,
                    RakeWagonCount = rakeResult.RakeWagonCount,
                    WagonsWithDestination = rakeResult.WagonsWithDestination,
                    RecipientMarshallerID = rakeResult.RecipientMarshallerID
                });
            }
            // Every rake key maps to the same mPDCarrier instance, so all expanded groups share
            // one principal list and one destination list.
            Dictionary<int, MrshlrPPLDestCarrier> RakeMrshlrChild = new Dictionary<int, MrshlrPPLDestCarrier>();
            MrshlrPPLDestCarrier mPDCarrier = new MrshlrPPLDestCarrier
            {
                PrincipalList = principals,
                DestinationList = dispatchlocationlist,
                IsRail = true
            };
            foreach (JRakeResult item in jRakeResults)
            {
                // The key check prevents Add from throwing on repeated IDs, for example when two
                // rakes both had null IDs and both became 0.
                if (!RakeMrshlrChild.Any(r => r.Key == item.ID))
                {
                    RakeMrshlrChild.Add(item.ID,
                    mPDCarrier
                    );
                }
            }
            expandableListAdapter = new ExpandableListAdapter(this, jRakeResults, RakeMrshlrChild);
            lvExpandable.SetAdapter(expandableListAdapter);

            pgbar.Visibility = ViewStates.Gone;
        }


        private void LvExpandable_GroupExpand(object sender, ExpandableListView.GroupExpandEventArgs e)
        {
            var item = expandableListAdapter.GetGroup(e.GroupPosition);
            JRakeResult jrake = item as JRakeResult;
            if (jrake != null)
            {
                // A rake with 20 wagons and 20 wagons with a destination opens the editor. With 20
                // and 15 it stays expanded to show its child data.
                if (jrake.RakeWagonCount == jrake.WagonsWithDestination)
                {                    
                    lvExpandable.CollapseGroup(e.GroupPosition);
                    // Wagon counts are not copied, so the editor receives only the rake's
                    // identifying and assignment fields.
                    RakeResult selectedRake = new RakeResult
                    {
                        ID = jrake.ID,
                        RakeName = jrake.RakeName,
                        PrincipalID = jrake.PrincipalID,
                        DestinationLocationID = jrake.DestinationLocationID,
                        RailOperatorID = jrake.RailOperatorID,
                        RecipientMarshallerID = jrake.RecipientMarshallerID
                    };
                    editRake(selectedRake);
                }
                
            }
        }

        /// <summary>
        /// Rakes are refetched on every resume, so changes made in the editor show up on return;
        /// without a current user nothing loads.
        /// </summary>
        protected override void OnResume()
        {
            if (MainActivity.CurrentUser != null)
            {
                if (!Rail_RailMenuActivity.RailEnabled(out bool isRail))
                    Finish();
                else
                    getrakes();
            }
            base.OnResume();
        }

        /// <summary>
        /// The export lets the layout bind a click handler to this method by name.
        /// </summary>
        [Java.Interop.Export("btnaddrakeClicked")]
        public void btnaddrakeClicked(View v)
        {
            // An empty RakeResult tells the editor to create a new rake rather than edit one.
            editRake(new RakeResult());
        }
        public void editRake(RakeResult rake)
        {
            Bundle bundle = new Bundle();

            // The rake travels as JSON under the "rake" extra, so the editor must deserialise it
            // from that key.
            string jsonRake = JsonConvert.SerializeObject(rake);
            bundle.PutString("rake", jsonRake);
            var nextActivity = new Intent(this, typeof(Rail_AddWagonActivity));
            nextActivity.PutExtras(bundle);
            StartActivity(nextActivity);
            OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);

        }

        public override void OnBackPressed()
        {
            // The drawer is looked up again here instead of reusing the field set in OnCreate; an
            // open drawer is closed before back leaves the screen.
            DrawerLayout drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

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
