/*
 * Scans a log barcode, looks the log up, and changes its log specification, with an option to move
 * the log to another row. Pressing Enter in the scan field runs ValidateTicket, which fetches the
 * log, stores it in _log, shows it through binddata and loads the principal's specifications into
 * the spinner. Choosing a different specification shows the regrade button. Tapping that button
 * checks the log's effective SED against the grade's range, then runs regradeLog. regradeLog calls
 * the regrade service and, on a zero result, updates _log and redraws the details.
 */
using Android.App;
using Android.OS;
using AndroidX.DrawerLayout.Widget;
using AndroidX.AppCompat.App;
using LMSMobile.Classes;
using System;
using Android.Widget;
using Android.Content;
using System.Collections.Generic;
using Android.Views;
using System.Linq;
using System.Globalization;
using LMSShared.Model;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Yard_RegradeActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;

        ListView lstLoginfo;
        EditText txt_scan;
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        TextView lbllogspec;
        /// <summary>
        /// Set when a scan starts and cleared when ValidateTicket finishes, so an Enter pressed
        /// while a lookup is pending is ignored.
        /// </summary>
        bool ticketscanned = false;
        /// <summary>
        /// Read once from the launching intent. It chooses the title and the lookup service in
        /// ValidateTicket, and it is passed through to every regrade call.
        /// </summary>
        bool Quality = false;
        ProgressBar pgbar;
        Spinner cmblogspec;
        /// <summary>
        /// Filled by GetLogspecforprincipal. The spinner handler and the button click both look
        /// specifications up here by ID, so it must be loaded before either of them runs.
        /// </summary>
        List<LogSpecificationForMobile> logspecs;
        /// <summary>
        /// Holds the currently scanned log. It is replaced on each accepted scan and patched in
        /// place after a successful regrade, so later comparisons use the new specification ID.
        /// </summary>
        LogSearchResult _log;
        Button btnRegrade;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.LMS_RegradeDialog);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

            lstLoginfo = FindViewById<ListView>(Resource.Id.lstLoginfo);

            lbllogspec = FindViewById<TextView>(Resource.Id.lbllogspec);
            lbllogspec.Text = GetString(Resource.String.lbl_new) + " " + GetString(Resource.String.lbl_logspec);


            txt_scan = FindViewById<EditText>(Resource.Id.txt_scan);

            btnRegrade = FindViewById<Button>(Resource.Id.btnRegrade);

            txt_scan.KeyPress += Txt_scan_KeyPress;

            Quality = Intent.GetBooleanExtra("quality", false);
            if (Quality)
            {
                CommonHeader header = new CommonHeader(this, GetString(Resource.String.lbl_qc) + " " + GetString(Resource.String.lbl_changelogspec), drawerLayout, false);
            }
            else
            {
                CommonHeader header = new CommonHeader(this, GetString(Resource.String.lbl_changelogspec), drawerLayout, false);
            }
            pgbar = FindViewById<ProgressBar>(Resource.Id.pbHeaderProgress);


            cmblogspec = FindViewById<Spinner>(Resource.Id.cmblogspec);
            cmblogspec.ItemSelected += Cmblogspec_ItemSelected;
            // Keeps the on-screen keyboard hidden when this window takes focus.
            Window.SetSoftInputMode(Android.Views.SoftInput.StateAlwaysHidden);
        }

        /// <summary>
        /// The Export attribute exposes this method to Java under this name, so it can be bound as
        /// a click handler by name instead of through a C# event subscription.
        /// </summary>
        [Java.Interop.Export("btnRegradeClicked")]
        public void btnRegradeClicked(View v)
        {
            Java.Lang.Object selectedItem = cmblogspec.SelectedItem;

            CustomList logspecobj = selectedItem as CustomList;
            // The placeholder first entry has ID -1, so choosing it does nothing here.
            if (logspecobj != null && logspecobj.ID > 0)
            {
                LogSpecificationForMobile logspec = logspecs.Where(ls => ls.ID == logspecobj.ID).FirstOrDefault();
                // Picking the specification the log already has does nothing.
                if (logspec != null && _log.LogSpecificationID != logspec.ID)
                {
                    // Example: a log with an effective SED of 35 cm against a grade range of 20 to
                    // 30 falls outside the range, so the user must answer Yes before regradeLog
                    // runs. When the SED is inside the range, this confirmation is skipped.
                    if (_log.AvgSEDinCM < logspec.Grade.GradeMinSED || _log.AvgSEDinCM > logspec.Grade.GradeMaxSED)
                    {
                        sound.PlayCustomSound(Sound.Type.Warning);

                        AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                        dialog.SetMessage(GetString(Resource.String.msg_changelogspecwithsedmismatch));
                        dialog.SetTitle(GetString(Resource.String.lbl_logspecification));
                        dialog.SetCancelable(true);
                        dialog.SetPositiveButton(GetString(Resource.String.lbl_yes), delegate (object senderAlert, DialogClickEventArgs args) { regradeLog(logspec); });
                        // No leaves the log unchanged.
                        dialog.SetNegativeButton(GetString(Resource.String.lbl_no), delegate (object senderAlert, DialogClickEventArgs args) { });
                        dialog.Create();
                        dialog.Show();
                    }
                    else
                    {
                        regradeLog(logspec);
                    }
                }
            }
        }

        /// <summary>
        /// Runs whenever the spinner selection changes, including when a newly bound adapter
        /// selects its first row. The button is shown only for a real specification that differs
        /// from the log's current one, using the same checks as btnRegradeClicked.
        /// </summary>
        private void Cmblogspec_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Java.Lang.Object selectedItem = cmblogspec.SelectedItem;

            CustomList logspecobj = selectedItem as CustomList;
            if (logspecobj != null && logspecobj.ID > 0)
            {
                LogSpecificationForMobile logspec = logspecs.Where(ls => ls.ID == logspecobj.ID).FirstOrDefault();
                if (logspec != null && _log.LogSpecificationID != logspec.ID)
                {
                    btnRegrade.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnRegrade.Visibility = ViewStates.Gone;
                }

            }
            else
            {
                btnRegrade.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Asks whether to also move the log. The positive button opens a second dialog holding a
        /// MoveLog view and sends the regrade with the chosen target row and the move flag true.
        /// The negative button sends the regrade at once with row 0 and the move flag false. Both
        /// paths treat a result of 0 as success and show any other result as an error code.
        /// </summary>
        private void regradeLog(LogSpecificationForMobile logspec)
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
            dialog.SetMessage(GetString(Resource.String.msg_changelogspec));
            dialog.SetTitle(GetString(Resource.String.lbl_changelogspec) + "?");
            dialog.SetCancelable(true);
            dialog.SetPositiveButton(GetString(Resource.String.lbl_changebelow), delegate
            {
                MoveLog frm = new MoveLog(this, logspec.ID);

                AlertDialog.Builder diag = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
                diag.SetTitle(GetString(Resource.String.lbl_change) + " " + GetString(Resource.String.lbl_position));
                diag.SetCancelable(true);

                // The MoveLog view supplies the dialog's content, and its TargetRowID is read when
                // Change is tapped.
                diag.SetView(frm.masterlayout);
                diag.SetPositiveButton(GetString(Resource.String.lbl_change), async delegate
                {
                    // If no row has been chosen (TargetRowID of 0 or less), the dialog just closes
                    // and no request is sent.
                    if (frm.TargetRowID > 0)
                    {
                        int result = await WebService.RegradeLog(_log.ID.Value, _log.AvgSEDinCM, logspec.ID, frm.TargetRowID, true, Quality);

                        if (result == 0)
                        {
                            // success
                            sound.PlayCustomSound(Sound.Type.Success);
                            customToast.DispatchNotification(this, _log.Barcode + " " + GetString(Resource.String.msg_changelogspecnoyuiscreenok), Sound.Type.Success);
                            // Copies the new specification's fields into _log, so binddata shows
                            // them and a later spinner choice or button tap compares against the
                            // new ID. Missing lengths become 0.
                            _log.LogSpecificationID = logspec.ID;
                            _log.Species = logspec.Species.ShortCode;
                            _log.Grade = logspec.Grade.ShortCode;
                            _log.SaleLength = logspec.SaleLength.GetValueOrDefault();
                            _log.CutLength = logspec.CutLength.GetValueOrDefault();
                            _log.Treatment = logspec.Treatment.ShortCode;
                            _log.UOM = logspec.UOM.FullName;
                            binddata();
                        }
                        else
                        {
                            // error
                            sound.PlayCustomSound(Sound.Type.Error);
                            // The numeric result is appended to the message. For example, a result
                            // of 2 shows the error text followed by " 2".
                            customToast.DispatchNotification(this, _log.Barcode + " " + GetString(Resource.String.msg_errorchangelogspec) + " " + result, Sound.Type.Error);
                        }
                    }
                });
                diag.SetNegativeButton(GetString(Resource.String.lbl_cancel), delegate
                {

                });
                diag.Create();
                diag.Show();
            });
            dialog.SetNegativeButton(GetString(Resource.String.lbl_cancel), delegate
            {
                //Change without move
                Action SetTicket = (async () =>
                {
                    int result = await WebService.RegradeLog(_log.ID.Value, _log.AvgSEDinCM, logspec.ID, 0, false, Quality);

                    if (result == 0)
                    {
                        // success
                        sound.PlayCustomSound(Sound.Type.Success);
                        customToast.DispatchNotification(this, _log.Barcode + " " + GetString(Resource.String.msg_changelogspecok), Sound.Type.Success);
                        _log.LogSpecificationID = logspec.ID;
                        _log.Species = logspec.Species.ShortCode;
                        _log.Grade = logspec.Grade.ShortCode;
                        _log.SaleLength = logspec.SaleLength.GetValueOrDefault();
                        _log.CutLength = logspec.CutLength.GetValueOrDefault();
                        _log.Treatment = logspec.Treatment.ShortCode;
                        _log.UOM = logspec.UOM.FullName;
                        binddata();
                    }
                    else
                    {
                        // error
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, _log.Barcode + " " + GetString(Resource.String.msg_errorchangelogspec) + " " + result, Sound.Type.Error);
                    }
                });
                SetTicket();

            });
            dialog.Create();
            dialog.Show();
        }



        /// <summary>
        /// Only Enter starts a lookup, and only when no lookup is in progress and the field holds
        /// non-blank text.
        /// </summary>
        private void Txt_scan_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter)
            {
                if (ticketscanned == false && !string.IsNullOrWhiteSpace(txt_scan.Text))
                {
                    ticketscanned = true;
                    // Normalises the scan, so " ab 12" becomes "AB12". The cleaned text is written
                    // back to the field before the lookup starts.
                    var someText = txt_scan.Text.Replace(" ", "").ToUpper();
                    txt_scan.Text = someText;
                    ValidateTicket(someText);
                }
            }
            // Left unhandled so the EditText still processes the key in its usual way.
            e.Handled = false;
        }

        /// <summary>
        /// Declared async void, so the key handler does not wait for it. ticketscanned stays true
        /// until the end, which blocks overlapping scans.
        /// </summary>
        private async void ValidateTicket(string _brCode)
        {
            try
            {

                pgbar.Visibility = ViewStates.Visible;

                // The normal path checks conditions in order, and the first one that matches wins:
                // missing volume, then a docket status below 6, then status 3 (rejected). Only a
                // log that passes all three checks becomes _log.
                if (!Quality)
                {
                    LogSearchResult returnobj = await WebService.LogsSearchByBarcodeMobile(_brCode);
                    if (returnobj != null && returnobj.ID > 0)
                    {
                        if (returnobj.Volume == null)
                        {
                            string barcodeexc = returnobj.Barcode + " " + GetString(Resource.String.msg_logmismatchforvolume);
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, barcodeexc, Sound.Type.Error); 
                        }
                        else if (returnobj.DocketStatusID < 6)
                        {
                            string barcodeexc = returnobj.Barcode + " " + GetString(Resource.String.msg_docketnotreceived);
                            customToast.DispatchNotification(this, barcodeexc, Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);
                        }
                        else if (returnobj.StatusID == 3)
                        {
                            string barcode = returnobj.Barcode + " " + GetString(Resource.String.lbl_rejected);
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, barcode, Sound.Type.Error);
                        }
                        else
                        {
                            _log = returnobj;
                            binddata();
                            sound.PlayCustomSound(Sound.Type.Success);
                            lbllogspec.Visibility = ViewStates.Visible;
                            cmblogspec.Visibility = ViewStates.Visible;
                            // Loads the specifications after the details are shown. The spinner
                            // fills in when that request completes.
                            GetLogspecforprincipal(_log.PrincipalID);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.lbl_logwithbarcode) + " " + _brCode + " " + GetString(Resource.String.msg_notfoundDB), Sound.Type.Error);
                    }
                }
                else
                {
                    // The quality path has none of those checks: any QC log with a positive LogID
                    // is accepted. Its fields are copied into a LogSearchResult so the rest of the
                    // class works with one type. EFFSED becomes AvgSEDinCM, which is the value
                    // later compared with the grade's SED range.
                    QCLog returnobj = await WebService.GetQCLog(_brCode);
                    if (returnobj != null && returnobj.LogID > 0)
                    {
                        _log = new LogSearchResult
                        {
                            ID = returnobj.ID,
                            ActualLength = returnobj.ActualLength,
                            CutLength = returnobj.CutLength,
                            PrincipalID = returnobj.PrincipalID,
                            RejectCodeID = returnobj.RejectCodeID,
                            AvgSEDinCM = returnobj.EFFSED,
                            LogSpecificationID = returnobj.LogSpecificationID,
                            Species = returnobj.Species,
                            Grade = returnobj.Grade,
                            Treatment = returnobj.Treatment,
                            SaleLength = returnobj.SaleLength,
                            DocketNumber = returnobj.DocketNumber,
                            SED1inCM = returnobj.SED1,
                            SED2inCM = returnobj.SED2,
                            Status = returnobj.Status,
                            Barcode = returnobj.Barcode,
                            StatusID = returnobj.StatusID.GetValueOrDefault(),
                            UOM = returnobj.UOM
                        };

                        binddata();
                        sound.PlayCustomSound(Sound.Type.Success);
                        lbllogspec.Visibility = ViewStates.Visible;
                        cmblogspec.Visibility = ViewStates.Visible;
                        GetLogspecforprincipal(returnobj.PrincipalID);
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.lbl_logwithbarcode) + " " + _brCode + " " + GetString(Resource.String.msg_notfoundDB), Sound.Type.Error);
                    }
                }
            }
            catch (Exception)
            {

            }
            // Runs on every outcome, including a caught exception. It clears the field, allows the
            // next scan and hides the progress bar.
            txt_scan.Text = "";
            ticketscanned = false;
            pgbar.Visibility = ViewStates.Gone;
        }

        private void binddata()
        {
            // Status IDs other than 1 to 4 keep the fixed text "Received".
            string status = "Received";
            switch (_log.StatusID)
            {
                case 1:
                    status = GetString(Resource.String.lbl_ok);
                    break;
                case 2:
                    status = GetString(Resource.String.lbl_regrade);
                    break;
                case 3:
                    status = GetString(Resource.String.lbl_rejected);
                    break;
                case 4:
                    status = GetString(Resource.String.lbl_preventdupatt);
                    break;
            }

            // Builds seven label/value rows. The specification row joins species, grade, treatment
            // and sale length with colons. Sale length is formatted with the en-NZ culture, so 4.9
            // reads "4.9" whatever the device locale is.
            List<CustomList> lst = new List<CustomList>
            {
            new CustomList
            {
                Displaydata = new string[] { GetString(Resource.String.lbl_barcode) + ":", _log.Barcode },
                ItemType=CustomList.ListType.LogLookup
            },
            new CustomList
            {
                Displaydata = new string[] { GetString(Resource.String.lbl_docket) + ":", _log.DocketNumber },
                ItemType=CustomList.ListType.LogLookup
            },
            new CustomList
            {
                Displaydata = new string[] { GetString(Resource.String.lbl_logspec) + ":", _log.Species + ":" + _log.Grade + ":" + _log.Treatment + ":" + (_log.SaleLength.ToString(CultureInfo.GetCultureInfo("en-NZ"))) },
                ItemType=CustomList.ListType.LogLookup
            },
            new CustomList
            {
                Displaydata = new string[] { GetString(Resource.String.lbl_status) + ":", status },
                ItemType=CustomList.ListType.LogLookup
            },
            new CustomList
            {
                Displaydata = new string[] { GetString(Resource.String.lbl_sed1) + " " + GetString(Resource.String.lbl_cm) + ":", _log.SED1inCM.ToString() },
                ItemType=CustomList.ListType.LogLookup
            },
            new CustomList
            {
                Displaydata = new string[] { GetString(Resource.String.lbl_sed2) + " " + GetString(Resource.String.lbl_cm) + ":", _log.SED2inCM.ToString() },
                ItemType=CustomList.ListType.LogLookup
            },
            new CustomList
            {
                Displaydata = new string[] { GetString(Resource.String.lbl_eff) + " " + GetString(Resource.String.lbl_cm) + ":", _log.AvgSEDinCM.ToString() },
                ItemType=CustomList.ListType.LogLookup
            }
            };

            // A new adapter is built on each call, so the list always reflects _log's current
            // values.
            var lstAdapter = new LstAdapter(this, lst);
            lstLoginfo.Adapter = lstAdapter;
        }

        /// <summary>
        /// Replaces both logspecs and the spinner adapter with the specifications for the given
        /// principal.
        /// </summary>
        private async void GetLogspecforprincipal(int principalId)
        {
            logspecs = await WebService.GetLogSpecificationsByPrincipal(principalId, 0);
            List<CustomList> lstlogspec = new List<CustomList>
            {
                new CustomList
                {
                    // A placeholder at position 0 with ID -1. Both handlers reject IDs of 0 or
                    // less, so the button stays hidden until a real specification is picked.
                    ID=-1,
                    Displaydata=new string[] {"-"+GetString(Resource.String.lbl_change).ToUpper()+"-"},
                    ItemType = CustomList.ListType.ScanMode
                }
            };


                        // Sorted by species code, then grade code, then sale length, so entries
                        // with the same species and grade sit together.
                        foreach (var logspec in logspecs.OrderBy(s => s.Species.ShortCode).ThenBy(g => g.Grade.ShortCode).ThenBy(l => l.SaleLength))
                        {
                            lstlogspec.Add(new CustomList
                            {
                                ID = logspec.ID,
                                Displaydata = new string[] { logspec.ConcatenateLogspec },
                                ItemType = CustomList.ListType.ScanMode
                            });
                        }

            var lstAdapter = new LstAdapter(this, lstlogspec);
            cmblogspec.Adapter = lstAdapter;
        }

        public override void OnBackPressed()
        {
            // As on the menu screen, an open drawer is closed first, and only a back press with
            // the drawer closed leaves the screen.
            if (drawerLayout.IsDrawerOpen((int)Android.Views.GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)Android.Views.GravityFlags.Start);

            }
            else
            {
                base.OnBackPressed();
            }
        }

    }
}
