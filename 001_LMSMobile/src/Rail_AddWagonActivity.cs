/*
 * Builds an Android screen for assembling a rail rake: the user chooses a recipient marshaller,
 * principal, destination and carrier, then picks free wagons of that carrier and adds them to the
 * rake through WebService. OnCreate loads the carriers and, when an existing rake arrives as JSON
 * in the "rake" extra, that rake's wagons; bindaddwagonFragment then fills the spinners. Choosing
 * a carrier loads its free wagons and wires the filter and max-packets boxes on first use. The
 * shared field wagon holds the current pick, and every filter text change clears it. Saving first
 * creates or updates the rake, and a successful add updates FreeWagonsList and RakeWagonList in
 * memory, which the second tab shows.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Com.Tubb.Smrv;
using Google.Android.Material.Tabs;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LMSMobile
{
    /// <summary>
    /// The activity is locked to portrait orientation.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Rail_AddWagonActivity : AppCompatActivity
    {
        /// <summary>
        /// Shown while the web service calls run and hidden when each one finishes.
        /// </summary>
        ProgressBar pgbar;
        
        DrawerLayout drawerLayout;
        /// <summary>
        /// cmbRecipientMarshaller gets its adapter from the destination ItemSelected handler, not
        /// from bindaddwagonFragment.
        /// </summary>
        Spinner cmbPrincipal, cmbDestination, cmbCarrier, cmbRecipientMarshaller;
        /// <summary>
        /// The dropdown of free wagons under the filter box. It stays null until the first valid
        /// carrier is selected, and bindFreewagonlist and HideKeyboard both use it.
        /// </summary>
        ListView cmbWagon;
        EditText txtmaxpkts, txtFilter;
        TextView lblRakeName;
        RelativeLayout RLPrincipal, RLTo, RLCarrier, RLWagon;
        LinearLayout  wagonlist, layoutaddwagon;
        /// <summary>
        /// Starts empty and is replaced from the "rake" extra in OnCreate or by WebService.AddRake.
        /// An ID above zero marks a rake that already exists on the server.
        /// </summary>
        public RakeResult Rake = new RakeResult();
        SwipeMenuRecyclerView RecyclerViewlist;
        List<DatabaseEntity> carriers = new List<DatabaseEntity>();
        /// <summary>
        /// Free wagons of the selected carrier. It is reloaded on each carrier change and edited
        /// locally after add results and by Refreshwagondata.
        /// </summary>
        List<WagonsResult> FreeWagonsList = new List<WagonsResult>();
        /// <summary>
        /// The rake's wagons. It is loaded in OnCreate for an existing rake, appended after each
        /// successful add, and handed to the swipe callback.
        /// </summary>
        public List<RakeWagons> RakeWagonList = new List<RakeWagons>();
        /// <summary>
        /// The rows currently shown in cmbWagon, rebuilt by every bindFreewagonlist call. Wagon
        /// matching by ID or number searches this list, so a filtered-out wagon can't be picked.
        /// </summary>
        List<CustomList> wagons = new List<CustomList>();
        /// <summary>
        /// The wagon currently chosen. BtnSave_Click needs it to be non-null with an ID above zero.
        /// </summary>
        CustomList wagon;
        Button btnSave, btnSaverake;
        /// <summary>
        /// Set after a pick from the dropdown, so that focusing the filter again clears the text
        /// and starts a new search.
        /// </summary>
        bool WagonSet;
        ItemTouchHelper itemTouchHelper;
        
        /// <summary>
        /// The carriers are awaited before bindaddwagonFragment runs, so the carrier spinner can be
        /// built from the full list.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.addwagon);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            // Attaches the common header and drawer for this screen.
            new CommonHeader(this, GetString(Resource.String.Wagon), drawerLayout, false, false);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            pgbar.Visibility = ViewStates.Visible;
            layoutaddwagon = (LinearLayout)FindViewById(Resource.Id.layoutaddwagon);
            wagonlist = FindViewById<LinearLayout>(Resource.Id.wagonlist);
            RecyclerViewlist = FindViewById<SwipeMenuRecyclerView>(Resource.Id.RecyclerViewlist);
            carriers = await WebService.GetLocationEnabledCompany(LMSShared.Model.CompanyType.RailCarrier.ToValue());
            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            lblRakeName = FindViewById<TextView>(Resource.Id.lblRakeName);
            cmbRecipientMarshaller = FindViewById<Spinner>(Resource.Id.cmbRecipientMarshaller);
            Bundle extras = Intent.Extras;
            // Extras are read without a null check, so the starting intent must carry a "rake"
            // string. It may deserialize to null, and every later use guards with Rake != null.
            Rake = JsonConvert.DeserializeObject<RakeResult>(extras.GetString("rake"));
            btnSaverake = FindViewById<Button>(Resource.Id.btnSaverake);
            btnSaverake.Click += BtnSaverake_Click;
            // Edit mode: the rake exists on the server, so its name and wagons are shown and the
            // save-rake button is relabelled.
            if (Rake != null && Rake.ID > 0)
            {
                lblRakeName.Text = Rake.RakeName;
                RakeWagonList = await WebService.GetRakeWagons(new int[] { Rake.ID.Value });
                // The pattern match skips this selection while the spinner has no LstAdapter
                // attached. The destination ItemSelected handler selects the marshaller again when
                // it builds that list.
                if (cmbRecipientMarshaller.Adapter is LstAdapter adapter)
                {
                    cmbRecipientMarshaller.SetSelection(adapter.getIndex(Rake.RecipientMarshallerID.GetValueOrDefault()));
                }
                btnSaverake.Text = GetString(Resource.String.save);
            }
            TabLayout tabLayout = (TabLayout)FindViewById(Resource.Id.sliding_tabs);
            // Tabs are told apart by comparing their text with the WagonList string resource.
            tabLayout.TabSelected += TabLayout_TabSelected;

            RLPrincipal = FindViewById<RelativeLayout>(Resource.Id.RLPrincipal);
            RLTo = FindViewById<RelativeLayout>(Resource.Id.RLTo);
            RLCarrier = FindViewById<RelativeLayout>(Resource.Id.RLCarrier);
            RLWagon = FindViewById<RelativeLayout>(Resource.Id.RLWagon);
            
            // Keeps the soft keyboard hidden when the screen opens; OnResume repeats this.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            bindaddwagonFragment();
            pgbar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The rake is only created or updated here; no wagon is added.
        /// </summary>
        private async void BtnSaverake_Click(object sender, EventArgs e)
        {
            await AddUpdateRake();
        }

        private void TabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // The wagon list tab rebinds on every selection, so it shows entries added on the
            // other tab.
            if(e.Tab.Text == GetString(Resource.String.WagonList))
            {
                layoutaddwagon.Visibility = ViewStates.Gone;
                wagonlist.Visibility = ViewStates.Visible;
                bindwagonlistFragment();
            }
            else
            {
                layoutaddwagon.Visibility = ViewStates.Visible;
                wagonlist.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Fills the principal, destination and carrier spinners. Each of the three starts with a
        /// "please select" row with ID -1, which the ID &gt; 0 checks elsewhere treat as no choice.
        /// In edit mode it preselects the rake's stored values; otherwise it hides the add-wagon
        /// button until a rake exists.
        /// </summary>
        private void bindaddwagonFragment()
        {
            cmbPrincipal = FindViewById<Spinner>(Resource.Id.cmbPrincipal);
            var lstcmbPrincipal = new List<CustomList>();
            lstcmbPrincipal.Add(new CustomList() { ID = -1, Displaydata = new string[] { GetString(Resource.String.plzselmsg) }, ItemType = CustomList.ListType.ScanMode });
            // Only companies whose LocationID and EnabledLocationId both equal the user's last
            // location are offered. LastLocationId.Value throws if that location is null.
            foreach (var item in MainActivity.CurrentUser.UserCompanyList.Where(uc => uc.LocationID == MainActivity.CurrentUser.LastLocationId.Value && uc.EnabledLocationId == MainActivity.CurrentUser.LastLocationId.Value))
            {
                lstcmbPrincipal.Add(new CustomList() { ID = item.ID.GetValueOrDefault(), Displaydata = new string[] { item.ShortName }, ItemType = CustomList.ListType.ScanMode });
            }
            LstAdapter lstAdapterPrincipal = new LstAdapter(this, lstcmbPrincipal);
            cmbPrincipal.Adapter = lstAdapterPrincipal;

            cmbDestination = FindViewById<Spinner>(Resource.Id.cmbDestination);
            var lstcmbDestination = new List<CustomList>();
            lstcmbDestination.Add(new CustomList() { ID = -1, Displaydata = new string[] { GetString(Resource.String.plzselmsg) }, ItemType = CustomList.ListType.ScanMode });

            // Only rail entries at the current location are kept. Several entries can share one
            // dispatch location (one per marshaller), so the Any check adds each
            // DispatchLocationID once.
            foreach (var item in Rail_RailMenuActivity.SoureAndDestinationList.Where(d => d.LocationID == MainActivity.CurrentUser.LastLocationId.Value && d.Rail))
            {
                if (!lstcmbDestination.Any(d => d.ID == item.DispatchLocationID))
                    lstcmbDestination.Add(new CustomList() { ID = item.DispatchLocationID, Displaydata = new string[] { item.DespatchLocation }, ItemType = CustomList.ListType.ScanMode });
            }

            LstAdapter lstAdapterDestination = new LstAdapter(this, lstcmbDestination);
            cmbDestination.Adapter = lstAdapterDestination;

            // Rebuilds the marshaller spinner for each destination chosen, keeping rail entries at
            // this location whose DispatchLocationID equals the selected item id. The marshaller
            // list has no placeholder row, so its first entry is selected by default.
            cmbDestination.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) =>
            {
                var selectedItem = cmbDestination.SelectedItemId;
                var cmbMarshaller = new List<CustomList>();
                foreach (var item in Rail_RailMenuActivity.SoureAndDestinationList.Where(r => r.LocationID == MainActivity.CurrentUser.LastLocationId && r.DispatchLocationID == selectedItem && r.Rail))
                {
                    cmbMarshaller.Add(new CustomList() { ID = item.RecipientMarshallerID.GetValueOrDefault(), Displaydata = new string[] { item.Marshaller }, ItemType = CustomList.ListType.ScanMode });
                }
                LstAdapter lstAdapterMarshaller = new LstAdapter(this, cmbMarshaller);
                cmbRecipientMarshaller.Adapter = lstAdapterMarshaller;
                if (Rake != null && Rake.ID > 0)
                {
                    // In edit mode it reselects the rake's stored marshaller. FindIndex returns -1
                    // when that marshaller is not offered for the chosen destination.
                    int selectedincex = cmbMarshaller.FindIndex(c => c.ID == Rake.RecipientMarshallerID);
                    cmbRecipientMarshaller.SetSelection(selectedincex);
                }
            };

            cmbCarrier = FindViewById<Spinner>(Resource.Id.cmbCarrier);
            var lstcmbCarrier = new List<CustomList>();
            lstcmbCarrier.Add(new CustomList() { ID = -1, Displaydata = new string[] { GetString(Resource.String.plzselmsg) }, ItemType = CustomList.ListType.ScanMode });
            foreach (var item in carriers)
            {
                lstcmbCarrier.Add(new CustomList() { ID = item.ID.Value, Displaydata = new string[] { item.FullName }, ItemType = CustomList.ListType.ScanMode });
            }
            LstAdapter lstAdaptercmbCarrier = new LstAdapter(this, lstcmbCarrier);
            cmbCarrier.Adapter = lstAdaptercmbCarrier;

            // Selecting a carrier, including the preselection below, runs CmbCarrier_ItemSelected,
            // which loads that carrier's free wagons.
            cmbCarrier.ItemSelected += CmbCarrier_ItemSelected;
            txtmaxpkts = FindViewById<EditText>(Resource.Id.txtmaxpkts);
            btnSave.Click += BtnSave_Click;
            if (Rake != null && Rake.ID > 0)
            {
                // Each FindIndex matches the rake's stored ID against the spinner rows and yields
                // -1 when there is no match.
                int principalSelindex = lstcmbPrincipal.FindIndex(p => p.ID == Rake.PrincipalID);
                cmbPrincipal.SetSelection(principalSelindex);

                int destinationSelindex = lstcmbDestination.FindIndex(d => d.ID == Rake.DestinationLocationID);
                cmbDestination.SetSelection(destinationSelindex);

                int carriersSelindex = lstcmbCarrier.FindIndex(c => c.ID == Rake.RailOperatorID);
                cmbCarrier.SetSelection(carriersSelindex);

            }
            else
            {
                // For a new rake, wagons can't be added until AddUpdateRake has created the rake
                // and shown this button again.
                btnSave.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// A new WagonListAdapter is created on each call, so the list reflects RakeWagonList as it
        /// is now.
        /// </summary>
        private void bindwagonlistFragment()
        {
            RecyclerViewlist.SetAdapter(new WagonListAdapter(this)); ;
            RecyclerViewlist.SetLayoutManager(new LinearLayoutManager(this));
            CsimpleCallback simpleCallback = new CsimpleCallback(RakeWagonList);
            // Only the first helper is attached to the RecyclerView. Later calls replace the field
            // with a helper built on a fresh callback without attaching it, so swipe handling
            // stays with the first one.
            if(itemTouchHelper == null)
            {
                itemTouchHelper = new ItemTouchHelper(simpleCallback);
                itemTouchHelper.AttachToRecyclerView(RecyclerViewlist);
            }
            else
            {
                itemTouchHelper = new ItemTouchHelper(simpleCallback);
            }
        }

        /// <summary>
        /// Rebinds the rake wagon list. When a wagon is passed, it goes back into FreeWagonsList
        /// and the dropdown is rebuilt. That rebuild uses cmbWagon, which exists only after a
        /// carrier has been chosen.
        /// </summary>
        public void Refreshwagondata(WagonsResult freewagon)
        {
            bindwagonlistFragment();
            if(freewagon != null)
            {
                FreeWagonsList.Add(freewagon);
                bindFreewagonlist();
            }
        }

        public CustomToast customToast = new CustomToast();
        public Sound sound = new Sound();
        /// <summary>
        /// Checks the inputs in a fixed order: principal, destination, carrier, wagon, then a
        /// maximum packet count above zero. The first missing one gets an error sound and a "please
        /// select" toast. When all are present, it saves the rake, then asks the server to add the
        /// wagon and reacts to the result code.
        /// </summary>
        private async void BtnSave_Click(object sender, EventArgs e)
        {
            var btnSave = (sender as Button);
            if (btnSave != null)
            {
                var ppl = cmbPrincipal.SelectedItem as CustomList;

                if (ppl != null && ppl.ID > 0)
                {
                    var dest = cmbDestination.SelectedItem as CustomList;
                    if (dest != null && dest.ID > 0)
                    {
                        var carrier = cmbCarrier.SelectedItem as CustomList;

                        if (carrier != null && carrier.ID > 0)
                        {
                            if (wagon != null && wagon.ID > 0)
                            {
                                // A failed parse leaves maxpkts at 0, so empty or non-numeric text
                                // gets the same "please select max packets" error as zero or a
                                // negative number.
                                System.Int32.TryParse(txtmaxpkts.Text, out int maxpkts);
                                if (maxpkts > 0)
                                {
                                    btnSave.Enabled = false;
                                    pgbar.Visibility = ViewStates.Visible;

                                    // Stays -1 when the reply is null or has no "rslt" key, which
                                    // lands in the default branch and shows "unabletoupdate -1".
                                    int rc = -1;
                                    int? Wagonloadid = null;
                                    List<WagonsResult> refreshedWagonlst = new List<WagonsResult>();

                                    // The pick is copied before the awaits, because focus and text
                                    // events on the filter box can reset the field wagon while the
                                    // calls are pending.
                                    var selWagon = wagon;
                                    // Creates the rake if it is new, or pushes the current
                                    // destination, principal and marshaller to an existing one.
                                    // With no marshaller selected it only shows a toast, so a new
                                    // rake still has no ID and the else branch below reports
                                    // failure.
                                    await AddUpdateRake();
                                    if (Rake != null && Rake.ID > 0)
                                    {
                                        lblRakeName.Text = Rake.RakeName;
                                        var val = await WebService.AddWagonToRake(carrier.ID, selWagon.ID, Rake.ID.Value, maxpkts, dest.ID, ppl.ID);
                                        if (val != null)
                                        {
                                            // The reply is read as key/value pairs: "rslt" is the
                                            // result code, "WagonLoadID" the new load record, and
                                            // "FreeWagons" a JSON list of wagons. Any other key is
                                            // ignored.
                                            foreach (var item in val)
                                            {
                                                switch (item.Key)
                                                {
                                                    case "rslt":
                                                        rc = (int)item.Value;
                                                        break;
                                                    case "WagonLoadID":
                                                        Wagonloadid = (int?)item.Value;
                                                        break;
                                                    case "FreeWagons":
                                                        refreshedWagonlst = JsonConvert.DeserializeObject<List<WagonsResult>>(item.Value.ToString());
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }

                                        switch (rc)
                                        {
                                            // Success counts only when a WagonLoadID came back; rc
                                            // 0 without one changes nothing and shows no message.
                                            case 0:
                                                if (Wagonloadid != null)
                                                {
                                                    FreeWagonsList.RemoveAll(w => w.ID == selWagon.ID);
                                                    bindFreewagonlist();
                                                    sound.PlayCustomSound(Sound.Type.Success);
                                                    // Principal, destination and carrier are locked
                                                    // after the first wagon is added, so later wagons of
                                                    // this rake use the same values.
                                                    cmbPrincipal.Enabled = false;
                                                    cmbDestination.Enabled = false;
                                                    cmbCarrier.Enabled = false;
                                                    // The entry is added locally rather than reloaded,
                                                    // with zero packets loaded and the rake's own
                                                    // operator, principal and destination.
                                                    RakeWagonList.Add(new RakeWagons()
                                                    {
                                                        WagonLoadID = Wagonloadid.Value,
                                                        RakeID = Rake.ID.Value,
                                                        WagonID = selWagon.ID,
                                                        WagonNumber = selWagon.Displaydata[0],
                                                        RailOperatorID = Rake.RailOperatorID,
                                                        MaxPackets = maxpkts,
                                                        PacketsLoaded = 0,
                                                        PrincipalID = Rake.PrincipalID,
                                                        DestinationLocationID = Rake.DestinationLocationID
                                                    });
                                                    // Clearing the filter fires txtFilter_TextChanged,
                                                    // which sets wagon to null and rebuilds the full
                                                    // dropdown, so the next add needs a new pick.
                                                    txtFilter.Text = "";
                                                    txtmaxpkts.Text = "";
                                                    customToast.DispatchNotification(this, GetString(Resource.String.wagonAdded) ?? "", Sound.Type.Success);
                                                }
                                                break;
                                            // For this result code, every free wagon whose ID
                                            // appears in the returned FreeWagons list is dropped
                                            // from FreeWagonsList. The toast names the wagon the
                                            // user picked.
                                            case 104102:
                                                FreeWagonsList.RemoveAll(w => refreshedWagonlst.Any(bw => bw.ID == w.ID));
                                                customToast.DispatchNotification(this, selWagon.Displaydata[0] + " " + GetString(Resource.String.wagonAssigned), Sound.Type.Error);
                                                sound.PlayCustomSound(Sound.Type.Error);
                                                bindFreewagonlist();
                                                break;
                                            default:
                                                sound.PlayCustomSound(Sound.Type.Error);
                                                customToast.DispatchNotification(this, $"{GetString(Resource.String.unabletoupdate)} {rc}", Sound.Type.Error);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        sound.PlayCustomSound(Sound.Type.Error);
                                        customToast.DispatchNotification(this, GetString(Resource.String.unabletoupdate) ?? "", Sound.Type.Error);
                                    }
                                    // Runs after every outcome, so the button is enabled again
                                    // once the server replies or the rake could not be saved.
                                    btnSave.Enabled = true;
                                    pgbar.Visibility = ViewStates.Gone;
                                        
                                }
                                else
                                {
                                    sound.PlayCustomSound(Sound.Type.Error);
                                    customToast.DispatchNotification(this, GetString(Resource.String.plzselmsg) + " " + GetString(Resource.String.maxpackets), Sound.Type.Error);
                                }
                            }
                            else
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                customToast.DispatchNotification(this, GetString(Resource.String.plzselmsg) + " " + GetString(Resource.String.Wagon), Sound.Type.Error);
                            }
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.plzselmsg) + " " + GetString(Resource.String.Carrier), Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.plzselmsg) + " " + GetString(Resource.String.destination), Sound.Type.Error);
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.plzselmsg) + " " + GetString(Resource.String.principal), Sound.Type.Error);
                }
            }
        }

        /// <summary>
        /// Needs a recipient marshaller with an ID above zero; without one it only plays an error
        /// and shows a toast. Principal and destination are optional here and are passed as null
        /// when their spinners still show the placeholder row.
        /// </summary>
        private async Task AddUpdateRake()
        {
            // This local has the same name as the field and holds the selected row, not the
            // spinner.
            var cmbRecipientMarshaller = this.cmbRecipientMarshaller.SelectedItem as CustomList;
            if (cmbRecipientMarshaller != null && cmbRecipientMarshaller.ID > 0)
            {
                int? principalid = null;
                var ppl = cmbPrincipal.SelectedItem as CustomList;
                if (ppl != null && ppl.ID > 0)
                {
                    principalid = ppl.ID;
                }
                int? destinationid = null;
                var dest = cmbDestination.SelectedItem as CustomList;
                if (dest != null && dest.ID > 0)
                {
                    destinationid = dest.ID;
                }

                pgbar.Visibility = ViewStates.Visible;
                // A missing rake or an ID below 1 means the rake doesn't exist yet, so it is
                // created with only the marshaller. Destination and principal go to the server
                // only for an existing rake.
                if (Rake == null || Rake.ID < 1)
                {
                    // The returned rake is used without a null check. Its ID gates the wagon add
                    // in BtnSave_Click.
                    Rake = await WebService.AddRake(cmbRecipientMarshaller.ID);
                    lblRakeName.Text = Rake.RakeName;
                    btnSave.Visibility = ViewStates.Visible;
                    btnSaverake.Text = GetString(Resource.String.save);
                }
                else
                {
                    await WebService.SetRakeWagonDestinationPrincipal(destinationid, principalid, Rake.ID.Value, cmbRecipientMarshaller.ID);
                }
                pgbar.Visibility = ViewStates.Gone;
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.plzselmsg) + " " + GetString(Resource.String.recipientmarshaller), Sound.Type.Error);
            }
        }

        /// <summary>
        /// Picks the clicked wagon by matching the event's item id against the IDs in wagons.
        /// </summary>
        private void CmbWagon_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var lstWagon = sender as ListView;
            if (lstWagon != null)
            {
                // lstItem keeps the match because setting txtFilter.Text below fires
                // txtFilter_TextChanged, which nulls wagon and clears WagonSet. The two lines
                // after it restore both.
                var lstItem = wagon = wagons.Where(w => w.ID == e.Id).FirstOrDefault();
                if (wagon != null)
                {
                    if (!String.IsNullOrWhiteSpace(wagon.Displaydata[0]) && txtFilter.Text != wagon.Displaydata[0])
                    {
                        txtFilter.Text = wagon.Displaydata[0];
                        wagon = lstItem;
                        // The principal, destination and carrier sections come back once the
                        // dropdown closes.
                        RLTo.Visibility = RLPrincipal.Visibility = RLCarrier.Visibility = ViewStates.Visible;
                        lstWagon.Visibility = ViewStates.Gone;
                        WagonSet = true;
                    }
                    // Displaydata[1] holds the wagon's MaxPackets, so picking a wagon prefills the
                    // maximum packet box unless it already has that value.
                    if (!String.IsNullOrWhiteSpace(wagon.Displaydata[1]) && txtmaxpkts.Text != wagon.Displaydata[1])
                    {
                        txtmaxpkts.Text = wagon.Displaydata[1];
                    }
                    HideKeyboard();
                }
            }
        }

        /// <summary>
        /// Always hides the wagon dropdown and the soft keyboard. The principal, destination and
        /// carrier sections are shown again only when hideCmbWagon is true and the dropdown was
        /// open. It assumes cmbWagon exists, which is so after the first carrier selection.
        /// </summary>
        private void HideKeyboard(bool hideCmbWagon = true)
        {
            var imm = Android.App.Application.Context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (imm != null)
            {
                if (hideCmbWagon && cmbWagon.Visibility != ViewStates.Gone)
                {
                    RLTo.Visibility = RLPrincipal.Visibility = RLCarrier.Visibility = ViewStates.Visible;
                }
                cmbWagon.Visibility = ViewStates.Gone;
                // With no focused view, the token passed is null.
                var windowToken = CurrentFocus == null ? null : CurrentFocus.WindowToken;
                imm.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Runs for every carrier selection, including ones set by code. On a real carrier it
        /// reloads that carrier's free wagons and clears the current pick. On the first such call
        /// it also finds the dropdown under the spinner's grandparent view and wires the text box
        /// handlers. The cmbWagon == null check keeps those handlers from being added twice.
        /// </summary>
        private async void CmbCarrier_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var cmbCarrier = sender as Spinner;
            if (cmbCarrier != null)
            {
                var CarrierItem = cmbCarrier.SelectedItem as CustomList;
                if (CarrierItem != null && CarrierItem.ID > 0)
                {
                    var rtView = cmbCarrier.Parent.Parent as View;
                    if (rtView != null)
                    {
                        FreeWagonsList = await WebService.GetFreeWagons(CarrierItem.ID);
                        wagon = null;
                        if (cmbWagon == null)
                        {
                            cmbWagon = rtView.FindViewById<ListView>(Resource.Id.cmbWagon);
                            cmbWagon.ItemClick += CmbWagon_ItemClick;

                            txtFilter = FindViewById<EditText>(Resource.Id.txtFilter);
                            txtFilter.FocusChange += txtFilter_FocusChange;
                            txtFilter.Click += txtFilter_Click;
                            txtFilter.TextChanged += txtFilter_TextChanged;
                            txtFilter.EditorAction += txtFilter_EditorAction;

                            txtmaxpkts = FindViewById<EditText>(Resource.Id.txtmaxpkts);
                            txtmaxpkts.FocusChange += txtmaxpkts_FocusChange;
                            txtmaxpkts.Click += txtmaxpkts_Click;
                            txtmaxpkts.EditorAction += txtmaxpktsDone;
                        }
                        // Rebuilds the dropdown with no filter, whatever text the filter box
                        // holds.
                        bindFreewagonlist();
                    }
                }
            }
        }

        /// <summary>
        /// On Done, takes the wagon whose number equals the typed text ignoring case. For example,
        /// "ab12" matches "AB12" but not "AB123". The text is then normalised to the stored number,
        /// and the max packets box is filled.
        /// </summary>
        private void txtFilter_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            var txtFilter = sender as EditText;
            if (txtFilter != null)
            {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    // With no exact match, wagon stays null, as the preceding TextChanged already
                    // left it.
                    var lstItem = wagon = wagons.Where(w => !String.IsNullOrEmpty(w.Displaydata[0]) && !String.IsNullOrEmpty(txtFilter.Text) && w.Displaydata[0].ToUpper() == txtFilter.Text.ToUpper()).FirstOrDefault();
                    if (wagon != null)
                    {
                        if (!String.IsNullOrWhiteSpace(wagon.Displaydata[0]) && txtFilter.Text != wagon.Displaydata[0])
                        {
                            txtFilter.Text = wagon.Displaydata[0];
                            wagon = lstItem;
                        }
                        if (!String.IsNullOrWhiteSpace(wagon.Displaydata[1]) && txtmaxpkts.Text != wagon.Displaydata[1])
                        {
                            txtmaxpkts.Text = wagon.Displaydata[1];
                        }
                    }
                    // Passing false closes the dropdown without showing the principal, destination
                    // and carrier sections again.
                    HideKeyboard(false);
                }
            }
        }

        /// <summary>
        /// Every edit, whether typed or set by code, drops the current pick and refilters the
        /// dropdown. wagon is set again only by an explicit pick or an exact match.
        /// </summary>
        private void txtFilter_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            var txtFilter = sender as EditText;
            if (txtFilter != null)
            {
                wagon = null;
                bindFreewagonlist(txtFilter.Text);
                WagonSet = false;
            }
        }

        private void txtFilter_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            txtFilterSelected(sender);
        }
        private void txtFilter_Click(object sender, EventArgs e)
        {
            txtFilterSelected(sender);
        }
        /// <summary>
        /// Shared by the focus and click handlers. Gaining focus after a pick clears the text,
        /// which starts a new search, then hides the other sections and opens the dropdown. Losing
        /// focus tries an exact, case-insensitive match on the typed number, as the Done key does.
        /// </summary>
        private void txtFilterSelected(object sender)
        {
            var txtFilter = sender as EditText;
            if (txtFilter != null)
            {
                if (txtFilter.HasFocus && WagonSet)
                {
                    // Clearing the text fires TextChanged, which resets WagonSet as well, so the
                    // next check sees false and opens the dropdown.
                    txtFilter.Text = "";
                    WagonSet = false;
                }
                if (txtFilter.HasFocus && !WagonSet)
                {
                    RLTo.Visibility = RLPrincipal.Visibility = RLCarrier.Visibility = ViewStates.Gone;

                    cmbWagon.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Only reached when the box has no focus, for example after the user moves on
                    // to another field.
                    var lstItem = wagon = wagons.Where(w => !String.IsNullOrEmpty(w.Displaydata[0]) && !String.IsNullOrEmpty(txtFilter.Text) && w.Displaydata[0].ToUpper() == txtFilter.Text.ToUpper()).FirstOrDefault();
                    if (wagon != null)
                    {
                        if (!String.IsNullOrWhiteSpace(wagon.Displaydata[0]) && txtFilter.Text != wagon.Displaydata[0])
                        {
                            txtFilter.Text = wagon.Displaydata[0];
                            wagon = lstItem;
                        }
                        if (!String.IsNullOrWhiteSpace(wagon.Displaydata[1]) && txtmaxpkts.Text != wagon.Displaydata[1])
                        {
                            txtmaxpkts.Text = wagon.Displaydata[1];
                        }
                        // The keyboard is hidden only when a match was found.
                        HideKeyboard();
                    }
                }
            }
        }

        private void txtmaxpkts_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            txtmaxpktsSelected(sender);
        }

        private void txtmaxpktsDone(object sender, TextView.EditorActionEventArgs e)
        {
            // Other editor actions stay unhandled so the default processing runs; only Done is
            // consumed after the sections are restored.
            e.Handled = false;
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                RLWagon.Visibility = RLCarrier.Visibility = RLTo.Visibility = RLPrincipal.Visibility = ViewStates.Visible;
                HideKeyboard();
                e.Handled = true;
            }
        }

        private void txtmaxpkts_Click(object sender, EventArgs e)
        {
            txtmaxpktsSelected(sender);
        }

        /// <summary>
        /// Hides all four sections while the max packets box has focus and shows them again when
        /// focus leaves.
        /// </summary>
        private void txtmaxpktsSelected(object sender)
        {
            var txtmaxpkts = sender as EditText;
            if (txtmaxpkts != null)
            {
                if (txtmaxpkts.HasFocus)
                {
                    RLWagon.Visibility = RLCarrier.Visibility = RLTo.Visibility = RLPrincipal.Visibility = ViewStates.Gone;
                }
                else
                {
                    RLWagon.Visibility = RLCarrier.Visibility = RLTo.Visibility = RLPrincipal.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Rebuilds wagons and the dropdown from FreeWagonsList, sorted by wagon number. A
        /// non-blank filter keeps wagons whose number contains it, ignoring case. For example, with
        /// "W200", "X300" and "W120", filter "2" gives "W120" then "W200". Each row carries the
        /// trimmed number and the max packets as text.
        /// </summary>
        private void bindFreewagonlist(string Filter = "") 
        {
            wagons = new List<CustomList>();
            IOrderedEnumerable<WagonsResult> fwlst = null;
            if (!String.IsNullOrWhiteSpace(Filter))
            {
                 // Wagons with a blank number are excluded only when filtering; unfiltered, every
                 // free wagon is listed.
                 fwlst = FreeWagonsList.Where(w => !String.IsNullOrWhiteSpace(w.WagonNumber) && w.WagonNumber.ToUpper().Contains(Filter.ToUpper())).ToList().OrderBy(w => w.WagonNumber);
            }
            else
            {
                 fwlst = FreeWagonsList.OrderBy(w => w.WagonNumber);
            }
            foreach (var item in fwlst)
            {

                wagons.Add(new CustomList() { ID = item.ID.Value, Displaydata = new string[] { item.WagonNumber.Trim(), item.MaxPackets.ToString() ?? "" }, ItemType = CustomList.ListType.ScanMode });
            }
            LstAdapter lstAdapterfreewagon = new LstAdapter(this, wagons);
            cmbWagon.Adapter = lstAdapterfreewagon;
        }
       
        /// <summary>
        /// The activity closes when a user is signed in and Rail_RailMenuActivity.RailEnabled
        /// reports rail as disabled; the out value is not used.
        /// </summary>
        protected override  void OnResume()
        {
            if (MainActivity.CurrentUser != null && !Rail_RailMenuActivity.RailEnabled(out bool EnabledWarningrail))
            {
                this.Finish();
            }
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            base.OnResume();
        }

        /// <summary>
        /// The back button closes an open start drawer first and leaves the screen only when the
        /// drawer is closed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
