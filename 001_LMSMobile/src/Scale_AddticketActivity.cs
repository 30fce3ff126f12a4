/*
 * Collects scanned ticket barcodes for one docket and sends them to the web service in a single
 * call, either to add them to the docket or to remove them from it. OnCreate reads a JSON "data"
 * extra holding the docket and the remove flag, and that flag picks the header text. Each Enter
 * keypress in the scan field cleans the text and rejects values that are too short or already
 * scanned, with an error sound and toast. Accepted values go into the shown list and make the save
 * button visible. Saving sends the whole list and closes the screen only when the service returns
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Scale_AddticketActivity : Activity
    {
        /// <summary>
        /// True when the caller asked for removal; it sets the header, the sign of the log count
        /// change and the flag passed to the service.
        /// </summary>
        private bool RemoveTicket;
        /// <summary>
        /// Set on entry to the Enter handling and cleared at its end, so a second Enter cannot
        /// start over a scan still being processed.
        /// </summary>
        private bool ticketscanned;
        private EditText txtScanTicket;
        private ListView lstbarcode;
        private Button btnSave;

        private Docketsummary _docket = new Docketsummary();
        private Sound sound = new Sound();
        private CustomToast customToast = new CustomToast();
        /// <summary>
        /// Accepted barcodes in scan order; the list view is rebuilt from this list and the whole
        /// list is sent on save.
        /// </summary>
        private List<string> ScannedBarcodes = new List<string>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(2131493061);

            // Keys other than "docket" and "RemoveTicket" are ignored; with no "docket" key,
            // _docket stays the empty default instance.
            var data = JsonConvert.DeserializeObject<JObject>(Intent.GetStringExtra("data"));
            foreach (KeyValuePair<string, JToken> item in data)
            {
                switch (item.Key)
                {
                    case "docket":
                        if (item.Value != null)
                        {
                            _docket = JsonConvert.DeserializeObject<Docketsummary>(item.Value.ToString());
                        }
                        break;
                    case "RemoveTicket":
                        if (item.Value != null)
                        {
                            RemoveTicket = Convert.ToBoolean(item.Value);
                        }
                        break;
                }
            }

            if (!RemoveTicket)
            {
                new CommonHeader(this, GetString(2131886163));
            }
            else
            {
                new CommonHeader(this, GetString(2131886673));
            }

            txtScanTicket = FindViewById<EditText>(2131297117);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;
            lstbarcode = FindViewById<ListView>(2131296796);
            btnSave = FindViewById<Button>(2131296419);
            // Hidden until the first barcode is accepted, so a save cannot be attempted with
            // nothing scanned.
            btnSave.Visibility = ViewStates.Gone;
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        private void TxtScanTicket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && !ticketscanned && !string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                // All spaces are removed, not only the outer ones, and the value is uppercased, so
                // " ab 12c " becomes "AB12C"; the cleaned value is written back to the field.
                string scannedval = txtScanTicket.Text.Replace(" ", "");
                scannedval = scannedval.ToUpper();
                txtScanTicket.Text = scannedval;
                ticketscanned = true;

                // Values of three characters or fewer are rejected: "AB1" fails, "AB12" passes.
                if (scannedval.Length > 3)
                {
                    // The comparison uses the cleaned, uppercased form, so "ab12" after "AB12"
                    // counts as a duplicate.
                    if (!ScannedBarcodes.Any(b => b.Equals(scannedval)))
                    {
                        ScannedBarcodes.Add(scannedval);
                        // A new adapter is built over the same list after each addition so the
                        // view shows the new row.
                        var adapter = new ArrayAdapter(this, 2131492971, ScannedBarcodes);
                        lstbarcode.Adapter = adapter;
                        btnSave.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + " " + GetString(2131886172), Sound.Type.Error);
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + " " + GetString(2131886384), Sound.Type.Error);
                }

                // The keyboard is hidden and the field cleared after every Enter, accepted or
                // rejected, ready for the next scan.
                var imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
                txtScanTicket.Text = "";
                ticketscanned = false;
            }
            // The key event is never marked handled, so default handling still runs.
            e.Handled = false;
        }

        [Export("btnSaveClicked")]
        public async void btnSaveClicked(View v)
        {
            if (ScannedBarcodes.Count > 0)
            {
                // The count is changed locally before the call and is restored if the server
                // returns an error. For example, 10 logs with 3 scanned gives 13 when adding and 7
                // when removing.
                int previousLogCount = _docket.LogCount;
                // The button stays disabled while the call is awaited, so a second tap cannot send
                // the same list twice.
                btnSave.Enabled = false;
                _docket.LogCount = RemoveTicket ? _docket.LogCount - ScannedBarcodes.Count : _docket.LogCount + ScannedBarcodes.Count;
                int result = await WebService.MobileAllocationDeallocation(_docket, ScannedBarcodes, RemoveTicket, 0);
                btnSave.Enabled = true;
                // Any nonzero result restores the count; the scanned list is kept, so a retry
                // sends the same barcodes.
                if (result != 0)
                {
                    _docket.LogCount = previousLogCount;
                }
                // Zero is success and finishes the activity; two specific codes get combined
                // messages, and any other code is appended to a generic message, such as 500
                // giving "<message> 500".
                switch (result)
                {
                    case 0:
                        sound.PlayCustomSound(Sound.Type.Success);
                        customToast.DispatchNotification(this, GetString(2131886306), Sound.Type.Success);
                        Finish();
                        break;
                    case 2103:
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(2131886752) + ", " + GetString(2131886266) + ".", Sound.Type.Error);
                        break;
                    case 2101:
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(2131886753) + ", " + GetString(2131886266) + ".", Sound.Type.Error);
                        break;
                    default:
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, string.Format("{0} {1}", GetString(2131886325), result), Sound.Type.Error);
                        break;
                }
            }
        }
    }
}
