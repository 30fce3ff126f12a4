/*
 * Shows the active log barcodes of one docket and opens the log lookup screen for a tapped
 * barcode. The docket arrives as JSON in the "data" extra; its ID drives the server query and its
 * number becomes the header title.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using LMSShared.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using LMSMobile.Classes;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_LoglistActivity : Activity
    {
        private List<LogsForMobileWorker> logs = new List<LogsForMobileWorker>();
        private ProgressBar pgbar;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Dock_Yard_Loglist);

            var docket = JsonConvert.DeserializeObject<Docketsummary>(Intent.GetStringExtra("data"));

            var header = new CommonHeader(this, docket.DocketNumber);

            pgbar = FindViewById<ProgressBar>(Resource.Id.progressBar);

            pgbar.Visibility = Android.Views.ViewStates.Visible;
            logs = await WebService.GetLogsForMobileWorker(null, null, docket.ID);
            pgbar.Visibility = Android.Views.ViewStates.Gone;

            // Only active logs are listed, sorted by barcode. The adapter is set after the load
            // finishes, so the list stays empty until then.
            ArrayAdapter lstAdapter = new ArrayAdapter(this, Resource.Layout.DirectoryListTextview, logs.Where(l => l.Active == true).Select(l => l.Barcode).OrderBy(l => l).ToList());

            ListView lstBarcode = FindViewById<ListView>(Resource.Id.lstloglist);
            lstBarcode.ItemClick += LstBarcode_ItemClick;

            lstBarcode.Adapter = lstAdapter;
        }

        private void LstBarcode_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The same filter and ordering are rebuilt so the tapped position points at the same
            // log as the displayed text. The barcode is handed over through a static field on
            // Scale_LoglookupActivity, which is set before the activity starts.
            var login = logs.Where(l => l.Active == true).OrderBy(l => l.Barcode).ElementAt(e.Position);
            Intent intent = new Intent(this, typeof(Scale_LoglookupActivity));
            Scale_LoglookupActivity.Scannedbarcode = login.Barcode;
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.fadeIn, Resource.Animation.fadeOut);
        }
    }
}
