/*
 * Regrades a docket: the user scans a docket barcode, the docket is fetched and checked, and a
 * two-step button lets them pick a new log specification and then confirm it. ValidateTicket loads
 * the summary into the Docket field and accepts only today's completed dockets. For delivery
 * dockets it also loads the first row into the row field. btnRegradeClicked uses newlogspecset to
 * tell the select step from the confirm step and sends Docket and row to the regrade service. A
 * successful scan resets the button to its select step, failed checks hide it, and the scan box is
 * cleared once validation ends.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Docket_DocketRegradeActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private ListView lstLoginfo;
        private EditText txt_scan;
        private TextView lbllogspec, lblnewlogspec;
        /// <summary>
        /// Blocks a second Enter from starting validation while one is in progress; ValidateTicket
        /// clears it when it ends.
        /// </summary>
        bool ticketscanned = false;
        private ProgressBar pgbar;
        /// <summary>
        /// Log specification picked in the dialog. It is read on the confirm click and compared
        /// with the docket's current specification.
        /// </summary>
        private LogSpecificationForMobile logspec;
        private Sound sound = new Sound();
        private CustomToast customToast = new CustomToast();
        /// <summary>
        /// Docket from the last scan. ValidateTicket overwrites it, possibly with null, and the
        /// regrade click checks it before use.
        /// </summary>
        Docketsummary Docket = new Docketsummary();
        /// <summary>
        /// Row sent with the regrade request. It is set only when a delivery docket is scanned, so
        /// other dockets send whatever value it already holds.
        /// </summary>
        Row row = new Row();
        Button btnRegrade;
        /// <summary>
        /// False means the next button click opens the spec picker; true means the next click
        /// confirms the regrade.
        /// </summary>
        bool newlogspecset;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Docket_DocketRegrade);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            lstLoginfo = FindViewById<ListView>(Resource.Id.lstLogInfo);
            lbllogspec = FindViewById<TextView>(Resource.Id.lblOldLogspec);
            lblnewlogspec = FindViewById<TextView>(Resource.Id.lblNewLogspec);
            txt_scan = FindViewById<EditText>(Resource.Id.txtScan);
            btnRegrade = FindViewById<Button>(Resource.Id.btnRegrade);
            txt_scan.KeyPress += Txt_scan_KeyPress;
            CommonHeader cm = new CommonHeader(this, GetString(Resource.String.docket_menu_Regrade), drawerLayout, false, false);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        /// <summary>
        /// Only Enter with non-blank text, and with no validation running, starts a lookup. The
        /// barcode is stripped of spaces and upper-cased before use, so " ab 12 " is looked up as
        /// "AB12", and the cleaned text is written back to the box.
        /// </summary>
        private void Txt_scan_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && ticketscanned == false && !String.IsNullOrWhiteSpace(txt_scan.Text))
            {
                string strbarocde = txt_scan.Text;
                strbarocde = strbarocde.Replace(" ", "");
                strbarocde = strbarocde.ToUpper();
                txt_scan.Text = strbarocde;
                ticketscanned = true;
                ValidateTicket(strbarocde);
            }
            // Leaving Handled false lets the EditText process each key normally, so typed
            // characters still appear in the box.
            e.Handled = false;
        }

        /// <summary>
        /// Does nothing unless the last scan produced a docket with an ID above zero. The first
        /// click shows the spec picker. The second click sends the regrade, but only if the chosen
        /// spec differs from the docket's current one.
        /// </summary>
        [Java.Interop.Export("btnRegradeClicked")]
        public async void btnRegradeClicked(View v)
        {
            if (Docket != null)
            {
                if (Docket.ID > 0)
                {
                    if (newlogspecset == false)
                    {
                        // The progress bar stays visible while the picker is open and is hidden by
                        // either dialog button.
                        pgbar.Visibility = ViewStates.Visible;
                        SelectLogspecification ls = new SelectLogspecification(this, null);
                        var alert = new Android.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                        alert.SetTitle(this.GetString(Resource.String.docket_select_logspecification));
                        alert.SetCancelable(true);
                        alert.SetView(ls.masterlayout);
                        alert.SetPositiveButton(this.GetString(Resource.String.btn_select), delegate (object senderAlert, Android.Content.DialogClickEventArgs args)
                        {
                            // Choosing a spec switches the button to Confirm and shows both
                            // labels. The old-spec label text is built only from resource strings.
                            logspec = ls.lspec;
                            lblnewlogspec.Text = ls.lspec.ConcatenateLogspec;
                            pgbar.Visibility = ViewStates.Gone;
                            btnRegrade.Text = this.GetString(Resource.String.doker_btn_Confirm);
                            lbllogspec.Visibility = ViewStates.Visible;
                            lbllogspec.Text = this.GetString(Resource.String.docket_old_logspec) + " " + this.GetString(Resource.String.docket_log_specification);
                            lblnewlogspec.Visibility = ViewStates.Visible;
                            newlogspecset = true;
                        });
                        alert.SetNegativeButton(this.GetString(Resource.String.btn_discard), delegate (object senderAlert, Android.Content.DialogClickEventArgs args)
                        {
                            pgbar.Visibility = ViewStates.Gone;
                        });
                        Android.App.Dialog dialog = alert.Create();
                        dialog.Show();
                    }

                    else
                    {
                        // Picking the spec the docket already has is rejected and the button goes
                        // back to its select step, so the user must pick again.
                        if (Docket.LogSpecificationID != logspec.ID)
                        {
                            // The in-memory docket is updated before the call, so the request
                            // carries the new spec ID.
                            Docket.LogSpecificationID = logspec.ID;
                            int status = await WebService.RegradeDocket(Docket, row);
                            string strmessage = "";
                            // A status of 0 means success; the button is then hidden, which stops
                            // a repeat submission until the next scan. Any other value is appended
                            // to the save-failed text: for example, a status of 3 gives that
                            // message followed by " 3".
                            if (status == 0)
                            {
                                sound.PlayCustomSound(Sound.Type.Success);
                                strmessage = this.GetString(Resource.String.regraded);
                                customToast.DispatchNotification(this, strmessage, Sound.Type.Success);
                                btnRegrade.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                strmessage = string.Format("{0} {1}", this.GetString(Resource.String.docket_savefailed), status);
                                customToast.DispatchNotification(this, strmessage, Sound.Type.Error);
                            }

                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            string strmessage = this.GetString(Resource.String.select_new_logspec);
                            customToast.DispatchNotification(this, strmessage, Sound.Type.Error);
                            btnRegrade.Text = this.GetString(Resource.String.docket_regrade);
                            newlogspecset = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the docket for the barcode and decides whether it can be regraded. The code after
        /// the try block always runs, so the scan box is cleared, the scan lock released, and the
        /// progress bar and spec labels hidden, whether validation succeeds, fails or throws.
        /// </summary>
        private async void ValidateTicket(string _brCode)
        {
            try
            {

                pgbar.Visibility = ViewStates.Visible;
                Docket = await WebService.GetDeliveryDocketSummaryMobile(_brCode);
                string strmessage = "";
                if (Docket != null && Docket.ID > 0)
                {
                    // Only dockets whose scale date falls on the device's current date are
                    // accepted; any other day shows the scan-today's-docket error.
                    if (Docket.ScaleDate.Value.Date == DateTime.Now.Date)
                    {
                        // Dispatched, Picked, Ready, Processing and OnHold dockets are refused as
                        // still in progress. Complete is the only status that can be regraded, and
                        // any other status counts as an invalid search.
                        switch (Docket.StatusID)
                        {
                            case (int)DocketStatus.Dispatched:
                            case (int)DocketStatus.Picked:
                            case (int)DocketStatus.Ready:
                            case (int)DocketStatus.Processing:
                            case (int)DocketStatus.OnHold:
                                btnRegrade.Visibility = ViewStates.Gone;
                                sound.PlayCustomSound(Sound.Type.Error);
                                strmessage = this.GetString(Resource.String.search_docket_progress);
                                customToast.DispatchNotification(this, strmessage.ToUpper(), Sound.Type.Error);
                                break;
                            case (int)DocketStatus.Complete:
                                List<CustomList> customdatalist = new List<CustomList>();
                                customdatalist.Add(new CustomList { Displaydata = new[] { this.GetString(Resource.String.barcode) + ":", _brCode }, ItemType = CustomList.ListType.LogLookup });
                                customdatalist.Add(new CustomList { Displaydata = new[] { this.GetString(Resource.String.docket_number) + ":", Docket.DocketNumber }, ItemType = CustomList.ListType.LogLookup });
                                // The spec is shown as Species, Grade, Treatment and SaleLength
                                // joined with colons.
                                customdatalist.Add(new CustomList { Displaydata = new[] { this.GetString(Resource.String.docket_log_specification) + ":", Docket.Species + ":" + Docket.Grade + ":" + Docket.Treatment + ":" + Docket.SaleLength }, ItemType = CustomList.ListType.LogLookup });
                                LstAdapter adapterdata = new LstAdapter(this, customdatalist);
                                lstLoginfo.Adapter = adapterdata;
                                // A delivery docket also needs its first row from the service. The
                                // button is hidden first and shown again only if that row exists
                                // with an ID above zero; otherwise it stays hidden with no
                                // message.
                                if (Docket.IsDelivery)
                                {
                                    btnRegrade.Visibility = ViewStates.Gone;
                                    List<Row> rows = await WebService.GetRowsByDocket(Docket.ID.Value);
                                    if (rows != null)
                                    {
                                        row = rows.FirstOrDefault();
                                        if (row != null)
                                        {
                                            if (row.ID > 0)
                                            {
                                                sound.PlayCustomSound(Sound.Type.Success);
                                                btnRegrade.Visibility = ViewStates.Visible;
                                                lstLoginfo.Visibility = ViewStates.Visible;
                                                btnRegrade.Text = this.GetString(Resource.String.docket_regrade);
                                                newlogspecset = false;

                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A non-delivery docket is ready at once, and row is left as
                                    // it was.
                                    sound.PlayCustomSound(Sound.Type.Success);
                                    btnRegrade.Visibility = ViewStates.Visible;
                                    lstLoginfo.Visibility = ViewStates.Visible;
                                    btnRegrade.Text = this.GetString(Resource.String.docket_regrade);
                                    newlogspecset = false;

                                }
                                break;
                            default:
                                sound.PlayCustomSound(Sound.Type.Error);
                                strmessage = this.GetString(Resource.String.docket_invalid_search);
                                btnRegrade.Visibility = ViewStates.Gone;
                                customToast.DispatchNotification(this, strmessage, Sound.Type.Error);
                                break;
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        strmessage = this.GetString(Resource.String.scantodaysdocket) ?? "";
                        customToast.DispatchNotification(this, strmessage.ToUpper(), Sound.Type.Error);
                        btnRegrade.Visibility = ViewStates.Gone;
                    }

                }
                else
                {
                    // A null docket, or one with an ID of zero or less, counts as not found.
                    sound.PlayCustomSound(Sound.Type.Error);
                    strmessage = this.GetString(Resource.String.nodocket) + " " + this.GetString(Resource.String.barcode);
                    customToast.DispatchNotification(this, strmessage.ToUpper(), Sound.Type.Error);
                    btnRegrade.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception)
            {
            }
            // Runs after success, after failure and after any caught exception. Hiding the spec
            // labels here means every new scan starts without a pending spec shown.
            txt_scan.Text = "";
            ticketscanned = false;
            pgbar.Visibility = ViewStates.Gone;
            lbllogspec.Visibility = ViewStates.Gone;
            lblnewlogspec.Visibility = ViewStates.Gone;

        }

        /// <summary>
        /// Closes an open start-side drawer before allowing the default back handling.
        /// </summary>
        public override void OnBackPressed()
        {
            if (this.drawerLayout.IsDrawerOpen((int)Android.Views.GravityFlags.Start))
            {
                this.drawerLayout.CloseDrawer((int)Android.Views.GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
