/*
 * Lets the user scan a manifest or docket number while receiving rail wagons, looks it up over the
 * network, and lists the returned docket summary. The spinner sets scanMode. Pressing Enter in the
 * scan field, when online and no lookup is pending, normalises the text and starts
 * validateScannedData. That method shows a progress bar, awaits the web service, then fills or
 * clears the list and gives sound and toast feedback. The _Scanned flag stops a second Enter from
 * starting an overlapping lookup. OnResume closes the screen when the shared rail check says this
 * location cannot receive.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Android.Widget;
using LMSMobile.Classes;
using System.Collections.Generic;
using System;
using LMSShared.Model;
using Android.Views;
using Android.Views.InputMethods;
using Android.Content;

namespace LMSMobile
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class Rail_ReceiveActivity : AppCompatActivity
    {
        /// <summary>
        /// Trimmed copy of the text sent to the web service for the current lookup.
        /// </summary>
        string _Barcode = "";
        EditText txtScan;
        Sound sound = new Sound();
        /// <summary>
        /// Set when a lookup starts and cleared on every path of validateScannedData, whether the
        /// result is found, not found, failed or blank.
        /// </summary>
        private bool _Scanned = false;
        ProgressBar pgbar;
        ListView lstDocketInfo;
        Spinner cmbScanMode;
        /// <summary>
        /// Holds the spinner's selected item id. It is 0 until ItemSelected first fires, and the
        /// lookup treats every value except 2 as a manifest scan.
        /// </summary>
        int scanMode;
        CustomToast customToast = new CustomToast();
        DrawerLayout drawerLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.RailReceiveHolder);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout1);
            CommonHeader common = new CommonHeader(this, GetString(Resource.String.ReceiveWagon), drawerLayout);
            txtScan = FindViewById<EditText>(Resource.Id.txtRailScan);
            txtScan.KeyPress += TxtScan_KeyPress;
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbarRailScan);
            lstDocketInfo = FindViewById<ListView>(Resource.Id.lstRailScan);
            cmbScanMode = FindViewById<Spinner>(Resource.Id.cmbScanMode);

            List<CustomList> lst = new List<CustomList>();
            // IDs 1 and 2 become scanMode through SelectedItemId, so changing them changes which
            // lookup runs.
            lst.Add(new CustomList { ID = 1, Displaydata = new string[] { GetString(Resource.String.ManifestNo) }, ItemType = CustomList.ListType.ScanMode });
            lst.Add(new CustomList { ID = 2, Displaydata = new string[] { GetString(Resource.String.DocketNo) }, ItemType = CustomList.ListType.ScanMode });
            List<CustomList> scanModes = lst;
            LstAdapter adapter = new LstAdapter(this, scanModes);
            cmbScanMode.Adapter = adapter;
            cmbScanMode.ItemSelected += CmbScanMode_ItemSelected;
            // Keeps the soft keyboard hidden when the screen opens; the field still takes key
            // input.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        protected override void OnResume()
        {
            if (MainActivity.CurrentUser != null)
            {
                // Only the out value matters here. RailEnabled reads the list stored by
                // Rail_RailMenuActivity, and if that list is null ReceiveRail is false and the
                // screen closes.
                Rail_RailMenuActivity.RailEnabled(out bool ReceiveRail);
                if (!ReceiveRail)
                {
                    Finish();
                }
            }
            base.OnResume();
        }
        void CmbScanMode_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            scanMode = (int)cmbScanMode.SelectedItemId;
        }
        void TxtScan_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Leaving Handled false lets every key, Enter included, still reach the EditText
            // normally.
            e.Handled = false;
            if (e.KeyCode == Keycode.Enter && !_Scanned)
            {
                if (MainActivity.NetworkAvailable(this))
                {
                    _Scanned = true;
                    // Spaces are removed and letters uppercased before lookup, e.g. " ab 12 "
                    // becomes "AB12", which is also written back into the field.
                    string barcode = txtScan.Text.Replace(" ", "");
                    barcode = barcode.ToUpper();
                    txtScan.Text = barcode;
                    // validateScannedData is async void, so this handler does not wait for it; the
                    // keyboard is hidden while the lookup is still running.
                    validateScannedData();
                    InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.InternetNotConnected), Sound.Type.Error);
                }
            }
        }
        async void validateScannedData()
        {
            // Blank input only releases the _Scanned flag without calling the web service.
            if (!string.IsNullOrWhiteSpace(txtScan.Text))
            {
                try
                {
                    bool scanningDocket = scanMode == 2 ? true : false;
                    _Barcode = txtScan.Text.Trim();
                    pgbar.Visibility = ViewStates.Visible;
                    Docketsummary ds = await WebService.GetDeliveryDocketSummaryMobile(_Barcode, scanningDocket);
                    // A summary is treated as found only when it is non-null with a positive ID;
                    // anything else clears the list and reports not found.
                    if (ds != null && ds.ID > 0)
                    {
                        // Lengths are formatted with a fixed culture from GetCultureInfo rather
                        // than the device's current culture.
                        System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.GetCultureInfo(5129);
                        List<string> items = new List<string>();
                        items.Add(GetString(Resource.String.DocketNo) + ": " + ds.DocketNumber);
                        // Status is always shown as in stock rather than read from the summary.
                        items.Add(GetString(Resource.String.Status) + ": " + GetString(Resource.String.InStock));
                        items.Add(GetString(Resource.String.Region) + ": " + ds.OpID);
                        // CutLength.Value or SaleLength.Value throws if either is null; the catch
                        // below turns that into an error toast and leaves the previous list
                        // showing.
                        items.Add(GetString(Resource.String.Product) + ": " + ds.Species + ":" + ds.Grade + ":" + ds.Treatment + ":" + ds.CutLength.Value.ToString(provider) + "/" + ds.SaleLength.Value.ToString(provider));
                        items.Add(GetString(Resource.String.Customer) + ": " + ds.Principal);
                        items.Add(GetString(Resource.String.Destination) + ": " + ds.RowName);
                        items.Add(GetString(Resource.String.Carrier) + ": " + ds.Carrier);
                        items.Add(GetString(Resource.String.Truck) + ": " + ds.Truck);
                        items.Add(GetString(Resource.String.Trailer) + ": " + ds.Trailer);
                        items.Add(GetString(Resource.String.Pieces) + ": " + ds.LogCount);
                        // Regular shows LogCount and Filler shows StockCount; e.g. 40 and 5 give
                        // "Regular(40)Filler(5)" after the volume label.
                        items.Add(GetString(Resource.String.Volume) + "s: " + GetString(Resource.String.Regular) + "(" + ds.LogCount + ")" + GetString(Resource.String.Filler) + "(" + ds.StockCount + ")");
                        var adapter = new ArrayAdapter<string>(this, Resource.Layout.HolderListLayout, items);
                        lstDocketInfo.Adapter = adapter;
                        sound.PlayCustomSound(Sound.Type.Success);
                        customToast.DispatchNotification(this, ds.DocketNumber + " " + GetString(Resource.String.InStock), Sound.Type.Success);
                    }
                    else
                    {
                        lstDocketInfo.Adapter = null;
                        sound.PlayCustomSound(Sound.Type.Error);
                        string DataType = scanMode == 1 ? GetString(Resource.String.Manifest) : GetString(Resource.String.DocketNo);
                        customToast.DispatchNotification(this, DataType + " " + GetString(Resource.String.NotFound), Sound.Type.Error);
                    }
                    // Clearing the field and the flag readies the screen for the next scan.
                    _Scanned = false;
                    txtScan.Text = "";
                }
                catch (Exception ex)
                {
                    // The exception message is shown as-is, and the list adapter is not touched on
                    // this path.
                    customToast.DispatchNotification(this, ex.Message, Sound.Type.Error);
                    _Scanned = false;
                    sound.PlayCustomSound(Sound.Type.Error);
                    txtScan.Text = "";
                }
            }
            else
            {
                _Scanned = false;
            }
            // Runs on every path, including blank input, so the field regains focus and the
            // progress bar is hidden.
            txtScan.RequestFocus();
            pgbar.Visibility = ViewStates.Gone;
        }
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
                base.OnBackPressed();
        }
    }
}
