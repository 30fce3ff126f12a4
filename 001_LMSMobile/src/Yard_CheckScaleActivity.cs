/*
 * Runs a check-scale screen where a log barcode is scanned, followed by two short SED readings
 * that are validated, paired and kept in an in-memory session list. scan routes each entry by its
 * length and by which of minSed and maxSed is still zero. ValidateSEDs checks each reading, and
 * ScaleLog stores a completed pair and redraws the list through ShowScans. A
 * System.Threading.Timer started in OnResume calls logScaler every seven seconds to send unsent
 * entries to WebService, and OnStop stops the timer and runs one last send pass.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Google.Android.Material.Tabs;
using Google.Android.Material.Tabs;
using LMSMobile.Classes;
using AndroidX.DrawerLayout.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using Android.Views.InputMethods;
using Java.Interop;
using LMSMobile;
using LMSMobile.Classes;
using LMSShared;
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Timers;
using Xamarin.Essentials;
using Context = Android.Content.Context;
using Environment = Android.OS.Environment;
using File = Java.IO.File;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_CheckScaleActivity : AppCompatActivity
    {
        /// <summary>
        /// Recreated in OnResume; plays the error and success tones for scans and validation.
        /// </summary>
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        DrawerLayout drawerLayout;

        Spinner cmbCondition;
        /// <summary>
        /// Blocks a second scan call while one is running; scan sets it on entry and clears it
        /// before returning.
        /// </summary>
        bool ticketscanned;
        EditText txtScanTicket;
        TextView lblValMaxSED;
        TextView lblscanval;
        TextView lblValMinSED;
        TextView lblsed2;
        TextView lblsed1;
        TextView txtTotalScan;
        /// <summary>
        /// UOMID takes the unit picked in SelectUOM; ValidateSEDs reads _UOMID, which nothing in
        /// this class assigns after its initial 1.
        /// </summary>
        int UOMID = 1, _UOMID = 1;
        /// <summary>
        /// Zero means that reading has not been accepted yet, and scan uses this to decide whether
        /// a short entry is the first or the second SED.
        /// </summary>
        int minSed, maxSed;
        System.Threading.Timer logScalerTimer;
        /// <summary>
        /// Holds 0 or 1 and is swapped with Interlocked so only one logScaler pass runs at a time,
        /// whether the timer or OnStop started it.
        /// </summary>
        int logScalerBusy;

        ListView lstscans;

        /// <summary>
        /// Session list of completed scans; logScaler updates each entry's upload state in place,
        /// and ShowScans rebuilds the view from it.
        /// </summary>
        List<CheckedLog> _LogTable = new();
        /// <summary>
        /// Text of the selected condition, copied into each new log by ScaleLog.
        /// </summary>
        StringBuilder condition = new();

        /// <summary>
        /// One scanned log. SED1 is the lower reading and SED2 the higher, both divided by 100.
        /// ReturnCode starts at 100 so the entry is eligible for upload. A code of 0 means saved
        /// and 2100 means the server did not know the barcode; either code stops further attempts,
        /// as does SavetryCount reaching 4.
        /// </summary>
        private class CheckedLog
        {
            public string Barcode { get; set; }
            public float SED1 { get; set; }
            public float SED2 { get; set; }
            public string Condition { get; set; }
            public int SavetryCount { get; set; }
            public int ReturnCode { get; set; }
            public bool uploaded { get; set; }
            public DateTime ScanDate { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Wires the layout's views and input handlers; the condition list, unit choice and upload
        /// timer are set up later in OnResume.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Yard_CheckScaleLayout);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            cmbCondition = FindViewById<Spinner>(Resource.Id.cmbCondition);
            cmbCondition.ItemSelected += CmbCondition_ItemSelected;
            txtScanTicket = FindViewById<EditText>(Resource.Id.txtScanTicket);
            // Labels the soft keyboard's action key. KeyPress and EditorAction both feed scan, so
            // a hardware Enter and the IME action are both handled.
            txtScanTicket.SetImeActionLabel("Enter", ImeAction.Send);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;
            txtScanTicket.EditorAction += TxtScanTicket_EditorAction;

            lblValMinSED = FindViewById<TextView>(Resource.Id.lblValMinSED);
            lblValMaxSED = FindViewById<TextView>(Resource.Id.lblValMaxSED);
            lblscanval = FindViewById<TextView>(Resource.Id.lblscanval);
            lblsed1 = FindViewById<TextView>(Resource.Id.lblsed1);
            lblsed2 = FindViewById<TextView>(Resource.Id.lblsed2);
            txtTotalScan = FindViewById<TextView>(Resource.Id.txtTotalScan);

            lblsed2.Text = $"{GetString(Resource.String.label_sed)}2";
            lblsed1.Text = $"{GetString(Resource.String.label_sed)}1";

            CommonHeader commonHeader = new CommonHeader(this, GetString(Resource.String.menu_checkscale), drawerLayout,false, false);

            lstscans = FindViewById<ListView>(Resource.Id.lstscans);
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        private void CmbCondition_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (cmbCondition.SelectedItem is CustomList cond && cond.ID > 0)
            {
                // Holds the first display string of the chosen condition, replacing any earlier
                // choice; any selection with ID 0 starts a new empty builder.
                condition.Clear().Append(cond.Displaydata[0]);
            }
            else
            {
                condition = new StringBuilder();
            }
        }

        /// <summary>
        /// Runs scan on Enter; Handled stays false so the key still reaches the text box's default
        /// handling.
        /// </summary>
        private void TxtScanTicket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && !ticketscanned)
            {
                scan();
            }
            e.Handled = false;
        }

        /// <summary>
        /// Reloads the condition list and asks for the unit each time the screen resumes. The timer
        /// is created only when the network is available and no timer exists. OnStop sets it back
        /// to null, so returning to the screen creates a fresh one that first fires after 500 ms
        /// and then every 7000 ms.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            sound = new Sound();
            try
            {
                getConditions();
                SelectUOM();
                if (MainActivity.NetworkAvailable(this) && logScalerTimer == null)
                {
                    logScalerTimer = new System.Threading.Timer(logScaler, null, 500, 7000);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows a dialog whose spinner, built in code, holds the three LOGSPEC_UOM units. Select
        /// stores the chosen unit's ID in UOMID and enables the scan box when that ID is above 0.
        /// Cancel disables the box only when UOMID is below 1, so with its initial value of 1 the
        /// box stays enabled.
        /// </summary>
        public void SelectUOM()
        {
            #region Custom Layout

            LinearLayout linearLayout = new LinearLayout(this);
            linearLayout.LayoutParameters =
                new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent,
                    LinearLayout.LayoutParams.WrapContent);
            linearLayout.Orientation = Orientation.Vertical;



            LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent,
                LinearLayout.LayoutParams.WrapContent);
            parms.SetMargins(40, 0, 0, 0);

            List<CustomList> lstUOM = new List<CustomList>()
            {
                new CustomList
                {
                    ID = (int)LMSShared.Classes.Enums.LOGSPEC_UOM.LBF,
                    Displaydata = new string[] { LMSShared.Classes.Enums.LOGSPEC_UOM.LBF.ToString() },
                    ItemType = CustomList.ListType.Info
                },

                new CustomList
                {
                    ID = (int)LMSShared.Classes.Enums.LOGSPEC_UOM.KN,
                    Displaydata = new string[] { LMSShared.Classes.Enums.LOGSPEC_UOM.KN.ToString() },
                    ItemType = CustomList.ListType.Info
                },

                new CustomList
                {
                    ID = (int)LMSShared.Classes.Enums.LOGSPEC_UOM.CM,
                    Displaydata = new string[] { LMSShared.Classes.Enums.LOGSPEC_UOM.CM.ToString() },
                    ItemType = CustomList.ListType.Info
                }
            };;
            
            Spinner cmbuom = new Spinner(this);
            cmbuom.Adapter = new LstAdapter(this, lstUOM);
            

            linearLayout.AddView(cmbuom, parms);

            #endregion

            using (var alert = new Android.App.AlertDialog.Builder(this))
            {
                alert.SetTitle(GetString(Resource.String.label_select) + " " + GetString(Resource.String.label_uom));
                alert.SetCancelable(true);
                alert.SetView(linearLayout);
                alert.SetPositiveButton(GetString(Resource.String.label_select), delegate
                {
                    var _UOM = cmbuom.SelectedItem as CustomList;

                    if (_UOM != null && _UOM.ID > 0)
                    {
                        txtScanTicket.Enabled = true;
                        UOMID = _UOM.ID;
                    }

                    ;
                });

                alert.SetNegativeButton(GetString(Resource.String.label_cancel),
                    delegate
                    {
                        if (UOMID < 1)
                        {
                            txtScanTicket.Enabled = false;
                        }
                    });

                alert.Show();
            }
        }


        /// <summary>
        /// Fetches conditions from WebService, sorts them by ShortName and places them after a
        /// select entry with ID 0, which CmbCondition_ItemSelected treats as no condition. It is
        /// async void, so OnResume carries on without waiting and the adapter is set after the call
        /// returns.
        /// </summary>
        async void getConditions()
        {
            List<DatabaseEntity> _Condition = await WebService.GetCheckScaleConditions();

            List<CustomList> lstCondition = new List<CustomList>()
            {
                new CustomList()
                    { ID = 0, Displaydata = new string[] {this.GetString(Resource.String.label_select)}, ItemType = CustomList.ListType.ScanMode }
            };

            foreach (DatabaseEntity line in _Condition.OrderBy(c => c.ShortName))
            {
                lstCondition.Add(new CustomList
                {
                    ID = line.ID.GetValueOrDefault(),
                    Displaydata = new string[] { line.ShortName },
                    ItemType = CustomList.ListType.ScanMode
                });
            }

            cmbCondition.Adapter = new LstAdapter(this, lstCondition);
        }

        /// <summary>
        /// Same as the key handler, but for the IME Done action.
        /// </summary>
        private void TxtScanTicket_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Done && !ticketscanned)
            {
                scan();
            }
            e.Handled = false;
        }




        /// <summary>
        /// Routes one entry. Spaces are removed and the text upper-cased; anything longer than
        /// three characters is taken as a new barcode and clears both readings. A shorter entry
        /// fills minSed if it is zero, else maxSed. When both are already set, for instance after
        /// two readings with no barcode, the entry is reported unknown and everything is cleared.
        /// Example: AB1234, then 16, then 20 gives a pair 4 apart that goes to ScaleLog.
        /// </summary>
        void scan()
        {
            if (!string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                ticketscanned = true;
                string code = txtScanTicket.Text.Replace(" ", "");
                code = code.ToUpper();
                if (code.Length > 3)
                {
                    lblscanval.Text = code;
                    lblValMaxSED.Text = "";
                    lblValMinSED.Text = "";
                    minSed = maxSed = 0;
                }
                else if (minSed == 0)
                {
                    // An invalid reading returns 0 and leaves minSed unset, so the next short
                    // entry is tried as the first reading again.
                    minSed = ValidateSEDs(code, true);
                    if (minSed > 0)
                    {
                        lblValMinSED.Text = code;
                    }
                    else
                    {
                        lblValMinSED.Text = "";
                    }

                }
                else if (maxSed == 0)
                {
                    // An invalid second reading leaves maxSed at 0 while minSed is kept, so the
                    // next short entry retries the second reading.
                    maxSed = ValidateSEDs(code, false);
                    if (maxSed > 0 && maxSed > 0)
                    {
                        // Readings more than 9 apart are rejected, for example 20 and 30, and both
                        // readings cleared.
                        if (Math.Abs(minSed - maxSed) > 9)
                        {
                            customToast.DispatchNotification(this,
                                GetString(Resource.String.label_sed) + "s " + lblValMinSED.Text + " " + code + " " +
                                GetString(Resource.String.label_toofar), Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);
                            lblscanval.Text = "";
                            lblValMinSED.Text = "";
                            lblValMaxSED.Text = "";
                            minSed = maxSed = 0;
                        }
                        else
                        {
                            lblValMaxSED.Text = code;
                            // ScaleLog stores the pair only when a barcode is showing; otherwise
                            // both readings stay set and the next short entry falls to the unknown
                            // branch.
                            ScaleLog(minSed, maxSed);
                        }
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, "#" + txtScanTicket.Text.Trim() + " " + GetString(Resource.String.label_unknown), Sound.Type.Error);
                    lblscanval.Text = "";
                    lblValMaxSED.Text = "";
                    lblValMinSED.Text = "";
                    minSed = maxSed = 0;
                }

                // The box is cleared and the keyboard hidden after every non-blank entry, valid or
                // not.
                txtScanTicket.Text = "";
                ticketscanned = false;
                var imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }
        }


        /// <summary>
        /// Returns the reading, or 0 with an error tone and toast when it is rejected. Text that
        /// does not parse gives 0. A parsed value of at most three characters must be from 5 to
        /// 200, and while _UOMID is 1, values of 15 and over must be even. So 12 and 16 pass, 17
        /// and 201 fail, and 13 passes because it is under 15.
        /// </summary>
        int ValidateSEDs(string InputValue, bool FirstSED)
        {
            int _Value = 0;
            try
            {
                if (int.TryParse(InputValue, out _Value))
                {
                    if (InputValue.Trim().Length < 4)
                    {
                        if (_Value > 4 && _Value <= 200)
                        {
                            if (_UOMID == 1 && _Value >= 15 && _Value % 2 != 0)
                            {
                                _Value = 0;
                            }
                        }
                        else
                        {
                            _Value = 0;
                        }
                    }
                }

                if (_Value == 0)
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, "#" + txtScanTicket.Text + "-" + GetString(Resource.String.label_invalid) + " " + InputValue + " " + GetString(Resource.String.label_unknown) +
                        " "+ GetString(Resource.String.label_sed), Sound.Type.Error);
                }
            }
            catch (Exception ex)
            {
            }

            return _Value;
        }

        /// <summary>
        /// Stores a pair once a barcode is on screen. The readings are ordered low to high and
        /// divided by 100, so 20 and 16 become SED1 0.16 and SED2 0.20. After storing, it redraws
        /// the list, plays the success tone and clears the entry state. Whether or not a pair was
        /// stored, the condition spinner is moved to the position getIndex returns for 0.
        /// </summary>
        private void ScaleLog(int sed1, int sed2)
        {
            if (sed1 > 0 && sed2 > 0 && !string.IsNullOrWhiteSpace(lblscanval.Text))
            {
                float _LowSED, _HighSED;
                _LowSED = sed1;
                _HighSED = sed2;

                if (sed1 > sed2)
                {
                    _HighSED = sed1;
                    _LowSED = sed2;
                }

                _LowSED = _LowSED / 100;
                _HighSED = _HighSED / 100;           

                _LogTable.Add(new CheckedLog
                {
                    Barcode = lblscanval.Text,
                    SED1 = _LowSED,
                    SED2 = _HighSED,
                    Condition = condition.ToString(),
                    uploaded = false,
                    SavetryCount = 0,
                    ReturnCode = 100,
                    ScanDate = DateTime.Now
                });
                ShowScans();
                sound.PlayCustomSound(Sound.Type.Success);
                lblscanval.Text = "";
                lblValMaxSED.Text = "";
                lblValMinSED.Text = "";
                minSed = maxSed = 0;
            }

            if (cmbCondition.Adapter is LstAdapter _mycon)
            {
                cmbCondition.SetSelection(_mycon.getIndex(0));
            }

            ticketscanned = false;
        }

        /// <summary>
        /// Rebuilds the list view from _LogTable, newest first, numbering rows from 1. Readings are
        /// multiplied back by 100 for display, and a row is marked recheck when they differ by more
        /// than 4; 0.16 and 0.22 show as 16 and 22, six apart. The status column shows the server
        /// message if one is set, else saved or not saved.
        /// </summary>
        void ShowScans()
        {
            try
            {
                List<CustomList> scanList = new List<CustomList>();
                var line = 1;
                foreach (var _line in _LogTable.OrderByDescending(l => l.ScanDate))
                {
                    string errMsg = "";
                    float SED1 = (_line.SED1 * 100);
                    float SED2 = (_line.SED2 * 100);

                    if (Math.Abs(SED1-SED2) > 4)
                    {
                        errMsg = "recheck";
                    }

                    scanList.Add(new CustomList
                    {
                        ID = line,
                        Displaydata = new[]
                        {
                            $"{_line.Barcode}  {SED1}  {SED2}",
                            !string.IsNullOrWhiteSpace(_line.Message) ? _line.Message : _line.uploaded ? GetString(Resource.String.label_saved)?? "" 
                            : GetString(Resource.String.label_notsaved)?? "",
                            _line.uploaded.ToString(),
                            errMsg
                        },
                        ItemType = CustomList.ListType.LoadedLogList
                    });
                    line++;

                }

                // The adapter is assigned on the UI thread because logScaler calls ShowScans from
                // the timer's thread.
                RunOnUiThread(() =>
                {
                    LstAdapter _myAdapter = new LstAdapter(this, scanList);
                    lstscans.Adapter = _myAdapter;
                    txtTotalScan.Text = $"Checkscaled this session = {_LogTable.Count}";
                }      );
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Bound by name from the layout's onClick; closing the screen leads to OnStop and its last
        /// upload pass.
        /// </summary>
        [Export("btnfinishClicked")]
        public void btnfinishClicked(View v)
        {
            Finish();
        }

        /// <summary>
        /// Back first closes an open drawer, and only leaves the screen when the drawer is already
        /// closed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Stops the timer and sets it to null so OnResume can make a new one, then makes one more
        /// upload pass. logScaler is async void and returns to the caller at its first await, so
        /// that pass may still be sending after the activity has stopped.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                logScalerTimer?.Dispose();
                logScalerTimer = null;
                logScaler(null);
            }
            catch (Exception ex)
            {
            }

            base.OnStop();
        }

        /// <summary>
        /// Sends pending logs when the network is up. A log is pending while it has had fewer than
        /// 4 tries and its ReturnCode is neither 0 nor 2100. Each attempt counts as a try whatever
        /// the result, so a log that keeps failing with another code is sent at most four times and
        /// then stays not saved. The list is redrawn only when something was sent.
        /// </summary>
        async void logScaler(object state)
        {
            if (System.Threading.Interlocked.Exchange(ref logScalerBusy, 1) == 1)
            {
                return;
            }
            try
            {
                if (MainActivity.NetworkAvailable(this))
                {
                    // ToList takes a snapshot, so logs that ScaleLog adds during the awaits are
                    // not enumerated in this pass and wait for the next tick.
                    var Logs = _LogTable.Where(l => l.SavetryCount < 4 && l.ReturnCode != 0 && l.ReturnCode != 2100).ToList();
                    if (Logs.Count > 0)
                    {
                        foreach (CheckedLog _Log in Logs)
                        {
                            // Each log is awaited in turn, so a slow call delays the rest; a tick
                            // that starts while an earlier one is still sending returns at once.
                            _Log.ReturnCode = await WebService.AddLogCheckScale(_Log.Barcode, _Log.SED1, _Log.SED2, _Log.Condition, false);
                            _Log.SavetryCount += 1;
                            if (_Log.ReturnCode == 2100)
                            {
                                _Log.Message = this.GetString(Resource.String.label_unknown);
                            }
                            else if (_Log.ReturnCode == 0)
                            {
                                _Log.uploaded = true;
                            }
                        }

                        ShowScans();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Cleared in finally so an exception does not leave every later tick returning at
                // once.
                System.Threading.Interlocked.Exchange(ref logScalerBusy, 0);
            }
        }
    }
}
