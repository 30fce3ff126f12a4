/*
 * Lists dockets that have image captures, lets the user filter them by docket number, and opens
 * the image details of a tapped docket. OnResume reloads the master list from the web service each
 * time the screen comes to the front. binddata then rebuilds the adapter from that list and the
 * current filter text. Both the filter and the click handler work from _DocketsWithPhotoMaster, so
 * it always holds the last loaded data.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Docket_DocketPhotolistActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private ProgressBar pgbar;
        private ListView lstDockets;
        private EditText txtFilter;
        /// <summary>
        /// Master list from the last load. It starts empty, so a filter change before loading
        /// finishes does nothing.
        /// </summary>
        List<DocketImageCapture> _DocketsWithPhotoMaster = new List<DocketImageCapture>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Docket_DocketPhotolist);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            CommonHeader cm = new CommonHeader(this, GetString(Resource.String.docket_search), drawerLayout, false, false);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            lstDockets = FindViewById<ListView>(Resource.Id.lstDocketListView);
            lstDockets.ItemClick += LstDockets_ItemClick;
            txtFilter = FindViewById<EditText>(Resource.Id.txtPhotoDOcketFilterText);
            txtFilter.TextChanged += TxtFilter_TextChanged;
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        /// <summary>
        /// Runs on every resume, so returning from the details screen refreshes the list. The
        /// progress bar stays visible until the await completes and binddata has rebuilt the list.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            pgbar.Visibility = ViewStates.Visible;
            _DocketsWithPhotoMaster = await WebService.GetDocketImageCapture();
            binddata();
            pgbar.Visibility = ViewStates.Gone;
        }

        private void TxtFilter_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Skips rebuilding while nothing has been loaded, so typing before the first load
            // leaves the adapter untouched.
            if (_DocketsWithPhotoMaster != null && _DocketsWithPhotoMaster.Count > 0)
            {
                binddata();
            }
        }

        private void binddata()
        {
            List<DocketImageCapture> dockets = new List<DocketImageCapture>();

            // Whitespace-only filter text shows every docket. Otherwise matching is a
            // case-insensitive substring test on the trimmed text, so a filter of " ab12 " keeps a
            // docket numbered "XAB123".
            if (!string.IsNullOrWhiteSpace(txtFilter.Text))
            {
                dockets = _DocketsWithPhotoMaster.Where(d => d.DocketNumber.ToUpper().Contains(txtFilter.Text.Trim().ToUpper())).ToList();
            }
            else
            {
                dockets = _DocketsWithPhotoMaster.ToList();
            }

            List<CustomList> ListDataDocketData = new List<CustomList>();
            foreach (var item in dockets)
            {
                string status = item.Status;
                // The three known statuses map to their localized labels; any other value gets the
                // unloaded label.
                switch (item.Status)
                {
                    case "Pre-advised":
                        status = GetString(Resource.String.docket_status_preadviced);
                        break;
                    case "Ready":
                        status = GetString(Resource.String.docket_status_ready);
                        break;
                    case "Processing":
                        status = GetString(Resource.String.docket_status_processing);
                        break;
                    default:
                        status = GetString(Resource.String.doket_status_unloaded);
                        break;
                }
                // Display slots in order: localized status, docket number, log count, photo flag,
                // back colour, raw status. The row ID is the docket id that the click handler
                // looks up.
                ListDataDocketData.Add(new CustomList { ID = item.id, Displaydata = new[] { status, item.DocketNumber, item.LogCount.ToString() ?? "", item.PhotoAvailable, item.BackColor, item.Status }, ItemType = CustomList.ListType.Docketphotolist });
            }
            LstAdapter adaptertickets = new LstAdapter(this, ListDataDocketData);
            lstDockets.Adapter = adaptertickets;
        }

        private void LstDockets_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var adapter = lstDockets.Adapter as LstAdapter;
            if (adapter != null)
            {
                // Reads the id of the tapped row and opens the details screen only when that id is
                // found in the master list. The id is passed as an int in the "data" extra.
                long docketid = adapter.GetItemId(e.Position);
                if (_DocketsWithPhotoMaster.Where(r => r.id == docketid).FirstOrDefault() != null)
                {
                    var intent = new Android.Content.Intent(this, typeof(Docket_ImageDocketDetailsActivity));
                    intent.PutExtra("data", (int)docketid);
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slidein, Resource.Animation.slideout);
                }
            }
        }

        /// <summary>
        /// Closes an open start-side drawer before allowing the default back handling.
        /// </summary>
        public override void OnBackPressed()
        {
            if (this.drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                this.drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
