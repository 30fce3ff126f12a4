/*
 * Collects the tickets to release from one docket by scanning them one at a time, then sends them
 * to the web service in a single deallocation request. The launching intent supplies the docket
 * and how many real logs to remove. The docket's active logs are fetched once on creation, and
 * every scan is matched against them. A scan is accepted only when it is new, belongs to one of
 * those logs and that log has status 1, and the save button appears once the accepted count
 * reaches the requirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LMSMobile.Classes;   
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.AppCompat.App;

namespace LMSMobile
{

    [Android.App.Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Docket_DeallocateTicketsActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        DrawerLayout drawerLayout;

        private LMSShared.Model.Docketsummary Docket = new LMSShared.Model.Docketsummary();
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();

        /// <summary>
        /// Accepted scans in order; also the data behind the on-screen list and the list sent on
        /// save.
        /// </summary>
        List<string> ScannedBarcodes = new List<string>();
        /// <summary>
        /// Active logs of this docket, empty until the fetch in OnCreate completes, so scans made
        /// before then are reported as not belonging to the docket.
        /// </summary>
        List<LMSShared.Model.LogsForMobileWorker> logs = new List<LMSShared.Model.LogsForMobileWorker>();

        TextView lblreqticket;
        bool ticketscanned = false;
        EditText txtScanTicket;

        ListView lstbarcode;
        Button btnSave;


        /// <summary>
        /// Number of tickets to scan, from toremovereallogs; also the cap on accepted scans.
        /// </summary>
        int reallogs = 0;
        /// <summary>
        /// Passed unchanged to the deallocation request.
        /// </summary>
        int toaddpseudologs = 0;


        /// <summary>
        /// Async so the log fetch can be awaited after the screen is already built and the scan
        /// field wired.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Docket_DeallocateTicketsLayout);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            CommonHeader header = new CommonHeader(this, GetString(Resource.String.m_DocketDeallocation), drawerLayout, false, false);

            lblreqticket = FindViewById<TextView>(Resource.Id.lblreqticket);

            txtScanTicket = FindViewById<EditText>(Resource.Id.txtScanTicket);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;

            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            btnSave.Visibility = ViewStates.Gone;

            lstbarcode = FindViewById<ListView>(Resource.Id.lstbarcode);


            JObject docketInformation = JsonConvert.DeserializeObject<JObject>(Intent.GetStringExtra("data"));
            foreach (var docketproperty in docketInformation)
            {
                switch (docketproperty.Key)
                {
                    case "docket":
                        if (docketproperty.Value != null)
                        {
                            Docket = JsonConvert.DeserializeObject<LMSShared.Model.Docketsummary>(docketproperty.Value.ToString());
                        }
                        break;
                    case "toremovereallogs":
                        if (docketproperty.Value != null)
                        {
                            reallogs = Convert.ToInt32(docketproperty.Value);
                        }
                        break;
                    case "toaddpseudologs":
                        if (docketproperty.Value != null)
                        {
                            toaddpseudologs = Convert.ToInt32(docketproperty.Value);
                        }
                        break;
                }
            }

            lblreqticket.Text = string.Format("{0}: {1}", GetString(Resource.String.m_Required), reallogs);


            // Null, null and the docket ID are passed as given; only logs flagged Active are kept.
            List<LMSShared.Model.LogsForMobileWorker> resp = await WebService.GetLogsForMobileWorker(null, null, Docket.ID);
            logs = resp.Where(l => l.Active).ToList();

            //We want to avoid the 'Show keyboard' button showing by default so we keep the keyboard always hidden
            // with handling keypresses for the scan buttons.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }


        /// <summary>
        /// Handles one scan per Enter: normalises it and checks it, then clears the field and hides
        /// the keyboard whatever the outcome, so each scan starts from an empty field.
        /// </summary>
        private void TxtScanTicket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && !ticketscanned && !string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                ticketscanned = true;
                string scannedval = txtScanTicket.Text.Replace(" ", "");
                scannedval = scannedval.ToUpper();
                txtScanTicket.Text = scannedval;

                // Values of three characters or fewer are rejected as an invalid format without a
                // lookup.
                if (scannedval.Length > 3)
                {
                    // Duplicates are detected by exact string match on the normalised value.
                    if (!ScannedBarcodes.Any(b => b.Equals(scannedval)))
                    {
                        // A log matches on its main barcode or either end barcode; the first match
                        // wins.
                        var barcodelog = logs.Where(l => l.Barcode == scannedval || l.BarcodeEnd1 == scannedval || l.BarcodeEnd2 == scannedval).FirstOrDefault();

                        if (barcodelog != null)
                        {
                            // Status 1 is the only state accepted; a status-1 scan after the list
                            // is full is refused with the too-many-tickets message.
                            if (barcodelog.StatusID == 1 && ScannedBarcodes.Count >= reallogs)
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + ": " + GetString(Resource.String.m_TooManyTickets), Sound.Type.Error);
                            }
                            else if (barcodelog.StatusID == 1)
                            {
                                ScannedBarcodes.Add(scannedval);

                                // A new adapter is built over the same list after each addition so
                                // the list view shows the latest entry.
                                ArrayAdapter barcodearrayadapter = new ArrayAdapter(this, Resource.Layout.barcodes_listlayout, ScannedBarcodes);
                                lstbarcode.Adapter = barcodearrayadapter;

                                // Save is shown only on an exact match. Because scans past
                                // reallogs are rejected, the count cannot step past reallogs.
                                if (ScannedBarcodes.Count == reallogs)
                                {
                                    btnSave.Visibility = ViewStates.Visible;
                                }
                            }
                            else
                            {
                                // Any status other than 1 gets the not-valid-for-deallocation
                                // message.
                                sound.PlayCustomSound(Sound.Type.Error);
                                customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + ": " + GetString(Resource.String.m_LogNotInValidStateForDeallocation), Sound.Type.Error);
                            }
                        }
                        else
                        {
                            // No active log of this docket carries the scanned value.
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + ": " + GetString(Resource.String.m_NotMyDocketTicket), Sound.Type.Error);
                        }


                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + ": " + GetString(Resource.String.m_TicketAlreadyExistOnList), Sound.Type.Error);
                    }


                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + " " + GetString(Resource.String.m_InvalidFormat), Sound.Type.Error);
                }

                // Hides the keyboard again after each scan, in line with the always-hidden input
                // mode set in OnCreate.
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);

                txtScanTicket.Text = "";
                ticketscanned = false;
            }
            e.Handled = false;

        }

        /// <summary>
        /// Bound to the layout's save button through Export; sends the scanned list with true where
        /// the allocation screen passes false.
        /// </summary>
        [Java.Interop.Export()]
        public async void btnSaveClicked(View v)
        {

            if (ScannedBarcodes.Count > 0)
            {
                int res = await WebService.MobileAllocationDeallocation(Docket, ScannedBarcodes, true, toaddpseudologs);

                // Zero means success and closes the activity; 2101 has its own message; any other
                // code is shown after the error prefix.
                switch (res)
                {
                    case 0:
                        sound.PlayCustomSound(Sound.Type.Success);
                        customToast.DispatchNotification(this, GetString(Resource.String.m_DocketDeAllocated), Sound.Type.Success);
                        this.Finish();
                        break;

                    case 2101:
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.m_finalInLeg_Deallocation_error), Sound.Type.Error);
                        break;

                    default:
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, string.Format("{0} {1}", GetString(Resource.String.m_ErrPrefix), res), Sound.Type.Error);
                        break;

                }


            }

        }

        /// <summary>
        /// Back first closes the navigation drawer if it is open, and only otherwise leaves the
        /// activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)Android.Views.GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)Android.Views.GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }

        }

    }


}
