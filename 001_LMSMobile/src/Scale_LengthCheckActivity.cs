/*
 * Corrects the actual length recorded on a log docket. A docket barcode is scanned or passed in
 * and looked up through WebService, and a length typed on an on-screen keypad is checked against
 * the docket's trim limits before being sent together with the QC log ID. The incoming "docket"
 * extra can prefill the docket, the barcode, the QC log ID and a forced-check flag; when a QC log
 * ID is set, a scan first resolves a QC log and then the docket. _Scanned guards against
 * overlapping lookups, _InputActualLength and DotPressed hold the keypad state, and btnOK is
 * disabled during a submission and re-enabled for a retry. After a successful save the screen
 * closes, first reopening the scale screen when the check was forced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
    [Activity(Label = "Enter log length", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Scale_LengthCheckActivity : Activity
    {
        /// <summary>
        /// Replaced by each docket lookup and may become null when the service returns nothing.
        /// okClicked sets ActualLength on it, and DoLengthCheck clears that value again when the
        /// save does not succeed.
        /// </summary>
        private Docketsummary _docket = new Docketsummary();
        /// <summary>
        /// True while a scan lookup is in flight. Every lookup path resets it so that the next
        /// Enter can scan again.
        /// </summary>
        private Boolean _Scanned;
        /// <summary>
        /// Keypad input as typed: at most five characters with at most one dot. It is parsed only
        /// when OK is pressed.
        /// </summary>
        private string _InputActualLength = "";
        private CustomToast customToast = new CustomToast();

        // Scale_OpenLogActivity extra variables
        private bool DotPressed;
        /// <summary>
        /// Zero means no QC log. Above zero, scans go through the QC log lookup first, and the
        /// value is sent along with the corrected length.
        /// </summary>
        private int QcLogID;

        /// <summary>
        /// Read from the incoming extra. It locks a prefilled barcode, and it makes a successful
        /// save reopen the scale screen.
        /// </summary>
        private bool ForceLengthCheck;

        //UI Components
        private Button btnOK;
        private EditText txtScan;
        private TextView txtActuallength;
        /// <summary>
        /// Created in OnStart and set to null in OnStop. DoLengthCheck uses ?. because its web call
        /// can finish after the activity has stopped.
        /// </summary>
        private Sound sound;
        private ProgressBar pgbar;

        /// <summary>
        /// Parses the optional "docket" extra, a JSON object whose known keys are matched
        /// case-sensitively while other keys are ignored. It then applies the forced-check lock. If
        /// both a QC log ID and a barcode arrived, it looks the docket up straight away without
        /// resolving the QC log again.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Scale_LengthCheckLayout);

            txtScan = FindViewById<EditText>(Resource.Id.txtscanned);
            txtScan.KeyPress += TxtScan_KeyPress;

            btnOK = FindViewById<Button>(Resource.Id.btnokd);
            pgbar = FindViewById<ProgressBar>(Resource.Id.lladocketview_progressBar);

            txtActuallength = FindViewById<TextView>(Resource.Id.edtactuallength);

            // get extra variables from Scale_OpenLogActivity
            String json = Intent.GetStringExtra("docket");
            if (!string.IsNullOrWhiteSpace(json))
            {
                JObject jobj = JsonConvert.DeserializeObject<JObject>(json);
                string barcode = "";
                foreach (var pair in jobj)
                {
                    switch (pair.Key)
                    {
                        case "docket":
                            if (pair.Value != null)
                                _docket = JsonConvert.DeserializeObject<Docketsummary>(pair.Value.ToString());
                            break;                        
                        // The barcode is written into the scan field, and later steps read it from
                        // there rather than from the local variable.
                        case "scannedBarcode":
                            if (pair.Value != null)
                            {
                                barcode = pair.Value.ToString();
                                txtScan.Text = barcode;
                            }
                            break;
                        case "ForceLengthCheck":
                            if (pair.Value != null)
                                ForceLengthCheck = Convert.ToBoolean(pair.Value);
                            break;
                        case "qclogid":
                            if (pair.Value != null)
                                QcLogID = Convert.ToInt32(pair.Value);
                            break;
                    }
                }
            }

            // With a forced check and a prefilled barcode, the scan field cannot be edited, so the
            // length can only be recorded against that barcode.
            if (ForceLengthCheck && !string.IsNullOrWhiteSpace(txtScan.Text))
            {
                txtScan.Enabled = false;
            }

            if (QcLogID > 0 && !string.IsNullOrWhiteSpace(txtScan.Text))
            {
                // Trimmed and upper-cased before the immediate lookup.
                string barcode = txtScan.Text.Trim().ToUpper();
                await validateScannedData(barcode);
            }
        }

        /// <summary>
        /// The header is built on each start. A failure is reported through
        /// WebService.SendErrorEmail instead of stopping the screen.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            sound = new Sound();

            try
            {
                CommonHeader header = new CommonHeader(this, GetString(Resource.String.cutting_lengthcheck));
            }
            catch (Exception ex)
            {
                WebService.SendErrorEmail("Scale_LengthCheckActivity OnStart", ex.Message);
            }

        }

        protected override void OnStop()
        {
            base.OnStop();
            sound = null;
        }

        /// <summary>
        /// A lookup starts only for Enter with a non-blank field while no lookup is in flight. All
        /// other keys are returned unhandled so the EditText still receives typing. Example: " ab
        /// 12 " becomes "AB12" and is written back to the field before the lookup.
        /// </summary>
        private async void TxtScan_KeyPress(object sender, View.KeyEventArgs e)
        {
            if ((e.KeyCode == Keycode.Enter) && (!_Scanned) && !string.IsNullOrWhiteSpace(txtScan.Text))
            {
                string barcode = txtScan.Text.Replace(" ", "");
                barcode = barcode.ToUpper();
                txtScan.Text = barcode;

                // Set before awaiting, so a second Enter during the lookup is ignored.
                _Scanned = true;
                if (QcLogID > 0)
                {
                    await ValidateQcTicket(barcode);
                }
                else
                {
                    await validateScannedData(barcode);
                }

                (this.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager).HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Resolves the scanned code as a QC log first. On success QcLogID is replaced by the found
        /// log's ID, and the same code is then looked up as a docket, a step that also hides the
        /// progress bar. On failure the progress bar is hidden here, the code is reported invalid
        /// and _Scanned is cleared for a new scan.
        /// </summary>
        private async Task ValidateQcTicket(string barcode)
        {
            pgbar.Visibility = ViewStates.Visible;
            QCLog qclog = await WebService.GetQCLog(barcode);
            if (qclog != null && qclog.ID > 0)
            {
                QcLogID = qclog.ID.Value;
                await validateScannedData(barcode);
                
            }
            else
            {
                pgbar.Visibility = ViewStates.Gone;
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, txtScan.Text + " " + GetString(Resource.String.qc_notice_qr_invalid), Sound.Type.Error);
                _Scanned = false;
            }
        }

        #region Keypad clicklisteners

        /// <summary>
        /// Clears the whole entry, not just one character. It also forgets the dot and disables OK
        /// until a new value qualifies.
        /// </summary>
        [Export("deleteClicked")]
        public void deleteClicked(View v)
        {
            _InputActualLength = "";
            txtActuallength.Text = "";
            DotPressed = false;
            btnOK.Enabled = false;
        }

        /// <summary>
        /// Every digit button follows this rule: the digit is appended only while the entry is
        /// shorter than five characters and OnlyTwoDigits allows another digit. When OnlyTwoDigits
        /// refuses, it also plays the error sound. Example: "12.3" accepts one more digit and
        /// becomes "12.34", while "1.23" refuses because two decimals are already present.
        /// </summary>
        [Export("oneClicked")]
        public void oneClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "1";
                txtActuallength.Text = _InputActualLength;
            }
        }

        [Export("twoClicked")]
        public void twoClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "2";
                txtActuallength.Text = _InputActualLength;
            }
        }
        [Export("threeClicked")]
        public void threeClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "3";
                txtActuallength.Text = _InputActualLength;
            }
        }
        [Export("fourClicked")]
        public void fourClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "4";
                txtActuallength.Text = _InputActualLength;;
            }
        }
        [Export("fiveClicked")]
        public void fiveClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "5";
                txtActuallength.Text = _InputActualLength;
            }
        }
        [Export("sixClicked")]
        public void sixClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "6";
                txtActuallength.Text = _InputActualLength;
            }
        }
        [Export("sevenClicked")]
        public void sevenClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "7";
                txtActuallength.Text = _InputActualLength;
            }
        }
        [Export("eightClicked")]
        public void eightClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "8";
                txtActuallength.Text = _InputActualLength;
            }
        }
        [Export("nineClicked")]
        public void nineClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "9";
                txtActuallength.Text = _InputActualLength;
            }
        }
        /// <summary>
        /// Zero is appended like any other digit, so leading zeros stay in the text but vanish when
        /// parsed. An entry of only zeros parses to 0 and is not submitted.
        /// </summary>
        [Export("zeroClicked")]
        public void zeroClicked(View v)
        {
            if (_InputActualLength.Length < 5 && OnlyTwoDigits())
            {
                _InputActualLength = _InputActualLength + "0";
                txtActuallength.Text = _InputActualLength;
            }
        }

        /// <summary>
        /// Accepts a single dot, even as the first character, while there is room for it. A second
        /// dot, or a dot pressed when the entry is full, plays the error sound instead.
        /// </summary>
        [Export("dotClicked")]
        public void dotClicked(View v)
        {
            if (!DotPressed & (_InputActualLength.Length < 5))
            {
                _InputActualLength = _InputActualLength + ".";
                DotPressed = true;
                txtActuallength.Text = _InputActualLength;
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
            }
        }

        #endregion Keypad clicklisteners

        /// <summary>
        /// Called before a digit is appended. Before a dot, it always allows the digit. After a
        /// dot, it measures the text from the dot onward, dot included, so a length above 2 means
        /// two decimals are already there. It also toggles btnOK; on the keypad, OK is enabled only
        /// by a digit press after a dot. Example: "5." gives "." (length 1), so OK is enabled;
        /// "5.25" gives ".25" (length 3), so OK is disabled and the error sound plays.
        /// </summary>
        private Boolean OnlyTwoDigits()
        {
            if (DotPressed)
            {
                if ((_InputActualLength.Substring(_InputActualLength.IndexOf(".")).Length > 2))
                {
                    btnOK.Enabled = false;
                    sound.PlayCustomSound(Sound.Type.Error);
                    return false;
                }
                else
                {
                    btnOK.Enabled = true;
                }
            }
            return true;
        }

        /// <summary>
        /// OK is disabled first, so one press submits at most once. The branches that expect a
        /// retry re-enable it: a declined dialog here, or a failed save in DoLengthCheck. A parse
        /// error, a non-positive value, a missing docket, an unchanged length or a missing barcode
        /// all leave it disabled.
        /// </summary>
        [Export("okClicked")]
        public void okClicked(View v)
        {
            try
            {
                btnOK.Enabled = false;

                float EnteredVal = 0;
                if (!string.IsNullOrWhiteSpace(txtScan.Text))
                {
                    // Parsed with a fixed culture rather than the device culture, allowing only a
                    // decimal point. The same culture formats the numbers shown in the messages.
                    CultureInfo ci = CultureInfo.GetCultureInfo(5129);
                    if (float.TryParse(_InputActualLength, NumberStyles.AllowDecimalPoint, ci, out EnteredVal))
                    {
                        if ((EnteredVal > 0) && (_docket != null && _docket.ID.GetValueOrDefault() > 0))
                        {
                            // Entering the length the docket already has is refused with a warning
                            // instead of being sent again.
                            if (_docket.ActualLength != EnteredVal)
                            {
                                // The limits are the cut length minus MinTrim/100 and the cut
                                // length plus MaxTrim/100, each rounded to two decimals. Example:
                                // CutLength 6, MinTrim 100 and MaxTrim 200 give limits of 5 and 8,
                                // so 4.9 and 8.1 ask for confirmation while 6.5 is saved directly.
                                // A docket without a cut length makes .Value throw, and the catch
                                // below turns that into an error toast.
                                float minlength = (float)Math.Round((decimal)(_docket.CutLength - (_docket.MinTrim.GetValueOrDefault() / 100)).Value, 2);
                                float maxlength = (float)Math.Round((decimal)(_docket.CutLength + (_docket.MaxTrim.GetValueOrDefault() / 100)).Value, 2);
                                if (EnteredVal < minlength)
                                {
                                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                                    alert.SetMessage(GetString(Resource.String.docket_lengthentered) + " " + EnteredVal.ToString(ci) + ".\r\n"
                                                        + GetString(Resource.String.docket_beloworminimum) + " " + minlength.ToString(ci) + " " + GetString(Resource.String.product_qccontinue));
                                    alert.SetTitle(GetString(Resource.String.notice));
                                    alert.SetCancelable(true);
                                    // Confirming stores the out-of-range value and saves it
                                    // exactly as an in-range value would be saved.
                                    alert.SetPositiveButton(GetString(Resource.String.yes), (senderAlert, args) =>
                                    {
                                        _docket.ActualLength = Convert.ToSingle(EnteredVal);
                                        DoLengthCheck();
                                    });
                                    // Declining keeps the docket unchanged and re-enables OK so
                                    // that a different length can be typed.
                                    alert.SetNegativeButton(GetString(Resource.String.no), (senderAlert, args) =>
                                    {
                                        sound.PlayCustomSound(Sound.Type.Warning);
                                        customToast.DispatchNotification(this, GetString(Resource.String.docket_updateactuallength), Sound.Type.Warning);
                                        btnOK.Enabled = true;
                                    });
                                    //run the alert in UI thread to display in the screen
                                    Dialog diag = alert.Create();
                                    diag.Show();
                                }
                                else if (EnteredVal > maxlength)
                                {
                                    // The same confirmation as for short lengths, shown for
                                    // lengths above the maximum.
                                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                                    string strMsg = GetString(Resource.String.docket_lengthentered) + " " + EnteredVal.ToString(ci) + ".\r\n"
                                                        + GetString(Resource.String.docket_aboveormaximum) + " " + maxlength.ToString(ci) + " " + GetString(Resource.String.product_qccontinue);
                                    alert.SetMessage(strMsg);
                                    alert.SetTitle(GetString(Resource.String.notice));
                                    alert.SetCancelable(true);
                                    alert.SetPositiveButton(GetString(Resource.String.yes), (senderAlert, args) =>
                                    {
                                        _docket.ActualLength = Convert.ToSingle(EnteredVal);
                                        DoLengthCheck();
                                    });
                                    alert.SetNegativeButton(GetString(Resource.String.no), (senderAlert, args) =>
                                    {
                                        sound.PlayCustomSound(Sound.Type.Warning);
                                        customToast.DispatchNotification(this, GetString(Resource.String.docket_updateactuallength), Sound.Type.Warning);
                                        btnOK.Enabled = true;
                                    });
                                    //run the alert in UI thread to display in the dialog
                                    Dialog diag = alert.Create();
                                    diag.Show();
                                }
                                else
                                {
                                    // A value within the limits is saved without asking.
                                    _docket.ActualLength = Convert.ToSingle(EnteredVal);
                                    DoLengthCheck();
                                }
                            }
                            else
                            {
                                sound.PlayCustomSound(Sound.Type.Warning);
                                customToast.DispatchNotification(this, GetString(Resource.String.docket_alreadyhasactuallength), Sound.Type.Warning);
                            }
                        }
                    }
                    else
                    {
                        customToast.DispatchNotification(this, GetString(Resource.String.docket_actuallengthformat), Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);
                    }
                }
                else
                {
                    // Without a scanned barcode nothing is checked, and the user is asked to scan
                    // the label first.
                    customToast.DispatchNotification(this, GetString(Resource.String.docket_scaneplabel), Sound.Type.Error);
                    sound.PlayCustomSound(Sound.Type.Error);
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from the limit calculation, is shown as a toast
                // with the error sound, and OK stays disabled.
                customToast.DispatchNotification(this, ex.Message, Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }
        }

        /// <summary>
        /// Sends the QC log ID and the docket carrying its new ActualLength; a result of 0 counts
        /// as success. With no network, or on any other result, the pending ActualLength is cleared
        /// and OK is re-enabled, so the same value can be retried without tripping the
        /// unchanged-length check in okClicked. Because this is async void, okClicked and the
        /// dialog handlers return before the save completes.
        /// </summary>
        private async void DoLengthCheck()
        {
            if (MainActivity.NetworkAvailable(this))
            {
                int result = await WebService.CorrectQCActuallength(QcLogID, _docket);
               
                if (result == 0)
                {
                    // Set before the docket is passed on to the scale screen below.
                    _docket.ForceLengthCheckDone = true;

                    sound?.PlayCustomSound(Sound.Type.Success);

                    if (ForceLengthCheck)
                    {
                        // The scale screen receives a "data" extra holding the updated docket with
                        // currLengthcheck set to false.
                        var ad = new
                        {
                            docket = _docket,
                            currLengthcheck = false
                        };

                        JObject obj = JObject.FromObject(ad);

                        Intent scaleintent = new Intent(this, typeof(Scale_ScaleActivity));
                        scaleintent.PutExtra("data", obj.ToString());
                        this.StartActivity(scaleintent);
                        OverridePendingTransition(Resource.Animation.open_left_to_right, Resource.Animation.close_left_to_right);
                    }
                    // Closes this screen whether or not the scale screen was started, so going
                    // back from the scale screen does not return here.
                    Finish();

                }
                else
                {
                    sound?.PlayCustomSound(Sound.Type.Error);
                    _docket.ActualLength = null;
                    btnOK.Enabled = true;
                }
            }
            else
            {
                // With no network nothing is sent and no message is shown, and the entry is left
                // ready to retry.
                _docket.ActualLength = null;
                btnOK.Enabled = true;
            }
        }
        
        /// <summary>
        /// Looks the barcode up as a delivery docket summary and replaces _docket with the result,
        /// even when the result is null. A found docket enables OK only if a length has already
        /// been typed. A blank barcode, or no network, only resets _Scanned, without any message.
        /// </summary>
        private async Task validateScannedData(string barcode)
        {
            if (!string.IsNullOrWhiteSpace(barcode) && MainActivity.NetworkAvailable(this))
            {
                try
                {
                    pgbar.Visibility = ViewStates.Visible;

                    _docket = await WebService.GetDeliveryDocketSummaryMobile(barcode);

                    // Reset right after the web call, whichever branch follows, so that the next
                    // Enter can scan.
                    _Scanned = false;
                    pgbar.Visibility = ViewStates.Gone;
                    if (_docket != null && _docket.ID.GetValueOrDefault() > 0)
                    {
                        // Rejects a docket with no logs by clearing the scan field and disabling
                        // OK. No sound is played for this case.
                        if (_docket.LogCount == 0)
                        {
                            customToast.DispatchNotification(this, GetString(Resource.String.product_logcountzero), Sound.Type.Error);
                            btnOK.Enabled = false;
                            txtScan.Text = "";
                            return;
                        }
                        // Enables OK when the length was typed before scanning, so typing and
                        // scanning can happen in either order.
                        if (!string.IsNullOrWhiteSpace(_InputActualLength))
                        {
                            btnOK.Enabled = true;
                        }
                        sound.PlayCustomSound(Sound.Type.Success);
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.qclog_notfound) + " " + GetString(Resource.String.qc_notice_qr_invalid), Sound.Type.Error);
                        txtScan.Text = "";
                    }

                }
                catch (Exception ex)
                {
                    // A failed lookup resets the whole scan state: the lookup guard, the progress
                    // bar, OK and the scan field.
                    customToast.DispatchNotification(this, ex.Message, Sound.Type.Error);
                    _Scanned = false;
                    sound.PlayCustomSound(Sound.Type.Error);
                    pgbar.Visibility = ViewStates.Gone;
                    btnOK.Enabled = false;
                    txtScan.Text = "";
                }
            }
            else
            {
                _Scanned = false;
            }
        }
    }
}
