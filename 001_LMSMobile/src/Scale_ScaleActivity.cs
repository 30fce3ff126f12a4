/*
 * Runs a screen where a worker scans a log's barcode and then types two readings for it; the
 * readings are queued locally and sent to a web service in batches. Launch data arrive as JSON in
 * the "data" intent extra. OnResume starts a timer that connects a SignalR hub, subscribes to a
 * group named after the docket and flushes pending readings, while hub pushes and fetches merge
 * server rows into the shared _LogTable. Key presses go through ValidateTicket for barcodes and
 * ValidateSEDs for readings; ScaleLog then records the pair, grades it through IdentifyOutOfSpec
 * and GetAverageSED, and action recomputes the scaled and to-go counters. OnStop flushes once more
 * and stops the timer and hub.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Scale_ScaleActivity : Activity
    {
        /// <summary>
        /// Docket received at launch; its ID names the hub group, and in docket mode it also
        /// filters which server rows are accepted.
        /// </summary>
        private Docketsummary _docket = new Docketsummary();
        /// <summary>
        /// Local copy of the logs. The UI thread, the timer callback and hub pushes all read and
        /// replace entries in it, and merges lock on the list itself.
        /// </summary>
        private List<LogsForMobileWorker> _LogTable = new List<LogsForMobileWorker>();
        private TextView ScaledCount, infoscaled, infotogo, lblValMaxSED, lblscanval, lblValMinSED, ToGoCount, TotalLogCount, lblMsg;
        /// <summary>
        /// True when scaling by row instead of by docket. It changes which server rows are
        /// accepted, how the counters are shown and whether OnStop always flushes.
        /// </summary>
        private bool scaleinrow;
        /// <summary>
        /// Fires logScaler on a pool thread. OnResume creates it only when it is null, and OnStop
        /// disposes it and sets it back to null, so each visible period has one timer.
        /// </summary>
        private System.Threading.Timer logScalerTimer;
        /// <summary>
        /// Blocks re-entry while an Enter press is being handled; it is released at the end of the
        /// key handler and again at the end of ValidateTicket.
        /// </summary>
        private bool ticketscanned;
        private EditText txtScanTicket;
        /// <summary>
        /// _RowId comes from the first fetched log with a row in row mode and is kept afterwards.
        /// _UOMID stays 1 unless the docket says 2 or 4; those two values switch to per-end
        /// barcodes with ED3 and ED4.
        /// </summary>
        private int _RowId,_UOMID=1;
        private string DocketOrRowNumber;
        /// <summary>
        /// minSed and maxSed hold the first and second reading typed for the selected barcode; 0
        /// means that reading is still expected.
        /// </summary>
        private int minSed;
        private int maxSed;
        private Sound sound;
        private Switch _switch;
        /// <summary>
        /// Created by the first timer tick that finds a network and then reused. OnStop stops it
        /// but keeps the object, so a later tick restarts it.
        /// </summary>
        private HubConnection hubConnection;
        private IHubProxy LMSHubProxy;
        /// <summary>
        /// FetchedDate of the first row of the latest merged fetch, passed back as the fetch date
        /// when the hub connects again.
        /// </summary>
        private DateTime? fdate;
        /// <summary>
        /// Logs that have a volume from the server; rebuilt on each hub connect and extended by
        /// pushes.
        /// </summary>
        private List<LogsForMobileWorker> ScannedLogs = new List<LogsForMobileWorker>();
        /// <summary>
        /// Every barcode from the first fetch that merges rows. It is not refilled once it has
        /// entries, and ScaledCount_Click subtracts the remaining list from it.
        /// </summary>
        private List<string> AllBarcodes = new List<string>();
        /// <summary>
        /// Keeps sends from overlapping. Callers set it before calling sendscalelogtodb, which
        /// clears it when it ends.
        /// </summary>
        private bool scalingnow = false;
        /// <summary>
        /// Remaining readings as computed by action. ScaleLog reads it to force a send near the
        /// end, and OnStop reads it to decide on a final flush.
        /// </summary>
        private int togo;
        /// <summary>
        /// Set in OnStop so that a timer tick already running does not reconnect the hub.
        /// </summary>
        private bool stopping = false;
        /// <summary>
        /// Barcodes still to scale; UpdateScaledList rebuilds it before either list screen opens.
        /// </summary>
        private List<string> barcodestscale = new List<string>();
        private string groupName = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ScaleLayout);
            // The "data" extra is a JSON object. Only the "docket" and "scaleinrow" keys are read,
            // so missing keys leave the defaults: an empty docket and docket mode.
            JObject o = JsonConvert.DeserializeObject<JObject>(Intent.GetStringExtra("data"));

            foreach (var item in o)
                switch (item.Key)
                {
                    case "docket":
                        if (item.Value != null)
                            _docket = JsonConvert.DeserializeObject<Docketsummary>(item.Value.ToString());
                        break;
                    case "scaleinrow":
                        if (item.Value != null)
                            scaleinrow = Convert.ToBoolean(item.Value);
                        break;
                }

            lblMsg = FindViewById<TextView>(Resource.Id.lblMsg);
            lblValMinSED = FindViewById<TextView>(Resource.Id.lblValMinSED);
            lblValMaxSED = FindViewById<TextView>(Resource.Id.lblValMaxSED);
            ScaledCount = FindViewById<TextView>(Resource.Id.ScaledCount);
            ScaledCount.Click += ScaledCount_Click;
            ToGoCount = FindViewById<TextView>(Resource.Id.ToGoCount);
            ToGoCount.Click += ToGoCount_Click;
            TotalLogCount = FindViewById<TextView>(Resource.Id.TotalLogCount);
            txtScanTicket = FindViewById<EditText>(Resource.Id.txtScanTicket);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;
            lblscanval = FindViewById<TextView>(Resource.Id.lblscanval);
            _switch = FindViewById<Switch>(Resource.Id.direction);
            infoscaled = FindViewById<TextView>(Resource.Id.infoscaled);
            infoscaled.Click += ScaledCount_Click;
            infotogo = FindViewById<TextView>(Resource.Id.infotogo);
            infotogo.Click += ToGoCount_Click; ;
            // Keeps the soft keyboard hidden so key input lands in txtScanTicket without covering
            // the layout; AdjustResize resizes the window if the keyboard does appear.
            Window.SetSoftInputMode(SoftInput.AdjustResize | SoftInput.StateAlwaysHidden);
            TextView scantype1 = FindViewById<TextView>(Resource.Id.scantype1);
            TextView scantype2 = FindViewById<TextView>(Resource.Id.scantype2);
            // UOMID 2 and 4 label the two entries with the TopGirth string and switch _UOMID. Any
            // other value, or null, keeps the SED labels and leaves _UOMID at 1. For example,
            // UOMID 4 gives the TopGirth text followed by "1" and by "2".
            if (_docket.UOMID != null)
                switch (_docket.UOMID)
                {
                    case 2:
                        scantype1.Text = GetString(Resource.String.TopGirth) + "1";
                        scantype2.Text = GetString(Resource.String.TopGirth) + "2";
                        _UOMID = 2;
                        break;
                    case 4:
                        scantype1.Text = GetString(Resource.String.TopGirth) + "1";
                        scantype2.Text = GetString(Resource.String.TopGirth) + "2";
                        _UOMID = 4;
                        break;
                    default:
                        scantype1.Text = GetString(Resource.String.SED) + "1";
                        scantype2.Text = GetString(Resource.String.SED) + "2";
                        break;
                }
            else
            {
                scantype1.Text = GetString(Resource.String.SED) + "1";
                scantype2.Text = GetString(Resource.String.SED) + "2";
            }
            // The group name is the docket ID followed by "Scalelog", so docket 57 gives
            // "57Scalelog". Both subscribe calls use it.
            groupName = _docket.ID + "Scalelog";
        }
         
        /// <summary>
        /// Rebuilds barcodestscale as the barcodes that still need readings, considering only
        /// active logs whose status is not 4. When any log uses UOMID 2 or 4, each end counts
        /// separately: an End1 barcode stays while ED1 or ED2 is missing or not positive, and an
        /// End2 barcode stays while ED3 or ED4 is. The sorted End1 block is followed by the sorted
        /// End2 block. Otherwise a log stays while it has no ScaleUser, sorted by Barcode.
        /// </summary>
        private void UpdateScaledList()
        {
            if (_LogTable.Any(log => log.UOMID == 2 || log.UOMID == 4))
            {
                barcodestscale = new List<string>();
                barcodestscale = _LogTable.Where(l => l.Active && l.StatusID != 4 && (l.ED1==null || l.ED1<=0|| l.ED2==null || l.ED2<=0)).OrderBy(l => l.BarcodeEnd1).Select(l => l.BarcodeEnd1).ToList();
                barcodestscale.AddRange(_LogTable.Where(l => l.Active && l.StatusID != 4 && (l.ED3==null ||  l.ED3<=0|| l.ED4==null ||  l.ED4<=0)).OrderBy(l => l.BarcodeEnd2).Select(l => l.BarcodeEnd2).ToList());
            }
            else
                barcodestscale = _LogTable.Where(l => string.IsNullOrWhiteSpace(l.ScaleUser) && l.Active && l.StatusID != 4).OrderBy(l => l.Barcode).Select(l => l.Barcode).ToList();
        }
        /// <summary>
        /// Opens the list screen with the remaining barcodes and togo set to true. It does nothing
        /// when the last action call found no remaining readings.
        /// </summary>
        private void ToGoCount_Click(object sender, EventArgs e)
        {
            if (togo > 0)
            {
                UpdateScaledList();
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                // This anonymous object is serialized to JSON for the list screen's "data" extra,
                // and its property names become the keys.
                dynamic d = new
                {
                    barcodestscale = barcodestscale,
                    docketid = _docket.ID,
                    DocketNumberOrRowName = DocketOrRowNumber,
                    inorder = scaleinrow,
                    togo=true
                };
                Intent i = new Intent(this, typeof(Scale_ScaleListActivity));
                i.PutExtra("data", JObject.FromObject(d).ToString());
                StartActivity(i);
                OverridePendingTransition(Resource.Animation.activityrighttoleft, Resource.Animation.activitylefttoright);
            }
        }

        /// <summary>
        /// Shows the barcodes already scaled, found as AllBarcodes minus the remaining list: with
        /// AllBarcodes A, B and C and only B remaining, the list screen gets A and C. The count is
        /// parsed back from the label text, so it reflects the last action call.
        /// </summary>
        private void ScaledCount_Click(object sender, EventArgs e)
        {
            int scaledlogs = 0;
            if (int.TryParse(ScaledCount.Text, out scaledlogs))
            {
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                if (scaledlogs > 0 && AllBarcodes != null && AllBarcodes.Count > 0)
                {
                    UpdateScaledList();
                    dynamic d = new
                    {
                        barcodestscale = AllBarcodes.Where(p => !barcodestscale.Any(p2 => p2 == p)).ToList(),
                        docketid = _docket.ID,
                        DocketNumberOrRowName = DocketOrRowNumber,
                        inorder = scaleinrow,
                        togo=false
                    };
                    Intent i = new Intent(this, typeof(Scale_ScaleListActivity));
                    i.PutExtra("data", JObject.FromObject(d).ToString());
                    StartActivity(i);
                    OverridePendingTransition(Resource.Animation.activityrighttoleft, Resource.Animation.activitylefttoright);
                }
            }
        }
        /// <summary>
        /// Each resume creates a new Sound because OnStop sets it to null. It also clears stopping
        /// so that timer ticks may reconnect the hub.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            sound = new Sound();
            stopping = false;
            try
            {
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                if (MainActivity.NetworkAvailable(this))
                {
                    
                    // The first tick comes after 500 ms and then one every 7 seconds. The null
                    // check stops a second resume without a stop from adding another timer.
                    if (logScalerTimer == null)
                        logScalerTimer = new System.Threading.Timer(logScaler, null, 500, 7000);

                    // In docket mode the header shows the docket number and OpID, and
                    // DocketOrRowNumber becomes the docket number that messages quote. In row mode
                    // it is not set here.
                    if (_docket != null)
                        if (_docket.ID > 0 && !scaleinrow)
                        {
                            FindViewById<TextView>(Resource.Id.lblMenu).Text = _docket.DocketNumber + " #" + _docket.OpID;
                            DocketOrRowNumber = _docket.DocketNumber;
                        }
                }
            }
            catch { }
        }
        /// <summary>
        /// Runs on each hub state change. On a connect it subscribes to the docket group. Then, on
        /// the UI thread, it fetches logs using the stored fdate (null on the first connect),
        /// rebuilds ScannedLogs from logs that have a volume and a status other than 4, and
        /// refreshes the counters.
        /// </summary>
        private async void HubConnection_StateChanged(StateChange obj)
        {
            try
            {
                if (obj.NewState == ConnectionState.Connected)
                {
                    await LMSHubProxy.Invoke("SubscribeHub", new object[] { groupName });
                    RunOnUiThread(async () =>
                    {
                        await GetLogsIntheDocket(null, fdate, _docket.ID);
                        ScannedLogs = new List<LogsForMobileWorker>();
                        foreach (LogsForMobileWorker item in _LogTable)
                        {
                            if (item.Volume > 0)
                            {
                                if (item.StatusID != 4)
                                    ScannedLogs.Add(item);
                            }
                        }
                        action();
                    });

                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Handler for "scalelogUpdate", called on a SignalR thread with a JSON array of logs.
        /// Changes apply only in docket mode and only when the first entry belongs to this docket;
        /// in row mode isrightweek stays false and the push is dropped.
        /// </summary>
        private void ScalelogUpdate(string log)
        {
            try
            {
                List<LogsForMobileWorker> log1 = JsonConvert.DeserializeObject<List<LogsForMobileWorker>>(log);
                bool isrightweek = false;
                if (log1 != null)
                    if (log1.Count > 0)
                        if (_docket != null)
                        {
                            if (!scaleinrow)
                            {
                                if (log1[0].DeliveryDocketID == _docket.ID)
                                {
                                    isrightweek = true;
                                }
                                else
                                    isrightweek = false;
                            }

                            if (isrightweek)
                            {
                                lock (_LogTable)
                                {
                                    foreach (var _UpdatedLog in log1)
                                    {
                                        // Replaces the entry matching by ID or barcode. Blank
                                        // barcodes in the pushed row are filled from the old row
                                        // so barcode lookups keep working, and then the old row is
                                        // removed.
                                        var oldlog = _LogTable.Where(l => l.ID == _UpdatedLog.ID || l.Barcode == _UpdatedLog.Barcode).FirstOrDefault();
                                        if (oldlog != null)
                                        {
                                            if (string.IsNullOrWhiteSpace(_UpdatedLog.Barcode))
                                                _UpdatedLog.Barcode = oldlog.Barcode;
                                            if (_UOMID == 2 || _UOMID == 4)
                                            {
                                                if (string.IsNullOrWhiteSpace(_UpdatedLog.BarcodeEnd1))
                                                    _UpdatedLog.BarcodeEnd1 = oldlog.BarcodeEnd1;
                                                if (string.IsNullOrWhiteSpace(_UpdatedLog.BarcodeEnd2))
                                                    _UpdatedLog.BarcodeEnd2 = oldlog.BarcodeEnd2;
                                            }
                                            _LogTable.Remove(oldlog);
                                        }
                                        // Pushed ED1 and ED2 are multiplied by 100 before storage,
                                        // so 0.3 becomes 30; null stays null, and ED3 and ED4 are
                                        // left as pushed.
                                        _UpdatedLog.ED1 = _UpdatedLog.ED1 * 100;
                                        _UpdatedLog.ED2 = _UpdatedLog.ED2 * 100;
                                        _LogTable.Add(_UpdatedLog);
                                        // A pushed log counts as scanned when it is active, has a
                                        // volume and is not already listed with the same ID and
                                        // barcode. For two-end units it also needs ED3 and ED4
                                        // above 0.
                                        if (_UpdatedLog.Active)
                                            if (_UpdatedLog.Volume > 0)
                                                if (!ScannedLogs.Any(l => l.ID == _UpdatedLog.ID && l.Barcode == _UpdatedLog.Barcode))
                                                {
                                                    if(_UpdatedLog.UOMID==2 || _UpdatedLog.UOMID == 4)
                                                    {
                                                        if(_UpdatedLog.ED3>0 && _UpdatedLog.ED4>0)
                                                             ScannedLogs.Add(_UpdatedLog);
                                                    }
                                                    else 
                                                        ScannedLogs.Add(_UpdatedLog);
                                                }
                                    }
                                }
                                // The counters touch views, so the refresh is posted to the UI
                                // thread.
                                RunOnUiThread(action);
                            }
                        }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Treats each Enter in the ticket box as one of three kinds of entry. Text longer than 3
        /// characters is a barcode; otherwise the first short value is the first reading and the
        /// next one is the second. For example, entering "AB1234", then "24", then "30" selects the
        /// log, sets minSed to 24 and maxSed to 30, and ScaleLog records 24 and 30.
        /// </summary>
        private void TxtScanTicket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && !ticketscanned && !string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                ticketscanned = true;
                // Spaces are removed and the text is upper-cased, so "ab 12" becomes "AB12".
                string ticket = txtScanTicket.Text.Replace(" ", "");
                ticket = ticket.ToUpper();

                if (ticket.Length > 3)
                {
                    // ValidateTicket is async and not awaited, so the resets below run as soon as
                    // it first awaits, before any server lookup finishes.
                    ValidateTicket(ticket);
                    lblValMaxSED.Text = "";
                    lblValMinSED.Text = "";
                    minSed = 0;
                    maxSed = 0;
                }
                else if (minSed == 0)
                {
                    minSed = ValidateSEDs(ticket, true);
                    if (minSed > 0)
                        lblValMinSED.Text = ticket;
                    else
                        lblValMinSED.Text = "";
                }
                else if (maxSed == 0)
                {
                    maxSed = ValidateSEDs(ticket, false);
                    // The log is looked up by the barcode held in lblscanval, which ValidateTicket
                    // sets only after it accepts a barcode.
                    if (minSed > 0 && maxSed > 0)
                    {
                        string _brCode = lblscanval.Text;
                        LogsForMobileWorker log = _LogTable.Where(l => l.Barcode == _brCode || l.BarcodeEnd1 == _brCode || l.BarcodeEnd2 == _brCode).FirstOrDefault();
                        if (log != null)
                        {
                            // A pair that differs by more than 900 is rejected and both readings
                            // are cleared. Otherwise the log is scaled unless its status is 4.
                            if (Math.Abs(minSed - maxSed) > 900)
                            {
                                CustomToast.ShowHideMsg(this, lblMsg, GetString(Resource.String.SED) + "s " + lblValMinSED.Text + " " + ticket + " " + GetString(Resource.String.Toolarge), Sound.Type.Error, true);
                                sound.PlayCustomSound(Sound.Type.Error);
                                lblValMinSED.Text = "";
                                lblValMaxSED.Text = "";
                                minSed = 0;
                                maxSed = 0;
                            }
                            else if (log.StatusID != 4)
                            {
                                lblValMaxSED.Text = ticket;
                                ScaleLog(minSed, maxSed, log);
                            }                            
                        }
                        else
                        {
                            CustomToast.ShowHideMsg(this, lblMsg, _brCode + " " + GetString(Resource.String.invaliddocketlog), Sound.Type.Error, true);
                            sound.PlayCustomSound(Sound.Type.Error);
                        }

                    }
                }
                else
                {
                    // Reached when both readings are already set and another short entry arrives;
                    // all entry state is cleared and an invalid-ticket message is shown.
                    sound.PlayCustomSound(Sound.Type.Error);
                    CustomToast.ShowHideMsg(this, lblMsg, "#" + txtScanTicket.Text.Trim() + " " + GetString(Resource.String.ticketnotvalid), Sound.Type.Error, true);
                    lblValMaxSED.Text = "";
                    lblValMinSED.Text = "";
                    minSed = 0;
                    maxSed = 0;
                }
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.None);

                // The box is cleared and the re-entry flag released at the end of every Enter,
                // whichever branch ran.
                txtScanTicket.Text = "";
                ticketscanned = false;
            }
            // Leaving Handled false lets the key event continue to the text box's default
            // handling.
            e.Handled = false;
        }

        /// <summary>
        /// Records a reading pair on the given log and queues it for sending. The pair is ordered
        /// smaller first: sed1 30 and sed2 24 give ED1 24 and ED2 30. All three labels must hold
        /// text, so nothing happens unless a barcode and both readings were accepted.
        /// </summary>
        private void ScaleLog(int sed1, int sed2, LogsForMobileWorker log)
        {
            try
            {

                if (!string.IsNullOrWhiteSpace(lblscanval.Text) && !string.IsNullOrWhiteSpace(lblValMinSED.Text) && !string.IsNullOrWhiteSpace(lblValMaxSED.Text))
                {
                    string barcode = lblscanval.Text;
                    float ED1 = sed1;
                    float ED2 = sed2;
                    if (sed1 > sed2)
                    {
                        ED2 = sed1;
                        ED1 = sed2;
                    }
                    // The switch turned on gives condition "Y"; turned off gives an empty string.
                    string condition = _switch.Checked ? "Y" : "";

                    if (log != null)
                    {
                        // In docket mode with _UOMID 1, scaling is refused while no log has status
                        // 1, and both readings are cleared so entry starts over.
                        if (!scaleinrow && !_LogTable.Any(l => l.StatusID == 1) && _UOMID ==1)
                        {
                            CustomToast.ShowHideMsg(this, lblMsg, GetString(Resource.String.stacknotready) + ". " + GetString(Resource.String.pleasefixthestack), Sound.Type.Error, true);
                            sound.PlayCustomSound(Sound.Type.Error);
                            minSed = 0;
                            maxSed = 0;
                            return;
                        }
                        // Single-barcode logs and end-1 scans write ED1 and ED2, but only when the
                        // values changed or the last send did not return 0. A rescan with equal
                        // readings therefore keeps its user and condition, although the steps
                        // below still queue it again. End-2 scans of UOMID 2 or 4 write ED3 and
                        // ED4.
                        if (log.UOMID==1 || log.BarcodeEnd1 == barcode)
                        {
                            if (log.ED1 != ED1 || log.ED2 != ED2 || log.WSReturnCode != 0)
                            {
                                log.ED1 = ED1;
                                log.ED2 = ED2;
                                log.ScaleUser = MainActivity.CurrentUser.UserName;
                                log.Condition = condition;
                            }
                        }
                        else if((log.UOMID==2 || log.UOMID == 4) && log.BarcodeEnd2 == barcode)
                        {
                            log.ED3 = ED1;
                            log.ED4 = ED2;
                            log.ScaleUser = MainActivity.CurrentUser.UserName;
                        }

                            minSed = 0;
                        maxSed = 0;
                        // The grade of 0, 1 or 2 selects the success, mark or flag sound and
                        // message, and the message shows the ordered pair.
                        int outOfSpec = IdentifyOutOfSpec(log);
                        switch (outOfSpec)
                        {
                            case 0:
                                sound.PlayCustomSound(Sound.Type.Success);
                                CustomToast.ShowHideMsg(this, lblMsg, barcode + " " + GetString(Resource.String.ScaledOK) + ":\r\n" + string.Format("{0}({1}) {2}({3})", GetString(Resource.String.smallEnd), ED1, GetString(Resource.String.bigEnd), ED2), Sound.Type.Success, true);
                                break;
                            case 1:
                                sound.PlayCustomSound(Sound.Type.Mark);
                                CustomToast.ShowHideMsg(this, lblMsg, barcode + " " + GetString(Resource.String.ScaledOK) + ":\r\n" + string.Format("{0}({1}) {2}({3})\r\n", GetString(Resource.String.smallEnd), ED1, GetString(Resource.String.bigEnd), ED2) + GetString(Resource.String.Marked), Sound.Type.Mark, true);
                                break;
                            case 2:
                                sound.PlayCustomSound(Sound.Type.Flag);
                                CustomToast.ShowHideMsg(this, lblMsg, barcode + " " + GetString(Resource.String.ScaledOK) + ":\r\n" + string.Format("{0}({1}) {2}({3})\r\n", GetString(Resource.String.smallEnd), ED1, GetString(Resource.String.bigEnd), ED2) + GetString(Resource.String.Flagged), Sound.Type.Flag, true);
                                break;
                        }

                        // Sets the docket status for this log: 5 when every active log still has
                        // status 1, 6 when exactly one does, and otherwise 5 on both
                        // NewDocketStatusID and DocketStatusID. It is counted before this log
                        // leaves status 1, so three active logs all at status 1 give 5.
                        List<LogsForMobileWorker> OtherLogs = _LogTable.Where(l => l.Active).ToList();

                        if (OtherLogs.Where(l => l.StatusID == 1).Count() == OtherLogs.Count)
                        {
                            log.NewDocketStatusID = 5;
                        }
                        else if (OtherLogs.Where(l => l.StatusID == 1).Count() == 1)
                        {
                            log.NewDocketStatusID = 6;
                        }
                        else
                        {
                            log.NewDocketStatusID = log.DocketStatusID = 5;
                        }
                        // These assignments make the log match the pending filter in
                        // sendscalelogtodb: status 2, no volume, a nonzero return code and a fresh
                        // try count.
                        if (log.StatusID == 1)
                            log.StatusID = 2;
                        log.Volume = null;

                        log.WSReturnCode = 100;
                        log.SaveTryCount = 0;

                        // Sends at once when two or more logs are pending, or when at most one
                        // reading remained at the last count; otherwise the timer sends them
                        // later.
                        if (_LogTable.Where(l => l.SaveTryCount < 4 && l.WSReturnCode != 0 && !string.IsNullOrWhiteSpace(l.ScaleUser) && (l.WSReturnCode != 102005 || _UOMID == 2 || _UOMID == 4) && l.ED1 != null && l.ED2 != null && l.Volume == null && l.Active && l.StatusID == 2).Count() >= 2 || togo <= 1)
                        {
                            // scalingnow keeps a scan and the timer from running two sends at
                            // once.
                            if (!scalingnow)
                            {
                                scalingnow = true;
                                sendscalelogtodb();
                            }
                        }
                        action();
                    }
                }
            }
            catch (Exception ex)
            {
                CustomToast.ShowHideMsg(this, lblMsg, ex.Message, Sound.Type.Error, true);
                // Clearing the user name removes the log from the pending filter, so a failed
                // reading is not sent.
                log.ScaleUser = null;
                WebService.SendErrorEmail("ScaleLogs", ex.Message);
            }
            // The ticket box is cleared and refocused whatever happened, ready for the next
            // barcode.
            txtScanTicket.Text = "";
            txtScanTicket.RequestFocus();
        }
        /// <summary>
        /// Refreshes the counters from _LogTable. In docket mode with two-end units, each active
        /// log below status 3 counts twice and each end with both readings above 0 counts once: 5
        /// logs give 10, and 3 complete end-1 pairs plus 2 end-2 pairs give 5 scaled and 5 to go.
        /// With single barcodes, the scaled count is the number of active logs at status 2.
        /// </summary>
        private void action()
        {
            try
            {
                if (!scaleinrow)
                {
                    int logscount = _LogTable.Where(l => l.Active && l.StatusID < 3).Count();
                    int scaleddocketcount = 0;
                    if (_LogTable.Any(log => log.UOMID == 2 || log.UOMID == 4))
                    {
                        scaleddocketcount = _LogTable.Where(l => l.Active && l.ED1 != null && l.ED1 > 0 && l.ED2 != null && l.ED2 > 0).Count() + _LogTable.Where(l => l.Active && l.ED3 != null && l.ED3 > 0 && l.ED4 != null && l.ED4 > 0).Count();
                        logscount = logscount * 2;
                    }
                    else
                    {
                        scaleddocketcount = _LogTable.Where(l => l.StatusID == 2 && l.Active).Count();
                    }
                    TotalLogCount.Text = logscount.ToString();
                    ScaledCount.Text = scaleddocketcount.ToString();
                    togo = logscount - scaleddocketcount;
                    ToGoCount.Text = togo.ToString();
                    // Nonzero counts are the ones whose click opens a list, and they are drawn
                    // blue and underlined; zero returns to black with no underline.
                    if (togo > 0)
                    {
                        infotogo.SetTextColor(Color.Rgb(13, 71, 161));
                        ToGoCount.SetTextColor(Color.Rgb(13, 71, 161));
                        infotogo.PaintFlags = PaintFlags.UnderlineText;
                    }
                    else
                    {
                        infotogo.SetTextColor(Color.Rgb(0, 0, 0));
                        ToGoCount.SetTextColor(Color.Rgb(0, 0, 0));
                        infotogo.PaintFlags = PaintFlags.LinearText;
                    }
                    if (scaleddocketcount > 0)
                    {
                        ScaledCount.SetTextColor(Color.Rgb(13, 71, 161));
                        infoscaled.SetTextColor(Color.Rgb(13, 71, 161));
                        infoscaled.PaintFlags = PaintFlags.UnderlineText;
                    }
                    else
                    {
                        ScaledCount.SetTextColor(Color.Rgb(0, 0, 0));
                        infoscaled.SetTextColor(Color.Rgb(0, 0, 0));
                        infoscaled.PaintFlags = PaintFlags.LinearText;
                    }
                }
                else
                {
                    // Row mode shows only how many active logs have a volume; togo is not updated
                    // here.
                    ScaledCount.Text = _LogTable.Where(l => l.Volume != null && l.Active).Count().ToString();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sets stopping first so a running tick skips reconnecting, then drops the timer and the
        /// sound. A final send runs when readings remain or in row mode, and the hub is given two
        /// seconds to stop.
        /// </summary>
        protected override void OnStop()
        {
            stopping = true;
            try
            {
                 
                logScalerTimer?.Dispose();
                logScalerTimer = null;
                sound = null;
                if (togo > 0 || scaleinrow)
                {
                    scalingnow = true;
                    sendscalelogtodb();
                }

                if (hubConnection != null)
                {
                    TimeSpan sec = new TimeSpan(0, 0, 2);
                    hubConnection.Stop(sec);
                }
                
            }
            catch (Exception) { }
            base.OnStop();
        }

        /// <summary>
        /// Fetches logs from the web service by barcode, date and docket, any of which may be null,
        /// and merges them into _LogTable under its lock. The date is sent in "yyyy-MM-dd HH:mm:ss"
        /// form; the local fdate holds only that string, while the field receives the first row's
        /// FetchedDate.
        /// </summary>
        private async Task GetLogsIntheDocket(string brcode, DateTime? fetchdate, int? _DocketID)
        {
            CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
            string fdate = null;
            if (fetchdate.HasValue)
                fdate = fetchdate.Value.ToString("yyyy-MM-dd HH:mm:ss");
            List<LogsForMobileWorker> LogTable = await WebService.GetLogsForMobileWorker(brcode, fdate, _DocketID);
            if (_LogTable == null)
                _LogTable = new List<LogsForMobileWorker>();

            if (LogTable != null && LogTable.Count > 0)
                lock (_LogTable)
                {
                    this.fdate = LogTable.FirstOrDefault().FetchedDate;
                    // Rows merge only in row mode or when the first row belongs to this docket;
                    // otherwise only the fdate field changes.
                    if (scaleinrow || LogTable.FirstOrDefault().DeliveryDocketID == _docket.ID)
                    {
                        // Existing entries with the same ID, or the same barcode ignoring case,
                        // are removed before the new rows are added, so each log appears once.
                        foreach (LogsForMobileWorker item in LogTable)
                            _LogTable.RemoveAll(l => l.ID == item.ID || l.Barcode.ToUpper().Equals(item.Barcode.ToUpper()));
                        _LogTable.AddRange(LogTable);

                        // Blank but non-null end barcodes get the log barcode plus "-1" or "-2",
                        // so "AB12" gives "AB12-1"; null ones stay null. These are the same
                        // objects just added, so _LogTable sees the change.
                        foreach (LogsForMobileWorker log in LogTable)
                        {
                            if (log.BarcodeEnd1 != null && string.IsNullOrWhiteSpace(log.BarcodeEnd1))
                                log.BarcodeEnd1 = log.Barcode + "-1";
                            if (log.BarcodeEnd2 != null && string.IsNullOrWhiteSpace(log.BarcodeEnd2))
                                log.BarcodeEnd2 = log.Barcode + "-2";
                        }

                        // AllBarcodes is filled only once, from the first fetch that merges rows.
                        // For two-end units it gets every End1 barcode followed by every End2
                        // barcode.
                        if (AllBarcodes.Count <= 0 && LogTable.FirstOrDefault() != null)
                        {
                            if (LogTable.FirstOrDefault().UOMID == 4 || LogTable.FirstOrDefault().UOMID == 2) 
                            {
                                AllBarcodes.AddRange(LogTable.Select(l => l.BarcodeEnd1));
                                AllBarcodes.AddRange(LogTable.Select(l => l.BarcodeEnd2));
                            }
                            else
                                AllBarcodes.AddRange(LogTable.Select(l => l.Barcode));
                        }
                    }
                }
        }

        /// <summary>
        /// Checks a scanned barcode and, when it is accepted, puts it in lblscanval so the next two
        /// readings apply to it. A barcode not held locally is fetched from the server first. Known
        /// logs are refused when inactive or at status 4. A log already at status 2 shows its
        /// earlier readings and any flag or mark, and is still selected for rescaling unless some
        /// log holds return code 102005 while _UOMID is 1.
        /// </summary>
        private async void ValidateTicket(string _brCode)
        {
            try
            {
                lblValMinSED.Text = "";
                lblValMaxSED.Text = "";
                LogsForMobileWorker log = _LogTable.Where(l => l.Barcode == _brCode || l.BarcodeEnd1 == _brCode || l.BarcodeEnd2 == _brCode).FirstOrDefault();
                if (log == null)
                {
                    await GetLogsIntheDocket(_brCode, null, null);

                    log = _LogTable.Where(l => l.Barcode == _brCode || l.BarcodeEnd1 == _brCode || l.BarcodeEnd2 == _brCode).FirstOrDefault();
                    if (log != null && log.ID > 0)
                    {

                        // In row mode the first fetched log with a row sets _RowId; a log with no
                        // row is refused.
                        if (scaleinrow)
                        {
                            if (log.RowID != null && log.RowID > 0)
                            {
                                if (_RowId < 1)
                                { _RowId = log.RowID.Value; }
                            }
                            else
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                CustomToast.ShowHideMsg(this, lblMsg, "#" + DocketOrRowNumber + "-" + _brCode + " " + GetString(Resource.String.ticketnotvalid) + "\r\n" + GetString(Resource.String.noscaleorderno), Sound.Type.Error, true);
                                txtScanTicket.Text = "";
                            }
                        }
                        else
                        {
                            // In docket mode a newly fetched log first shows a warning. A log from
                            // another docket replaces that message with a wrong-docket one;
                            // otherwise the barcode is selected.
                            sound.PlayCustomSound(Sound.Type.Warning);
                            CustomToast.ShowHideMsg(this, lblMsg, "# " + _docket.DocketNumber + "-" + GetString(Resource.String.hasnot) + " " + txtScanTicket.Text + "\r\n" + GetString(Resource.String.complete), Sound.Type.Warning, true);
                            if (log.DeliveryDocketID != _docket.ID)
                            {
                                CustomToast.ShowHideMsg(this, lblMsg, _brCode + "-" + GetString(Resource.String.doesnotbelongtodocket) + ":\r\n" + GetString(Resource.String.expectedin) + " " + DocketOrRowNumber, Sound.Type.Warning, true);
                                txtScanTicket.Text = "";
                            }
                            else
                            {
                                lblscanval.Text = _brCode;
                            }
                        }
                    }
                    else
                    {
                        CustomToast.ShowHideMsg(this, lblMsg, "#" + DocketOrRowNumber + "-" + _brCode + " " + GetString(Resource.String.ticketnotvalid) + "\r\n" + GetString(Resource.String.noscaleorderno), Sound.Type.Error, true);
                        sound.PlayCustomSound(Sound.Type.Error);
                        txtScanTicket.Text = "";
                    }
                }
                else
                {
                    if (!log.Active)
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        CustomToast.ShowHideMsg(this, lblMsg, "#" + DocketOrRowNumber + "-" + GetString(Resource.String.doesnotbelongtodocket) + " " + _brCode + "\r\n" + GetString(Resource.String.remaining), Sound.Type.Error, true);
                        txtScanTicket.Text = "";
                    }
                    else if (log.StatusID == 2 && !((_UOMID == 2 || _UOMID == 4) && (log.ED3 == null || log.ED3 <= 0 || log.ED4 == null || log.ED4 <= 0)))
                    {
                        if (_LogTable.Any(l => l.WSReturnCode == 102005) && _UOMID ==1)
                        {
                            CustomToast.ShowHideMsg(this, lblMsg, GetString(Resource.String.stacknotready) + ". " + GetString(Resource.String.pleasefixthestack), Sound.Type.Error, true);
                            sound.PlayCustomSound(Sound.Type.Error);
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Warning);
                            switch (log.FlaggedORMarked)
                            {
                                case "Flag":
                                CustomToast.ShowHideMsg(this, lblMsg, "#" + _brCode + "-" + GetString(Resource.String.hasbeenscaled) + ":\r\n" + log.ScaleUser + " " + string.Format("{0}({1}) {2}", GetString(Resource.String.smallEnd), log.ED1, GetString(Resource.String.bigEnd)) + string.Format("({0})\r\n{1}", log.ED2, GetString(Resource.String.Flagged)), Sound.Type.Warning, true);
                                break;
                                case "Mark":
                                    CustomToast.ShowHideMsg(this, lblMsg, string.Format("#{0}-{1}:\r\n{2} {3}({4}) ", _brCode, GetString(Resource.String.hasbeenscaled), log.ScaleUser, GetString(Resource.String.smallEnd), log.ED1) + string.Format("{0}({1})\r\n{2}", GetString(Resource.String.bigEnd), log.ED2, GetString(Resource.String.Marked)), Sound.Type.Warning, true);
                                    break;
                                default:
                                    CustomToast.ShowHideMsg(this, lblMsg, "#" + _brCode + "-" + GetString(Resource.String.hasbeenscaled) + ":\r\n" + log.ScaleUser + " " + GetString(Resource.String.smallEnd) + " " + string.Format("({0}) {1}({2})", log.ED1, GetString(Resource.String.bigEnd), log.ED2), Sound.Type.Warning, true);
                                    break;
                            }
                            lblscanval.Text = _brCode;
                        }
                    }
                    else if (log.StatusID == 4)
                    {
                        CustomToast.ShowHideMsg(this, lblMsg, "#" + DocketOrRowNumber + "-" + GetString(Resource.String.isstacked) + " " + _brCode, Sound.Type.Error, true);
                        sound.PlayCustomSound(Sound.Type.Error);
                        txtScanTicket.Text = "";
                    }
                    else
                        lblscanval.Text = _brCode;
                }
            }
            catch (Exception) { }

            // Released here too, because the key handler may already have reset it while this
            // method was awaiting.
            ticketscanned = false;
        }
        /// <summary>
        /// Turns a typed reading into an int, or 0 when it is invalid. The text must parse, be
        /// under 4 characters and lie from 5 to 200; with _UOMID 1, values of 15 or more must also
        /// be even. So "16" gives 16, "13" gives 13, and "17" and "4" give 0. A 0 result also shows
        /// an error message and plays the error sound.
        /// </summary>
        private int ValidateSEDs(string InputValue, bool FirstSED)
        {
            int output = 0;

            try
            {
                if (int.TryParse(InputValue, out output) && InputValue.Trim().Length < 4)
                {
                    if (output > 4 && output <= 200)
                    {
                        if (_UOMID == 1 && output >= 15 && output % 2 != 0)
                            output = 0;
                    }
                    else
                        output = 0;
                }
                if (output == 0)
                {
                    CustomToast.ShowHideMsg(this, lblMsg, "#" + txtScanTicket.Text + "-" + GetString(Resource.String.actualticketno) + " " + InputValue + " " + GetString(Resource.String.isinvalid) + " " + GetString(Resource.String.SED), Sound.Type.Error, true);
                    sound.PlayCustomSound(Sound.Type.Error);
                }
            }
            catch (Exception) { }
            return output;
        }

        /// <summary>
        /// Grades a log from the average of its ED1 and ED2, but only for _UOMID 1; other units
        /// stay at 0. The minimum checks come first, and the maximum is checked only when they
        /// pass. With MinTolSED 18, MinSED 20, MaxSED 30 and MaxTolSED 32, an average of 17 flags,
        /// 19 marks, 25 is fine, 31 marks and 33 flags. Without tolerance values, going past MinSED
        /// or MaxSED flags directly. The grade is also stored in FlaggedORMarked as "Flag", "Mark"
        /// or "".
        /// </summary>
        private int IdentifyOutOfSpec(LogsForMobileWorker log)
        {
            int output = 0;// 2 flag 1 Mark 0 ok
            try
            {
                log.FlaggedORMarked = "";
                if (log.ED1 != null)
                    if (log.ED2 != null)
                        if (_UOMID == 1)
                        {
                            int avgSED = GetAverageSED(log.ED1.Value, log.ED2.Value);

                            //Flag condition
                            if (log.MinTolSED != null)
                            {
                                if (avgSED < log.MinTolSED)
                                {
                                    log.FlaggedORMarked = "Flag";
                                    output = 2;
                                }
                                else if (log.MinSED.Value > avgSED && avgSED >= log.MinTolSED)
                                {
                                    log.FlaggedORMarked = "Mark";
                                    output = 1;
                                }
                            }
                            else if (log.MinSED != null)
                            {
                                if (avgSED < log.MinSED)
                                {
                                    log.FlaggedORMarked = "Flag";
                                    output = 2;
                                }
                            }
                            if (output == 0)
                            {
                                if (log.MaxTolSED != null)
                                {
                                    if (avgSED > log.MaxTolSED)
                                    {
                                        log.FlaggedORMarked = "Flag";
                                        output = 2;
                                    }
                                    else if ((log.MaxSED.Value < avgSED && avgSED <= log.MaxTolSED))
                                    {
                                        log.FlaggedORMarked = "Mark";
                                        output = 1;
                                    }
                                }
                                else if (log.MaxSED != null)
                                {
                                    if (avgSED > log.MaxSED)
                                    {
                                        log.FlaggedORMarked = "Flag";
                                        output = 2;
                                    }
                                }
                            }
                    }
            }
            catch (Exception) { }
            return output;
        }

        /// <summary>
        /// Orders the pair first. Below 14 it uses the smaller value alone; from 14 to 38 it adds 2
        /// for each full 6 between the values; from 40 up it adds 2 for each full 8. So 10 and 16
        /// give 10; 20 and 32 give 20 + 2×2 = 24; 20 and 31 give 22; and 44 and 60 give 48. The
        /// result is converted to int at the end.
        /// </summary>
        private int GetAverageSED(float min, float max)
        {
            double averageSED = 0;
            if (min > max)
            {
                float t = min;
                min = max;
                max = t;
            }
            if (min < 14)
                averageSED = min;
            else if (min >= 14 && min <= 38)
                averageSED = min + (2 * Math.Floor((max - min) / 6));
            else if (min >= 40)
                averageSED = min + (2 * Math.Floor((max - min) / 8));
            return Convert.ToInt32(averageSED);
        }

        /// <summary>
        /// Timer callback on a pool thread. With a network present, it creates the hub connection
        /// once, registers the push and state handlers, restarts the connection when it is
        /// disconnected and subscribes to the group. It then starts a send unless one is already
        /// running. Connection errors are swallowed, so the send step still runs on each tick.
        /// </summary>
        private async void logScaler(object state)
        {
            try
            {
                if (MainActivity.NetworkAvailable(this))
                {
                    try
                    {
                        if(!stopping)
                        {
                            if (hubConnection == null)
                            {
                                hubConnection = new HubConnection(MainActivity.SignalRConnectionString);
                                LMSHubProxy = hubConnection.CreateHubProxy("LMSWSHub");
                                LMSHubProxy.On<string>("scalelogUpdate", ScalelogUpdate);
                                hubConnection.StateChanged += HubConnection_StateChanged;
                            }
                            
                            if (hubConnection.State == ConnectionState.Disconnected)
                            {
                                await hubConnection.Start();
                                await LMSHubProxy.Invoke("SubscribeHub", new object[] { groupName });
                            }
                        }
                        
                    }
                    catch (Exception)
                    {
                    }
                    if (!scalingnow)
                    {
                        scalingnow = true;
                        sendscalelogtodb();
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Exported so the layout can bind its click by name. Finishing the screen leads to OnStop
        /// and its final send.
        /// </summary>
        [Java.Interop.Export("btnfinishClicked")]
        public void btnfinishClicked(View v)
        {
            Finish();
        }
        /// <summary>
        /// Clicking the view flips the switch, and ScaleLog reads its state as the condition.
        /// </summary>
        [Java.Interop.Export("switchedonoff")]
        public void switchedonoff(View v)
        {
            _switch.Checked = !_switch.Checked;
        }
        /// <summary>
        /// Opens the submenu, passing the docket serialized as the "data" extra.
        /// </summary>
        [Java.Interop.Export("btnmnu")]
        public void btnmnu(View v)
        {
            string docket = JsonConvert.SerializeObject(_docket);
            Intent i = new Intent(this, typeof(Scale_SubmenuActivity));
            i.PutExtra("data", docket);
            StartActivity(i);
            OverridePendingTransition(Resource.Animation.activityrighttoleft, Resource.Animation.activitylefttoright);
        }

        /// <summary>
        /// Sends every pending reading in one call and applies the returned codes by position, so
        /// result i belongs to log i of the list sent. A log stays pending while its code is
        /// nonzero and it has had fewer than 4 tries. With _UOMID 1, logs with code 102005 are not
        /// resent, and receiving that code raises the stack-not-ready message on the UI thread. The
        /// flag count covers every log marked "Flag". scalingnow is cleared at the end, even after
        /// an exception.
        /// </summary>
        private async void sendscalelogtodb()
        {
            try
            {
                List<LogsForMobileWorker> lst = _LogTable.Where
                  (l => l.SaveTryCount < 4 && l.WSReturnCode != 0 && !string.IsNullOrWhiteSpace(l.ScaleUser) && (l.WSReturnCode != 102005 || _UOMID == 2 || _UOMID == 4) && l.ED1 != null && l.ED2 != null && l.Volume == null && l.Active && l.StatusID == 2).ToList();
                if (lst.Count > 0)
                {
                    int flags = _LogTable.Where(l => l.FlaggedORMarked == "Flag").Count();
                    List<int> scaleresults = await WebService.ScaleLogs(lst, flags, scaleinrow);
                    if (scaleresults != null)
                        for (int i = 0; i < scaleresults.Count; i++)
                        {
                            LogsForMobileWorker log = lst[i];
                            log.WSReturnCode = scaleresults[i];
                            log.SaveTryCount++;
                            if (_UOMID == 1 && log.WSReturnCode==102005)
                            {
                                RunOnUiThread(() =>
                                {
                                    CustomToast.ShowHideMsg(this, lblMsg, GetString(Resource.String.stacknotready) + ". " + GetString(Resource.String.pleasefixthestack), Sound.Type.Error, true);
                                    // sound can be null after OnStop, so the call uses the
                                    // null-conditional form.
                                    sound?.PlayCustomSound(Sound.Type.Error);
                                });
                            }
                        }
                }
            }
            catch { }
            scalingnow = false;
        }
    }
}
