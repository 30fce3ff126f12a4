/*
 * Shows the inspection orders fetched from the web service, narrowed by the filter choices saved
 * in the "UserInfo" preferences. Every resume fetches the orders again and binddata rebuilds the
 * list, so changes made on the filter screens take effect on return. Filter stores the distinct
 * people, job numbers and vessel names of the loaded orders so the filter screens can offer them,
 * then opens OrderFilter_Activity. Tapping an order passes it as JSON to OrderDetailActivity.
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
using System.Linq;
using System.Net.Http;
using System.Text;


namespace LMSMobile
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class InspectionOrdersActivity : AppCompatActivity
    {
        private global::AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        private ListView lstOrders;
        /// <summary>
        /// Holds the full, unfiltered result of the last fetch. Both the tap handler and Filter
        /// read from it.
        /// </summary>
        private List<InspectionOrders> InspectionOrders = new List<InspectionOrders>();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.LayoutCommonHeader);

            try
            {
                if (MainActivity.CurrentUser != null)
                {
                    drawerLayout = (global::AndroidX.DrawerLayout.Widget.DrawerLayout)FindViewById(Resource.Id.DrawerLayout);
                    new CommonHeader(this, "", drawerLayout, false, false);

                    lstOrders = FindViewById<ListView>(Resource.Id.LstRow);
                    lstOrders.ItemClick += lstOrdersitem_ItemClick;
                    this.Window.SetSoftInputMode(SoftInput.StateHidden);
                }
            }
            catch (Exception)
            {
            }
        }

        protected override async void OnResume()
        {
            base.OnResume();
            if (MainActivity.CurrentUser != null)
            {
                // Refetching here means the list reflects fresh data each time the screen returns
                // to the foreground.
                InspectionOrders = await WebService.GetOrdersForInspection();

                TextView header_location = (TextView)FindViewById(Resource.Id.txtLabelHeader);
                if (header_location.Text != MainActivity.CurrentUser.LocationFullName)
                {
                    header_location.Text = MainActivity.CurrentUser.LocationFullName;
                }
                // Unlike in Filter_Activity, this runs on every resume whether or not the header
                // text changed.
                binddata();
            }
        }

        private void binddata()
        {
            List<InspectionOrders> Orders = new List<InspectionOrders>();
            // Works on a copy so that narrowing never shrinks the full InspectionOrders list.
            Orders = InspectionOrders.ToList();

            var shared = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

            // Each saved "RowFilter" key narrows the list further, and an empty key leaves it
            // unchanged. For example, people "A,B" followed by vessel "X" keeps only orders for A
            // or B on vessel X.
            var JobNumber = shared.GetString("RowFilter" + (int)enumFilter.People, string.Empty);
            List<string> lstFilter = new List<string>();
            if (JobNumber != string.Empty)
            {
                lstFilter = JobNumber.Split(',').ToList();
                Orders = Orders.Where(ir => lstFilter.Contains(ir.ShortName)).ToList();
            }

            JobNumber = shared.GetString("RowFilter" + (int)enumFilter.JobNumber, string.Empty);
            if (JobNumber != string.Empty)
            {
                lstFilter = JobNumber.Split(',').ToList();
                Orders = Orders.Where(ir => lstFilter.Contains(ir.JobNumber)).ToList();
            }

            JobNumber = shared.GetString("RowFilter" + (int)enumFilter.VesselName, string.Empty);
            if (JobNumber != string.Empty)
            {
                lstFilter = JobNumber.Split(',').ToList();
                Orders = Orders.Where(ir => lstFilter.Contains(ir.VesselName)).ToList();
            }

            JobNumber = shared.GetString("RowFilter" + (int)enumFilter.InspectionType, string.Empty);
            if (JobNumber != string.Empty)
            {
                lstFilter = JobNumber.Split(',').ToList();
                // InspectionType choices are matched against each order's InspectionStatus text.
                Orders = Orders.Where(ir => lstFilter.Contains(ir.InspectionStatus)).ToList();
            }

            Button btntxtrows = (Button)FindViewById(Resource.Id.btnOrders);
            // The button label comes from "OrderFilter", which is written by OrderFilter_Activity.
            // If that value is empty, the label is left as it is.
            JobNumber = shared.GetString("OrderFilter", string.Empty);
            if (JobNumber != string.Empty)
            {
                btntxtrows.Text = JobNumber;
            }

            var lstData = new List<CustomList>();
            int k = 0;
            // Rows are sorted by ShortName. The ShortName is followed by a line break so the
            // remaining fields appear below it.
            foreach (var o in Orders.OrderBy(o => o.ShortName))
            {
                lstData.Add(new CustomList
                {
                    ID = o.ID,
                    Displaydata = new string[] { o.ShortName + System.Environment.NewLine, o.JobNumber, o.VesselName, o.InspectionStatus },
                    ItemType = CustomList.ListType.Order
                });
                k++;
            }

            LstAdapter adapter = new LstAdapter(this, lstData);
            lstOrders.Adapter = adapter;
        }

        private void lstOrdersitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent myIntent = new Intent(this, typeof(OrderDetailActivity));
            // Looks the order up in the full list by the clicked row id and passes it as JSON
            // under "Order".
            myIntent.PutExtra("Order", JsonConvert.SerializeObject(InspectionOrders.Where(o => o.ID == e.Id).FirstOrDefault()));
            StartActivity(myIntent);
        }

        public override void OnBackPressed()
        {
            var DrawerLayout = (global::AndroidX.DrawerLayout.Widget.DrawerLayout)FindViewById(Resource.Id.DrawerLayout);
            // An open drawer is closed first. Only a second back press leaves the screen.
            if (DrawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                DrawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
                base.OnBackPressed();

        }

        [Java.Interop.Export()]
        public void Filter(View v)
        {
            var sharedPref = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

            // The values come from the full list, not the filtered one, so the filter screen
            // always offers every value from the fetch.
            string lstPeople = string.Join(",", InspectionOrders.Select(io => io.ShortName).Distinct().ToList());
            string lstJobNumber = string.Join(",", InspectionOrders.Select(io => io.JobNumber).Distinct().ToList());
            string lstVesselName = string.Join(",", InspectionOrders.Select(io => io.VesselName).Distinct().ToList());

            ISharedPreferencesEditor prefEdit = sharedPref.Edit();
            prefEdit.PutString("OrderPplFilter", lstPeople);
            prefEdit.PutString("OrderJobNumberFilter", lstJobNumber);
            prefEdit.PutString("OrderVesselNameFilter", lstVesselName);
            // Apply updates the in-memory preferences at once, so the activity started next reads
            // these values.
            prefEdit.Apply();


            Intent myIntent = new Intent(this, typeof(OrderFilter_Activity));
            StartActivity(myIntent);
        }
    }
}
