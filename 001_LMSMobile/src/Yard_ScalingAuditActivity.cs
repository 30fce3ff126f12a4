/*
 * Records a scaling audit: the user scans a log barcode, then two SED values, and the pair is
 * saved through WebService.AddUpdateLogAudit. Input longer than three characters is taken as a
 * barcode and resets any pending SEDs. Shorter input fills minSed first, then maxSed, and each
 * value is checked by ValidateSEDs. The second valid SED triggers ScaleLog, which stores one
 * AuditLog per barcode in AuditedBarcodes and updates TotalLogCount. TotalLogCount drives both the
 * link styling in createhyperlink and whether tapping the count opens the audited-barcode list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;
using EditText = Android.Widget.EditText;
using Sound = LMSMobile.Classes.Sound;


namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_ScalingAuditActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private bool ticketscanned;
        private EditText txtScanTicket;
        private TextView lblValMaxSED;
        private TextView lblscanval;
        private TextView lblValMinSED;
        private TextView infoscaled;
        private TextView valscaled;
        private TextView lblMinSED;
        private TextView lblMaxSED;
        /// <summary>
        /// Audits saved in this session, at most one per barcode compared case-insensitively; the
        /// last scan of a barcode replaces the earlier one.
        /// </summary>
        List<AuditLog> AuditedBarcodes = new List<AuditLog>();
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        /// <summary>
        /// 0 means "not yet scanned"; minSed is filled first and maxSed second, and both return to
        /// 0 after a save or an error.
        /// </summary>
        int minSed;
        int maxSed;
        /// <summary>
        /// Fixed to centimetres here, which turns on the odd-value check in ValidateSEDs.
        /// </summary>
        int _UOMID = (int)ClassUOM.Centemeter;
        /// <summary>
        /// Count of entries in AuditedBarcodes after the last save; 0 disables the list link.
        /// </summary>
        int TotalLogCount;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Yard_ScalingAudit);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            txtScanTicket = FindViewById<EditText>(Resource.Id.txtScanTicket);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;
            lblValMinSED = FindViewById<TextView>(Resource.Id.lblValMinSED);
            lblValMaxSED = FindViewById<TextView>(Resource.Id.lblValMaxSED);
            lblMinSED = FindViewById<TextView>(Resource.Id.lblMinSED);
            lblMinSED.Text = GetString(Resource.String.label_SED) + "1";
            lblMaxSED = FindViewById<TextView>(Resource.Id.lblMaxSED);
            lblMaxSED.Text = GetString(Resource.String.label_SED) + "2";
            lblscanval = FindViewById<TextView>(Resource.Id.lblscanval);
            lblscanval.Click += Lblscanval_Click;
            infoscaled = FindViewById<TextView>(Resource.Id.infoscaled);
            infoscaled.Click += Lblscanval_Click;
            valscaled = FindViewById<TextView>(Resource.Id.valscaled);
            new CommonHeader(this, GetString(Resource.String.label_yardscalingauditsingle), drawerLayout, false, false);
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reapplies the link styling when returning to this screen, for example from the
            // audited-barcode list.
            createhyperlink();
        }

        private void Lblscanval_Click(object sender, EventArgs e)
        {
            // Opens the list of audited barcodes only when at least one has been saved. The
            // barcodes are passed as JSON {"AuditedBarcodes":[...]}.
            if (TotalLogCount > 0)
            {
                JObject jObject = JObject.FromObject(new { AuditedBarcodes = AuditedBarcodes.Select(l => l.Barcode).ToList() });

                Intent nextScreen = new Intent(this, typeof(Yard_DocketlistActivity));
                nextScreen.PutExtra("data", jObject.ToString());
                StartActivity(nextScreen);
                OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
            }
        }

        private async void TxtScanTicket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && !ticketscanned && !string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                ticketscanned = true;
                string _txt = txtScanTicket.Text.Replace(" ", "").ToUpper();
                txtScanTicket.Text = _txt;
                // Barcode scans start a new audit, so SEDs scanned for the previous barcode are
                // discarded.
                if (_txt.Length > 3)
                {
                    lblValMaxSED.Text = "";
                    lblValMinSED.Text = "";
                    minSed = 0;
                    maxSed = 0;
                    lblscanval.Text = _txt;
                }
                else
                {
                    // A rejected first SED leaves minSed at 0, so the next short scan is tried as
                    // the first SED again.
                    if (minSed == 0)
                    {
                        minSed = ValidateSEDs(_txt, true);
                        if (minSed > 0)
                        {
                            lblValMinSED.Text = _txt;
                        }
                        else
                        {
                            lblValMinSED.Text = "";
                        }
                    }
                    else if (maxSed == 0)
                    {
                        maxSed = ValidateSEDs(_txt, false);
                        if (maxSed > 0 && maxSed > 0)
                        {
                            // The pair is only saved when the two values are within 900 of each
                            // other; otherwise both are cleared and must be rescanned.
                            if (Math.Abs(minSed - maxSed) > 900)
                            {
                                customToast.DispatchNotification(this, GetString(Resource.String.label_SED) + "s " + lblValMinSED.Text + " " + _txt + " " + GetString(Resource.String.msg_differencenotmorethan9), Sound.Type.Error);
                                sound.PlayCustomSound(Sound.Type.Error);
                                lblValMinSED.Text = "";
                                lblValMaxSED.Text = "";
                                minSed = 0;
                                maxSed = 0;
                            }
                            else
                            {
                                lblValMaxSED.Text = _txt;
                                await ScaleLog(minSed, maxSed);
                            }
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, "#" + txtScanTicket.Text.Trim() + " " + GetString(Resource.String.label_notvalid), Sound.Type.Error);
                        lblValMaxSED.Text = "";
                        lblValMinSED.Text = "";
                        minSed = 0;
                        maxSed = 0;
                    }
                }


                InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
                // The keyboard is hidden after every handled scan; CurrentFocus is used for the
                // window token.
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
                txtScanTicket.Text = "";
                ticketscanned = false;
            }
            e.Handled = false;
        }

        private async Task ScaleLog(float sed1, float sed2)
        {
            try
            {
                // Saving needs a scanned barcode and two positive SEDs; without a barcode nothing
                // is saved, and minSed and maxSed keep their values.
                if (!string.IsNullOrWhiteSpace(lblscanval.Text) && sed1 > 0 && sed2 > 0)
                {
                    sound.PlayCustomSound(Sound.Type.Success);
                    string message = string.Format("{0}:{1}\r\n{2}({3}){4}({5})", GetString(Resource.String.Barcode), lblscanval.Text, GetString(Resource.String.label_closed), sed1, GetString(Resource.String.label_open),
                        sed2);
                    customToast.DispatchNotification(this, message, Sound.Type.Success);
                    var _logsAudit =new List<AuditLog>();
                    // SEDs are stored divided by 100, so scanned 24 and 26 are saved as 0.24 and
                    // 0.26.
                    var tobeSaved = new AuditLog() { Barcode = lblscanval.Text.ToUpper(), SED1= sed1/100f,SED2= sed2/100f, Result=100, SaveTryCount=0 };
                    _logsAudit.Add(tobeSaved);
                    // Removing any entry with the same barcode first means rescanning a barcode
                    // replaces its audit and does not raise the count.
                    AuditedBarcodes.RemoveAll(l => l.Barcode.ToUpper() == tobeSaved.Barcode.ToUpper());
                    AuditedBarcodes.Add(tobeSaved);
                    await WebService.AddUpdateLogAudit(_logsAudit);
                    // If the web call throws, the catch below skips the count, label and SED
                    // reset, although AuditedBarcodes has already been changed.
                    TotalLogCount = AuditedBarcodes.Count;
                    valscaled.Text = TotalLogCount.ToString();
                    minSed = 0;
                    maxSed = 0;
                    createhyperlink();

                }

            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }

        }

        private void createhyperlink()
        {
            // A positive count shows the count and its caption in blue and underlined, marking
            // them as a link; otherwise both are black and plain.
            if (TotalLogCount > 0)
            {
                valscaled.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                infoscaled.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                infoscaled.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
                valscaled.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
            }
            else
            {
                valscaled.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                infoscaled.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                infoscaled.PaintFlags = Android.Graphics.PaintFlags.LinearText;
                valscaled.PaintFlags = Android.Graphics.PaintFlags.LinearText;
            }
        }

        private int ValidateSEDs(string InputValue, bool FirstSED)
        {
            int PassedValue = 0;
            try
            {
                // Accepts only integers of up to three characters. Example: "24" gives 24, while
                // "2a" fails parsing and stays 0.
                if (int.TryParse(InputValue, out PassedValue) && InputValue.Trim().Length < 4)
                {
                    // The range is 5 to 200. In centimetres, odd values from 15 up are rejected:
                    // 17 gives 0, 16 gives 16, and 13 is kept.
                    if (PassedValue > 4 && PassedValue <= 200)
                    {
                        if (_UOMID == (int)ClassUOM.Centemeter && PassedValue >= 15 & PassedValue % 2 != 0)
                        {
                            PassedValue = 0;
                        }
                    }
                    else
                        PassedValue = 0;
                }
                // Every rejected value shows an error naming the scanned text; callers treat the
                // returned 0 as "not set".
                if (PassedValue == 0)
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, "#" + txtScanTicket.Text + " " + GetString(Resource.String.label_notvalid) + " " + GetString(Resource.String.label_SED), Sound.Type.Error);
                }
            }
            catch (Exception)
            {
            }

            return PassedValue;
        }

        [Export("btnfinishClicked")]
        public void btnfinishClicked(View v)
        {
            // Finish returns to the previous screen; the session's audited-barcode list is not
            // kept.
            Finish();
        }
    }
}
