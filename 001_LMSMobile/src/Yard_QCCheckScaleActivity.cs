/*
 * Records a check-scale entry for a QC log from a ticket scan followed by two SED readings, all
 * typed into the same box. Input longer than three characters is looked up as a ticket, which sets
 * the unit fields and puts the barcode in lblscanval. Shorter input fills minSed and then maxSed
 * through ValidateSEDs. When both readings are valid and close enough, ScaleLog sends them with
 * the barcode and clears everything for the next log. minSed, maxSed and the label texts carry the
 * state between these steps.
 */
using Android.App;
using Android.OS;
using LMSMobile.Classes;
using Java.Interop;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Android.Widget;
using Android.Util;
using System;
using LMSShared.Model;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Yard_QCCheckScaleActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private Switch _switch;
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        private bool ticketscanned = false;
        private EditText txtScanTicket;
        private TextView lblValMaxSED, lblscanval, lblValMinSED, lblsed2, lblsed1;
        /// <summary>
        /// Both UOM fields start at 1 and are set from the looked-up log, 1 for "JAS" and 2
        /// otherwise; minSed and maxSed stay 0 while no valid reading is held.
        /// </summary>
        private int UOMID = 1, minSed = 0, maxSed = 0, _UOMID = 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.yard_checkscale);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            _switch = FindViewById<Switch>(Resource.Id.switch_t1);
            txtScanTicket = FindViewById<EditText>(Resource.Id.txtScanTicket);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;
            lblValMinSED = FindViewById<TextView>(Resource.Id.lblValMinSED);
            lblValMaxSED = FindViewById<TextView>(Resource.Id.lblValMaxSED);
            lblscanval = FindViewById<TextView>(Resource.Id.lblscanval);
            lblsed1 = FindViewById<TextView>(Resource.Id.lblsed1);
            lblsed2 = FindViewById<TextView>(Resource.Id.lblsed2);
            lblsed2.Text = GetString(Resource.String.esed) + "2";
            lblsed1.Text = GetString(Resource.String.esed) + "1";
            new CommonHeader(this, GetString(Resource.String.qccheckscactivity) + " " + GetString(Resource.String.checkscale), drawerLayout);

            Window.SetSoftInputMode(Android.Views.SoftInput.StateAlwaysHidden);
        }

        private void TxtScanTicket_KeyPress(object sender, Android.Views.View.KeyEventArgs e)
        {
            if (e.KeyCode == Android.Views.Keycode.Enter && !ticketscanned
                && !string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                ticketscanned = true;
                string barcode = txtScanTicket.Text.Replace(" ", "");
                barcode = barcode.ToUpper();
                txtScanTicket.Text = barcode;
                // Length decides the meaning: four or more characters is a new ticket and drops
                // any readings; shorter input is the first reading while minSed is 0, then the
                // second while maxSed is 0.
                if (barcode.Length > 3)
                {
                    // ValidateTicket is not awaited, so the labels below are cleared straight away
                    // and lblscanval is filled when the lookup returns.
                    ValidateTicket(barcode);
                    lblscanval.Text = "";
                    lblValMaxSED.Text = "";
                    lblValMinSED.Text = "";
                    minSed = 0;
                    maxSed = 0;
                }
                else if (minSed == 0)
                {
                    // A rejected value returns 0, so minSed stays 0 and the next short input is
                    // tried as the first reading again.
                    minSed = ValidateSEDs(barcode, true);
                    if (minSed > 0)
                        lblValMinSED.Text = barcode;
                    else
                        lblValMinSED.Text = "";
                }
                else if (maxSed == 0)
                {
                    // A rejected second reading leaves maxSed at 0 and keeps the first, so the
                    // next short input is tried as the second reading.
                    maxSed = ValidateSEDs(barcode, false);
                    if (maxSed > 0 && maxSed > 0)
                    {
                        // Order does not matter here: 30 then 41 and 41 then 30 both differ by 11
                        // and are rejected, while 30 then 38 differ by 8 and pass.
                        int min = minSed;
                        int max = maxSed;

                        // Readings more than 9 apart are rejected, and both must then be scanned
                        // again.
                        if (System.Math.Abs(min - max) > 9)
                        {
                            customToast.DispatchNotification(this, GetString(Resource.String.esed) + "s " + lblValMinSED.Text + " " + barcode + " " + GetString(Resource.String.morethan9cmapart), Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);
                            lblscanval.Text = "";
                            lblValMinSED.Text = "";
                            lblValMaxSED.Text = "";
                            minSed = 0;
                            maxSed = 0;
                        }
                        else
                        {
                            // ScaleLog clears the readings only after its own awaited call
                            // returns.
                            lblValMaxSED.Text = barcode;
                            ScaleLog(minSed, maxSed);
                        }
                    }
                }
                else
                {
                    // Reached for short input while both readings are still held; the whole entry
                    // is discarded with an error.
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, "#" + txtScanTicket.Text.Trim() + " " + GetString(Resource.String.invalidticket), Sound.Type.Error);
                    lblscanval.Text = "";
                    lblValMaxSED.Text = "";
                    lblValMinSED.Text = "";
                    minSed = 0;
                    maxSed = 0;
                }

                // The keyboard is hidden, the box cleared and ticketscanned reset after every
                // Enter, whichever branch ran.
                var Imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
                Imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                txtScanTicket.Text = "";
                ticketscanned = false;
            }
            e.Handled = false;
        }

        /// <summary>
        /// A valid log sets both UOM fields, which ValidateSEDs and ScaleLog read, and shows the
        /// barcode that ScaleLog sends; an exception ends the method without a message.
        /// </summary>
        private async void ValidateTicket(string _brCode)
        {
            try
            {
                lblValMinSED.Text = "";
                lblValMaxSED.Text = "";
                QCLog qclog = await WebService.GetQCLog(_brCode);
                if (qclog != null && qclog.ID > 0)
                {
                    UOMID = qclog.UOM == "JAS" ? 1 : 2;
                    _UOMID = UOMID;
                    lblscanval.Text = qclog.Barcode;
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.invalid) + " " + _brCode + " " + GetString(Resource.String.noticket), Sound.Type.Error);
                    txtScanTicket.Text = "";
                    lblscanval.Text = "";
                }
            }
            catch (Exception)
            {
            }
            ticketscanned = false;
        }

        private int ValidateSEDs(string InputValue, bool FirstSED)
        {
            // Returns the reading, or 0 after an error toast. Accepted values are whole numbers of
            // at most three characters from 5 to 200, and when _UOMID is 1 values of 15 or more
            // must be even. E.g. 16 passes, 17 fails under 1 but passes under 2, 13 passes either
            // way, and 4 or "ab" fails.
            int val = 0;
            try
            {
                if (int.TryParse(InputValue, out val) && InputValue.Trim().Length < 4)
                {
                    if (val > 4 && val <= 200)
                    {
                        if (_UOMID == 1 && val >= 15 && val % 2 != 0)
                        {
                            val = 0;
                        }
                    }
                    else
                        val = 0;
                }

                if (val == 0)
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, "#" + txtScanTicket.Text + "-" + GetString(Resource.String.errormsg1) + " " + InputValue + " " + GetString(Resource.String.invalidticket) + " " + GetString(Resource.String.esed), Sound.Type.Error);
                }
            }
            catch (Exception)
            { }
            return val;
        }

        private async void ScaleLog(int sed1, int sed2)
        {
            // Nothing is sent unless both readings are positive and a barcode is showing; the
            // switch and ticketscanned are reset in every case.
            if (sed1 > 0 && sed2 > 0 && !string.IsNullOrWhiteSpace(lblscanval.Text))
            {
                // "Y" when the switch is on, otherwise an empty string.
                string isJas = _switch.Checked ? "Y" : "";
                float sedmin = sed1;
                float sedmax = sed2;
                // Readings are ordered and divided by 100, e.g. 32 and 28 become sedmin 0.28 and
                // sedmax 0.32; the success text multiplies them back.
                if (sed1 > sed2)
                {
                    sedmax = sed1;
                    sedmin = sed2;
                }
                sedmin = sedmin / 100;
                sedmax = sedmax / 100;
                var invalid = await WebService.AddLogCheckScale(lblscanval.Text, sedmin, sedmax, isJas, true);
                // A return of 0 counts as success; only for UOMID 1 does the toast list the
                // barcode and readings and the success sound play.
                if (invalid == 0)
                {
                    if (UOMID == 1)
                    {
                        sound.PlayCustomSound(Sound.Type.Success);
                        string str = GetString(Resource.String.qccheckscactivity) + " " + GetString(Resource.String.savedsuccessfully) + ":" +
                            string.Format("{0}\r\n{1}({2}) {3}({4})", lblscanval.Text, GetString(Resource.String.min), sedmin * 100, GetString(Resource.String.max), sedmax * 100);
                        customToast.DispatchNotification(this, str, Sound.Type.Success);
                    }
                    else
                        customToast.DispatchNotification(this, GetString(Resource.String.qccheckscactivity) + " " + GetString(Resource.String.checkscalesaved), Sound.Type.Success);
                }
                else
                {
                    customToast.DispatchNotification(this, GetString(Resource.String.errormsg1), Sound.Type.Error);
                }

                // Cleared after any send, so the next entry starts with a new ticket scan.
                lblscanval.Text = "";
                lblValMaxSED.Text = "";
                lblValMinSED.Text = "";
                minSed = 0;
                maxSed = 0;
            }

            _switch.Checked = false;
            ticketscanned = false;
        }

        [Export()]
        public void btnfinishClicked(Android.Views.View v)
        {
            // Exported so Android can call it by name as a click handler; it closes this screen.
            Finish();
        }

        public override void OnBackPressed()
        {
            // An open drawer is closed first; otherwise Back leaves the screen.
            if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
