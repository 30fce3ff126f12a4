/*
 * Confirms which docket-check row a yard worker is at before the per-row docket check begins.
 * OnCreate reads a string array from the "data" extra (row id, row name, optional task id),
 * fetches the rows for that name and keeps the matching row in _Row, or offers to close the task
 * when no row qualifies. A barcode, typed and confirmed with Enter or returned from the scanner
 * screen, is stored in _ScannedBarcode and checked by BarcodeLookUp against the docket's status
 * and _Row. On acceptance, proceed passes _Row as JSON to Yard_DocketcheckActivity and closes this
 * screen.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;

using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;

using LMSMobile.Classes;

using LMSShared.Model;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Android.Content.PM;
using AlertDialog = Android.App.AlertDialog;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_DocketcheckRowconfimActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private TextView lblconfirmrow;
        string _ScannedBarcode = "";
        /// <summary>
        /// Starts as an empty row, so BarcodeLookUp still has an object to compare against when the
        /// extra is missing or invalid and no rows are fetched.
        /// </summary>
        DocketcheckRow _Row = new DocketcheckRow();
        Sound sound;
        CustomToast CustomToast;
        EditText txtScan;
        /// <summary>
        /// Set when Enter submits a barcode and cleared only once the server lookup has replied, so
        /// further Enter presses during a lookup are ignored.
        /// </summary>
        bool _Scanned = false;
        ProgressBar pgbar;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Dock_Yard_Confirmlayout);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            new CommonHeader(this, GetString(Resource.String.title_activity_yard_docketcheckrow), drawerLayout);

            lblconfirmrow = FindViewById<TextView>(Resource.Id.lblconfirmrow);

            int _rwid = 0;
            string[] data = Intent.GetStringArrayExtra("data");

            txtScan = FindViewById<EditText>(Resource.Id.txtscan);
            txtScan.KeyPress += TxtScan_KeyPress;

            sound = new Sound();
            CustomToast = new CustomToast();

            pgbar = FindViewById<ProgressBar>(Resource.Id.progressBar);

            // Needs a numeric row id in data[0] and a non-empty row name in data[1]; a third
            // element, when present, is a task id. For example, {"12","A3","57"} picks row 12 from
            // the rows fetched for "A3" and, if that row is absent, offers to close task 57. When
            // this check fails, nothing is loaded and the progress bar is never shown.
            if (data != null && data.Length >= 2 && !string.IsNullOrEmpty(data[1]) && int.TryParse(data[0], out _rwid))
            {
                pgbar.Visibility = ViewStates.Visible;
                var roworder = await WebService.GetProgressiveDocketCheckRows(data[1]);
                if (roworder != null && roworder.Count > 0)
                {
                    lblconfirmrow.Text = GetString(Resource.String.your_name_is) + " " + data[1] + " " + GetString(Resource.String.scan_dockets_inside_the_container);
                    // FirstOrDefault gives null when the ID is not in the list; an empty row is
                    // then kept instead, so RowID can still be read later.
                    _Row = roworder.Where(r => r.RowID == _rwid).FirstOrDefault();
                    // A row counts as missing when it was not found or when its id is below 1.
                    if (_Row == null || _Row.RowID < 1)
                    {    //check for endrow tasks
                        _Row = _Row ?? new DocketcheckRow();
                        if (data.Length > 2)
                        {
                            closeandexit(int.Parse(data[2]));
                        }
                    }
                }
                else if (data.Length > 2)
                {
                    closeandexit(int.Parse(data[2]));
                }
                // The bar is hidden on every path through this branch, including the ones that
                // open the close-task dialog.
                pgbar.Visibility = ViewStates.Gone;
            }

            // Keeps the soft keyboard from opening when the screen is shown.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        /// <summary>
        /// Asks before closing. On Yes, the task is sent to UpdateTask with the current UTC time as
        /// CloseDate and the fixed change and task type ids shown, and the screen finishes only
        /// after that call returns. Dismissing the dialog leaves the screen open and the task
        /// unchanged.
        /// </summary>
        private void closeandexit(int taskId)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetMessage(GetString(Resource.String.are_you_sure_you_want_to_close_this_task));
            alert.SetTitle(GetString(Resource.String.confirm));
            alert.SetCancelable(true);
            alert.SetPositiveButton(GetString(Resource.String.yes), async (senderAlert, args) =>
            {
                await WebService.UpdateTask(new TaskModel { ID = taskId, CloseDate = DateTime.UtcNow, ChangeTypeID = 9, TaskTypeID = 1 });
                Finish();
            });
            alert.Create().Show();
        }

        /// <summary>
        /// KeyPress for Scanning Barcode manually.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtScan_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Leaving Handled false lets every key, Enter included, still reach the EditText as
            // usual.
            e.Handled = false;
            if (!string.IsNullOrWhiteSpace(txtScan.Text) && e.KeyCode == Keycode.Enter && !_Scanned)
            {
                _Scanned = true;
                // Spaces are removed and letters upper-cased, so " ab 12 " becomes "AB12" before
                // the lookup.
                _ScannedBarcode = txtScan.Text.Replace(" ", "").ToUpper();
                txtScan.Text = _ScannedBarcode;
                BarcodeLookUp();
                // The box can be cleared at once because the lookup reads _ScannedBarcode, not the
                // text box.
                txtScan.Text = "";
                //Hide the soft keyboard
                InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);
            }
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            EditText txtscan = (EditText)FindViewById(Resource.Id.txtscan);
            // Only a Result.Ok return is handled and the request code is not checked, so a
            // cancelled scan changes nothing. The barcode comes from the "QRString" extra and is
            // normalized the same way as typed input.
            switch (resultCode)
            {
                case Result.Ok:
                    string barcode = data.GetStringExtra("QRString");
                    _ScannedBarcode = barcode.Replace(" ", "").ToUpper();
                    BarcodeLookUp();
                    break;
            }
        }

        /// <summary>
        /// Looks up the log entry for _ScannedBarcode and decides whether it may continue with
        /// _Row. _Scanned is reset as soon as the reply arrives, whatever the outcome.
        /// </summary>
        private async void BarcodeLookUp()
        {
            pgbar.Visibility = ViewStates.Visible;
            var logentry = await WebService.LogsSearchByBarcodeMobile(_ScannedBarcode);
            _Scanned = false;

            if (logentry != null && logentry.ID > 0)
            {
                // A status at or beyond OnYardAtLoc, in the enum's numeric order, counts as placed
                // in a row. Anything lower is reported as not yet allocated.
                if (logentry.DocketStatusID >= (int)DocketStatusEnum.OnYardAtLoc)
                {
                    // A match with the confirmed row proceeds directly. A different row brings up
                    // a warning: Yes still proceeds, while No keeps this screen open for another
                    // scan.
                    if (logentry.RowID == _Row.RowID)
                    {
                        sound.PlayCustomSound(Sound.Type.Success);
                        CustomToast.DispatchNotification(this, GetString(Resource.String.entry_accepted), Sound.Type.Success);
                        proceed();
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Warning);
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetMessage(GetString(Resource.String.docket_not_belongs_to_this_row));
                        alert.SetTitle(GetString(Resource.String.warning));
                        alert.SetCancelable(true);
                        alert.SetPositiveButton(GetString(Resource.String.yes), (senderAlert, args) =>
                        {
                            proceed();
                        });
                        alert.SetNegativeButton(GetString(Resource.String.no), (senderAlert, args) =>
                        {
                            //nothing
                        });
                        alert.Create().Show();
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    CustomToast.DispatchNotification(this, GetString(Resource.String.error) + " " + GetString(Resource.String.docket_not_yet_allocated_to) + " " + GetString(Resource.String.row),
                        Sound.Type.Success);
                }
            }
            else
            {
                // A null result or an id of 0 or less means the barcode is unknown.
                CustomToast.DispatchNotification(this, GetString(Resource.String.error) + " " + GetString(Resource.String.barcode_not_exists), Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }
            pgbar.Visibility = ViewStates.Gone;
        }

        private void proceed()
        {
            // _Row is sent whole as JSON under "data". Finish removes this screen, so Back from
            // the check screen does not return here.
            var data = JsonConvert.SerializeObject(_Row);
            Intent intent = new Intent(this, typeof(Yard_DocketcheckActivity));
            intent.PutExtra("data", data);
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.fadeIn, Resource.Animation.fadeOut);
            Finish();
        }

        /// <summary>
        /// Defined the working of Back(#) Button.
        /// </summary>
        public override void OnBackPressed()
        {
            // An open navigation drawer is closed first, so the next Back press leaves the screen.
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
        /// Export exposes the method to Java under the name Scan, so a view's onClick in the layout
        /// can call it. The scanner's result comes back through OnActivityResult.
        /// </summary>
        [Java.Interop.Export("Scan")]
        public void Scan(View v)
        {
            Intent intent = new Intent(this, typeof(LMSMobile.ScaleManagement.Scale_ScannerActivity));
            StartActivityForResult(intent, 0);
        }
    }
}
