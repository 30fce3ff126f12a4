/*
 * Lists the current user's locations and lets the user switch to one. OnCreate turns each entry of
 * MainActivity.CurrentUser.UserLocations into a list row in the same order, so a tapped row's
 * position indexes straight back into that collection. When a row is tapped and the network is
 * available, the chosen location's names and docket flags are copied onto the shared CurrentUser,
 * WebService.AddUserData is awaited, and the screen closes. Without a network, an error sound and
 * a toast are shown instead.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System;
using System.Collections.Generic;
using LMSMobile.Classes;
using LMSShared;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ChangeLocationActivity : Activity
    {
        private ListView lstlocations;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.change_location);
            lstlocations = FindViewById<ListView>(Resource.Id.lstlocations);

            List<CustomList> customlist = new List<CustomList>();
            foreach (LMSShared.Model.UserLocation location in MainActivity.CurrentUser.UserLocations)
            {
                // Each row shows the full name and then the short name; the ID is converted to int
                // for the list row only.
                customlist.Add(new CustomList()
                {
                    ID = Convert.ToInt32(location.ID),
                    Displaydata = new string[] { location.FullName, location.ShortName },
                    ItemType = CustomList.ListType.LocationItem
                });
            }

            LstAdapter lstadapter = new LstAdapter(this, customlist);
            lstlocations.Adapter = lstadapter;
            lstlocations.ItemClick += Lstlocations_ItemClick;

            // The header title is the location currently in use, not a fixed string.
            CommonHeader commonHeader = new CommonHeader(this, MainActivity.CurrentUser.LocationFullName);

        }

        private async void Lstlocations_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Guards against a position beyond the location count; such a tap does nothing.
            if (MainActivity.CurrentUser.UserLocations.Count > e.Position)
            {
                if (MainActivity.NetworkAvailable(this))
                {
                    var userloaction = MainActivity.CurrentUser.UserLocations[e.Position];
                    // CurrentUser is updated before AddUserData is awaited, so anything that reads
                    // it during that call sees the newly chosen location.
                    MainActivity.CurrentUser.LastLocationId = userloaction.ID;
                    MainActivity.CurrentUser.LocationFullName = userloaction.FullName;
                    MainActivity.CurrentUser.LocShortName = userloaction.ShortName;
                    MainActivity.CurrentUser.OnlyTruckOutDocket = userloaction.OnlyTruckOutDocket;
                    MainActivity.CurrentUser.OnlyTruckInDocket = userloaction.OnlyTruckInDocket;
                    MainActivity.CurrentUser.OnlyRailInDocket = userloaction.OnlyRailInDocket;
                    MainActivity.CurrentUser.OnlyRailOutDocket = userloaction.OnlyRailOutDocket;
                    await WebService.AddUserData();
                    Finish();
                }
                else
                {
                    Sound sound = new Sound();
                    sound.PlayCustomSound(Sound.Type.Error);
                    CustomToast customToast = new CustomToast();
                    customToast.DispatchNotification(this, GetString(Resource.String.txtNetworkConmsg), Sound.Type.Error);
                }
            }
        }

    }
}
