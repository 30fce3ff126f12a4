/*
 * Collects an order, a log specification, a yard and a row name, creates a task on the server from
 * them, and then opens Yard_BacktallyActivity for that task. On each resume the orders summary is
 * fetched into orders, and its vessels fill the first spinner. Each selection handler filters that
 * same cached list to fill the next spinner. Choosing an order opens a log-specification dialog,
 * and its choice loads the yards from the server. The save button works in two steps keyed on its
 * own text: the first click creates the task and keeps its number, row ID and row name in fields,
 * and the second starts the task and hands them on.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_BackTallyBaseDataActivity : AppCompatActivity
    {
        #region variables

        DrawerLayout drawerLayout;
        TextView lbllogspec;
        TextView lbltailrow;
        EditText txtRow;
        Spinner cmbVessel;
        Spinner cmbPrincipal;
        Spinner cmbOrder;
        Spinner cmbYard;
        /// <summary>
        /// Zero means no log specification is chosen. It is set by the dialog's select button and
        /// reset to 0 by buildblankdd whenever any spinner is blanked.
        /// </summary>
        int logspecificationId;
        /// <summary>
        /// Set when a real order is picked and never cleared by buildblankdd, so it can still hold
        /// an earlier order after the spinners are reset. A null value fails the &gt; 0 check in
        /// btnSaveClicked.
        /// </summary>
        int? _OrderID;

        Button btnSave;

        ProgressBar pgbar;
        /// <summary>
        /// These three are filled from the first save's response and read by the second click. They
        /// are not reset between saves, so a response missing a key leaves the earlier value in
        /// place.
        /// </summary>
        int? TaskNumber;
        int? NewRowID;
        string NewRowName;
        Sound sound = new Sound();
        CustomToast CustomToast = new CustomToast();
        /// <summary>
        /// Orders whose StatusID is 2 or 3, cached by OnResume. Every spinner handler filters this
        /// list rather than calling the server again.
        /// </summary>
        List<OrderSummary> orders = new List<OrderSummary>();
        #endregion
        /// <summary>
        /// Only binds views and wires handlers; data loading is left to OnResume so it repeats
        /// whenever the screen comes back.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.yard_backtallybasedata);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            LMSMobile.Classes.CommonHeader m = new LMSMobile.Classes.CommonHeader(this, GetString(Resource.String.yard_backtally), drawerLayout, false, false);
            lbllogspec = FindViewById<TextView>(Resource.Id.lbllogspec);
            cmbVessel = FindViewById<Spinner>(Resource.Id.cmbVessel);
            cmbPrincipal = FindViewById<Spinner>(Resource.Id.cmbPrincipal);
            // Handlers are wired before any adapter exists, so the first vessel adapter set in
            // OnResume starts the whole selection chain.
            cmbPrincipal.ItemSelected += CmbPrincipal_ItemSelected;
            cmbOrder = FindViewById<Spinner>(Resource.Id.cmbOrder);
            cmbOrder.ItemSelected += CmbOrder_ItemSelected;
            cmbYard = FindViewById<Spinner>(Resource.Id.cmbYard);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            lbltailrow = FindViewById<TextView>(Resource.Id.lbltailrow);
            txtRow = FindViewById<EditText>(Resource.Id.txtRow);
            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            cmbVessel.ItemSelected += CmbVessel_ItemSelected;
        }
        /// <summary>
        /// Refetches on every resume. Assigning a new vessel adapter puts that spinner back on its
        /// placeholder, which through the selection handlers blanks the lower lists and the
        /// log-spec labels.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            pgbar.Visibility = Android.Views.ViewStates.Visible;
            var os = await LMSMobile.Classes.WebService.GetOrdersSummary(null);
            // The null-conditional leaves orders null if the call returns null. A null StatusID
            // counts as 0 and is dropped, so only 2 and 3 pass; 1 and 4, for example, are
            // excluded.
            orders = os?.Where(o => (o.StatusID ?? 0) > 1 && (o.StatusID ?? 0) < 4).ToList();
            // Index 0 is always a placeholder with ID -1, and every handler treats an ID not above
            // 0 as nothing chosen.
            List<CustomList> vessels = new List<CustomList>
            {
                 new CustomList()
                 {
                     ID = -1,
                     Displaydata = new string[] { "-" + GetString(Resource.String.select).ToUpper() + "-" },
                     ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                 }
            };
            // With no orders the vessel spinner keeps whatever adapter it had, or none on the
            // first resume.
            if (orders != null)
            {
                foreach (var item in orders.Where(o => o.VesselID != null))
                {
                    // Several orders can share a vessel, so only the first order with a given
                    // vessel ID adds a row. Vessels appear in the order they first occur in the
                    // summary.
                    if (!vessels.Any(v => v.ID == item.VesselID))
                    {
                        vessels.Add(new CustomList()
                        {
                            ID = item.VesselID.Value,
                            Displaydata = new string[] { item.VesselName },
                            ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                        });
                    }
                }
                LstAdapter adapter = new LstAdapter(this, vessels);
                cmbVessel.Adapter = adapter;
            }
            pgbar.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Rebuilds the principal spinner from the cached orders for the chosen vessel. Assigning
        /// the adapter fires CmbPrincipal_ItemSelected, which in turn refreshes the order spinner.
        /// </summary>
        private void CmbVessel_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var vessel = cmbVessel.SelectedItem as CustomList;
            if (vessel != null && vessel.ID > 0)
            {
                List<CustomList> principals = new List<CustomList>
                {
                    new CustomList()
                    {
                        ID = -1,
                        Displaydata = new string[] { "-" + GetString(Resource.String.select).ToUpper() + "-" },
                        ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                    }
                };
                foreach (var item in orders.Where(o => o.VesselID == vessel.ID))
                {
                    // Deduplicates by principal ID, so a principal with several orders on this
                    // vessel is listed once.
                    if (!principals.Any(p => p.ID == item.PrincipalID))
                    {
                        principals.Add(new CustomList()
                        {
                            ID = item.PrincipalID.Value,
                            Displaydata = new string[] { item.Principal },
                            ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                        });
                    }
                }
                LstAdapter adapter = new LstAdapter(this, principals);
                cmbPrincipal.Adapter = adapter;
            }
            else
            {
                // With the placeholder chosen, the principal list shrinks to its placeholder, and
                // the chosen log specification and both labels are cleared as well.
                buildblankdd(cmbPrincipal);
            }
        }

        /// <summary>
        /// Both the vessel and the principal must be real choices. The order spinner then lists the
        /// job numbers of orders matching both, one entry per order ID.
        /// </summary>
        private void CmbPrincipal_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var vessel = cmbVessel.SelectedItem as CustomList;
            if (vessel != null && vessel.ID > 0)
            {
                var ppl = cmbPrincipal.SelectedItem as CustomList;
                if (ppl != null && ppl.ID > 0)
                {
                    List<CustomList> joborders = new List<CustomList>
                    {
                        new CustomList()
                        {
                            ID = -1,
                            Displaydata = new string[] { "-" + GetString(Resource.String.select).ToUpper() + "-" },
                            ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                        }
                    };
                    foreach (var item in orders.Where(o => o.VesselID == vessel.ID && o.PrincipalID == ppl.ID))
                    {
                        if (!joborders.Any(p => p.ID == item.ID))
                        {
                            joborders.Add(new CustomList()
                            {
                                ID = item.ID.Value,
                                Displaydata = new string[] { item.JobNumber },
                                ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                            });
                        }
                    }
                    LstAdapter adapter = new LstAdapter(this, joborders);
                    cmbOrder.Adapter = adapter;
                }
                else
                {
                    buildblankdd(cmbOrder);
                }
            }
            else
            {
                buildblankdd(cmbOrder);
            }
        }

        /// <summary>
        /// Picking a real order stores its ID and opens a dialog built by SelectLogspecification
        /// for that order. The dialog buttons, not this handler, set the log specification and fill
        /// the yard list.
        /// </summary>
        private void CmbOrder_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var vessel = cmbVessel.SelectedItem as CustomList;
            if (vessel != null && vessel.ID > 0)
            {
                var ppl = cmbPrincipal.SelectedItem as CustomList;
                if (ppl != null && ppl.ID > 0)
                {
                    var order = cmbOrder.SelectedItem as CustomList;
                    if (order != null && order.ID > 0)
                    {
                        _OrderID = order.ID;
                        // The progress bar stays on while the dialog is open and is hidden by
                        // either dialog button.
                        pgbar.Visibility = Android.Views.ViewStates.Visible;
                        var ls = new SelectLogspecification(this, _OrderID.Value);
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this, Resource.Style.AlertDialogStyle);
                        builder.SetTitle(GetString(Resource.String.selectlogspec));
                        builder.SetCancelable(true);
                        builder.SetView(ls.masterlayout);
                        builder.SetPositiveButton(GetString(Resource.String.select), async (senderAlert, args) =>
                        {
                            // Reads whatever ls.lspec holds when Select is pressed. The yard list
                            // is then fetched from the server for that log specification ID.
                            logspecificationId = ls.lspec.ID;
                            lbllogspec.Text = ls.lspec.ConcatenateLogspec;
                            List<CustomList> yards = new List<CustomList>
                            {
                                new CustomList()
                                {
                                    ID = -1,
                                    Displaydata = new string[] { "-" + GetString(Resource.String.select).ToUpper() + "-" },
                                    ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                                }
                            };
                            // Yards are deduplicated by ID, and the list starts with the same -1
                            // placeholder as the other spinners.
                            foreach (var item in await WebService.GetYardsForLogSpec(logspecificationId))
                            {
                                if (!yards.Any(p => p.ID == item.ID))
                                {
                                    yards.Add(new CustomList()
                                    {
                                        ID = item.ID.Value,
                                        Displaydata = new string[] { item.YardName },
                                        ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                                    });
                                }
                            }
                            LstAdapter adapter = new LstAdapter(this, yards);
                            cmbYard.Adapter = adapter;
                            pgbar.Visibility = Android.Views.ViewStates.Gone;
                            // The suffix label becomes the log-spec text plus -BT, for example
                            // "ABC" gives "ABC-BT". btnSaveClicked appends it to the typed row
                            // name.
                            lbltailrow.Text = ls.lspec.ConcatenateLogspec + "-BT";
                        });
                        builder.SetNegativeButton(GetString(Resource.String.cancel), (senderAlert, args) =>
                        {
                            // Cancel empties the yard list. Because buildblankdd also zeroes
                            // logspecificationId, Save then reports that no log specification is
                            // chosen.
                            buildblankdd(cmbYard);
                            pgbar.Visibility = Android.Views.ViewStates.Gone;
                        });
                        Dialog dialog = builder.Create();
                        dialog.Show();
                    }
                    else
                    {
                        // A placeholder order empties the yards and clears the log specification,
                        // but _OrderID keeps its previous value.
                        buildblankdd(cmbYard);
                    }
                }
            }
            // With no vessel or principal chosen, the spinner above has already blanked this list
            // and the labels; rebuilding a list here would fire its selection again, endlessly.
        }
        /// <summary>
        /// Replaces a spinner's items with only the -SELECT- placeholder. It also clears the chosen
        /// log specification and both labels whichever spinner is passed, so a change at any upper
        /// level leaves no stale log specification behind.
        /// </summary>
        void buildblankdd(Spinner spnr)
        {
            List<CustomList> list = new List<CustomList>
            {
                new CustomList()
                {
                    ID = -1,
                    Displaydata = new string[] { "-" + GetString(Resource.String.select).ToUpper() + "-" },
                    ItemType = LMSMobile.Classes.CustomList.ListType.ScanMode
                }
            };
            LstAdapter adapter = new LstAdapter(this, list);
            spnr.Adapter = adapter;
            logspecificationId = 0;
            lbllogspec.Text = "";
            lbltailrow.Text = "";
        }
        #region OnClick
        /// <summary>
        /// The export makes the method callable by this name from Java, as a layout onClick does.
        /// The button's current text picks the step: the save text creates the task, and the
        /// scan-more text starts it and moves on.
        /// </summary>
        [Java.Interop.Export("btnSaveClicked")]
        public async void btnSaveClicked(Android.Views.View v)
        {
            try
            {
                pgbar.Visibility = Android.Views.ViewStates.Visible;
                // The button stays disabled while the request runs, so a second tap cannot send a
                // duplicate. It is re-enabled at the end of both the try and the catch.
                btnSave.Enabled = false;
                // The button text and the localized strings are both lowercased before comparing,
                // so only the text decides which step runs.
                if (btnSave.Text.ToLower() == GetString(Resource.String.save_button).ToLower())
                {
                    // The checks run in this order: order, log specification, yard, row text. Each
                    // failure plays the error sound and shows its own toast. A null _OrderID
                    // compares false here.
                    if (_OrderID > 0)
                    {
                        if (logspecificationId > 0)
                        {
                            var _Yard = cmbYard.SelectedItem as CustomList;
                            if (_Yard != null && _Yard.ID > 0)
                            {
                                if (!string.IsNullOrWhiteSpace(txtRow.Text))
                                {
                                    // The value 3 is passed as-is as the first argument of the
                                    // call below.
                                    int? _p = 3;
                                    int rslt = 0;
                                    // The row name is the trimmed, upper-cased input, a dash, then
                                    // the suffix label. For example, typing " r7 " with the suffix
                                    // "ABC-BT" sends "R7-ABC-BT".
                                    var rows = await WebService.AddBTOrPullOutTask(_p, null, null, _Yard.ID, logspecificationId, txtRow.Text.Trim().ToUpper() + "-" + lbltailrow.Text, _OrderID);
                                    // Response keys are matched case-insensitively. Unknown keys
                                    // are ignored, and a key with a null value leaves its field as
                                    // it was.
                                    foreach (var r in rows)
                                    {
                                        switch (r.Key.ToLower())
                                        {
                                            case "result":
                                                if (r.Value != null)
                                                {
                                                    rslt = (int)r.Value;
                                                }
                                                break;
                                            case "id":
                                                if (r.Value != null)
                                                {
                                                    TaskNumber = (int?)r.Value;
                                                }
                                                break;
                                            case "targetrowid":
                                                if (r.Value != null)
                                                {
                                                    NewRowID = (int?)r.Value;
                                                }
                                                break;
                                            case "newrowname":
                                                if (r.Value != null)
                                                {
                                                    NewRowName = r.Value.ToString();
                                                }
                                                break;
                                        }
                                    }
                                    // Zero means success; a response without a result key leaves
                                    // rslt at 0 and also takes this branch. Switching the button
                                    // text is what arms the second step.
                                    if (rslt == 0)
                                    {
                                        CustomToast.DispatchNotification(this, $"{GetString(Resource.String.task)} {TaskNumber} {GetString(Resource.String.created)}", Sound.Type.Success);
                                        btnSave.Text = GetString(Resource.String.scanmore);
                                        sound.PlayCustomSound(Sound.Type.Success);
                                    }
                                    else
                                    {
                                        sound.PlayCustomSound(Sound.Type.Error);
                                        // A nonzero result code is shown in the toast next to the
                                        // not-updated message, and the button keeps the save text
                                        // so the user can retry.
                                        CustomToast.DispatchNotification(this, $"{rslt} {GetString(Resource.String.notupdated)}", Sound.Type.Error);
                                    }
                                }
                                else
                                {
                                    sound.PlayCustomSound(Sound.Type.Error);
                                    CustomToast.DispatchNotification(this, GetString(Resource.String.plsentertailrow), Sound.Type.Error);
                                }
                            }
                            else
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                CustomToast.DispatchNotification(this, GetString(Resource.String.selectyard), Sound.Type.Error);
                            }
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            CustomToast.DispatchNotification(this, GetString(Resource.String.select) + " " + GetString(Resource.String.selectlogspec), Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        CustomToast.DispatchNotification(this, GetString(Resource.String.select) + " " + GetString(Resource.String.joborder), Sound.Type.Error);
                    }
                }
                else if (btnSave.Text.ToLower() == GetString(Resource.String.scanmore).ToLower())
                {
                    // With no task number from the first step nothing happens here, and the button
                    // is just re-enabled.
                    if (TaskNumber > 0)
                    {
                        // Task type 3 and change type 8 are sent as-is, and StartDate is stamped
                        // in UTC when the second click runs.
                        TaskModel task = new TaskModel()
                        {
                            ID = TaskNumber,
                            TaskTypeID = 3,
                            StartDate = DateTime.UtcNow,
                            ChangeTypeID = 8
                        };
                        // Awaited before navigating, so an exception here lands in the catch and
                        // the screen stays open with the scan-more text.
                        await WebService.UpdateTask(task);
                        // These property names are the JSON keys the back-tally screen receives in
                        // the "data" extra; the task and target row go in its statics.
                        Yard_BacktallyActivity.TaskID = TaskNumber.Value;
                        Yard_BacktallyActivity.TargetRowID = NewRowID.Value;
                        var taskData = JObject.FromObject(new { LogSpecificationID = logspecificationId, NewRowName = NewRowName });
                        var intent = new Intent(this, typeof(Yard_BacktallyActivity));
                        intent.PutExtra("data", taskData.ToString());
                        StartActivity(intent);
                        OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        // Finish removes this screen from the back stack, so pressing back on the
                        // next screen does not return here.
                        Finish();
                    }
                }
                btnSave.Enabled = true;
            }
            catch (Exception e)
            {
                // Any exception from the web calls or the casts is shown only by its message.
                // Fields already set from the response keep their values.
                CustomToast.DispatchNotification(this, e.Message, Sound.Type.Error);
                btnSave.Enabled = true;
            }
            // Runs after both the try and the catch paths, including every early validation
            // failure.
            pgbar.Visibility = Android.Views.ViewStates.Gone;
        }
        #endregion
        /// <summary>
        /// Back first closes a drawer that is open at the start edge. Only when no drawer is open
        /// does it leave the screen.
        /// </summary>
        public override void OnBackPressed()
        {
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
