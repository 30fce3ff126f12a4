/*
 * Lets a yard worker scan a log tag, look the log up through WebService, and either reject it with
 * a reason code or clear an existing reject. A scan in the text field runs ValidateTicket. In QC
 * mode, set by the "quality" intent extra, it first requires a QC log for the barcode. It then
 * picks the matching active log and refuses it when its SED, docket status or set-aside status
 * disqualify it; otherwise it shows the log's details and the principal's reject codes. The button
 * handler sends the reject or unreject, then re-runs ValidateTicket on the same barcode so the
 * screen shows the new state. The fields _log, rejectCodes and QcLogId carry state from the scan
 * to the button press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared.Model;
using EditText = Android.Widget.EditText;
using Sound = LMSMobile.Classes.Sound;


namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_RejectUnrejectActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private ListView lstLoginfo;
        private EditText txt_scan;
        private TextView lblrejectcode;
        /// <summary>
        /// True while a scan is being validated; further Enter presses are ignored until
        /// ValidateTicket resets it.
        /// </summary>
        private bool ticketscanned;
        /// <summary>
        /// Read once from the "quality" intent extra; it switches on the QC log lookup and prefixes
        /// the title.
        /// </summary>
        private bool Quality;
        private ProgressBar pgbar;
        private Spinner cmbrejectcode;
        private Button btnRejectUnreject;
        LogsForMobileWorker _log;
        /// <summary>
        /// QC log ID found for the scanned barcode, or 0; it is passed to RejectUnrejectLog in both
        /// modes.
        /// </summary>
        private int QcLogId;
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        /// <summary>
        /// Reject codes sorted by FullName; spinner position is always this list's index plus one,
        /// because position 0 holds the placeholder row.
        /// </summary>
        List<DatabaseEntity> rejectCodes = new List<DatabaseEntity>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.yard_rejectunreject);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            lstLoginfo = FindViewById<ListView>(Resource.Id.lstLoginfo);
            lblrejectcode = FindViewById<TextView>(Resource.Id.lblrejectcode);
            btnRejectUnreject = FindViewById<Button>(Resource.Id.btnRejectUnreject);
            txt_scan = FindViewById<EditText>(Resource.Id.txt_scan);
            txt_scan.KeyPress += Txt_scan_KeyPress;
            Quality = Intent.GetBooleanExtra("quality", false);
            // In QC mode the title becomes the QC title followed by the Reject/Unreject label.
            if (Quality)
            {
                new CommonHeader(this, GetString(Resource.String.Title_QC) + " " + GetString(Resource.String.label_Reject_Unreject), drawerLayout, false, false);
            }
            else
            {
                new CommonHeader(this, GetString(Resource.String.label_Reject_Unreject), drawerLayout, false, false);
            }

            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            cmbrejectcode = FindViewById<Spinner>(Resource.Id.cmbrejectcode);
            cmbrejectcode.ItemSelected += Cmbrejectcode_ItemSelected;
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        private void Txt_scan_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Only Enter with non-blank text starts a lookup, and only when no earlier scan is
            // still being validated.
            if (e.KeyCode == Keycode.Enter && !ticketscanned && !string.IsNullOrWhiteSpace(txt_scan.Text))
            {
                ticketscanned = true;
                // Spaces are removed and the text upper-cased so it can be compared directly with
                // the log's Barcode, BarcodeEnd1 and BarcodeEnd2.
                string _brCode = txt_scan.Text.Replace(" ", "").ToUpper();
                txt_scan.Text = _brCode;
                ValidateTicket(_brCode);
            }
            // Leaving the event unhandled lets the EditText still receive the key.
            e.Handled = false;
        }

        /// <summary>
        /// Runs as async void, so callers do not wait for it. Any exception is caught and ignored,
        /// so the field clear, flag reset and progress-bar hide at the end still run.
        /// </summary>
        private async void ValidateTicket(string _brCode)
        {
            try
            {
                pgbar.Visibility = ViewStates.Visible;
                if (Quality)
                {
                    // Cleared first so a QC ID from an earlier scan is never reused when this
                    // barcode has none.
                    QcLogId = 0;
                    var Qc =await WebService.GetQCLog(_brCode);
                    if (Qc != null && Qc.ID > 0)
                    {
                        QcLogId = Qc.ID.Value;
                    }
                }

                // Outside QC mode the lookup always proceeds; in QC mode it needs a QC log with ID
                // > 0, otherwise the "cannot hold" error below is shown.
                if (!Quality || QcLogId > 0)
                {
                    List<LogsForMobileWorker> logsForMobileWorkerList =
                        await WebService.GetLogsForMobileWorker(_brCode);
                    if (logsForMobileWorkerList != null && logsForMobileWorkerList.Count > 0)
                    {
                        // The first active log whose main tag or either end tag equals the scan is
                        // chosen, so scanning either end finds the same log.
                        _log = logsForMobileWorkerList.Where(l => l.Active && (l.Barcode == _brCode || l.BarcodeEnd1 == _brCode || l.BarcodeEnd2 == _brCode)).FirstOrDefault();
                        // The action controls are hidden before the checks, so a rejected or
                        // failed scan never leaves the previous log's controls showing.
                        btnRejectUnreject.Visibility = ViewStates.Gone;
                        lblrejectcode.Visibility = ViewStates.Gone;
                        cmbrejectcode.Visibility = ViewStates.Gone;
                        if (_log != null)
                        {
                            // Checks run in this order, and only the first failing one is
                            // reported: missing volume (SED must be corrected), docket status
                            // below MERCH_CONFIRM, then set-aside received.
                            if (!_log.Volume.HasValue)
                            {
                                string _msg = _log.Barcode + " " + GetString(Resource.String.label_correct_The_Sed);
                                sound.PlayCustomSound(Sound.Type.Error);
                                customToast.DispatchNotification(this, _msg, Sound.Type.Error);
                            }
                            else if (_log.DocketStatusID < (int)STATUSENUM.MERCH_CONFIRM)
                            {
                                string _msg = _log.Barcode + " " + GetString(Resource.String.label_Merchantprocess_notcompleted);
                                customToast.DispatchNotification(this, _msg, Sound.Type.Error);
                                sound.PlayCustomSound(Sound.Type.Error);
                            }
                            else if (_log.StatusID == (int)STATUSENUM.SET_ASIDE_RECVD)
                            {
                                string _msg = _log.Barcode + " " + GetString(Resource.String.label_SetAsideReceived);
                                sound.PlayCustomSound(Sound.Type.Error);
                                customToast.DispatchNotification(this, _msg, Sound.Type.Error);
                            }
                            else
                            {
                                binddata();
                                sound.PlayCustomSound(Sound.Type.Success);
                                lblrejectcode.Visibility = ViewStates.Visible;
                                cmbrejectcode.Visibility = ViewStates.Visible;
                                // Awaited before the selection below, because the spinner position
                                // is computed from the freshly loaded rejectCodes.
                                await Getrejectcodeforprincipal(_log.PrincipalID);
                                if (_log.StatusID == (int)STATUSENUM.REJECT_RECVD)
                                {
                                    btnRejectUnreject.Visibility = ViewStates.Visible;
                                    // Example: if the log's RejectCodeID is the third code in
                                    // sorted order, IndexOf gives 2 and the spinner selects
                                    // position 3. If no code matches, IndexOf gives -1 and the
                                    // placeholder at position 0 is selected.
                                    DatabaseEntity DBentity =rejectCodes.Where(r => r.ID == _log.RejectCodeID).FirstOrDefault();
                                    var pos = rejectCodes.IndexOf(DBentity);
                                    cmbrejectcode.SetSelection(pos + 1);
                                    // An already rejected log shows its current code read-only;
                                    // the button then performs an unreject.
                                    cmbrejectcode.Enabled = false;
                                    btnRejectUnreject.Text= GetString(Resource.String.label_UnReject);
                                }
                                else
                                {
                                    // For a log that is not rejected, the button stays hidden
                                    // until Cmbrejectcode_ItemSelected sees a real code chosen.
                                    btnRejectUnreject.Visibility = ViewStates.Gone;
                                    btnRejectUnreject.Text = GetString(Resource.String.label_Reject_Edit);
                                    cmbrejectcode.Enabled = true;
                                }
                            }

                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.label_Barcode) + " " + _brCode + " " + GetString(Resource.String.msg_cnothold), Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.label_Barcode) + " " + _brCode + " " + GetString(Resource.String.msg_cnothold), Sound.Type.Error);
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.label_Barcode) + " " + _brCode + " " + GetString(Resource.String.msg_cnothold), Sound.Type.Error);
                }
            }
            catch (Exception )
            {
                
            }

            txt_scan.Text = "";
            ticketscanned = false;
            pgbar.Visibility = ViewStates.Gone;
        }

        private void binddata()
        {
            // The literal "Received" is shown for any StatusID not matched by a case below.
            var status = "Received";
            switch (_log.StatusID)
            {
                case (int)STATUSENUM.BIN_ALLOCATED:
                    status =GetString(Resource.String.label_BinRecvd);
                    break;
                case (int)STATUSENUM.CHECKED_INTO_PROCESS:
                    status = GetString(Resource.String.label_CheckIn);
                    break;
                case (int)STATUSENUM.SET_ASIDE_RECVD:
                    status = GetString(Resource.String.label_SetAsideReceived);
                    break;
                case (int)STATUSENUM.REJECT_RECVD:
                    status = GetString(Resource.String.label_REJECTReceived);
                    break;
            }
            var _data = new List<CustomList>();
            _data.Add(new CustomList { Displaydata = new string[] { GetString(Resource.String.label_tag) + ":", _log.Barcode }, ItemType = CustomList.ListType.LogLookup });
            _data.Add(new CustomList { Displaydata = new string[] { GetString(Resource.String.label_Docket) + ":", _log.DocketNumber }, ItemType = CustomList.ListType.LogLookup });
            _data.Add(new CustomList { Displaydata = new string[] { GetString(Resource.String.label_Product) + ":", _log.LogSpecification }, ItemType = CustomList.ListType.LogLookup });
            _data.Add(new CustomList { Displaydata = new string[] { GetString(Resource.String.label_status) + ":", status }, ItemType = CustomList.ListType.LogLookup });
            // Null ED1, ED2 or AvgSED values show as an empty string.
            _data.Add(new CustomList { Displaydata = new string[] { GetString(Resource.String.label_closed) + " " + GetString(Resource.String.label_SED) + ":", _log.ED1?.ToString() ?? "" }, ItemType = CustomList.ListType.LogLookup });
            _data.Add(new CustomList { Displaydata = new string[] { GetString(Resource.String.label_open) + " " + GetString(Resource.String.label_SED) + ":", _log.ED2?.ToString() ?? "" }, ItemType = CustomList.ListType.LogLookup });
            // AvgSED is shown multiplied by 100, so 0.25 displays as 25.
            _data.Add(new CustomList { Displaydata = new string[] { GetString(Resource.String.label_AverageSED) + " " + GetString(Resource.String.label_SED) + ":", (_log.AvgSED * 100)?.ToString() ?? "" }, ItemType = CustomList.ListType.LogLookup });
            var _data1 = _data;
            var adapter = new LstAdapter(this, _data1);
            lstLoginfo.Adapter = adapter;
        }

        private async Task Getrejectcodeforprincipal(int principalId)
        {
            // When offline, rejectCodes and the spinner keep their previous contents and only an
            // error toast is shown.
            if (MainActivity.NetworkAvailable(this))
            {
                var allRejectcodes= await WebService.GetRejectCodes(principalId);
                rejectCodes =
                    allRejectcodes.OrderBy(s => s.FullName).ToList();
                var _data = new List<CustomList>();
                // Placeholder row with ID -1 at position 0; its ID fails the > 0 checks, so
                // selecting it never enables the reject.
                _data.Add(new CustomList { ID = -1, Displaydata = new string[] { "-" + GetString(Resource.String.label_selectscancode).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode });
                var _data1 = _data;
                foreach (var r in rejectCodes)
                {
                    // r.ID.Value assumes every reject code returned has an ID.
                    _data1.Add(new CustomList { ID = r.ID.Value, Displaydata = new string[] { r.FullName }, ItemType = CustomList.ListType.ScanMode });
                }
                var adapter = new LstAdapter(this, _data1);
                cmbrejectcode.Adapter = adapter;
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                string _msg = (GetString(Resource.String.msg_CheckConnection) ?? "");
                customToast.DispatchNotification(this, _msg, Sound.Type.Error);
            }
        }

        private void Cmbrejectcode_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList CODE = cmbrejectcode.SelectedItem as CustomList;
            // Only a real code (ID > 0) shows the button; picking the placeholder afterwards does
            // not hide it again.
            if (CODE != null && CODE.ID > 0)
            {
                btnRejectUnreject.Visibility = ViewStates.Visible;
            }
        }

        [Export("btnRejectUnrejectClicked")]
        public async void btnRejectUnrejectClicked(View v)
        {
            if (_log != null && _log.ID > 0)
            {
                // Null SaleLength and FetchedDate are filled with 0 and the current time on the
                // log object before it is sent.
                if (!_log.SaleLength.HasValue)
                {
                    _log.SaleLength = 0;
                }
                if (!_log.FetchedDate.HasValue)
                {
                    _log.FetchedDate = DateTime.Now;
                }

                // The button reads the loaded log's status: a log not yet rejected is rejected
                // with the spinner's code, and a rejected log is unrejected.
                if (_log.StatusID != (int)STATUSENUM.REJECT_RECVD)
                {

                    CustomList CODE = cmbrejectcode.SelectedItem as CustomList;
                    if (CODE != null && CODE.ID > 0)
                    {
                        _log.RejectCodeID = CODE.ID;
                        var saved=        await WebService.RejectUnrejectLog(_log, CODE.ID,QcLogId);
                        // A return of 0 is treated as success; any other value shows nothing and
                        // leaves the screen unchanged.
                        if (saved == 0)
                        {
                            string _msg = (GetString(Resource.String.msg_saved) ?? "") + " " + GetString(Resource.String.label_REJECTReceived);
                            customToast.DispatchNotification(this, _msg, Sound.Type.Success);
                            // Re-validating the barcode reloads the log, so the button switches to
                            // Unreject and the spinner locks on the saved code.
                            ValidateTicket(_log.Barcode);
                        }
                    }
                }
                else
                {
                    // Unreject sends a null code and clears RejectCodeID on the local log.
                    _log.RejectCodeID = null;
                    var saved=   await WebService.RejectUnrejectLog(_log, null,QcLogId);
                    if (saved == 0)
                    {
                        string _msg = (GetString(Resource.String.msg_saved) ?? "") + " " + GetString(Resource.String.label_UnReject);
                        customToast.DispatchNotification(this, _msg, Sound.Type.Success);
                        ValidateTicket(_log.Barcode);
                    }
                }


            }
        }

        public override void OnBackPressed()
        {
            // Back first closes an open navigation drawer and only leaves the screen when the
            // drawer is already closed.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
