/*
 * Android screen for timing a delay against a lot and hatch and sending it to the web service.
 * OnCreate reads lot details from the JSON "data" intent extra and loads the delay type list. The
 * user picks a delay in a dialog, starts a one-second timer that shows elapsed time, then stops it
 * to post a JobDelay. DelayID, StartTime, tspan and TimeCountTimer are shared across the handlers,
 * so a delay must be selected before Start works, and Start must run before Stop posts anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;

using LMSMobile.Classes;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LMSShared.Model;


namespace LMSMobile.Scan_to_shipManagement
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class Stos_AddDelayActivity : AppCompatActivity
    {
        private AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        Classes.Sound sound = new Classes.Sound();
        Classes.CustomToast customToast = new Classes.CustomToast();
        ProgressBar pgbar;
        List<DelayTypeDefinition> delayelements = new List<DelayTypeDefinition>();
        TextView lblselecteddelay;
        int DelayID;
        TextView txtTimer;
        /// <summary>
        /// Set when the activity is created, but btnStartDelayClicked resets it, so only the value
        /// from the last Start press counts toward elapsed time.
        /// </summary>
        DateTime StartTime = DateTime.Now;
        int lotid;
        string hatchnumber = "";
        Button btnStopDelay;
        Button btnStartDelay;
        Button btnSelectDelay;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_stos_AddDelay);

            drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.drawer_layout);
            new CommonHeader(this, GetString(Resource.String.drawer_addDelay), drawerLayout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pbar);
            TextView lbllotDetails = FindViewById<TextView>(Resource.Id.lbllotdetails);
            lblselecteddelay = FindViewById<TextView>(Resource.Id.lblselecteddelay);
            btnStopDelay = FindViewById<Button>(Resource.Id.btnStopDelay);
            btnStartDelay = FindViewById<Button>(Resource.Id.btnStartDelay);
            btnSelectDelay = FindViewById<Button>(Resource.Id.btnSelectDelay);
            txtTimer = FindViewById<TextView>(Resource.Id.txtTimer);
            // The extra must hold a JSON object. Only the five keys below are read, matched
            // exactly, and any other key is ignored. A key that is absent or has a null value
            // leaves its field at its default (empty string or 0).
            JObject inventoryData = JsonConvert.DeserializeObject<JObject>(Intent.GetStringExtra("data"));
            string lotNumber = "";
            string lotspec = "";
            foreach (var v in inventoryData)
            {
                switch (v.Key)
                {
                    case "lotnumber":
                        {
                            if (v.Value == null) break;
                            lotNumber = v.Value.ToString();
                            break;
                        }
                    case "hatchnumber":
                        {
                            if (v.Value == null) break;
                            hatchnumber = v.Value.ToString();
                            break;
                        }
                    case "logspec":
                        {
                            if (v.Value == null) break;
                            lotspec = v.Value.ToString();
                            break;
                        }
                    case "lotid":
                        {
                            if (v.Value == null) break;
                            lotid = Convert.ToInt32(v.Value);
                            break;
                        }
                    case "gangshiftid":
                        {
                            if (v.Value == null) break;
                            gangshiftid = Convert.ToInt32(v.Value);
                            break;
                        }
                }
            }
            // Joined with single spaces, so a missing part leaves a double space rather than
            // failing.
            lbllotDetails.Text = lotNumber  + " " + hatchnumber + " " + lotspec;
            // The select button stays hidden until this await returns. A user therefore cannot
            // open the picker before delayelements has been replaced by the service result.
            delayelements = await WebService.GetDelayTypeDefinition();

            pgbar.Visibility = ViewStates.Gone;
            btnSelectDelay.Visibility = ViewStates.Visible;
        }

        [Java.Interop.Export()]
        public void btnSelectDelayClicked(View v)
        {
            // A null or empty list plays the error sound and shows a "no data found" toast instead
            // of opening the picker.
            if (delayelements != null && delayelements.Count > 0)
            {
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this, Resource.Style.lmsAlertDailogStyle);
                builder.SetTitle(GetString(Resource.String.selectdelay));
                builder.SetCancelable(true);
                SelectDelay selctDelay = new SelectDelay(delayelements, this);
                builder.SetView(selctDelay.masterlayout);
                builder.SetPositiveButton(GetString(Resource.String.saveandexit), (senderAlert, args) =>
                {
                    // The choice applies only when the dialog holds a positive ID that differs
                    // from the current one. Picking the same delay again leaves the label and
                    // timer text untouched, while a new delay resets the timer text to "00:00" and
                    // shows Start and Stop.
                    if (selctDelay.DelayID > 0 && DelayID != selctDelay.DelayID)
                    {
                        DelayID = selctDelay.DelayID;
                        DelayTypeDefinition delayelement = delayelements.Where(d => d.ID == DelayID).FirstOrDefault();
                        // The label is built from Source, Location, Type and Detail of the
                        // matching definition, in that order.
                        lblselecteddelay.Text = delayelement.Source + " " + delayelement.Location + " " + delayelement.Type + " " + delayelement.Detail;
                        btnStopDelay.Visibility = btnStartDelay.Visibility = ViewStates.Visible;
                        txtTimer.Text = "00:00";
                    }
                });
                // Cancel restores the label for the delay chosen earlier, if any. With no earlier
                // choice, it clears the label and hides Start and Stop.
                builder.SetNegativeButton(GetString(Resource.String.cancel), (senderAlert, args) =>
                {
                    if (DelayID > 0)
                    {
                        DelayTypeDefinition delayelement = delayelements.Where(d => d.ID == DelayID).FirstOrDefault();
                        lblselecteddelay.Text = delayelement.Source + " " + delayelement.Location + " " + delayelement.Type + " " + delayelement.Detail;
                        btnStopDelay.Visibility = btnStartDelay.Visibility = ViewStates.Visible;
                        return;
                    }
                    lblselecteddelay.Text = "";
                    btnStopDelay.Visibility = btnStartDelay.Visibility = ViewStates.Invisible;
                });
                Android.App.AlertDialog dialog = builder.Create();
                dialog.Show();
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.nodatafound), Sound.Type.Error);
            }
        }

        [Java.Interop.Export()]
        public void btnStartDelayClicked(View v)
        {
            // Start needs both the loaded list and a selected delay. Pressing it again disposes
            // the running timer and restarts the count from zero.
            if (delayelements != null && delayelements.Count > 0 && DelayID > 0)
            {
                StartTime = DateTime.Now;
                TimeCountTimer?.Dispose();
                // A due time of 0 fires the first tick at once, then every 1000 ms on a
                // thread-pool thread, not the UI thread.
                TimeCountTimer = new Timer(Ticker, null, 0, 1000);
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.nodatafound), Sound.Type.Error);
            }
        }

        /// <summary>
        /// TimeCountTimer is null whenever no delay is running, and Stop relies on that. tspan
        /// keeps the elapsed time from the most recent tick.
        /// </summary>
        Timer TimeCountTimer;
        int gangshiftid;
        TimeSpan tspan;
        private void Ticker(object state)
        {
            // Only the Hours, Minutes and Seconds components are shown, each padded to two digits.
            // For example, an elapsed time of 1:05:09 gives "01:05:09".
            tspan = DateTime.Now - StartTime;
            string hours = "";
            string minutes = "";
            string seconds = "";
            if (tspan.Hours < 10)
            {
                hours = string.Format("0{0}", tspan.Hours);
            }
            else
            {
                hours = string.Format("{0}", tspan.Hours);
            }
            if (tspan.Minutes < 10)
            {
                minutes = string.Format("0{0}", tspan.Minutes);
            }
            else
            {
                minutes = string.Format("{0}", tspan.Minutes);
            }
            if (tspan.Seconds < 10)
            {
                seconds = string.Format("0{0}", tspan.Seconds);
            }
            else
            {
                seconds = string.Format("{0}", tspan.Seconds);
            }
            // The timer callback runs off the UI thread, so the TextView update has to be posted
            // back to it.
            RunOnUiThread(() => { txtTimer.Text = hours + ":" + minutes + ":" + seconds; });
        }

        [Java.Interop.Export()]
        public void btnStopDelayClicked(View v)
        {
            // Stop acts only while a timer is running. Setting it to null afterwards makes a
            // second press show the "delay not started" error instead of posting twice.
            if (TimeCountTimer != null)
            {
                TimeCountTimer.Dispose();
                TimeCountTimer = null;
                // The start time is derived from the last tick's elapsed value rather than
                // StartTime, and it is expressed in UTC. For example, stopping at 10:00:30 UTC
                // with tspan 00:00:30 gives a start of 10:00:00 UTC.
                DateTime deadLine = DateTime.Now.ToUniversalTime() - tspan;
                // The delay is sent with the selected type, the lot and hatch, and the gang shift
                // taken from the intent. Its result is not read here, and the screen stays open.
                WebService.AddUpdateJobDelay(new JobDelay
                {
                    DelayTypeDefinitionID = DelayID,
                    StartDateUTC = deadLine,
                    EndDateUTC = DateTime.Now.ToUniversalTime(),
                    LotID = lotid,
                    Hatch = hatchnumber,
                    GangShiftID = gangshiftid
                });
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.delay_not_started), Sound.Type.Error);
            }
        }

        public override void OnBackPressed()
        {
            // Back closes an open navigation drawer first. Only when the drawer is closed does it
            // leave the activity.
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
