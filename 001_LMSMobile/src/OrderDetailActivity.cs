/*
 * Shows one inspection order in detail, together with its dated notes. OnCreate reads the order
 * passed as JSON in the "Order" extra and remembers the user's current location. Each OnResume
 * goes back if that location has changed. It then fetches the order's notes from the web service
 * and fills the labels. RowInspection opens the row selection screen for this order.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace LMSMobile
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class OrderDetailActivity : AppCompatActivity
    {
        private global::AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        private List<InspectionOrderDetail> InspectionOrderDetail = new List<InspectionOrderDetail>();
        private InspectionOrders Order = new InspectionOrders();
        /// <summary>
        /// Records the location at creation so that OnResume can tell whether the user has switched
        /// location since then.
        /// </summary>
        private string Location = "";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.LayoutOrderDetail);

            if (MainActivity.CurrentUser != null)
            {
                drawerLayout = (global::AndroidX.DrawerLayout.Widget.DrawerLayout)FindViewById(Resource.Id.DrawerLayout);
                new CommonHeader(this, "", drawerLayout, false, false);
                TextView header_location = (TextView)FindViewById(Resource.Id.txtLabelHeader);
                header_location.Text = "Order Detail";
                Location = MainActivity.CurrentUser.LocationFullName;
            }

            // The "Order" extra is set by InspectionOrdersActivity.
            Order = JsonConvert.DeserializeObject<InspectionOrders>(Intent.GetStringExtra("Order"));

        }

        protected override async void OnResume()
        {
            base.OnResume();
            if (MainActivity.CurrentUser != null)
            {
                if (Location != MainActivity.CurrentUser.LocationFullName)
                {
                    // When the location has changed, the screen goes back. The rest of this method
                    // still runs afterwards.
                    base.OnBackPressed();
                }

                // The notes are fetched again on every resume, using the ID of the passed order.
                InspectionOrderDetail = await WebService.GetOrderDetail(Order.ID);

                TextView txtFullName = (TextView)FindViewById(Resource.Id.txtFullName);
                txtFullName.Text = Order.FullName;

                TextView txtJobNumber = (TextView)FindViewById(Resource.Id.txtJobNumber);
                txtJobNumber.Text = Order.JobNumber;

                TextView txtVesselName = (TextView)FindViewById(Resource.Id.txtVesselName);
                txtVesselName.Text = Order.VesselName;

                TextView txtDischarge = (TextView)FindViewById(Resource.Id.txtDischarge);
                txtDischarge.Text = Order.Discharge;

                TextView txtEta = (TextView)FindViewById(Resource.Id.txtEta);
                // The format shows the day, short month name, year, and 12-hour time with AM/PM,
                // for example "05 Mar 2021 02:30 PM".
                txtEta.Text = Order.ETA.ToString("dd MMM yyyy hh:mm tt");

                TextView txtEtd = (TextView)FindViewById(Resource.Id.txtEtd);
                txtEtd.Text = Order.ETD.ToString("dd MMM yyyy hh:mm tt");

                TextView txtLastInspection = (TextView)FindViewById(Resource.Id.txtLastInspection);
                // When there is no last inspection, the label keeps its layout text.
                if (Order.LastInspection != null)
                {
                    txtLastInspection.Text = Order.LastInspection.Value.ToString("dd MMM yyyy hh:mm tt");
                }

                TextView txtLastInspector = (TextView)FindViewById(Resource.Id.txtLastInspector);
                if (Order.LastInspector != null && Order.LastInspector != string.Empty)
                {
                    txtLastInspector.Text = Order.LastInspector;
                }

                TextView txtInspectionStatus = (TextView)FindViewById(Resource.Id.txtInspectionStatus);
                txtInspectionStatus.Text = Order.InspectionStatus;


                string str = GetString(Resource.String.str_Notes) + System.Environment.NewLine + System.Environment.NewLine;
                foreach (var o in InspectionOrderDetail)
                {
                    // Each note adds its date and text followed by a blank line. Every detail must
                    // have a CommentDate here, because .Value is read.
                    str += o.CommentDate.Value.ToString("dd MMM yyyy hh:mm tt") + ": " + o.InspectionNote + System.Environment.NewLine + System.Environment.NewLine;
                }
                TextView txtNotes = (TextView)FindViewById(Resource.Id.txtNotes);
                txtNotes.Text = str;
            }
        }

        [Java.Interop.Export()]
        public void RowInspection(View v)
        {
            Intent myIntent = new Intent(this, typeof(RowSelectionActivity));
            // The order ID is passed as a string under "OrderID".
            myIntent.PutExtra("OrderID", Order.ID.ToString());
            StartActivity(myIntent);
        }


        public override void OnBackPressed()
        {
            // The null check is needed because drawerLayout is assigned only when a user is signed
            // in.
            if (drawerLayout != null && drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
                base.OnBackPressed();
        }

    }
}
