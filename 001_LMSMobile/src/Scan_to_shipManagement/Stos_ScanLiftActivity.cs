/*
 * Runs an Android screen where barcodes of logs are scanned onto one vessel lift. The lift comes
 * as JSON in the "data" intent extra. Each Enter in the scan field becomes a RecentScan in
 * LogstoDispatchList and is checked first against the cached LoadedLogs and LoadableLogs, then
 * against a server lookup on a background task. processLog validates the scan, and a thread-pool
 * timer uploads validated scans in batches. A SignalR group named after the lift pushes dispatch
 * updates that mark matching scans uploaded and refresh the loaded and to-go counts. OnResume
 * connects and starts the timer, while OnStop sends a session summary and tears both down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using LMSMobile.Classes;
using LMSShared.Model;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using Java.Interop;

namespace LMSMobile.Scan_to_shipManagement
{
    /// <summary>
    /// Expects an Intent string extra named "data" that holds a JSON VesselLift, which OnCreate
    /// deserializes into _vessellift.
    /// </summary>
    [Activity(Theme = "@style/AppTheme",
         ScreenOrientation = ScreenOrientation.Portrait)]
    public class Stos_ScanLiftActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        private ProgressBar pgbar;
        private TextView txtlot;
        private TextView txttransport;
        private TextView txtlift;
        private TextView txtscanned;
        private TextView txttogo;
        ListView lstlifts;
        EditText txtcount;
        EditText txt_scaninput;
        /// <summary>
        /// Null on the first GetLoadedLogs request, then reset after each connect, so later
        /// reconnects ask only from roughly the previous fetch onward; it is also passed in the
        /// SendEmail summary.
        /// </summary>
        private DateTime? fromdate;
        private ImageButton btnimage;

        /// <summary>
        /// Gate that rejects a new Enter in the scan field while a scan is still being decided;
        /// every outcome path in DispatchLog, logtolookup and processLog sets it back to false.
        /// </summary>
        private bool ticketscanned = false;
        /// <summary>
        /// Set once, at the first scan of the session, as a dd/MM/yyyy HH:mm:ss string and passed
        /// in the SendEmail summary.
        /// </summary>
        private string startTime = null;
        /// <summary>
        /// dispose sets this to null, so OnResume must recreate it before startConnection touches
        /// hubConnection.
        /// </summary>
        private SignalRBase Instance = new SignalRBase();
        /// <summary>
        /// Built in OnResume as the lift ID followed by "VesselLift", e.g. lift 58 gives
        /// "58VesselLift", and subscribed once the hub reports Connected.
        /// </summary>
        private string groupName = "";
        private Sound sound = new Sound();
        private CustomToast customToast = new CustomToast();
        /// <summary>
        /// Replaced in OnCreate by the deserialized intent data; later code reads ID, Liftnumber,
        /// LotID and LogSpecificationID from it, using .Value on ID and Liftnumber.
        /// </summary>
        private LMSShared.Model.VesselLift _vessellift = new LMSShared.Model.VesselLift();
        private System.Threading.Timer LoadLogsWorkerTimer;
        /// <summary>
        /// Logs already recorded as loaded on this lift; DispatchLog rejects any barcode found here
        /// before looking anywhere else.
        /// </summary>
        private List<GetLoadedLogs> LoadedLogs = new List<GetLoadedLogs>();
        /// <summary>
        /// Candidate logs of the lot. Merges drop incoming entries whose LogID is already present,
        /// and a successful processLog removes its entry.
        /// </summary>
        private List<LogsInOrderToLoad> LoadableLogs = new List<LogsInOrderToLoad>();
        /// <summary>
        /// Expected number of logs for the lift; updateloadedlogs computes "to go" as this value
        /// minus the scanned count.
        /// </summary>
        private int imglogcount = 0;
        /// <summary>
        /// Public Pictures directory; the camera writes tmp.jpg here, and OnActivityResult reads it
        /// and then deletes it.
        /// </summary>
        private string temppath = "";
        /// <summary>
        /// Stops a second Enter in the count field from starting another upload while the first is
        /// still awaited.
        /// </summary>
        private bool countentered = false;
        /// <summary>
        /// One entry per distinct barcode scanned this session. The UI thread, the lookup task, the
        /// hub event and the timer all touch it, mostly under locker.
        /// </summary>
        private List<RecentScan> LogstoDispatchList = new List<RecentScan>();
        private readonly object locker = new object();
        /// <summary>
        /// Serializes ShowScans; Instance_LogDispatchEvent and logtolookup call ShowScans while
        /// holding locker, so these paths take locker before statlocker.
        /// </summary>
        private readonly object statlocker = new object();
        /// <summary>
        /// 0 when idle and 1 while Loadlogs is uploading, switched with Interlocked so a tick that
        /// arrives during a slow upload returns at once.
        /// </summary>
        private int sendingqueue = 0;
        private CommonHeader ch = null;
        /// <summary>
        /// True while a server lookup from DispatchLog is running; during that time the scan field
        /// discards whatever is typed.
        /// </summary>
        private bool lookingup = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            // Set our view from the "scan_lift" layout resource
            SetContentView(Resource.Layout.scan_lift);

            // Create your application here
            drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.drawerLayout);

            ch = new CommonHeader(this, GetString(Resource.String.scanliftmsg), drawerLayout);
            ch.usermenuadapter.logout = false;

            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            txtlot = FindViewById<TextView>(Resource.Id.txtlot);
            txttransport = FindViewById<TextView>(Resource.Id.txttransport);
            txtlift = FindViewById<TextView>(Resource.Id.txtlift);
            txtscanned = FindViewById<TextView>(Resource.Id.txtscanned);
            txttogo = FindViewById<TextView>(Resource.Id.txttogo);
            txtcount = FindViewById<EditText>(Resource.Id.txtcount);
            txtcount.KeyPress += Txtcount_KeyPress;
            txt_scaninput = FindViewById<EditText>(Resource.Id.txt_scaninput);
            txt_scaninput.KeyPress += Txt_scaninput_KeyPress;
            lstlifts = FindViewById<ListView>(Resource.Id.lstlifts);
            btnimage = FindViewById<ImageButton>(Resource.Id.btnimage);
            // Fills the header texts only when deserialization returned a lift; the other handlers
            // use _vessellift without that check.
            string liftdata = Intent.GetStringExtra("data");
            _vessellift = JsonConvert.DeserializeObject<LMSShared.Model.VesselLift>(liftdata);
            if (_vessellift != null)
            {
                txtlot.Text = _vessellift.LotNumber;
                txttransport.Text = _vessellift.Conveyance;
                txtlift.Text = _vessellift.Liftnumber.ToString();
            }

            temppath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;
            // Keeps the soft keyboard hidden when the window gains focus; scans still arrive
            // through the KeyPress handler of txt_scaninput.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

        }

        /// <summary>
        /// Merges the lot's logs from the server into the local caches. Logs with status 3 on this
        /// lift are added to LoadedLogs, or update the barcode and status of an entry there with
        /// the same LogID. The rest go into LoadableLogs unless already present, and logs with
        /// status 2 on this lift are left out. Example: A (status 2, this lift), B (status 3, this
        /// lift) and C (status 2, other lift) give LoadedLogs B and LoadableLogs B and C.
        /// </summary>
        private async void getloadabledatabylot(string barcode)
        {
            pgbar.Visibility = ViewStates.Visible;
            var Vessellogsinfo = await WebService.GetLogsInOrderToLoadByLot(barcode, _vessellift.LotID);

            if (Vessellogsinfo != null && Vessellogsinfo.Count > 0)
            {
                if (LoadedLogs == null)
                {
                    LoadedLogs = new List<GetLoadedLogs>();
                }
                if (LoadableLogs == null)
                {
                    LoadableLogs = new List<LogsInOrderToLoad>();
                }
                foreach (var item in Vessellogsinfo.Where(l => l.StatusID == 3))
                {
                    if (item.VesselLiftID == _vessellift.ID)
                    {
                        var log = LoadedLogs.Where(l => l.LogID == item.LogID).FirstOrDefault();
                        if (log != null)
                        {
                            log.Barcode = item.Barcode;
                            log.StatusID = 3;
                        }
                        else
                        {
                            LoadedLogs.Add(new GetLoadedLogs() { LogID = item.LogID, Barcode = item.Barcode, StatusID = 3 });
                        }
                    }
                }
                // Removing by LogID before AddRange keeps a log from appearing twice in
                // LoadableLogs across repeated calls.
                foreach (var item in LoadableLogs)
                {
                    Vessellogsinfo.RemoveAll(l => l.LogID == item.LogID);
                }
                LoadableLogs.AddRange(Vessellogsinfo.Where(l => l.StatusID != 2 || l.VesselLiftID != _vessellift.ID));
            }
            pgbar.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Connection, timer and cache refresh are redone on every resume because OnStop's dispose
        /// stops the hub and drops the timer.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (Instance == null)
                Instance = new SignalRBase();
            groupName = _vessellift.ID.ToString() + "VesselLift";
            startConnection();
            // dispose sets the timer to null, so this creates a fresh one after each stop and
            // never stacks a second timer while one is running.
            if (LoadLogsWorkerTimer == null)
            {
                // Timer callbacks run on a thread-pool thread every 7 seconds after a 1 second
                // delay; Loadlogs and scan handling take locker around LogstoDispatchList.
                LoadLogsWorkerTimer = new System.Threading.Timer(new TimerCallback(Loadlogs), null, 1000, 7000);
            }

            // Passes a null barcode, so the request is limited only by the lift's LotID.
            getloadabledatabylot(null);
        }

        /// <summary>
        /// On Enter with an integer that differs from imglogcount, the new count is stored and sent
        /// through UploadLogLiftImage with no image bytes.
        /// </summary>
        private async void Txtcount_KeyPress(object sender, View.KeyEventArgs e)
        {
            // If the user hits enter on the count field, save the new log count
            int newcount = 0;
            if (e.KeyCode == Keycode.Enter && countentered == false && !string.IsNullOrWhiteSpace(txtcount.Text) && int.TryParse(txtcount.Text, out newcount))
            {
                countentered = true;
                if (newcount != imglogcount)
                {
                    imglogcount = newcount;
                    // Writes the parsed value back, so input such as "007" is shown as "7".
                    txtcount.Text = imglogcount.ToString();
                    await WebService.UploadLogLiftImage(_vessellift.ID.Value, _vessellift.LotNumber, _vessellift.Liftnumber.Value, newcount, null);
                }
                countentered = false;
            }
            // If the keypress was not handled in code, allow base to handle it.
            e.Handled = false;
        }

        /// <summary>
        /// Detaching before attaching keeps exactly one subscription per handler even when OnResume
        /// runs many times; removing a handler that was never added does nothing in C#.
        /// </summary>
        async void startConnection()
        {
            try
            {

                Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                Instance.LogDispatchEvent -= Instance_LogDispatchEvent;
                Instance.hubConnection.StateChanged += HubConnection_StateChanged;
                Instance.LogDispatchEvent += Instance_LogDispatchEvent;


                // Start is awaited only from Disconnected, so a resume during connecting or
                // reconnecting does not start the hub a second time.
                if (Instance.hubConnection.State == ConnectionState.Disconnected)
                {
                    await Instance.hubConnection.Start();
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Each time the hub becomes Connected, joins the lift's group and then fetches the loaded
        /// logs since fromdate. This runs after reconnects too, so updates missed while offline are
        /// caught up.
        /// </summary>
        private async void HubConnection_StateChanged(StateChange obj)
        {
            try
            {

                if (obj.NewState == ConnectionState.Connected)
                {
                    await Instance.LMSHubProxy.Invoke("SubscribeHub", groupName);
                    var RecentLoadedLogs = await WebService.GetLoadedLogs(_vessellift.OrderID, _vessellift.ID, fromdate, _vessellift.LotNumber, _vessellift.Hatch, _vessellift.Level, _vessellift.Liftnumber);
                    // Set after the response arrives, one second back from the current UTC time,
                    // and used as the lower bound by the next reconnect.
                    fromdate = DateTime.UtcNow.AddSeconds(-1);
                    updateloadedlogs(RecentLoadedLogs);
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Handles a hub push whose payload is a JSON list of loaded logs. Only the first item's
        /// VesselLiftID is compared with this lift before the whole list is applied.
        /// </summary>
        private void Instance_LogDispatchEvent(string data)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    var LoadedLogsUpdate = JsonConvert.DeserializeObject<List<GetLoadedLogs>>(data);
                    if (LoadedLogsUpdate != null && LoadedLogsUpdate.Count > 0 && LoadedLogsUpdate[0].VesselLiftID == _vessellift.ID)
                    {//processing only for current Vessel

                        // If any pushed item lacks a barcode, every item's barcode is looked up in
                        // LoadableLogs by LogID, and items with no match get null.
                        if (LoadedLogsUpdate.Any(l => string.IsNullOrWhiteSpace(l.Barcode)))
                        {
                            foreach (var item in LoadedLogsUpdate)
                            {
                                item.Barcode = LoadableLogs.Where(l => l.LogID == item.LogID).Select(l => l.Barcode).FirstOrDefault();
                            }
                        }
                        updateloadedlogs(LoadedLogsUpdate);
                        lock (locker)
                        {
                            foreach (var item in LoadedLogsUpdate)
                            {
                                var logtoRemove = LogstoDispatchList.Where(l => l.LogID == item.LogID).FirstOrDefault();
                                if (logtoRemove != null)
                                {
                                    // ReturnCode 0 and SaveTryCount 5 both fall outside the
                                    // Loadlogs filter, so a log confirmed by the hub is never
                                    // re-sent by the timer.
                                    logtoRemove.uploadable = true;
                                    logtoRemove.uploaded = true;
                                    logtoRemove.ReturnCode = 0;
                                    logtoRemove.SaveTryCount = 5;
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
        /// Blank input and repeated Enters are ignored while ticketscanned is set. Accepted input
        /// is normalized before dispatch, e.g. " ab 12 " becomes "AB12".
        /// </summary>
        private void Txt_scaninput_KeyPress(object sender, View.KeyEventArgs e)
        {
            // If the user hits enter on the barcode field, verify and process the barcode
            if (lookingup)
            {
                txt_scaninput.Text = "";
            }
            else if (e.KeyCode == Keycode.Enter && ticketscanned == false && !string.IsNullOrWhiteSpace(txt_scaninput.Text))
            {
                ticketscanned = true;
                string codeEntered = txt_scaninput.Text.Replace(" ", "");
                codeEntered = codeEntered.ToUpper();
                txt_scaninput.Text = codeEntered;
                DispatchLog(codeEntered, true);
                txt_scaninput.Text = "";
            }
            // If the keypress was not handled in code, allow base to handle it.
            e.Handled = false;
        }

        /// <summary>
        /// Decides the fate of one scanned code. A code in LoadedLogs is rejected as already
        /// loaded. A code in LoadableLogs with status 2 is processed, and any other status there is
        /// rejected. A code in neither list goes to a server lookup.
        /// </summary>
        private void DispatchLog(string _ScnedBarcode, bool appendedbarcodes)
        {
            // Trims and uppercases again because the recursive calls below pass codes from
            // Scannedbarcodes that did not go through the key handler.
            string _barcode = _ScnedBarcode.Trim().ToUpper();
            // ImageLogCount reads the count field and falls back to the last known count when it
            // is empty or non-numeric. A disabled count field means the count came from the lift image.
            RecentScan _Scan = new RecentScan() { Barcode = _barcode, uploaded = false, ScannedDate = DateTime.Now, ReturnCode = 104, VesselLiftID = _vessellift.ID, LogSpecificationID = _vessellift.LogSpecificationID, ImageLogCount = int.TryParse(txtcount.Text, out int scannedcount) ? scannedcount : imglogcount, IsLogCountFromImage = !txtcount.Enabled, LotID = _vessellift.LotID };
            lock (locker)
            {
                // A barcode already in the list keeps its existing entry, so rescans never create
                // duplicate rows.
                if (!LogstoDispatchList.Any(l => l.Barcode == _barcode))
                {
                    LogstoDispatchList.Add(_Scan);
                }
            }
            if (string.IsNullOrWhiteSpace(startTime))
            {
                startTime = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            }
            bool loadatedserver = false;
            var LogFound = LoadedLogs.Where(l => l.Barcode == _barcode).FirstOrDefault();
            if (LogFound == null)
            {
                var data = LoadableLogs.Where(l => l.Barcode == _barcode).FirstOrDefault();
                if (data != null)
                {
                    if (data.StatusID == 2)// picked
                    {
                        // Assigns the picked log to this lift locally before the validation checks
                        // run.
                        data.VesselLiftID = _vessellift.ID;
                        processLog(data, _barcode);
                    }
                    else
                    {
                        _Scan.Message = GetString(Resource.String.alreadyloadedmsg) + " " + GetString(Resource.String.tryagain);
                        ticketscanned = false;
                        Scanerrors(data, "already loaded in " + data.LotNumber);
                        // play sound
                        sound.PlayCustomSound(Sound.Type.Error);
                    }
                }
                else
                {
                    loadatedserver = true;
                }
            }
            else
            {
                ticketscanned = false;
                _Scan.Message = GetString(Resource.String.alreadyloadedmsg) + " " + GetString(Resource.String.tryagain);
                // play sound
                Scanerrors(new LogsInOrderToLoad() { LogID = LogFound.LogID, Barcode = LogFound.Barcode, LotID = LogFound.LotID, VesselLiftID = LogFound.VesselLiftID }, "already loaded in " + _vessellift.LotNumber);
                sound.PlayCustomSound(Sound.Type.Error);

            }
            if (loadatedserver)
            {
                // If Scannedbarcodes returns more than one code for the input, each code is
                // dispatched on its own with appendedbarcodes false so it is not split again. The
                // combined input itself is then not looked up.
                if (appendedbarcodes)
                {
                    var codes = MainActivity.Scannedbarcodes(_barcode);
                    if (codes.Count > 1)
                    {
                        foreach (var item in codes)
                        {
                            DispatchLog(item, false);
                        }
                        return;
                    }
                }
                pgbar.Visibility = ViewStates.Visible;
                lookingup = true;
                // The lookup runs on the thread pool; lookingup stays true until logtolookup
                // finishes, which blocks the scan field meanwhile.
                Task.Run(() => logtolookup(_barcode));
            }

        }
        /// <summary>
        /// Resolves a barcode the caches did not know. The server result and the scan entry are
        /// handled entirely under locker, so the timer and hub handler never see a half-updated
        /// entry.
        /// </summary>
        private async void logtolookup(string _barcode)
        {
            var LogFound = await WebService.GetLogsInOrderToLoadByLot(_barcode, _vessellift.LotID);
            lock (locker)
            {
                RecentScan _Scan = LogstoDispatchList.Where(l => l.Barcode == _barcode).FirstOrDefault();

                // Nothing found marks the entry not uploadable, which keeps it out of Loadlogs and
                // out of the scanned count while it still shows in the list.
                if (LogFound == null || LogFound.Count == 0)
                {
                    if (_Scan != null)
                    {
                        _Scan.Message = GetString(Resource.String.ticketnotfound);
                        _Scan.uploadable = false;
                    }
                    sound.PlayCustomSound(Sound.Type.Error);
                    ticketscanned = false;
                    Scanerrors(new LogsInOrderToLoad() { Barcode = _barcode, VesselLiftID = _vessellift.ID, LotID = _vessellift.LotID }, "not found");
                    ShowScans();
                }
                else
                {
                    // Captured before the merge because the status-3 check must use the server's
                    // own record for this barcode.
                    var loadedalreadyinvessel = LogFound.Where(l => l.StatusID == 3 && l.Barcode == _barcode).FirstOrDefault();
                    foreach (var item in LoadableLogs)
                    {
                        LogFound.RemoveAll(l => l.LogID == item.LogID);
                    }
                    LoadableLogs.AddRange(LogFound.Where(l => l.StatusID != 2 || l.VesselLiftID != _vessellift.ID));
                    if (loadedalreadyinvessel != null && loadedalreadyinvessel.LogID > 0)
                    {
                        ticketscanned = false;
                        if (_Scan != null)
                            _Scan.Message = GetString(Resource.String.alreadyloadedmsg) + " " + GetString(Resource.String.tryagain);
                        // play sound
                        sound.PlayCustomSound(Sound.Type.Error);
                    }
                    else
                    {
                        // A barcode the server returns only with status 2 on this lift is kept out
                        // of LoadableLogs by the filter above. It therefore ends in the else
                        // branch and is shown as already loaded.
                        var notloadedalready = LoadableLogs.Where(l => l.Barcode == _barcode).FirstOrDefault();
                        if (notloadedalready != null)
                        {
                            processLog(notloadedalready, _barcode);
                        }
                        else
                        {
                            if (_Scan != null)
                                _Scan.Message = GetString(Resource.String.alreadyloadedmsg) + " " + GetString(Resource.String.tryagain);
                            // play sound
                            sound.PlayCustomSound(Sound.Type.Error);
                            ticketscanned = false;
                            ShowScans();
                        }
                    }
                }
                lookingup = false;
            }
        }
        /// <summary>
        /// Runs the checks in order: return code, phyto result, log specification, then lot.
        /// Param_Logfail_YN stays true only while every check passes, and the first failure sets
        /// the message, plays the error sound and records a scan error. Nothing happens unless a
        /// dispatch entry has the log's barcode.
        /// </summary>
        private void processLog(LogsInOrderToLoad LogFound, string _ScannedBarcode)
        {
            bool Param_Logfail_YN = false;
            var logtoupdate = LogstoDispatchList.Where(l => l.Barcode == LogFound.Barcode).FirstOrDefault();
            if (logtoupdate != null)
            {
                logtoupdate.LogID = LogFound.LogID;
                logtoupdate.LogVolume = LogFound.LogVolume == null ? (decimal?)null : (decimal?)LogFound.LogVolume.GetValueOrDefault();
                logtoupdate.Message = GetString(Resource.String.processing);
                // Only the two listed return codes reject the scan here; any other value lets the
                // remaining checks run.
                switch (LogFound.ReturnCode)
                {
                    //log is not allocated to any lot
                    case 102106:
                        logtoupdate.Message = GetString(Resource.String.rownotallocated) ?? "";
                        sound.PlayCustomSound(Sound.Type.Error);
                        Scanerrors(LogFound, "row not allocated");
                        break;
                    case 102121:
                        logtoupdate.Message = GetString(Resource.String.loganotherlotmsg) ?? "";
                        sound.PlayCustomSound(Sound.Type.Error);
                        Scanerrors(LogFound, "log allocated to different lot");
                        break;
                    default:
                        Param_Logfail_YN = true;
                        break;

                }


                // A missing phyto result is treated like a failed one.
                if (Param_Logfail_YN && (!LogFound.PhytoPassed.HasValue || LogFound.PhytoPassed == false))
                {
                    logtoupdate.Message = GetString(Resource.String.phytofailed) ?? "";
                    sound.PlayCustomSound(Sound.Type.Error);
                    Scanerrors(LogFound, "phyto failed");
                    Param_Logfail_YN = false;

                }


                if (Param_Logfail_YN == true && _vessellift.LogSpecificationID != LogFound.LogSpecificationID)
                {
                    // A different specification is still accepted when the lift's
                    // LogSpecificationID appears in the comma-separated LinkedLogSpecIds, and each
                    // item is parsed with Convert.ToInt32. Example: lift spec 7 with "5,7" passes,
                    // while "5,9" or an empty list is a mismatch.
                    if (!string.IsNullOrWhiteSpace(LogFound.LinkedLogSpecIds))
                    {
                        if (!LogFound.LinkedLogSpecIds.Split(',').Any(ls => Convert.ToInt32(ls) == _vessellift.LogSpecificationID))
                        {
                            logtoupdate.Message = GetString(Resource.String.logspecmisma) ?? "";
                            sound.PlayCustomSound(Sound.Type.Error);
                            Param_Logfail_YN = false;
                            Scanerrors(LogFound, "log spec mismatch");
                        }
                    }
                    else
                    {
                        logtoupdate.Message = GetString(Resource.String.logspecmisma) ?? "";
                        sound.PlayCustomSound(Sound.Type.Error);
                        Param_Logfail_YN = false;
                        Scanerrors(LogFound, "log spec mismatch");
                    }

                }


                if (Param_Logfail_YN == true && _vessellift.LotID != LogFound.LotID)
                {
                    logtoupdate.Message = GetString(Resource.String.wronglot) ?? "";
                    sound.PlayCustomSound(Sound.Type.Error);
                    Param_Logfail_YN = false;
                    Scanerrors(LogFound, "wrong lot");
                }

                // Success makes the entry eligible for Loadlogs and sets status 3. The log is also
                // removed from LoadableLogs, so a rescan cannot pass the status-2 branch of
                // DispatchLog again.
                if (Param_Logfail_YN == true)
                {
                    logtoupdate.uploadable = true;
                    sound.PlayCustomSound(Sound.Type.Success);
                    logtoupdate.StatusID = LogFound.StatusID = 3;
                    LoadableLogs.Remove(LogFound);
                }
            }
            // Refreshes the list and reopens the scan gate after every outcome, including when no
            // dispatch entry matched.
            ShowScans();
            ticketscanned = false;
        }

        /// <summary>
        /// Rebuilds the whole list on each call. Rows with a barcode are sorted with unsent scans
        /// first (false sorts before true) and newest first within each group.
        /// </summary>
        private void ShowScans()
        {
            List<CustomList> scanList;
            lock (statlocker)
            {
                scanList = new List<CustomList>();
                foreach (var item in LogstoDispatchList.Where(l => !string.IsNullOrEmpty(l.Barcode)).OrderBy(l => l.uploaded).ThenByDescending(l => l.ScannedDate))
                {
                    // A validated scan still not uploaded after four or more attempts shows the
                    // tryagain message instead of its last one.
                    if (!item.uploaded && item.uploadable && item.LogID > 0 && item.SaveTryCount >= 4)
                    {
                        item.Message = GetString(Resource.String.tryagain);
                    }
                    // Each row carries the barcode, the message and the uploaded flag as text; a
                    // missing LogID becomes row ID 0.
                    scanList.Add(new CustomList { ID = item.LogID ?? 0, Displaydata = new string[] { item.Barcode, item.Message, item.uploaded.ToString() }, ItemType = CustomList.ListType.LoadedLogList });
                }

                RunOnUiThread(() =>
                  {
                      LstAdapter lstSampleAdapter = new LstAdapter(this, scanList);
                      lstlifts.Adapter = lstSampleAdapter;
                      // Counts validated scans that have a LogID and a barcode, whether uploaded
                      // or not.
                      txtscanned.Text = LogstoDispatchList.Where(l => l.LogID > 0 && l.uploadable && !string.IsNullOrEmpty(l.Barcode)).Count().ToString();
                      pgbar.Visibility = ViewStates.Gone;
                  });
            }
        }

        /// <summary>
        /// The Export name lets the layout's onClick attribute reach this method. Result 0 closes
        /// the screen, 104106 shows the noholdingprice message, and any other code is appended to
        /// the syncerror message.
        /// </summary>
        [Export("btncompleteliftClicked")]
        public async void btncompleteliftClicked(View v)
        {
            pgbar.Visibility = ViewStates.Visible;
            int result = await WebService.UpdateLift(_vessellift.ID.Value);
            pgbar.Visibility = ViewStates.Gone;
            switch (result)
            {
                case 0:
                    Finish();
                    break;
                case 104106:
                    customToast.DispatchNotification(this, GetString(Resource.String.noholdingprice), Sound.Type.Error);
                    sound.PlayCustomSound(Sound.Type.Error);
                    break;
                default:
                    customToast.DispatchNotification(this, GetString(Resource.String.syncerror) + " " + result, Sound.Type.Error);
                    sound.PlayCustomSound(Sound.Type.Error);
                    break;
            }
        }

        /// <summary>
        /// With the permissions MainActivity.PermissionAllowed checks, this launches the camera so
        /// it writes a full-size photo to tmp.jpg under temppath, using request code 0.
        /// </summary>
        [Export("btnimageClicked")]
        public void btnimageClicked(View v)
        {
            if (MainActivity.PermissionAllowed(this))
            {
                Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(temppath + "/tmp.jpg"));

                // create a intent to take a picture and return control to the calling application
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, uri);

                StartActivityForResult(intent, 0);
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.cameranotallowed) + " or " + GetString(Resource.String.readandwritenotallowed), Sound.Type.Error);
            }
        }

        /// <summary>
        /// requestCode is not checked, so any Ok result is treated as the lift photo. The photo is
        /// recompressed as JPEG at quality 40 and uploaded with a log count of 0.
        /// </summary>
        protected async override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                var tmpImg = temppath + "/tmp.jpg";

                // compress the bitmap
                BitmapFactory.Options options = new BitmapFactory.Options
                {
                    InPurgeable = true
                };
                Bitmap origbp = BitmapFactory.DecodeFile(tmpImg, options);
                // If the file cannot be decoded, the method returns before uploading and before
                // deleting tmp.jpg.
                if (origbp == null)
                    return;
                byte[] imageByte;
                using (var stream = new MemoryStream())
                {
                    origbp.Compress(Bitmap.CompressFormat.Jpeg, 40, stream);
                    imageByte = stream.ToArray();
                }
                pgbar.Visibility = ViewStates.Visible;
                int result = await WebService.UploadLogLiftImage(_vessellift.ID.Value, _vessellift.LotNumber, _vessellift.Liftnumber.Value, 0, imageByte);

                if (result == 0)
                {
                    // On success a 70x70 thumbnail of the photo replaces the button image.
                    Bitmap bitmap = Bitmap.CreateScaledBitmap(origbp, 70, 70, false);
                    btnimage.SetImageBitmap(bitmap);
                    customToast.DispatchNotification(this, GetString(Resource.String.loading) + " " + GetString(Resource.String.imagemsg), Sound.Type.Success);
                }
                else
                {
                    customToast.DispatchNotification(this, LMSShared.Classes.ReturnCode.GetReturnCodeText(result), Sound.Type.Error);
                }
                // tmp.jpg is deleted whatever the upload result was.
                new Java.IO.File(tmpImg).Delete();

                pgbar.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Merges loaded logs from a connect fetch or a hub push. Entries with a null LogID are
        /// skipped. A known LogID gets new specification, weight, volume, container and status
        /// values but keeps its barcode, while an unknown one is added.
        /// </summary>
        private void updateloadedlogs(List<GetLoadedLogs> RecentLoadedLogs)
        {
            if (RecentLoadedLogs != null && RecentLoadedLogs.Count > 0)
            {
                if (LoadedLogs.Count > 0)
                {
                    foreach (var log in RecentLoadedLogs.Where(l => l.LogID != null))
                    {
                        var loadedlog = LoadedLogs.Where(l => l.LogID == log.LogID).FirstOrDefault();
                        if (loadedlog != null)
                        {
                            loadedlog.LogSpecificationID = log.LogSpecificationID;
                            loadedlog.AdjustedWeight = log.AdjustedWeight;
                            loadedlog.LogVolume = log.LogVolume;
                            loadedlog.ContainerID = log.ContainerID;
                            loadedlog.StatusID = log.StatusID;
                        }
                        else
                        {
                            LoadedLogs.Add(log);
                        }
                        // A log now counted as loaded is dropped from the candidates, so a later
                        // scan of it hits the LoadedLogs check in DispatchLog.
                        LoadableLogs.RemoveAll(l => l.LogID == log.LogID);
                    }
                }
                else//first load copy directly
                {
                    LoadedLogs.AddRange(RecentLoadedLogs.Where(l => l.LogID != null));
                }

                RunOnUiThread(() =>
                {
                    // Count-field state and value come from the first item only; a count taken
                    // from the image locks the field against manual edits.
                    if(RecentLoadedLogs[0].IsLogCountFromImage ?? false)
                    {
                        txtcount.Enabled = false;
                    }
                    else
                    {
                        txtcount.Enabled = true;
                    }
                    imglogcount = RecentLoadedLogs[0].ImageLogCount ?? 0;
                    txtcount.Text = imglogcount.ToString();
                    // Logs whose barcode is the literal NN in any case are not counted, but logs
                    // with a blank barcode are. Example: 40 expected and 35 entries with IDs, two
                    // of them NN, give scanned 33 and to-go 7, and 45 counted would show 0.
                    int scanned = LoadedLogs.Where(l => l.LogID != null && (string.IsNullOrWhiteSpace(l.Barcode) || l.Barcode.ToUpper() != "NN")).Count();
                    int uploaded = int.Parse(txtscanned.Text);
                    int togo = imglogcount - scanned;
                    if (togo >= 0)
                    {
                        txttogo.Text = togo.ToString();
                    }
                    else
                    {
                        txttogo.Text = "0";
                    }
                    // Only the first photo longer than one byte is decoded onto the image button.
                    var image = RecentLoadedLogs.Where(r => r.Photo != null && r.Photo.Length > 1).Select(r => r.Photo).FirstOrDefault();
                    if (image != null && image.Length > 1)
                    {
                        Bitmap bitmap = BitmapFactory.DecodeByteArray(image, 0, image.Length);
                        btnimage.SetImageBitmap(bitmap);
                    }
                });
            }

        }

        /// <summary>
        /// Timer callback that uploads every validated, unconfirmed scan in one batch. The snapshot
        /// is taken under locker so the await happens without holding the lock.
        /// </summary>
        private async void Loadlogs(Object state)
        {
            if (Interlocked.CompareExchange(ref sendingqueue, 1, 0) != 0)
                return;
            try
            {
                if (LogstoDispatchList == null)
                {
                    LogstoDispatchList = new List<RecentScan>();
                }
                List<RecentScan> sendqueue;
                lock (locker)
                {
                    // Eligible entries have fewer than 4 tries, a nonzero ReturnCode (new scans
                    // start at 104), a LogID, a barcode and have passed validation.
                    sendqueue = LogstoDispatchList.Where(l => l.SaveTryCount < 4 && l.ReturnCode != 0 && l.LogID > 0 && !string.IsNullOrEmpty(l.Barcode) && l.uploadable).ToList();
                }
                if (sendqueue.Count > 0)
                {
                    int result = await WebService.DispatchLogsInLiftToVesselNew(sendqueue, _vessellift);
                    // The single batch result applies to every item. 0 marks all items uploaded,
                    // and any other value adds a try. An entry that fails from 0 tries drops out
                    // after four failures.
                    foreach (var item in sendqueue)
                    {
                        item.ReturnCode = result;
                        if (result == 0)
                        {
                            item.SaveTryCount = 5;
                            item.uploaded = true;
                        }
                        else
                        {
                            item.SaveTryCount++;
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Because the method is async, this reset runs only after the awaited upload ends
                // or throws, so the flag covers the whole upload.
                Interlocked.Exchange(ref sendingqueue, 0);
            }
        }

        /// <summary>
        /// Sends a session summary to DispatchLogsInLiftToVessel. It includes the LogIDs of
        /// validated scans not yet uploaded (an empty string when none), startTime, the count of
        /// all entries including rejected ones, every barcode, fromdate and the lift.
        /// </summary>
        public async void SendEmail()
        {
            try
            {
                if (LogstoDispatchList != null && LogstoDispatchList.Count > 0)
                {
                    string LogIds = "";
                    var ldloadedList = LogstoDispatchList.Where(l => !l.uploaded && l.uploadable && l.LogID.HasValue).Select(l => l.LogID).ToList();
                    if (ldloadedList != null && ldloadedList.Count > 0)
                    {
                        LogIds = string.Join(",", ldloadedList);
                    }
                    await WebService.DispatchLogsInLiftToVessel(LogIds, startTime, LogstoDispatchList.Count, LogstoDispatchList.Select(l => l.Barcode).ToList(), fromdate, _vessellift, "");
                }
            }
            catch (Exception ex)
            {

            }
        }
        private void Scanerrors(LogsInOrderToLoad log, string errmsg)
        {
            // The call's result is not used; a null Liftnumber is sent as 0.
            WebService.SaveScanError(log, errmsg, _vessellift.Liftnumber.GetValueOrDefault());
        }
        /// <summary>
        /// Back closes the navigation drawer first and leaves the screen only when the drawer is
        /// already closed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
                drawerLayout.CloseDrawer(GravityCompat.Start);
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            // SendEmail is started but not awaited, so its request runs while dispose stops the
            // hub and timer.
            SendEmail();
            dispose();
        }

        /// <summary>
        /// Detaches both handlers, stops the hub with a two-second timeout, and sets Instance and
        /// the timer to null. This makes OnResume build a new connection and timer.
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
                LoadLogsWorkerTimer.Dispose();
                LoadLogsWorkerTimer = null;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
