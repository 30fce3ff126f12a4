/*
 * Shows a three-row summary of the row filters: row status, inspection status and country. Each
 * row is marked "ALL" or "Mixed" from comma-separated selections stored in the "UserInfo" shared
 * preferences, and tapping a row opens Filter_Activity for it. Each OnResume resets
 * "RowFilterStatus" to "Set Filter" and rebuilds the list. addFilterItem switches that status to
 * "Active Filter" when any stored selection count differs from the expected option count. The
 * Filter button closes the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Content;
using LMSMobile.Classes;
using AndroidX.DrawerLayout.Widget;

namespace LMSMobile
{
    [Activity (ScreenOrientation = ScreenOrientation.Portrait, Theme="@style/AppTheme")]
    public class RowFilter_Activity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        ListView lstFilters;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.RowFilterHolder);
            // Views and handlers are wired only when a user is logged in, and any exception during
            // setup is swallowed.
            try
            {
                if (MainActivity.CurrentUser != null)
                {
                    drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout1);
                    CommonHeader common = new CommonHeader(this, "", drawerLayout);
                    lstFilters = FindViewById<ListView>(Resource.Id.lstRowFilters);
                    lstFilters.ItemClick += lstFilters_ItemClick;
                    Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                }
            }
            catch
            {

            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Location name and filter rows are refreshed on every resume, so changes made in
            // Filter_Activity show on return.
            if (MainActivity.CurrentUser != null)
            {
                TextView txtLocation = FindViewById<TextView>(Resource.Id.txtDepotName);
                if (txtLocation.Text != MainActivity.CurrentUser.LocationFullName)
                {
                    txtLocation.Text = MainActivity.CurrentUser.LocationFullName;
                }
                binddata();
            }
        }
        void binddata()
        {
            ISharedPreferences preferences = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();
            // This reset is applied before addFilterItem runs, so a later "Active Filter" write
            // from any row overrides it.
            editor.PutString("RowFilterStatus", "Set Filter");
            var countries = preferences.GetString("countries", string.Empty);
            editor.Apply();
            List<CustomList> lst = new List<CustomList>();
            // The first argument is the expected option count. The last argument is the row id,
            // which also selects the preference key, e.g. id 1 reads "RowFilter1".
            lst.Add(addFilterItem(2, "Row Status", 0));
            lst.Add(addFilterItem(3, "Inspection Status", 1));
            if (countries != string.Empty)
            {
                // The expected country count is the number of comma-separated entries, e.g.
                // "AU,NZ,US" gives 3.
                lst.Add(addFilterItem(countries.Split(',').ToList().Count, "Country", 2));
            }
            else
            {
                lst.Add(addFilterItem(0, "Country", 2));
            }
            LstAdapter adapter = new LstAdapter(this, lst);
            lstFilters.Adapter = adapter;
        }
        CustomList addFilterItem(int count, string item, int id)
        {
            List<string> RowFilterList = new List<string>();
            ISharedPreferences ClStatusSharedPreferences = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
            string RowFilter = ClStatusSharedPreferences.GetString("RowFilter" + id.ToString(), string.Empty);
            if (RowFilter != string.Empty)
            {
                RowFilterList = RowFilter.Split(',').ToList();
            }
            // "ALL" when nothing is stored or the stored count equals the expected count. For
            // example, "RowFilter1" = "A,B" against 3 gives "Mixed" and sets the status to "Active
            // Filter".
            if (RowFilterList.Count == count || RowFilterList.Count==0)
            {
                return new CustomList { ID = id, Displaydata = new string[] { item, "ALL" }, ItemType = CustomList.ListType.FilterSelection };
            }
            else
            {
                var editor = ClStatusSharedPreferences.Edit();
                editor.PutString("RowFilterStatus", "Active Filter");
                editor.Apply();
                return new CustomList { ID = id, Displaydata = new string[] { item, "Mixed" }, ItemType = CustomList.ListType.FilterSelection };
            }
        }
        void lstFilters_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent intent = new Intent(this, typeof(Filter_Activity));
            // Passes the clicked row's id as a string so Filter_Activity knows which filter to
            // edit.
            intent.PutExtra("ID", e.Id.ToString());
            this.StartActivity(intent);
        }
        /// <summary>
        /// Export exposes this method to Java under the name "Filter" so a layout onClick attribute
        /// can call it.
        /// </summary>
        [Java.Interop.Export("Filter")]
        public void Filter(View v)
        {
            Finish();
        }
    }
}
