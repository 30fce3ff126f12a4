/*
 * Runs a pull-out back tally screen. OnCreate reads the target log specification, row name and
 * current row from the "data" JSON extra. Once the static TaskID and TargetRowID are set, OnResume
 * builds a PullOutBTListManager and a timer. Each scanned ticket is looked up through that
 * manager, and logs not already on the target row are queued and shown in a newest-first list. The
 * timer sends the queue to the server and refreshes the scanned and not-scanned counts from the
 * reply. OnStop stops the timer, sends any remaining moves, disposes the manager and emails a
 * summary; the Finish button posts the task's piece and NN counts.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSMobile.YardManagement.Task;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AView = Android.Views.View;
using TextView = Android.Widget.TextView;

namespace LMSMobile
{
    //Pull Out Back Tally
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Yard_BacktallyActivity : AppCompatActivity
    {
        /// <summary>
        /// Specification the scanned logs are expected to carry; a log with a different
        /// specification is still moved, but it is flagged.
        /// </summary>
        int _targetLogSpecId;
        /// <summary>
        /// Static and assigned outside this class; OnResume starts tracking only when both TaskID
        /// and TargetRowID are positive.
        /// </summary>
        public static int TaskID = 0;
        public static int TargetRowID = 0;
        int _currentRowID;
        public static string _targetRowName;
        /// <summary>
        /// Set when the timer starts and sent in the summary email in day/month/year form.
        /// </summary>
        public static DateTime BTstartTime;

        PullOutBTListManager DLM;

        /// <summary>
        /// Set while a ticket is being handled, so a second Enter press during a pending lookup is
        /// ignored; ValidateTicket clears it on every path.
        /// </summary>
        bool scanned;
        /// <summary>
        /// Newest barcode first and never more than five entries; it backs lstLogs.
        /// </summary>
        List<string> LastFiveList = new List<string>();
        /// <summary>
        /// Collects every accepted barcode, including any specification suffix, plus
        /// "&lt;barcode&gt; not found" entries; the email's list and counts are derived from it.
        /// </summary>
        List<string> movedLogs = new List<string>();
        string temppath = "";

        Timer ScanAndNNCountTimer;
        DrawerLayout drawerLayout;
        EditText txtScan;
        TextView txtLogcount;
        Sound sound;
        CustomToast CustomToast;
        ListView lstLogs;
        TextView lblScanned, lblNN;
        ProgressBar pgbar;

        /// <summary>
        /// Moves waiting to be sent. The UI thread adds to it and the timer thread drains it, so
        /// every access locks on the list itself.
        /// </summary>
        List<LogsForPulloutBTWorker> logstomove = new List<LogsForPulloutBTWorker>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.yard_backtally_activty);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

            var CommonHeader = new CommonHeader(this, GetString(Resource.String.pullout_backtally), drawerLayout);

            TextView txtname;

            txtname = FindViewById<TextView>(Resource.Id.txtname);
            txtScan = FindViewById<EditText>(Resource.Id.txtScan);
            txtLogcount = FindViewById<TextView>(Resource.Id.txtLogcount);
            txtScan.KeyPress += TxtScan_KeyPress;

            lstLogs = FindViewById<ListView>(Resource.Id.lstLogs);
            lblScanned = FindViewById<TextView>(Resource.Id.lblScanned);
            lblNN = FindViewById<TextView>(Resource.Id.lblNN);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);

            // The extra must hold a JSON object, and its keys are matched without regard to case.
            JObject jSonResult = JsonConvert.DeserializeObject<JObject>(Intent.GetStringExtra("data"));


            foreach (KeyValuePair<string, JToken> cols in jSonResult)
            {

                switch (cols.Key.ToLower())
                {
                    case "logspecificationid":
                        _targetLogSpecId = (int)cols.Value;
                        break;
                    case "newrowname":
                        txtname.Text = " " + cols.Value.ToString();
                        _targetRowName = cols.Value.ToString();
                        break;
                    case "currentrowid":
                        // A missing or JSON-null current row leaves _currentRowID at 0.
                        if (cols.Value == null || cols.Value.Type == JTokenType.Null)
                            break;
                        _currentRowID = (int)cols.Value;

                        break;

                    default:
                        break;
                }
            }
            sound = new Sound();
            CustomToast = new CustomToast();

            takeimageclicked = false;

            temppath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;
            this.Window.SetSoftInputMode(Android.Views.SoftInput.AdjustResize);
        }
        protected override void OnResume()
        {
            base.OnResume();
            takeimageclicked = false;
            // The null check keeps a resume from the photo screen from creating a second manager
            // and timer; OnStop nulls the timer, so the next resume after a stop builds new ones.
            if (TaskID > 0 && TargetRowID > 0 && ScanAndNNCountTimer == null)
            {
                DLM = new PullOutBTListManager(_currentRowID, TargetRowID, _targetLogSpecId)
                {
                    taskID = TaskID,
                    TaskTypeId = (int)TaskTypes.Pull_Out_Back_Tally
                };
                // The first tick comes after one second and later ticks every seven seconds, on a
                // thread-pool thread, which is why the worker updates labels through
                // RunOnUiThread.
                ScanAndNNCountTimer = new Timer(ScanAndNNCountWorker, null, 1000, 7000);
                BTstartTime = DateTime.Now;
                logstomove = new List<LogsForPulloutBTWorker>();
            }
        }

        protected override async void OnStop()
        {
            base.OnStop();
            if (DLM != null)
            {
                // The timer is disposed and nulled before the flush is awaited, so an OnResume
                // during the flush starts a new one. The pending moves are flushed before this
                // screen's DLM is disposed; disposing first would lose the moves scanned since the
                // last timer tick.
                var stoppedDLM = DLM;
                ScanAndNNCountTimer.Dispose();
                ScanAndNNCountTimer = null;
                await movelogsandgetcounts();
                stoppedDLM.Dispose();

                // txtLogcount holds the expected count from the last tick; if it does not parse,
                // TryParse leaves the count at 0.
                RunOnUiThread(() =>
                {
                    int LogCount;
                    int.TryParse(txtLogcount.Text, out LogCount);
                    SendEmail(LogCount);
                });
            }
        }

        private void TxtScan_KeyPress(object sender, AView.KeyEventArgs e)
        {
            // Leaving Handled false lets ordinary typing reach the EditText; only Enter triggers a
            // lookup.
            e.Handled = false;
            if (!string.IsNullOrWhiteSpace(txtScan.Text) && e.KeyCode == Android.Views.Keycode.Enter && !scanned)
            {

                scanned = true;
                // Spaces are removed and the text upper-cased, so " ab 12" becomes "AB12" before
                // the lookup.
                string ticket = txtScan.Text.Replace(" ", "");
                ticket = ticket.ToUpper();
                txtScan.Text = ticket;

                ValidateTicket(ticket, true);

                txtScan.Text = "";
                var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }
        }

        private async void ValidateTicket(string barcode, bool appendedbarcodes)
        {
            try
            {
                // The literal "NN" is not looked up; it falls through to the final reset of
                // scanned.
                if (barcode != "NN")
                {
                    pgbar.Visibility = Android.Views.ViewStates.Visible;
                    // The progress bar stays visible while the manager resolves the barcode.
                    var getlog = await DLM.GetLog(barcode);
                    pgbar.Visibility = Android.Views.ViewStates.Gone;
                    if (getlog != null)
                    {
                        marklogmoved(getlog, getlog.Barcode);
                        scanned = false;
                    }
                    else
                    {
                        if (appendedbarcodes)
                        {
                            // When a lookup fails, the scan may be several tickets run together.
                            // Each piece is then checked on its own with appendedbarcodes false,
                            // so a piece is never split again. A scan that yields one or no pieces
                            // gets the not-found notice below.
                            var newBarcodes = MainActivity.Scannedbarcodes(barcode);
                            if (newBarcodes.Count > 1)
                            {
                                foreach (var barCode in newBarcodes)
                                {
                                    ValidateTicket(barCode, false);
                                }

                                return;
                            }

                        }
                        // Recorded so the email lists it; the " not found" suffix keeps it out of
                        // the moved count.
                        movedLogs.Add(barcode + " not found");
                        CustomToast.DispatchNotification(this, barcode + " " + this.GetString(Resource.String.NotFound), Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);
                        scanned = false;
                        return;
                    }


                }
            }
            catch (Exception ex)
            {
                // After an exception, execution still reaches the reset of scanned below, so
                // scanning can continue.
                CustomToast.DispatchNotification(this, (ex.Message), Sound.Type.Error);
                pgbar.Visibility = Android.Views.ViewStates.Gone;
            }
            scanned = false;
        }

        void marklogmoved(LogsForPulloutBTWorker log, string barcode)
        {
            try
            {
                // Only logs that are not already on the target row are queued.
                if (TargetRowID != log.RowID)
                {
                    // A real log (LogID > 0) with another specification plays the flag sound, and
                    // its specification is appended for the list and the email; for example "AB12"
                    // with specification "S2" is shown as "AB12  S2".
                    if (log.LogID > 0 && _targetLogSpecId != log.LogSpecificationID)
                    {
                        sound.PlayCustomSound(Sound.Type.Flag);
                        barcode = barcode + "  " + log.LogSpecification;
                        CustomToast.DispatchNotification(this, GetString(Resource.String.ticket) + ": " + log.Barcode, Sound.Type.Flag);
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Success);
                        CustomToast.DispatchNotification(this, GetString(Resource.String.ticket) + ": " + log.Barcode, Sound.Type.Success);
                    }
                    lock (logstomove)
                    {
                        // The queue is deduplicated by LogID, so a log scanned twice between ticks
                        // is sent once.
                        if (!logstomove.Any(l => l.LogID == log.LogID))
                        {
                            logstomove.Add(log);
                        }
                    }

                    // Marks the returned object as being on the target row.
                    log.RowID = TargetRowID;

                    // At five entries the oldest, at index 4, is dropped before the new barcode
                    // goes in at the front.
                    if (LastFiveList.Count == 5)
                    {
                        LastFiveList.RemoveAt(4);
                    }
                    LastFiveList.Insert(0, barcode);
                    // A new adapter is built over LastFiveList each time so the list view shows
                    // the current five.
                    lstLogs.Adapter = null;
                    var adapter = new ArrayAdapter(this, Resource.Layout.support_simple_spinner_dropdown_item, LastFiveList);
                    lstLogs.Adapter = adapter;


                    movedLogs.Add(barcode);
                }
                else if (TargetRowID == log.RowID)
                {
                    // A log already on the target row gets a warning and is neither queued nor
                    // listed.
                    CustomToast.DispatchNotification(this, GetString(Resource.String.Log) + " " + GetString(Resource.String.add_to) + " " + GetString(Resource.String.ticket), Sound.Type.Warning);
                    sound.PlayCustomSound(Sound.Type.Warning);
                }
            }
            catch (Exception)
            {


            }
        }
        async System.Threading.Tasks.Task<JObject> movelogsandgetcounts()
        {
            // The whole queue is taken, under its lock and before the await, so the timer and
            // OnStop never send the same log twice; scans added while the request is in flight
            // wait for the next tick. A move the server refuses is queued for retry by DLM itself.
            var list = new List<LogsForPulloutBTWorker>();
            lock (logstomove)
            {
                list.AddRange(logstomove);
                logstomove.Clear();
            }

            // This is called on every tick, even with an empty list, so the reply can refresh the
            // counts.
            return await DLM.MoveLogsPulloutBackTally(list);
        }


        /// <summary>
        /// Runs on the timer's thread; labels change only when the server returns a reply.
        /// </summary>
        private async void ScanAndNNCountWorker(object state)
        {
            int ScannedCount = 0;
            int ExpectedCount = 0;

            var obj = await movelogsandgetcounts();
            if (obj != null)
            {
                foreach (var item in obj)
                {
                    // These keys are matched case-sensitively, unlike the keys of the intent data.
                    switch (item.Key)
                    {
                        case "ScannedCount":
                            // A missing or null count stays 0.
                            if (item.Value == null)
                                break;
                            ScannedCount = ((int?)item.Value).GetValueOrDefault();
                            break;
                        case "ExpectedCount":
                            if (item.Value != null)
                                ExpectedCount = ((int?)item.Value).GetValueOrDefault();

                            break;
                        default:
                            break;

                    }
                }

                RunOnUiThread(() =>
                {
                    lblScanned.Text = ScannedCount.ToString();

                    // The NN label is expected minus scanned, floored at zero: expected 40 and
                    // scanned 37 gives 3, and scanned 42 gives 0.
                    if ((ExpectedCount - ScannedCount) > 0)
                        lblNN.Text = (ExpectedCount - ScannedCount).ToString();
                    else
                        lblNN.Text = "0";

                    // The expected count shown here is what the Finish button and OnStop read
                    // back.
                    txtLogcount.Text = ExpectedCount.ToString();
                });
            }


        }

        [Java.Interop.Export("btnFinishClicked")]
        public void btnFinishClicked(AView v)
        {
            int logcount;
            // If the expected count does not parse, the screen closes without updating the task.
            if (int.TryParse(txtLogcount.Text, out logcount))
            {
                if (logcount > 0)
                {
                    DateTime? closedate = null;
                    int ScanCount = int.Parse(lblScanned.Text);
                    int NNCount = int.Parse(lblNN.Text);

                    closedate = null;
                    // When every expected log was scanned, the task is updated with a UTC close
                    // date.
                    if (logcount == ScanCount)
                    {
                        closedate = DateTime.UtcNow;
                        updateTask(logcount, ScanCount, closedate);
                    }
                    else
                    {
                        // When fewer logs were scanned than expected, the user must confirm, and
                        // the task is updated without a close date, leaving it open.
                        if (logcount > ScanCount)
                        {

                            var alert = new Android.App.AlertDialog.Builder(this);
                            alert.SetMessage(GetString(Resource.String.ProceedVerification));
                            alert.SetTitle(GetString(Resource.String.Verification));
                            alert.SetCancelable(true);

                            alert.SetPositiveButton(GetString(Resource.String.Proceed), (senderAlert, args) =>
                            {
                                updateTask(logcount, ScanCount, closedate);

                            });
                            alert.Create().Show();

                        }
                        else
                        {
                            // When more logs were scanned than expected, the scanned count becomes
                            // the piece count; for example, expected 40 and scanned 42 sends
                            // Pieces 42, NNCount 0 and a close date.
                            logcount = ScanCount;
                            closedate = DateTime.UtcNow;
                            updateTask(logcount, ScanCount, closedate);
                        }
                    }
                }
                else
                {
                    // With no expected logs the user can leave without any task update, or cancel
                    // and stay.
                    var alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetMessage(GetString(Resource.String.atleastscan_one));
                    alert.SetTitle(GetString(Resource.String.Verification));
                    alert.SetCancelable(true);

                    alert.SetPositiveButton(GetString(Resource.String.Finish), (senderAlert, args) =>
                    {
                        Finish();
                    });
                    alert.SetNegativeButton(GetString(Resource.String.Cancel), (senderAlert, args) =>
                    {

                    });
                    alert.Create().Show();
                }


            }
            else { Finish(); }

        }

        /// <summary>
        /// NNCount is sent as pieces minus scanned, so 40 and 37 gives 3; the screen finishes only
        /// after the update call returns.
        /// </summary>
        private async void updateTask(int logcount, int ScanCount, DateTime? closedate)
        {
            await WebService.UpdateTask(new TaskModel
            {
                ID = TaskID,
                TaskTypeID = (int)(TaskTypes.Pull_Out_Back_Tally),
                Pieces = logcount,
                NNCount = logcount - ScanCount,
                ChangeTypeID = (int)(TaskChangeType.Update_After_Scanning),
                CloseDate = closedate
            });
            Finish();
        }
        public void SendEmail(int PhysicalCount)
        {
            // Opening the photo screen also triggers OnStop, so the flag stops a summary email
            // from going out just for taking photos; OnResume clears the flag.
            if (!takeimageclicked)
            {
                try
                {
                    if (movedLogs != null)
                    {
                        // Sends to the email of the user's last-used location; if no location
                        // matches, FirstOrDefault yields null. MovedLogsCount excludes "NN" and "
                        // not found" entries, and NNCount counts only exact "NN" entries.
                        var lusemail = MainActivity.CurrentUser.UserLocations.Where(l => l.ID == MainActivity.CurrentUser.LastLocationId).Select(l => l.LocationEmail).FirstOrDefault();
                        string toemails = lusemail;
                        var sendMsg = WebService.SendBTEmail(
                            JObject.FromObject(new
                            {
                                SessionId = MainActivity.CurrentUser.SessionID,
                                Toemails = toemails,
                                Rowname = _targetRowName,
                                LogsMoved = string.Join(",", movedLogs),
                                rowid = TargetRowID,
                                TaskId = TaskID,
                                starttime = BTstartTime.ToString("dd/MM/yyyy HH:mm:ss"),
                                Locationid = MainActivity.CurrentUser.LastLocationId,
                                PhysicalCount = PhysicalCount,
                                Initials = MainActivity.CurrentUser.Initials,
                                MovedLogsCount = movedLogs.Where(l => l != "NN" && !l.EndsWith(" not found")).Count(),
                                NNCount = movedLogs.Where(l => l == "NN").Count()
                            }));
                    }
                }
                catch (Exception)
                {

                }
            }
        }
        [Java.Interop.Export("btnPhotoClicked")]
        public void btnPhotoClicked(AView v)
        {
            Intent intent = new Intent(this, typeof(Yard_BacktallyPhotosActivity));
            takeimageclicked = true;
            // Resets the photo screen's static image list before opening it, so photos from an
            // earlier visit are not carried over.
            Yard_BacktallyPhotosActivity.Imgs = new List<ItemPhoto>();
            StartActivity(intent);
        }

        /// <summary>
        /// Set only by the photo button and cleared in OnCreate and OnResume.
        /// </summary>
        bool takeimageclicked;
        public override void OnBackPressed()
        {
            // Back first closes an open navigation drawer, and leaves the screen only when the
            // drawer is already shut.
            if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
