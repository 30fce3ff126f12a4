/*
 * Screen where a user enters a depot docket for one wagon packet, photographs it, and scans log
 * barcodes onto it. OnCreate reads the wagon from the "data" intent extra and keeps its first
 * packet. OnResume fetches that packet's docket, fills the fields and the Old* baselines, loads
 * the loadable logs into LoadableLogs, and starts a timer for MoveFailedLogs. A scan goes from
 * Txtscaninput_KeyPress to LoadProduct, which uses the cache or asks getloadedLogs to fetch the
 * barcode; either path ends in processLog, which posts the load and queues failures in FailedLogs
 * for the timer to retry. OnStop stops the timer and completes the docket, unless the camera round
 * trip through btnimageClicked and OnActivityResult is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using LMSShared.Model;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using LMSMobile.Classes;
using AndroidX.DrawerLayout.Widget;
using System.IO;  
using System.Threading.Tasks;
using Java.IO;
using Android.Text;
using Newtonsoft.Json;
using static Android.Widget.AdapterView;
using InputTypes = Android.Text.InputTypes;
using Newtonsoft.Json.Linq;
using static Android.Graphics.BitmapFactory;
using Android.Content.Res;
using Timer = System.Threading.Timer;
using Xamarin.Essentials;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace LMSMobile
{
    /// <summary>
    /// Locked to portrait; the camera launched by btnimageClicked puts this activity in the
    /// background, which is why OnStop checks _CameraButtonClicked.
    /// </summary>
    [Activity(Theme = "@style/AppTheme",  ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Rail_AddDepotDocketActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        LMSMobile.Classes.Sound sound = new LMSMobile.Classes.Sound();
        LMSMobile.Classes.CustomToast customToast = new LMSMobile.Classes.CustomToast();
        ProgressBar pgbar;
        AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;

        TextView lblWagon, lblOpid, lblscanned, lbltogo;
        EditText txtdocket,txtlogcount, txtscaninput;
        Button btnLogspec, btnAddDocket;
        ImageButton btnimage;
        /// <summary>
        /// First packet of the wagon passed in the intent; stays null when no "data" extra arrives,
        /// and most handlers check for that before doing anything.
        /// </summary>
        PacketAtDepot SelectedPacket;
        /// <summary>
        /// Server copy of the packet's docket, replaced in OnResume. Its LoadLocationDocketID keys
        /// image upload, log loading and completion, and decides which logs count as scanned on
        /// this docket.
        /// </summary>
        LoadedDocket _docket = new LoadedDocket();
        /// <summary>
        /// Logs whose load call returned non-zero, retried by MoveFailedLogs; locked because the
        /// timer callback and processLog both touch it.
        /// </summary>
        private List<LoadableLogsAtdepot> FailedLogs = new List<LoadableLogsAtdepot>();
        /// <summary>
        /// Cache of logs fetched by getloadedLogs, one entry per barcode because merges replace
        /// entries that share a barcode; locked because timer-thread code also reads and writes it.
        /// </summary>
        private List<LoadableLogsAtdepot> LoadableLogs = new List<LoadableLogsAtdepot>();
        ListView lstScanned;
        /// <summary>
        /// Baseline docket number; with Oldlogspec and Oldlogcount it is what showSavebutton and
        /// saveDocket compare against to detect edits, and all three are reset after a load or a
        /// successful save.
        /// </summary>
        string OldDocketNumber = "";
        string Oldlogspec = "";
        /// <summary>
        /// Created in OnResume, disposed and set to null in OnStop, so only one timer runs while
        /// the screen is visible.
        /// </summary>
        Timer failedLogsTimer;
        /// <summary>
        /// Null asks GetloadableLogsAtdepot for a full fetch; after each fetch it is set to 15
        /// seconds before the current UTC time, and LoadProduct clears it again before a barcode
        /// lookup.
        /// </summary>
        DateTime? fetchdate = null;
        private int Oldlogcount = 0;
        /// <summary>
        /// Spec ID picked in the dialog; 0 means none was picked, and saveDocket then falls back to
        /// the packet's own spec.
        /// </summary>
        private int newlogspecId = 0;
        /// <summary>
        /// Set just before the camera starts and cleared in OnActivityResult, so the OnStop caused
        /// by the camera does not complete the docket.
        /// </summary>
        private bool _CameraButtonClicked = false;
        /// <summary>
        /// Public Pictures folder; the camera writes tmp.jpg here and OnActivityResult reads and
        /// deletes it.
        /// </summary>
        string temppath = "";
      
        /// <summary>
        /// True while a scan is being handled, so further Enter keys are ignored; LoadProduct or an
        /// empty input resets it.
        /// </summary>
        private bool ticketscanned = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
           
            SetContentView(Resource.Layout.activity_rail_addDepotDocket);

            drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.drawer_layout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            pgbar.BringToFront();
            // Builds the shared header with this screen's title and hooks it to the drawer.
            new LMSMobile.Classes.CommonHeader(this, GetString(Resource.String.wagondetails), drawerLayout);

            lblWagon = FindViewById<TextView>(Resource.Id.lblwagon);

            txtdocket = FindViewById<EditText>(Resource.Id.txtdocket);
            // Both the docket text and the log count fields re-run showSavebutton, so the save
            // button tracks every edit.
            txtdocket.AfterTextChanged += Txtdocket_AfterTextChanged;
           lblOpid = FindViewById<TextView>(Resource.Id.lblopid);
            lblscanned = FindViewById<TextView>(Resource.Id.lblscanned);
            lbltogo = FindViewById<TextView>(Resource.Id.lbltogo);
            btnLogspec = FindViewById<Button>(Resource.Id.btnlogspec);
            btnAddDocket = FindViewById<Button>(Resource.Id.btnAddDocket);
            // Hidden until showSavebutton sees a difference from the loaded values.
            btnAddDocket.Visibility = ViewStates.Gone;
            txtlogcount = FindViewById<EditText>(Resource.Id.txtlogcount);
            txtlogcount.TextChanged += Txtlogcount_TextChanged; //new logcount change
            txtscaninput=FindViewById<EditText>(Resource.Id.txtscaninput);

            // Barcodes entered here are processed only when Enter arrives.
            txtscaninput.KeyPress += Txtscaninput_KeyPress;
            btnimage = FindViewById<ImageButton>(Resource.Id.btnimage);

            lstScanned = FindViewById<ListView>(Resource.Id.lstshownoloaded);

            // JSON of a WagonAtDepot; the whole screen works on the packet taken from it.
            String jsonpacket = Intent.GetStringExtra("data");

            temppath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;

            if (!string.IsNullOrWhiteSpace(jsonpacket))
            {
                var wagon = JsonConvert.DeserializeObject<WagonAtDepot>(jsonpacket);

                // Only the first packet of the wagon is used.
                SelectedPacket = wagon.Packets[0];

                lblWagon.Text = wagon.WagonNumber + " - " + SelectedPacket.PacketNumber;
            }

            // Keeps the soft keyboard closed on entry.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        void Txtdocket_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
     
            showSavebutton();
        }
        private void Txtlogcount_TextChanged(object sender, TextChangedEventArgs e)
        {
            showSavebutton();
        }
        /// <summary>
        /// Handles one scan per Enter: normalises the text, passes it to LoadProduct, then hides
        /// the keyboard and clears the field.
        /// </summary>
        private void Txtscaninput_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Enter is ignored while ticketscanned is still set from an earlier scan.
            if (e.KeyCode == Keycode.Enter && !ticketscanned)
            {
                // Do something when the enter key is pressed

                ticketscanned = true;

                if (!string.IsNullOrWhiteSpace(txtscaninput.Text))
                {
                    var sbarcode = txtscaninput.Text;

                    // Spaces are removed before trimming and upper-casing, so " ab 12 " becomes
                    // "AB12", the form compared with cached barcodes.
                    sbarcode = sbarcode.Replace(" ", "");

                    if (!string.IsNullOrWhiteSpace(sbarcode))
                    {
                        sbarcode = sbarcode.Trim().ToUpper();

                        txtscaninput.Text = sbarcode;

                        LoadProduct(sbarcode);
                    }
                    else
                    {
                        // Input made only of spaces releases the guard without a lookup.
                        ticketscanned = false;
                    }
                }
                else
                {
                    ticketscanned = false;
                }


                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
                // Cleared after every Enter, whatever the outcome, so the next scan starts from an
                // empty field.
                txtscaninput.Text = "";
            }
            // Leaving the event unhandled lets the key continue through normal processing.
            e.Handled = false;
        }




        /// <summary>
        /// Runs each time the screen becomes visible: exits when rail is disabled, reloads the
        /// docket, fills the fields and baselines, loads logs, and starts the retry timer.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            // Nothing is loaded when no user is logged in.
            if (MainActivity.CurrentUser != null)
            {
                // Closes the screen when RailEnabled reports rail as off.
                if (!Rail_RailMenuActivity.RailEnabled(out bool rls))
                {
                    Finish();
                    return;
                }
                else
                { 
                    if (SelectedPacket != null && SelectedPacket.ID > 0 )
                    { 
                        pgbar.Visibility = ViewStates.Visible;

                        _docket = await WebService.GetLoadedDocket(SelectedPacket.ID);

                        if (_docket != null)
                        { 
                            // Only an existing docket (ID above 0) fills the fields; otherwise
                            // they keep what the user typed, and the packet stays without a docket
                            // until saveDocket creates one.
                            if (_docket.LoadLocationDocketID > 0)
                            {
                                OldDocketNumber = txtdocket.Text = _docket.DocketNumber;
                                Oldlogspec = btnLogspec.Text = _docket.LogSpec;
                                SelectedPacket.LogSpecificationID = _docket.LogSpecificationID;
                                txtlogcount.Text = _docket.LogCount.ToString();
                                lblscanned.Text = _docket.Scanned.ToString();
                                lblOpid.Text = _docket.OpID;
                                SelectedPacket.LoadLocationDocketID = _docket.LoadLocationDocketID;
                                Oldlogspec = btnLogspec.Text;
                                Oldlogcount = _docket.LogCount;
                                // Remaining logs never go below zero: LogCount 20 with 5 scanned
                                // shows 15, with 25 scanned shows 0.
                                int togoCount = (Oldlogcount - _docket.Scanned > 0 ? Oldlogcount - _docket.Scanned : 0);

                                lbltogo.Text = togoCount.ToString();
                                if (_docket.Photo != null && _docket.Photo.Length > 0)
                                {
                                    createImage();
                                }
                            }
                        }

                        // With a spec known, from the docket or the packet, the button shows the
                        // packet's spec text, which also becomes the baseline, and a full log load
                        // starts without being awaited.
                        if (SelectedPacket.LogSpecificationID > 0)
                        { 
                            btnLogspec.Text = Oldlogspec = SelectedPacket.LogSpec;
                            getloadedLogs();
                        }
                        if (failedLogsTimer == null)
                        {
                            // First tick after 10 seconds, then every 15 seconds, on a thread-pool
                            // thread rather than the UI thread.
                            failedLogsTimer = new Timer(x => MoveFailedLogs(x), null, dueTime: 10000, period: 15000);
                        }
                        pgbar.Visibility = ViewStates.Gone;
                    }
                }
            }
        }
        /// <summary>
        /// Stops retries while the screen is hidden; OnResume starts a new timer.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            if (failedLogsTimer != null)
            {
                failedLogsTimer.Dispose();
                failedLogsTimer = null;
            }
            //close open docket when leaving activity
            if (!_CameraButtonClicked)
            {
                if (SelectedPacket != null)
                {
                    if (SelectedPacket.LoadLocationDocketID > 0)
                    {
                        // Closes the packet's docket on the server when the user leaves, using the
                        // ID held in _docket.
                        WebService.CompleteOutDocket((int)_docket.LoadLocationDocketID);
                    }
                }
            }
        }

        /// <summary>
        /// Exported so the layout's onClick attribute can reach this method by name.
        /// </summary>
        [Java.Interop.Export("btnLogspecClicked")]
        public void btnLogspecClicked(View v)
        {
            setUpLogSpec(); 
        }
        /// <summary>
        /// Shows the spec picker in a dialog. Save copies the chosen ID into newlogspecId and its
        /// text into btnLogspec, where showSavebutton compares it with Oldlogspec. Nothing goes to
        /// the server until saveDocket.
        /// </summary>
        private void setUpLogSpec()
        {
            if (SelectedPacket != null && SelectedPacket.ID > 0)
            {
                HideKeyboard();

                pgbar.Visibility = ViewStates.Visible;
                Classes.SelectLogspecification ls = new Classes.SelectLogspecification(this,null);

                using (Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme))
                {
                    alert.SetTitle(GetString(Resource.String.logspec));

                    alert.SetCancelable(true);
                    alert.SetView(ls.masterlayout);
                    alert.SetPositiveButton(GetString(Resource.String.saveupper), ((EventHandler<DialogClickEventArgs>)((senderAlert, args) =>
                    {
                        // The button text takes the form Principal:ConcatenateLogspec, and that
                        // text is what change detection compares.
                        var selected = ls.lspec.Principal + ":" + ls.lspec.ConcatenateLogspec;

                        newlogspecId = ls.lspec.ID;

                        btnLogspec.Text = selected;
                        pgbar.Visibility = ViewStates.Gone;

                        showSavebutton();
                    })));

                    alert.SetNegativeButton(GetString(Resource.String.cancelupper), ((EventHandler<DialogClickEventArgs>)((senderAlert, args) =>
                    {
                        pgbar.Visibility = ViewStates.Gone;
                    })));

                    Dialog dialog = alert.Create();
                    dialog.Show();
                }
            }
        }
        /// <summary>
        /// The save button shows only when the log count parses and the spec text, the trimmed
        /// upper-cased docket number or the count differs from the baseline. Baseline "D12" with
        /// count 10: typing "d12 " hides it, changing the count to 12 shows it, and an empty count
        /// hides it.
        /// </summary>
        private void showSavebutton()
        {
            if (int.TryParse(txtlogcount.Text, out int log))
            {
                if (Oldlogspec != btnLogspec.Text || OldDocketNumber != txtdocket.Text.Trim().ToUpper() || Oldlogcount != log)
                {
                    btnAddDocket.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnAddDocket.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                btnAddDocket.Visibility = ViewStates.Gone;
            }
        }

        [Java.Interop.Export("btnAddDocketClicked")]
        public async void btnAddDocketClicked(View v)
        {
            await saveDocket();
        }

        /// <summary>
        /// Photo capture needs a docket on the server, so one is saved first when the packet has
        /// none, and a failed save stops here.
        /// </summary>
        [Java.Interop.Export("btnimageClicked")]
        public async void btnimageClicked(View v)
        {
            if (SelectedPacket != null && SelectedPacket.ID > 0)
            {
                if (SelectedPacket.LoadLocationDocketID == null || SelectedPacket.LoadLocationDocketID == 0)
                {
                    if (!await saveDocket()) return;
                }

                if (MainActivity.PermissionAllowed(this))
                {

                    // Must be set before the camera starts, because its launch triggers OnStop.
                    _CameraButtonClicked = true;

                    // A file URI in ExtraOutput makes the camera write the full image to tmp.jpg
                    // instead of returning a thumbnail.
                    Android.Net.Uri photoURI = Android.Net.Uri.FromFile(new Java.IO.File(temppath + "/tmp.jpg"));
                    Intent intent = new Intent(MediaStore.ActionImageCapture);
                    intent.PutExtra(MediaStore.ExtraOutput, photoURI);
                    // Request code 0; OnActivityResult does not check it.
                    StartActivityForResult(intent, 0);

                }
                else
                {
                    sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.notallowed) + " or " + GetString(Resource.String.camera), Sound.Type.Error);
                }
            }
        }

        /// <summary>
        /// Clears the camera flag for any result. On OK it re-encodes the photo, uploads it to the
        /// docket, shows a 70x70 thumbnail on success, and deletes the temp file.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            _CameraButtonClicked = false; // clicking camera done so no need to keep checking

            if (resultCode == Result.Ok)
            {
                string tmpImg = temppath + "/tmp.jpg";

                BitmapFactory.Options o = new BitmapFactory.Options
                {
                    InPurgeable = true
                };

                var origbp = BitmapFactory.DecodeFile(tmpImg, o);
                // When the file cannot be decoded it returns before the progress bar is shown.
                if (origbp == null)
                    return;
                byte[] byteArray;

                using (var ms = new  System.IO.MemoryStream())
                {
                    // Re-encodes as JPEG at quality 40 of 100 to shrink the upload.
                    origbp.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 40, ms);
                    byteArray = ms.ToArray();
                }
                pgbar.Visibility = ViewStates.Visible;


                // Uses the docket ID from _docket and the upper-cased docket text; a return code
                // of 0 means success.
                int code = await WebService.UploadLogDocketImage((int)_docket.LoadLocationDocketID,txtdocket.Text.ToUpper(),1, byteArray);
         
                if (code == 0) {

                    var nbitmap = Bitmap.CreateScaledBitmap(origbp, 70, 70, false);


                    btnimage.SetImageBitmap(nbitmap);
                    customToast.DispatchNotification(this, GetString(Resource.String.imagesave) + " " + GetString(Resource.String.success), Sound.Type.Success);
                }
                else
                {
                    customToast.DispatchNotification(this, GetString(Resource.String.codes1712), Sound.Type.Error);
                }

                // The temp file is removed after the upload whether or not it succeeded.
                new Java.IO.File(tmpImg).Delete();
                pgbar.Visibility = ViewStates.Gone;
            }
        }
        
      
        /// <summary>
        /// Saves the docket and returns true when the server answers rc 0 or nothing has changed.
        /// Checks run in order: packet present, docket number entered, a spec known or picked, log
        /// count parses. A missing spec reopens the picker, and a count that does not parse returns
        /// false without a message.
        /// </summary>
        async Task<bool> saveDocket()
        {
            bool saved = false;
            int rc = -1;
            var ec = "";

            if (SelectedPacket != null && SelectedPacket.ID > 0)
            {
                if (!string.IsNullOrWhiteSpace(txtdocket.Text))
                {
                    // An existing packet spec or one just picked in the dialog both satisfy this
                    // check.
                    if ((SelectedPacket.LogSpecificationID != null && SelectedPacket.LogSpecificationID > 0) || newlogspecId > 0)
                    {
                        if (int.TryParse(txtlogcount.Text, out int newlogcount))
                        {
                            
                            // check something in docket has changed

                            if (newlogcount != Oldlogcount || OldDocketNumber.ToUpper()!= txtdocket.Text.ToUpper() || Oldlogspec != btnLogspec.Text )
                            { 
                                pgbar.Visibility = ViewStates.Visible;

                                // A spec picked in the dialog wins over the packet's current one.
                                int changedLogspecId = (newlogspecId > 0 ? newlogspecId : (int)SelectedPacket.LogSpecificationID); 

                                // Drops every non-alphanumeric character after upper-casing, so "
                                // ab-12/3 " is sent as "AB123".
                                var newDocketNumber = System.Text.RegularExpressions.Regex.Replace(txtdocket.Text.Trim().ToUpper(), "[^0-9a-zA-Z]+", "");

                                JObject docketreq = await WebService.AddUpdateWagonDocket(newDocketNumber, (int)SelectedPacket.ID, changedLogspecId, newlogcount, SelectedPacket.LoadLocationDocketID);

                                if (docketreq != null)
                                {

                                    // The reply is read key by key; only "rc" and "WagonDocket"
                                    // are acted on, and other keys are ignored.
                                    foreach (KeyValuePair<string, JToken> item in docketreq)
                                    {
                                        switch (item.Key)
                                        {
                                            case "rc":
                                                rc = (int)item.Value;
                                                if (rc == 0) //Created a Docket
                                                {
                                                    saved = true;
                                                    ec = GetString(Resource.String.docketsaved);
                                                    sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Success);

                                                    OldDocketNumber = txtdocket.Text.ToUpper();

                                                    // Updates the baselines and the docket and packet
                                                    // copies together, so showSavebutton sees no change
                                                    // and hides the button.
                                                    _docket.LogSpec = SelectedPacket.LogSpec = Oldlogspec = btnLogspec.Text;

                                                    Oldlogcount = newlogcount;
                                                    _docket.LogSpecificationID = SelectedPacket.LogSpecificationID = changedLogspecId;
   
                                                    customToast.DispatchNotification(this, ec, Sound.Type.Success);
                                                }
                                                else
                                                {
                                                    ec = "Error creating docket " + rc;
                                                    sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                                                    customToast.DispatchNotification(this, ec, Sound.Type.Error);
                                                }
                                                break;
                                            case "WagonDocket":
                                                if (item.Value != null)
                                                    {
                                                        var wagon = JsonConvert.DeserializeObject<WagonLoadPackets>(item.Value.ToString());
                                                        if (wagon != null)
                                                        {

                                                            // The returned ID is adopted only when the packet
                                                            // had no docket yet; an existing docket keeps its
                                                            // ID.
                                                            if (SelectedPacket.LoadLocationDocketID == null || SelectedPacket.LoadLocationDocketID < 1)
                                                            {
                                                                _docket.LoadLocationDocketID = SelectedPacket.LoadLocationDocketID = wagon.ID;
                                                                lblOpid.Text = wagon.OpID;
                                                                _docket.OpID = lblOpid.Text;
                                                            }
                                                        }
                                                    }
                                                break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Nothing changed counts as saved, which lets btnimageClicked go
                                // on to the camera.
                                saved = true;
                            }
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                        setUpLogSpec();
                    }
                }
                else
                {
                    sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.errordocket) ?? "", Sound.Type.Error);
                }
            }
            else
            {
                sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.saveupper) + " " + GetString(Resource.String.docketempty), Sound.Type.Error);
            }
            // The progress bar is hidden on every path.
            pgbar.Visibility = ViewStates.Gone;

            return saved; ;
        }

        /// <summary>
        /// Null-conditional access yields a null token when no view has focus.
        /// </summary>
        private void HideKeyboard()
        {
            var imm = Android.App.Application.Context.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            if (imm != null)
            {
                var windowToken = this?.CurrentFocus?.WindowToken;
                imm.HideSoftInputFromWindow(windowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }
        /// <summary>
        /// Looks the barcode up in the cache under the lock. A hit goes to processLog; a miss
        /// clears fetchdate and fetches that barcode through getloadedLogs, which then calls
        /// processLog itself.
        /// </summary>
        private void LoadProduct(string barcode)
        {
            try
            {
                bool loadFromRp = false;

                lock (LoadableLogs)
                {
                    var logs = LoadableLogs.Where(l => l.Barcode == barcode);

                    var log = logs.FirstOrDefault();

                    if (log != null)
                    { 
                           // processLog is async void, so only its part up to the first await runs
                           // while LoadableLogs is locked.
                           processLog(log, barcode);                    
                    }
                    else
                    {
                     loadFromRp = true;
                    }


                }


                if (loadFromRp)
                {
                    fetchdate = null;
                    getloadedLogs(barcode);
                }

            }
            catch (Exception)
            {

            }
            // The guard is released once the lookup has started, before any server call finishes,
            // so the next scan is accepted at once.
            ticketscanned = false;
        }

        /// <summary>
        /// Loads one log onto the docket. It checks the spec matches, the log is unloaded or still
        /// pending, and a docket exists, then marks it scanned and refreshes the list before the
        /// server call. The status follows the server result, and failures go to FailedLogs.
        /// </summary>
        private async void processLog(LoadableLogsAtdepot log, string brcode )
        {
            if (log != null)
            {
                if ( log.LogSpecificationID == SelectedPacket.LogSpecificationID)
                {
                    // A log whose status is still "scanned" (pending) passes again, which is how
                    // MoveFailedLogs retries it.
                    if (log.Loaded == false || log.LoadStatus == GetString(Resource.String.scanned))
                    {
                        // No docket ID means there is nothing to load onto, so the scan is
                        // refused.
                        if (_docket.LoadLocationDocketID == null)
                        {
                            sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.errordocket) ?? "", Sound.Type.Error);
                            return;
                        }
                        log.Loaded = true;
                        log.LoadStatus = GetString(Resource.String.scanned);
                        log.LoadDate = DateTime.Now;
                        log.DocketId = (_docket.LoadLocationDocketID != null ? _docket.LoadLocationDocketID : log.DocketId);

                        // The user gets success feedback and sees the log in the list before the
                        // server replies.
                        sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Success);
                        ShowScans();

                        var res = await WebService.LoadlogtoDispatch(SelectedPacket.LogSpecificationID.Value, brcode, (int)_docket.LoadLocationDocketID, log.ID.Value);

                        log.Loaded = true;
                        log.LoadStatus = GetString(Resource.String.update);
                        log.LoadDate = DateTime.Now;
                        log.DocketId = (_docket.LoadLocationDocketID != null ? _docket.LoadLocationDocketID : log.DocketId);

                        // With SaveTryCount starting at 0, a log is tried at most four times:
                        // after the fourth failure it reads 4 and the next timer tick drops it.
                        log.SaveTryCount = log.SaveTryCount + 1;

                        log.ReturnCode = res;
                        if (res != 0)
                        {
                            // Failure puts the status back to pending, and the ID check keeps each
                            // log in the retry list once.
                            log.LoadStatus = GetString(Resource.String.scanned);
                            lock (FailedLogs)
                            {
                                if (!FailedLogs.Any(l => l.ID == log.ID))
                                {
                                    FailedLogs.Add(log);
                                }
                            }
                        }
                        else
                        {
                            log.Loaded = true;
                            log.LoadStatus = GetString(Resource.String.update);
                            log.LoadDate = DateTime.Now;
                            log.DocketId = (_docket.LoadLocationDocketID != null ? _docket.LoadLocationDocketID : log.DocketId);

                        }

                        ShowScans();
                    }
                    else
                    {
                        // Any other status means the log already counts as loaded, and the message
                        // names its wagon.
                        var ec = brcode + " already loaded on " + log.Wagonnumber;
                        sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                        customToast.DispatchNotification(this, ec, Sound.Type.Error);
                    }
                }
                else
                {
                    var ec = brcode + " logspec mismatch with the docket";
                    sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                    customToast.DispatchNotification(this, ec, Sound.Type.Error);
                }
            }
            else
            {
                var ec = brcode + " not found";
                sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                customToast.DispatchNotification(this, ec, Sound.Type.Error);
            }
        }
        /// <summary>
        /// Fetches logs for the spec and docket, either one barcode or, with null, all of them
        /// since fetchdate. The results are merged into the cache, then either the scanned barcode
        /// is handled or the log count is synced. Errors are swallowed.
        /// </summary>
        private async void getloadedLogs(String barcode = null)
        {
            try
            {
                var data = await WebService.GetloadableLogsAtdepot(barcode, fetchdate, (int)SelectedPacket.LogSpecificationID,_docket.LoadLocationDocketID);

                if (data != null && data.Count > 0)
                {
                    lock (LoadableLogs)
                    {
                        // Cached entries sharing a barcode with fresh data are replaced, not
                        // duplicated.
                        LoadableLogs.RemoveAll(l => data.Any(d => d.Barcode == l.Barcode));
                        LoadableLogs.AddRange(data);
                    }
                }

                //to check if scanned barcode is inside or not
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    var logs = LoadableLogs.Where(l => l.Barcode == barcode);

                    var log = logs.FirstOrDefault();

                    // A barcode that is still not found reaches processLog as null and produces
                    // the "not found" message.
                    processLog(log,barcode);

                }
                else if (LoadableLogs != null && LoadableLogs.Count > 0)
                {

                    //check docket and docket log count the same if not then change
                    var llogs = LoadableLogs.Where(l => l.DocketId == _docket.LoadLocationDocketID).ToList();

                    if (llogs != null &&   llogs.Count >0)
                    { 
                        // Uses the highest LogCount among this docket's logs: values 20, 20 and 22
                        // give 22, which replaces a field showing 20.
                        int lcount = llogs.Select(l => l.LogCount).Max();
                        if (int.TryParse(txtlogcount.Text, out int log))
                        {
                            if (lcount != log)
                            {
                                // The baseline is set before the text, so the TextChanged handler
                                // sees no change and leaves the save button hidden.
                                Oldlogcount = lcount;
                                // Posted to the UI thread because this code can resume on a
                                // thread-pool thread when the timer started it.
                                RunOnUiThread(() => { txtlogcount.Text = lcount.ToString(); });
                                ShowScans(); 
                            }
                        }
                    }
                    //if any log was image counted set log count to non editable
                    if (LoadableLogs.Any(l => l.Imagecounted ?? false))
                    { 
                        // Once any cached log is image counted, the log count can no longer be
                        // edited.
                        RunOnUiThread(() => {txtlogcount.Enabled = false; });
                    }                                       
                }
                // Taking 15 seconds off makes the next fetch window overlap this one.
                fetchdate = DateTime.UtcNow.AddSeconds(-15);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Timer callback that works only when a spec and a docket exist. It drops logs that
        /// succeeded or already have more than three tries, retries the rest, then does an
        /// incremental refresh.
        /// </summary>
        private void MoveFailedLogs(object sender)
        {
            if (SelectedPacket.LogSpecificationID > 0)
            {
                if (_docket.LoadLocationDocketID > 0)
                {
                    try
                    {
                        
                        lock (FailedLogs)
                        {
                            FailedLogs.RemoveAll(l => l.ReturnCode == 0  || l.SaveTryCount > 3);
                            foreach (var log in FailedLogs)
                            {
                                processLog(log,log.Barcode);
                            }
                        }
                        getloadedLogs();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the scanned list from cached logs loaded onto the current docket, newest first,
        /// then updates the scanned and remaining counts on the UI thread.
        /// </summary>
        private void ShowScans()
        {
            List<CustomList> scanList = new List<CustomList>();
          
            List<LoadableLogsAtdepot> llogs;
            lock (LoadableLogs)
            {
                llogs = LoadableLogs.Where(l => l.Loaded==true & l.LoadDate != null && l.DocketId == _docket.LoadLocationDocketID)
                    .OrderBy(l => l.Loaded).ThenByDescending(l=>l.LoadDate).ToList();
            }

            foreach (var log in llogs)
            {
                // An empty status is shown as saved.
                if (string.IsNullOrWhiteSpace(log.LoadStatus)) log.LoadStatus = GetString(Resource.String.update);
                // The third display value is "true" only for logs whose status is the saved
                // status.
                var visible = log.LoadStatus == GetString(Resource.String.update) ? "true": "false";
                scanList.Add(new CustomList() { Displaydata = new string[] { log.Barcode, log.LoadStatus, visible }, ItemType = CustomList.ListType.LoadedLogList });
            }


            // Runs on the UI thread because processLog and the timer path can call this from other
            // threads.
            RunOnUiThread(() =>
            {


                LstAdapter adapter = new LMSMobile.Classes.LstAdapter(this, scanList);
                lstScanned.Adapter = adapter;
                //displayed docket data on screen
                if (int.TryParse(txtlogcount.Text, out int logcount))
                {

                    int count;
                    lock (LoadableLogs)
                    {
                        count = LoadableLogs.Where(l => l.Loaded == true & l.LoadDate != null && l.DocketId == _docket.LoadLocationDocketID).Count();
                    }

                    // Remaining count never goes below zero: log count 30 with 12 scanned shows
                    // 18, with 35 scanned shows 0.
                    int togoCount = (logcount - count < 0 ? 0 : logcount - count);

                    lblscanned.Text = count.ToString();
                    lbltogo.Text = togoCount.ToString();
                }
            });
        }
      
      /// <summary>
      /// Shows the docket photo bytes on the image button, or the camera icon when there are no
      /// bytes; decoding errors leave the button unchanged.
      /// </summary>
      private void createImage()
        {
            try
            {
                if (_docket.Photo != null && _docket.Photo.Length > 1)
                {
                    var bitmap = BitmapFactory.DecodeByteArray(_docket.Photo, 0, _docket.Photo.Length);
                    btnimage.SetImageBitmap(bitmap);
                }
                else
                {
                    btnimage.SetImageResource(Resource.Drawable.camera);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes an open drawer first; otherwise back behaves normally, and the OnStop that
        /// follows completes the docket.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
                base.OnBackPressed();
        }

    }
}
