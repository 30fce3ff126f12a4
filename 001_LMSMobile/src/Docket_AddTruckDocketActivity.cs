/*
 * Lets the user create a delivery docket in a chain of steps. Choosing a principal in the first
 * spinner opens a log-specification dialog. The chosen specification fills the label and the scale
 * rate and drives the yard spinner, and the chosen yard then drives the row spinner. State is
 * shared through the lspec field, which later steps test with ID > 0, and through the yards cache,
 * which grows as specifications are looked up. Saving validates the fields in a fixed order, fills
 * the dd summary and posts it with WebService.AddDocket; on success with a positive log count it
 * opens Docket_AllocateTicketsActivity with a JSON payload of real and pseudo log counts, then
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Docket_AddTruckDocketActivity : AppCompatActivity
    {
        /// <summary>
        /// Plays the success or error cue that goes with each toast the save handler raises.
        /// </summary>
        private LMSMobile.Classes.Sound sound = new LMSMobile.Classes.Sound();
        private AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        private LMSMobile.Classes.CustomToast CustomToast = new LMSMobile.Classes.CustomToast();
        private EditText txtDocketnumber, txtLogCount, txtScaleRate;
        private Spinner cmbPrincipal, cmbYard, cmbRow;
        private TextView lblLogspec;
        private ProgressBar pb_lookup;
        /// <summary>
        /// Currently chosen log specification; it starts as an empty instance, and the handlers
        /// read ID &gt; 0 as "a specification is chosen", so replacing it with a new instance is
        /// how the choice is cleared.
        /// </summary>
        private LogSpecificationForMobile lspec = new LMSShared.Model.LogSpecificationForMobile();
        /// <summary>
        /// Docket summary filled on save; its ID gates the save path, so once a response assigns a
        /// non-negative ID, later save taps do nothing.
        /// </summary>
        private Docketsummary dd = new Docketsummary();
        /// <summary>
        /// Yards fetched so far, kept across specification changes; getyards only appends to it, so
        /// the same yard can appear more than once and the list builders drop repeats by ID.
        /// </summary>
        private List<Yard> yards = new List<Yard>();

        /// <summary>
        /// Wires up the views; only the principal spinner gets its items here, and the yard and row
        /// spinners stay empty until a specification and then a yard are chosen.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.DocketAddActivity);

            // Get our gui elements 
            drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.drawer_layout);

            LMSMobile.Classes.CommonHeader ch = new LMSMobile.Classes.CommonHeader(this, GetString(Resource.String.docketaddactivity), drawerLayout, false, false);

            txtDocketnumber = FindViewById<EditText>(Resource.Id.txtDocketnumber);
            txtLogCount = FindViewById<EditText>(Resource.Id.txtLogCount);
            txtScaleRate = FindViewById<EditText>(Resource.Id.txtScaleRate);

            cmbPrincipal = FindViewById<Spinner>(Resource.Id.cmbPrincipal);

            List<LMSMobile.Classes.CustomList> lstCompany = new List<LMSMobile.Classes.CustomList>();
            // Index 0 is a placeholder with ID -1, so the ID > 0 checks treat it as no choice, and
            // SetSelection(0) elsewhere returns the spinner to an empty state.
            lstCompany.Add(new LMSMobile.Classes.CustomList() { ID = -1, Displaydata = new string[] { "-" + GetString(Resource.String.select).ToUpper() + "-" }, ItemType = Classes.CustomList.ListType.ScanMode });
            // Lists only companies that are both enabled at and located at the user's last
            // location, sorted by name; LastLocationId.Value throws if that location is unset.
            foreach (UserCompany c in MainActivity.CurrentUser.UserCompanyList
                .Where(uc => uc.EnabledLocationId == MainActivity.CurrentUser.LastLocationId.Value && uc.LocationID == MainActivity.CurrentUser.LastLocationId.Value).OrderBy(p => p.FullName))
            {
                // A company with no ID gets 0 here, which the ID > 0 checks then reject just like
                // the placeholder.
                lstCompany.Add(new LMSMobile.Classes.CustomList() { ID = c.ID.GetValueOrDefault(), Displaydata = new string[] { c.FullName }, ItemType = Classes.CustomList.ListType.ScanMode });
            }
            LMSMobile.Classes.LstAdapter compnameadapter = new LMSMobile.Classes.LstAdapter(this, lstCompany);
            cmbPrincipal.Adapter = compnameadapter;
            cmbPrincipal.ItemSelected += CmbPrincipal_ItemSelected;

            cmbYard = FindViewById<Spinner>(Resource.Id.cmbYard);
            cmbYard.ItemSelected += CmbYard_ItemSelected;

            cmbRow = FindViewById<Spinner>(Resource.Id.cmbRow);

            lblLogspec = FindViewById<TextView>(Resource.Id.lblLogspec);
            // Tapping the label lets the user pick the specification again without changing the
            // principal.
            lblLogspec.Click += LblLogspec_Click;

            pb_lookup = FindViewById<ProgressBar>(Resource.Id.pb_lookup);

        }

        /// <summary>
        /// Reopens the specification dialog for the current principal and passes it the current
        /// lspec, but only when both a specification and a real principal are selected; otherwise
        /// the tap is ignored.
        /// </summary>
        private void LblLogspec_Click(object sender, EventArgs e)
        {
            if (lspec != null && lspec.ID > 0)
            {
                LMSMobile.Classes.CustomList principal = cmbPrincipal.SelectedItem as LMSMobile.Classes.CustomList;
                if(principal != null && principal.ID > 0)
                {
                    pb_lookup.Visibility = ViewStates.Visible;

                    SelectLogspecification ls = new SelectLogspecification(this, new UserCompany() { ID = principal.ID, FullName = principal.Displaydata[0] }, lspec);

                    Android.App.AlertDialog.Builder alertDiag = new Android.App.AlertDialog.Builder(this, Resource.Style.DialogTheme);
                    alertDiag.SetTitle(GetString(Resource.String.logspecification));
                    alertDiag.SetCancelable(true);
                    alertDiag.SetView(ls.masterlayout);
                    alertDiag.SetPositiveButton(GetString(Resource.String.select), async (senderAlert, args) =>
                    {
                        // Picking the same specification again skips the yard reload; a different
                        // one replaces lspec and rebuilds the yard spinner.
                        if(ls.lspec.ID != lspec.ID)
                        {
                            lspec = ls.lspec;
                            lblLogspec.Text = ls.lspec.ConcatenateLogspec;
                            txtScaleRate.Text = lspec.ScaleRate.ToString() ?? "";

                            await this.getyards();
                        }

                        // Hidden here as well because the unchanged-specification path never calls
                        // getyards, which is what hides it otherwise.
                        pb_lookup.Visibility = ViewStates.Gone;
                    });
                    alertDiag.SetNegativeButton(GetString(Resource.String.cancel), (senderAlert, args) => {
                        pb_lookup.Visibility = ViewStates.Gone;
                    });
                    Dialog diag = alertDiag.Create();
                    diag.Show();
                }
            }
        }

        /// <summary>
        /// A real principal opens the specification dialog; the placeholder, or a company without
        /// an ID, instead clears the specification, its label and both dependent spinners.
        /// </summary>
        private void CmbPrincipal_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {

            Java.Lang.Object obj_CompanyName = cmbPrincipal.SelectedItem;

            LMSMobile.Classes.CustomList principal = obj_CompanyName as LMSMobile.Classes.CustomList;

            if(principal != null && principal.ID > 0)
            {
                pb_lookup.Visibility = ViewStates.Visible;

                SelectLogspecification ls = new SelectLogspecification(this, new UserCompany() { ID = principal.ID, FullName = principal.Displaydata[0] });

                Android.App.AlertDialog.Builder alertDiag = new Android.App.AlertDialog.Builder(this, Resource.Style.DialogTheme);
                alertDiag.SetTitle(GetString(Resource.String.logspecification));
                alertDiag.SetCancelable(true);
                alertDiag.SetView(ls.masterlayout);
                alertDiag.SetPositiveButton(GetString(Resource.String.select), async (senderAlert, args) =>
                {
                    // Unlike the label-click path, this pick is taken even when it matches the
                    // current one, and hiding the progress bar is left to getyards.
                    lspec = ls.lspec;
                    lblLogspec.Text = ls.lspec.ConcatenateLogspec;
                    txtScaleRate.Text = lspec.ScaleRate.ToString() ?? "";

                    await this.getyards();
                });
                alertDiag.SetNegativeButton(GetString(Resource.String.cancel), (senderAlert, args) => {

                    // Cancelling keeps the new principal only if the held specification already
                    // belongs to it; otherwise the spinner returns to the placeholder, which
                    // raises this handler again and clears the stale state. Example: a
                    // specification for principal 5 is held, principal 8 is chosen and the dialog
                    // is cancelled, 5 ≠ 8, so the selection resets to index 0.
                    if (lspec != null && lspec.PrincipalID != principal.ID)
                    {
                        cmbPrincipal.SetSelection(0);
                    }

                    pb_lookup.Visibility = ViewStates.Gone;
                });
                Dialog diag = alertDiag.Create();
                diag.Show();
            } //valid principal
            else
            {
                
                // Reset to an empty instance rather than null, because getyards and the yard
                // handler read lspec.ID without a null check.
                lspec = new LogSpecificationForMobile();
                lblLogspec.Text = "";
                cmbYard.Adapter = null;
                cmbRow.Adapter = null;
            }
            
        }

        /// <summary>
        /// Makes sure the yards cache covers the current specification, then rebuilds the yard
        /// spinner from it. The server is asked only when no cached yard has lspec as its own
        /// specification and no cached yard lists it in LinkedLogspecs; the fetched yards are
        /// appended without any check for repeats.
        /// </summary>
        private async Task getyards()
        {
            if (!yards.Any(y => y.LogSpecificationID == lspec.ID))
            {
                List<string> lspecstrings = new List<string>();
                foreach(Yard y in yards.Where(y=> !string.IsNullOrWhiteSpace(y.LinkedLogspecs)))
                {
                    // LinkedLogspecs is read as comma-separated integers; int.Parse below throws
                    // on an empty or non-numeric entry, such as the gap in "3,,7".
                    lspecstrings.AddRange(y.LinkedLogspecs.Split(','));
                }

                if (!lspecstrings.Any(lss => int.Parse(lss) == lspec.ID))
                {
                    IEnumerable<Yard> refreshedyards = await WebService.GetYardsForLogSpec(lspec.ID, true);
                    foreach (Yard y in refreshedyards)
                    {
                        yards.Add(y);
                    }
                }
            }

            List<LMSMobile.Classes.CustomList> lstyard = new List<LMSMobile.Classes.CustomList>();
            lstyard.Add(new LMSMobile.Classes.CustomList() { ID = -1, Displaydata = new string[] { "-" + this.GetString(Resource.String.select).ToUpper() + "-" }, ItemType = Classes.CustomList.ListType.ScanMode });
            foreach (Yard y in yards.OrderBy(y => y.YardName))
            {
                List<string> lspecstring = new List<string>();
                // The current ID is put first only to be skipped below, so a yard matches on its
                // own specification or on any linked one. Example: lspec.ID 7, yard specification
                // 3, LinkedLogspecs "3,7" gives [7,3,7]; Skip(1) leaves [3,7], 7 is found and the
                // yard is listed.
                lspecstring.Add($"{lspec.ID}");
                if (!string.IsNullOrWhiteSpace(y.LinkedLogspecs))
                {
                    lspecstring.AddRange(y.LinkedLogspecs.Split(','));
                }

                // The ID check drops yards that were cached more than once; y.ID.Value throws for
                // a yard without an ID.
                if (!lstyard.Any(p => p.ID == y.ID) && (y.LogSpecificationID == lspec.ID || lspecstring.Skip(1).Any(lss => int.Parse(lss) == lspec.ID)))
                {
                    lstyard.Add(new LMSMobile.Classes.CustomList() { ID = y.ID.Value, Displaydata = new string[] { y.YardName }, ItemType = Classes.CustomList.ListType.ScanMode });
                }
            }

            LMSMobile.Classes.LstAdapter yardadapter = new LMSMobile.Classes.LstAdapter(this, lstyard);
            cmbYard.Adapter = yardadapter;

            // Both dialog paths that call this method rely on this line to hide the progress bar.
            pb_lookup.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Loads the open rows of the selected yard for the current specification; the placeholder,
        /// or the lack of a specification, empties the row spinner instead. Because it is async
        /// void, an exception from the row request is not returned to any caller.
        /// </summary>
        private async void CmbYard_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {

            Java.Lang.Object obj_CompanyName = cmbYard.SelectedItem;

            LMSMobile.Classes.CustomList yard = obj_CompanyName as LMSMobile.Classes.CustomList;

            if (yard != null && yard.ID > 0 && lspec.ID > 0)
            {
                pb_lookup.Visibility = ViewStates.Visible;

                List<LMSShared.Model.Row> rowElements = await WebService.GetRowsMobile(yard.ID);

                // The yard's link list comes from the cache, taking the first cached copy that has
                // a non-empty value.
                string linkedlogspecs = yards.Where(y => y.ID == yard.ID && !string.IsNullOrWhiteSpace(y.LinkedLogspecs)).Select(y => y.LinkedLogspecs).FirstOrDefault();
                List<string> lspecstring = new List<string>();
                lspecstring.Add($"{lspec.ID}");
                if (!string.IsNullOrWhiteSpace(linkedlogspecs))
                {
                    string[] lss = linkedlogspecs.Split(',');
                    // Linked specifications widen the row filter only when the yard's list itself
                    // contains the current specification. Example: lspec 7 with "3,7" allows rows
                    // of 3 and 7, while with "3,5" only rows of 7 are allowed.
                    if (lss.Any(ls => int.Parse(ls) == lspec.ID))
                    {
                        lspecstring.AddRange(lss);
                    }
                }

                List<LMSShared.Model.Row> rows = rowElements.Where(r => r.Open == true && lspecstring.Any(lss => int.Parse(lss) == r.LogSpecificationID)).ToList();
                List<LMSMobile.Classes.CustomList> lst = new List<LMSMobile.Classes.CustomList>();
                lst.Add(new LMSMobile.Classes.CustomList() { ID = -1, Displaydata = new string[] { "-" + this.GetString(Resource.String.select).ToUpper() + "-" }, ItemType = Classes.CustomList.ListType.ScanMode });
                foreach (Row r in rows.Where(r => r.Open).OrderBy(r => r.RowName))
                {
                    // A row ID that appears more than once in the response is listed once.
                    if (!lst.Any(p => p.ID == r.ID))
                    {
                        lst.Add(new LMSMobile.Classes.CustomList() { ID = r.ID.Value, Displaydata = new string[] { r.RowName }, ItemType = Classes.CustomList.ListType.ScanMode });
                    }
                }

                LMSMobile.Classes.LstAdapter rowadapter = new LMSMobile.Classes.LstAdapter(this, lst);
                cmbRow.Adapter = rowadapter;

                pb_lookup.Visibility = ViewStates.Gone;
            } //valid yard
            else
            {
                cmbRow.Adapter = null;
            }

        }

        /// <summary>
        /// Export publishes the method to Java under this name, so an onClick attribute in the
        /// layout can reach it.
        /// </summary>
        [Java.Interop.Export("btnSaveClicked")]
        public async void btnSaveClicked(View v)
        {
            // The checks run in a fixed order: docket number, principal, specification, scale rate
            // as an integer, its 1-100 range, yard, row. The first failure plays the error sound
            // and shows its own toast.
            if (!string.IsNullOrWhiteSpace(txtDocketnumber.Text))
            {
                LMSMobile.Classes.CustomList principal = cmbPrincipal.SelectedItem as LMSMobile.Classes.CustomList;
                if (principal != null && principal.ID > 0)
                {
                    if(lspec != null && lspec.ID > 0)
                    {
                        // A blank or non-numeric log count becomes 0, which still saves the docket
                        // but skips ticket allocation.
                        int.TryParse(txtLogCount.Text, out int logcount);

                        int scalerate;
                        if(int.TryParse(txtScaleRate.Text, out scalerate))
                        {
                            // The rate is entered as a whole percentage from 1 to 100; 0 and
                            // negative values are rejected.
                            if(scalerate > 0 && scalerate <= 100)
                            {
                                LMSMobile.Classes.CustomList cmbyard = cmbYard.SelectedItem as LMSMobile.Classes.CustomList;
                                if(cmbyard != null && cmbyard.ID > 0)
                                {
                                    LMSMobile.Classes.CustomList cmbrow = cmbRow.SelectedItem as LMSMobile.Classes.CustomList;
                                    if (cmbrow != null && cmbrow.ID > 0)
                                    {
                                        //save
                                        if (dd.ID < 0)
                                        {
                                            // Reached only while dd.ID is negative; once AddDocket
                                            // assigns a non-negative ID, repeated taps fall
                                            // through with no request and no message.
                                            pb_lookup.Visibility = ViewStates.Visible;

                                            // The principal comes from the chosen specification,
                                            // not from the principal spinner.
                                            dd.PrincipalID = lspec.PrincipalID;
                                            dd.LocationID = MainActivity.CurrentUser.LastLocationId.Value;
                                            dd.LogSpecificationID = lspec.ID;
                                            // Uppercased, then stripped of everything but letters
                                            // and digits, so "ab-12 3" is sent as "AB123".
                                            dd.DocketNumber = Regex.Replace(txtDocketnumber.Text.ToUpper(), "[^0-9a-zA-Z]+", "");
                                            dd.RowID = cmbrow.ID;
                                            // Transport mode, the delivery and transit flags, the
                                            // net weight and the confirmation flag are fixed
                                            // values for every docket created here.
                                            dd.TransportModeId = 1;
                                            dd.IsDelivery = true;
                                            dd.InTransit = false;
                                            dd.NetWeight = 0;
                                            dd.FellDate = DateTime.Now;
                                            // Stored as a fraction, so 75 becomes 0.75.
                                            dd.ScaleRate = scalerate / 100f;
                                            dd.Confirmed = false;

                                            // Stays -1 if the response has no rc key, which leads
                                            // to the default branch and a reported server error of
                                            // -1.
                                            int rc = -1;
                                            // The response is read as key/value pairs; only rc and
                                            // id are used, and any other keys are ignored.
                                            foreach (KeyValuePair<string, JToken> kvp in await WebService.AddDocket(dd, null))
                                            {
                                                switch (kvp.Key)
                                                {
                                                    case "rc":
                                                        rc = (int)kvp.Value;
                                                        break;
                                                    case "id":
                                                        dd.ID = (int?)kvp.Value;
                                                        break;
                                                }
                                            }

                                            string message = "";
                                            switch (rc)
                                            {
                                                case 0:
                                                    sound.PlayCustomSound(Sound.Type.Success);

                                                    // Ticket allocation starts only for a positive log
                                                    // count; with 0 the docket is still created and the
                                                    // screen simply closes.
                                                    if (logcount > 0)
                                                    {
                                                        dd.LogCount = logcount;

                                                        message = this.GetString(Resource.String.docket) + " " + this.GetString(Resource.String.createdsuccess);

                                                        // Real logs are the scaled share of the count,
                                                        // rounded to two decimals before the ceiling so
                                                        // float noise such as 7.0000002 gives 7, not 8.
                                                        // Example: 10 logs at 0.75 gives 7.5, so the ceiling
                                                        // is 8 real logs and 10 - 8 = 2 pseudo logs.
                                                        int quantity = (int)Math.Ceiling(Math.Round((double)(dd.LogCount * dd.ScaleRate), 2));

                                                        // The docket, now carrying its new ID, is passed to
                                                        // the next activity as a JSON string in the "data"
                                                        // extra.
                                                        JObject jout = JObject.FromObject(new { docket = dd, toaddreallogs = quantity, toaddpseudologs = dd.LogCount - quantity });

                                                        Intent intent = new Intent(this, typeof(Docket_AllocateTicketsActivity));
                                                        intent.PutExtra("data", jout.ToString());
                                                        StartActivity(intent);
                                                        OverridePendingTransition(Resource.Animation.activityfadein, Resource.Animation.activityfadeout);
                                                    }
                                                    else
                                                    {
                                                        message = this.GetString(Resource.String.docket) + " " + this.GetString(Resource.String.createdsuccess);
                                                    }

                                                    CustomToast.DispatchNotification(this, message, LMSMobile.Classes.Sound.Type.Success);

                                                    // Success closes this screen in both branches,
                                                    // leaving the allocation activity, if it was
                                                    // started, in front.
                                                    Finish();

                                                    break;
                                                // Duplicate docket: only the error is reported, and
                                                // the screen stays open with its fields intact.
                                                case 2001:
                                                    //sound and vibrate
                                                    sound.PlayCustomSound(Sound.Type.Error);

                                                    message = this.GetString(Resource.String.duplicatedocket_check);

                                                    CustomToast.DispatchNotification(this, message, LMSMobile.Classes.Sound.Type.Error);

                                                    break;
                                                // Any other rc value is shown as a number after the
                                                // server-error text.
                                                default:
                                                    //sound and vibrate
                                                    sound.PlayCustomSound(Sound.Type.Error);

                                                    //serverside error
                                                    message = $"{this.GetString(Resource.String.serversideerror)}: {rc}";

                                                    CustomToast.DispatchNotification(this, message, LMSMobile.Classes.Sound.Type.Error);

                                                    break;
                                            }

                                            // Runs for every outcome, including after Finish on
                                            // success.
                                            pb_lookup.Visibility = ViewStates.Gone;

                                        } //docket not saved else, ignore completely
                                    }
                                    else
                                    {
                                        //sound and vibrate
                                        sound.PlayCustomSound(Sound.Type.Error);

                                        CustomToast.DispatchNotification(this, this.GetString(Resource.String.pleaseselectrow), LMSMobile.Classes.Sound.Type.Error);
                                    }
                                }
                                else
                                {
                                    //sound and vibrate
                                    sound.PlayCustomSound(Sound.Type.Error);

                                    CustomToast.DispatchNotification(this, this.GetString(Resource.String.pleaseselectyard), LMSMobile.Classes.Sound.Type.Error);
                                }
                            }
                            else
                            {
                                //sound and vibrate
                                sound.PlayCustomSound(Sound.Type.Error);

                                // Shown for an integer outside 1-100; a non-integer rate gets its
                                // own message below.
                                CustomToast.DispatchNotification(this, this.GetString(Resource.String.validscaleratemustbelessthan), LMSMobile.Classes.Sound.Type.Error);
                            }
                        }
                        else
                        {
                            //sound and vibrate
                            sound.PlayCustomSound(Sound.Type.Error);

                            CustomToast.DispatchNotification(this, this.GetString(Resource.String.validscaleratemustbeavalidinteger), LMSMobile.Classes.Sound.Type.Error);
                        }
                    } else
                    {
                        //sound and vibrate
                        sound.PlayCustomSound(Sound.Type.Error);

                        CustomToast.DispatchNotification(this, this.GetString(Resource.String.pleaseselectlogspecandcustomer), LMSMobile.Classes.Sound.Type.Error);
                    }
                }
                else
                {
                    //sound and vibrate
                    sound.PlayCustomSound(Sound.Type.Error);

                    CustomToast.DispatchNotification(this, this.GetString(Resource.String.pleaseselectaprincipalfirst), LMSMobile.Classes.Sound.Type.Error);
                }
            }
            else
            {
                //sound and vibrate
                sound.PlayCustomSound(Sound.Type.Error);

                CustomToast.DispatchNotification(this, this.GetString(Resource.String.pleaseenteradocketnumber), LMSMobile.Classes.Sound.Type.Error);
            }
        }

        //This one makes sure that the drawer closes when the back button is pressed and the drawer is open
        public override void OnBackPressed()
        {
            // Returning here consumes the back press, so the activity closes only when the drawer
            // is already shut.
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
                return;
            }

            base.OnBackPressed();
        }
    }
}
