/*
 * Android screen for creating an outbound truck docket at a depot, or editing an existing one, and
 * for loading scanned logs onto it. In add mode it starts from a blank docket. Otherwise it lists
 * existing non-delivery dockets in a spinner, and picking one fills the form from
 * WebService.GetLoadedDocket. Scans reach TicketScanned from the Enter key in txtscaninput, from a
 * burst typed into the docket box, or from the scanner activity's result. They then go through
 * LoadProduct into processLog, which checks the cached LoadableLogs list (refreshed by
 * getloadedLogs) and posts each load to the server. Failed loads gather in FailedLogs, and a timer
 * created in OnResume retries them; OnStop disposes that timer and may call CompleteOutDocket.
 * saveDocket must succeed before a photo is taken, and dispatch sends the docket to a destination
 * marshaller chosen in a dialog.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSMobile.ScaleManagement;
using LMSShared.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace LMSMobile
{
    /// <summary>
    /// The screen is locked to portrait; its layout and behaviour are set up in OnCreate.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Docket_AddTruckOutDepotDocketActivity : AppCompatActivity
    {

        /// <summary>
        /// Non-delivery dockets fetched in edit mode; CmbDocket_ItemSelected finds the chosen
        /// docket here by ID.
        /// </summary>
        List<Docketsummary> dockets = new List<Docketsummary>();
        /// <summary>
        /// The docket being built or edited; saveDocket, processLog, dispatch and OnStop all read
        /// it. Its ID must be set by a successful save before scans are accepted (ID &gt; 0
        /// checks).
        /// </summary>
        private Docketsummary _docket = new Docketsummary();
        /// <summary>
        /// Last accepted text of the docket, truck and trailer boxes; the burst rules use these to
        /// find the appended part and to put the field back.
        /// </summary>
        private string _txtdocketOld = "";
        private string _txtTruckOld = "";
        private string _txtTrailerOld = "";
        /// <summary>
        /// Logs whose server load call did not return MessageOK; MoveFailedLogs retries them, and
        /// every change to the list is made under a lock on it.
        /// </summary>
        List<LoadableLogsAtdepot> FailedLogs = new List<LoadableLogsAtdepot>();
        /// <summary>
        /// Local cache of loadable logs from GetloadableLogsAtdepot, merged by barcode; scans are
        /// matched against it and ShowScans renders from it.
        /// </summary>
        List<LoadableLogsAtdepot> LoadableLogs = new List<LoadableLogsAtdepot>();
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        ProgressBar pgbar;
        /// <summary>
        /// Public Pictures directory; the camera is told to write tmp.jpg here, and
        /// OnActivityResult reads and deletes that file.
        /// </summary>
        string temppath = "";
        private DrawerLayout drawerLayout;
        private TextView lblOpid, lblscanned, lbltogo;
        private const int RequestCameraPermisionID = 1001;
        private EditText txtdocket, txtlogcount, txtscaninput,txtTrailer, txtTruck;
        
        private Button btnLogspec, btnDispatchDocket;
        private ImageButton btnimage;
        private ListView lstScanned;
        /// <summary>
        /// Retry timer, created once in OnResume and disposed and nulled in OnStop so a later
        /// resume creates a fresh one.
        /// </summary>
        private Timer failedLogsTimer;
        /// <summary>
        /// Passed to GetloadableLogsAtdepot; reset to null before fetching an unknown barcode, and
        /// set to 15 seconds before "now" after each fetch that does not throw.
        /// </summary>
        private DateTime? fetchdate;
        /// <summary>
        /// True while the camera or scanner activity is open, so that OnStop does not complete the
        /// docket; OnActivityResult clears it.
        /// </summary>
        bool _CameraButtonClicked;
        /// <summary>
        /// Guards against a second scan starting while one is being handled; LoadProduct clears it
        /// once its lookup and any fetch have finished.
        /// </summary>
        bool ticketscanned;
        /// <summary>
        /// From the launching intent; true means a new docket, and only then are the scanner-burst
        /// rules on the text boxes active.
        /// </summary>
        bool adddocket;
        /// <summary>
        /// Set while a dispatch is in progress or done; OnStop skips CompleteOutDocket when it is
        /// true.
        /// </summary>
        bool dispatched;
        Spinner cmbCarrier, cmbDocket;
        /// <summary>
        /// Pending log-spec, principal and carrier values, set by the dialogs and spinners and
        /// compared against _docket in saveDocket.
        /// </summary>
        int newlspecId;
        int PrincipalId;
        int newCarrierId;

        /// <summary>
        /// Binds views and handlers, then branches on the adddocket intent extra.
        /// getdispatchlocations is async void, so OnCreate returns before the spinners are filled.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.docket_add_internal_log_movement_2);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            pgbar.BringToFront();
            CommonHeader c = new CommonHeader(this, GetString(Resource.String.adddocket), drawerLayout, false, false);


            txtTruck = FindViewById<EditText>(Resource.Id.txtTruck);
            txtTruck.TextChanged += txtTruck_TextChangeEvent;
            txtTrailer = FindViewById<EditText>(Resource.Id.txtTrailer);
            txtTrailer.TextChanged += TxtTrailer_TextChangeEvent;
            txtdocket = FindViewById<EditText>(Resource.Id.txtdocket);
            txtdocket.TextChanged += txtdocket_TextChangeEvent;
            lblOpid = FindViewById<TextView>(Resource.Id.lblOpid);
            lblscanned = FindViewById<TextView>(Resource.Id.lblscanned);
            lbltogo = FindViewById<TextView>(Resource.Id.lbltogo);
            btnLogspec = FindViewById<Button>(Resource.Id.btnLogspec);
            btnDispatchDocket = FindViewById<Button>(Resource.Id.btndispatch);
            txtlogcount = FindViewById<EditText>(Resource.Id.txtlogcount);
            txtscaninput = FindViewById<EditText>(Resource.Id.txtscaninput);
            txtscaninput.KeyPress += Txtscaninput_KeyPress;
           

            btnimage = FindViewById<ImageButton>(Resource.Id.imgbtn);

            lstScanned = FindViewById<ListView>(Resource.Id.ListView1);
            cmbCarrier = FindViewById<Spinner>(Resource.Id.spnCarrier);
            cmbCarrier.ItemSelected += CmbCarrier_ItemSelected;
            cmbDocket = FindViewById<Spinner>(Resource.Id.spnDocket);
            adddocket = Intent.GetBooleanExtra("adddocket", false);
            // A new docket has an empty number and cannot be dispatched until saveDocket succeeds,
            // which enables the button.
            if (adddocket)
            {
                _docket = new Docketsummary();
                _docket.DocketNumber = "";
                btnDispatchDocket.Enabled = false;

            }
            else
            {
                // In edit mode the docket is chosen from the spinner instead of typed, so the text
                // box is hidden.
                cmbDocket.Visibility = ViewStates.Visible;
                txtdocket.Visibility = ViewStates.Gone;
            }

            getdispatchlocations();
            temppath = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;


            // Keeps the soft keyboard hidden so the scanner's input does not bring it up over the
            // form.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }
        public ObservableCollection<CustomList> listsource;


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; the caller's member name is used when none is
        /// passed.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Setting this replaces the collection and raises PropertyChanged with "Listsource".
        /// </summary>
        public ObservableCollection<CustomList> Listsource
        {
            get
            {
                return listsource;
            }
            set
            {
                listsource = value;
                NotifyPropertyChanged("Listsource");
            }
        }
        
        /// <summary>
        /// Each resume refreshes the log cache when the docket already has a log spec, for example
        /// after returning from the camera.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            if (_docket.LogSpecificationID > 0)
            {
                await getloadedLogs(null);
            }

            if (failedLogsTimer == null)
            {
                // The first tick comes after 10 s, then one every 15 s. The callback runs on a
                // pool thread and posts MoveFailedLogs to the UI thread. The null check stops
                // repeated resumes from stacking timers.
                failedLogsTimer = new Timer(s => RunOnUiThread(() => MoveFailedLogs(s)), null, 10000, 15000);
            }

        }
        /// <summary>
        /// Fills the carrier spinner and, in edit mode, the docket spinner. Each list starts with a
        /// placeholder whose ID is -1 at position 0, which the selection handlers ignore.
        /// </summary>
        private async void getdispatchlocations()
        {
            pgbar.Visibility = ViewStates.Visible;
            var location = await WebService.GetLocationEnabledCompany(4);
            var list = new List<CustomList>()
            {
                new CustomList
                {
                    ID = -1,
                    Displaydata = new string[] {GetString(Resource.String.SELECT) },
                    ItemType= CustomList.ListType.ScanMode
                }
            };
            // One carrier entry per company returned, keyed by its ID and showing its short name.
            foreach (var item in location)
            {
                list.Add(new CustomList
                {
                    ID = item.ID.Value,
                    Displaydata = new string[] { item.ShortName },
                    ItemType = CustomList.ListType.ScanMode
                });
            }

            var carrier = new LstAdapter(this, list);
            cmbCarrier.Adapter = carrier;

            // Only edit mode needs the docket list; delivery dockets are filtered out and the rest
            // are sorted by number.
            if (!adddocket)
            {
                var docks = await WebService.GetDockets();
                dockets = docks.Where(d => !d.IsDelivery).ToList();
                list = new List<CustomList>()
                {
                    new CustomList
                    {
                        ID = -1,
                        Displaydata = new string[] {$"-{GetString(Resource.String.SELECT).ToUpper()}-" },
                        ItemType= CustomList.ListType.ScanMode
                    }
                };
                foreach (var item in dockets.OrderBy(d => d.DocketNumber))
                {
                    // Skips a docket whose ID is already in the list, so duplicate IDs from the
                    // service show once.
                    if (!list.Any(p => p.ID == item.ID))
                    {
                        list.Add(new CustomList
                        {
                            ID = item.ID.Value,
                            Displaydata = new string[] { item.DocketNumber },
                            ItemType = CustomList.ListType.ScanMode
                        });
                    }
                }

                var docket = new LstAdapter(this, list);
                cmbDocket.Adapter = docket;

                // The handler is attached only after the adapter is set; any selection of the
                // placeholder fails the ID > 0 check in the handler.
                cmbDocket.ItemSelected += CmbDocket_ItemSelected;
            }
            pgbar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Position 0 is the placeholder; choosing a real carrier moves focus on to the truck box.
        /// </summary>
        private void CmbCarrier_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (e.Position > 0)
            {
                txtTruck.RequestFocus();
            }
        }
        /// <summary>
        /// Loads the chosen docket and fills the form from GetLoadedDocket. Truck and trailer are
        /// trimmed, uppercased and copied into _docket as well, so saveDocket sees them as
        /// unchanged unless the user edits them.
        /// </summary>
        private async void CmbDocket_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var current =  cmbDocket.SelectedItem as CustomList;
            if (current != null && current.ID > 0)
            {                
                _docket = dockets.Where(d => d.ID == current.ID).FirstOrDefault();
                var alldetail = await WebService.GetLoadedDocket(null, _docket.ID);


                if (!string.IsNullOrWhiteSpace(alldetail.Truck))
                {
                    txtTruck.Text = _docket.Truck = alldetail.Truck.Trim().ToUpper();
                }
                if(!string.IsNullOrWhiteSpace(alldetail.Trailer))
                {
                    txtTrailer.Text = _docket.Trailer = alldetail.Trailer.Trim().ToUpper();
                }
                btnLogspec.Text = alldetail.LogSpec;
                txtdocket.Text = _docket.DocketNumber;
                newlspecId = _docket.LogSpecificationID.GetValueOrDefault();
                PrincipalId = _docket.PrincipalID.GetValueOrDefault();

                lblOpid.Text = alldetail.OpID;
                newCarrierId = alldetail.CarrierID.GetValueOrDefault();
                // Logs still to go is LogCount minus Scanned, shown as 0 when nothing is scanned
                // or the result is negative: 20 and 5 gives 15; 20 and 22 gives 0.
                var lTOgo = alldetail.Scanned > 0 ? _docket.LogCount - alldetail.Scanned : 0;
                lbltogo.Text = (lTOgo < 0 ? 0 : lTOgo).ToString();
                if (alldetail.Photo != null && alldetail.Photo.Length > 0)
                {
                    createImage(alldetail.Photo);
                }


                // Fills LoadableLogs for this docket's log spec so later scans can be matched.
                if (_docket.LogSpecificationID > 0)
                {
                    await getloadedLogs(null);
                }

                var spic = cmbCarrier.Adapter as LstAdapter;
                if (spic != null)
                {
                    // Moves the carrier spinner to the entry the adapter reports for the docket's
                    // carrier ID.
                    cmbCarrier.SetSelection(spic.getIndex(newCarrierId));
                }

                txtlogcount.Text = _docket.LogCount.ToString();
            }
        }
        /// <summary>
        /// Stops the retry timer. Leaving the screen by any route other than the camera or scanner,
        /// without a dispatch, calls CompleteOutDocket for a saved docket. That call is not
        /// awaited.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            if (failedLogsTimer != null)
            {
                failedLogsTimer.Dispose();
                failedLogsTimer = null;
            }
            if (!_CameraButtonClicked)
            {
                if (_docket.ID.HasValue && !dispatched)
                {
                    WebService.CompleteOutDocket(_docket.ID.Value);
                }
            }



        }
        /// <summary>
        /// Only active in add mode; the two comments below describe the burst rule.
        /// </summary>
        private void txtdocket_TextChangeEvent(object sender, TextChangedEventArgs e)
        {
            if (adddocket)
            {
                // A growth of more than two characters in one change is taken as a scanner burst
                // rather than typing. A nine-character result is used whole; otherwise only the
                // appended part is used, e.g. old "AB" and new "AB123456" gives "123456". The
                // field is then restored to the old text, so a scanned barcode never stays in the
                // docket box.
                if (_txtdocketOld.Length != 0 && txtdocket.Text.Length - _txtdocketOld.Length > 2)
                {
                    string txtnew = "";
                    if (txtdocket.Text.Length == 9)
                    {
                        txtnew = txtdocket.Text;
                    }
                    else
                    {
                        // Assumes the new text starts with the old text; only reached when the text
                        // grew.
                        txtnew = txtdocket.Text.Substring(_txtdocketOld.Length, txtdocket.Text.Length - _txtdocketOld.Length);
                    }
                    // The burst is used as a scan only when no scan is running and the docket is
                    // saved. txtscaninput is filled first because TicketScanned reads its text
                    // from there.
                    if (!ticketscanned && _docket != null && _docket.ID > 0 && !string.IsNullOrWhiteSpace(txtnew))
                    {
                        txtscaninput.Text = txtnew;
                        TicketScanned(txtnew);
                        txtscaninput.Text = "";
                    }
                    // Setting Text fires this handler again; the text is then no longer than the
                    // old value, so the else branch just stores the same baseline.
                    txtdocket.Text = _txtdocketOld;
                }
                else
                {
                    // Ordinary typing, deletions and growth of up to two characters become the new
                    // baseline. While the box is empty, a change of any size is stored this way.
                    _txtdocketOld = txtdocket.Text;
                }
            }
        }

        private void txtTruck_TextChangeEvent(object sender, TextChangedEventArgs e)
        {
            if (adddocket)
            {
                // Same burst rule as the docket box: a growth of more than two characters is a
                // scan, so it is moved to txtscaninput and the truck field reverts. Unlike the
                // docket box, the first burst is caught even when the field was empty.
                if (txtTruck.Text.Length - _txtTruckOld.Length > 2)
                {
                    // A nine-character field is taken whole, e.g. old "ABC" becoming a
                    // nine-character text moves all nine characters, not the six appended.
                    if (txtTruck.Text.Length == 9)
                    {
                        txtscaninput.Text = txtTruck.Text;
                    }
                    else
                    {
                        txtscaninput.Text = txtTruck.Text.Substring(_txtTruckOld.Length, txtTruck.Text.Length - _txtTruckOld.Length);
                    }
                    // Restoring the field re-enters this handler with no growth, so only the
                    // baseline is rewritten. The scan stays in txtscaninput until Enter is pressed
                    // there.
                    txtTruck.Text = _txtTruckOld;
                }
                else
                {
                    _txtTruckOld = txtTruck.Text;
                }
            }
        }

        /// <summary>
        /// Same rule as the truck box: a burst into an empty or filled trailer box is moved to
        /// txtscaninput and the field reverts.
        /// </summary>
        private void TxtTrailer_TextChangeEvent(object sender, TextChangedEventArgs e)
        {
            if (adddocket)
            {
                if (txtTrailer.Text.Length - _txtTrailerOld.Length > 2)
                {
                    if (txtTrailer.Text.Length == 9)
                    {
                        txtscaninput.Text = txtTrailer.Text;
                    }
                    else
                    {
                        txtscaninput.Text = txtTrailer.Text.Substring(_txtTrailerOld.Length, txtTrailer.Text.Length - _txtTrailerOld.Length);
                    }
                    txtTrailer.Text = _txtTrailerOld;
                }
                else
                {
                    _txtTrailerOld = txtTrailer.Text;
                }
            }
        }
        /// <summary>
        /// Enter starts a scan only when none is running and the docket has a server ID. The key is
        /// left unhandled so normal processing continues.
        /// </summary>
        private void Txtscaninput_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter)
            {
                if(!ticketscanned && _docket != null && _docket.ID > 0)
                {
                    TicketScanned(txtscaninput.Text);
                    txtscaninput.Text = "";
                }
            }
            e.Handled = false;
        }
        /// <summary>
        /// The barcode argument is only checked for blank; the value used comes from txtscaninput,
        /// with spaces removed, trimmed and uppercased, e.g. " ab 12 " becomes "AB12". The flag
        /// stays set while LoadProduct runs and is cleared here when there is nothing to scan.
        /// </summary>
        private void TicketScanned(string barcode)
        {
            ticketscanned = true;
            if (!string.IsNullOrWhiteSpace(txtscaninput.Text))
            {
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    barcode = txtscaninput.Text.Replace(" ", "");
                    barcode = barcode.Trim().ToUpper();
                    txtscaninput.Text = barcode;
                    LoadProduct(barcode);
                }
                else
                {
                    ticketscanned = false;
                }
            }
            else
            {
                ticketscanned = false;
            }


            (GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager).HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            // LoadProduct returns at its first await, so the box is cleared before any fetch or
            // server load has finished.
            txtscaninput.Text = "";
        }

        /// <summary>
        /// Bound from the layout. It opens the scanner activity with request code 0, and the
        /// barcode comes back as the "QRString" extra in OnActivityResult.
        /// </summary>
        [Export("Scan")]
        public void Scan(View v)
        {
            _CameraButtonClicked = true;
            Intent i = new Intent(this, typeof(Scale_ScannerActivity));
            StartActivityForResult(i, 0);
        }

        /// <summary>
        /// Shows the log-spec picker in a dialog. Select copies principal, spec ID and label into
        /// the pending fields only; _docket takes them when saveDocket returns MessageOK.
        /// </summary>
        [Export("btnLogspecClicked")]
        public void btnLogspecClicked(View v)
        {
            pgbar.Visibility = ViewStates.Visible;
            SelectLogspecification ls = new SelectLogspecification(this);
            (GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager).HideSoftInputFromWindow(CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            using (var builder = new Android.App.AlertDialog.Builder(this, Resource.Style.MyDialogTheme))
            {
                builder.SetTitle(GetString(Resource.String.selectlogspecification));
                builder.SetCancelable(true);
                builder.SetView(ls.masterlayout);

                builder.SetPositiveButton(GetString(Resource.String.SELECT), (senderAlert, args) =>
                {
                    PrincipalId = ls.lspec.PrincipalID.GetValueOrDefault();
                    newlspecId = ls.lspec.ID;
                    btnLogspec.Text = ls.lspec.Principal + ":" + ls.lspec.ConcatenateLogspec;
                    pgbar.Visibility = ViewStates.Gone;
                });
                builder.SetNegativeButton(GetString(Resource.String.CANCEL), (senderAlert, args) =>
                {
                    pgbar.Visibility = ViewStates.Gone;
                });

                var dialog = builder.Create();

                dialog.Show();
            }

        }

        /// <summary>
        /// The button is disabled at once so it cannot start a second dispatch. Both a destination
        /// and a recipient marshaller above zero are needed before the server is called.
        /// </summary>
        [Export("btndispatchClicked")]
        public void btndispatchClicked(View v)
        {
            btnDispatchDocket.Enabled = false;

            DestinationMarshaller ls = new DestinationMarshaller(this);
            var builder = new Android.App.AlertDialog.Builder(this, Resource.Style.MyDialogTheme);
            builder.SetTitle(GetString(Resource.String.DISPATCH) + " "+GetString(Resource.String.TO) + " " + GetString(Resource.String.marshaller));
            builder.SetCancelable(true);
            builder.SetView(ls.view);

            builder.SetPositiveButton(GetString(Resource.String.DISPATCH), async (senderAlert, args) =>
            {
                if (ls.DestinationId > 0 && ls.RecipientMarshallerId > 0)
                {
                    // Set before the await so that OnStop, if it runs during the call, does not
                    // complete the docket; failure paths set it back to false.
                    dispatched = true;
                    _docket.DestinationID = (int)ls.DestinationId;
                    // LMSDestination is true only when the recipient marshaller ID is 1.
                    _docket.LMSDestination = ls.RecipientMarshallerId == 1;
                    var rc = await WebService.DispatchOutTruckDocket(_docket, (int)ls.RecipientMarshallerId);
                    // A return of 0 or DOCKET_ALREADY_CONFIRMED counts as success and closes the
                    // screen; any other code is shown in a toast.
                    if (rc == 0 || rc == (int)LMSMobileMessages.DOCKET_ALREADY_CONFIRMED)
                    {
                        sound.PlayCustomSound(Sound.Type.Success);
                        btnDispatchDocket.Enabled = true;
                        Finish();

                    }
                    else
                    {
                        string message = string.Format("{0} not dispatched. error {1}", _docket.DocketNumber, rc);
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, message, Sound.Type.Error);
                        btnDispatchDocket.Enabled = true;
                        dispatched = false;
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.DISPATCH) + " " + GetString(Resource.String.TO) + " " + GetString(Resource.String.marshaller) + " " + GetString(Resource.String.INVALID), Sound.Type.Error);
                    btnDispatchDocket.Enabled = true;
                    dispatched = false;
                }
            });

            builder.SetNegativeButton(GetString(Resource.String.CANCEL), (senderAlert, args) =>
            {
                btnDispatchDocket.Enabled = true;
                dispatched = false;
            });

            var dialog = builder.Create();
            // Backing out of the dialog or touching outside it re-enables the button without a
            // dispatch.
            dialog.CancelEvent += (s, e) => btnDispatchDocket.Enabled = true;

            dialog.Show();
        }

        /// <summary>
        /// The docket is saved first, so it has a server ID for the photo upload; if the save
        /// fails, no photo is taken.
        /// </summary>
        [Export("btnimageClicked")]
        public async void btnimageClicked(View v)
        {
            if (_docket != null)
            {
                bool returnstatus = await saveDocket();
                if (!returnstatus)
                {
                    return;
                }
                if (MainActivity.PermissionAllowed(this))
                {

                    _CameraButtonClicked = true;

                    // The camera writes full-size output to tmp.jpg in the Pictures directory, and
                    // uses the same request code 0 as the scanner.
                    Android.Net.Uri outputFileUri = Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.Combine(temppath, "tmp.jpg")));
                    var CamerIntent = new Intent(global::Android.Provider.MediaStore.ActionImageCapture);
                    CamerIntent.PutExtra(global::Android.Provider.MediaStore.ExtraOutput, outputFileUri);
                    StartActivityForResult(CamerIntent, 0);
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.pleaseallowthepermission) + " or " + GetString(Resource.String.restartapp), Sound.Type.Error);
                }
            }

        }
        /// <summary>
        /// Scanner and camera share request code 0, so the result is told apart by content. A
        /// non-blank "QRString" extra is a scan; anything else is treated as a camera photo in
        /// tmp.jpg.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            _CameraButtonClicked = false;
            if (resultCode == Result.Ok)
            {
                string barcode = "";
                if (data != null)
                {
                    barcode = data.GetStringExtra("QRString");
                }
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    txtscaninput.Text = barcode;
                    TicketScanned(barcode);
                }
                else
                {
                    string tmpImg = System.IO.Path.Combine(temppath, "tmp.jpg");
                    // If the file cannot be decoded, the method returns before any upload.
                    BitmapFactory.Options options = new BitmapFactory.Options { InPurgeable = true };
                    Bitmap origbp = BitmapFactory.DecodeFile(tmpImg, options);
                    if (origbp == null)
                        return;
                    byte[] bitmapData;
                    using (var stream = new MemoryStream())
                    {
                        // The photo is re-encoded as JPEG at quality 40 before upload; the raw
                        // camera file is not sent.
                        origbp.Compress(Bitmap.CompressFormat.Jpeg, 40, stream);
                        bitmapData = stream.ToArray();
                    }
                    pgbar.Visibility = ViewStates.Visible;
                    // Uses the docket ID set by the save done before the camera was opened, and
                    // the docket text uppercased.
                    int rc = await WebService.UploadLogDocketImage(_docket.ID.Value, txtdocket.Text.ToUpper(), 1, bitmapData);

                    if (rc == (int)LMSMobileMessages.MessageOK)
                    {
                        // On success a 70x70 thumbnail replaces the image button's picture.
                        var b = Bitmap.CreateScaledBitmap(origbp, 70, 70, false);
                        btnimage.SetImageBitmap(b);
                        customToast.DispatchNotification(this, GetString(Resource.String.log) + " " + GetString(Resource.String.saved), Sound.Type.Success);
                    }
                    else
                    {
                        customToast.DispatchNotification(this, GetString(Resource.String.logsaveimagefailure), Sound.Type.Error);
                    }

                    // The temporary file is deleted whether the upload succeeded or not.
                    Java.IO.File file = new Java.IO.File(tmpImg);
                    file.Delete();
                    pgbar.Visibility = ViewStates.Gone;
                    txtscaninput.RequestFocus();

                }


            }

        }

        /// <summary>
        /// Validates the form in a fixed order: truck or trailer, then carrier, then log spec, then
        /// docket number, then log count. It calls the server only when something differs from
        /// _docket and returns true only on MessageOK or when nothing changed.
        /// </summary>
        private async Task<bool> saveDocket()
        {
            bool saved = false;
            int rc = -1;

            if (_docket != null)
            {
                if (!string.IsNullOrWhiteSpace(txtTruck.Text) || !string.IsNullOrWhiteSpace(txtTrailer.Text))
                {
                    // A real carrier chosen in the spinner overrides the pending carrier; the
                    // placeholder leaves it as it was.
                    CustomList current = cmbCarrier.SelectedItem as CustomList;
                    if (current != null && current.ID > 0)
                    {
                        newCarrierId = current.ID;
                    }
                    // Fails when neither the docket nor the pending value has a carrier, e.g. a
                    // new docket with the spinner still on the placeholder.
                    if (!(_docket.CarrierID > 0) && newCarrierId <= 0)
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.carrier) + " " + GetString(Resource.String.INVALID), Sound.Type.Error);
                        return false;
                    }
                    if (_docket.LogSpecificationID > 0 || newlspecId > 0)
                    {
                        bool carriernotequal = false;
                        if (!string.IsNullOrWhiteSpace(txtdocket.Text))
                        {
                            string newTruck = "", newSmu1 = "";
                            if (!string.IsNullOrWhiteSpace(txtTruck.Text))
                            {
                                newTruck = txtTruck.Text.Trim().ToUpper();
                                // Despite its name, this flag records a change to truck or
                                // trailer.
                                carriernotequal = newTruck != _docket.Truck;
                            }
                            if (!string.IsNullOrWhiteSpace(txtTrailer.Text))
                            {
                                newSmu1 = txtTrailer.Text.Trim().ToUpper();
                                // When both truck and trailer are filled, either comparison
                                // can set this flag.
                                carriernotequal = carriernotequal || newSmu1 != _docket.Trailer;
                            }

                            int newLogCount;
                            if (!int.TryParse(txtlogcount.Text, out newLogCount))
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                customToast.DispatchNotification(this, GetString(Resource.String.INVALID), Sound.Type.Error);
                                return false;
                            }
                            // Any difference counts as a change: log count, docket number
                            // (trimmed, case-insensitive), log spec, truck, trailer or carrier. A
                            // new docket starts with an empty number, so its first save always
                            // counts.
                            if (newLogCount != _docket.LogCount ||
                                !(_docket.DocketNumber.ToUpper() == txtdocket.Text.Trim().ToUpper())
                                || !(newlspecId == _docket.LogSpecificationID) || carriernotequal
                                || _docket.CarrierID != newCarrierId)
                            {
                                pgbar.Visibility = ViewStates.Visible;
                                // The number is uppercased and stripped to letters and digits,
                                // e.g. "ab-12 3" becomes "AB123". Transport mode, flags, weight
                                // and scale rate are fixed values for an outbound road docket.
                                Docketsummary newdoc = new Docketsummary
                                {
                                    ID = _docket.ID,
                                    PrincipalID = PrincipalId,
                                    LocationID = (int)MainActivity.CurrentUser.LastLocationId,
                                    LogSpecificationID = newlspecId,
                                    LogCount = int.Parse(txtlogcount.Text),
                                    DocketNumber = Regex.Replace(txtdocket.Text.Trim().ToUpper(), "[^0-9a-zA-Z]+", ""),
                                    TransportModeId = (int)TransportMode.Road,
                                    IsDelivery = false,
                                    InTransit = false,
                                    NetWeight = 0,
                                    FellUTCDate = DateTime.UtcNow,
                                    ScaleRate = 1,
                                    Confirmed = false,
                                    LMSDestination = true,
                                    Truck = newTruck,
                                    Trailer = newSmu1,
                                    CarrierID = newCarrierId,
                                };

                                JObject result;
                                // A docket ID below 1 is added; otherwise the existing docket is
                                // updated without the flag.
                                if (_docket.ID < 1)
                                {

                                    result = await WebService.AddDocket(newdoc);
                                    // The add reply is read by key: "rc" gives the result, "id"
                                    // the new docket ID, and "opid" the label text. Other keys are
                                    // ignored.
                                    foreach (var x in result)
                                    {
                                        string field = x.Key;
                                        switch (field)
                                        {
                                            case "rc":
                                                rc = (int)x.Value;
                                                break;
                                            case "id":
                                                _docket.ID = (int?)x.Value;
                                                break;
                                            case "opid":
                                                lblOpid.Text = _docket.OpID = ((Object)x.Value).ToString();
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    rc = await WebService.UpdateDocket(newdoc, false);
                                }

                                string notify = "";

                                switch (rc)
                                {
                                    // Only on success are the pending log spec and principal
                                    // copied into _docket and dispatch enabled.
                                    case (int)LMSMobileMessages.MessageOK:
                                        sound.PlayCustomSound(Sound.Type.Success);
                                        notify = GetString(Resource.String.OUTDOCKETADDSUCCESSFULL);
                                        customToast.DispatchNotification(this, notify, Sound.Type.Success);
                                        _docket.LogSpecificationID = newlspecId;
                                        saved = true;
                                        btnDispatchDocket.Enabled = true;
                                        _docket.PrincipalID = PrincipalId;
                                        break;
                                    case (int)LMSMobileMessages.DOCKET_ALREADY_EXISTS:
                                        sound.PlayCustomSound(Sound.Type.Error);
                                        notify = GetString(Resource.String.OUTDOCKETALREADYEXISTS);
                                        customToast.DispatchNotification(this, notify, Sound.Type.Error);
                                        break;
                                    default:
                                        sound.PlayCustomSound(Sound.Type.Error);
                                        // Any other code is shown after the failure text, e.g. ":
                                        // 7".
                                        notify = GetString(Resource.String.logsaveimagefailure) + ": " + rc;
                                        customToast.DispatchNotification(this, notify, Sound.Type.Error);
                                        break;
                                }

                                pgbar.Visibility = ViewStates.Gone;


                            }
                            else
                            {
                                // Nothing changed, so it is reported as saved without a server
                                // call.
                                saved = true;
                            }
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.DOCUMENTNUMBER), Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.lls), Sound.Type.Error);
                    }
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.truck) + " or " + GetString(Resource.String.trailer) + " " + GetString(Resource.String.fleetno), Sound.Type.Error);
                }

            }
            return saved;
        }
        /// <summary>
        /// Matches a barcode against the cache under its lock and loads it at once if found.
        /// Otherwise it fetches afresh and lets getloadedLogs load it. Exceptions are swallowed,
        /// and the scan flag is always cleared at the end.
        /// </summary>
        private async void LoadProduct(string barcode)
        {
            try
            {
                bool fetchlogs = false;
                lock (LoadableLogs)
                {
                    var alreadyloaded = LoadableLogs.Where(l => l.Barcode == barcode).FirstOrDefault();
                    if (alreadyloaded != null)
                    {
                        processLog(alreadyloaded, barcode);
                    }
                    else
                    {
                        fetchlogs = true;
                    }
                }
                if (fetchlogs)
                {
                    // A null fetch date requests a full fetch rather than changes since the last
                    // one, so that a log not cached yet can be found.
                    fetchdate = null;
                    await getloadedLogs(barcode);
                }
            }
            catch (Exception ex)
            { }
            ticketscanned = false;
        }

        /// <summary>
        /// Loads one log onto the docket. It is rejected when missing, when its log spec differs
        /// from the docket's, or when it is already loaded and not pending. MoveFailedLogs retries
        /// go through the same path.
        /// </summary>
        private async void processLog(LoadableLogsAtdepot log, string brcode)
        {
            if (log != null)
            {
                if (log.LogSpecificationID == _docket.LogSpecificationID)
                {
                    // A status of pending marks a failed earlier attempt, so the log can be sent
                    // again.
                    if (log.Loaded == false || log.LoadStatus == GetString(Resource.String.pending))
                    {
                        log.Loaded = true;
                        log.LoadStatus = GetString(Resource.String.pending);
                        log.LoadDate = DateTime.Now;
                        log.DocketId = _docket.ID ?? log.DocketId;
                        sound.PlayCustomSound(Sound.Type.Success);
                        // The log is marked pending before the call and the success sound plays at
                        // once. The casts need the docket ID and log spec to be set.
                        int rc = await WebService.LoadlogtoDispatch((int)_docket.LogSpecificationID, brcode, (int)_docket.ID, (int)log.ID);

                        log.Loaded = true;
                        log.LoadStatus = GetString(Resource.String.loaded);
                        log.LoadDate = DateTime.Now;
                        log.DocketId = _docket.ID ?? log.DocketId;
                        // Every attempt counts towards SaveTryCount; MoveFailedLogs drops a log
                        // once this goes above 3.
                        log.SaveTryCount = log.SaveTryCount + 1;
                        log.ReturnCode = rc;

                        // A failed call puts the status back to pending and adds the log to
                        // FailedLogs, once per log ID.
                        if (rc != (int)LMSMobileMessages.MessageOK)
                        {
                            log.LoadStatus = GetString(Resource.String.pending);
                            lock (FailedLogs)
                            {
                                if (!FailedLogs.Any(l => l.ID == log.ID))
                                {
                                    FailedLogs.Add(log);
                                }
                            }
                        }
                        else
                        {
                            log.Loaded = true;
                            log.LoadStatus = GetString(Resource.String.loaded);
                            log.LoadDate = DateTime.Now;
                            log.DocketId = _docket.ID ?? log.DocketId;
                        }
                        ShowScans();
                    }
                    else
                    {
                        // Already loaded: the wagon number it was loaded on is shown.
                        string notify = brcode + " already loaded on " + log.Wagonnumber;
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, notify, Sound.Type.Error);
                    }
                }
                else
                {
                    string notify = brcode + " logspec mismatch with the docket";
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, notify, Sound.Type.Error);
                }


            }
            else
            {
                string notify = brcode + " not found";
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, notify, Sound.Type.Error);
            }

        }

        /// <summary>
        /// Fetches loadable logs for the docket's log spec and replaces any cached entries with the
        /// same barcodes. A given barcode is then loaded through processLog, which reports "not
        /// found" when it is absent. Needs a log spec value, otherwise the exception is caught.
        /// </summary>
        private async Task getloadedLogs(string barcode)
        {
            pgbar.Visibility = ViewStates.Visible;
            try
            {
                var data = await WebService.GetloadableLogsAtdepot(barcode, fetchdate, (int)_docket.LogSpecificationID.Value, _docket.ID);
                if (data != null && data.Count > 0)
                {
                    LoadableLogs.RemoveAll(l => data.Any(d => d.Barcode == l.Barcode));
                    LoadableLogs.AddRange(data);
                }
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    var alreadyloaded = LoadableLogs.Where(l => l.Barcode == barcode).FirstOrDefault();
                    processLog(alreadyloaded, barcode);
                }
                else
                {
                    if (LoadableLogs != null && LoadableLogs.Count > 0)
                    {
                        // Without a barcode, the log count is rebuilt from logs already on this
                        // docket, as the largest LogCount among them.
                        var nonfailed = LoadableLogs.Where(l => l.DocketId == _docket.ID).ToList();
                        if (nonfailed != null && nonfailed.Count > 0)
                        {
                            int lcount = nonfailed.Select(l => l.LogCount).Max();
                            // Example: cached counts 18 and 20 with the box showing 18 set the
                            // count to 20 and redraw the list.
                            if (lcount != int.Parse(txtlogcount.Text))
                            {
                                _docket.LogCount = lcount;
                                RunOnUiThread(() =>
                                 {
                                     txtlogcount.Text = lcount.ToString();
                                 });
                                ShowScans();
                            }
                        }
                    }
                }
                // Stored only when nothing threw; the 15-second step back means the next fetch's
                // window overlaps the last.
                fetchdate = DateTime.UtcNow.AddSeconds(-15);

            }
            catch (Exception ex)
            {
                string mesage = ex.Message;
            }
            pgbar.Visibility = ViewStates.Gone;
        }
        private async void MoveFailedLogs(object sender)
        {
            // Posted to the UI thread by the timer every 15 seconds after a 10-second delay, and does nothing
            // until the docket is saved and has a log specification.
            if (_docket.LogSpecificationID > 0 && _docket.ID > 0)
            {
                try
                {
                    lock (FailedLogs)
                    {
                        // Entries that succeeded or have used more than three attempts are
                        // dropped, so each log is sent at most four times. processLog returns at
                        // its first await, so the lock is released before the calls finish.
                        FailedLogs.RemoveAll(l => l.ReturnCode == (int)LMSMobileMessages.MessageOK || l.SaveTryCount > 3);
                        foreach (var log in FailedLogs)
                        {
                            processLog(log, log.Barcode);
                        }
                    }
                    // After the retries, refreshes the cache with changes since the last fetch.
                    await getloadedLogs(null);
                }
                catch (Exception ex)
                { }
            }
        }
        /// <summary>
        /// Builds the list off the UI thread from logs marked loaded with a load date on this
        /// docket, newest first. A blank status is shown as loaded. The third value is "true" only
        /// for loaded, not pending.
        /// </summary>
        private void ShowScans()
        {
            Task.Run(() =>
            {
                List<CustomList> scanList = new List<CustomList>();
                foreach (var item in LoadableLogs.Where(l => l.Loaded == true && l.LoadDate.HasValue && l.DocketId == _docket.ID).OrderBy(l => l.Loaded).ThenByDescending(l => l.LoadDate))
                {
                    if (string.IsNullOrWhiteSpace(item.LoadStatus))
                    { item.LoadStatus = GetString(Resource.String.loaded); }
                    string b = item.LoadStatus == GetString(Resource.String.loaded) ? "true" : "false";
                    scanList.Add(new CustomList
                    {
                        Displaydata = new string[] { item.Barcode, item.LoadStatus, b },
                        ItemType = CustomList.ListType.LoadedLogList,
                    });
                }
                RunOnUiThread(() =>
                {
                    LstAdapter adapter = new LstAdapter(this, scanList);
                    // The adapter is set to null first so the list is rebuilt from the new one.
                    lstScanned.Adapter = null;
                    lstScanned.Adapter = adapter;
                    var scanCount = LoadableLogs.Where(l => l.Loaded == true && l.LoadDate.HasValue && l.DocketId == _docket.ID).Count();
                    // To go is the log count minus logs scanned onto this docket, never below 0:
                    // 20 and 22 gives 0.
                    var toScan = int.Parse(txtlogcount.Text) - scanCount < 0 ? 0 : (int.Parse(txtlogcount.Text) - scanCount);
                    lblscanned.Text = scanCount.ToString();
                    lbltogo.Text = toScan.ToString();
                });
            });

        }
        
        /// <summary>
        /// Shows the docket photo on the image button. Arrays shorter than two bytes show the
        /// "notallowed" drawable, and decode errors are swallowed.
        /// </summary>
        private void createImage(byte[] img)
        {
            try
            {
                if (img != null && img.Length > 1)
                {
                    Bitmap b = BitmapFactory.DecodeByteArray(img, 0, img.Length);

                    btnimage.SetImageBitmap(b);
                }
                else
                {
                    btnimage.SetImageResource(Resource.Drawable.notallowed);
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Back first closes an open drawer. Otherwise it leaves the screen, and OnStop may then
        /// complete the docket.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }


    }
}
