/*
 * Looks up a QC log from a scanned barcode and lets the user add or remove conditions on it, or
 * move on to a length check. An Enter press in the scan box runs ValidateTicket. It stores the log
 * in qclog, shows the edit controls, fills the info list, loads the selectable conditions for the
 * log's principal into the spinner, and loads the conditions already applied. Choosing a spinner
 * entry calls AddRemoveConditionsQCLog, after asking for confirmation if ConditionsOnLog already
 * holds that condition; the log and the applied list are then reloaded.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static LMSMobile.Classes.CustomList;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Yard_QCActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private ListView lstLoginfo, lstappliedcondition;
        private EditText txt_scan;
        private TextView lblCondition;
        /// <summary>
        /// Set while a scan is processed so further Enter presses are ignored until ValidateTicket
        /// finishes and clears it.
        /// </summary>
        private bool ticketscanned = false;
        private ProgressBar pgbar;
        private Spinner cmbCondition;
        private Button btnLegthCheck;
        /// <summary>
        /// Conditions on the current log as last loaded; the spinner handler checks it to choose
        /// between confirm-and-remove and a direct add.
        /// </summary>
        private List<DatabaseEntity> ConditionsOnLog;
        /// <summary>
        /// Log from the last successful lookup or refresh; the later web calls read its ID, Barcode
        /// or PrincipalID, and the controls using them are shown only after a valid lookup.
        /// </summary>
        private QCLog qclog;

        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Yard_QC);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            lstLoginfo = FindViewById<ListView>(Resource.Id.lstLoginfo);
            lstappliedcondition = FindViewById<ListView>(Resource.Id.lstappliedcondition);
            lblCondition = FindViewById<TextView>(Resource.Id.lblCondition);
            txt_scan = FindViewById<EditText>(Resource.Id.txt_scan);
            txt_scan.KeyPress += Txt_scan_KeyPress;

            new CommonHeader(this, GetString(Resource.String.qcwindow), drawerLayout);

            pgbar = FindViewById<ProgressBar>(Resource.Id.progress_bar);

            cmbCondition = FindViewById<Spinner>(Resource.Id.cmbCondition);
            cmbCondition.ItemSelected += CmbCondition_ItemSelected;

            btnLegthCheck = FindViewById<Button>(Resource.Id.btnLegthCheck);

            // Keeps the on-screen keyboard from opening, since input arrives as key events ending
            // in Enter.
            Window.SetSoftInputMode(Android.Views.SoftInput.StateAlwaysHidden);
        }

        private async void Txt_scan_KeyPress(object sender, Android.Views.View.KeyEventArgs e)
        {
            // Only Enter on non-blank text starts a lookup; spaces are removed and the text is
            // uppercased, e.g. " ab 12 " becomes "AB12", and the box is cleared only after the
            // awaited lookup returns.
            if (e.KeyCode == Android.Views.Keycode.Enter && !ticketscanned
                 && !string.IsNullOrWhiteSpace(txt_scan.Text))
            {
                ticketscanned = true;
                string barcode = txt_scan.Text.Replace(" ", "").ToUpper();
                txt_scan.Text = barcode;
                await ValidateTicket(barcode);
                txt_scan.Text = "";
            }
            // Handled stays false so the EditText still processes the key and typed characters
            // still appear.
            e.Handled = false;
        }

        private async void CmbCondition_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The placeholder row from GetConditions has ID 0, so selecting it, including the
            // selection made when the adapter is set, does nothing.
            var spinner = cmbCondition.SelectedItem;
            if (spinner is CustomList condition && condition.ID > 0)
            {
                // A condition already on the log needs confirmation before removal; any other is
                // sent at once, and both paths pass the condition ID to the same method.
                if (ConditionsOnLog != null && ConditionsOnLog.Any(d => d.ID == condition.ID))
                {
                    Android.App.AlertDialog.Builder alert;
                    alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetMessage(GetString(Resource.String.qccondremovemsg) + " " + condition.Displaydata[0]);
                    alert.SetTitle(GetString(Resource.String.logconditions));
                    alert.SetCancelable(true);
                    alert.SetPositiveButton(GetString(Resource.String.delete), async (senderAlert, args) =>
                    {
                        await AddRemoveConditionsQCLog(condition.ID);
                    });
                    // Cancel only closes the dialog and leaves the log unchanged.
                    alert.SetNegativeButton(GetString(Resource.String.cancel), (senderAlert, args) =>
                    {

                    });
                    Dialog dialog = alert.Create();
                    dialog.Show();
                }
                else
                {
                    await AddRemoveConditionsQCLog(condition.ID);
                }
            }
        }

        private async System.Threading.Tasks.Task ValidateTicket(string barcode)
        {
            // The progress bar covers the lookup and both list loads, and ticketscanned is cleared
            // only after all of them finish.
            pgbar.Visibility = Android.Views.ViewStates.Visible;
            qclog = await WebService.GetQCLog(barcode);

            if (qclog != null && qclog.ID > 0)
            {
                sound.PlayCustomSound(Sound.Type.Success);
                lblCondition.Visibility = Android.Views.ViewStates.Visible;
                cmbCondition.Visibility = Android.Views.ViewStates.Visible;
                btnLegthCheck.Visibility = Android.Views.ViewStates.Visible;
                lstappliedcondition.Visibility = Android.Views.ViewStates.Visible;
                binddata();
                await GetConditions();
                await GetConditionsonLog();
            }
            else
            {
                // invalid
                lblCondition.Visibility = Android.Views.ViewStates.Gone;
                cmbCondition.Visibility = Android.Views.ViewStates.Gone;
                btnLegthCheck.Visibility = Android.Views.ViewStates.Gone;
                lstappliedcondition.Visibility = Android.Views.ViewStates.Gone;
                // Cleared so an earlier log's conditions cannot be matched against later spinner
                // selections.
                ConditionsOnLog = null;
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, barcode + " " + GetString(Resource.String.invalidticket), Sound.Type.Error);

            }
            pgbar.Visibility = Android.Views.ViewStates.Gone;
            ticketscanned = false;
        }

        /// <summary>
        /// Export exposes this method to Java by name so Android can call it as a click handler.
        /// </summary>
        [Java.Interop.Export()]
        public void btnLegthCheckClicked(Android.Views.View v)
        {
            // Runs only with a valid log loaded; the barcode and log ID go to the length check as
            // a JSON object with scannedBarcode and qclogid properties under the "docket" extra.
            if (qclog != null && qclog.ID > 0)
            {
                JObject jsonparam = JObject.FromObject(new { scannedBarcode = qclog.Barcode, qclogid = qclog.ID });
                var intent = new Android.Content.Intent(this, typeof(Scale_LengthCheckActivity));
                intent.PutExtra("docket", jsonparam.ToString());
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.left_to_right_enter, Resource.Animation.left_to_right_leave);
            }
        }

        private void binddata()
        {
            // Four label/value rows; the log spec joins species, grade, treatment and sale length
            // with colons, and sale length uses the en-NZ culture so its decimal separator does
            // not follow the device locale.
            List<CustomList> dataList = new List<CustomList>
            {
                new CustomList{ Displaydata=new string[]{ GetString(Resource.String.barcode) + ":",qclog.Barcode },ItemType=ListType.LogLookup},
                new CustomList{ Displaydata=new string[]{GetString(Resource.String.conditioncount) +":",qclog.ConditionCount.ToString()??""},ItemType=ListType.LogLookup},
                new CustomList{ Displaydata=new string[]{GetString(Resource.String.logspec)+":", qclog.Species + ":" + qclog.Grade +":"+qclog.Treatment +":"+ qclog.SaleLength.ToString(CultureInfo.GetCultureInfo("en-NZ"))},ItemType=ListType.LogLookup},
                new CustomList{ Displaydata =new string[]{GetString(Resource.String.grinded) +" "+ GetString(Resource.String.esed) + ":", qclog.EFFSED.ToString()??""},ItemType = ListType.LogLookup }
            };

            var adapter = new LstAdapter(this, dataList);
            lstLoginfo.Adapter = adapter;
        }

        private async System.Threading.Tasks.Task GetConditions()
        {
            var conditions = await WebService.GetQCConditions(qclog.PrincipalID);
            if (conditions != null)
            {
                List<CustomList> dataList = new List<CustomList>();
                // The ID 0 placeholder comes first so the spinner opens on a non-condition entry.
                dataList.Add(new CustomList { ID = 0, Displaydata = new string[] { GetString(Resource.String.label_select) }, ItemType = ListType.ScanMode });
                // Sorted by FullName with repeated IDs skipped, so only the first name for an ID
                // is listed.
                foreach (var item in conditions.OrderBy(r => r.FullName))
                {
                    if (!dataList.Any(r => r.ID == item.ID))
                    {
                        dataList.Add(new CustomList { ID = item.ID.Value, Displaydata = new string[] { item.FullName }, ItemType = ListType.ScanMode });
                    }
                }
                var adapter = new LstAdapter(this, dataList);
                cmbCondition.Adapter = adapter;
            }
        }

        private async System.Threading.Tasks.Task GetConditionsonLog()
        {
            // The result replaces ConditionsOnLog, and the applied list shows only the sorted
            // names.
            var conditions = await WebService.GetConditionsOnLog(qclog.ID.Value);
            ConditionsOnLog = conditions;
            if (ConditionsOnLog != null)
            {
                List<string> DataList = new List<string>();
                foreach (var item in ConditionsOnLog.OrderBy(d => d.FullName))
                {
                    DataList.Add(item.FullName);
                }
                var adapter = new ArrayAdapter(this, Resource.Layout.listtext, DataList);
                lstappliedcondition.Adapter = adapter;
            }
        }

        private async System.Threading.Tasks.Task AddRemoveConditionsQCLog(int conditionid)
        {
            // After sending the change, the log is re-read by barcode so rows such as the
            // condition count update; qclog is replaced only if the re-read is valid, and the
            // applied list is reloaded either way.
            pgbar.Visibility = Android.Views.ViewStates.Visible;
            await WebService.AddRemoveConditionsQCLog(qclog.ID.Value, conditionid);
            var refreshed = await WebService.GetQCLog(qclog.Barcode);
            if (refreshed != null && refreshed.ID > 0)
            {
                qclog = refreshed;
                binddata();
            }
            await GetConditionsonLog();
            pgbar.Visibility = Android.Views.ViewStates.Gone;
        }

        public override void OnBackPressed()
        {
            // Back first closes an open navigation drawer and leaves the screen only when the
            // drawer is closed.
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
