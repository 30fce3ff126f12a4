/*
 * Lists the order filter categories and shows for each one whether all of its values are chosen or
 * only some. binddata compares, for every category, how many values are saved under its
 * "RowFilter" key with how many values are available. It also sets "OrderFilter" to the label that
 * InspectionOrdersActivity shows on its button. Tapping a category opens Filter_Activity for it.
 * The Filter button closes this screen.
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;


namespace LMSMobile
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class OrderFilter_Activity : AppCompatActivity
    {
        private global::AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        private ListView lstFilters;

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

                    lstFilters = FindViewById<ListView>(Resource.Id.LstRow);
                    lstFilters.ItemClick += lstFilters_ItemClick;

                    this.Window.SetSoftInputMode(SoftInput.StateHidden);

                }

            }
            catch { }

        }

        protected override void OnResume()
        {
            base.OnResume();
            if (MainActivity.CurrentUser != null)
            {
                TextView header_location = (TextView)FindViewById(Resource.Id.txtLabelHeader);
                if (header_location.Text != MainActivity.CurrentUser.LocationFullName)
                {
                    header_location.Text = MainActivity.CurrentUser.LocationFullName;
                }

                // The rows are rebuilt on every resume, so returning from Filter_Activity shows
                // the updated All or Partial state.
                binddata();
            }

        }

        private void binddata()
        {
            var shared = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
            var e = shared.Edit();
            // "OrderFilter" is reset to the plain filter label first. Any partial category below
            // overwrites it, so the value that remains shows whether every category is at All.
            e.PutString("OrderFilter", GetString(Resource.String.str_Filter));
            e.Apply();

            var lstData = new List<CustomList>();
            var People = shared.GetString("OrderPplFilter", string.Empty);
            // Splitting an empty string gives one empty element, so a category with nothing stored
            // counts as 1.
            var lstPeople = People.Split(',').ToList();
            lstData.Add(addFilterItem(lstPeople.Count, GetString(Resource.String.str_People), (int)enumFilter.People));

            var JobNumber = shared.GetString("OrderJobNumberFilter", string.Empty);
            var lstJobNumber = JobNumber.Split(',').ToList();
            lstData.Add(addFilterItem(lstJobNumber.Count, GetString(Resource.String.str_JobNumber), (int)enumFilter.JobNumber));

            var VesselName = shared.GetString("OrderVesselNameFilter", string.Empty);
            var lstVesselNames = VesselName.Split(',').ToList();
            lstData.Add(addFilterItem(lstVesselNames.Count, GetString(Resource.String.str_VesselName), (int)enumFilter.VesselName));

            // The count is fixed at 2, matching the two InspectionType options offered in
            // Filter_Activity.
            lstData.Add(addFilterItem(2, GetString(Resource.String.str_Status), (int)enumFilter.InspectionType));

            LstAdapter adapter = new LstAdapter(this, lstData);
            lstFilters.Adapter = adapter;
        }

        private CustomList addFilterItem(int count, string item, int id)
        {
            var Filters = string.Empty;
            var shared = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

            Filters = shared.GetString("RowFilter" + id, string.Empty);
            var lstFilter = new List<string>();
            if (Filters != string.Empty)
            {
                lstFilter = Filters.Split(',').ToList();
            }

            // A category with no saved selection, or with every value selected, shows All. For
            // example, with 3 people available and "A,B" saved, the counts are 2 and 3, so the row
            // shows Partial.
            if (lstFilter.Count == count || lstFilter.Count == 0)
            {
                var objCustomList = new CustomList
                {
                    ID = id,
                    Displaydata = new string[] { item, GetString(Resource.String.str_All) },
                    ItemType = CustomList.ListType.FilterSelection
                };                

                return objCustomList;
            }
            else
            {
                var e = shared.Edit();
                // Marks the order list as filtered, so InspectionOrdersActivity shows this label
                // on its button.
                e.PutString("OrderFilter", GetString(Resource.String.str_NoFilter));
                e.Apply();

                var objCustomList = new CustomList
                {
                    ID = id,
                    Displaydata = new string[] { item, GetString(Resource.String.str_Partial) },
                    ItemType = CustomList.ListType.FilterSelection
                };

                return objCustomList;
            }
        }

        private void lstFilters_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent myIntent = new Intent(this, typeof(Filter_Activity));
            // The clicked row id is passed as a string. Filter_Activity parses it as a number and
            // uses it to build its "RowFilter" key.
            myIntent.PutExtra("ID", e.Id.ToString());
            StartActivity(myIntent);
        }

        [Java.Interop.Export()]
        public void Filter(View v)
        {
            // Finishing returns to the orders screen, whose OnResume applies the saved filters
            // again.
            Finish();
        }
    }
}
