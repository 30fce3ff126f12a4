/*
 * Drives the screen where an operator loads logs onto one vessel lift: the lift arrives as JSON in
 * the intent, each scanned barcode is checked against cached lot data or the server, and accepted
 * logs are sent to the server one at a time. Three lists share the state: LoadedLogs holds logs
 * already on the lift, LoadableLogs holds candidates fetched by lot, and LogstoDispatchList holds
 * every distinct scan with its upload status. A SignalR connection opened on resume joins a group
 * for the lift, and both its connect handler and its pushed updates merge loaded logs into the
 * lists. A timer retries failed saves every 30 seconds. Stopping the screen sends a summary and
 * tears the connection down, and destroying it releases the timer; the operator can also enter an
 * expected log count or upload a photo of the lift.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Classes;
using LMSShared.Model;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LMSMobile.Ship_to_landManagement
{
    /// <summary>
    /// Landscape-only activity; OnCreate, OnResume, OnStop and OnDestroy together start and release
    /// the hub connection and the retry timer.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Landscape)]
    public class Stol_ScanLiftActivity : AppCompatActivity
    {
        /// <summary>
        /// Supplies hubConnection, LMSHubProxy and LogDispatchEvent; dispose sets it to null and
        /// OnResume creates a new one.
        /// </summary>
        SignalRBase Instance = new SignalRBase();
        /// <summary>
        /// Set in OnResume to the lift ID followed by "VesselLift" and sent as the argument of
        /// SubscribeHub.
        /// </summary>
        string groupName = "";
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        DrawerLayout drawerLayout;
        CommonHeader ch;
        ProgressBar pgbar;
        /// <summary>
        /// txtscanned shows the count written by ShowScans, and updateloadedlogs parses it back as
        /// an integer; txttogo shows the expected count minus loaded logs.
        /// </summary>
        TextView txtlot, txttransport, txtlift, txtscanned, txttogo;
        ListView lstlifts;
        EditText txtcount;
        EditText txt_scaninput;
        /// <summary>
        /// Replaced in OnCreate by the lift deserialized from the intent.
        /// </summary>
        VesselLift _vessellift = new VesselLift();

        /// <summary>
        /// Logs already on this lift, filled from the connect fetch, hub pushes and server lookups
        /// that return status 3.
        /// </summary>
        List<GetLoadedLogs> LoadedLogs = new List<GetLoadedLogs>();
        /// <summary>
        /// Logs fetched by lot that can still be scanned; an entry is removed once it is loaded
        /// here or reported loaded by the server.
        /// </summary>
        List<LogsInOrderToLoad> LoadableLogs = new List<LogsInOrderToLoad>();
        /// <summary>
        /// Receives scans whose first save returned a nonzero code; the timer retries from
        /// LogstoDispatchList, not from this list.
        /// </summary>
        List<RecentScan> failedlogs = new List<RecentScan>();
        /// <summary>
        /// One entry per distinct barcode; uploadable, uploaded, ReturnCode and SaveTryCount decide
        /// what ShowScans lists and what the timer resends.
        /// </summary>
        List<RecentScan> LogstoDispatchList = new List<RecentScan>();

        /// <summary>
        /// Null for the first GetLoadedLogs call; after each connect it is set to one second before
        /// the time the fetch returned and passed to the next call.
        /// </summary>
        DateTime? fromdate;
        ImageButton btnimage;
        /// <summary>
        /// Public Pictures directory where the camera writes tmp.jpg.
        /// </summary>
        string temppath = "";
        /// <summary>
        /// True while a scan is processed; Enter in the scan field is ignored until an error path
        /// or processLog resets it.
        /// </summary>
        bool ticketscanned = false;
        /// <summary>
        /// Local time of the first scan in "dd/MM/yyyy HH:mm:ss", sent with the summary in
        /// SendEmail.
        /// </summary>
        string startTime;
        System.Threading.Timer LoadFailedLogsWorkerTimer;

        /// <summary>
        /// Expected number of logs in the lift, used as the base of the to-go count.
        /// </summary>
        int imglogcount = 0;
        /// <summary>
        /// Set while a typed count is uploaded so a second Enter during the await does nothing.
        /// </summary>
        bool countentered = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Stol_ScanLiftActivity);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            // Header bound to the drawer, with logout turned off in its user menu.
            ch = new CommonHeader(this, GetString(Resource.String.stol_scanloading), drawerLayout, false, false);
            ch.usermenuadapter.logout = false;

            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            txtlot = FindViewById<TextView>(Resource.Id.txtlot);
            txttransport = FindViewById<TextView>(Resource.Id.txttransport);
            txtlift = FindViewById<TextView>(Resource.Id.txtlift);
            txtscanned = FindViewById<TextView>(Resource.Id.txtscanned);
            txttogo = FindViewById<TextView>(Resource.Id.txttogo);
            txtcount = FindViewById<EditText>(Resource.Id.txtcount);
            txtcount.KeyPress += Txtcount_KeyPress;
            txt_scaninput = FindViewById<EditText>(Resource.Id.txtscaninput);
            txt_scaninput.KeyPress += Txt_scaninput_KeyPress;
            lstlifts = FindViewById<ListView>(Resource.Id.lstlifts);
            btnimage = FindViewById<ImageButton>(Resource.Id.btnimage);

            var data = this.Intent.GetStringExtra("data");
            // The "data" extra must hold a VesselLift as JSON; if it deserializes to null the
            // three header fields keep their layout text.
            _vessellift = JsonConvert.DeserializeObject<VesselLift>(data);

            if(_vessellift != null)
            {
                txtlot.Text = _vessellift.LotNumber;
                txttransport.Text = _vessellift.Conveyance;
                txtlift.Text = _vessellift.Liftnumber.ToString() ?? "";
            }

            temppath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;
            // Keeps the soft keyboard hidden when the screen opens.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            //Retry save Load every 30 sec.
            if (LoadFailedLogsWorkerTimer == null)
            {
                // The first call runs at once and then every 30000 ms. Each tick hands the work to
                // the UI thread. It keeps running until the activity releases the timer in
                // OnDestroy.
                LoadFailedLogsWorkerTimer = new System.Threading.Timer(state => RunOnUiThread(() => LoadFailedlogs(state)), null, 0, 30000);
            }
        }

        /// <summary>
        /// On Enter, a count that parses as an integer and differs from imglogcount is stored and
        /// uploaded with no image. Example: imglogcount 20, typing 24 sends 24 and sets imglogcount
        /// to 24, and pressing Enter on 24 again sends nothing. Text that is blank or not a number
        /// is ignored.
        /// </summary>
        private async void Txtcount_KeyPress(object sender, View.KeyEventArgs e)
        {            
            if (e.KeyCode == Keycode.Enter)
            {
                if (!countentered)
                {
                    if (!string.IsNullOrWhiteSpace(txtcount.Text))
                    {
                        if (int.TryParse(txtcount.Text, out int count))
                        {
                            countentered = true;

                            if(count != imglogcount)
                            {
                                imglogcount = count;
                                txtcount.Text = imglogcount.ToString() ?? "";
                                _ = await WebService.UploadLogLiftImage(_vessellift.ID.Value, _vessellift.LotNumber, _vessellift.Liftnumber.Value, count, null);
                            }

                            countentered = false;
                        }
                    }
                }
            }
            // Left unhandled so the EditText still processes the key itself.
            e.Handled = false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // dispose in OnStop sets Instance to null, so a resume after a stop needs a new one.
            if (Instance == null)
                Instance = new SignalRBase();
            groupName = _vessellift.ID.ToString() + "VesselLift";
            startConnection();
        }

        /// <summary>
        /// Attaches the hub handlers and starts the connection only when it is disconnected; any
        /// exception, including a failed start, is swallowed and the screen runs without live
        /// updates.
        /// </summary>
        async void startConnection()
        {
            try
            {
                // The handlers are attached on every resume and detached in dispose on OnStop.
                // They are detached first too, so a resume without a stop does not attach them
                // twice.
                Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                Instance.LogDispatchEvent -= Instance_LogDispatchEvent;
                Instance.hubConnection.StateChanged += HubConnection_StateChanged;
                Instance.LogDispatchEvent += Instance_LogDispatchEvent;

                if (Instance.hubConnection.State == ConnectionState.Disconnected)
                {
                    // Reaching Connected raises HubConnection_StateChanged, which subscribes the
                    // group and fetches loaded logs.
                    await Instance.hubConnection.Start();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Runs on every change of state but acts only on Connected, so each reconnect joins the
        /// group again and fetches the loaded logs since fromdate before merging them.
        /// </summary>
        private async void HubConnection_StateChanged(Microsoft.AspNet.SignalR.Client.StateChange obj)
        {
            try
            {
                if (obj.NewState == ConnectionState.Connected)
                {
                    await Instance.LMSHubProxy.Invoke("SubscribeHub", groupName);

                    List<GetLoadedLogs> RecentLoadedLogs = await WebService.GetLoadedLogs(_vessellift.OrderID, _vessellift.ID, fromdate, _vessellift.LotNumber, _vessellift.Hatch, _vessellift.Level, _vessellift.Liftnumber);
                    // Taken after the fetch returns, so the next fetch starts one second before
                    // this one ended.
                    fromdate = DateTime.UtcNow.AddSeconds(-1);
                    updateloadedlogs(RecentLoadedLogs);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Handles a pushed JSON list of loaded logs. Only the first item's VesselLiftID is
        /// checked, and lists for other lifts are dropped. Matching scans are then marked as saved
        /// so the timer stops retrying them.
        /// </summary>
        private void Instance_LogDispatchEvent(string data)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    List<GetLoadedLogs> RecentLoadedLogs = JsonConvert.DeserializeObject<List<GetLoadedLogs>>(data);
                    if (RecentLoadedLogs != null && RecentLoadedLogs.Count > 0)
                    {
                        if (RecentLoadedLogs[0].VesselLiftID == _vessellift.ID)
                        {
                            // Pushed items may lack barcodes; when any does, every item takes the
                            // barcode of the LoadableLogs entry with the same LogID, or null when
                            // there is none.
                            if (RecentLoadedLogs.Any(l => string.IsNullOrWhiteSpace(l.Barcode)))
                            {
                                foreach (GetLoadedLogs item in RecentLoadedLogs)
                                {
                                    item.Barcode = LoadableLogs.Where(l => l.LogID == item.LogID).Select(l => l.Barcode).FirstOrDefault();
                                }
                            }
                            updateloadedlogs(RecentLoadedLogs);

                            foreach (GetLoadedLogs item in RecentLoadedLogs)
                            {
                                var loadedlog = LogstoDispatchList.Where(l => l.LogID == item.LogID).FirstOrDefault();
                                if (loadedlog != null)
                                {
                                    // SaveTryCount 5 lies outside the 1 to 3 range that
                                    // LoadFailedlogs resends, and uploaded true makes ShowScans
                                    // show the row as loaded.
                                    loadedlog.uploadable = true;
                                    loadedlog.uploaded = true;
                                    loadedlog.ReturnCode = 0;
                                    loadedlog.SaveTryCount = 5;
                                }
                            }
                            ShowScans();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// On Enter, removes spaces, upper-cases the text and writes it back before processing, so
        /// " ab 12 " becomes "AB12"; the field is cleared once DispatchLog finishes.
        /// </summary>
        private async void Txt_scaninput_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter)
            {
                if (!ticketscanned)
                {
                    if (!string.IsNullOrWhiteSpace(txt_scaninput.Text))
                    {
                        // Reset only inside DispatchLog or processLog, on each of their exits.
                        ticketscanned = true;

                        string _ScannedBarcode = txt_scaninput.Text.Replace(" ", "");
                        _ScannedBarcode = _ScannedBarcode.ToUpper();
                        txt_scaninput.Text = _ScannedBarcode;

                        await DispatchLog(_ScannedBarcode);

                        txt_scaninput.Text = "";
                    }
                }
            }
            e.Handled = false;
        }

        /// <summary>
        /// Records the scan and then chooses one path: a barcode already in LoadedLogs is rejected,
        /// one in LoadableLogs goes to processLog if its status is 2 and is rejected otherwise, and
        /// an unknown one is looked up on the server by barcode and lot.
        /// </summary>
        private async Task DispatchLog(string _ScannedBarcode)
        {
            string _barcode = _ScannedBarcode.Trim().ToUpper();

            // A repeat scan of the same barcode reuses the existing entry. ReturnCode starts at
            // 104, and uploadable is left for processLog to set on acceptance.
            if(!LogstoDispatchList.Any(l => l.Barcode == _barcode))
            {
                LogstoDispatchList.Add(new RecentScan
                {
                    Barcode = _barcode,
                    uploaded = false,
                    ScannedDate = DateTime.Now,
                    ReturnCode = 104,
                    VesselLiftID = _vessellift.ID,
                    LogSpecificationID = _vessellift.LogSpecificationID,
                    ImageLogCount = int.TryParse(txtcount.Text, out int logcount) ? logcount : imglogcount,
                    IsLogCountFromImage = !txtcount.Enabled,
                    LotID = _vessellift.LotID
                });
            }

            if (string.IsNullOrWhiteSpace(startTime))
            {
                startTime = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            }

            bool findmoreinfo = false;

            if (!LoadedLogs.Any(l => l.Barcode == _barcode)) // Dont Worry about logs already loaded.
            {
                LogsInOrderToLoad LogFound = LoadableLogs.Where(l => l.Barcode == _barcode).FirstOrDefault();

                if (LogFound != null)
                {
                    // Status 2 is the only status this screen loads from; processLog changes it to
                    // 3 on success.
                    if (LogFound.StatusID == 2)
                    {
                        processLog(LogFound, _ScannedBarcode);
                    }
                    else
                    {
                        customToast.DispatchNotification(this, _ScannedBarcode + " " + GetString(Resource.String.ls_scannedbefore) + " " + GetString(Resource.String.loaded), Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);
                        _ScannedBarcode = "";
                        ticketscanned = false;
                    }
                }
                else
                {
                    findmoreinfo = true;
                }
            }
            else
            {
                customToast.DispatchNotification(this, _ScannedBarcode + " " + GetString(Resource.String.ls_scannedbefore) + " " + GetString(Resource.String.loaded), Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
                _ScannedBarcode = "";
                ticketscanned = false;
            }

            // Unknown barcode: fetches logs by barcode and lot and merges them before deciding.
            if (findmoreinfo)
            {
                pgbar.Visibility = ViewStates.Visible;
                customToast.DispatchNotification(this, GetString(Resource.String.stol_looklogfromserver), Sound.Type.Success);

                List<LogsInOrderToLoad> Logs = await WebService.GetLogsInOrderToLoadByLot(_barcode, _vessellift.LotID);

                if (Logs == null || Logs.Count == 0)
                {
                    customToast.DispatchNotification(this, GetString(Resource.String.o_log) + " " + _barcode + " " + GetString(Resource.String.notfound), Sound.Type.Error);
                    sound.PlayCustomSound(Sound.Type.Error);
                    _ScannedBarcode = "";
                    ticketscanned = false;

                    pgbar.Visibility = ViewStates.Gone;
                }
                else
                {
                    LogsInOrderToLoad Currentlog = new LogsInOrderToLoad();

                    // Only status 3 results are walked: a matching barcode becomes Currentlog, and
                    // results on this lift are added to LoadedLogs or update the entry with the
                    // same LogID.
                    foreach (LogsInOrderToLoad item in Logs.Where(l => l.StatusID == 3).ToList())
                    {
                        if (item.Barcode == _barcode)
                            Currentlog = item;

                        if(item.VesselLiftID == _vessellift.ID)
                        {
                            var recentlylogadded = LoadedLogs.Where(l => l.LogID == item.LogID).FirstOrDefault();

                            if(recentlylogadded != null)
                            {
                                recentlylogadded.Barcode = item.Barcode;
                                recentlylogadded.StatusID = 3;

                            }
                            else
                            {
                                LoadedLogs.Add(new GetLoadedLogs()
                                {
                                    LogID = item.LogID,
                                    Barcode = item.Barcode,
                                    StatusID = 3
                                });
                            }
                        }

                    }

                    foreach (LogsInOrderToLoad item in LoadableLogs)
                    {
                        Logs.RemoveAll(l => l.LogID == item.LogID); // remove logs already there in loadable logs so that they can be updated later;
                    }

                    // Keeps logs still loadable (status 2) and logs from other lifts, whatever
                    // their status.
                    LoadableLogs.AddRange(Logs.Where(l => l.StatusID == 2 || l.VesselLiftID != _vessellift.ID).ToList());

                    // A LogID above zero means the scanned barcode came back with status 3, so it
                    // is reported as already loaded.
                    if (Currentlog != null && Currentlog.LogID != null && Currentlog.LogID > 0)
                    {
                        ticketscanned = false;
                        customToast.DispatchNotification(this, _ScannedBarcode + " " + GetString(Resource.String.ls_scannedbefore) + " " + GetString(Resource.String.loaded), Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);
                        _ScannedBarcode = "";
                    }
                    else
                    {
                        // Otherwise the barcode is looked up again in the list just merged.
                        LogsInOrderToLoad LogFound = LoadableLogs.Where(l => l.Barcode == _barcode).FirstOrDefault();

                        processLog(LogFound, _ScannedBarcode);
                    }

                    pgbar.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Checks phyto, then spec, then lot, and the first failure shows an error and skips the
        /// rest. On success the scan is marked uploadable with status 3, shown, and sent alone. A
        /// nonzero result makes SaveTryCount 1, so the timer resends it while the count is 1 to 3
        /// and stops once three retries fail and it reaches 4.
        /// </summary>
        private async void processLog(LogsInOrderToLoad LogFound, string _ScannedBarcode)
        {
            bool LogTogo = false;

            // Copies LogID and volume onto the scan entry, which ShowScans needs to list it.
            var recentloadedlog = LogstoDispatchList.Where(l => l.Barcode == LogFound.Barcode).FirstOrDefault();
            recentloadedlog.LogID = LogFound.LogID;
            recentloadedlog.LogVolume = LogFound.LogVolume == null ? null : (decimal?)LogFound.LogVolume;

            // Only a PhytoPassed of true passes; null and false both fail.
            if (LogFound.PhytoPassed != null && LogFound.PhytoPassed != false)
            {
                LogTogo = true;
            }
            else
            {
                customToast.DispatchNotification(this, _ScannedBarcode + " " + GetString(Resource.String.failedphyto), Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }

            if(LogTogo)
            {
                // A spec of 0 means the lift has none yet; it takes the first loaded log's spec (0
                // if that is null), or this log's spec when nothing is loaded.
                if (_vessellift.LogSpecificationID == 0)
                {
                    _vessellift.LogSpecificationID = LoadedLogs.Count > 0 ? LoadedLogs[0].LogSpecificationID.GetValueOrDefault() : LogFound.LogSpecificationID.Value;
                }

                if(_vessellift.LogSpecificationID != LogFound.LogSpecificationID)
                {
                    //Other Check to see if specID is in Linked Spec ids
                    if (!string.IsNullOrWhiteSpace(LogFound.LinkedLogSpecIds))
                    {
                        // LinkedLogSpecIds is a comma list of integers; with "4,7" and a lift spec
                        // of 7 the log is accepted even though its own spec differs.
                        if (!LogFound.LinkedLogSpecIds.Split(',').Any(ls => Convert.ToInt32(ls) == _vessellift.LogSpecificationID))
                        {
                            customToast.DispatchNotification(this, _ScannedBarcode + " " + GetString(Resource.String.stol_logspecnmatch), Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);
                            LogTogo = false;
                        }
                    }
                    else
                    {
                        customToast.DispatchNotification(this, _ScannedBarcode + " " + GetString(Resource.String.stol_logspecnmatch), Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);
                        LogTogo = false;
                    }
                }
            }

            if (LogTogo)
            {
                if (_vessellift.LotID != LogFound.LotID)
                {
                    customToast.DispatchNotification(this, _ScannedBarcode + " " + GetString(Resource.String.stol_wronglot), Sound.Type.Error);
                    sound.PlayCustomSound(Sound.Type.Error);
                    LogTogo = false;
                }
            }

            if (LogTogo)
            {
                recentloadedlog.uploadable = true;
                // need to do this first before actual save!!!
                customToast.DispatchNotification(this, GetString(Resource.String.loaded) + " " + _ScannedBarcode, Sound.Type.Success);
                sound.PlayCustomSound(Sound.Type.Success);

                // Both the scan entry and the cached log get status 3 before the save is awaited.
                recentloadedlog.StatusID = LogFound.StatusID = 3;
                ShowScans();

                var returncode = await WebService.DispatchLogsInLiftToVesselNew(new List<RecentScan>() { recentloadedlog }, _vessellift);
                recentloadedlog.ReturnCode = returncode;

                if(recentloadedlog.ReturnCode != 0)
                {
                    recentloadedlog.SaveTryCount += 1;
                    failedlogs.Add(recentloadedlog);
                }

                // Removed whatever the save returned; a failed save is left to the timer.
                LoadableLogs.Remove(LogFound);
            }
           
            // Every path ends here, hiding the progress bar and allowing the next scan.
            pgbar.Visibility = ViewStates.Gone;
            ticketscanned = false;
        }

        /// <summary>
        /// Lists accepted scans (LogID above zero, uploadable, with barcode), unsaved ones first
        /// and newest first within each group. Each row holds barcode, pending or loaded text, and
        /// the uploaded flag as text; the adapter and count are set on the UI thread, as callers
        /// may not be on it.
        /// </summary>
        void ShowScans()
        {
            List<CustomList> scanList = new List<CustomList>();

            foreach (RecentScan item in LogstoDispatchList.Where(l => l.LogID > 0 && l.uploadable && !string.IsNullOrEmpty(l.Barcode)).OrderBy(l => l.uploaded).ThenByDescending(l => l.ScannedDate).ToList())
            {
                scanList.Add(new CustomList
                {
                    ID = item.LogID.GetValueOrDefault(),
                    Displaydata = new String[] { item.Barcode, !item.uploaded ? GetString(Resource.String.pending) : GetString(Resource.String.loaded), item.uploaded.ToString() },
                    ItemType = CustomList.ListType.LoadedLogList
                });
            }

            RunOnUiThread(() =>
            {
                LstAdapter lstadapter = new LstAdapter(this, scanList);
                lstlifts.Adapter = lstadapter;
                txtscanned.Text = LogstoDispatchList.Where(l => l.LogID > 0 && l.uploadable && !string.IsNullOrEmpty(l.Barcode)).Count().ToString() ?? "";
            });
        }

        /// <summary>
        /// Bound from the layout by name; the screen closes only when UpdateLift returns 0, and on
        /// any other code the progress bar stays visible.
        /// </summary>
        [Java.Interop.Export("btncompleteliftClicked")]
        public async void btncompleteliftClicked(View v)
        {
            pgbar.Visibility = ViewStates.Visible;
            int result = await WebService.UpdateLift(_vessellift.ID.Value);
            if (result == 0)
            {
                pgbar.Visibility = ViewStates.Gone;
                Finish();
            }
        }

        /// <summary>
        /// Opens the camera with tmp.jpg in the Pictures directory as output and request code 0;
        /// without permissions it only shows an error.
        /// </summary>
        [Java.Interop.Export("btnimageClicked")]
        public void btnimageClicked(View v)
        {
            if (MainActivity.PermissionAllowed(this))
            {
                Android.Net.Uri outputFileUri = Android.Net.Uri.FromFile(new Java.IO.File(temppath + "/tmp.jpg"));
                Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                intent.PutExtra(Android.Provider.MediaStore.ExtraOutput, outputFileUri);
                this.StartActivityForResult(intent, 0);
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.allpermissionsfor) + " or " + GetString(Resource.String.attachImage), Sound.Type.Error);
            }
        }

        /// <summary>
        /// On success decodes tmp.jpg and uploads it as JPEG at quality 40 with count 0. The button
        /// shows a 70 by 70 copy only when the upload returns 0. The temp file is deleted
        /// afterwards, except when decoding fails and the method returns early.
        /// </summary>
        protected async override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                string tmpImg = temppath + "/tmp.jpg";
                BitmapFactory.Options options = new BitmapFactory.Options
                {
                    InPurgeable = true
                };
                Bitmap origbp = BitmapFactory.DecodeFile(tmpImg, options);
                if (origbp == null)
                    return;
                byte[] filedata;
                using (MemoryStream stream = new MemoryStream())
                {
                    origbp.Compress(Bitmap.CompressFormat.Jpeg, 40, stream);
                    filedata = stream.ToArray();
                }

                pgbar.Visibility = ViewStates.Visible;
                var returncode = await WebService.UploadLogLiftImage(_vessellift.ID.Value, _vessellift.LotNumber, _vessellift.Liftnumber.Value, 0, filedata);
                if (returncode == 0)
                {
                    // Load new photo
                    Bitmap bp = Bitmap.CreateScaledBitmap(origbp, 70, 70, false);

                    btnimage.SetImageBitmap(bp);
                    customToast.DispatchNotification(this, GetString(Resource.String.td_image) + " " + GetString(Resource.String.uploaded), Sound.Type.Success);
                }
                else
                {
                    customToast.DispatchNotification(this, ReturnCode.GetReturnCodeText(returncode), Sound.Type.Error);
                }

                var file = new Java.IO.File(tmpImg);
                file.Delete();
                pgbar.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Merges a batch of loaded logs and refreshes the count fields. The first batch, while
        /// LoadedLogs is empty, is added whole and LoadableLogs is left as is. Later batches update
        /// or add entries by LogID and drop those logs from LoadableLogs. Items without LogID are
        /// skipped.
        /// </summary>
        void updateloadedlogs(List<GetLoadedLogs> RecentLoadedLogs)
        {
            if (RecentLoadedLogs != null && RecentLoadedLogs.Count > 0)
            {

                // Update only if already has loaded logs on Add new ones
                if (LoadedLogs.Count > 0)
                {
                    foreach (GetLoadedLogs log in RecentLoadedLogs.Where(l => l.LogID != null).ToList())
                    {
                        var currentlog = LoadedLogs.Where(l => l.LogID == log.LogID).FirstOrDefault();
                        if (currentlog == null)
                        {
                            LoadedLogs.Add(log);
                        }
                        else
                        {
                            currentlog.LogSpecificationID = log.LogSpecificationID;
                            currentlog.AdjustedWeight = log.AdjustedWeight;
                            currentlog.LogVolume = log.LogVolume;
                            currentlog.ContainerID = log.ContainerID;
                            currentlog.StatusID = log.StatusID;
                        }

                        // Remove from not loaded.
                        LoadableLogs.RemoveAll(l => l.LogID == log.LogID);
                    }
                }
                else
                {
                    LoadedLogs.AddRange(RecentLoadedLogs.Where(l => l.LogID != null).ToList());
                }

                RunOnUiThread(() =>
                {
                    // The first item decides the count field: a count taken from an image disables
                    // manual entry.
                    if (RecentLoadedLogs[0].IsLogCountFromImage.GetValueOrDefault())
                    {
                        txtcount.Enabled = false; ;
                    }
                    else
                    {
                        txtcount.Enabled = true;
                    }

                    imglogcount = RecentLoadedLogs[0].ImageLogCount.GetValueOrDefault();
                    txtcount.Text = imglogcount.ToString() ?? "";

                    // Loaded logs with barcode "NN" in any case are excluded, blank barcodes
                    // counted. Example: imglogcount 30 and 12 loaded logs, one "nn", gives 11 and
                    // a to-go of 19.
                    var loadedlogs = LoadedLogs.Where(l => l.LogID != null && (string.IsNullOrWhiteSpace(l.Barcode) || l.Barcode.ToUpper() != "NN")).Count();
                    var scanedlogs = int.Parse(txtscanned.Text);
                    var logtogo = imglogcount - loadedlogs;

                    // A zero or negative result leaves the to-go text unchanged.
                    if (logtogo > 0)
                        txttogo.Text = logtogo.ToString() ?? "";

                    // Shows the first photo of more than one byte as the button image.
                    var photo = RecentLoadedLogs.Where(r => r.Photo != null && r.Photo.Length > 1).Select(r => r.Photo).FirstOrDefault();
                    if (photo != null && photo.Length > 1)
                    {
                        Bitmap bp = BitmapFactory.DecodeByteArray(photo, 0, photo.Length);
                        btnimage.SetImageBitmap(bp);
                    }
                });
            }
        }

        /// <summary>
        /// Timer tick on the UI thread: collects accepted scans whose saves failed with
        /// SaveTryCount 1 to 3 and sends them as one batch. The single return code is applied to
        /// all of them: 0 sets SaveTryCount 5 and uploaded, anything else adds one. The list is not
        /// redrawn here; ShowScans shows the change on its next call.
        /// </summary>
        async void LoadFailedlogs(Object state)
        {
            try
            {
                if(LogstoDispatchList == null)
                {
                    LogstoDispatchList = new List<RecentScan>();
                }

                //get this sendlog list this way to avoid sync issues with recent scans on scan for tablets as they will be fine with less than 5 failed saves
                var sendqueue = LogstoDispatchList.Where(l => (l.SaveTryCount > 0 && l.SaveTryCount < 4 && l.ReturnCode != 0) && l.LogID > 0 && !string.IsNullOrEmpty(l.Barcode) && l.uploadable).ToList();
                if (sendqueue.Count > 0)
                {
                    var returncode = await WebService.DispatchLogsInLiftToVesselNew(sendqueue, _vessellift);

                    foreach (var log in sendqueue)
                    {
                        log.ReturnCode = returncode;

                        if (returncode == 0)
                        {
                            log.SaveTryCount = 5;
                            log.uploaded = true;
                        }
                        else
                        {
                            log.SaveTryCount += 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Called from OnStop when any scan exists; sends the location email of the user's last
        /// location. It also sends a comma list of LogIDs accepted but not yet saved, plus
        /// startTime, the scan count, every scanned barcode and fromdate.
        /// </summary>
        public async void SendEmail()
        {
            try
            {
                if (LogstoDispatchList != null && LogstoDispatchList.Count > 0)
                {
                    string locationemail = MainActivity.CurrentUser.UserLocations.Where(l => l.ID == MainActivity.CurrentUser.LastLocationId).Select(l => l.LocationEmail).FirstOrDefault();

                    string logids = "";
                    var loglogids = LogstoDispatchList.Where(l => !l.uploaded && l.uploadable && l.LogID != null).Select(l => l.LogID).ToList();
                    if (loglogids != null && loglogids.Count > 0)
                    {
                        logids = string.Join(",", loglogids);
                    }
                    await WebService.DispatchLogsInLiftToVessel(logids, startTime, LogstoDispatchList.Count, LogstoDispatchList.Select(l => l.Barcode).ToList(), fromdate, _vessellift, locationemail);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Back first closes an open drawer and leaves the screen only when the drawer is closed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Sends the summary, then detaches and stops the hub, which OnResume builds again.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            SendEmail();
            dispose();
        }

        /// <summary>
        /// The timer is released only here, so retries keep running while the screen is stopped.
        /// </summary>
        protected override void OnDestroy()
        {
            LoadFailedLogsWorkerTimer?.Dispose();
            LoadFailedLogsWorkerTimer = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Detaches both handlers and stops the connection with a two-second timeout, then sets
        /// Instance to null so OnResume creates a new one; errors are swallowed.
        /// </summary>
        void dispose()
        {
            try
            {
                Instance.LogDispatchEvent -= Instance_LogDispatchEvent;
                Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                TimeSpan timeout = new TimeSpan(0, 0, 2);
                Instance.hubConnection.Stop(timeout);
                Instance = null;
            }
            catch (Exception ex)
            {

            }
        }
    }
}
