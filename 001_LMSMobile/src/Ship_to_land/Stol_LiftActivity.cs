/*
 * Drives a landscape screen for unloading cargo from a vessel for the job order held in
 * Stos_SelectJobActivity.Order. The user picks a lot, then a vessel space, then a log
 * specification, sees planned, dispatched and remaining volumes, and scans an entry that creates
 * an unload lift. On resume it starts a SignalR connection; once that connects it joins the "Lift"
 * group and loads the order's lot rows, and later lift events for the remembered lot refetch the
 * lifts and redraw both pages. The three spinners cascade through their ItemSelected handlers,
 * each reading the others' current items, and every path ends in bindlotprogress and
 * bindcurrentlifts, which draw into the first and second pager fragments. A successful save, or a
 * tap on a dispatched lift, opens Stol_ScanLiftActivity with the lift as JSON, and OnStop detaches
 * the hub handlers and stops the connection.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using LMSMobile.Classes;
using LMSMobile.Scan_to_shipManagement;
using static LMSShared.Classes.Enums;
using LMSShared.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LMSMobile.Ship_to_land
{
    /// <summary>
    /// Each spinner entry is a CustomList whose ID is the database key, with -1 for the leading
    /// placeholder; the handlers treat only an ID above zero as a real choice.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Landscape)]
    public class Stol_LiftActivity : AppCompatActivity
    {
        SectionsPagerAdapter mSectionsPagerAdapter;
        AndroidX.ViewPager.Widget.ViewPager mViewPager;

        /// <summary>
        /// Set while Txt_scaninput_KeyPress handles an Enter key and cleared again before that
        /// handler returns.
        /// </summary>
        bool _Scanned = false;
        /// <summary>
        /// Rows from GetUnloadLotsVesselSpace for the order; one lot ID can repeat across rows with
        /// different VesselSpaceID and LogSpecificationID values, which is why each spinner builder
        /// drops duplicates.
        /// </summary>
        List<LotPartial> LotsVesselSpaceList = new List<LotPartial>();
        /// <summary>
        /// Lifts for the selected place and lot, replaced on each place choice and on each matching
        /// hub event; the figures, the lift list, saving and list clicks all read it.
        /// </summary>
        List<VesselLift> vessellifts = new List<VesselLift>();
        /// <summary>
        /// Rows collected while log specification entries are built, used only to test whether the
        /// remembered logspecid can be reselected.
        /// </summary>
        List<LotPartial> logspecs = new List<LotPartial>();

        /// <summary>
        /// Wrapper holding the hub connection and proxy; its LiftEvent delivers JSON about lifts of
        /// an order.
        /// </summary>
        SignalRBase Instance = new SignalRBase();
        /// <summary>
        /// Hub group joined after each connect; OnResume sets it before connecting because the
        /// state handler reads it.
        /// </summary>
        string groupName = "";

        /// <summary>
        /// The last complete lot, place and log specification choice, written together only when
        /// all three spinners hold real items and null until then; they drive reselection after a
        /// reload, filter hub events and gate saving.
        /// </summary>
        int? lotid = null;
        int? placeid = null;
        int? logspecid = null;

        Android.Widget.Spinner cmbLot;
        Android.Widget.Spinner cmbPlace;
        Android.Widget.Spinner cmbLogspec;
        /// <summary>
        /// The save button and the scan box belong to the first pager fragment and are looked up
        /// only in bindlotprogress, so they stay null until that has run once.
        /// </summary>
        Android.Widget.Button btnSave;
        Android.Widget.ProgressBar pgbar;
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        Android.Widget.EditText txt_scaninput;
        /// <summary>
        /// Guard so the scan box and save button get their handlers once, since bindlotprogress
        /// runs on every selection change.
        /// </summary>
        bool eventadded = false;
        /// <summary>
        /// The same one-time guard for the lift list's ItemClick in bindcurrentlifts.
        /// </summary>
        bool listeventadded = false;
        AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout;
        /// <summary>
        /// Builds the views and wiring only; no data loads here, and the lots arrive after the hub
        /// connects during OnResume.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.stol_lift);

            drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.drawer_layout);
            // The header is given the drawer layout, which OnBackPressed also checks.
            var header = new CommonHeader(this, GetString(Resource.String.Ship_to_LandLifting), drawerLayout);

            mViewPager = (AndroidX.ViewPager.Widget.ViewPager)FindViewById(Resource.Id.container);

            // create an adapter that knows which fragment should be shown on each page
            mSectionsPagerAdapter = new SectionsPagerAdapter(SupportFragmentManager);
            mViewPager.Adapter = mSectionsPagerAdapter;

            //TabLayout with ViewPager
            Google.Android.Material.Tabs.TabLayout tabLayout = (Google.Android.Material.Tabs.TabLayout)FindViewById(Resource.Id.tabs);
            // The two listeners keep tabs and pages in step both ways: swiping changes the
            // selected tab and tapping a tab moves the pager.
            mViewPager.AddOnPageChangeListener(new Google.Android.Material.Tabs.TabLayout.TabLayoutOnPageChangeListener(tabLayout));
            tabLayout.AddOnTabSelectedListener(new Google.Android.Material.Tabs.TabLayout.ViewPagerOnTabSelectedListener(mViewPager));

            cmbLot = FindViewById<Android.Widget.Spinner>(Resource.Id.spnlot);
            // The handlers are hooked before any adapter is set, so adapters assigned later in
            // getlotinfo and the handlers themselves feed the cascade.
            cmbLot.ItemSelected += CmbLot_ItemSelected;

            cmbPlace = FindViewById<Android.Widget.Spinner>(Resource.Id.spnVesselspace);
            cmbPlace.ItemSelected += CmbPlace_ItemSelected;

            cmbLogspec = FindViewById<Android.Widget.Spinner>(Resource.Id.spnLogspec);
            cmbLogspec.ItemSelected += CmbLogspec_ItemSelected;

            pgbar = FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressBar1);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The bar stays up until getlotinfo hides it after the lots load.
            pgbar.Visibility = Android.Views.ViewStates.Visible;
            groupName = "Lift";
            startConnection();
        }

        /// <summary>
        /// Start is called only from the Disconnected state, so a connection that is still running
        /// keeps going without raising a new Connected transition. Errors are swallowed by the
        /// catch.
        /// </summary>
        private async void startConnection()
        {
            try
            {
                // Handlers are attached before Start so that the Connected transition raised by
                // Start reaches HubConnection_StateChanged, which subscribes to the group and
                // loads the lots. They are detached first, so a resume without a stop does not
                // attach them twice.
                Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                Instance.LiftEvent -= Instance_LiftEvent;
                Instance.hubConnection.StateChanged += HubConnection_StateChanged;
                Instance.LiftEvent += Instance_LiftEvent;
                if (Instance.hubConnection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                {
                    await Instance.hubConnection.Start();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Refetches and redraws when the hub reports lifts for the remembered lot of this order;
        /// the redraw is posted with RunOnUiThread because it touches views.
        /// </summary>
        private async void Instance_LiftEvent(string data)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    // The payload is JSON for a VesselLiftsByOrder; an unparsable message ends in
                    // the catch and a null result is skipped, with no redraw either way.
                    var OrderLifts = JsonConvert.DeserializeObject<VesselLiftsByOrder>(data);
                    if (OrderLifts != null)
                    {
                        int orderid = OrderLifts.OrderID;
                        // Events for other orders are ignored. So are events for any lot except
                        // the remembered lotid, and every event before a full selection has set
                        // placeid, since a null lotid never equals the event's LotID.
                        if (orderid == Stos_SelectJobActivity.Order.ID)
                        {
                            if (lotid == OrderLifts.LotID && placeid != null)
                            {
                                // Uses the remembered ids rather than the spinners' current items,
                                // so the lifts follow the last complete selection.
                                vessellifts = await WebService.GetVesselLiftsByLot(placeid, (int)lotid);
                                RunOnUiThread(() =>
                                {
                                    bindlotprogress();
                                    bindcurrentlifts();
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Only the Connected transition is acted on: the group subscription finishes before the
        /// lot list loads, and getlotinfo is posted to the UI thread because it sets adapters and
        /// hides the progress bar.
        /// </summary>
        private async void HubConnection_StateChanged(Microsoft.AspNet.SignalR.Client.StateChange obj)
        {
            try
            {
                if (obj.NewState == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected)
                {
                    await Instance.LMSHubProxy.Invoke("SubscribeHub", groupName);
                    RunOnUiThread(() =>
                    {
                        getlotinfo();
                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Loads the order's rows into LotsVesselSpaceList and fills the lot spinner with the
        /// placeholder plus one entry per distinct lot ID, in row order. For example, rows for lots
        /// 7, 7 and 9 give the entries -1, 7 and 9.
        /// </summary>
        private async void getlotinfo()
        {
            LotsVesselSpaceList = await WebService.GetUnloadLotsVesselSpace((int)Stos_SelectJobActivity.Order.ID);

            List<CustomList> lots = new List<CustomList>();
            lots.Add(new CustomList()
            {
                ID = -1,
                Displaydata = new string[] { "-" + this.GetString(Resource.String.selectmode).ToUpper() + "-" },
                ItemType = CustomList.ListType.ScanMode
            });

            foreach (var item in LotsVesselSpaceList)
            {
                if (!lots.Any(lt => lt.ID == item.ID))
                {
                    lots.Add(new CustomList()
                    {
                        ID = (int)item.ID,
                        Displaydata = new string[] { item.LotNumber },
                        ItemType = CustomList.ListType.ScanMode
                    });
                }
            }

            var adapter = new LstAdapter(this, lots);
            cmbLot.Adapter = adapter;
            // After a reconnect the remembered lot is selected again if it is still among the
            // rows, and its selection handler then rebuilds the places and may reselect placeid in
            // turn.
            if (lotid != null)
            {
                if (LotsVesselSpaceList.Any(lt => lt.ID == lotid))
                {
                    var adapter_ = cmbLot.Adapter as LstAdapter;
                    if (adapter_ != null)
                    {
                        cmbLot.SetSelection(adapter_.getIndex((int)lotid));
                    }
                }

            }
            pgbar.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Rebuilds the place list for the chosen lot, with one entry per distinct VesselSpaceID
        /// and the label VesselSpace (Level + Hatch), the value the figures compare lifts with.
        /// Choosing the placeholder resets both dependent spinners, and each reset also rebinds
        /// the progress view.
        /// </summary>
        private void CmbLot_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            var lot = cmbLot.SelectedItem as CustomList;
            // A missing item or the placeholder falls to the else branch.
            if (lot != null && lot.ID > 0)
            {
                List<CustomList> places = new List<CustomList>();
                places.Add(new CustomList()
                {
                    ID = -1,
                    Displaydata = new string[] { "-" + this.GetString(Resource.String.selectmode).ToUpper() + "-" },
                    ItemType = CustomList.ListType.ScanMode
                });
                foreach (var item in LotsVesselSpaceList.Where(lt => lt.ID == lot.ID))
                {
                    if (!places.Any(k => k.ID == item.VesselSpaceID))
                    {
                        places.Add(new CustomList()
                        {
                            ID = (int)item.VesselSpaceID,
                            Displaydata = new string[] { item.VesselSpace },
                            ItemType = CustomList.ListType.ScanMode
                        });
                    }
                }

                var adapter = new LstAdapter(this, places);
                cmbPlace.Adapter = adapter;

                if (placeid != null)
                {
                    // The saved place is reselected only when the remembered lotid owns it; if
                    // lotid is null or names another lot, the place spinner stays on the
                    // placeholder.
                    if (LotsVesselSpaceList.Any(lt => lt.ID == lotid && lt.VesselSpaceID == placeid))
                    {
                        var adapter_ = cmbPlace.Adapter as LstAdapter;
                        if (adapter_ != null)
                        {
                            cmbPlace.SetSelection(adapter_.getIndex((int)placeid));
                        }
                    }
                }
            }
            else
            {
                buildblankdd(cmbPlace);
                buildblankdd(cmbLogspec);
            }
        }

        /// <summary>
        /// Builds the log specification spinner, loads the lifts for the chosen place and lot, and
        /// reselects the remembered logspecid where possible. It acts only when both the lot and
        /// place spinners hold real items; a placeholder place resets the log specification spinner
        /// instead.
        /// </summary>
        private async void CmbPlace_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            var lot = cmbLot.SelectedItem as CustomList;
            if (lot != null && lot.ID > 0)
            {
                var place = cmbPlace.SelectedItem as CustomList;
                if (place != null && place.ID > 0)
                {
                    List<CustomList> lspecs = new List<CustomList>();
                    lspecs.Add(new CustomList()
                    {
                        ID = -1,
                        Displaydata = new string[] { "-" + this.GetString(Resource.String.selectmode).ToUpper() + "-" },
                        ItemType = CustomList.ListType.ScanMode
                    });
                    // Entries come from every row of the lot, deduplicated by LogSpecificationID,
                    // and each newly added row is also appended to logspecs.
                    foreach (var item in LotsVesselSpaceList.Where(lt => lt.ID == lot.ID))
                    {
                        if (!lspecs.Any(k => k.ID == item.LogSpecificationID))
                        {
                            lspecs.Add(new CustomList()
                            {
                                ID = (int)item.LogSpecificationID,
                                Displaydata = new string[] { item.LogSpecification },
                                ItemType = CustomList.ListType.ScanMode
                            });
                            logspecs.Add(item);
                        }
                    }

                    var adapter = new LstAdapter(this, lspecs);
                    cmbLogspec.Adapter = adapter;

                    pgbar.Visibility = Android.Views.ViewStates.Visible;

                    var findspace = LotsVesselSpaceList.Where(l => l.ID == lot.ID && l.VesselSpaceID == place.ID).FirstOrDefault();

                    // Replaces vessellifts while the progress bar is showing.
                    vessellifts = await WebService.GetUnloadLiftsByLot(place.ID, lot.ID);
                    if (vessellifts != null && vessellifts.Count > 0)
                    {
                        decimal loaddispatched = (decimal)Math.Round(vessellifts
                                                                .Where(vl => vl.Liftnumber != null).ToList()
                                                                .Where(vl => vl.LotID == lot.ID && vl.VesselSpace == place.Displaydata[0] && vl.VesselSpaceID == place.ID)
                                                                .Sum(vl => vl.DispatchedJAS),3);

                        // The remembered logspecid is reselected if any collected row carries it
                        // and is otherwise forgotten; this check runs only when the fetch returned
                        // lifts.
                        if (logspecid != null)
                        {
                            if (logspecs.Any(l => l.LogSpecificationID == logspecid))
                            {
                                var adapter_ = cmbLogspec.Adapter as LstAdapter;
                                if (adapter_ != null)
                                {
                                    cmbLogspec.SetSelection(adapter_.getIndex((int)logspecid));
                                }
                            }
                            else
                            {
                                logspecid = null;
                            }
                        }
                    }
                    pgbar.Visibility = Android.Views.ViewStates.Gone;

                    // Redraws with the new lifts; while the log specification spinner still shows
                    // the placeholder, the per-spec figures read zero.
                    bindlotprogress();
                }
                else
                {
                    buildblankdd(cmbLogspec);
                }
            }
        }

        /// <summary>
        /// Records the three ids once all spinners hold real items, which makes this the choice
        /// restored after a reload and used by hub events and saving, then redraws both pages. A
        /// placeholder log specification leaves the remembered ids unchanged but still redraws.
        /// </summary>
        private void CmbLogspec_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            var loglot = cmbLot.SelectedItem as CustomList;
            if (loglot != null && loglot.ID > 0)
            {
                var logspace = cmbPlace.SelectedItem as CustomList;
                if (logspace != null && logspace.ID > 0)
                {
                    var lspec = cmbLogspec.SelectedItem as CustomList;
                    if (lspec != null && lspec.ID > 0)
                    {
                        var lspecs = vessellifts.Where(vl => vl.LinkedLogSpecIds != null && !string.IsNullOrWhiteSpace(vl.LinkedLogSpecIds))
                                .Select(vl => vl.LinkedLogSpecIds).ToList();

                        var vls = vessellifts.Where(vl => vl.LogSpecificationID == lspec.ID || lspecs.Any(ls => ls == lspec.ID.ToString())).ToList();
                        logspecid = lspec.ID;
                        lotid = loglot.ID;
                        placeid = logspace.ID;
                    }
                    bindlotprogress();
                    bindcurrentlifts();
                }
            }
        }

        /// <summary>
        /// Pairs with OnResume: the connection is stopped here and started again there, and its
        /// Connected transition reloads everything.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            dispose();
        }

        /// <summary>
        /// Detaches the same two handlers that startConnection attaches and stops the connection
        /// with a two-second timeout. Exceptions are caught, so OnStop still returns normally.
        /// </summary>
        private void dispose()
        {
            try
            {
                Instance.LiftEvent -= Instance_LiftEvent;
                Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                var TS_2 = new TimeSpan(0, 0, 2);
                Instance.hubConnection.Stop(TS_2);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Creates an unload lift from the scanned text for the remembered lot, place and order,
        /// then opens the scan screen for it. Nothing happens unless all three ids are set and the
        /// box holds non-blank text; the text is trimmed and upper-cased before sending, and
        /// logspecid gates the call but is not sent.
        /// </summary>
        private async void BtnSave_Click(object sender, EventArgs e)
        {
            if (lotid != null && placeid != null && logspecid != null && !string.IsNullOrWhiteSpace(txt_scaninput.Text))
            {
                pgbar.Visibility = Android.Views.ViewStates.Visible;
                int site_loc = vessellifts
                                    .Where(vl => vl.VesselSpaceID == placeid &&
                                                vl.LotID == lotid)
                                    .Select(vl => vl.LotPartialID).FirstOrDefault();

                VesselLift InsVessel = await WebService.AddUnloadLift((int)lotid, (int)placeid, (int)Stos_SelectJobActivity.Order.ID, txt_scaninput.Text.Trim().ToUpper());

                // A null result, or an ID of zero or less, counts as failure and gives the error
                // sound and a no-stock toast.
                if (InsVessel != null && InsVessel.ID > 0)
                {
                    // The returned lift is completed from the local rows so the scan screen gets
                    // hatch, level, order, lot number and vessel space; if the lot and place pair
                    // is not found, no screen opens and no error is shown.
                    var targetvesselspace = LotsVesselSpaceList.Where(lt => lt.ID == lotid && lt.VesselSpaceID == placeid).FirstOrDefault();
                    if (targetvesselspace != null)
                    {
                        InsVessel.Hatch = targetvesselspace.Hatch;
                        InsVessel.Level = targetvesselspace.Level;
                        InsVessel.OrderID = (int)Stos_SelectJobActivity.Order.ID;
                        InsVessel.LotID = (int)lotid;
                        InsVessel.LotNumber = LotsVesselSpaceList.Where(lt => lt.ID == lotid).Select(lt => lt.LotNumber).FirstOrDefault();
                        InsVessel.VesselSpaceID = (int)placeid;
                        var tag = JsonConvert.SerializeObject(InsVessel);
                        var intent = new Intent(this, typeof(Ship_to_landManagement.Stol_ScanLiftActivity));
                        intent.PutExtra("data", tag);
                        this.StartActivity(intent);
                        OverridePendingTransition(Resource.Animation.slide_in_rht, Resource.Animation.slide_out_left);
                        // Cleared only after navigating, so a failed save keeps the scan for
                        // another try.
                        txt_scaninput.Text = "";
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, this.GetString(Resource.String.nostockfound), Sound.Type.Error);
                }
                pgbar.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// On Enter, normalises the scan box by removing spaces and upper-casing, so " ab 12 "
        /// becomes "AB12", shows the save button only if text remains, and hides the keyboard.
        /// </summary>
        private void Txt_scaninput_KeyPress(object sender, Android.Views.View.KeyEventArgs e)
        {
            if (e.KeyCode == Android.Views.Keycode.Enter && !_Scanned)
            {
                var txt = sender as Android.Widget.EditText;
                if (txt != null)
                {
                    _Scanned = true;
                    var text = txt.Text.Replace(" ", "");
                    text = text.ToUpper();

                    txt.Text = text;
                    btnSave.Visibility = string.IsNullOrEmpty(txt.Text.ToString()) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;

                    ((Android.Views.InputMethods.InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);
                    _Scanned = false;
                }
            }
            // Handled is false for every key, Enter included, so the EditText still processes the
            // input itself.
            e.Handled = false;
        }
        /// <summary>
        /// Fills the lift list on the second pager fragment, which is taken from position 1 of
        /// SupportFragmentManager.Fragments, so the pager must have created both pages in that
        /// order.
        /// </summary>
        private void bindcurrentlifts()
        {
            var frg = SupportFragmentManager.Fragments[1] as PlaceholderFragment;
            if (frg != null)
            {
                var lstlifts = frg.View.FindViewById<Android.Widget.ListView>(Resource.Id.lstlifts);

                var lspec = cmbLogspec.SelectedItem as CustomList;
                if (lspec != null && lspec.ID > 0)
                {
                    // MatchesLogSpec decides which lifts belong. Those without a lift number are
                    // then dropped and the rest show highest number first, so numbers 3, 11 and 7
                    // display as 11, 7, 3; each row's ID is the lift ID that the click handler
                    // looks up.
                    List<VesselLift> vls = vessellifts.Where(vl => vl.MatchesLogSpec(lspec.ID)).ToList();
                    if (vls != null && vls.Count > 0)
                    {
                        var plts = new List<CustomList>();
                        foreach (var lt in vls.Where(lt => lt.Liftnumber != null).OrderByDescending(l => l.Liftnumber))
                        {
                            plts.Add(new CustomList()
                            {
                                ID = (int)lt.ID,
                                Displaydata = new string[] { lt.Conveyance, lt.Liftnumber.ToString(), lt.Status },
                                ItemType = CustomList.ListType.LiftItem
                            });
                        }
                        var adapter = new LstAdapter(this, plts);
                        lstlifts.Adapter = adapter;
                    }
                }
                else
                {
                    // With no real log specification the list is emptied.
                    lstlifts.Adapter = null;
                }

                if (!listeventadded)
                {
                    listeventadded = true;
                    lstlifts.ItemClick += Lstlifts_ItemClick;
                }
            }
        }

        /// <summary>
        /// Only a dispatched lift opens the scan screen, and it carries the current order id; a
        /// missing lift or any other status gives a "lift not found" toast.
        /// </summary>
        private void Lstlifts_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            // e.Id, the row id supplied by the adapter, is matched against the lift IDs.
            var vl = vessellifts.Where(v => v.ID == e.Id).FirstOrDefault();
            if (vl != null)
            {

                if (vl.Status == VESSELLIFT_STATUS.dispatched.ToString())
                {
                    vl.OrderID = (int)Stos_SelectJobActivity.Order.ID;
                    var tag = JsonConvert.SerializeObject(vl);
                    var intent = new Intent(this, typeof(Ship_to_landManagement.Stol_ScanLiftActivity));
                    intent.PutExtra("data", tag);
                    this.StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_in_rht, Resource.Animation.slide_out_left);
                    return;
                }
            }
            customToast.DispatchNotification(this, this.GetString(Resource.String.lift) + " " + this.GetString(Resource.String.notfound), Sound.Type.Error);

        }

        /// <summary>
        /// Draws the figures on the first pager fragment and decides whether the scan box and save
        /// button show. The lot and place block shows the allocated volume, the dispatched total of
        /// numbered lifts and the remainder, and the log specification block shows that spec's
        /// target, dispatched and remaining; the lift list is refreshed at the end.
        /// </summary>
        private void bindlotprogress()
        {
            var frg = SupportFragmentManager.Fragments[0] as PlaceholderFragment;
            if (frg != null)
            {
                var view = frg.View;
                var txtstol = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtplan);
                var txtstold = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtloaded);
                var txtstolp = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtplanp);
                var txtstoldp = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtloadedp);
                var txtstolr = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtremain);
                var txtstolrp = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtremainp);
                // Looked up again on every call because they belong to the fragment's view; the
                // eventadded guard keeps their handlers from being attached twice.
                btnSave = view.FindViewById<Android.Widget.Button>(Resource.Id.btnsave);
                txt_scaninput = view.FindViewById<Android.Widget.EditText>(Resource.Id.txt_scaninput);
                if (!eventadded)
                {
                    eventadded = true;
                    txt_scaninput.KeyPress += Txt_scaninput_KeyPress;
                    btnSave.Click += BtnSave_Click;
                }
                // Hidden first; only the branch that finds lifts for a real log specification
                // shows them again.
                txt_scaninput.Visibility = Android.Views.ViewStates.Gone;
                btnSave.Visibility = Android.Views.ViewStates.Gone;

                var loglot = cmbLot.SelectedItem as CustomList;
                if (loglot != null && loglot.ID > 0)
                {
                    var logspace = cmbPlace.SelectedItem as CustomList;
                    if (logspace != null && logspace.ID > 0)
                    {
                        // One fixed culture formats every figure, so separators don't follow the
                        // device locale.
                        CultureInfo ci = CultureInfo.GetCultureInfo(0X1409);

                        var loaddet = LotsVesselSpaceList.Where(l => l.ID == loglot.ID && l.VesselSpaceID == logspace.ID).FirstOrDefault();
                        txtstol.Text = loaddet == null ? "" : loaddet.AllocatedVolume.ToString(ci);
                        if (vessellifts != null && vessellifts.Count > 0)
                        {
                            // Counts only numbered lifts whose lot, place ID and VesselSpace label
                            // all match the current items, rounded to three places. For example,
                            // an allocation of 120.5 with lifts of 40.25 and 39.8734 gives 80.123
                            // dispatched and 40.377 remaining.
                            decimal loaddispatched = (decimal)Math.Round(vessellifts
                                .Where(vl => vl.Liftnumber != null).ToList()
                                .Where(v => v.LotID == loglot.ID &&
                                            v.VesselSpace == logspace.Displaydata[0] &&
                                            v.VesselSpaceID == logspace.ID).Sum(v => v.DispatchedJAS), 3);

                            txtstold.Text = loaddispatched.ToString(ci);

                            // loaddet can be null when the pair is not found, and then this is
                            // left blank.
                            txtstolr.Text = loaddet == null ? "" : Math.Round(loaddet.AllocatedVolume - loaddispatched, 3).ToString(ci);
                        }

                        var lspec = cmbLogspec.SelectedItem as CustomList;
                        if (lspec != null && lspec.ID > 0)
                        {
                            List<VesselLift> vls = vessellifts.Where(l => l.MatchesLogSpec(lspec.ID)).ToList();
                            if (vls != null && vls.Count > 0)
                            {
                                txt_scaninput.Visibility = Android.Views.ViewStates.Visible;
                                if (!string.IsNullOrEmpty(txt_scaninput.Text.ToString()))
                                {
                                    btnSave.Visibility = Android.Views.ViewStates.Visible;
                                }

                                // The target is the first matching lift's LogSpecTargetVolume, or
                                // 0 when no lift matches the lot and place.
                                int targetvol = vls.Where(v => v.LotID == loglot.ID &&
                                                                    v.VesselSpace == logspace.Displaydata[0] &&
                                                                    v.VesselSpaceID == logspace.ID)
                                                   .Select(v => v.LogSpecTargetVolume).FirstOrDefault();

                                txtstolp.Text = targetvol.ToString(ci);

                                // Unlike the lot total, this sum also keeps lifts without a lift
                                // number, but it requires the spec's own LogSpecificationID. For
                                // example, a target of 50 with a single lift of 12.3456 shows
                                // 12.346 dispatched and 37.654 remaining.
                                double loaddispatched = Math.Round((double)(float)vls.Where(v => v.LotID == loglot.ID &&
                                                                    v.VesselSpace == logspace.Displaydata[0] &&
                                                                    v.VesselSpaceID == logspace.ID &&
                                                                    v.LogSpecificationID == lspec.ID).Sum(v => v.DispatchedJAS), 3);

                                txtstoldp.Text = loaddispatched.ToString(ci);


                                double loaddispatchedremain = targetvol - loaddispatched;
                                txtstolrp.Text = Math.Round(loaddispatchedremain, 3).ToString(ci);
                            }
                        }
                        else
                        {
                            // With the placeholder log specification, the per-spec figures read
                            // zero and scanning is hidden, while the lot figures above stay as
                            // computed.
                            txtstolrp.Text = "0";
                            txtstolp.Text = "0";
                            txtstoldp.Text = "0";
                            txt_scaninput.Visibility = Android.Views.ViewStates.Gone;
                            btnSave.Visibility = Android.Views.ViewStates.Gone;
                        }
                    }
                    else
                    {
                        // With no real place, the lot figures and the per-spec dispatched and
                        // remaining figures are zeroed and scanning is hidden.
                        txtstolrp.Text = "0";
                        txtstolrp.Text = "0";
                        txtstoldp.Text = "0";
                        txtstold.Text = "0";
                        txtstolr.Text = "0";
                        txtstol.Text = "0";
                        txt_scaninput.Visibility = Android.Views.ViewStates.Gone;
                        btnSave.Visibility = Android.Views.ViewStates.Gone;
                    }
                }
                else
                {
                    txtstolrp.Text = "0";
                    txtstolrp.Text = "0";
                    txtstoldp.Text = "0";
                    txtstold.Text = "0";
                    txtstolr.Text = "0";
                    txtstol.Text = "0";
                    txt_scaninput.Visibility = Android.Views.ViewStates.Gone;
                    btnSave.Visibility = Android.Views.ViewStates.Gone;
                }
            }
            // Runs even when the first fragment is unavailable.
            bindcurrentlifts();
        }

        /// <summary>
        /// Resets a spinner to the lone placeholder entry, then redraws the progress page so the
        /// figures match the cleared choice.
        /// </summary>
        private void buildblankdd(Android.Widget.Spinner spnr)
        {
            List<CustomList> lt = new List<CustomList>();
            lt.Add(new CustomList()
            {
                ID = -1,
                Displaydata = new string[] { "-" + this.GetString(Resource.String.selectmode).ToUpper() + "-" },
                ItemType = CustomList.ListType.ScanMode
            });
            var adapter = new LstAdapter(this, lt);
            spnr.Adapter = adapter;
            bindlotprogress();
        }

        /// <summary>
        /// While the start drawer is open, Back only closes it and is consumed, and the save button
        /// is restored to match whether the scan box has text; with the drawer closed, the default
        /// back handling runs.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)Android.Views.GravityFlags.Start))
            {
                if (btnSave != null && txt_scaninput != null)
                {
                    btnSave.Visibility = string.IsNullOrEmpty(txt_scaninput.Text.ToString()) ?
                        Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                }

                drawerLayout.CloseDrawer((int)Android.Views.GravityFlags.Start);
                return;
            }
            base.OnBackPressed();
        }
    }
}
