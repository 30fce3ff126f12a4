/*
 * Sets up the dispatched-dockets screen: it inflates the layout, builds the shared header with the
 * screen title and the navigation drawer, finds the progress bar, docket list, filter box and
 * undispatch button, and starts with the button disabled and the soft keyboard hidden.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using Newtonsoft.Json;

using LMSMobile.Classes;
using LMSShared;
using LMSShared.Model;
using System.Net.Http;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using Android.Media;
using static LMSMobile.Classes.CustomList;
using AndroidX.DrawerLayout.Widget;
using Android.Views;

namespace LMSMobile.DocketManagement
{
    /// <summary>
    /// Runs with AppTheme and is locked to portrait orientation.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Docket_DispatchedDocketListActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private ProgressBar pgbar;
        private ListView lstDockets;
        private EditText txtFilter;
        private Button btnundispatch;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.docket_dispatchdocketslist);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerlayout);
            // The header needs the drawer layout found on the line above, so that lookup has to
            // happen first.
            CommonHeader header = new CommonHeader(this, GetString(Resource.String.H_Dispatched_Dockets), drawerLayout);

            pgbar = FindViewById<ProgressBar>(Resource.Id.pBar);
            lstDockets = FindViewById<ListView>(Resource.Id.lstDocket);
            txtFilter = FindViewById<EditText>(Resource.Id.txtFilter);
            btnundispatch = FindViewById<Button>(Resource.Id.btnupdate);

            // OnCreate leaves the undispatch button disabled and never enables it.
            btnundispatch.Enabled = false;

            txtFilter.TextChanged += TxtFilter_TextChanged;

            // StateAlwaysHidden keeps the keyboard closed when the screen opens, even though the
            // filter EditText could take focus.
            this.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

        }

        private void TxtFilter_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
        }

        private void binddata()
        {
        }


        /// <summary>
        /// Export publishes the method to Java under this exact name, which lets a layout onClick
        /// attribute with the same name call it.
        /// </summary>
        [Java.Interop.Export("btnundispatchClicked")]
        public async void btnundispatchClicked(View v)
        {
        }
    }
}
