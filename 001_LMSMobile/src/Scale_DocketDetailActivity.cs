/*
 * Shows one docket's details, fetched by id, and lets the user scan a ticket to return to log
 * lookup. OnCreate shows the progress bar, reads the integer "data" extra and starts an
 * asynchronous load that fills the title and a list of label/value rows. A scanned value longer
 * than three characters is handed to Scale_LoglookupActivity through its static Scannedbarcode
 * field, and this screen then closes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Scale_DocketDetailActivity : Activity
    {
        private DrawerLayout drawerLayout;
        private EditText txtScanTicket;
        private ProgressBar pgbar;
        private bool ticketscanned;
        private ListView lstloginfo;

        private Sound sound = new Sound();
        private CustomToast customToast = new CustomToast();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(2131493062);
            drawerLayout = FindViewById<DrawerLayout>(2131296544);
            pgbar = FindViewById<ProgressBar>(2131296935);
            txtScanTicket = FindViewById<EditText>(2131297117);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;
            pgbar.Visibility = ViewStates.Visible;
            lstloginfo = FindViewById<ListView>(2131296807);
            new CommonHeader(this, GetString(2131886304), drawerLayout, false, false);
            // Defaults to 0 when the extra is absent; the value goes to the service unchecked.
            int docketId = Intent.GetIntExtra("data", 0);
            // An async void call: OnCreate returns before the data arrives, and the progress bar
            // stays visible until the load ends.
            getDocketDetails(docketId);
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        private void TxtScanTicket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && !ticketscanned && !string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                ticketscanned = true;
                // Unlike the add-ticket screen, only outer whitespace is removed; inner spaces are
                // kept before uppercasing.
                string scannedval = txtScanTicket.Text.Trim().ToUpper();
                if (scannedval.Length > 3)
                {
                    Scale_LoglookupActivity.Scannedbarcode = scannedval;
                    Finish();
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + " " + GetString(2131886384), Sound.Type.Error);
                }

                var imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
                txtScanTicket.Text = "";
                ticketscanned = false;
            }
            e.Handled = false;
        }

        /// <summary>
        /// Builds one two-column row, label then value, in the LogLookup style that LstAdapter
        /// displays.
        /// </summary>
        private CustomList LogLookupRow(string label, string value)
        {
            return new CustomList
            {
                Displaydata = new string[] { label, value },
                ItemType = CustomList.ListType.LogLookup
            };
        }

        private async void getDocketDetails(int DocketId)
        {
            Docketsummary docket = await WebService.GetDocketsFaster(DocketId);
            // When no docket comes back, the title and list are left as they are and only the
            // progress bar is hidden.
            if (docket != null)
            {
                FindViewById<TextView>(2131296742).Text = docket.DocketNumber;
                // A fixed en-NZ culture formats the numbers, so output does not depend on device
                // locale; for example, a log volume of 12.3456 rounds to "12.346".
                CultureInfo culture = CultureInfo.GetCultureInfo("en-NZ");

                // A null SaleLength leaves the grade row ending in ":", and null volumes show as
                // "0" through GetValueOrDefault.
                var rows = new List<CustomList>
                {
                    LogLookupRow(GetString(2131886658), docket.DocketNumber),
                    LogLookupRow(GetString(2131886636), docket.Principal),
                    LogLookupRow(GetString(2131886361), docket.ForestOwner),
                    LogLookupRow(GetString(2131886359), docket.Forest),
                    LogLookupRow(GetString(2131886224), docket.Carrier),
                    LogLookupRow(GetString(2131886768) + "/" + GetString(2131886764), docket.Truck + "/" + docket.Trailer),
                    LogLookupRow(GetString(2131886429), docket.Species + ":" + docket.Grade + ":" + docket.Treatment + ":" + docket.SaleLength?.ToString(culture)),
                    LogLookupRow(GetString(2131886762), docket.LogCount.ToString()),
                    LogLookupRow(GetString(2131886655), Math.Round(docket.LogVolume.GetValueOrDefault(), 3).ToString(culture)),
                    LogLookupRow(GetString(2131886654), docket.NetWeight.ToString(culture)),
                    LogLookupRow(GetString(2131886736), Math.Round(docket.StockVolume.GetValueOrDefault(), 3).ToString(culture))
                };

                var adapter = new LstAdapter(this, rows);
                lstloginfo.Adapter = adapter;
            }
            // Runs whether or not a docket was found, so the bar never stays on after the call
            // returns.
            pgbar.Visibility = ViewStates.Gone;
        }
    }
}
