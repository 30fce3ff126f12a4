/*
 * Shows a QC log's details and the conditions applied to it, without any way to change them. An
 * Enter press in the scan box runs ValidateTicket, which looks up the barcode and stores it in
 * qclog. It then fills the info list and loads the applied condition names. A failed lookup hides
 * that list and shows an error toast, and ticketscanned blocks another scan until the lookup
 * finishes.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Yard_QCCondtionsActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private ListView lstLoginfo, lstappliedcondition;
        private EditText txt_scan;
        /// <summary>
        /// Set for the whole lookup so extra Enter presses are ignored.
        /// </summary>
        private bool ticketscanned = false;
        private ProgressBar pgbar;
        private List<DatabaseEntity> ConditionsOnLog;
        private QCLog qclog;
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.yard_qc_conditions);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            lstLoginfo = FindViewById<ListView>(Resource.Id.lstLoginfo);
            lstappliedcondition = FindViewById<ListView>(Resource.Id.lstappliedcondition);
            txt_scan = FindViewById<EditText>(Resource.Id.txt_scan);
            txt_scan.KeyPress += Txt_scan_KeyPress;

            new CommonHeader(this, "QC Conditions", drawerLayout);

            pgbar = FindViewById<ProgressBar>(Resource.Id.progress_bar);

            Window.SetSoftInputMode(Android.Views.SoftInput.StateAlwaysHidden);
        }

        private async void Txt_scan_KeyPress(object sender, Android.Views.View.KeyEventArgs e)
        {
            // Spaces are removed and the text is uppercased before lookup; the box is cleared only
            // after the awaited lookup returns.
            if (e.KeyCode == Android.Views.Keycode.Enter && !ticketscanned
                 && !string.IsNullOrWhiteSpace(txt_scan.Text))
            {
                ticketscanned = true;
                string barcode = txt_scan.Text.Replace(" ", "").ToUpper();
                txt_scan.Text = barcode;
                await ValidateTicket(barcode);
                txt_scan.Text = "";
            }
            // Handled stays false so the EditText still processes the key.
            e.Handled = false;
        }

        private async System.Threading.Tasks.Task ValidateTicket(string barcode)
        {
            // The progress bar covers both the lookup and the applied-condition load.
            pgbar.Visibility = Android.Views.ViewStates.Visible;
            qclog = await WebService.GetQCLog(barcode);
            if (qclog != null && qclog.ID > 0)
            {
                sound.PlayCustomSound(Sound.Type.Success);
                lstappliedcondition.Visibility = Android.Views.ViewStates.Visible;
                binddata();
                await GetConditionsonLog();
            }
            else
            {
                // invalid
                lstappliedcondition.Visibility = Android.Views.ViewStates.Gone;
                // Cleared on a failed lookup so it never holds an earlier log's conditions.
                ConditionsOnLog = null;
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, barcode + " Invalid Ticket!", Sound.Type.Error);
            }
            pgbar.Visibility = Android.Views.ViewStates.Gone;
            ticketscanned = false;
        }

        private void binddata()
        {
            // Four label/value rows from qclog; sale length uses the device's current culture, so
            // its decimal separator follows the locale.
            List<CustomList> dataList = new List<CustomList>
            {
                new CustomList{ Displaydata=new string[]{ "Barcode:" ,qclog.Barcode },ItemType=CustomList.ListType.LogLookup},
                new CustomList{ Displaydata=new string[]{"Condition Count:",qclog.ConditionCount.ToString()??""},ItemType=CustomList.ListType.LogLookup},
                new CustomList{ Displaydata=new string[]{"Logspec", qclog.Species + ":" + qclog.Grade +":"+qclog.Treatment +":"+ qclog.SaleLength.ToString()},ItemType=CustomList.ListType.LogLookup},
                new CustomList{ Displaydata =new string[]{"Eff SED", qclog.EFFSED.ToString()??""},ItemType=CustomList.ListType.LogLookup }
            };

            var adapter = new LstAdapter(this, dataList);
            lstLoginfo.Adapter = adapter;
        }

        private async System.Threading.Tasks.Task GetConditionsonLog()
        {
            // Loads the conditions on the log by its ID and lists their names sorted; when the
            // service returns null, the list keeps its previous contents.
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

        public override void OnBackPressed()
        {
            // Back closes an open navigation drawer first and leaves the screen only when the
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
