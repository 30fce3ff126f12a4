/*
 * Lists the inspection rows of one order and opens RowInspectionActivity for the row the user
 * taps. Each resume fetches the rows again by the OrderID extra. It saves the distinct countries
 * to the UserInfo preferences under "countries", then filters the list by the status, phyto status
 * and country selections stored there. The Filter button opens RowFilter_Activity, and the updated
 * filters take effect on the next resume.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using System.Collections.Generic;
using Android.Widget;
using LMSShared.Model;
using Android.Views;
using System.Linq;
using System;
using Android.Content;
using Newtonsoft.Json;
using Java.Interop;
using ListView = Android.Widget.ListView;
using View = Android.Views.View;
using System.Text.RegularExpressions;

namespace LMSMobile
{
    [Activity(Label = "RowSelectionActivity")]
    public class RowSelectionActivity : AppCompatActivity
    {
        /// <summary>
        /// Holds the unfiltered rows from the last fetch; binddata filters a copy.
        /// </summary>
        List<InspectionRows> InspectionRowsL = new List<InspectionRows>();
        DrawerLayout drawerLayout;

        ListView lstRows;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.rowselection);

            // Any exception during setup is swallowed, so the screen can open with its views left
            // unbound.
            try {

                if (MainActivity.CurrentUser != null)
                {
                    drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
                    new CommonHeader(this, MainActivity.CurrentUser.LocationFullName, drawerLayout, false, false);
                    lstRows = FindViewById<ListView>(Resource.Id.lstRows);
                    lstRows.ItemClick += lstRowsitem_ItemClick;

                    Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                    FindViewById<TextView>(Resource.Id.lblHeadingRow).Text = MainActivity.CurrentUser.LocationFullName;
                }




            }
            catch { }

        }

        /// <summary>
        /// Refetches the rows on every resume, so filters changed on the filter screen are applied
        /// when the user comes back.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();

            if (MainActivity.CurrentUser != null)
            {
                var OrderID = JsonConvert.DeserializeObject<int>(Intent.GetStringExtra("OrderID"));

                InspectionRowsL = await WebService.GetRowsForInspection(OrderID);

                addCountries();

                // The heading was set to the location in OnCreate, so a different value means the
                // location changed, and the screen backs out.
                if (FindViewById<TextView>(Resource.Id.lblHeadingRow).Text != MainActivity.CurrentUser.LocationFullName)
                {
                    base.OnBackPressed();
                }

                binddata();
            }
        }

        /// <summary>
        /// Splits each row's comma-separated Country and keeps the first copy of each exact value,
        /// with no trimming. Rows "NZ,AU" and "AU" give "NZ,AU".
        /// </summary>
        void addCountries()
        {
            List<string> countries = new List<string>();
            foreach (var InspectionRow in InspectionRowsL)
            {
                foreach (var v in InspectionRow.Country.Split(',').ToList())
                {
                    if (!countries.Contains(v))
                    {
                        countries.Add(v);
                    }
                }
            }

            var pref = (Application.Context).GetSharedPreferences("UserInfo", FileCreationMode.Private);

            string v1 = String.Join(",", countries);
            var prefEditor = pref.Edit();
            prefEditor.PutString("countries", v1);
            prefEditor.Apply();
        }

        void binddata()
        {
            List<InspectionRows> InspectionRowsFiltered = new List<InspectionRows>();

            InspectionRowsFiltered = InspectionRowsL.ToList();

            var pref = (Application.Context).GetSharedPreferences("UserInfo", FileCreationMode.Private);

            // Each filter is a comma-separated preference keyed "RowFilter" plus the enum's
            // integer value. An empty value means that filter is not applied.
            string FilterValues = pref.GetString("RowFilter" + (int)FilterSelection.Statuses, string.Empty);

            List<string> Filters = new List<string>();
            if (FilterValues != string.Empty)
            {
                Filters = FilterValues.Split(',').ToList();
                InspectionRowsFiltered = InspectionRowsFiltered.Where(ir => Filters.Contains(ir.Status)).ToList();
            }


            FilterValues = pref.GetString("RowFilter" + (int)FilterSelection.PhytoStatus, string.Empty);
            if (FilterValues != string.Empty)
            {
                Filters = FilterValues.Split(',').ToList();
                InspectionRowsFiltered = InspectionRowsFiltered.Where(ir => Filters.Contains(ir.PhytoStatus)).ToList();
            }


            FilterValues = pref.GetString("RowFilter" + (int)FilterSelection.Countries, string.Empty);
            if (FilterValues != string.Empty)
            {
                Filters = FilterValues.Split(',').ToList();
                // A row listing several countries passes when any of them is selected.
                InspectionRowsFiltered = InspectionRowsFiltered.Where(ir => ir.Country.Split(',').Any(c => Filters.Contains(c))).ToList();
            }

            Button btnFilter = (Button)FindViewById(Resource.Id.btnFilter);

            // The filter button shows the saved summary text when there is one.
            FilterValues = pref.GetString("RowFilterStatus", string.Empty);
            if (FilterValues != string.Empty)
                btnFilter.Text = FilterValues;


            List<CustomList> displayview = new List<CustomList>();
            int temp = 0;
            string rowheading = "";
            foreach (var Inspection in InspectionRowsFiltered)
            {
                // The heading is the text before the first hyphen, so "A12-3" gives "A12". A name
                // with no hyphen matches nothing and is used whole.
                rowheading = Regex.Match(Inspection.RowName, @"^.*?(?=-)").ToString();
                if (rowheading == string.Empty) rowheading = Inspection.RowName;

                displayview.Add(new CustomList { ID = Inspection.ID, Displaydata = new string[] { rowheading + System.Environment.NewLine + Inspection.Status, Inspection.Country, Inspection.RowVolume.ToString() + System.Environment.NewLine + Inspection.PhytoStatus, Inspection.LogCount.ToString() }, ItemType = CustomList.ListType.Order });
                temp++;
            }

            LstAdapter lAdapter = new LstAdapter(this, displayview);
            lstRows.Adapter = lAdapter;
        }

        private void lstRowsitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent ac = new Intent(this, typeof(RowInspectionActivity));
            // The adapter's item id is sent as a string. RowInspectionActivity parses it back with
            // JsonConvert.
            ac.PutExtra("RowID", e.Id.ToString());
            StartActivity(ac);

        }

        [Export("Filter")]
        public void Filter(View v)
        {
            Intent ac = new Intent(this, typeof(RowFilter_Activity));
            StartActivity(ac);

        }

        public override void OnBackPressed()
        {

            if (drawerLayout != null && drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                // Perform the default back button action (e.g., close the activity)
                base.OnBackPressed();
            }
        }
        
    }
}
