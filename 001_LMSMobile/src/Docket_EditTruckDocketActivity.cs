/*
 * Lets a user pick a truck docket, then view and edit its principal, log specification, yard row,
 * log count and scale rate, and save the result through WebService. OnResume fills the docket
 * spinner, and choosing a docket sets off a chain of loads. The docket's allocation is fetched and
 * the form is filled, getyards rebuilds the yard spinner for the current spec, and picking a yard
 * loads its rows. The `docket` field holds the loaded allocation and `lspec` the chosen spec, and
 * both save handlers compare the form against them to decide what changed. When the scaled log
 * count changes, a JSON body is handed to an allocate or deallocate tickets activity; otherwise
 * the allocation is adjusted in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Docket_EditTruckDocketActivity : AppCompatActivity
    {
        /// <summary>
        /// Plays the error or success sound that goes with each toast.
        /// </summary>
        private Sound sound = new Sound();
        private CustomToast CustomToast = new CustomToast();
        private DrawerLayout drawerLayout;
        /// <summary>
        /// The log specification currently chosen on screen. It starts empty with ID 0, is filled
        /// from the docket on selection and replaced by the spec dialogs. Saving compares it with
        /// docket.LogSpecificationID.
        /// </summary>
        private LogSpecificationForMobile lspec = new LogSpecificationForMobile();
        /// <summary>
        /// Reloaded from the server on every OnResume.
        /// </summary>
        private List<Docketsummary> dockets = new List<Docketsummary>();
        /// <summary>
        /// Cache of yards built up across spec changes. getyards only appends to it and filters it
        /// per spec each time it builds the yard list.
        /// </summary>
        private List<Yard> yards = new List<Yard>();
        /// <summary>
        /// Filled once, when the first docket with a principal is loaded. Later docket selections
        /// reuse the same list and adapter.
        /// </summary>
        private List<CustomList> principalList = new List<CustomList>();

        // view
        private EditText txtLogCount;
        /// <summary>
        /// Holds the scale rate as a whole percentage. Saving accepts only 1 to 100, which is
        /// divided by 100 to get the fraction.
        /// </summary>
        private EditText txtScaleRate;
        private Spinner cmbDocket;
        private Spinner cmbPrincipal;
        private Spinner cmbYard;
        private Spinner cmbRow;
        private Button btnReallocate;
        private TextView lblLogspec;
        private TextView lblOpid;
        private ProgressBar pb_lookup;


        /// <summary>
        /// Allocation of the selected docket. It is null while no docket is selected or while one
        /// is loading, so every handler checks it before acting.
        /// </summary>
        private Docketsummary docket;

        /// <summary>
        /// Looks up the views and wires their handlers. The progress bar stays visible until
        /// OnResume has loaded the dockets.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Screen_Docket_EditTruckDocketActivity);

            //init view
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            new CommonHeader(this, GetString(Resource.String.title_edit_truck_docket), drawerLayout, false);

            cmbDocket = FindViewById<Spinner>(Resource.Id.cmbDocket);
            cmbDocket.ItemSelected += CmbDocket_ItemSelected;

            txtLogCount = FindViewById<EditText>(Resource.Id.txtLogCount);
            txtScaleRate = FindViewById<EditText>(Resource.Id.txtScaleRate);

            btnReallocate = FindViewById<Button>(Resource.Id.btnReallocate);

            cmbPrincipal = FindViewById<Spinner>(Resource.Id.cmbPrincipal);

            cmbYard = FindViewById<Spinner>(Resource.Id.cmbYard);
            cmbYard.ItemSelected += CmbYard_ItemSelected;

            cmbRow = FindViewById<Spinner>(Resource.Id.cmbRow);

            lblOpid = FindViewById<TextView>(Resource.Id.lblOpid);

            lblLogspec = FindViewById<TextView>(Resource.Id.lblLogspec);
            lblLogspec.Click += LblLogspec_Click;

            pb_lookup = FindViewById<ProgressBar>(Resource.Id.pb_lookup);
            pb_lookup.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Reloads the docket list each time the screen resumes, so the spinner reflects the
        /// server. The first entry is a placeholder with ID -1, which the selection handler treats
        /// as "no docket".
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            dockets = await WebService.GetDockets();

            List<CustomList> docketList = new List<CustomList>()
            {
                new CustomList()
                {
                    ID = -1,
                    Displaydata = new string[] {
                        "-" + GetString(Resource.String.generic_select).ToUpper() + "-"
                    },
                    ItemType = CustomList.ListType.ScanMode
                }
            };

            // Dockets are sorted by number and de-duplicated by ID, keeping the first occurrence.
            foreach (Docketsummary d in dockets.OrderBy(d => d.DocketNumber))
            {
                if (!docketList.Any(p => p.ID == d.ID))
                {
                    docketList.Add(
                        new CustomList()
                        {
                            ID = (int)d.ID,
                            Displaydata = new string[] {
                                d.DocketNumber
                            },
                            ItemType = CustomList.ListType.ScanMode
                        }
                    );
                }
            }
            // Setting a new adapter replaces the list, so a docket selected before the pause has
            // to be picked again.
            LstAdapter dockettruck_adapter = new LstAdapter(this, docketList);
            cmbDocket.Adapter = dockettruck_adapter;

            pb_lookup.Visibility = ViewStates.Gone;

        }


        /// <summary>
        /// Clears the docket first, so other handlers that fire during the await see no docket.
        /// Only entries with ID above 0 trigger a load. If the fetch returns null or a docket
        /// without a principal, the form is left as it was.
        /// </summary>
        private async void CmbDocket_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            docket = null;

            if (cmbDocket.SelectedItem is CustomList slot && slot.ID > 0){
                docket = await WebService.GetDocketMobileAllocation(slot.ID);

                if (docket != null && docket.PrincipalID > 0)
                {
                    // A null spec ID becomes 0, which getyards, LblLogspec_Click and
                    // CmbYard_ItemSelected all treat as "no spec".
                    lspec.ID = docket.LogSpecificationID ?? 0;
                    lspec.PrincipalID = docket.PrincipalID;

                    if (principalList != null && principalList.Count == 0)
                    {
                        // The principals offered are the user's companies enabled at, and located
                        // at, the user's last location, sorted by name.
                        foreach (UserCompany c in MainActivity.CurrentUser.UserCompanyList.Where(uc => uc.EnabledLocationId == MainActivity.CurrentUser.LastLocationId.Value && uc.LocationID == MainActivity.CurrentUser.LastLocationId.Value).OrderBy(p => p.FullName))
                        {
                            principalList.Add(
                                new CustomList()
                                {
                                    ID = c.ID ?? 0,
                                    Displaydata = new string[] {
                            c.FullName
                        },
                                    ItemType = CustomList.ListType.ScanMode
                                }
                            );
                        }
                        LstAdapter adapter = new LstAdapter(this, principalList);
                        cmbPrincipal.Adapter = adapter;
                        // Attached after the adapter is set. Because the list is filled only once,
                        // the handler is attached only once.
                        cmbPrincipal.ItemSelected += CmbPrincipal_ItemSelected;
                    }

                    if (cmbPrincipal.Adapter is LstAdapter cmbprincipaladapter)
                    {
                        // lspec.PrincipalID was set to the docket's principal above, so if this
                        // selection fires CmbPrincipal_ItemSelected, its principal check finds no
                        // change and no dialog opens.
                        cmbPrincipal.SetSelection(cmbprincipaladapter.getIndex(docket.PrincipalID ?? 0));
                    }

                    // Shows the spec as species:grade:cut/sale:treatment.
                    lblLogspec.Text = docket.Species + ":" + docket.Grade + ":" + docket.CutLength + "/" + docket.SaleLength + ":" + docket.Treatment;

                    lblOpid.Text = docket.OpID;
                    txtLogCount.Text = docket.LogCount + "";
                    // ScaleRate is a fraction and is shown as a rounded percentage. For example,
                    // 0.29f × 100 is about 28.9999, which rounds to 29.
                    txtScaleRate.Text = (int)Math.Round(docket.ScaleRate * 100) + "";

                    // The yard list has to be rebuilt for the docket's spec before the docket's
                    // yard can be found in it.
                    await getyards();

                    if (cmbYard.Adapter is LstAdapter cmbyardadapter)
                    {
                        if (docket.YardID > 0)
                        {
                            cmbYard.SetSelection(cmbyardadapter.getIndex(docket.YardID ?? 0));
                        }
                    }
                    // Reallocation is offered only while none of the docket's logs are ticketed.
                    btnReallocate.Visibility = docket.TicketedLogcount == 0 ? ViewStates.Visible : ViewStates.Gone;
                }
            }
            else
            {
                // Placeholder chosen: the form is blanked and the other spinners go back to their
                // first entry.
                lblLogspec.Text = "";
                lblOpid.Text = "";
                txtLogCount.Text = "";
                txtScaleRate.Text = "";
                btnReallocate.Visibility = ViewStates.Gone;
                cmbPrincipal.SetSelection(0);
                cmbYard.SetSelection(0); 
                cmbRow.SetSelection(0);
            }
        }

        /// <summary>
        /// Opens the spec picker for the selected principal, preloaded with the current spec. It
        /// only works once a docket has been loaded with a spec and a principal is selected.
        /// </summary>
        private void LblLogspec_Click(object sender, EventArgs e)
        {
            if (lspec != null && lspec.ID > 0)
            {
                CustomList pid = cmbPrincipal.SelectedItem as CustomList;
                if (pid != null && pid.ID > 0 && docket != null)
                {
                    pb_lookup.Visibility = ViewStates.Visible;
                    var ls = new SelectLogspecification(this, new UserCompany
                    {
                        ID = pid.ID,
                        FullName = pid.Displaydata[0]
                    }, lspec);

                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this, Resource.Style.DialogTheme);
                    Android.App.AlertDialog alert = dialog.Create();
                    alert.SetTitle(GetString(Resource.String.generic_logspecification));
                    alert.SetCancelable(true);
                    alert.SetView(ls.masterlayout);
                    alert.SetButton((int)Android.Content.DialogButtonType.Positive, GetString(Resource.String.generic_select), async (senderAlert, args) => {
                        // A new spec is adopted only if it differs from the current one. Adopting
                        // it updates the label and scale rate and rebuilds the yard list for that
                        // spec.
                        if (ls.lspec.ID != lspec.ID)
                        {
                            lspec = ls.lspec;
                            lblLogspec.Text = ls.lspec.ConcatenateLogspec;
                            txtScaleRate.Text = lspec.ScaleRate + "";

                            await getyards();
                        }

                        // getyards also hides the bar, but this line covers the case where the
                        // same spec is picked again and getyards is not called.
                        pb_lookup.Visibility = ViewStates.Gone;
                    });
                    alert.SetButton((int)Android.Content.DialogButtonType.Negative, GetString(Resource.String.generic_cancel), (senderAlert, args) => {
                        pb_lookup.Visibility = ViewStates.Gone;
                    });
                    alert.Show();
                }
            }
        }

        /// <summary>
        /// When the selected principal differs from the one the current spec belongs to, the user
        /// is asked to choose a spec for the new principal. Choosing the placeholder, or having no
        /// docket loaded, resets the spec and empties the yard and row lists.
        /// </summary>
        private void CmbPrincipal_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList pid = cmbPrincipal.SelectedItem as CustomList;
            if (pid != null && pid.ID > 0 && docket != null  
                && docket.ID > 0)
            {
                if (lspec.PrincipalID != pid.ID)
                //if user choose principal other than docket's principal, suggest them to change log spec as well
                {
                    pb_lookup.Visibility = ViewStates.Visible;
                    var ls = new SelectLogspecification(this, new UserCompany
                    {
                        ID = pid.ID,
                        FullName = pid.Displaydata[0]
                    });

                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this, Resource.Style.DialogTheme);
                    Android.App.AlertDialog alert = dialog.Create();
                    alert.SetTitle(GetString(Resource.String.generic_logspecification));
                    alert.SetCancelable(true);
                    alert.SetView(ls.masterlayout);
                    // Any spec chosen here is adopted, and getyards then rebuilds the yards and
                    // hides the progress bar.
                    alert.SetButton((int)Android.Content.DialogButtonType.Positive, GetString(Resource.String.generic_select), async (senderAlert, args) => {
                        lspec = ls.lspec;
                        lblLogspec.Text = ls.lspec.ConcatenateLogspec;
                        txtScaleRate.Text = lspec.ScaleRate + "";

                        await getyards();                
                    });
                    alert.SetButton((int)Android.Content.DialogButtonType.Negative, GetString(Resource.String.generic_cancel), (senderAlert, args) => {
                        // Cancelling puts the spinner back on the docket's own principal, which
                        // can fire this handler again.
                        if (cmbPrincipal.Adapter is LstAdapter cmbprincipaladapter)
                        {
                            cmbPrincipal.SetSelection(cmbprincipaladapter.getIndex(docket.PrincipalID ?? 0));
                        }
                        pb_lookup.Visibility = ViewStates.Gone;
                    });
                    alert.Show();
                }
            }
            else
            {
                lspec = new LogSpecificationForMobile();
                lblLogspec.Text = "";
                cmbYard.Adapter = null;
                cmbRow.Adapter = null;
            }
        }

        private async Task getyards()
        {
            // Yards are only listed for delivery dockets with a chosen spec. Otherwise the yard
            // and row lists are cleared.
            if (docket != null && docket.IsDelivery && lspec != null && lspec.ID > 0)
            {
                // A fetch is made only when no cached yard has this spec as its own and no cached
                // yard lists it among its linked specs, so repeat visits to a spec reuse the
                // cache.
                if (!yards.Any(y => y.LogSpecificationID == lspec.ID))
                {
                    List<string> linkedstrings = new List<string>();

                    foreach (var l in yards.Where(y => !string.IsNullOrWhiteSpace(y.LinkedLogspecs)))
                    {
                        // LinkedLogspecs is a comma-separated list of spec IDs; for example,
                        // "12,15" becomes "12" and "15", and each is parsed as an integer below.
                        linkedstrings.AddRange(l.LinkedLogspecs.Split(','));
                    }
                    if (!linkedstrings.Any(lss => int.Parse(lss) == lspec.ID))
                    {
                        // Yards returned for the spec are appended to the cache as they are.
                        // Duplicates are dropped by ID when the list is built below.
                        foreach (var y in await WebService.GetYardsForLogSpec(lspec.ID, open: true))
                        {
                            yards.Add(y);
                        }
                    }
                }

                // The placeholder, ID -1, comes first, so a freshly built list selects nothing.
                List<CustomList> yardList = new List<CustomList>()
                {
                    new CustomList()
                    {
                        ID = -1,
                        Displaydata = new string[] {
                            "-" + GetString(Resource.String.generic_select).ToUpper() + "-"
                        },
                        ItemType = CustomList.ListType.ScanMode
                    }
                };
                foreach (Yard y in yards.OrderBy(y => y.YardName))
                {
                    // The list starts with the current spec ID, so Skip(1) below looks only at the
                    // yard's linked entries. For example, with spec 7 and a yard whose own spec is
                    // 3 and whose links are "7,9", the list is 7,7,9; the linked part 7,9 contains
                    // 7, so the yard is listed.
                    List<string> lspecstring = new List<string> { lspec.ID + "" };
                    if (!string.IsNullOrWhiteSpace(y.LinkedLogspecs))
                    {
                        lspecstring.AddRange(y.LinkedLogspecs.Split(','));
                    }

                    // This tests whether this yard's own spec is the spec, or its linked specs include
                    // the spec.
                    if (!yardList.Any(p => p.ID == y.ID) && (y.LogSpecificationID == lspec.ID || lspecstring.Skip(1).Any(lss => int.Parse(lss) == lspec.ID)))
                    {
                        yardList.Add(
                            new CustomList()
                            {
                                ID = (int)y.ID,
                                Displaydata = new string[] {
                                    y.YardName
                                },
                                ItemType = CustomList.ListType.ScanMode
                            }
                        );
                    }
                }
                // A new adapter starts on the placeholder, and CmbYard_ItemSelected treats the
                // placeholder by emptying the row list.
                LstAdapter yard_adapter = new LstAdapter(this, yardList);
                cmbYard.Adapter = yard_adapter;
            }
            else
            {
                cmbYard.Adapter = null;
                cmbRow.Adapter = null;
            }
            // Hides the progress bar shown by the callers, on both branches.
            pb_lookup.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Loads the rows of the chosen yard and keeps the open ones whose spec matches. It needs a
        /// yard, a spec and a loaded docket; otherwise the row list is emptied.
        /// </summary>
        private async void CmbYard_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Java.Lang.Object selectedItem = cmbYard.SelectedItem;

            if (selectedItem is CustomList yard && yard.ID > 0 && lspec.ID > 0 && docket != null)
            {
                pb_lookup.Visibility = ViewStates.Visible;

                var rows = await WebService.GetRowsMobile(yard.ID);
                // Takes the link string of the first cached yard with this ID that has a non-blank
                // one.
                string rowlspec = yards.Where(y => y.ID == yard.ID && !string.IsNullOrWhiteSpace(y.LinkedLogspecs)).Select(y => y.LinkedLogspecs).FirstOrDefault();

                List<string> lspecstring = new List<string> { lspec.ID + "" };

                if (!string.IsNullOrWhiteSpace(rowlspec))
                {
                    string[] rowlspecs = rowlspec.Split(',');
                    // Linked specs count only when the current spec is among them. With spec 7,
                    // links "7,9" allow rows of spec 7 or 9, while links "3,9" leave only spec 7.
                    if (rowlspecs.Any(ls => int.Parse(ls) == lspec.ID))
                    {
                        lspecstring.AddRange(rowlspecs);
                    }
                }

                var q = rows.Where(r => r.Open && lspecstring.Any(lss => int.Parse(lss) == r.LogSpecificationID)).ToList();

                List<CustomList> rowList = new List<CustomList>()
                {
                    new CustomList()
                    {
                        ID = -1,
                        Displaydata = new string[] {
                            "-" + GetString(Resource.String.generic_select).ToUpper() + "-"
                        },
                        ItemType = CustomList.ListType.ScanMode
                    },
                };

                foreach (var item in q.OrderBy(r => r.RowName))
                {
                    if (!rowList.Any(p => p.ID == item.ID))
                    {
                        rowList.Add(
                            new CustomList()
                            {
                                ID = (int)item.ID,
                                Displaydata = new string[] {
                                    item.RowName
                                },
                                ItemType = CustomList.ListType.ScanMode
                            }
                        );
                    }
                }

                LstAdapter dockettruck_adapter = new LstAdapter(this, rowList);
                cmbRow.Adapter = dockettruck_adapter;

                // The docket's own row is preselected only if it survived the filter; otherwise
                // the placeholder is shown.
                if (docket.RowID > 0 && q.Any(r => r.ID == docket.RowID))
                {
                    cmbRow.SetSelection(dockettruck_adapter.getIndex(docket.RowID ?? 0));
                }
                else
                {
                    cmbRow.SetSelection(0);
                }
            }
            else
            {
                cmbRow.Adapter = null;
            }
            pb_lookup.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Exported under this name so the layout's onClick attribute can reach it. It validates
        /// the form, sends principal, spec and row changes, then turns any change in log count or
        /// scale rate into ticket allocation work.
        /// </summary>
        [Java.Interop.Export("btnSaveClicked")]
        public async void btnSaveClicked(View v)
        {
            if (docket != null && docket.ID > 0)
            {
                int response = -1;
                bool hasChanged = false;
                bool logcountchanged = false;

                // A fresh summary carrying the docket's identity and current values. Fields the
                // user changed are overwritten below; DocketNumber is left null for the update
                // call.
                Docketsummary newdockdet = new Docketsummary
                {
                    ID = docket.ID,
                    DocketNumber = null,
                    LocationID = docket.LocationID,
                    TransportModeId = docket.TransportModeId,
                    IsDelivery = docket.IsDelivery,
                    InTransit = docket.InTransit,
                    Confirmed = docket.Confirmed ?? false,
                    PrincipalID = docket.PrincipalID,
                    LogSpecificationID = docket.LogSpecificationID
                };

                float srate = 0;

                CustomList pid = cmbPrincipal.SelectedItem as CustomList;
                if (pid != null && pid.ID > 0 && pid.ID != docket.PrincipalID)
                {
                    newdockdet.PrincipalID = pid.ID;
                    hasChanged = true;
                }
                if (docket.LogSpecificationID != lspec.ID)
                {
                    newdockdet.LogSpecificationID = lspec.ID;
                    hasChanged = true;
                }

                int logcount;
                // An unparsable log count leaves 0, which is rejected below if the docket already
                // has logs.
                int.TryParse(txtLogCount.Text, out logcount);
                int scrate;
                // The scale rate must parse and lie in 1 to 100 even when nothing else changed;
                // for example, "25" becomes 0.25.
                if (int.TryParse(txtScaleRate.Text, out scrate) && scrate > 0 && scrate <= 100)
                {
                    srate = (float)scrate / 100;
                    // A change in either the count or the rate marks the log count as changed. A
                    // count of 0 is allowed only when the docket also had none.
                    if (docket.LogCount != logcount || docket.ScaleRate != srate)
                    {
                        if (logcount >= 0)
                        {
                            if (logcount == 0 && docket.LogCount > 0)
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                CustomToast.DispatchNotification(this, GetString(Resource.String.error_log_count_below_one), Sound.Type.Error);
                                return;
                            }
                            logcountchanged = true;
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            CustomToast.DispatchNotification(this, GetString(Resource.String.error_log_count_below_one), Sound.Type.Error);
                            return;
                        }
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    CustomToast.DispatchNotification(this, GetString(Resource.String.error_scale_rate_not_valid), Sound.Type.Error);
                    return;
                }

                CustomList r = cmbRow.SelectedItem as CustomList;
                if (r != null && r.ID > 0 && r.ID != docket.RowID)
                {
                    newdockdet.RowID = r.ID;
                    hasChanged = true;
                }

                // UpdateDocket is called only when the principal, spec or row changed. A change in
                // count or rate alone skips it and carries on as if it had succeeded, with
                // response 0.
                if (hasChanged)
                {
                    response = await WebService.UpdateDocket(newdockdet, logcountchanged);
                    if (response != 0)
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        CustomToast.DispatchNotification(this, GetString(Resource.String.Error_Message) + " " + response, Sound.Type.Error);
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Success);
                        CustomToast.DispatchNotification(this, GetString(Resource.String.generic_successupdate), Sound.Type.Success);
                    }
                }
                else
                {
                    response = 0;
                }

                //adjust deallocation locally to avoid repeat http request
                if (logcountchanged && response == 0)
                {
                    // Copies the values just sent into the loaded docket, so a later save compares
                    // against them instead of the old ones.
                    docket.PrincipalID = newdockdet.PrincipalID;
                    docket.LogSpecificationID = lspec.ID;
                    docket.RowID = newdockdet.RowID;

                    // The scaled count is the ceiling of count × rate, with the product first
                    // rounded to 2 places. This stops float noise from pushing it up a whole log:
                    // 10 × 0.3f is about 3.0000001, which becomes 3.00 and then 3. Likewise, 10 at
                    // 0.25 gives 2.5, then 3, leaving 7 unscaled.
                    int newlogscaled = (int)Math.Ceiling(Math.Round(logcount * srate, 2));
                    int oldlogscaled = (int)Math.Ceiling(Math.Round(docket.LogCount * docket.ScaleRate, 2));
                    int oldlogtotalscale = docket.LogCount - oldlogscaled;
                    int newlogtotalscale = logcount - newlogscaled;
                    newdockdet.LogCount = logcount;
                    newdockdet.DocketNumber = docket.DocketNumber;
                    newdockdet.ScaleRate = srate;

                    // A change in the scaled count needs ticket work on another screen: allocate
                    // when it grows, deallocate when it shrinks. The JSON is passed in the "data"
                    // extra.
                    if (newlogscaled != oldlogscaled)
                    {
                        if (newlogscaled > oldlogscaled)
                        {
                            string message = GetString(Resource.String.generic_successupdate) + ". " + GetString(Resource.String.request_allocate_tickets);

                            // toaddpseudologs is the change in the unscaled rest and can be
                            // zero or negative. For example, 10 at 0.3 moving to 10 at 0.5 gives
                            // 5-3 = 2 to allocate and 5-7 = -2 here.
                            JObject body = JObject.FromObject(new { docket = newdockdet, toaddreallogs = newlogscaled - oldlogscaled, toaddpseudologs = newlogtotalscale - oldlogtotalscale });

                            CustomToast.DispatchNotification(this, message, Sound.Type.Success);
                            var intent = new Intent(this, typeof(Docket_AllocateTicketsActivity));
                            intent.PutExtra("data", body.ToString());
                            StartActivity(intent);
                            OverridePendingTransition(Resource.Animation.abc_grow_fade_in_from_bottom, Resource.Animation.abc_shrink_fade_out_from_bottom);
                        }
                        else
                        {
                            string message = GetString(Resource.String.generic_successupdate) + ". " + GetString(Resource.String.request_deallocate_tickets);

                            // For example, moving 10 at 0.5 to 10 at 0.3 takes the scaled count
                            // from 5 to 3 and the rest from 5 to 7. That removes 2 real logs and
                            // adds 2 pseudo logs.
                            JObject body = JObject.FromObject(new { docket = newdockdet, toremovereallogs = oldlogscaled - newlogscaled, toaddpseudologs = newlogtotalscale - oldlogtotalscale });

                            CustomToast.DispatchNotification(this, message, Sound.Type.Success);
                            var intent = new Intent(this, typeof(Docket_DeallocateTicketsActivity));
                            intent.PutExtra("data", body.ToString());
                            StartActivity(intent);
                            OverridePendingTransition(Resource.Animation.abc_grow_fade_in_from_bottom, Resource.Animation.abc_shrink_fade_out_from_bottom);
                        }
                    }
                    else
                    {
                        // The scaled count is unchanged, so only the unscaled rest moves. For
                        // example, 10 at 0.25 (3 scaled, 7 rest) moving to 11 at 0.2 gives
                        // ceiling(2.2) = 3 scaled and 8 rest, so this is 1.
                        int additional_scale = newlogtotalscale - oldlogtotalscale;

                        response = await WebService.MobileAllocationDeallocation(newdockdet, new List<string>(), false, additional_scale);
                        if (response == 0)
                        {
                            sound.PlayCustomSound(Sound.Type.Success);
                            // Only this path updates the loaded docket's count and rate. The
                            // allocate and deallocate paths leave them to the activity they start.
                            docket.LogCount = newdockdet.LogCount;
                            docket.ScaleRate = newdockdet.ScaleRate;
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            CustomToast.DispatchNotification(this, GetString(Resource.String.Error_Message) + " " + response, Sound.Type.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same validation and update as btnSaveClicked, but after a successful or skipped update
        /// it always opens the allocate screen, whether or not the count changed. The button is
        /// shown only while the docket has no ticketed logs.
        /// </summary>
        [Java.Interop.Export("btnReallocateClicked")]
        public async void btnReallocateClicked(View v)
        {
            if (docket != null && docket.ID > 0)
            {
                int response = -1;
                bool hasChanged = false;
                bool logcountchanged = false;

                Docketsummary newdockdet = new Docketsummary
                {
                    ID = docket.ID,
                    DocketNumber = null,
                    LocationID = docket.LocationID,
                    TransportModeId = docket.TransportModeId,
                    IsDelivery = docket.IsDelivery,
                    InTransit = docket.InTransit,
                    Confirmed = docket.Confirmed ?? false,
                    PrincipalID = docket.PrincipalID,
                    LogSpecificationID= docket.LogSpecificationID
                };

                float newsrate = 0;

                CustomList pid = cmbPrincipal.SelectedItem as CustomList;
                if (pid != null && pid.ID > 0 && pid.ID != docket.PrincipalID)
                {
                    newdockdet.PrincipalID = pid.ID;
                    hasChanged = true;
                }
                if (docket.LogSpecificationID != lspec.ID)
                {
                    newdockdet.LogSpecificationID = lspec.ID;
                    hasChanged = true;
                }

                int Newlogcount;
                int.TryParse(txtLogCount.Text, out Newlogcount);
                int x;
                if (int.TryParse(txtScaleRate.Text, out x) && x > 0 && x <= 100)
                {
                    newsrate = (float)x / 100;
                    if (docket.LogCount != Newlogcount || docket.ScaleRate != newsrate)
                    {
                        if (Newlogcount >= 0)
                        {
                            if (Newlogcount == 0 && docket.LogCount > 0)
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                CustomToast.DispatchNotification(this, GetString(Resource.String.error_log_count_below_one), Sound.Type.Error);
                                return;
                            }
                            logcountchanged = true;
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            CustomToast.DispatchNotification(this, GetString(Resource.String.error_log_count_below_one), Sound.Type.Error);
                            return;
                        }
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    CustomToast.DispatchNotification(this, GetString(Resource.String.error_scale_rate_not_valid), Sound.Type.Error);
                    return;
                }

                CustomList r = cmbRow.SelectedItem as CustomList;
                if (r != null && r.ID > 0 && r.ID != docket.RowID)
                {
                    newdockdet.RowID = r.ID;
                    hasChanged = true;
                }

                if (hasChanged)
                {
                    response = await WebService.UpdateDocket(newdockdet, logcountchanged);
                    if (response != 0)
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        CustomToast.DispatchNotification(this, GetString(Resource.String.Error_Message) + " " + response, Sound.Type.Error);
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Success);
                        CustomToast.DispatchNotification(this, GetString(Resource.String.generic_successupdate), Sound.Type.Success);
                    }
                }
                else
                {
                    response = 0;
                }

                //adjust deallocation locally to avoid repeat http request
                if (response == 0)
                {
                    // Keeps the loaded docket in step with what was sent, as the save handler
                    // does.
                    docket.PrincipalID = newdockdet.PrincipalID;
                    docket.LogSpecificationID = lspec.ID;
                    docket.RowID = newdockdet.RowID;

                    #region reallocation
                    int oldologcount = docket.LogCount;
                    float oldscaleRate = docket.ScaleRate;
                    int oldologscaled = (int)Math.Ceiling(Math.Round(oldologcount * oldscaleRate, 2));
                    int oldologtotalscale = oldologcount - oldologscaled;
                    int newlogscaled = (int)Math.Ceiling(Math.Round(Newlogcount * newsrate, 2));
                    int newlogtotalscale = Newlogcount - newlogscaled;
                    newdockdet.LogCount = Newlogcount;
                    newdockdet.DocketNumber = docket.DocketNumber;
                    newdockdet.ScaleRate = newsrate;

                    // Unlike the save path, the real logs to add are the whole new scaled count,
                    // not the difference; pseudo logs are still the change in the rest. For
                    // example, 10 at 0.25 left unchanged sends 3 real logs and 0 pseudo logs.
                    JObject body = JObject.FromObject(new { docket = newdockdet, toaddreallogs = newlogscaled, toaddpseudologs = newlogtotalscale - oldologtotalscale });

                    var intent = new Intent(this, typeof(Docket_AllocateTicketsActivity));
                    intent.PutExtra("data", body.ToString());
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.abc_grow_fade_in_from_bottom, Resource.Animation.abc_shrink_fade_out_from_bottom);
                    #endregion
                }
            }
        }


        public override void OnBackPressed()
        {
            // If the navigation drawer is open - close it with the back button.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
                return;
            }
            // With the drawer closed, back falls through to the default behaviour and leaves the
            // screen.
            base.OnBackPressed();
        }        
    }
}
