/*
 * Lists progressive docket-check rows with a live name filter and opens the row confirmation
 * screen for a tapped row. OnResume reloads every row into _DocketCheckRowListMaster, and binddata
 * rebuilds the adapter from that list using the current filter text. Each change to the filter
 * rebinds from the same master list without another server call. A tap finds the row by its id and
 * sends its id and name to Yard_DocketcheckRowconfimActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;

using LMSMobile.Classes;
using LMSMobile.ScaleManagement;

using LMSShared.Model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_ProgressiveDCRowlistActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private List<DocketcheckRow> _DocketCheckRowListMaster = new List<DocketcheckRow>();
        ProgressBar pgbar;
        ListView lstRows;
        EditText txtFilter;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Yard_Progressive_DCRowList);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            var header = new CommonHeader(this, GetString(Resource.String.acivity_yard_progressiverowlist), drawerLayout);

            pgbar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            lstRows = FindViewById<ListView>(Resource.Id.lstRows);
            lstRows.ItemClick += LstRows_ItemClick;
            txtFilter = FindViewById<EditText>(Resource.Id.txtFilter);
            txtFilter.TextChanged += TxtFilter_TextChanged;


            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        private void LstRows_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (lstRows.Adapter is LstAdapter lAdapter)
            {
                // binddata sets each item's ID to RowID, so the id is matched against the full
                // master list, which works whatever filter is applied.
                long rowId = lAdapter.GetItemId(e.Position);

                var selRow = _DocketCheckRowListMaster.Where(r => r.RowID == rowId).FirstOrDefault();

                if (selRow != null)
                {
                    Intent intent = new Intent(this, typeof(Yard_DocketcheckRowconfimActivity));
                    // Only two elements are sent, so the confirm screen receives no task id and
                    // its close-task prompt is not reached from here.
                    string[] d = new string[] { rowId.ToString(), selRow.RowName };
                    intent.PutExtra("data", d);
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.fadeIn, Resource.Animation.fadeOut);
                }
            }
        }

        protected override async void OnResume()
        {
            base.OnResume();
            pgbar.Visibility = ViewStates.Visible;
            // Reloading in OnResume refreshes counts and open state each time the user returns,
            // for example after the confirm screen finishes. An empty string is passed here,
            // whereas the confirm screen passes a row name.
            _DocketCheckRowListMaster = await WebService.GetProgressiveDocketCheckRows("");
            binddata();
            pgbar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Text Change event of Filter Textbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Rebinding is skipped until rows have loaded, so typing before the first load does
            // nothing.
            if (_DocketCheckRowListMaster != null && _DocketCheckRowListMaster.Count > 0)
            {
                binddata();
            }
        }

        private void binddata()
        {
            List<DocketcheckRow> _fltrorders = new List<DocketcheckRow>();
            if (!string.IsNullOrWhiteSpace(txtFilter.Text))
            {
                // The filter is trimmed and matched case-insensitively as a substring of RowName:
                // " a3 " becomes "A3" and keeps a row named "Row a3b", since that name upper-cases
                // to "ROW A3B".
                _fltrorders = _DocketCheckRowListMaster.Where(r => r.RowName.ToUpper().Contains(txtFilter.Text.Trim().ToUpper())).ToList();
            }
            else
            {
                _fltrorders = _DocketCheckRowListMaster.ToList();
            }
            var lst = new List<CustomList>();
            foreach (var result in _fltrorders)
            {
                // open is a nullable flag read with .Value. It appears twice in the display array:
                // as the translated open/closed label and as its raw "True"/"False" text in the
                // last slot.
                var open = result.open.Value ? GetString(Resource.String.open) : GetString(Resource.String.closed);

                lst.Add(new CustomList()
                {
                    ID = result.RowID.Value,
                    Displaydata = new string[] { result.RowName, open, result.RequiredDocketCount.ToString(), result.ErrorDocketCount.ToString(), result.open.Value.ToString() },
                    ItemType = CustomList.ListType.ProgressiveDCRow
                });
            }
            var lstAdapter = new LstAdapter(this, lst);
            // A fresh adapter replaces the old one on every bind, so an empty filter result leaves
            // an empty list.
            lstRows.Adapter = lstAdapter;
        }

        /// <summary>
        /// Defined the working of Back(#) Button.
        /// </summary>
        public override void OnBackPressed()
        {
            // An open navigation drawer is closed first, so the next Back press leaves the screen.
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
