/*
 * Runs the docket check for one yard row: it compares the dockets expected in the row with
 * barcodes typed into a text box by a scanner or read by the camera. The row arrives as JSON in
 * the intent, and each resume reloads the row's dockets and fills the expected, missing and found
 * counts. When the first docket carries a task ID, the screen also joins a SignalR group for that
 * task to hear of dockets resolved elsewhere. Every barcode goes through BarcodeLookUp, which
 * marks known dockets found through the web service, or looks up unknown barcodes and may offer,
 * through Alert and moveDocket, to bring a docket over from another row. Scans and hub events both
 * update the shared DocketsToLocate and UnidentifiedLogs lists. OnStop unsubscribes, stops the hub
 * connection and asks the server to create missing docket checks for the task and row.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Classes;
using LMSShared.Model;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace LMSMobile
{
    /// <summary>
    /// Locked to portrait. The class is its own surface callback, so the camera follows the preview
    /// surface's life, and its own detector processor, so camera barcodes arrive in
    /// ReceiveDetections.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true)]
    public class Yard_DocketcheckActivity : AppCompatActivity, ISurfaceHolderCallback, Detector.IProcessor
    {
        private DrawerLayout drawerLayout;
        private TextView lblTask, lblTaskname, lblRowname, lblRow, infomissing, infoExpected, lblmissing, lblFound, lblExpected;
        /// <summary>
        /// Replaced in OnCreate by the row deserialized from the intent; RowID and RowName are read
        /// from it throughout.
        /// </summary>
        private DocketcheckRow _Row = new DocketcheckRow();
        /// <summary>
        /// Several entries can share a DeliveryDocketID, and each has its own Barcode, BarcodeEnd1
        /// and BarcodeEnd2, so every count takes distinct docket IDs. An entry counts as found when
        /// TypeID is 1 or Resolved is true.
        /// </summary>
        private List<DocketToLocate> DocketsToLocate = new List<DocketToLocate>();
        /// <summary>
        /// Logs of dockets outside this row that were moved here or resolved through a hub event. A
        /// later scan of any of their barcodes gets a tick without another server lookup.
        /// </summary>
        private List<UnidentifiedLog> UnidentifiedLogs = new List<UnidentifiedLog>();
        /// <summary>
        /// Stays 0 until OnResume reads it from the first docket, and is sent with every docket
        /// check call.
        /// </summary>
        private int TaskID = 0;
        private EditText txtScan;
        /// <summary>
        /// Set while an Enter keypress is being handled and cleared at the end of BarcodeLookUp, so
        /// a repeated Enter does not start a second lookup of the same text.
        /// </summary>
        private bool EnterPressed = false;
        /// <summary>
        /// True when the entry was typed in under a second; it is passed to the server with the
        /// check and reset at the end of BarcodeLookUp.
        /// </summary>
        private bool scanned = false;
        private ProgressBar pgbar;
        private SignalRBase Instance = new SignalRBase();
        /// <summary>
        /// Built as the task ID followed by "Task", so task 57 gives "57Task"; it is sent with
        /// SubscribeHub on every connect.
        /// </summary>
        private string groupName = "";
        /// <summary>
        /// Last normalized barcode from either input path. The camera path skips a frame whose
        /// barcode equals it, so a label held in view is looked up once.
        /// </summary>
        private string _ScannedBarcode = "";
        private CommonHeader ch;
        private Sound sound = new Sound();
        private CustomToast CustomToast = new CustomToast();
        private Stopwatch Scanstopwatch = new Stopwatch();
        private Switch cameraSwitch;
        private SurfaceView surfaceView;
        private BarcodeDetector barcodeDetector;
        private CameraSource cameraSource;
        /// <summary>
        /// Request code for the camera permission, matched in OnRequestPermissionsResult.
        /// </summary>
        private const int RequestCameraPermisionID = 1001;
        /// <summary>
        /// Guards the posted detection handler while it is starting a lookup.
        /// </summary>
        private bool BusyWorking = false;

        /// <summary>
        /// Docket IDs with a move dialog open or a move under way; managed by Alert and moveDocket.
        /// </summary>
        private List<int> DocketIDs = new List<int>();

        /// <summary>
        /// Wires the views and handlers and builds the camera pipeline. Docket data is not loaded
        /// here; OnResume does that each time the screen comes back.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_yard_docketcheck);

            surfaceView = FindViewById<SurfaceView>(Resource.Id.surfaceView);

            cameraSwitch = FindViewById<Switch>(Resource.Id.cameraSwitch);
            cameraSwitch.CheckedChange += Switched;

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            ch = new CommonHeader(this, GetString(Resource.String.Docketcheck), drawerLayout, false, false);
            ch.usermenuadapter.logout = false;

            // The row to check comes as a JSON DocketcheckRow under the "data" extra.
            var _data = Intent.GetStringExtra("data");
            _Row = JsonConvert.DeserializeObject<DocketcheckRow>(_data);

            lblTask = FindViewById<TextView>(Resource.Id.lblTask);

            lblRow = FindViewById<TextView>(Resource.Id.lblRow);

            lblTaskname = FindViewById<TextView>(Resource.Id.lblTaskname);
            lblTaskname.Text = GetString(Resource.String.task) + ": ";

            lblRowname = FindViewById<TextView>(Resource.Id.lblRowname);
            lblRowname.Text = GetString(Resource.String.Row) + ": ";

            lblRow.Text = _Row.RowName;


            infomissing = FindViewById<TextView>(Resource.Id.infomissing);
            infomissing.Click += Infomissing_Click;

            infoExpected = FindViewById<TextView>(Resource.Id.infoExpected);
            infoExpected.Click += InfoExpected_Click;

            lblmissing = FindViewById<TextView>(Resource.Id.lblmissing);
            lblmissing.Click += Infomissing_Click;

            lblFound = FindViewById<TextView>(Resource.Id.lblFound);

            lblExpected = FindViewById<TextView>(Resource.Id.lblExpected);
            lblExpected.Click += InfoExpected_Click;


            // Keeps the soft keyboard hidden, since text reaches txtScan from a scanner as key
            // events.
            this.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            txtScan = FindViewById<EditText>(Resource.Id.txtScan);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            // Key events drive the typed path, which ends in BarcodeLookUp on Enter.
            txtScan.KeyPress += TxtScan_KeyPress;

            // Reads every barcode format. The camera asks for a 640 by 480 preview with autofocus.
            barcodeDetector = new BarcodeDetector.Builder(this).SetBarcodeFormats(BarcodeFormat.AllFormats).Build();
            cameraSource = new CameraSource.Builder(this, barcodeDetector).SetRequestedPreviewSize(640, 480).SetAutoFocusEnabled(true).Build();

            // These two registrations connect the preview surface to camera start and stop, and
            // the detector's results to ReceiveDetections.
            surfaceView.Holder.AddCallback(this);
            barcodeDetector.SetProcessor(this);

        }

        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Android.Graphics.Format format, int width, int height)
        {
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // Without the camera permission the request is made and the camera is not started. It
            // starts once the permission is granted.
            if (ContextCompat.CheckSelfPermission(ApplicationContext, Android.Manifest.Permission.Camera) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera }, RequestCameraPermisionID);
                return;
            }
            try
            {
                // A failure to start is swallowed, so the preview stays blank without an error.
                cameraSource.Start(surfaceView.Holder);
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Starts the camera only when the camera request was granted; a denial leaves it off until
        /// the surface is created again.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == RequestCameraPermisionID && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                try
                {
                    cameraSource.Start(surfaceView.Holder);
                }
                catch (InvalidOperationException) { }
            }
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            // Stops the camera with the surface; SurfaceCreated starts it again if the surface
            // comes back.
            cameraSource.Stop();
        }

        /// <summary>
        /// Called by the detector off the UI thread, so the work is posted through txtScan to the
        /// UI thread. Only the first barcode in a frame is used. Its text loses all spaces and is
        /// upper-cased, so "ab 12" becomes "AB12", the same normalization as the typed path.
        /// </summary>
        public void ReceiveDetections(Detector.Detections detections)
        {
            SparseArray qrcodes = detections.DetectedItems;
            if (qrcodes.Size() != 0)
            {
                txtScan.Post(delegate
                {
                    try
                    {
                        if (!BusyWorking)
                        {
                            BusyWorking = true;
                            string text = ((Barcode)qrcodes.ValueAt(0)).RawValue.Replace(" ", "").ToUpper();
                            // The same barcode in successive frames is ignored; a different one,
                            // or the same one after another has been read, is looked up again.
                            if (_ScannedBarcode != text)
                            {
                                _ScannedBarcode = txtScan.Text = ((Barcode)qrcodes.ValueAt(0)).RawValue.Replace(" ", "").ToUpper();
                                // True lets BarcodeLookUp split a combined value into its parts
                                // when it matches nothing.
                                BarcodeLookUp(_ScannedBarcode, true);
                                txtScan.Text = "";
                            }

                        }
                        BusyWorking = false;
                    }
                    catch
                    {
                        BusyWorking = false;
                    }

                });
            }
        }

        /// <summary>
        /// Acts only when the missing count parses and is above zero. It first asks the server to
        /// create missing docket checks for the task and row, with false as the last argument where
        /// dispose passes true, then opens the docket list on the missing dockets.
        /// </summary>
        private async void Infomissing_Click(object sender, EventArgs e)
        {
            int _missing;
            if (int.TryParse(lblmissing.Text, out _missing))
            {
                if (_missing > 0)
                {
                    await WebService.CreateMissingDocketChecksMobile(TaskID, _Row.RowID.Value, false);
                    // Missing means TypeID is not 1 and Resolved is not true, one summary per
                    // docket ID. The list is serialized to a string and placed inside the outer
                    // JSON, so the list screen gets JSON nested as a string.
                    var _dockets = JsonConvert.SerializeObject(DocketsToLocate.Where(d => (d.TypeID != 1 || d.TypeID == null) && (d.Resolved != true)).Select(d => new Docketsummary() { ID = d.DeliveryDocketID, DocketNumber = d.DocketNumber }).DistinctBy(d => d.ID).ToList());
                    JObject o1 = JObject.FromObject(new
                    {
                        showmissing = true,
                        dockets = _dockets,
                    });

                    var intent = new Intent(this, typeof(Yard_DocketlistActivity));
                    intent.PutExtra("data", o1.ToString());
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
                }
            }
        }

        /// <summary>
        /// Unlike the missing list, this makes no server call before opening the docket list.
        /// </summary>
        private void InfoExpected_Click(object sender, EventArgs e)
        {
            int _expected;
            if (int.TryParse(lblExpected.Text, out _expected))
            {
                if (_expected > 0)
                {
                    // The expected list sends every docket, one entry per docket ID. The showmissing flag
                    // is false here and true for the missing list.
                    var _dockets = JsonConvert.SerializeObject(DocketsToLocate.Select(d => new Docketsummary() { ID = d.DeliveryDocketID, DocketNumber = d.DocketNumber }).DistinctBy(d => d.ID).ToList());
                    JObject o1 = JObject.FromObject(new
                    {
                        showmissing = false,
                        dockets = _dockets,
                    });

                    var intent = new Intent(this, typeof(Yard_DocketlistActivity));
                    intent.PutExtra("data", o1.ToString());
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
                }
            }
        }

        /// <summary>
        /// Runs on every return to the screen, so counts and styling are rebuilt from a fresh
        /// server load each time. A row without an ID only shows a deleted-row toast.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            if (_Row.RowID != null)
            {
              
                DocketsToLocate = await WebService.GetDocketsProgressiveDocketCheck(_Row.RowID.Value);
                if (DocketsToLocate != null && DocketsToLocate.Count > 0)
                {
                    // Example: docket 10 with entries of TypeID 1, null and null, none resolved,
                    // plus docket 11 with two null entries, gives expected 2, missing 2 (docket 10
                    // still has unresolved entries) and found 1.
                    lblExpected.Text = DocketsToLocate.Select(d => d.DeliveryDocketID).Distinct().Count().ToString() ?? "";
                    lblmissing.Text = DocketsToLocate.Where(d => (d.TypeID != 1 || d.TypeID == null) && (d.Resolved != true)).Select(d => d.DeliveryDocketID).Distinct().Count().ToString() ?? "";
                    lblFound.Text = DocketsToLocate.Where(d => d.TypeID == 1 || d.Resolved == true).Select(d => d.DeliveryDocketID).Distinct().Count().ToString() ?? "";

                    // The task comes from the first docket only. Without a positive task ID,
                    // TaskID stays 0, the hub is not started and the labels keep their default
                    // styling.
                    if (DocketsToLocate[0].TaskID > 0 && DocketsToLocate[0].TaskID != null)
                    {
                        TaskID = DocketsToLocate[0].TaskID.Value;
                        lblTask.Text = TaskID.ToString() ?? "";
                        groupName = TaskID.ToString() + "Task";

                        // Started here, after groupName is set, because the Connected handler
                        // subscribes with groupName.
                        startConnection();

                        // A positive count is styled blue and underlined to look like a link; zero
                        // is black and struck through. The click handlers check the count
                        // themselves.
                        int _missing;
                        if (int.TryParse(lblmissing.Text, out _missing))
                        {
                            if (_missing > 0)
                            {
                                lblmissing.SetTextColor(Color.Rgb(13, 71, 161));
                                lblmissing.PaintFlags = PaintFlags.UnderlineText;

                                infomissing.SetTextColor(Color.Rgb(13, 71, 161));
                                infomissing.PaintFlags = PaintFlags.UnderlineText;
                            }
                            else
                            {
                                lblmissing.SetTextColor(Color.Rgb(0, 0, 0));
                                lblmissing.PaintFlags = PaintFlags.StrikeThruText;

                                infomissing.SetTextColor(Color.Rgb(0, 0, 0));
                                infomissing.PaintFlags = PaintFlags.StrikeThruText;
                            }
                        }

                        int _expected;
                        if (int.TryParse(lblExpected.Text, out _expected))
                        {
                            if (_expected > 0)
                            {
                                lblExpected.SetTextColor(Color.Rgb(13, 71, 161));
                                lblExpected.PaintFlags = PaintFlags.UnderlineText;

                                infoExpected.SetTextColor(Color.Rgb(13, 71, 161));
                                infoExpected.PaintFlags = PaintFlags.UnderlineText;
                            }
                            else
                            {
                                lblExpected.SetTextColor(Color.Rgb(0, 0, 0));
                                lblExpected.PaintFlags = PaintFlags.StrikeThruText;

                                infoExpected.SetTextColor(Color.Rgb(0, 0, 0));
                                infoExpected.PaintFlags = PaintFlags.StrikeThruText;
                            }
                        }

                    }
                }
            }
            else
            {
                CustomToast.DispatchNotification(this, GetString(Resource.String.Row) + " " + GetString(Resource.String.IsDeleted), Sound.Type.Error);
            }

        }

        /// <summary>
        /// Hooks the state and row-task handlers before starting, so reaching Connected triggers
        /// the group subscription. Start is called only from Disconnected. Any failure is
        /// swallowed, leaving the screen without live updates.
        /// </summary>
        private async void startConnection()
        {
            try
            {
                Instance.hubConnection.StateChanged += this.HubConnection_StateChanged;
                Instance.RowTaskEvent += this.Instance_RowTaskEvent;
                if (Instance.hubConnection.State == ConnectionState.Disconnected)
                {
                    await Instance.hubConnection.Start();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Subscribes on every move to Connected, so a reconnect joins the task's group again.
        /// </summary>
        private async void HubConnection_StateChanged(StateChange obj)
        {
            try
            {
                if (obj.NewState == ConnectionState.Connected)
                {
                    await Instance.LMSHubProxy.Invoke("SubscribeHub", new object[] { groupName });
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Takes a JSON list of TaskData and acts only on entries for this task. A docket in the
        /// row has all its entries marked found. Otherwise its logs are fetched by docket ID, with
        /// the string "null" as the barcode, marked resolved and added to UnidentifiedLogs, so
        /// scans of them give a tick. Errors are swallowed.
        /// </summary>
        private async void Instance_RowTaskEvent(string data)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    var _Updatedtaskdata = JsonConvert.DeserializeObject<List<TaskData>>(data);

                    if (_Updatedtaskdata != null)
                    {
                        foreach (var _Updateddata in _Updatedtaskdata)
                        {
                            if (_Updateddata.TaskId == TaskID)
                            {
                                if(DocketsToLocate.Any(d=> d.DeliveryDocketID == _Updateddata.DocketID))
                                {
                                    // Locks the list object itself, the same lock BarcodeLookUp
                                    // takes when marking dockets found.
                                    lock (DocketsToLocate)
                                    {
                                        foreach (var Dock in DocketsToLocate.Where(d => d.DeliveryDocketID == _Updateddata.DocketID))
                                        {
                                            Dock.TypeID = 1;
                                            Dock.Resolved = true;
                                        }
                                    }
                                }
                                else
                                {
                                    var _DataFound = await WebService.GetUnidentifiedLogs("null", _Updateddata.DocketID);                                    
                                    lock (UnidentifiedLogs)
                                    {
                                        foreach (var Log in _DataFound)
                                        {
                                            Log.Resolved = 1;
                                        }                                        
                                        UnidentifiedLogs.AddRange(_DataFound);
                                    }
                                }

                                // The handler can run off the UI thread, so labels change through
                                // RunOnUiThread. Only missing and found are refreshed; expected
                                // does not change here.
                                RunOnUiThread(() =>
                                {
                                    lblmissing.Text = DocketsToLocate.Where(d => (d.TypeID != 1 || d.TypeID == null) && (d.Resolved != true)).Select(d => d.DeliveryDocketID).Distinct().Count().ToString() ?? "";
                                    lblFound.Text = DocketsToLocate.Where(d => d.TypeID == 1 || d.Resolved == true).Select(d => d.DeliveryDocketID).Distinct().Count().ToString() ?? "";

                                    int _missing;
                                    if (int.TryParse(lblmissing.Text, out _missing))
                                    {
                                        if (_missing > 0)
                                        {
                                            lblmissing.SetTextColor(Color.Rgb(13, 71, 161));
                                            lblmissing.PaintFlags = PaintFlags.UnderlineText;

                                            infomissing.SetTextColor(Color.Rgb(13, 71, 161));
                                            infomissing.PaintFlags = PaintFlags.UnderlineText;
                                        }
                                        else
                                        {
                                            lblmissing.SetTextColor(Color.Rgb(0, 0, 0));
                                            lblmissing.PaintFlags = PaintFlags.StrikeThruText;

                                            infomissing.SetTextColor(Color.Rgb(0, 0, 0));
                                            infomissing.PaintFlags = PaintFlags.StrikeThruText;
                                        }
                                    }
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Times each entry from its first key so that fast scanner input can be told from slow
        /// typing. Handled stays false so the characters still reach the box.
        /// </summary>
        private void TxtScan_KeyPress(object sender, View.KeyEventArgs e)
        {
            e.Handled = false;
            // The first key of an entry, or any key while the box is empty, starts the timing
            // afresh, so no earlier entry adds to it.
            if (!Scanstopwatch.IsRunning || string.IsNullOrEmpty(txtScan.Text))
            {
                Scanstopwatch.Restart();
            }
            // Only Enter on a non-blank box, and only when no earlier Enter is still being
            // handled, starts a lookup.
            if (!string.IsNullOrWhiteSpace(txtScan.Text) && e.KeyCode == Keycode.Enter && EnterPressed == false)
            {
                EnterPressed = true;
                _ScannedBarcode = txtScan.Text.Replace(" ", "").ToUpper();
                txtScan.Text = _ScannedBarcode;
                Scanstopwatch.Stop();
                // Example: an entry from first key to Enter in 300 ms sets scanned; one that takes
                // 2500 ms leaves it false.
                if (Scanstopwatch.ElapsedMilliseconds < 1000)
                {
                    scanned = true;
                }
                BarcodeLookUp(_ScannedBarcode, true);
                // BarcodeLookUp is async and returns at its first await, so the box is cleared
                // before the lookup finishes.
                txtScan.Text = "";
                var TextBox = (InputMethodManager)GetSystemService(Activity.InputMethodService);
                TextBox.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }
        }

        /// <summary>
        /// Resolves one normalized barcode against Barcode, BarcodeEnd1 or BarcodeEnd2 of the row's
        /// dockets. When TypeID is null or 3, it records the check on the server and marks the
        /// docket found from the reply. When the docket is already checked, it only logs the scan.
        /// Unknown barcodes go down the split, lookup and move path. Every exception is swallowed,
        /// and EnterPressed and scanned are reset at the end.
        /// </summary>
        private async void BarcodeLookUp(string barcode, bool appendedbarcodes)
        {
            try
            {
                if (DocketsToLocate != null)
                {
                    var LogFound = DocketsToLocate.Where(l => l.Barcode == barcode || l.BarcodeEnd1 == barcode || l.BarcodeEnd2 == barcode).FirstOrDefault();
                    if (LogFound != null)
                    {
                        var DocketFound = DocketsToLocate.Where(d => d.DeliveryDocketID == LogFound.DeliveryDocketID).ToList();
                        if (LogFound.TypeID == null || LogFound.TypeID == 3)
                        {
                            // Flags the check as a row change when the docket's entries carry more
                            // than one RowID.
                            var rowchanged = DocketFound.Select(d => d.RowID).Distinct().Count() > 1;
                            var Dockets = await WebService.AddDocketChecks(LogFound, barcode, TaskID, _Row.RowID.Value, rowchanged, scanned);
                            foreach (var dkt in Dockets)
                            {
                                // Only a reply with Result 0 for the scanned docket's ID marks it
                                // found. All entries of that docket are marked, so it leaves the
                                // missing count and enters the found count.
                                if (dkt.Result == 0)
                                {
                                    if (dkt.DocketID == DocketFound[0].DeliveryDocketID)
                                    {
                                        lock (DocketsToLocate)
                                        {
                                            foreach (var _DocketsToLocate in DocketsToLocate.Where(d => d.DeliveryDocketID == dkt.DocketID))
                                            {
                                                _DocketsToLocate.TypeID = 1;
                                                _DocketsToLocate.Resolved = true;
                                            }
                                        }
                                        // The missing count is recounted only while the label
                                        // shows more than zero. A label already at zero keeps its
                                        // struck-through style.
                                        if (int.TryParse(lblmissing.Text, out var _missing))
                                        {
                                            if (_missing > 0)
                                            {
                                                lblmissing.Text = DocketsToLocate.Where(d => (d.TypeID != 1 || d.TypeID == null) && (d.Resolved != true)).Select(d => d.DeliveryDocketID).Distinct().Count().ToString() ?? "";

                                                lblmissing.SetTextColor(Color.Rgb(13, 71, 161));
                                                lblmissing.PaintFlags = PaintFlags.UnderlineText;

                                                infomissing.SetTextColor(Color.Rgb(13, 71, 161));
                                                infomissing.PaintFlags = PaintFlags.UnderlineText;
                                            }
                                            else
                                            {
                                                lblmissing.SetTextColor(Color.Rgb(0, 0, 0));
                                                lblmissing.PaintFlags = PaintFlags.StrikeThruText;

                                                infomissing.SetTextColor(Color.Rgb(0, 0, 0));
                                                infomissing.PaintFlags = PaintFlags.StrikeThruText;
                                            }
                                        }
                                        if (int.TryParse(lblFound.Text, out var _found))
                                        {
                                            lblFound.Text = DocketsToLocate.Where(d => d.TypeID == 1 || d.Resolved == true).Select(d => d.DeliveryDocketID).Distinct().Count().ToString() ?? "";
                                        }
                                    }
                                }
                            }

                            // The tick and success sound follow the server call whatever its
                            // replies contained.
                            sound.PlayCustomSound(Sound.Type.Success);
                            ShowTick();
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Success);
                            ShowTick();

                            // Already checked, or of another type: the scan is logged without
                            // waiting for the call.
                            WebService.AddDocketCheckedLogs(barcode, TaskID, _Row.RowID.Value, scanned);
                        }
                    }
                    else
                    {
                        // A barcode already in UnidentifiedLogs gives an immediate tick with no
                        // lookup.
                        if (UnidentifiedLogs.Where(l => l.Barcode == barcode || l.BarcodeEnd1 == barcode || l.BarcodeEnd2 == barcode).FirstOrDefault() == null)
                        {
                            if (appendedbarcodes)
                            {
                                // On the first pass an unmatched value is split by
                                // MainActivity.Scannedbarcodes and each part is looked up with
                                // splitting off, so a part cannot split again. The return skips
                                // the log call for the combined value and leaves the reset of
                                // EnterPressed and scanned to the calls for the parts.
                                var delimitedbarcodes = MainActivity.Scannedbarcodes(barcode);
                                foreach (var _barcode in delimitedbarcodes)
                                {
                                    BarcodeLookUp(_barcode, false);
                                }
                                return;
                            }
                            else
                            {
                                // Looks the barcode up on the server with docket ID 0, showing the
                                // progress bar until the reply is handled.
                                pgbar.Visibility = ViewStates.Visible;
                                var _logs = await WebService.GetUnidentifiedLogs(barcode, 0);

                                if (_logs != null && _logs.Count > 0)
                                {
                                    // A docket on one row that is not this row needs confirmation
                                    // through a dialog. One already on this row is moved at once.
                                    // A docket spread over several rows, or no result at all, gets
                                    // the error sound and a cross.
                                    if (_logs[0].MultipleRows == 0)
                                    {
                                        if (_logs[0].RowID != _Row.RowID)
                                        {
                                            var UnassignedRowlayout = new LinearLayout(this);
                                            UnassignedRowlayout.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                                            UnassignedRowlayout.Orientation = Android.Widget.Orientation.Vertical;

                                            TextView _RowName = new TextView(this);
                                            _RowName.Text = GetString(Resource.String.DocketCheckOverManifest) + " " + GetString(Resource.String.for2) + " " + _logs[0].DocketNumber;
                                            UnassignedRowlayout.AddView(_RowName);

                                            // Shows the scale date as day-month-year with 24-hour
                                            // time, or empty when there is none.
                                            var LogDate = _logs[0].ScaleDate == null ? "" : _logs[0].ScaleDate?.ToString("dd-MM-yyyy HH:mm:ss");
                                            var pairs = new List<CustomList>();
                                            pairs.Add(new CustomList { Displaydata = new[] { GetString(Resource.String.Barcode), barcode }, ItemType = CustomList.ListType.LogLookup });
                                            pairs.Add(new CustomList { Displaydata = new[] { GetString(Resource.String.Row), _logs[0].RowName }, ItemType = CustomList.ListType.LogLookup });
                                            pairs.Add(new CustomList { Displaydata = new[] { GetString(Resource.String.Phyto), _logs[0].Phyto }, ItemType = CustomList.ListType.LogLookup });
                                            pairs.Add(new CustomList { Displaydata = new[] { GetString(Resource.String.Log), _logs[0].LogSpecification }, ItemType = CustomList.ListType.LogLookup });
                                            pairs.Add(new CustomList { Displaydata = new[] { GetString(Resource.String.Quantity), _logs[0].Volume.ToString() ?? "" }, ItemType = CustomList.ListType.LogLookup });
                                            pairs.Add(new CustomList { Displaydata = new[] { GetString(Resource.String.Date), LogDate }, ItemType = CustomList.ListType.LogLookup });
                                            pairs.Add(new CustomList { Displaydata = new[] { GetString(Resource.String.Vessel), _logs[0].VesselName }, ItemType = CustomList.ListType.LogLookup });
                                            pairs.Add(new CustomList { Displaydata = new[] { GetString(Resource.String.LineNumber), _logs[0].LotNumber }, ItemType = CustomList.ListType.LogLookup });

                                            var lstadap = new LstAdapter(this, pairs);
                                            var list = new ListView(this) { Adapter = lstadap };
                                            UnassignedRowlayout.AddView(list);

                                            // The dialog's title is the Yes string followed by the
                                            // for2 string and a question mark; the layout built
                                            // above is its body.
                                            Alert(this, GetString(Resource.String.Yes) + " " + GetString(Resource.String.for2) + "?", UnassignedRowlayout, _logs, barcode);
                                        }
                                        else
                                        {
                                            moveDocket(_logs, barcode);
                                        }
                                    }
                                    else
                                    {
                                        //multiple row docket
                                        sound.PlayCustomSound(Sound.Type.Error);
                                        ShowCross();
                                    }

                                }
                                else
                                {
                                    //Not found in db
                                    sound.PlayCustomSound(Sound.Type.Error);
                                    ShowCross();
                                }

                                // Hidden on every server path, including the error ones.
                                pgbar.Visibility = ViewStates.Gone;
                            }
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Success);
                            ShowTick();
                        }
                        // Each barcode not matching a row docket is logged once its handling is
                        // done, found or not.
                        WebService.AddDocketCheckedLogs(barcode, TaskID, _Row.RowID.Value, scanned);
                    }
                }
            }
            catch (Exception)
            {

            }
            // Runs after all awaited calls on the normal path, so the next Enter can be handled.
            EnterPressed = false;
            scanned = false;
        }

        public void Alert(Context context, string title, LinearLayout layout, List<UnidentifiedLog> _dockets, string barcode)
        {
            // DocketIDs holds dockets that have a confirmation open or a move under way. It stops
            // a second dialog for the same docket when several of its logs are scanned. Pressing
            // No or dismissing the dialog removes the entry, and the move removes it when it ends.
            if (!DocketIDs.Any(id => id == _dockets[0].DeliveryDocketID))
            {
                DocketIDs.Add(_dockets[0].DeliveryDocketID);
                // The completion source is set only by No.
                var tcs = new TaskCompletionSource<bool>();
                using (var builder = new Android.App.AlertDialog.Builder(context))
                {
                    builder.SetTitle(title);
                    builder.SetCancelable(true);
                    builder.SetView(layout);
                    // Yes starts the move; moveDocket removes the docket ID when it ends.
                    builder.SetPositiveButton(GetString(Resource.String.Yes), (s, ev) =>
                    {
                        moveDocket(_dockets, barcode);
                    });
                    builder.SetNegativeButton(GetString(Resource.String.No), (s, ev) =>
                    {
                        tcs.TrySetResult(false);
                        DocketIDs.Remove(_dockets[0].DeliveryDocketID);
                    });
                    // The dialog is cancelable, so back or a tap outside raises CancelEvent, which
                    // frees the docket ID like No does.
                    builder.Show().CancelEvent += (s, ev) => DocketIDs.Remove(_dockets[0].DeliveryDocketID);
                }
            }
        }


        /// <summary>
        /// Flashes the tick image for 250 ms without blocking the UI thread.
        /// </summary>
        public async void ShowTick()
        {
            var Tick = FindViewById<ImageView>(Resource.Id.Tick);
            Tick.Visibility = ViewStates.Visible;
            await Task.Delay(250);
            Tick.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Same as ShowTick, for the cross image.
        /// </summary>
        public async void ShowCross()
        {
            var Cross = FindViewById<ImageView>(Resource.Id.Cross);
            Cross.Visibility = ViewStates.Visible;
            await Task.Delay(250);
            Cross.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Records the check for a docket from another row, built from the first log's row, docket
        /// and log specification. The row-change flag is true when that log's MultipleRows is 1.
        /// Only a Result 0 reply for that docket counts as a move: its logs are marked resolved and
        /// added to UnidentifiedLogs, so their barcodes later give a tick.
        /// </summary>
        private async void moveDocket(List<UnidentifiedLog> _dockets, string barcode)
        {
            try
            {
                var Dockets = await WebService.AddDocketChecks(new DocketToLocate { RowID = _dockets[0].RowID, DeliveryDocketID = _dockets[0].DeliveryDocketID, LogSpecificationID = _dockets[0].LogSpecificationID }, barcode, TaskID, _Row.RowID.Value, _dockets[0].MultipleRows == 1, scanned);
                bool moved = false;

                foreach (var dkt in Dockets)
                {
                    if (dkt.Result == 0)
                    {
                        if (dkt.DocketID == _dockets[0].DeliveryDocketID)
                        {
                            lock (UnidentifiedLogs)
                            {
                                foreach (var _Docket in _dockets)
                                {
                                    _Docket.Resolved = 1;
                                }
                                UnidentifiedLogs.AddRange(_dockets);
                                DocketIDs.Remove(_dockets[0].DeliveryDocketID);
                                moved = true;
                            }

                        }
                    }
                }
                // A move the server did not confirm shows the cross, and the docket can be asked
                // about again.
                if (!moved)
                {
                    DocketIDs.Remove(_dockets[0].DeliveryDocketID);
                    sound.PlayCustomSound(Sound.Type.Error);
                    ShowCross();
                    return;
                }
                sound.PlayCustomSound(Sound.Type.Success);
                ShowTick();

                //increase found label
                if (int.TryParse(lblFound.Text, out var _found))
                {
                    // The moved docket is not in DocketsToLocate, so found is raised by one
                    // instead of recounted. Missing is left unchanged.
                    lblFound.Text = (_found + 1).ToString() ?? "";
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// The switch's change event and the exported click both go through switchChangeEvent, so
        /// the surface follows the switch either way.
        /// </summary>
        private void Switched(object sender, EventArgs e)
        {
            switchChangeEvent();
        }

        /// <summary>
        /// Export makes the method reachable by this name, as the layout's click handler expects.
        /// </summary>
        [Java.Interop.Export("BtnSwitchClicked")]
        public void BtnSwitchClicked(View v)
        {
            switchChangeEvent();
        }

        /// <summary>
        /// Hides or shows the preview surface to match the switch, changing it only when it differs
        /// from the switch state.
        /// </summary>
        private void switchChangeEvent()
        {
            if (!cameraSwitch.Checked && surfaceView.Visibility == ViewStates.Visible)
            {
                surfaceView.Visibility = ViewStates.Invisible;
            }
            else if (cameraSwitch.Checked && surfaceView.Visibility == ViewStates.Invisible)
            {
                surfaceView.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Called by name from the layout; closing the screen leads to OnStop and its cleanup.
        /// </summary>
        [Java.Interop.Export("btnFinishClicked")]
        public void btnFinishClicked(View v)
        {
            Finish();
        }

        /// <summary>
        /// Opens the log lookup screen with the same fade transition used elsewhere.
        /// </summary>
        [Java.Interop.Export("btnLogLookupClicked")]
        public void btnLogLookupClicked(View v)
        {
            var intent = new Intent(this, typeof(Scale_LoglookupActivity));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
        }

        /// <summary>
        /// Back closes an open drawer first and leaves the screen only when the drawer is closed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Cleanup runs on every stop, so returning to the screen reconnects through OnResume.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            dispose();
        }

        /// <summary>
        /// Removes both hub handlers, stops the connection with a 2-second timeout, then asks the
        /// server to create missing docket checks with true as the last argument. Any failure,
        /// including a row without an ID, is swallowed.
        /// </summary>
        private async void dispose()
        {
            try
            {
                Instance.RowTaskEvent -= this.Instance_RowTaskEvent;
                Instance.hubConnection.StateChanged -= this.HubConnection_StateChanged;
                var _timespan = new TimeSpan(0, 0, 2);
                Instance.hubConnection.Stop(_timespan);

                await WebService.CreateMissingDocketChecksMobile(TaskID, _Row.RowID.Value, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Member of Detector.IProcessor; it does nothing.
        /// </summary>
        public void Release()
        {

        }
    }
}
