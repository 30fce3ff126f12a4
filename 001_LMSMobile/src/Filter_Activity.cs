/*
 * Builds a checklist of options for one filter category and records which of them the user has
 * chosen. OnResume calls binddata, which uses the "ID" extra to pick the category. Fixed
 * categories use built-in option lists, while the others read comma-joined values from the
 * "UserInfo" preferences. addFilterItem marks each option as selected according to the saved
 * "RowFilter" plus ID string and hooks up the tap handler. Each tap toggles one option, updates
 * Filters and selectedCount, and writes the new selection straight back to preferences. The Filter
 * button closes the screen only while at least one option is selected.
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
using System.Threading.Tasks;
using AlertDialog = Android.App.AlertDialog;


namespace LMSMobile
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class Filter_Activity : AppCompatActivity
    {
        private global::AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        /// <summary>
        /// Holds the option texts chosen for this category. After every tap they are saved
        /// comma-joined under "RowFilter" plus the ID extra.
        /// </summary>
        private List<long> FilterIds = new List<long>();
        private List<string> Filters = new List<string>();
        /// <summary>
        /// Starts at 1 so that Filter can close the screen before any option is tapped. After that,
        /// the tap handler recomputes it.
        /// </summary>
        private int selectedCount = 1;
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

                    this.Window.SetSoftInputMode(SoftInput.StateHidden);
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (MainActivity.CurrentUser != null)
            {
                TextView header_location = (TextView)FindViewById(Resource.Id.txtLabelHeader);
                // binddata runs only when the header text differs from the user's location name. A
                // resume with the location unchanged keeps the existing list and its selection.
                if (header_location.Text != MainActivity.CurrentUser.LocationFullName)
                {
                    header_location.Text = MainActivity.CurrentUser.LocationFullName;
                    binddata();
                }
            }
        }



        private void binddata()
        {
            // The ID extra is a string parsed as a JSON number, so "3" becomes 3. It chooses the
            // option source below and also forms the preference key in addFilterItem.
            int ID = JsonConvert.DeserializeObject<int>(Intent.GetStringExtra("ID"));
            
            if (ID == (int)enumFilter.Status)
            {
                // Status, Result and InspectionType have fixed option lists. The other categories
                // read theirs from preferences.
                var objStrings = new List<string> { GetString(Resource.String.str_open), "Closed" };
                addFilterItem(objStrings);
            }
            else if (ID == (int)enumFilter.Result)
            {
                var objStrings = new List<string> { "Passed", "Failed", "Not Inspected" };
                addFilterItem(objStrings);
            }
            else if (ID == (int)enumFilter.Country)
            {
                // When the stored string is empty, addFilterItem is never called and the list gets
                // no adapter.
                var countries = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private).GetString("countries", string.Empty);
                if (countries != string.Empty)
                {
                    var lstCountries = countries.Split(',').ToList();
                    addFilterItem(lstCountries);
                }
            }
            else if (ID == (int)enumFilter.People)
            {
                // The People, JobNumber and VesselName strings are written by
                // InspectionOrdersActivity.Filter from the loaded orders before the filter screens
                // open.
                var people = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private).GetString("OrderPplFilter", string.Empty);
                if (people != string.Empty)
                {
                    var lstLocations = people.Split(',').ToList();
                    addFilterItem(lstLocations);
                }
            }
            else if (ID == (int)enumFilter.JobNumber)
            {
                var jobNumber = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private).GetString("OrderJobNumberFilter", string.Empty);
                if (jobNumber != string.Empty)
                {
                    var lstVessels = jobNumber.Split(',').ToList();
                    addFilterItem(lstVessels);
                }
            }
            else if (ID == (int)enumFilter.VesselName)
            {
                var vesselName = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private).GetString("OrderVesselNameFilter", string.Empty);
                if (vesselName != string.Empty)
                {
                    var lstVessels = vesselName.Split(',').ToList();
                    addFilterItem(lstVessels);
                }
            }
            else if (ID == (int)enumFilter.InspectionType)
            {
                var objStrings = new List<string> { GetString(Resource.String.str_First_Time), GetString(Resource.String.str_Re_Inspection) };
                addFilterItem(objStrings);
            }

        }

        private void addFilterItem(List<string> Strings)
        {
            var lstData = new List<CustomList>();
            // Reads the selection saved for this category. An empty string leaves Filters as it
            // already is.
            var jobNumber = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private).GetString("RowFilter" + Intent.GetStringExtra("ID"), string.Empty);
            if (jobNumber != string.Empty)
            {
                Filters = jobNumber.Split(',').ToList();
            }

            int k = 0;
            foreach (var v in Strings)
            {
                // When nothing has been saved, every option is shown as selected.
                if (Filters.Contains(v) || Filters.Count == 0)
                {
                    // The row ID is the option's position k, and the tap handler matches this
                    // value against e.Id.
                    lstData.Add(new CustomList { ID = k, Displaydata = new string[] { Strings[k] }, Selected = true, ItemType = CustomList.ListType.Filter });
                }
                else
                {
                    lstData.Add(new CustomList { ID = k, Displaydata = new string[] { Strings[k] }, Selected = false, ItemType = CustomList.ListType.Filter });
                }
                k++;
            }

            // When there is no saved selection, Filters is filled with every option. This makes it
            // match the all-selected rows, so the first tap removes an option instead of adding
            // one.
            if (Filters.Count == 0) { foreach (var v in Strings) { Filters.Add(v); } }


            LstAdapter adapter = new LstAdapter(this, lstData);
            lstFilters.Adapter = adapter;
            // Taps are handled only after an adapter has been set.
            lstFilters.ItemClick += lstFilters_ItemClick;
        }

        [Java.Interop.Export()]
        public async void Filter(View v)
        {
            // With no option selected, the dialog is shown and the screen stays open.
            if (selectedCount == 0)
            {
                string dialogResult = await DisplayCustomDialog("", "Please select at least one option", "OK");
            }
            else
            {
                this.Finish();
            }

        }

        private Task<string> DisplayCustomDialog(String dialogTitle, String dialogMessage, String dialogPositiveBtnLabel)
        {
            // The returned task completes with the button label only when OK is tapped, so an
            // awaiting caller resumes at that point.
            var tcs = new TaskCompletionSource<string>();

            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(dialogTitle);
            alert.SetMessage(dialogMessage);
            alert.SetPositiveButton(dialogPositiveBtnLabel, (senderAlert, args) =>
            {
                tcs.SetResult(dialogPositiveBtnLabel);
            });

            var dialog = alert.Create();
            dialog.Show();

            return tcs.Task;
        }

        private void lstFilters_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            if (sender is ListView listView)
            {
                var adapter = listView.Adapter as LstAdapter;
                if (adapter != null)
                {
                    // Finds the tapped row by matching its ID against the clicked row id.
                    var item = adapter.Items
                    .Where(l => l.ID == e.Id)
                    .FirstOrDefault();

                    if (item != null)
                    {
                        // A row that is selected and present in Filters is being unselected. Any
                        // other row is being selected.
                        if (Filters.Contains(item.Displaydata.FirstOrDefault()) && item.Selected)
                        {
                            //there was an item, remove
                            Filters.Remove(item.Displaydata.FirstOrDefault());
                            //then check if any items are selected
                            var k = adapter.Items.Where(i => i.Selected).ToList();
                            if (k != null)
                            {
                                //adjust the count by -1
                                selectedCount = k.Count() - 1;
                            }
                            else
                            {
                                selectedCount = 0;
                            }

                        }
                        else
                        {
                            //there was no item, add
                            Filters.Add(item.Displaydata.FirstOrDefault());

                            var k = adapter.Items.Where(i => i.Selected).ToList();
                            if (k != null)
                            {
                                // This count is also taken before the toggle, so one is added. For
                                // example, 2 selected plus this row gives 3.
                                selectedCount = k.Count() + 1;
                            }
                            else
                            {
                                selectedCount = 0;
                            }
                        }


                        // The toggle comes after the count so that the arithmetic above uses the
                        // state before the tap.
                        item.Selected = !item.Selected;

                        adapter.NotifyDataSetChanged();

                        var sharedPref = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
                        // For example, Filters of Passed and Failed is saved as "Passed,Failed".
                        // The activities that read "RowFilter" keys split the string back on
                        // commas.
                        var str = string.Join(",", this.Filters);

                        ISharedPreferencesEditor prefEdit = sharedPref.Edit();
                        prefEdit.PutString("RowFilter" + Intent.GetStringExtra("ID"), str);
                        prefEdit.Apply();
                    }
                }

            }
        }

    }
}
