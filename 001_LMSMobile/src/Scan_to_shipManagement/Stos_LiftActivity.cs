/*
 * Runs the scan-to-ship lift screen for the order chosen in Stos_SelectJobActivity. The user
 * narrows the work through three spinners, lot then vessel place then log spec, and each choice
 * rebuilds the next spinner from LotsVesselSpaceList. bindlotprogress then recomputes target,
 * scanned, remaining and estimated-lifts figures from the lot partials and the loaded vessel
 * lifts. Both lists are filled from WebService and kept current by SignalR lift and lot events,
 * which are attached in OnResume and detached in OnStop. A typed or scanned conveyance value plus
 * a gang-assigned partial lets the save button create a lift and open Stos_ScanLiftActivity; open
 * lifts in the list open that screen too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using static Android.Widget.Filter;
using Java.Interop;
using Java.Lang;
using LMSMobile.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace LMSMobile.Scan_to_shipManagement
{
    /// <summary>
    /// Locked to portrait; the fragment views it reads are looked up again on every lot rebuild, so
    /// nothing here depends on surviving a rotation.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Stos_LiftActivity : AppCompatActivity
    {
        
        /// <summary>
        /// Lot partials of the current order: each row pairs a lot with a vessel space and log spec
        /// and carries gang, hatch, level and volume data. getlotinfo replaces the list and
        /// Instance_LotEvent patches it; every spinner and every progress figure is derived from
        /// it.
        /// </summary>
        List<LMSShared.Model.LotPartial> LotsVesselSpaceList = new List<LMSShared.Model.LotPartial>();

        /// <summary>
        /// Wraps the hub connection and raises LiftEvent and LotEvent with the raw JSON text pushed
        /// by the server.
        /// </summary>
        SignalRBase Instance = new SignalRBase();
        /// <summary>
        /// Group list passed to SubscribeHub, set in OnResume; with location 12 it reads
        /// "12Lift,12Lot".
        /// </summary>
        string groupName = "";

        /// <summary>
        /// Vessel lifts of the selected lot, replaced in CmbLot_ItemSelected and changed in place
        /// by Instance_LiftEvent.
        /// </summary>
        List<LMSShared.Model.VesselLift> vessellifts = new List<LMSShared.Model.VesselLift>();
        /// <summary>
        /// One partial per distinct log spec ID, appended in CmbPlace_ItemSelected; it is consulted
        /// only to decide whether the remembered logspecid can be reselected.
        /// </summary>
        List<LMSShared.Model.LotPartial> logspecs = new List<LMSShared.Model.LotPartial>();

        Sound sound = new Sound();

        SectionsPagerAdapter mSectionsPagerAdapter;

        /// <summary>
        /// The ViewPager that will host the section contents.
        /// </summary>
        AndroidX.ViewPager.Widget.ViewPager mViewPager;
        /// <summary>
        /// Raised while a scan value is being normalised and lowered when done; a handler call that
        /// finds it raised does nothing.
        /// </summary>
        bool _Scanned = false;

        //variable set for the spinners
        int? lotid = null;
        /// <summary>
        /// lotid, placeid and logspecid remember the last real choice in each spinner so a rebuilt
        /// adapter can reselect it; they are not cleared when the placeholder row is picked.
        /// </summary>
        int? placeid = null;
        int? logspecid = null;

        // controls
        Spinner cmbLot;
        Spinner cmbPlace;
        Spinner cmbLogspec;

        /// <summary>
        /// Lives in the first pager fragment, so it stays null until buildlotinfo finds it.
        /// </summary>
        Button btnSave;
        Button btnDelay;

        /// <summary>
        /// Shown in OnResume and while a lift is being saved; hidden by buildlotinfo and after the
        /// save call returns.
        /// </summary>
        ProgressBar pgbar;

        /// <summary>
        /// Scan input in the first fragment; its text becomes the new lift's Conveyance.
        /// </summary>
        EditText txt_scaninput;

        /// <summary>
        /// buildlotinfo runs on each connect and each accepted lot event, so this flag keeps the
        /// scan and save handlers from being attached more than once.
        /// </summary>
        bool eventadded = false;
        /// <summary>
        /// Same guard for the lift list's ItemClick handler in bindcurrentlifts.
        /// </summary>
        bool listeventadded = false;
        //Drawer Layout
        DrawerLayout drawerLayout;
        CustomToast customToast = new CustomToast();
        /// <summary>
        /// Message line written by lot events, place selection and the progress check.
        /// </summary>
        TextView lbltogologspecmsg;
        /// <summary>
        /// Part of the activity layout, not a fragment, so it is usable from OnCreate onward.
        /// </summary>
        TextView txtGang;
        TextView lbltogologspeclift;
        TextView lbltogoplacelift;
        TextView lbltogovaluelift;

        /// <summary>
        /// The label fields come in three groups, for the lot, the place and the log spec;
        /// bindlotprogress fills each group with a target, the scanned JAS, the remainder and a
        /// rounded-up estimate of lifts still needed.
        /// </summary>
        TextView lbltogologspec;
        TextView lbltogoplace;
        TextView lbltogovalue;
        TextView lblscannedlogspec;
        TextView lblscannedplace;
        TextView lblscannedvalue;
        TextView lbllottologspec;
        TextView lbllotto;
        TextView lbllottoplace;
        /// <summary>
        /// Lift list in the second pager fragment; null until buildlotinfo finds it, and
        /// bindcurrentlifts does nothing while it is null.
        /// </summary>
        ListView lstlifts;

        /// <summary>
        /// Sets up only the activity-level views; the spinners get their adapters later, once the
        /// hub connects and buildlotinfo runs.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            SetContentView(Resource.Layout.activity_stos_lift);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            // Builds the shared header and drawer wiring with the in-progress title.
            CommonHeader header = new CommonHeader(this, GetString(Resource.String.Scan_to_shipInProgress), drawerLayout);


            mViewPager = (AndroidX.ViewPager.Widget.ViewPager)FindViewById(Resource.Id.container);
            Google.Android.Material.Tabs.TabLayout tabLayout = (Google.Android.Material.Tabs.TabLayout)FindViewById(Resource.Id.tabs);



            // The pager adapter creates the fragments whose views buildlotinfo later reads through
            // SupportFragmentManager.Fragments.
            mSectionsPagerAdapter = new SectionsPagerAdapter(SupportFragmentManager);
            mViewPager.Adapter = mSectionsPagerAdapter;
            // The two listeners keep tabs and pager in step in both directions: swiping selects
            // the tab and tapping a tab moves the pager.
            mViewPager.AddOnPageChangeListener(new Google.Android.Material.Tabs.TabLayout.TabLayoutOnPageChangeListener(tabLayout));
            tabLayout.AddOnTabSelectedListener(new Google.Android.Material.Tabs.TabLayout.ViewPagerOnTabSelectedListener(mViewPager));

            // Handlers are attached before any adapter exists; they only act once real items with
            // positive IDs are present.
            cmbLot = FindViewById<Spinner>(Resource.Id.cmblot);
            cmbLot.ItemSelected += CmbLot_ItemSelected;
            cmbPlace = FindViewById<Spinner>(Resource.Id.cmbvesplace);
            cmbPlace.ItemSelected += CmbPlace_ItemSelected;
            cmbLogspec = FindViewById<Spinner>(Resource.Id.cmblogspec);
            cmbLogspec.ItemSelected += CmbLogspec_ItemSelected;

            btnDelay = FindViewById<Button>(Resource.Id.btnDelay);

            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            txtGang = FindViewById<TextView>(Resource.Id.txt_gang);
            // Keeps the soft keyboard closed when the screen opens.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        /// <summary>
        /// Runs on every return to the foreground and pairs with OnStop, which tears the hub wiring
        /// down again.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // The delay button stays hidden until a log spec is picked for a partial that has a
            // gang.
            btnDelay.Visibility = ViewStates.Gone;
            // Stays visible until the connection reaches Connected and buildlotinfo hides it.
            pgbar.Visibility = ViewStates.Visible;
            groupName = $"{MainActivity.CurrentUser.LastLocationId}Lift,{MainActivity.CurrentUser.LastLocationId}Lot";
            // async void, so OnResume returns before the connection is up; lot data arrives
            // through HubConnection_StateChanged.
            startConnection();
        }


        #region hub
        /// <summary>
        /// Start is called only from Disconnected; in any other state the lot list is loaded only
        /// when a later state change reaches Connected.
        /// </summary>
        async void startConnection()
        {
            try
            {
                // Handlers are detached first, so a resume without a stop does not attach them
                // twice; dispose() in OnStop detaches them too.
                Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                Instance.LiftEvent -= Instance_LiftEvent;
                Instance.LotEvent -= Instance_LotEvent;
                Instance.hubConnection.StateChanged += HubConnection_StateChanged;
                Instance.LiftEvent += Instance_LiftEvent;
                Instance.LotEvent += Instance_LotEvent;
                // The Connected transition raised by Start is what triggers the group subscription
                // and the lot load.
                if (Instance.hubConnection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                {
                    await Instance.hubConnection.Start();
                }

            }
            catch (System.Exception)
            {

            }

        }

        /// <summary>
        /// Expects a JSON object whose "lotpartials" property, matched without regard to case,
        /// holds a list of lot partials. It runs off the UI thread and touches controls only
        /// through RunOnUiThread.
        /// </summary>
        private void Instance_LotEvent(string data)
        {
            List<LMSShared.Model.LotPartial> newlots ;
            try
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    JObject o = JsonConvert.DeserializeObject<JObject>(data);
                    if (o != null)
                    {
                         newlots = new List<LMSShared.Model.LotPartial>();
                        // If more than one key matches, the last match wins.
                        foreach (KeyValuePair<string, JToken> x in o)
                        {
                            if ((x.Key.ToLower() == "lotpartials") && (x.Value != null))
                            {
                                newlots = JsonConvert.DeserializeObject<List<LMSShared.Model.LotPartial>>(x.Value.ToString());

                            }

                        }


                        // A JSON null in the payload leaves newlots null, and the event is
                        // ignored.
                        if ((newlots != null) && (newlots.Count > 0))
                        {
                            // The whole batch is accepted or ignored on the first item's OrderID
                            // alone.
                            if (newlots[0].OrderID == Stos_SelectJobActivity.Order.ID)
                            {
                                bool _changed = false;
                                // Each incoming partial first removes the stored rows with the
                                // same ID and is added back only if it is active, not paused and
                                // ORDERED or INPROGRESS; partial 7 arriving paused is removed and
                                // not re-added, so it drops out of the spinners.
                                foreach (LMSShared.Model.LotPartial _newlot in newlots)
                                {
                                    //first..
                                    _changed = LotsVesselSpaceList.RemoveAll(lp => lp.ID == _newlot.ID) > 0;

                                    if(_newlot.Active==true &&  _newlot.Paused == false && (_newlot.StatusID == (int)LMSShared.Classes.Enums.LOTSTATUS.ORDERED || _newlot.StatusID == (int)LMSShared.Classes.Enums.LOTSTATUS.INPROGRESS))
                                    {
                                        LotsVesselSpaceList.Add(_newlot);
                                        _changed = true;
                                    }
                                } //foreach(LMSShared.Model.LotPartial _newlot in newlots)

                                if (_changed)
                                {
                                    RunOnUiThread(() =>
                                    {
                                        // A first partial whose status number is above INPROGRESS
                                        // and whose lot is the selected lot is reported as
                                        // completed.
                                        if (newlots[0].StatusID > (int)LMSShared.Classes.Enums.LOTSTATUS.INPROGRESS && lotid == newlots[0].LotID)
                                        {
                                            lbltogologspecmsg.Text = newlots[0].LotNumber + " is completed";
                                        }
                                        // Rebuilds the lot spinner from the patched list and
                                        // reselects lotid when that lot still has rows.
                                        buildlotinfo();
                                    });
                                }
                            }
                        }

                    }
                }


            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Applies a pushed lift change only when its order is the current order and its lot is the
        /// selected lot; other lots' lifts are not held in vessellifts.
        /// </summary>
        private void Instance_LiftEvent(string data)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(data))
                {

                    LMSShared.Model.VesselLiftsByOrder _Updateddata = JsonConvert.DeserializeObject<LMSShared.Model.VesselLiftsByOrder>(data);
                    if (_Updateddata != null)
                    {
                        if (_Updateddata.OrderID == Stos_SelectJobActivity.Order.ID)
                        {
                            if (_Updateddata.LotID == lotid)
                            {
                                LMSShared.Model.VesselLift _vlupdated = vessellifts.Where(vl => vl.ID == _Updateddata.ID).FirstOrDefault();
                                if (_vlupdated != null)
                                {
                                    // A positive StatusID replaces JAS and status; otherwise the
                                    // JAS is an increment. A lift at 30 JAS plus an event with
                                    // StatusID 0 and 5 JAS becomes 35, while StatusID 2 with 40
                                    // JAS sets it to 40.
                                    if (_Updateddata.StatusID > 0)
                                    {
                                        _vlupdated.DispatchedJAS = _Updateddata.DispatchedJAS;
                                        _vlupdated.Status = _Updateddata.Status;
                                        _vlupdated.StatusID = _Updateddata.StatusID;
                                    }
                                    else
                                    {
                                        _vlupdated.DispatchedJAS += _Updateddata.DispatchedJAS;
                                    }
                                }
                                else
                                {
                                    // A lift not yet known borrows LinkedLogSpecIds from the first
                                    // known lift with the same log spec, or null when there is
                                    // none.
                                    string _LinkedLogSpecIds = vessellifts.Where(vl => vl.LogSpecificationID == _Updateddata.LogSpecificationID).Select(vl => vl.LinkedLogSpecIds).FirstOrDefault();
                                    vessellifts.Add(new LMSShared.Model.VesselLift
                                    {
                                        ID = _Updateddata.ID,
                                        LotPartialID = _Updateddata.LotPartialID ?? 0,
                                        VesselSpaceID = _Updateddata.VesselSpaceID,
                                        LotID = _Updateddata.LotID,
                                        Liftnumber = _Updateddata.Liftnumber,
                                        LotNumber = _Updateddata.LotNumber,
                                        Hatch = _Updateddata.Hatch,
                                        Level = _Updateddata.Level,
                                        DispatchedJAS = _Updateddata.DispatchedJAS,
                                        Status = _Updateddata.Status,
                                        StatusID = _Updateddata.StatusID,
                                        LogSpecificationID = _Updateddata.LogSpecificationID,
                                        Conveyance = _Updateddata.Conveyance,
                                        LinkedLogSpecIds = _LinkedLogSpecIds
                                    });
                                }

                                // Progress first, then the list, both on the UI thread because the
                                // event arrives off it.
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
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Fires on every state change, including reconnects; each time it reaches Connected the
        /// group is subscribed, the lot list is reloaded from the server and the lot spinner is
        /// rebuilt.
        /// </summary>
        private async void HubConnection_StateChanged(Microsoft.AspNet.SignalR.Client.StateChange obj)
        {
            try
            {
                if (obj.NewState == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected)
                {
                    // The subscription is awaited before the lot list is fetched.
                    await Instance.LMSHubProxy.Invoke("SubscribeHub", groupName);
                    await getlotinfo();
                    RunOnUiThread(() =>
                    {
                        buildlotinfo();
                    });

                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Replaces the whole list rather than merging; Order.ID.Value throws when the order has no
        /// ID, and the caller swallows that.
        /// </summary>
        private async Task getlotinfo()
        {
            var _list = await WebService.GetLotsVesselSpace(Stos_SelectJobActivity.Order.ID.Value);
            LotsVesselSpaceList = _list;
        }
        #endregion

        /// <summary>
        /// Fills the lot spinner with a placeholder row (ID -1) followed by one row per distinct
        /// LotID, reselects the remembered lot, and looks up the fragment controls.
        /// </summary>
        private void buildlotinfo()
        {

            List<CustomList> _Lots = new List<CustomList>()
            {
                new CustomList{  ID = -1,  Displaydata = new string[] { "-" + GetString(Resource.String.SelectLot).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode }
            };


            foreach (LMSShared.Model.LotPartial _lot in LotsVesselSpaceList)
            {

                // Several partials share a lot (one per place and log spec), so rows are kept
                // unique by LotID.
                if (!_Lots.Any(lt => lt.ID == _lot.LotID))
                    _Lots.Add(new CustomList { ID = _lot.LotID, Displaydata = new string[] { _lot.LotNumber }, ItemType = CustomList.ListType.ScanMode });

            }

            LstAdapter _adapter = new LstAdapter(this, _Lots);
            cmbLot.Adapter = _adapter;

            // Reselects only when the remembered lot still has partials; getIndex maps that ID to
            // its position in the adapter.
            if (lotid != null && LotsVesselSpaceList.Any(lt => lt.LotID == lotid))
            {
                LstAdapter _adapter2 = cmbLot.Adapter as LstAdapter;
                if (_adapter2 != null)
                {
                    cmbLot.SetSelection(_adapter2.getIndex((int)lotid));
                }
            }
            pgbar.Visibility = ViewStates.Gone;


            // Controls are looked up only when exactly two fragments exist: index 0 holds the scan
            // and progress views and index 1 holds the lift list.
            if (SupportFragmentManager != null && SupportFragmentManager.Fragments != null && SupportFragmentManager.Fragments.Count == 2)
            {
                PlaceholderFragment fragItem = SupportFragmentManager.Fragments[0] as PlaceholderFragment;
                if (fragItem != null)
                {
                    View rootView = fragItem.View;

                    // textviews
                    lbllotto = rootView.FindViewById<TextView>(Resource.Id.lbltOTTO);
                    lblscannedvalue = rootView.FindViewById<TextView>(Resource.Id.lblSCANNEDVALUE);
                    lbltogovalue = rootView.FindViewById<TextView>(Resource.Id.lblTOGovalue);
                    lbltogovaluelift = rootView.FindViewById<TextView>(Resource.Id.lblTOGovaluelift);

                    lbllottoplace = rootView.FindViewById<TextView>(Resource.Id.lbltOTTOplace);
                    lblscannedplace = rootView.FindViewById<TextView>(Resource.Id.lblSCANNEDplace);
                    lbltogoplace = rootView.FindViewById<TextView>(Resource.Id.lblTOGoplace);
                    lbltogoplacelift = rootView.FindViewById<TextView>(Resource.Id.lblTOGoplacelift);

                    lbllottologspec = rootView.FindViewById<TextView>(Resource.Id.lbltOTTOlogspec);
                    lblscannedlogspec = rootView.FindViewById<TextView>(Resource.Id.lblSCANNEDLOGSPEC);
                    lbltogologspec = rootView.FindViewById<TextView>(Resource.Id.lblTOGologspec);
                    lbltogologspeclift = rootView.FindViewById<TextView>(Resource.Id.lblTOGologspeclift);
                    lbltogologspecmsg = rootView.FindViewById<TextView>(Resource.Id.lblTOGologspecmsg);

                    btnSave = rootView.FindViewById<Button>(Resource.Id.btnSave);

                    txt_scaninput = rootView.FindViewById<EditText>(Resource.Id.txt_scaninput);
                    // Handlers go on only the first time, while the view lookups above are
                    // repeated on every rebuild.
                    if (!eventadded)
                    {
                        eventadded = true;
                        txt_scaninput.KeyPress += Txt_scaninput_KeyPress;   // hamdler to hande the keyboard enter for the scan value

                        // Gives the keyboard action key the label "Enter" with the Send action ID.
                        txt_scaninput.SetImeActionLabel("Enter", ImeAction.Send);
                        txt_scaninput.EditorAction += Txt_scaninput_EditorAction;

                        btnSave.Click += BtnSave_Click;
                    }
                }
                PlaceholderFragment fragItem2 = SupportFragmentManager.Fragments[1] as PlaceholderFragment;
                if (fragItem2 != null)
                {
                    View rootView = fragItem2.View;
                    lstlifts = rootView.FindViewById<ListView>(Resource.Id.lst_lifts);

                }
            }





        }

        /// <summary>
        /// On Enter, removes every space from the input ("AB 123" becomes "AB123"), shows the save
        /// button only if text remains, and hides the keyboard.
        /// </summary>
        private void Txt_scaninput_KeyPress(object sender, View.KeyEventArgs e)
        {

            if ((e.KeyCode == Keycode.Enter) && (!_Scanned))
            {
                EditText _txt_scaninput = sender as EditText;
                if (_txt_scaninput != null)
                {
                    _Scanned = true;

                    string s = _txt_scaninput.Text.Replace(" ", "");

                    _txt_scaninput.Text = s;
                    btnSave.Visibility = !string.IsNullOrEmpty(_txt_scaninput.Text) ? ViewStates.Visible : ViewStates.Gone;

                    InputMethodManager imm = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
                    // Hides the keyboard of whichever view currently holds focus.
                    imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
                    _Scanned = false;
                }
            }
            // Left unhandled so the EditText still processes the key itself.
            e.Handled = false;

        }
        /// <summary>
        /// Reacts only to the Done action and applies the same space removal and save-button rule
        /// as the Enter key, without hiding the keyboard.
        /// </summary>
        private void Txt_scaninput_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {

            if ((e.ActionId == ImeAction.Done) && (!_Scanned))
            {
                EditText _txt_scaninput = sender as EditText;
                if (_txt_scaninput != null)
                {
                    _Scanned = true;

                    string s = _txt_scaninput.Text.Replace(" ", "");

                    _txt_scaninput.Text = s;
                    btnSave.Visibility = !string.IsNullOrEmpty(_txt_scaninput.Text) ? ViewStates.Visible : ViewStates.Gone;

                    _Scanned = false;
                }
            }
            e.Handled = false;
        }

        /// <summary>
        /// Placeholder rows have ID -1, so only a positive ID counts as a lot; picking the
        /// placeholder resets the place and log spec spinners.
        /// </summary>
        private async void CmbLot_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList _lot = cmbLot.SelectedItem as CustomList;
            if (_lot != null && _lot.ID > 0)
            {
                lotid = _lot.ID;

                // load vessellifts by lot
                vessellifts = await WebService.GetVesselLiftsByLot(null, _lot.ID);


                // The place spinner's placeholder reuses the select-lot text.
                List<CustomList> _Lotplaces = new List<CustomList>()
                {
                    new CustomList{  ID = -1,  Displaydata = new string[] { "-" + GetString(Resource.String.SelectLot).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode }
                };


                // One row per distinct vessel space among this lot's partials.
                foreach (LMSShared.Model.LotPartial _lot2 in LotsVesselSpaceList.Where(lt => (lt.LotID == _lot.ID)))
                {
                    if (!_Lotplaces.Any(lt => lt.ID == _lot2.VesselSpaceID))
                        _Lotplaces.Add(new CustomList { ID = _lot2.VesselSpaceID, Displaydata = new string[] { _lot2.VesselSpace }, ItemType = CustomList.ListType.ScanMode });

                }


                LstAdapter _adapter = new LstAdapter(this, _Lotplaces);
                cmbPlace.Adapter = _adapter;

                // Reselects the remembered place only if this lot still has a partial at it.
                if (placeid != null && LotsVesselSpaceList.Any(lt => (lt.LotID == lotid && lt.VesselSpaceID == placeid)))
                {
                    LstAdapter _adapter2 = cmbPlace.Adapter as LstAdapter;
                    if (_adapter2 != null)
                    {
                        
                        cmbPlace.SetSelection(_adapter2.getIndex((int)placeid));
                    }
                }

                bindlotprogress();

            }
            else
            {
                buildblankdd(cmbPlace);
                buildblankdd(cmbLogspec);
            }
        }

        /// <summary>
        /// Needs a real lot and a real place; with a real lot and the placeholder place, only the
        /// log spec spinner is reset.
        /// </summary>
        private void CmbPlace_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList _lot = cmbLot.SelectedItem as CustomList;
            if (_lot != null && _lot.ID > 0)
            {
                CustomList _vesselspace = cmbPlace.SelectedItem as CustomList;

                if (_vesselspace != null && _vesselspace.ID > 0)
                {
                    placeid = _vesselspace.ID;

                    List<CustomList> _LogSpecs = new List<CustomList>()
                {
                    new CustomList{  ID = -1,  Displaydata = new string[] { "-" + GetString(Resource.String.SelectLot).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode }
                };

                    // Log specs are gathered from every partial of the lot, not only those at the
                    // selected place, one row per distinct ID; LogSpecificationID must have a
                    // value here.
                    foreach (LMSShared.Model.LotPartial _item in LotsVesselSpaceList.Where(lt => (lt.LotID == _lot.ID)))
                    {
                        if (!_LogSpecs.Any(lt => lt.ID == _item.LogSpecificationID))
                        {
                            _LogSpecs.Add(new CustomList
                            {
                                ID = _item.LogSpecificationID.Value,
                                Displaydata = new string[] { _item.LogSpecification },
                                ItemType = CustomList.ListType.ScanMode
                            });
                            //create the logspec list for conveying the lifts
                            logspecs.Add(_item);
                        }
                    }

                    LstAdapter _adapter = new LstAdapter(this, _LogSpecs);
                    cmbLogspec.Adapter = _adapter;

                    // The remembered log spec is reselected only when lifts are loaded and it
                    // appears in logspecs; when lifts are loaded but it does not appear, logspecid
                    // is cleared.
                    if (vessellifts != null && vessellifts.Count > 0)
                    {
                        if (logspecid != null && logspecs.Any(l => l.LogSpecificationID == logspecid))
                        {
                            LstAdapter _adapter2 = cmbLogspec.Adapter as LstAdapter;
                            if (_adapter2 != null)
                            {
                            
                                cmbLogspec.SetSelection(_adapter2.getIndex((int)logspecid));
                            }
                        }
                        else
                        {
                            
                            logspecid = null;
                        }
                    }
                    else
                    {
                        // With no lifts loaded, the lot's scanned figure is zero.
                        lblscannedvalue.Text = "0";
                    }

                    bindlotprogress();

                    // Gang text comes from the first partial for this lot and place; a missing or
                    // non-positive gang number also posts the no-gang message.
                    LMSShared.Model.LotPartial _LotsVesselSpace = LotsVesselSpaceList.Where(vl => (vl.VesselSpaceID == placeid && vl.LotID == lotid)).FirstOrDefault();
                    if (_LotsVesselSpace != null && _LotsVesselSpace.GangNumber != null && _LotsVesselSpace.GangNumber > 0)
                    {
                        txtGang.Text = string.Format("ASSOCIATED TO GANG {0}", _LotsVesselSpace.GangNumber);

                    }
                    else
                    {
                        txtGang.Text = "ASSOCIATED TO";
                        lbltogologspecmsg.Text = "No Gang associated to this Lot Partial. You can not create a lift. Call your supervisor";
                    }


                }

                else
                {
                    buildblankdd(cmbLogspec);
                }
            }
        }

        /// <summary>
        /// Records a real log spec choice and shows the delay button only when the lot-and-place
        /// partial has a gang number above zero.
        /// </summary>
        private void CmbLogspec_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList _lot = cmbLot.SelectedItem as CustomList;
            if (_lot != null && _lot.ID > 0)
            {

                CustomList _vesselspace = cmbPlace.SelectedItem as CustomList;

                if (_vesselspace != null && _vesselspace.ID > 0)
                {

                    CustomList _logspec = cmbLogspec.SelectedItem as CustomList;

                    if (_logspec != null && _logspec.ID > 0)
                    {
                        logspecid = _logspec.ID;
                        //show the scan options if gang number is not null
                        LMSShared.Model.LotPartial _lps = LotsVesselSpaceList.Where(vl => vl.VesselSpaceID == placeid && vl.LotID == lotid).FirstOrDefault();
                        btnDelay.Visibility = ((_lps != null) && (_lps.GangNumber != null && _lps.GangNumber > 0)) ? ViewStates.Visible : ViewStates.Gone;
                    }

                    // bindlotprogress already ends by calling bindcurrentlifts.
                    bindlotprogress();
                    bindcurrentlifts();
                }
            }

        }

        /// <summary>
        /// Creates a lift only with all three selections, non-blank input and a partial matching
        /// lot, place and log spec that has both a gang shift and a gang number. Without the
        /// selections nothing happens; without input or partial an error sound and toast are given.
        /// </summary>
        async void BtnSave_Click(object sender, EventArgs e)
        {

            if (lotid != null && placeid != null && logspecid != null)
            {

                if(!string.IsNullOrWhiteSpace(txt_scaninput.Text))
                {
                LMSShared.Model.LotPartial _LotsVesselSpace = LotsVesselSpaceList.Where(vl => vl.VesselSpaceID == placeid && vl.LotID == lotid && vl.GangShiftID!=null && vl.GangNumber!=null && vl.LogSpecificationID==logspecid).FirstOrDefault();
                if (_LotsVesselSpace != null)
                {

                    pgbar.Visibility = ViewStates.Visible;

                    // Conveyance is the input trimmed and upper-cased; the gang shift and partial
                    // ID come from the matched partial.
                    LMSShared.Model.VesselLift vesselLift = new LMSShared.Model.VesselLift
                    {
                        LotID = (int)lotid,
                        LotPartialID = _LotsVesselSpace.ID.Value,
                        LogSpecificationID = (int)logspecid,
                        JobID = Stos_SelectJobActivity.Order.JobID,
                        Conveyance = txt_scaninput.Text.Trim().ToUpper(),
                        LocationID = (int)MainActivity.CurrentUser.LastLocationId,

                        // We need the gangshiftId during lift scanning
                        GangShiftID = _LotsVesselSpace.GangShiftID
                    };


                    // A null result means the call failed; an ID above zero means the lift was
                    // created; anything else carries a return code that is shown as text.
                    var _VesselLift = await WebService.AddVesselLift(vesselLift);

                    if (_VesselLift != null)
                    {
                        if (_VesselLift.ID > 0)
                        {
                            //update lotpartial hatch and level when adding the first lift
                            LMSShared.Model.LotPartial _LotsVesselSpace2 = LotsVesselSpaceList.Where(lt => (lt.LotID == lotid && lt.VesselSpaceID == placeid)).FirstOrDefault();
                            if (_LotsVesselSpace2 != null)
                            {
                                _VesselLift.Hatch = _LotsVesselSpace2.Hatch;
                                _VesselLift.Level = _LotsVesselSpace2.Level;

                                _VesselLift.OrderID = (int)Stos_SelectJobActivity.Order.ID;
                                _VesselLift.LotID = (int)lotid;
                                _VesselLift.LotNumber = LotsVesselSpaceList.Where(lt => (lt.LotID == lotid)).Select(lt => lt.LotNumber).FirstOrDefault();
                                _VesselLift.VesselSpaceID = (int)placeid;


                                _VesselLift.JobID = Stos_SelectJobActivity.Order.JobID;


                                // change the intent
                                string json = JsonConvert.SerializeObject(_VesselLift);
                                var intent = new Intent(this, typeof(Stos_ScanLiftActivity));
                                // The scan screen receives the lift as JSON in the "data" extra.
                                intent.PutExtra("data", json);
                                StartActivity(intent);

                                OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
                                // The input is cleared only after a successful save.
                                txt_scaninput.Text = "";
                            }
                        }
                        else
                        {
                            // Turns the server return code into the message shown to the user.
                            string _outMessage = LMSShared.Classes.ReturnCode.GetReturnCodeText(_VesselLift.RetCode);

                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, _outMessage, Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.ErrorOccured), Sound.Type.Error);
                    }
                    // Hidden after both success and failure of the save call.
                    pgbar.Visibility = ViewStates.Gone;
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, "Gang number missing", Sound.Type.Error);
                }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, "Trailer number missing", Sound.Type.Error);
                }
            }
        }

        /// <summary>
        /// Lists the lifts that belong to the selected log spec, highest lift number first, each
        /// row showing conveyance, lift number and status; lifts without a number are left out. The
        /// placeholder log spec empties the list.
        /// </summary>
        void bindcurrentlifts()
        {
            if (lstlifts != null)
            {
                CustomList lspec = cmbLogspec.SelectedItem as CustomList;
                if (lspec != null && lspec.ID > 0)
                {
                    // A lift matches on its own log spec ID, or when its LinkedLogSpecIds list holds
                    // the selected ID.
                    var _vessellifts = (vessellifts.Where(vl => vl.MatchesLogSpec(lspec.ID)).ToList());

                    if (_vessellifts != null && _vessellifts.Count > 0)
                    {
                        List<CustomList> _lifts = new List<CustomList>();
                        foreach (LMSShared.Model.VesselLift item in _vessellifts.Where(vl=>vl.Liftnumber!=null).OrderByDescending(lt => lt.Liftnumber))
                        {
                            _lifts.Add(new CustomList
                            {
                                ID = item.ID.Value,
                                Displaydata = new string[] { item.Conveyance, item.Liftnumber.ToString() ?? "", item.Status },
                                ItemType = CustomList.ListType.LiftItem
                            });
                        }

                        LstAdapter _adapter = new LstAdapter(this, _lifts);
                        lstlifts.Adapter = _adapter;
                    }
                }
                else
                {
                    lstlifts.Adapter = null;
                }



                // Attached once, after the list view has been found.
                if (!listeventadded)
                {
                    listeventadded = true;
                    lstlifts.ItemClick += Lstlifts_ItemClick;
                }
            }


        }

        /// <summary>
        /// Opens the scan screen only for a lift whose Status string equals OPEN's enum name,
        /// stamping order and job IDs on it first; any other status, or no match, gives the
        /// lift-closed toast.
        /// </summary>
        private void Lstlifts_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            LMSShared.Model.VesselLift _vesselLift = vessellifts.Where(v => (long?)v.ID == e.Id).FirstOrDefault();
            if (_vesselLift != null && _vesselLift.Status == LMSShared.Classes.Enums.VESSELLIFT_STATUS.OPEN.ToString())
            {
                _vesselLift.OrderID = (int)Stos_SelectJobActivity.Order.ID;

                _vesselLift.JobID = Stos_SelectJobActivity.Order.JobID;

                // change the intent
                string json = JsonConvert.SerializeObject(_vesselLift);
                var intent = new Intent(this, typeof(Stos_ScanLiftActivity));
                intent.PutExtra("data", json);
                StartActivity(intent);

                OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
            }
            else
            {
                customToast.DispatchNotification(this, GetString(Resource.String.LiftClosed) + " " + GetString(Resource.String.EditNotAllowed), Sound.Type.Error);
            }

        }

        /// <summary>
        /// Computes progress in three tiers, lot, place and log spec, each deeper tier only when
        /// its spinner has a real choice; a missing choice writes zeros to its labels and the ones
        /// below, and hides the save button. Only lifts with a lift number count. It ends by
        /// rebinding the lift list.
        /// </summary>
        void bindlotprogress()
        {
            CustomList lot = cmbLot.SelectedItem as CustomList;
            if (lot != null && lot.ID > 0)
            {
                LMSShared.Model.LotPartial _lotvessel = LotsVesselSpaceList.Where(l => l.LotID == lot.ID).FirstOrDefault();
                // Lot target is the AllocatedVolume of the lot's first partial; the "{0:0}" format
                // rounds to whole units.
                lbllotto.Text = _lotvessel == null ? "" : string.Format("{0:0}", _lotvessel.AllocatedVolume);
                //get the number of JAS scanned so far
                List<LMSShared.Model.VesselLift> vlforlot = new List<LMSShared.Model.VesselLift>();
                if (_lotvessel != null && vessellifts != null && vessellifts.Count > 0)
                {
                    vlforlot = vessellifts.Where(vl => vl.Liftnumber != null && vl.LotID == lot.ID).ToList();

                    if (vlforlot.Count > 0)
                    {
                        // Lot tier: allocated 1000 with 4 lifts totalling 400 gives 600 to go, 100
                        // per lift and Ceiling(600/100) = 6 lifts left. Zero or less to go shows
                        // "0" for both.
                        decimal _jasscanned = vlforlot.Where(vl => vl.LotID == lot.ID).Sum(v => v.DispatchedJAS);
                        lblscannedvalue.Text = string.Format("{0:0}", _jasscanned);
                        decimal _jastogo = _lotvessel.AllocatedVolume - _jasscanned;

                        if (_jastogo > 0)
                        {
                            lbltogovalue.Text = string.Format("{0:0}", _jastogo);

                            //Calculate number of remaining lifts (approximate) using the jas/lift is!
                            var _ppl = _jasscanned / vlforlot.Count;
                            if (_ppl > 0)
                            {
                                lbltogovaluelift.Text = string.Format("{0:0}", System.Math.Ceiling(_jastogo / _ppl));
                            }
                            else
                            {
                                lbltogovaluelift.Text = "";
                            }
                        }
                        else
                        {
                            lbltogovaluelift.Text = lbltogovalue.Text = "0";
                        }


                        //check target
                        if (_jastogo < _lotvessel.TargetWarnVol)
                        {
                            string _msg = "Less than " + string.Format("{0:0}", _lotvessel.TargetWarnVol) + " JAS to complete Logspec";
                            lbltogologspecmsg.Text = _msg;
                        }
                        else
                        {
                            lbltogologspecmsg.Text = "";
                        }

                    }
                    else
                    {
                        lbltogovaluelift.Text = "";
                        // With no numbered lifts for the lot, the remainder equals the target
                        // text.
                        lbltogovalue.Text = lbllotto.Text;
                        lblscannedvalue.Text = "0";
                    }
                }
                else
                {
                    lbltogovalue.Text = lbllotto.Text;
                }



                CustomList place = cmbPlace.SelectedItem as CustomList;
                if (place != null && place.ID > 0)
                {
                    // Place tier uses the lot-and-place partial's PlannedVolume; a planned volume
                    // of 0 is shown as an empty label.
                    LMSShared.Model.LotPartial _lotplace = LotsVesselSpaceList.Where(l => l.LotID == lot.ID && (l.VesselSpaceID == place.ID)).FirstOrDefault();

                    lbllottoplace.Text = (_lotplace != null && _lotplace.PlannedVolume != 0) ? _lotplace.PlannedVolume.ToString() : "";

                    if (_lotplace != null && vlforlot.Count > 0)
                    {
                        // Place lifts must match both the place's display text and its ID. Planned
                        // 300 with 2 lifts totalling 120 gives 180 to go, 60 per lift and 3 lifts
                        // left.
                        decimal _jasscanned = vlforlot.Where(vl => (vl.VesselSpace == place.Displaydata[0] && vl.VesselSpaceID == place.ID)).Sum(v => v.DispatchedJAS);
                        lblscannedplace.Text = string.Format("{0:0}", _jasscanned);
                        var _jastogoplace = _lotplace.PlannedVolume - _jasscanned;

                        // A negative place remainder shows "0" for both place figures.
                        if (_jastogoplace >= 0)
                        {
                            lbltogoplace.Text = string.Format("{0:0}", _jastogoplace);

                            //Calculate number of remaining lifts (approximate) using the jas/lift is!
                            int _nlift = vlforlot.Where(vl => (vl.VesselSpace == place.Displaydata[0] && vl.VesselSpaceID == place.ID)).Count();
                            if (_nlift > 0)
                            {
                                var _ppllp = _jasscanned / _nlift;
                                if (_ppllp > 0)

                                {
                                    lbltogoplacelift.Text = string.Format("{0:0}", System.Math.Ceiling(_jastogoplace / _ppllp));
                                }
                                else
                                {
                                    lbltogoplacelift.Text = "";
                                }
                            }
                            else
                            {
                                lbltogoplacelift.Text = "";
                            }



                        }
                        else
                        {
                            lbltogoplace.Text = lbltogoplacelift.Text = "0";
                        }
                    }
                    else
                    {
                        lbltogoplace.Text = lbllottoplace.Text;
                        lbltogoplacelift.Text = "";
                    }

                    CustomList lspec = cmbLogspec.SelectedItem as CustomList;
                    if (lspec != null && lspec.ID > 0)
                    {
                        // Collects the raw LinkedLogSpecIds strings of all loaded lifts.
                        var _lspecs = vessellifts.Where(vl => !string.IsNullOrWhiteSpace(vl.LinkedLogSpecIds)).Select(vl => vl.LinkedLogSpecIds).ToList();

                        //the logspec target from lotychedule
                        int _llogspectarget = LotsVesselSpaceList.Where(ls => (ls.LotID == lot.ID && ls.LogSpecificationID == lspec.ID) || (_lspecs.Any(l => l == (lspec.ID.ToString() ?? "")))).Select(ls => ls.LogSpecTargetVolume).FirstOrDefault();
                        lbllottologspec.Text = string.Format("{0:0}", _llogspectarget);
                        // From here vlforlot holds only lifts whose own or linked log spec matches
                        // the selection.
                        vlforlot = vlforlot.Where(vl => vl.MatchesLogSpec(lspec.ID)).ToList();
                        if (vlforlot != null)
                        {

                            if (vlforlot.Count >= 0)
                            {
                                // Save is shown once a log spec is chosen and there is scan input.
                                if (!string.IsNullOrEmpty(txt_scaninput.Text))
                                {
                                    btnSave.Visibility = ViewStates.Visible;
                                }

                                // Scanned JAS for this tier counts only lifts at this place whose
                                // own log spec ID equals the selection, not linked ones.
                                decimal _logspecjasscanned = vlforlot.Where(vl => (vl.LotID == lot.ID && vl.VesselSpace == place.Displaydata[0] && vl.VesselSpaceID == place.ID && vl.LogSpecificationID == lspec.ID)).Sum(v => v.DispatchedJAS);
                                lblscannedlogspec.Text = string.Format("{0:0}", _logspecjasscanned);

                                var _jastogologspec = _llogspectarget - _logspecjasscanned;
                                if (_jastogologspec >= 0)
                                {
                                    // Same estimate as the other tiers: target 200, 2 lifts with
                                    // 80 scanned gives 120 to go, 40 per lift and 3 lifts left.
                                    lbltogologspec.Text = string.Format("{0:0}", _jastogologspec);

                                    //Calculate number of remaining lifts (approximate) using the jas/lift is!
                                    int _nlift = vlforlot.Where(vl => (vl.VesselSpace == place.Displaydata[0] && vl.VesselSpaceID == place.ID && vl.LogSpecificationID == lspec.ID)).Count();
                                    if (_nlift > 0)
                                    {
                                        var _pplls = _logspecjasscanned / _nlift;
                                        if (_pplls > 0)
                                        {
                                            lbltogologspeclift.Text = string.Format("{0:0}", System.Math.Ceiling(_jastogologspec / _pplls));
                                        }
                                        else
                                        {
                                            lbltogologspeclift.Text = "";
                                        }
                                    }
                                    else
                                    {
                                        lbltogologspeclift.Text = "";
                                    }
                                }
                                else
                                {
                                    lbltogologspec.Text = "0";
                                }
                            }
                            else
                            {
                                lbltogologspeclift.Text = "";
                            }
                        }
                    }
                    else
                    {
                        lbltogologspec.Text = lbllottologspec.Text = lblscannedlogspec.Text = "0";
                        btnSave.Visibility = ViewStates.Gone;

                    }


                }
                else
                {
                    // Without a real place, every place and log spec figure is zeroed and save is
                    // hidden.
                    lbllottoplace.Text = lblscannedplace.Text = lbltogoplace.Text = lbltogoplacelift.Text = lbllottologspec.Text = lblscannedlogspec.Text = lbltogologspec.Text = lbltogologspeclift.Text = "0";
                    lbltogologspecmsg.Text = "";
                    btnSave.Visibility = ViewStates.Gone;

                }

            }
            else
            {
                // Without a real lot, every label is reset and save is hidden.
                lbllotto.Text = "0";
                lblscannedvalue.Text = "0";
                lbltogovalue.Text = "0";
                lbltogovaluelift.Text = "0";
                lbllottoplace.Text = "0";
                lblscannedplace.Text = "0";
                lbltogoplace.Text = "0";
                lbltogoplacelift.Text = "0";
                lbllottologspec.Text = "0";
                lblscannedlogspec.Text = "0";
                lbltogologspec.Text = "0";
                lbltogologspeclift.Text = "0";
                lbltogologspecmsg.Text = "";
                btnSave.Visibility = ViewStates.Gone;

            }

            // Runs after every path, so the lift list always follows the current log spec
            // selection.
            bindcurrentlifts();

        }

        /// <summary>
        /// Leaves the spinner with only the placeholder row and recomputes progress, so the labels
        /// that depend on that spinner fall back to zero.
        /// </summary>
        private void buildblankdd(Spinner spnr)
        {

            List<CustomList> _Default = new List<CustomList>()
                {
                    new CustomList{  ID = -1,  Displaydata = new string[] { "-" + GetString(Resource.String.SelectLot).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode }
                };

            LstAdapter _adapter = new LstAdapter(this, _Default);
            spnr.Adapter = _adapter;

            bindlotprogress();
        }

        //btn delay clicked
        [Export("btnDelayClicked")]
        public void btnDelayClicked(View v)
        {
            // Exported so a layout click attribute can call it by name. It opens the delay screen
            // only for a real lot, place and log spec and a lot-and-place partial with a gang
            // shift and a positive gang number; otherwise nothing happens.
            CustomList lot = cmbLot.SelectedItem as CustomList;
            if (lot != null && lot.ID > 0)
            {
                CustomList _vesselspace = cmbPlace.SelectedItem as CustomList;

                if (_vesselspace != null && _vesselspace.ID > 0)
                {
                    // Unlike BtnSave_Click, this lookup does not filter by log spec.
                    LMSShared.Model.LotPartial _LotsVesselSpace = LotsVesselSpaceList.Where(vl => vl.VesselSpaceID == placeid && vl.LotID == lotid && vl.GangShiftID != null && vl.GangNumber != null).FirstOrDefault();
                    if (_LotsVesselSpace != null)
                    {
                        if (_LotsVesselSpace.GangNumber > 0)
                        {
                            CustomList _logspec = cmbLogspec.SelectedItem as CustomList;

                            if (_logspec != null && _logspec.ID > 0)
                            {
                                
                                // The delay screen receives JSON text. Its "hatchnumber" field
                                // carries the partial's Hatch, not the hold name.
                                JObject _data = JObject.FromObject(new { lotnumber = lot.Displaydata[0], hatchnumber = _LotsVesselSpace.Hatch, logspec= _logspec.Displaydata[0], lotid= lot.ID, gangshiftid=_LotsVesselSpace.GangShiftID.Value });
                                var intent = new Intent(this, typeof(Stos_AddDelayActivity));
                                // The JSON object goes to Stos_AddDelayActivity in the "data"
                                // extra.
                                intent.PutExtra("data", _data.ToString());
                                StartActivity(intent);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-syncs the save button with the input before handling back; an open drawer is closed
        /// instead of leaving the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (btnSave != null && txt_scaninput != null)
                btnSave.Visibility = !string.IsNullOrEmpty(txt_scaninput.Text) ? ViewStates.Visible : ViewStates.Gone;
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Each stop detaches the hub handlers and stops the connection; OnResume attaches them
        /// again and restarts.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            dispose();
        }


        /// <summary>
        /// Undoes startConnection's wiring so events from a stopped screen no longer reach its
        /// controls.
        /// </summary>
        void dispose()
        {
            try
            {
                Instance.LiftEvent -= Instance_LiftEvent;
                Instance.LotEvent -= Instance_LotEvent;
                Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                // Gives Stop up to two seconds before it gives up waiting; any failure while
                // stopping is swallowed.
                TimeSpan _timeSpan = new TimeSpan(0, 0, 2);
                Instance.hubConnection.Stop(_timeSpan);
            }
            catch (System.Exception)
            {

            }
        }

    }
}
