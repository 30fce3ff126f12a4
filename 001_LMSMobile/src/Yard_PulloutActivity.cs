/*
 * Runs a pullout screen that moves scanned logs into a task's target yard row. OnCreate reads the
 * task and row ids from the launching intent's JSON, and OnResume loads the task from the web
 * service, builds the list manager and fills the header labels. Each Enter in the scan box checks
 * a barcode against the cached log list and then the server, and logs that match the task's log
 * spec go onto a shared queue. A timer sends that queue to the server every seven seconds and
 * shows the returned count and volume, and OnStop sends it once more before disposing the list
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_PulloutActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;

        /// <summary>
        /// Set from the intent in OnCreate and used to load the task on every OnResume.
        /// </summary>
        int _TaskId;
        /// <summary>
        /// Starts as an empty instance so the field is not null before OnResume replaces it with
        /// the server's copy, which can itself be null.
        /// </summary>
        GetPOTaskInfo task = new GetPOTaskInfo();

        PullOutBTListManager DLM;

        /// <summary>
        /// Logs waiting to be moved. Scans add to it on the UI thread and the timer callback drains
        /// it on a thread-pool thread, so every add and every drain holds its lock.
        /// </summary>
        List<LogsForPulloutBTWorker> logstomove = new List<LogsForPulloutBTWorker>();

        int Count;
        float Volume;

        /// <summary>
        /// Set while a scan is being checked, so further Enter presses are ignored until
        /// ValidateTicket reaches its end.
        /// </summary>
        bool _Scanned;

        ProgressBar pgbar;

        /// <summary>
        /// Taken from the intent's newrowid key.
        /// </summary>
        int targetRowId;
        /// <summary>
        /// Taken from currentrowid; it stays 0 when that key is missing or null.
        /// </summary>
        int RowId;
        EditText txtScan;

        TextView lblPulloutNumber;
        TextView lblYardRow;
        TextView lblTargetVolume;
        TextView lblRow;
        TextView lblJAS;
        TextView lblcount;

        Sound sound;

        CustomToast CustomToast;
        /// <summary>
        /// Drives ScanAndNNCountWorker; OnStop disposes it and OnResume creates it again.
        /// </summary>
        System.Threading.Timer ScanAndNNCountTimer;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_yard_pullout);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            CommonHeader commonHeader = new CommonHeader(this, GetString(Resource.String.pullout), drawerLayout, false, false);

            string data = Intent.GetStringExtra("data");  //gets additional data from calling activity
            JObject o = JsonConvert.DeserializeObject<JObject>(data);
            // Keys are lowercased first, so TaskId and taskid both match; unknown keys are
            // ignored.
            foreach (KeyValuePair<String, JToken> param in o)
            {
                switch (param.Key.ToLower())
                {
                    case "taskid":
                        _TaskId = (int)param.Value;
                        break;
                    case "newrowid":
                        targetRowId = (int)param.Value;
                        break;
                    case "currentrowid":
                        // A JSON null would throw on the int cast, so it leaves RowId at 0.
                        if (param.Value.Type == JTokenType.Null)
                            break;
                        RowId = (int)param.Value;
                        break;
                }
            }

            pgbar = FindViewById<ProgressBar>(Resource.Id.progressbar);
            lblPulloutNumber = FindViewById<TextView>(Resource.Id.txtPulloutNumber);
            lblYardRow = FindViewById<TextView>(Resource.Id.txtYardRow);
            lblTargetVolume = FindViewById<TextView>(Resource.Id.txtTargetVolume);
            lblRow = FindViewById<TextView>(Resource.Id.txtRow);
            lblJAS = FindViewById<TextView>(Resource.Id.txtJAS);
            lblcount = FindViewById<TextView>(Resource.Id.txtCount);
            txtScan = FindViewById<EditText>(Resource.Id.txtScan);
            txtScan.KeyPress += TxtScan_KeyPress;
            sound = new Sound();
            CustomToast = new CustomToast();

            this.Window.SetSoftInputMode(SoftInput.AdjustPan | SoftInput.StateHidden);
        }

        protected override async void OnResume()
        {
            base.OnResume();
            pgbar.Visibility = ViewStates.Visible;
            // Runs on every resume, so the task, labels and counts are reloaded after returning
            // from another screen.
            task = await WebService.GetPOTaskInfo(_TaskId);

            if (task != null && task.TaskNumber > 0)
            {
                // A new list manager is built on each resume; OnStop disposes the one that was
                // current when it ran.
                DLM = new PullOutBTListManager(RowId, targetRowId, task.TargetLogSpecID) { taskID = _TaskId, TaskTypeId = 2 };
                lblPulloutNumber.Text = string.Format("{0} {1} {2}:", GetString(Resource.String.pullout), task.TaskNumber, GetString(Resource.String.pullout_yard_row));
                // Text after the last dash is cut off, so "A-12-3" shows as "A-12"; a dash only at
                // index 0 keeps the whole name.
                int lastindexrowname = task.RowName.LastIndexOf("-");
                lblYardRow.Text = task.YardName + " " + (lastindexrowname > 0 ? task.RowName.Substring(0, task.RowName.LastIndexOf("-")) : task.RowName);
                Count = task.ScannedCount.GetValueOrDefault();
                // Rounded to three places, so 1.23456 shows as 1.235; a missing volume shows 0.
                Volume = Convert.ToSingle(task.VolumeScanned.HasValue ? Math.Round(task.VolumeScanned.Value, 3) : 0);
                lblTargetVolume.Text = !task.TargetVolume.HasValue ? GetString(Resource.String.pullout_target_volume) + ": " + GetString(Resource.String.new_task_LogSpecNotFound) : $"{GetString(Resource.String.pullout_target_volume)}: {task.TargetVolume} JAS";
                lblJAS.Text = Volume.ToString();
                lblcount.Text = Count.ToString();
                int lastindextargetrow = task.TargetRow.LastIndexOf("-");
                lblRow.Text = GetString(Resource.String.yardPulloutactivity_pulloutTo) + ": " + (lastindextargetrow > 0 ? task.TargetRow.Substring(0, task.TargetRow.LastIndexOf("-")) : task.TargetRow);
                // The first tick comes one second after creation, then every seven seconds; the
                // null check keeps a second timer from starting while one still exists.
                if (ScanAndNNCountTimer == null)
                    ScanAndNNCountTimer = new System.Threading.Timer(new System.Threading.TimerCallback(ScanAndNNCountWorker), null, 1000, 7000);

                // The queue is kept, so logs scanned before a pause are still moved.
                logstomove ??= new List<LogsForPulloutBTWorker>();
            }

            pgbar.Visibility = ViewStates.Gone;
        }

        private void TxtScan_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Left unhandled so ordinary keys still reach the text box.
            e.Handled = false;
            if (!string.IsNullOrWhiteSpace(txtScan.Text) && e.KeyCode == Keycode.Enter && !_Scanned)
            {
                _Scanned = true;
                // Spaces are removed and letters uppercased, so " ab 12 " becomes "AB12".
                string barcode = txtScan.Text.Replace(" ", "").ToUpper();
                txtScan.Text = barcode;
                // Not awaited: the box is cleared at once while a server lookup may still be
                // running, and _Scanned keeps new scans out meanwhile.
                ValidateTicket(barcode, true);
                txtScan.Text = "";
                InputMethodManager imm = (InputMethodManager)GetSystemService(Activity.InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }
        }
        
        /// <summary>
        /// Checks a scanned barcode against the cached log list first and then against the server.
        /// A log is queued only when its LogSpecificationID equals the task's TargetLogSpecID. Any
        /// exception is shown as an error notice, and _Scanned is still reset.
        /// </summary>
        private async void ValidateTicket(String barcode, bool appendedbarcodes)
        {
            try
            {
                // A log matches on its main barcode or either end barcode.
                LogsForPulloutBTWorker lg = DLM.LogList.Where(l => l.Barcode == barcode || l.BarcodeEnd1 == barcode || l.BarcodeEnd2 == barcode).FirstOrDefault();
                if (lg != null)
                {
                    // Also catches a second scan of a cached log that is already queued, because
                    // queuing sets its RowID to the target row.
                    if (task.TargetRowID == lg.RowID)
                    {
                        CustomToast.DispatchNotification(this, $"{barcode} {GetString(Resource.String.pullout_notfound)} {GetString(Resource.String.pullout_exists_in_rowX)} {GetString(Resource.String.pullout_log_scanned).ToLower()}", Sound.Type.Warning);
                        sound.PlayCustomSound(Sound.Type.Warning);
                    }
                    else if (task.TargetLogSpecID == lg.LogSpecificationID)
                    {
                        // Setting the target row here is what makes a repeat scan of this log take
                        // the warning branch above.
                        lg.RowID = task.TargetRowID.Value;
                        sound.PlayCustomSound(Sound.Type.Success);
                        CustomToast.DispatchNotification(this, $"{GetString(Resource.String.pullout_log_scanned)}: {lg.Barcode}", Sound.Type.Success);
                        // The LogID check keeps one queue entry per log even if it is scanned
                        // twice before the next flush.
                        lock (logstomove)
                            if (!logstomove.Any(l => l.LogID == lg.LogID))
                                logstomove.Add(lg);
                    }
                    else
                    {
                        CustomToast.DispatchNotification(this, $"{barcode} {GetString(Resource.String.pullout_profile_notin_task)} {GetString(Resource.String.pullout_task_logspec)}", Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);
                    }
                }
                else
                {
                    if (appendedbarcodes)
                    {
                        // Only tried at the first level. When more than one barcode comes back,
                        // each is checked with appendedbarcodes false so it is not split again;
                        // this return skips the _Scanned reset below, which each inner check then
                        // does when it ends.
                        List<string> barcodes = MainActivity.Scannedbarcodes(barcode);
                        if (barcodes.Count > 1)
                        {
                            foreach (string b in barcodes)
                            {
                                ValidateTicket(b, false);
                            }
                            return;
                        }
                    }
                    pgbar.Visibility = ViewStates.Visible;
                    // Asks the server for a log not in the cached list; null means it was not
                    // found.
                    LogsForPulloutBTWorker log = await DLM.GetLog(barcode);
                    if (log != null)
                    {
                        if (task.TargetLogSpecID == log.LogSpecificationID)
                        {
                            // Value throws when the task has no target row, and the catch below
                            // shows that as an error.
                            log.RowID = task.TargetRowID.Value;
                            sound.PlayCustomSound(Sound.Type.Success);
                            CustomToast.DispatchNotification(this, $"{GetString(Resource.String.pullout_log_scanned)}: {log.Barcode}", Sound.Type.Success);
                            lock (logstomove)
                                if (!logstomove.Any(l => l.LogID == log.LogID))
                                    logstomove.Add(log);

                        }
                        else
                        {
                            CustomToast.DispatchNotification(this, $"{barcode} {GetString(Resource.String.pullout_profile_notin_task)} {GetString(Resource.String.pullout_task_logspec)}", Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);
                        }
                    }
                    else
                    {
                        CustomToast.DispatchNotification(this, $"{barcode} {GetString(Resource.String.pullout_notfound)} {GetString(Resource.String.pullout_not_instock)}", Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);
                    }
                    pgbar.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                // Shows the exception text without playing a sound.
                CustomToast.DispatchNotification(this, ex.Message, Sound.Type.Error);
                pgbar.Visibility = ViewStates.Gone;
            }
            _Scanned = false;
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. Every exception is swallowed, so none escapes
        /// this async void method.
        /// </summary>
        async void ScanAndNNCountWorker(object state)
        {
            try
            {
                // -1 stands for no result, so the labels change only when the server returns 0.
                int result = -1;
                int totalscanned = 0;
                float? ScannedVolume = 0.0f;
                JObject o = await movelogsandgetcounts();
                if (o != null)
                {
                    foreach (KeyValuePair<string, JToken> param in o)
                    {
                        // Unlike the intent keys in OnCreate, these keys must match in case
                        // exactly.
                        switch (param.Key)
                        {
                            case "Result":
                                result = param.Value != null ? Convert.ToInt32(param.Value.ToString()) : -1;
                                break;
                            case "ScannedVolume":
                                ScannedVolume = param.Value != null ? Convert.ToSingle(param.Value.ToString()) : 0;
                                break;
                            case "ScannedCount":
                                totalscanned = param.Value != null ? Convert.ToInt32(param.Value.ToString()) : 0;
                                break;
                        }
                    }
                    if (result == 0)
                    {
                        // The labels belong to the UI thread, so the update is posted there.
                        RunOnUiThread(() =>
                        {
                            lblJAS.Text = ScannedVolume.ToString() ?? "";
                            lblcount.Text = totalscanned.ToString() ?? "";
                        });
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null without a server call when nothing is queued, and the timer then changes
        /// nothing.
        /// </summary>
        private async Task<JObject> movelogsandgetcounts()
        {

            // The logs copied into templogs are taken off the queue under its lock before the
            // move is awaited, so the timer and OnStop never send the same log twice, and a log
            // queued by a scan during the await goes out on the next tick.
            if (logstomove.Count > 0)
            {
                List<LogsForPulloutBTWorker> templogs;
                lock (logstomove)
                {
                    templogs = new List<LogsForPulloutBTWorker>(logstomove);
                    logstomove.Clear();
                }
                return await DLM.MoveLogsPulloutBackTally(templogs);
            }
            return null;
        }

        /// <summary>
        /// Queued logs are flushed before this screen's list manager is disposed. The timer is
        /// disposed and nulled first, so an OnResume during the flush creates a new one.
        /// </summary>
        protected override async void OnStop()
        {
            base.OnStop();
            if (ScanAndNNCountTimer != null)
            {
                ScanAndNNCountTimer.Dispose();
                ScanAndNNCountTimer = null;
            }
            if (DLM != null)
            {
                // Kept in a local so the dispose reaches this manager even if OnResume builds a
                // new one during the await.
                var stoppedDLM = DLM;
                await movelogsandgetcounts();
                stoppedDLM.Dispose();
            }
        }

        /// <summary>
        /// Exported under this name so the layout's click handler can find it; Finish leads to
        /// OnStop, which sends any queued logs.
        /// </summary>
        [Java.Interop.ExportAttribute("btnFinishClicked")]
        public void btnFinishClicked(View v)
        {
            Finish();
        }

        public override void OnBackPressed()
        {
            // Back closes an open drawer first and leaves the screen only when the drawer is shut.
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
