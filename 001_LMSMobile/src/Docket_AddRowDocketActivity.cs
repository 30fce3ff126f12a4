/*
 * Builds a new delivery docket on an Android screen through a chain of choices. Picking a
 * principal opens a log-specification dialog, and the chosen spec fills the yard spinner from a
 * cache of yards that grows over the screen's life, fetching from the web service only on a cache
 * miss. Picking a yard loads that yard's open rows that belong to the chosen spec or to specs
 * linked with it. Save checks every field in turn, sends the docket once, and, when a log count
 * was entered, hands the docket to the ticket-allocation screen. The chosen spec, the yard cache
 * and the docket object are the state these handlers share.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Docket_AddRowDocketActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        EditText txtDocketnumber;
        EditText txtLogCount;
        EditText txtScaleRate;
        Spinner cmbPrincipal, cmbYard, cmbRow;
        TextView lblLogspec;
        ProgressBar pb_lookup;
        Sound sound = new Sound();
        CustomToast CustomToast = new CustomToast();

        /// <summary>
        /// Holds the spec chosen in the dialog; every handler treats it as chosen only when its ID
        /// is above zero, and the principal placeholder resets it to a fresh instance.
        /// </summary>
        LogSpecificationForMobile lspec = new LogSpecificationForMobile();
        /// <summary>
        /// Docket being built by save. It is sent only while its ID is below zero, and the "id"
        /// from the server reply is written back into it, so a reply with a non-negative id stops
        /// later taps from sending again.
        /// </summary>
        Docketsummary dd = new Docketsummary();
        /// <summary>
        /// Cache of yards shared across spec changes; getyards appends to it and nothing here
        /// removes entries, so yards of earlier specs stay in it.
        /// </summary>
        List<Yard> yards = new List<Yard>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Docket_AddRowDocketLayout);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            new CommonHeader(this, GetString(Resource.String.title_activity_new_docket), drawerLayout, false, false);

            txtDocketnumber = FindViewById<EditText>(Resource.Id.txtDocketnumber);
            txtLogCount = FindViewById<EditText>(Resource.Id.txtLogCount);
            txtScaleRate = FindViewById<EditText>(Resource.Id.txtScaleRate);
            cmbPrincipal = FindViewById<Spinner>(Resource.Id.cmbPrincipal);
            var principalList = new List<CustomList>();
            // Entry at position 0 with ID -1 is the "nothing chosen" placeholder; every handler
            // accepts only IDs above zero, so selecting it takes the reset path.
            principalList.Add(new CustomList { ID = -1, Displaydata = new string[] { "-" + GetString(Resource.String.btnScanMode).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode });
            // Only companies both enabled at and located at the user's last location are offered,
            // sorted by name; LastLocationId.Value requires that location to be set, or it throws
            // InvalidOperationException.
            foreach (UserCompany uc in MainActivity.CurrentUser.UserCompanyList.Where(uc => uc.EnabledLocationId == MainActivity.CurrentUser.LastLocationId.Value && uc.LocationID == MainActivity.CurrentUser.LastLocationId.Value).OrderBy(p => p.FullName))
            {
                // A company with no ID becomes 0, which the selection handler rejects like the
                // placeholder.
                principalList.Add(new CustomList { ID = uc.ID ?? 0, Displaydata = new string[] { uc.FullName }, ItemType = CustomList.ListType.ScanMode });
            }
            LstAdapter gAdapter = new LstAdapter(this, principalList);
            cmbPrincipal.Adapter = gAdapter;
            // When the spinner reports its starting position, the placeholder's ID sends that
            // first call to the reset branch, so no dialog opens on start.
            cmbPrincipal.ItemSelected += CmbPrincipal_ItemSelected;

            cmbYard = FindViewById<Spinner>(Resource.Id.cmbYard);
            cmbYard.ItemSelected += CmbYard_ItemSelected;

            cmbRow = FindViewById<Spinner>(Resource.Id.cmbRow);

            lblLogspec = FindViewById<TextView>(Resource.Id.lblLogspec);
            lblLogspec.Click += LblLogspec_Click;

            pb_lookup = FindViewById<ProgressBar>(Resource.Id.pb_lookup);

            // Default number uses the yyyyMMdd-HHmmss pattern; save later uppercases it and drops
            // the hyphen, since only letters and digits are kept.
            txtDocketnumber.Text = DateTime.Now.ToString("yyyyMMdd-HHmmss");
        }

        /// <summary>
        /// Reopens the spec dialog for the current principal with the current spec preselected; it
        /// does nothing until both a spec and a real principal are chosen.
        /// </summary>
        void LblLogspec_Click(object sender, EventArgs e)
        {
            if (lspec != null && lspec.ID > 0)
            {
                if (cmbPrincipal.SelectedItem is CustomList principal && principal.ID > 0)
                {
                    pb_lookup.Visibility = ViewStates.Visible;

                    SelectLogspecification ls = new SelectLogspecification(this, new UserCompany { ID = principal.ID, FullName = principal.Displaydata[0] }, lspec);
                    Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                    builder.SetTitle(GetString(Resource.String.btnP6_LogSpec));
                    builder.SetCancelable(true);
                    builder.SetView(ls.masterlayout);
                    builder.SetPositiveButton(GetString(Resource.String.btnScanMode), async delegate
                    {
                        // Yards are rebuilt only when a different spec is picked; confirming the
                        // same spec just hides the progress bar.
                        if (ls.lspec.ID != lspec.ID)
                        {
                            lspec = ls.lspec;
                            lblLogspec.Text = ls.lspec.ConcatenateLogspec;
                            // The scale rate lands in an editable field, and save re-parses it as
                            // a whole-number percentage, so a non-integer value here fails
                            // validation later.
                            txtScaleRate.Text = lspec.ScaleRate.ToString() ?? "";
                            // getyards hides the progress bar itself once the yard list is set.
                            await getyards();
                        }
                        pb_lookup.Visibility = ViewStates.Gone;
                    });
                    builder.SetNegativeButton(GetString(Resource.String.Cancel), delegate
                    {
                        pb_lookup.Visibility = ViewStates.Gone;
                    });
                    builder.Create().Show();
                }
            }
        }

        /// <summary>
        /// Choosing a real principal opens the spec dialog with no preselection; choosing the
        /// placeholder clears the spec and both dependent spinners.
        /// </summary>
        void CmbPrincipal_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var o = cmbPrincipal.SelectedItem;
            if (o is CustomList principal && principal.ID > 0)
            {
                pb_lookup.Visibility = ViewStates.Visible;

                SelectLogspecification ls = new SelectLogspecification(this, new UserCompany { ID = principal.ID, FullName = principal.Displaydata[0] });
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                builder.SetTitle(GetString(Resource.String.btnP6_LogSpec));
                builder.SetCancelable(true);
                builder.SetView(ls.masterlayout);
                builder.SetPositiveButton(GetString(Resource.String.btnScanMode), async delegate
                {
                    // Unlike the label-click path, the yard list is rebuilt even when the same
                    // spec is chosen again.
                    lspec = ls.lspec;
                    lblLogspec.Text = ls.lspec.ConcatenateLogspec;
                    txtScaleRate.Text = lspec.ScaleRate.ToString() ?? "";
                    await getyards();
                });
                builder.SetNegativeButton(GetString(Resource.String.Cancel), delegate
                {
                    if (lspec != null)
                    {
                        // Cancelling keeps the new principal only when the current spec already
                        // belongs to it; otherwise the spinner falls back to the placeholder so
                        // the principal and the spec cannot disagree.
                        if (lspec.PrincipalID != principal.ID)
                        {
                            // Moving to position 0 re-raises ItemSelected with the placeholder,
                            // which runs the else branch and clears the spec, yards and rows.
                            cmbPrincipal.SetSelection(0);
                        }
                    }
                    pb_lookup.Visibility = ViewStates.Gone;
                });
                builder.Create().Show();
            }
            else
            {
                lspec = new LogSpecificationForMobile();
                lblLogspec.Text = "";
                cmbYard.Adapter = null;
                cmbRow.Adapter = null;
            }
        }

        /// <summary>
        /// Fills the yard spinner for the current spec. It contacts the service only when no cached
        /// yard has this spec as its own or among its linked specs. Example: the cache holds a yard
        /// with spec 5 linked "7,9"; choosing spec 9 finds 9 in the links and makes no call, while
        /// choosing spec 12 fetches and appends that spec's yards.
        /// </summary>
        async Task getyards()
        {
            if (!yards.Any(y => y.LogSpecificationID == lspec.ID))
            {
                List<string> lspecsList = new List<string>();
                foreach (Yard y in yards.Where(y => !string.IsNullOrWhiteSpace(y.LinkedLogspecs)))
                {
                    // LinkedLogspecs is read as comma-separated integers; a blank or non-numeric
                    // piece, such as from "5,,7", makes int.Parse throw FormatException.
                    lspecsList.AddRange(y.LinkedLogspecs.Split(','));
                }

                if (!lspecsList.Any(lss => int.Parse(lss) == lspec.ID))
                {
                    // Fetched yards are appended without checking for ones already cached; the
                    // listing loop below drops repeated IDs.
                    var tyards = await Classes.WebService.GetYardsForLogSpec(lspec.ID, true);
                    foreach (Yard y in tyards)
                    {
                        yards.Add(y);
                    }
                }
            }
            var yardsList = new List<CustomList>();
            yardsList.Add(new CustomList { ID = -1, Displaydata = new string[] { "-" + GetString(Resource.String.btnScanMode).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode });

            foreach (Yard item in yards.OrderBy(y => y.YardName))
            {
                // The current spec ID is placed first only so Skip(1) can pass over it; the
                // membership test looks at the yard's linked specs alone.
                List<string> lspecstring = new List<string> { lspec.ID.ToString() };
                if (!string.IsNullOrWhiteSpace(item.LinkedLogspecs))
                {
                    lspecstring.AddRange(item.LinkedLogspecs.Split(','));
                }

                // A yard is listed once, and only when its own spec is this spec or its linked
                // specs include this spec.
                if (!yardsList.Any(p => p.ID == item.ID) && (item.LogSpecificationID == lspec.ID || lspecstring.Skip(1).Any(lss => int.Parse(lss) == lspec.ID)))
                {
                    // A listed yard must carry an ID, since Value throws on null.
                    yardsList.Add(new CustomList { ID = item.ID.Value, Displaydata = new string[] { item.YardName }, ItemType = CustomList.ListType.ScanMode });
                }
            }

            LstAdapter gAdapter = new LstAdapter(this, yardsList);
            // The new adapter starts on the placeholder, so the yard handler clears the row
            // spinner instead of loading rows for a yard from the previous spec.
            cmbYard.Adapter = gAdapter;
            pb_lookup.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Loads the chosen yard's open rows for the current spec. Rows of the yard's linked specs
        /// are included only when the current spec is itself one of those links.
        /// </summary>
        async void CmbYard_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            //Get Rows and Rowlogspecs
            var o = cmbYard.SelectedItem;
            if (o is CustomList yard && yard.ID > 0 && lspec.ID > 0)
            {
                pb_lookup.Visibility = ViewStates.Visible;

                var rows = await Classes.WebService.GetRowsMobile(yard.ID);
                // Takes the linked specs of the first cached yard with this ID that has a
                // non-blank list.
                var yls = yards.Where(y => y.ID == yard.ID && !string.IsNullOrWhiteSpace(y.LinkedLogspecs)).Select(y => y.LinkedLogspecs).FirstOrDefault();

                List<string> lspecstring = new List<string> { lspec.ID.ToString() };
                if (!string.IsNullOrWhiteSpace(yls))
                {
                    var ylsv = yls.Split(',');
                    // Example: with spec 9 and links "7,9" the accepted set becomes {9,7,9}, so
                    // rows of spec 7 or 9 appear; with spec 5 and the same links only spec 5 rows
                    // are accepted.
                    if (ylsv.Any(ls => int.Parse(ls) == lspec.ID))
                    {
                        lspecstring.AddRange(ylsv);
                    }
                }

                // Closed rows are dropped, and each row's LogSpecificationID must match one entry
                // of the accepted set.
                var filteredrowlist = rows.Where(r => r.Open && lspecstring.Any(lss => int.Parse(lss) == r.LogSpecificationID)).ToList();

                var rowList = new List<CustomList>();
                rowList.Add(new CustomList { ID = -1, Displaydata = new string[] { "-" + GetString(Resource.String.btnScanMode).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode });

                foreach (Row r in filteredrowlist.Where(r => r.Open).OrderBy(r => r.RowName))
                {
                    // A row ID is listed once even if the service returns it twice.
                    if (!rowList.Any(p => p.ID == r.ID))
                    {
                        rowList.Add(new CustomList { ID = r.ID.Value, Displaydata = new string[] { r.RowName }, ItemType = CustomList.ListType.ScanMode });
                    }
                }

                LstAdapter gAdapter = new LstAdapter(this, rowList);
                cmbRow.Adapter = gAdapter;

                pb_lookup.Visibility = ViewStates.Gone;
            }
            else
            {
                // Without a real yard or spec the row list is emptied so save reports the missing
                // row.
                cmbRow.Adapter = null;
            }
        }

        /// <summary>
        /// Save New Docket
        /// </summary>
        [Export("btnSaveClicked")]
        public async void btnSaveClicked(View v)
        {
            // Checks run in order: docket number, principal, spec, scale rate, yard, row. The
            // first failure plays the error sound and shows a message naming that field, and
            // nothing is sent.
            if (!string.IsNullOrWhiteSpace(txtDocketnumber.Text))
            {
                if (cmbPrincipal.SelectedItem is CustomList principal && principal.ID > 0)
                {
                    if (lspec != null && lspec.ID > 0)
                    {
                        int logcount;
                        // A blank or non-numeric log count becomes 0, which saves the docket
                        // without opening ticket allocation.
                        if (!int.TryParse(txtLogCount.Text, out logcount))
                        {
                            logcount = 0;
                        }
                        if (!int.TryParse(txtScaleRate.Text, out int scalerate))
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            CustomToast.DispatchNotification(this, GetString(Resource.String.errScaleRateField), Sound.Type.Error);
                            return;
                        }
                        // Scale rate is a percentage from 1 to 100 inclusive; it is stored as a
                        // fraction, so 40 becomes 0.4.
                        if (scalerate <= 0 || scalerate > 100)
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            CustomToast.DispatchNotification(this, GetString(Resource.String.errScaleRateMismatch), Sound.Type.Error);
                            return;
                        }
                        if (cmbYard.SelectedItem is CustomList yard && yard.ID > 0)
                        {
                            if (cmbRow.SelectedItem is CustomList row && row.ID > 0)
                            {
                                // Once the docket holds a non-negative ID from an earlier reply, a
                                // later tap falls through and shows nothing.
                                if (dd.ID < 0)
                                {
                                    pb_lookup.Visibility = ViewStates.Visible;

                                    // The principal comes from the spec, not from the spinner
                                    // item; the cancel rule in the principal handler keeps these
                                    // two in step.
                                    dd.PrincipalID = lspec.PrincipalID;
                                    dd.LocationID = MainActivity.CurrentUser.LastLocationId.Value;
                                    dd.LogSpecificationID = lspec.ID;
                                    // Uppercases the number and strips every run of
                                    // non-alphanumeric characters.
                                    dd.DocketNumber = Regex.Replace(txtDocketnumber.Text.ToUpper(), "[^0-9a-zA-Z]+", "");
                                    dd.RowID = row.ID;
                                    dd.TransportModeId = 3;
                                    dd.IsDelivery = true;
                                    dd.InTransit = false;
                                    dd.NetWeight = 0;
                                    dd.FellDate = DateTime.Now;
                                    dd.ScaleRate = (float)scalerate / 100;
                                    dd.Confirmed = false;

                                    // If the reply carries no "rc", the default case reports a
                                    // failure with code -1.
                                    int rc = -1;
                                    IEnumerable<KeyValuePair<string, JToken>> vals = await WebService.AddDocket(dd, null);

                                    foreach (var val in vals)
                                    {
                                        switch (val.Key)
                                        {
                                            case "rc": rc = (int)val.Value; break;
                                            // The server's ID is stored on the docket before the
                                            // result code is checked, so it is set even when the
                                            // code signals an error.
                                            case "id": dd.ID = (int?)val.Value; break;
                                        }
                                    }

                                    string msg = "";

                                    // 0 means added, 2001 means a docket with this number already
                                    // exists, and any other code is shown beside the generic
                                    // failure text.
                                    switch (rc)
                                    {
                                        case 0:
                                            sound.PlayCustomSound(Sound.Type.Success);
                                            if (logcount > 0)
                                            {
                                                dd.LogCount = logcount;
                                                msg = GetString(Resource.String.errAddDocket) + " " + GetString(Resource.String.errAddLog);
                                                // Real logs are the log count times the scale
                                                // fraction, rounded up, and the rest are pseudo
                                                // logs. Example: 25 logs at 50% gives 12.5, so 13
                                                // real and 12 pseudo; 30 logs at 50% gives 15 and
                                                // 15.
                                                int solinlines = (int)Math.Ceiling(dd.LogCount * dd.ScaleRate);
                                                // The docket and both counts go to the allocation
                                                // screen as one JSON string under the "data" extra.
                                                var tobj = JObject.FromObject(new {
                                                    docket = dd,
                                                    toaddreallogs = solinlines,
                                                    toaddpseudologs = dd.LogCount - solinlines
                                                });
                                                Intent ij = new Intent(this, typeof(Docket_AllocateTicketsActivity));
                                                ij.PutExtra("data", tobj.ToString());
                                                this.StartActivity(ij);
                                                OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
                                            }
                                            else
                                            {
                                                msg = GetString(Resource.String.errAddDocket);
                                            }
                                            CustomToast.DispatchNotification(this, msg, Sound.Type.Success);
                                            // On success this screen closes whether or not
                                            // allocation started; on any error it stays open with
                                            // the entered values kept.
                                            Finish();
                                            break;
                                        case 2001:
                                            sound.PlayCustomSound(Sound.Type.Error);
                                            msg = GetString(Resource.String.errAddDocketExist);
                                            CustomToast.DispatchNotification(this, msg, Sound.Type.Error);
                                            break;
                                        default:
                                            sound.PlayCustomSound(Sound.Type.Error);
                                            msg = string.Format("{0}: {1}", GetString(Resource.String.errAddDocketFailed), rc);
                                            CustomToast.DispatchNotification(this, msg, Sound.Type.Error);
                                            break;
                                    }
                                    // Runs after every result code, so the progress bar is hidden
                                    // on success and on failure.
                                    pb_lookup.Visibility = ViewStates.Gone;
                                }
                            }
                            else
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                CustomToast.DispatchNotification(this, GetString(Resource.String.errRowField), Sound.Type.Error);
                            }
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            CustomToast.DispatchNotification(this, GetString(Resource.String.errYardField), Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        CustomToast.DispatchNotification(this, GetString(Resource.String.errLogSpecificationField), Sound.Type.Error);
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    CustomToast.DispatchNotification(this, GetString(Resource.String.errPrincipalField), Sound.Type.Error);
                }
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                CustomToast.DispatchNotification(this, GetString(Resource.String.errSave), Sound.Type.Error);
            }
        }

        public override void OnBackPressed()
        {
            // Back first closes an open navigation drawer and leaves the screen only when the
            // drawer is already shut.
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
