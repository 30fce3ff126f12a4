/*
 * Drives a portrait screen where the logs of one loadout order are scanned onto a container's
 * faces or, in adjustment mode, taken back off. OnCreate reads the order from the "data" intent
 * extra, fetches its containers and the linked logspec pairs, and starts the SignalR hub. Choosing
 * a container runs getupdateddata for its loaded logs and face images, and choosing a face runs
 * createfacedata to show that face's counts and photo. An Enter in the scan box sends the barcode
 * to LoadProduct, which finds the log locally or on the server and passes it to processLog for its
 * checks and dispatch, or to UnLoadProduct. Failed dispatches wait in FailedLogs for a 30-second
 * retry timer, and hub events from the server update LoadableLogs, the face lists and the shown
 * totals, all of which share selectedContainer and the Loading flag with the UI handlers.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.DrawerLayout.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared;
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Android.Views.View;
using AndroidX.AppCompat.App;
using System.Runtime;

namespace LMSMobile
{
    /// <summary>
    /// The screen is locked to portrait and uses the AppTheme style from the app resources.
    /// </summary>
    [Activity (Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Container_LoadContainerActivity : AppCompatActivity
    {
        /// <summary>
        /// Passed to the common header, and checked by OnBackPressed so that Back closes an open
        /// drawer before it leaves the screen.
        /// </summary>
        DrawerLayout drawerLayout;
        /// <summary>
        /// True in scan mode and false in adjustment mode; CmbMode_ItemSelected sets it from the
        /// mode spinner position. It picks LoadProduct or UnLoadProduct for a scan, decides how the
        /// face spinner is filled and whether the face panel shows, changes how hub events adjust
        /// the totals, and gates the retry timer.
        /// </summary>
        bool Loading = true;
        ProgressBar pgbar;
        Spinner cmbContainer, cmbFace;
        LinearLayout layoutbody, layoutfacebody;
        TextView lblPieces, lblVolume, infoPieces, lblMixed, lblLogspec, lblfacePieces, lblfaceVolume, infofacePieces, lblMsg;
        EditText txtLogcount, txtscaninput;
        ImageButton btnimage;
        /// <summary>
        /// Taken from the order's OrderID in the intent extra, with 0 when that value is null. It
        /// is used to fetch the order's containers and to search the server for a scanned barcode.
        /// </summary>
        int OrderId;
        /// <summary>
        /// Set by getupdateddata to the ID of the container last loaded onto the screen. It is
        /// passed with facenumberbeforechange to WebService.addnns before a container or face
        /// change and when the screen stops.
        /// </summary>
        int ContainerIDBeforeChange;
        /// <summary>
        /// Set by createfacedata to the face last shown. After a hub reconnect the face panel is
        /// rebuilt for this face, and the value is also passed to WebService.addnns.
        /// </summary>
        int facenumberbeforechange;
        /// <summary>
        /// Blocks a second Enter while a scan is still being handled. It is set at the start of a
        /// scan and cleared by LoadProduct, processLog or UnLoadProduct, or at once when the scan
        /// box holds nothing usable.
        /// </summary>
        bool ticketscanned;
        /// <summary>
        /// Starts as an empty object rather than null, so the null checks pass and the ID checks,
        /// which treat a null or zero ID as no container, decide instead.
        /// </summary>
        ContainerByOrder selectedContainer = new ContainerByOrder();
        /// <summary>
        /// Filled from the server in OnCreate. The container spinner is built from this list in the
        /// same order, and a spinner entry is matched back to its container by ID.
        /// </summary>
        List<ContainerByOrder> containers = new List<ContainerByOrder>();
        /// <summary>
        /// Order logs known to the screen. getupdateddata, hub events and server searches replace
        /// entries by LogID instead of adding duplicates, and LoadProduct searches it by barcode
        /// before asking the server.
        /// </summary>
        List<LogsInOrderToLoad> LoadableLogs = new List<LogsInOrderToLoad>();
        /// <summary>
        /// Public Pictures directory in which camera shots are first written as temporary files.
        /// </summary>
        string temppath = "";
        Sound sound = new Sound();
        SignalRBase Instance = new SignalRBase();
        /// <summary>
        /// Runs MoveFailedLogs every 30 seconds on a thread-pool thread, not on the UI thread.
        /// </summary>
        System.Threading.Timer failedLogsTimer;
        string groupName = "";
        /// <summary>
        /// Logs whose dispatch to a container got no reply or a failing reply; MoveFailedLogs
        /// resends some of them and drops them as they succeed or run out of tries.
        /// </summary>
        List<LogsInOrderToLoad> FailedLogs = new List<LogsInOrderToLoad>();
        /// <summary>
        /// Pairs of logspec IDs that processLog accepts together on one face, checking both orders:
        /// LogspecId1 against LogspecId2 and the reverse.
        /// </summary>
        List<LinkedLogspecs> linkedLogspecs = new List<LinkedLogspecs>();
        CommonHeader ch;
        /// <summary>
        /// "file:" URI of the temporary photo, set just before the camera starts and read back in
        /// OnActivityResult to load and then delete the file.
        /// </summary>
        string mCurrentPhotoPath;
        /// <summary>
        /// Async void, so the awaits below let the UI run while containers and linked logspecs are
        /// loading, and any exception after an await is not caught here. The views and their
        /// handlers are wired before any network call.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be set before any FindViewById call below, or they all return null.
            SetContentView(Resource.Layout.container_loadcontainer);


            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            ch = new CommonHeader(this, GetString(Resource.String.loadoutContainerTitle), drawerLayout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            // The progress bar stays visible until the container list and hub start are done, and
            // is hidden near the end of this method.
            pgbar.Visibility = ViewStates.Visible;

            cmbContainer = FindViewById<Spinner>(Resource.Id.cmbContainer);
            Spinner cmbmode = FindViewById<Spinner>(Resource.Id.cmbmode);
            cmbFace = FindViewById<Spinner>(Resource.Id.cmbFace);

            layoutbody = FindViewById<LinearLayout>(Resource.Id.layoutbody);
            layoutfacebody = FindViewById<LinearLayout>(Resource.Id.layoutfacebody);
            lblPieces = FindViewById<TextView>(Resource.Id.lblPieces);
            // The pieces count and its caption open the same log list; LblPieces_Click opens it
            // only when the count is above zero.
            lblPieces.Click += LblPieces_Click;
            lblVolume = FindViewById<TextView>(Resource.Id.lblVolume);
            infoPieces = FindViewById<TextView>(Resource.Id.infoPieces);
            infoPieces.Click += LblPieces_Click;
            txtLogcount = FindViewById<EditText>(Resource.Id.txtLogCount);
            btnimage = FindViewById<ImageButton>(Resource.Id.btnimage);
            lblMixed = FindViewById<TextView>(Resource.Id.lblMixed);
            lblLogspec = FindViewById<TextView>(Resource.Id.lblLogspec);

            lblfacePieces = FindViewById<TextView>(Resource.Id.lblfacePieces);
            // The face pieces count and its caption both open the log list for the selected face
            // only.
            lblfacePieces.Click += LblfacePieces_Click;
            lblfaceVolume = FindViewById<TextView>(Resource.Id.lblfaceVolume);
            infofacePieces = FindViewById<TextView>(Resource.Id.infofacePieces);
            infofacePieces.Click += LblfacePieces_Click;
            txtscaninput = FindViewById<EditText>(Resource.Id.etxtscaninput);
            lblMsg = FindViewById<TextView>(Resource.Id.lblMsg);
            // Barcode scanners that end with Enter reach Txtscaninput_KeyPress through this
            // handler.
            txtscaninput.KeyPress += Txtscaninput_KeyPress;

            // The caller passes the order as JSON in the "data" extra; only its OrderID is used on
            // this screen.
            var order = JsonConvert.DeserializeObject<LoadoutTaskModel>(Intent.GetStringExtra("data"));
            OrderId = order.OrderID.GetValueOrDefault();



            // mode selection -Scan or adjustment

            List<CustomList> lst = new List<CustomList>();
            // Mode entries carry IDs 1 and 2, but CmbMode_ItemSelected reads the position, and
            // position 0 is scan mode.
            lst.Add(new CustomList() { ID = 1, Displaydata = new string[] { GetString(Resource.String.Containerlayout_scanContainerTitle) }, ItemType = CustomList.ListType.ScanMode });
            lst.Add(new CustomList() { ID = 2, Displaydata = new string[] { GetString(Resource.String.Containerlayout_adjustContainerTitle) }, ItemType = CustomList.ListType.ScanMode });

            LstAdapter modeAdapter = new LstAdapter(this, lst);
            cmbmode.Adapter = modeAdapter;



            // Both spinner handlers are added after their adapters or, for the face spinner,
            // before any adapter exists; getupdateddata gives the face spinner its entries later.
            cmbmode.ItemSelected += CmbMode_ItemSelected;
            cmbFace.ItemSelected += CmbFace_ItemSelected;

            // This is the hub group that HubConnection_StateChanged subscribes to once the
            // connection reaches Connected. It is built from the user's last location, so Value
            // must be set by this point; it is set before the first await, since OnResume may
            // connect the hub meanwhile.
            groupName = MainActivity.CurrentUser.LastLocationId.Value + "ContainerTask,facelift";

            //container selection based on order

            if (MainActivity.NetworkAvailable(this))
            {
                // One spinner entry per container, in the order the server returned them, showing
                // its ContainerNumber; a container with a null ID gets entry ID 0, which
                // CmbContainer_ItemSelected treats as no container.
                containers = await WebService.GetContainersByOrderMobile(OrderId);

                List<CustomList> lstcntnr = new List<CustomList>();
                foreach (ContainerByOrder c in containers)
                {
                    lstcntnr.Add(new CustomList() { ID = c.ID.GetValueOrDefault(), Displaydata = new string[] { c.ContainerNumber }, ItemType = CustomList.ListType.ScanMode });

                }
                LstAdapter adapter = new LstAdapter(this, lstcntnr);
                cmbContainer.Adapter = adapter;


                // Linked logspec pairs are fetched once per screen and used by processLog's mixing
                // check.
                linkedLogspecs = await WebService.GetLinkedLogspecs();


                // The hub is started only from the Disconnected state; OnResume does the same, so
                // whichever runs first starts it and the other leaves it alone.
                if (Instance.hubConnection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                {
                    await Instance.hubConnection.Start();
                }
            }
            else
            {
                string msg = GetString(Resource.String.msg_NetworkNotAvailable);
                // Without a network the screen stays usable but empty: no containers, no linked
                // logspecs and no hub.
                CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }

            // The container handler is added after the adapter is filled and outside the network
            // check, so it is in place whether or not containers were fetched.
            cmbContainer.ItemSelected += CmbContainer_ItemSelected;
            pgbar.Visibility = ViewStates.Gone;
            // Camera shots go to the shared Pictures directory; btnimageClicked exposes the file
            // to the camera app through a FileProvider URI.
            temppath = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;
            // Keeps the soft keyboard closed, since input comes from the barcode scanner.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            // Due time 0 and period 30000 ms: MoveFailedLogs first runs at once and then every 30
            // seconds until OnDestroy disposes the timer.
            if (failedLogsTimer == null)
            {
                failedLogsTimer = new Timer(MoveFailedLogs, null, 0, 30000);
            }
        }
        /// <summary>
        /// Async void: an exception from starting the hub lands in the empty catch and is dropped.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            try
            {
                // Clears any message left from before the screen was hidden.
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                if (MainActivity.NetworkAvailable(this))
                {
                    // These handlers are added on every resume; OnStop removes them.
                    Instance.ContainerTaskEvent += Instance_ContainerTaskEvent;
                    // The face-lift handler and the state handler are paired with the removals in
                    // OnStop.
                    Instance.ContainerFaceLiftEvent += Instance_ContainerFaceLiftEvent;
                    Instance.hubConnection.StateChanged += HubConnection_StateChanged;
                    // When the start succeeds, HubConnection_StateChanged sees the Connected
                    // state, joins the group and reloads the container data.
                    if (Instance.hubConnection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                    {

                        await Instance.hubConnection.Start();

                    }
                }

            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Only Enter does anything; every other key falls through to the box with Handled left
        /// false.
        /// </summary>
        private void Txtscaninput_KeyPress(object sender, KeyEventArgs e)
        {
            // ticketscanned makes a second Enter during a running scan a no-op until the scan
            // handler clears the flag.
            if (e.KeyCode == Keycode.Enter && !ticketscanned)
            {
                ticketscanned = true;
                if (!string.IsNullOrWhiteSpace(txtscaninput.Text))
                {
                    CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                    // Spaces are stripped and letters upper-cased before the lookup, so a scan of
                    // "ab 12" is searched as "AB12"; the cleaned text is briefly shown in the box
                    // before it is cleared below.
                    var barcode = txtscaninput.Text.Replace(" ", "");
                    if (!string.IsNullOrWhiteSpace(barcode))
                    {
                        barcode = barcode.ToUpper();
                        txtscaninput.Text = barcode;

                        // In scan mode the barcode is loaded onto the selected face; in adjustment
                        // mode it is taken out of the container.
                        if (Loading)
                        {
                            LoadProduct(barcode);
                        }
                        else
                        {
                            UnLoadProduct(barcode);
                        }
                    }
                    else
                    {
                        ticketscanned = false;
                    }
                }
                else
                {
                    // Nothing was scanned, so the gate is reopened at once.
                    ticketscanned = false;

                }

                // The keyboard is hidden and the box cleared for the next scan; the scan handlers
                // have already received the barcode as a parameter.
                InputMethodManager input = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
                input.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);
                txtscaninput.Text = "";

            }
            // Handled stays false so the EditText also gets its normal key handling.
            e.Handled = false;
        }
        protected override void OnDestroy()
        {
            // The retry timer started in OnCreate ends with the screen.
            failedLogsTimer?.Dispose();
            base.OnDestroy();
        }
        /// <summary>
        /// Undoes what OnResume set up: the three handlers are removed, so events no longer reach a
        /// hidden screen, and the hub stops with a two-second timeout. All of this runs only when
        /// the network is up, and any exception is dropped.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            try
            {
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                if (MainActivity.NetworkAvailable(this))
                {

                    Instance.ContainerTaskEvent -= Instance_ContainerTaskEvent;
                    Instance.ContainerFaceLiftEvent -= Instance_ContainerFaceLiftEvent;
                    Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                    Instance.hubConnection.Stop(new TimeSpan(0, 0, 2));

                    // Passes the last shown container and face, the same pair sent on every
                    // container or face change.
                    WebService.addnns(ContainerIDBeforeChange,
            facenumberbeforechange);
                }

            }
            catch { }


        }
        /// <summary>
        /// On every change to Connected, including reconnects, the screen joins the hub group and
        /// then rebuilds the container totals and the last face on the UI thread.
        /// </summary>
        private async void HubConnection_StateChanged(Microsoft.AspNet.SignalR.Client.StateChange obj)
        {
            try
            {

                if (MainActivity.NetworkAvailable(this) && obj.NewState == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected)
                {
                    // SubscribeHub with groupName adds this client to the group whose container
                    // and face-lift messages raise the two Instance events.
                    await Instance.LMSHubProxy.Invoke("SubscribeHub", groupName);
                    // View updates must run on the UI thread, and the state-change event is not
                    // raised there.
                    RunOnUiThread(async () =>
                    {
                        await getupdateddata();
                        // In scan mode the face spinner lists the select entry and then faces 1 to
                        // 6, so the face number is also its spinner position.
                        if (facenumberbeforechange > 0)
                        {
                            createfacedata(facenumberbeforechange);
                            cmbFace.SetSelection(facenumberbeforechange);
                        }

                    });
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Raised by the hub with a JSON list of logs; only logs of the selected container with a
        /// positive LogID are applied. Each one replaces any LoadableLogs entry with the same
        /// LogID, updates the face it names, and is then counted into the labels on the UI thread.
        /// </summary>
        void Instance_ContainerTaskEvent(string data)
        {
            try
            {
                var loadedLogs = JsonConvert.DeserializeObject<List<LogsInOrderToLoad>>(data);

                if (loadedLogs != null && loadedLogs.Count > 0 && selectedContainer != null)
                {
                    // Logs for other containers in the same message are ignored here.
                    var updatedlogs = loadedLogs.Where(l => l.ContainerID == selectedContainer.ID && l.LogID > 0).ToList();

                    lock (LoadableLogs)
                    {
                        foreach (LogsInOrderToLoad item in updatedlogs)
                        {
                            // Remove then add keeps one entry per LogID, holding the newest server
                            // copy.
                            LoadableLogs.RemoveAll(l => l.LogID == item.LogID);
                            LoadableLogs.Add(item);

                            if (selectedContainer.ContainerfaceImages != null)
                            {
                                // The face is found by the log's Facenumber; a log naming a face
                                // the container does not have changes no face data.
                                var newimg = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == item.Facenumber).FirstOrDefault();

                                if (newimg != null)
                                {
                                    if (newimg == null)
                                        newimg = new ContainerfaceImage();
                                    var b = newimg.loginFace;
                                    if (b == null)
                                        b = new List<LoginFace>();
                                    // A positive LogVolume is applied as a log added to the face,
                                    // and zero or less as the log leaving it, matched by LogID.
                                    if (item.LogVolume > 0)
                                    {
                                        var lg = new LoginFace()
                                        {
                                            LogId = item.LogID.GetValueOrDefault(),
                                            LogSpecId = item.LogSpecificationID.GetValueOrDefault(),
                                            Barcode = item.Barcode,
                                        };
                                        b.Add(lg);

                                        newimg.LoadedReallogcount++;
                                    }
                                    else
                                    {
                                        newimg.LoadedReallogcount--;
                                        b.RemoveAll(l => l.LogId == item.LogID);
                                    }

                                    // A positive Totalloadedlogcount marks every lower-numbered
                                    // face closed; a log reported on face 3 sets FaceClosed on
                                    // faces 1 and 2.
                                    if (item.Totalloadedlogcount > 0)
                                    {
                                        var containers = selectedContainer.ContainerfaceImages.Where(f => f.facenumber < item.Facenumber);
                                        foreach (ContainerfaceImage cnt in containers)
                                        {
                                            cnt.FaceClosed = true;
                                        }
                                    }
                                }
                            }

                        }
                    }


                    // The totals are updated from the numbers already shown, so a label that does
                    // not parse as a number leaves both totals as they are.
                    RunOnUiThread(() =>
                    {
                        int pieces;
                        float volume;
                        if (int.TryParse(lblPieces.Text, out pieces) && float.TryParse(lblVolume.Text, out volume))
                        {
                            try
                            {
                                int facekogs = 0;
                                float facevolume = 0;
                                foreach (var item in updatedlogs)
                                {
                                    // In scan mode each reported log adds one piece and its volume
                                    // rounded to two decimals; a log of 1.237 adds 1.24. The face
                                    // totals change only when the log's face is the one selected
                                    // in the face spinner.
                                    if (Loading)
                                    {
                                        // The logspec label shows the logspec of the last log in
                                        // this message.
                                        lblLogspec.Text = GetString(Resource.String.label_logspec) + ": " + item.LogSpecification;
                                        pieces++;
                                        volume += (float)Math.Round(item.LogVolume.GetValueOrDefault(), 2);

                                        if (int.TryParse(lblfacePieces.Text, out facekogs) && float.TryParse(lblfaceVolume.Text, out facevolume))
                                        {

                                            var facenum1 = cmbFace.SelectedItem as CustomList;
                                            if (facenum1 != null && facenum1.ID == item.Facenumber)
                                            {
                                                facekogs++;
                                                facevolume += (float)Math.Round(item.LogVolume.GetValueOrDefault(), 2);
                                            }
                                            // The same display rule as for the container totals
                                            // below: a count above zero is coloured and
                                            // underlined, since a tap then opens the log list, and
                                            // zero is black and struck through.
                                            if (facekogs > 0)
                                            {
                                                lblfacePieces.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                                                infofacePieces.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                                                infofacePieces.PaintFlags = PaintFlags.UnderlineText;
                                                lblfacePieces.PaintFlags = PaintFlags.UnderlineText;
                                            }
                                            else
                                            {
                                                lblfacePieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                                                infofacePieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                                                infofacePieces.PaintFlags = PaintFlags.StrikeThruText;
                                                lblfacePieces.PaintFlags = PaintFlags.StrikeThruText;
                                            }
                                            lblfacePieces.Text = facekogs.ToString();
                                            lblfaceVolume.Text = facevolume.ToString(CultureInfo.GetCultureInfo(5129));
                                        }
                                    }
                                    else
                                    {
                                        pieces--;
                                        volume += (float)Math.Round(item.totalloadedVolume.GetValueOrDefault(), 2);
                                    }

                                }
                                // Count above zero means the tap on pieces opens the log list, so
                                // it is coloured and underlined; otherwise it is black and struck
                                // through.
                                if (pieces > 0)
                                {
                                    lblPieces.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                                    infoPieces.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                                    infoPieces.PaintFlags = PaintFlags.UnderlineText;
                                    lblPieces.PaintFlags = PaintFlags.UnderlineText;
                                }
                                else
                                {
                                    lblPieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                                    infoPieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                                    infoPieces.PaintFlags = PaintFlags.StrikeThruText;
                                    lblPieces.PaintFlags = PaintFlags.StrikeThruText;
                                }

                                lblPieces.Text = pieces.ToString();
                                lblVolume.Text = volume.ToString(CultureInfo.GetCultureInfo(5129));



                            }
                            catch (Exception ex)
                            {

                            }
                        }

                    });

                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Raised by the hub with one face image record as JSON. It is applied only when it names
        /// the selected container and a face number no larger than that container's face count, and
        /// only the fields that carry a value are copied onto the local face.
        /// </summary>
        void Instance_ContainerFaceLiftEvent(string data)
        {
            try
            {
                var _updatedImage = JsonConvert.DeserializeObject<DocketContainerImage>(data);

                if (_updatedImage != null && selectedContainer != null && selectedContainer.ID == _updatedImage.ItemId && selectedContainer.ContainerfaceImages.Count >= _updatedImage.FaceLifttNumber)
                {
                    var newimg = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == _updatedImage.FaceLifttNumber && f.ContainerId == _updatedImage.ItemId).FirstOrDefault();
                    if (newimg != null)
                    {
                        // An empty or missing photo in the message keeps the photo already held
                        // for the face.
                        if (_updatedImage.Photo != null && _updatedImage.Photo.Length > 0)
                        {
                            newimg.Photo = _updatedImage.Photo;

                        }
                        // Only a positive count replaces the stored count, and IsLogcountFromImage
                        // is only ever set to true here, never cleared.
                        if (_updatedImage.LogCount > 0)
                        {
                            newimg.Logcount = _updatedImage.LogCount;
                        }
                        if (_updatedImage.IsLogcountFromImage)
                        {
                            newimg.IsLogcountFromImage = _updatedImage.IsLogcountFromImage;
                        }
                        // The face entry is removed and the same object added back, which moves it
                        // to the end of the face list.
                        selectedContainer.ContainerfaceImages.RemoveAll(f => f.facenumber == _updatedImage.FaceLifttNumber && f.ContainerId == _updatedImage.ItemId);
                        selectedContainer.ContainerfaceImages.Add(newimg);
                        // The image button and count box are redrawn with this face's values.
                        RunOnUiThread(() =>
                        {
                            createImagesForFace(newimg);
                        });
                    }

                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Shows a face's photo and log count. A photo of one byte or less gets the no-image
        /// picture, and the count box can be edited only while the stored count is below 1;
        /// createfacedata sets Enabled again after this.
        /// </summary>
        void createImagesForFace(ContainerfaceImage faceinfo)
        {
            try
            {
                if (selectedContainer != null && selectedContainer.ID > 0 && selectedContainer.ContainerfaceImages != null)
                {
                    if (faceinfo.Photo != null && faceinfo.Photo.Length > 1)
                    {
                        var imgBitmap = BitmapFactory.DecodeByteArray(faceinfo.Photo, 0, faceinfo.Photo.Length);
                        btnimage.SetImageBitmap(imgBitmap);
                    }
                    else
                    {
                        btnimage.SetImageResource(Resource.Drawable.noimage);
                    }

                    txtLogcount.Text = faceinfo.Logcount.ToString();
                    // A face with a stored count of 3 shows 3 with the box disabled; a count of 0
                    // leaves the box open for input.
                    txtLogcount.Enabled = faceinfo.Logcount < 1;
                }
            }
            catch (Exception ex)
            {
                var m = ex.Message;
            }

        }
        /// <summary>
        /// The face log list opens only when the shown face count parses and is above zero,
        /// matching the struck-through look of a zero count.
        /// </summary>
        private void LblfacePieces_Click(object sender, EventArgs e)
        {
            int pieces;
            if (int.TryParse(lblfacePieces.Text, out pieces) && pieces > 0)
            {
                showlogs(true);
            }
        }
        /// <summary>
        /// Same rule as the face count: only a count above zero opens the container's log list.
        /// </summary>
        private void LblPieces_Click(object sender, EventArgs e)
        {

            int pieces;
            if (int.TryParse(lblPieces.Text, out pieces) && pieces > 0)
            {
                showlogs(false);
            }
        }
        /// <summary>
        /// Collects barcodes for the log list screen. With forface and a selected face it takes
        /// that face's logs; in every other case it takes the logs of all faces, highest face
        /// number first. The list goes to Container_LogsActivity as JSON in its "data" extra, with
        /// the forface flag.
        /// </summary>
        void showlogs(bool forface)
        {
            if (selectedContainer != null && selectedContainer.ID > 0)
            {
                List<string> al = new List<string>();
                CustomList face = null;
                if (forface)
                {
                    face = cmbFace.SelectedItem as CustomList;
                }
                // When the face spinner is on its select entry (ID 0), the else branch lists the
                // whole container even for a face tap.
                if (face != null && face.ID > 0)
                {
                    var containerface = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == face.ID).FirstOrDefault();
                    if (containerface != null && containerface.loginFace != null && containerface.loginFace.Count > 0)
                    {
                        // A selected face with no logs sends an empty barcode list.
                        al = containerface.loginFace.Select(l => l.Barcode).ToList();
                    }

                }
                else
                {
                    // With faces 1 and 3 holding logs, face 3's barcodes come first, then face
                    // 1's, each in the order they are stored.
                    foreach (ContainerfaceImage cf in selectedContainer.ContainerfaceImages.Where(cf => cf.loginFace != null && cf.loginFace.Count > 0).OrderByDescending(cf => cf.facenumber))
                    {
                        al.AddRange(cf.loginFace.Select(l => l.Barcode));
                    }
                }
                JObject jobjlogs = JObject.FromObject(new { forface = forface, barcodes = al });
                Intent activity = new Intent(this, typeof(Container_LogsActivity));
                activity.PutExtra("data", jobjlogs.ToString());
                StartActivity(activity);
                this.OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
            }

        }
        /// <summary>
        /// Each face change first passes the previous container and face to addnns. A real face on
        /// a real container goes to createfacedata; anything else resets the face panel to zero
        /// with the placeholder image.
        /// </summary>
        void CmbFace_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MainActivity.NetworkAvailable(this))
            {
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);

                // The values passed are still those of the previous face, since createfacedata
                // updates facenumberbeforechange only after this call.
                WebService.addnns(ContainerIDBeforeChange,
                facenumberbeforechange);

                var face = cmbFace.SelectedItem as CustomList;
                if (face != null && face.ID > 0)
                {
                    if (selectedContainer != null && selectedContainer.ID > 0)
                    {
                        createfacedata(face.ID);
                        return;
                    }

                }

                txtLogcount.Text = "0";
                lblLogspec.Text = GetString(Resource.String.label_logspec);

                // Three decimals, matching the rounding createfacedata uses for the face volume.
                lblfaceVolume.Text = "0.000";
                lblfacePieces.Text = "0";
                txtLogcount.Enabled = true;
                lblfacePieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                infofacePieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                infofacePieces.PaintFlags = PaintFlags.StrikeThruText;
                lblfacePieces.PaintFlags = PaintFlags.StrikeThruText;
                btnimage.SetImageResource(Resource.Drawable.noimage);

            }
            else
            {
                string msg = GetString(Resource.String.msg_NetworkNotAvailable);
                CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }
        }

        /// <summary>
        /// Records the face as the current one and fills the face panel from its local data; a face
        /// number with no entry in ContainerfaceImages leaves the panel as it was. Missing lists
        /// are created empty, so later code can read their counts without a null check.
        /// </summary>
        void createfacedata(int faceid)
        {
            facenumberbeforechange = faceid;
            if (selectedContainer.ContainerfaceImages == null)
            {
                selectedContainer.ContainerfaceImages = new List<ContainerfaceImage>();
            }
            ContainerfaceImage faceinfo = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == faceid).FirstOrDefault();
            if (faceinfo != null)
            {
                if (faceinfo.loginFace == null)
                {
                    faceinfo.loginFace = new List<LoginFace>();
                }
                // createImagesForFace sets the photo and a first count; the lines below then
                // replace the count text and the box's Enabled state.
                createImagesForFace(faceinfo);

                // A stored Logcount of 0 falls back to the number of logs scanned onto the face:
                // stored 0 with 4 logs shows 4, while stored 7 with 4 logs shows 7.
                int fcntcount = faceinfo.Logcount == 0 ? faceinfo.loginFace.Count : faceinfo.Logcount;
                txtLogcount.Text = fcntcount.ToString();
                // The count box stays editable unless the count came from the image; a count of 0
                // is always editable.
                txtLogcount.Enabled = !faceinfo.IsLogcountFromImage || fcntcount == 0;
                lblfacePieces.Text = faceinfo.loginFace.Count.ToString();
                // The face volume is the sum of its logs' volumes rounded to three decimals, so
                // 1.2, 0.35 and 2.0011 show as 3.551.
                lblfaceVolume.Text = Math.Round(faceinfo.loginFace.Select(l => l.Logvolume).Sum(), 3).ToString(CultureInfo.GetCultureInfo(5129));
                if (faceinfo.loginFace.Count > 0)
                {
                    // The logspec shown is taken from the first log stored on the face.
                    lblLogspec.Text = GetString(Resource.String.label_logspec) + " " + faceinfo.loginFace[0].logspec;
                    lblfacePieces.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                    infofacePieces.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                    infofacePieces.PaintFlags = PaintFlags.UnderlineText;
                    lblfacePieces.PaintFlags = PaintFlags.UnderlineText;
                }
                else
                {

                    lblfacePieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                    infofacePieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                    infofacePieces.PaintFlags = PaintFlags.StrikeThruText;
                    lblfacePieces.PaintFlags = PaintFlags.StrikeThruText;
                }
            }
        }
        /// <summary>
        /// Each container change first passes the previous container and face to addnns. A valid
        /// entry is matched back to its container by ID, its data reloaded while the body is
        /// hidden, and the face spinner reset to its select entry.
        /// </summary>
        async void CmbContainer_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MainActivity.NetworkAvailable(this))
            {
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                WebService.addnns(ContainerIDBeforeChange,
                    facenumberbeforechange);
                var cntnr = cmbContainer.SelectedItem as CustomList;





                if (cntnr != null && cntnr.ID > 0)
                {
                    // FirstOrDefault gives null when no container has that ID; getupdateddata then
                    // does nothing, since it checks for null.
                    selectedContainer = containers.Where(c => c.ID.GetValueOrDefault() == cntnr.ID).FirstOrDefault();

                    layoutbody.Visibility = ViewStates.Gone;
                    pgbar.Visibility = ViewStates.Visible;
                    await getupdateddata();
                    pgbar.Visibility = ViewStates.Gone;
                    // Position 0 is the select entry, so no face is active until the user picks
                    // one.
                    cmbFace.SetSelection(0);
                    layoutbody.Visibility = ViewStates.Visible;
                    // The face panel belongs to scan mode only; adjustment works on the whole
                    // container.
                    layoutfacebody.Visibility = Loading ? ViewStates.Visible : ViewStates.Gone;
                }
                else
                {
                    // An empty container stands for no selection, so later checks on ID treat it
                    // as none.
                    selectedContainer = new ContainerByOrder();
                    layoutbody.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                string errMsg = GetString(Resource.String.msg_NetworkNotAvailable);
                CustomToast.ShowHideMsg(this, lblMsg, errMsg, Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }
        }

        /// <summary>
        /// Reloads the selected container from the server: header labels and totals, the merge of
        /// its loaded logs into LoadableLogs, its face images, and the face spinner for the current
        /// mode. It does nothing when there is no container or its ID is not positive.
        /// </summary>
        async Task getupdateddata()
        {
            if (selectedContainer != null && selectedContainer.ID.GetValueOrDefault() > 0)
            {
                // Recorded here so the next container or face change, or OnStop, passes this
                // container to addnns.
                ContainerIDBeforeChange = selectedContainer.ID.GetValueOrDefault();
                lblMixed.Text = selectedContainer.MixedLoads ? GetString(Resource.String.label_mixed) : GetString(Resource.String.label_single);
                var loadedlogs1 = await WebService.GetLoadedLogsByContainer(selectedContainer.ID.GetValueOrDefault());
                var loadedlogs = loadedlogs1;
                // Null volumes are skipped by the sum and an all-null list gives 0; the total is
                // then rounded to three decimals, so volumes 1.2, 0.35 and 2.0011 show as 3.551.
                var vol = loadedlogs.Select(l => l.LogVolume).Sum().GetValueOrDefault();
                double y = Math.Round((double)vol, 3);
                lblVolume.Text = y.ToString(CultureInfo.GetCultureInfo(5129));
                // Pieces is the number of logs the server reports as loaded in this container.
                var pcs = loadedlogs.Count;
                lblPieces.Text = pcs.ToString();
                if (pcs > 0)
                {
                    lblPieces.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                    infoPieces.SetTextColor(Android.Graphics.Color.Rgb(13, 71, 161));
                    infoPieces.PaintFlags = PaintFlags.UnderlineText;
                    lblPieces.PaintFlags = PaintFlags.UnderlineText;
                }
                else
                {
                    lblPieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                    infoPieces.SetTextColor(Android.Graphics.Color.Rgb(0, 0, 0));
                    infoPieces.PaintFlags = PaintFlags.StrikeThruText;
                    lblPieces.PaintFlags = PaintFlags.StrikeThruText;
                }

                if (LoadableLogs == null)
                {
                    LoadableLogs = new List<LogsInOrderToLoad>();
                }
                // Logs already held with the same LogID are dropped first, so each LogID appears
                // once, holding the server's copy.
                LoadableLogs.RemoveAll(l => loadedlogs.Any(lg => lg.LogID == l.LogID));
                LoadableLogs.AddRange(loadedlogs);

                // The face list is replaced by the server's thumbnails, so local face data from
                // before is discarded here.
                selectedContainer.ContainerfaceImages = await WebService.GetContainerFaceImagesThumbNails(selectedContainer.ID.GetValueOrDefault());
                if (selectedContainer.ContainerfaceImages == null)
                {
                    selectedContainer.ContainerfaceImages = new List<ContainerfaceImage>();
                }
                if (Loading)
                {

                    // Scan mode always works with six faces: any face number from 1 to 6 the
                    // server did not return gets an empty entry with no photo and an empty log
                    // list.
                    for (var i = 1; i <= 6; i++)
                    {
                        if (selectedContainer.ContainerfaceImages.Where(c => c.facenumber == i).FirstOrDefault() == null)
                        {
                            var cf = new ContainerfaceImage()
                            {
                                ContainerId = selectedContainer.ID.GetValueOrDefault(),
                                facenumber = i,
                                Photo = null,
                                loginFace = new List<LoginFace>()
                            };
                            selectedContainer.ContainerfaceImages.Add(cf);
                        }
                    }

                    List<CustomList> lst1 = new List<CustomList>();
                    // The select entry has ID 0, which the face handlers treat as no face.
                    lst1.Add(new CustomList() { ID = 0, Displaydata = new string[] { "-" + GetString(Resource.String.label_select).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode });
                    lst1.Add(new CustomList() { ID = 1, Displaydata = new string[] { "1" }, ItemType = CustomList.ListType.ScanMode });
                    lst1.Add(new CustomList() { ID = 2, Displaydata = new string[] { "2" }, ItemType = CustomList.ListType.ScanMode });
                    lst1.Add(new CustomList() { ID = 3, Displaydata = new string[] { "3" }, ItemType = CustomList.ListType.ScanMode });
                    lst1.Add(new CustomList() { ID = 4, Displaydata = new string[] { "4" }, ItemType = CustomList.ListType.ScanMode });
                    lst1.Add(new CustomList() { ID = 5, Displaydata = new string[] { "5" }, ItemType = CustomList.ListType.ScanMode });
                    lst1.Add(new CustomList() { ID = 6, Displaydata = new string[] { "6" }, ItemType = CustomList.ListType.ScanMode });
                    LstAdapter f6Adapter = new LstAdapter(this, lst1);
                    cmbFace.Adapter = f6Adapter;
                }
                else
                {
                    List<CustomList> lst1 = new List<CustomList>();
                    lst1.Add(new CustomList() { ID = 0, Displaydata = new string[] { "-" + GetString(Resource.String.label_select).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode });
                    // Adjustment mode lists one entry per face record, counted down from the
                    // number of records: 3 records give the select entry, then 3, 2 and 1.
                    for (int i = selectedContainer.ContainerfaceImages.Count; i > 0; i--)
                    {
                        lst1.Add(new CustomList() { ID = i, Displaydata = new string[] { i.ToString() }, ItemType = CustomList.ListType.ScanMode });
                    }
                    LstAdapter fadapter = new LstAdapter(this, lst1);
                    cmbFace.Adapter = fadapter;
                }
            }


        }

        /// <summary>
        /// Position 0 is scan mode. The container spinner is moved to its first entry, and the
        /// title switches between the loading and unloading strings.
        /// </summary>
        void CmbMode_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Loading = e.Position == 0;
            cmbContainer.SetSelection(0);
            if (ch != null)
            {
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                // The title view lives in the shared header layout and is looked up by ID each
                // time.
                FindViewById<TextView>(Resource.Id.txtTitle).Text = Loading ? GetString(Resource.String.loadoutContainerTitle) : GetString(Resource.String.unLoadingContainerstr);
            }

        }


        /// <summary>
        /// Export makes this method callable by name from the layout's onClick attribute; the View
        /// parameter is required for that.
        /// </summary>
        [Export("btnimageClicked")]
        public void btnimageClicked(View v)
        {
            var face = cmbFace.SelectedItem as CustomList;

            // Needs a real face and a real container; with either on ID 0 the tap does nothing and
            // shows nothing.
            if (face != null && face.ID > 0)
            {
                var cntctr = cmbContainer.SelectedItem as CustomList;
                if (cntctr != null && cntctr.ID > 0)
                {
                    CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                    if (MainActivity.NetworkAvailable(this))
                    {
                        // Without camera permission the user gets a message naming both the denied
                        // and the permanently denied case.
                        if (MainActivity.PermissionAllowed(this))
                        {
                            pgbar.Visibility = ViewStates.Visible;
                            Android.Net.Uri outputFileUri;
                            var photoDirectory = new Java.IO.File(temppath);
                            // CreateTempFile adds a unique part between "tmp" and ".jpg", so each
                            // shot gets its own file in the Pictures directory.
                            Java.IO.File photoFile = Java.IO.File.CreateTempFile("tmp", ".jpg", photoDirectory);
                            mCurrentPhotoPath = "file:" + photoFile.AbsolutePath;
                            var auth = ApplicationContext.PackageName;
                            // The authority is the package name plus ".provider", which must match
                            // the FileProvider declared for the app; the camera app writes the
                            // full-size photo to this URI.
                            outputFileUri = FileProvider.GetUriForFile(this, auth + ".provider", photoFile);

                            Intent cameraIntent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                            cameraIntent.PutExtra(Android.Provider.MediaStore.ExtraOutput, outputFileUri);
                            // Request code 0; OnActivityResult reads the photo from
                            // mCurrentPhotoPath and hides the progress bar shown above.
                            StartActivityForResult(cameraIntent, 0);
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            CustomToast.ShowHideMsg(this, lblMsg, GetString(Resource.String.permissionCameradined) + " or " + GetString(Resource.String.permissionCameradinedPermenatly), Sound.Type.Error);

                        }
                    }
                    else
                    {
                        string errMsg = GetString(Resource.String.msg_NetworkNotAvailable);
                        CustomToast.ShowHideMsg(this, lblMsg, errMsg, Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);

                    }
                }
            }

        }
        /// <summary>
        /// Handles the camera's return: the photo is shrunk into JPEG bytes, the temporary file
        /// deleted, and the bytes stored on the selected face and uploaded. Any result other than
        /// Ok only hides the progress bar.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {

            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                byte[] res = null;
                // mCurrentPhotoPath is a "file:" URI, so its Path part is the plain file path
                // BitmapFactory needs.
                using (Java.Net.URI u = Java.Net.URI.Create(mCurrentPhotoPath))
                {
                    using (var originalBitmap = BitmapFactory.DecodeFile(u.Path))
                    {
                        // A file that does not decode into a bitmap ends the method here, before
                        // any upload.
                        if (originalBitmap == null)
                            return;



                        using (var ms = new MemoryStream())
                        {
                            // JPEG quality 40 trades image quality for a smaller upload; the bytes
                            // are kept in res.
                            originalBitmap.Compress(Bitmap.CompressFormat.Jpeg, 40, ms);
                            res = ms.ToArray();
                        }

                    }
                    // The temporary file is deleted once its bytes are read, so shots do not build
                    // up in the Pictures directory.
                    using (Java.IO.File fdelete = new Java.IO.File(u))
                    {
                        fdelete.Delete();
                    }
                }




                var face = cmbFace.SelectedItem as CustomList;
                if (face != null && face.ID > 0 && selectedContainer != null && selectedContainer.ID.GetValueOrDefault() > 0)
                {
                    var containerface = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == face.ID).FirstOrDefault();
                    if (containerface != null)
                    {
                        // The photo is stored on the face before the upload, so it stays on the
                        // face whether or not the upload succeeds.
                        containerface.Photo = res;
                        pgbar.Visibility = ViewStates.Visible;
                        var respo = await WebService.UploadContainerFaceImage(selectedContainer.ID.Value, selectedContainer.ContainerNumber, face.ID, res);
                        // ReturnCode 0 is success: the face takes the new image ID, and the
                        // container status is replaced only when the reply carries one.
                        if (respo != null && respo.ReturnCode == 0)
                        {
                            containerface.ID = respo.NewLogImageId.GetValueOrDefault();

                            selectedContainer.StatusID = respo.ContainerStatusID.HasValue ? respo.ContainerStatusID.GetValueOrDefault() : selectedContainer.StatusID;
                            CustomToast.ShowHideMsg(this, lblMsg, GetString(Resource.String.label_success) + " " + GetString(Resource.String.label_update), Sound.Type.Success);
                        }
                        else
                        {
                            CustomToast.ShowHideMsg(this, lblMsg, GetString(Resource.String.msg_errorSavingFaceReading), Sound.Type.Error);
                        }
                    }

                }
                pgbar.Visibility = ViewStates.Gone;
            }
            else
            {

                pgbar.Visibility = ViewStates.Gone;

            }
        }

        /// <summary>
        /// Handles a scan in scan mode. The barcode is first looked up in LoadableLogs; when
        /// absent, the order is searched on the server. A log found either way is given the
        /// selected face number and passed to processLog.
        /// </summary>
        private async void LoadProduct(string _barcode)
        {
            try
            {
                CustomToast.ShowHideMsg(this, lblMsg, "", Sound.Type.Error, false);
                var msg = "";
                var face = cmbFace.SelectedItem as CustomList;
                // A face must be chosen and a container loaded; otherwise the scan is refused with
                // the select-container message.
                if (face != null && face.ID > 0 && selectedContainer != null && selectedContainer.ID.GetValueOrDefault() > 0)
                {
                    var local = false;
                    // The lookup holds the lock on LoadableLogs, the same lock the hub handler
                    // takes while it replaces entries.
                    lock (LoadableLogs)
                    {
                        var LogFound = LoadableLogs.Where(l => l.Barcode == _barcode).FirstOrDefault();
                        if (LogFound != null)
                        {
                            LogFound.Facenumber = face.ID;
                            processLog(LogFound);
                        }
                        else
                        {
                            local = true;
                        }
                    }
                    if (local)
                    {
                        // A barcode not held locally needs the network; without it the scan fails
                        // with the network message.
                        if (MainActivity.NetworkAvailable(this))
                        {
                            pgbar.Visibility = ViewStates.Visible;
                            msg = GetString(Resource.String.msg_searchingLog);
                            CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Warning);
                            var logs = await WebService.GetLogsInOrderToLoad(OrderId, _barcode);
                            // A reply with no log of exactly this barcode is not in the queue
                            // either.
                            var LogFound = logs?.Where(l => l.Barcode == _barcode).FirstOrDefault();
                            if (LogFound == null)
                            {
                                // The message starts with the scanned barcode so the user sees
                                // which scan failed.
                                msg = _barcode + " " + GetString(Resource.String.msg_logNotinQueueToLoad);
                                CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                                sound.PlayCustomSound(Sound.Type.Error);
                                pgbar.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                lock (LoadableLogs)
                                {
                                    {
                                        LogFound.Facenumber = face.ID;
                                        processLog(LogFound);
                                        // The other logs in the reply are merged into
                                        // LoadableLogs, skipping LogIDs already held: a reply of
                                        // A, B and C with B already held adds A and C, and A is
                                        // the log just processed.
                                        foreach (var item in LoadableLogs)
                                        {
                                            logs.RemoveAll(l => l.LogID == item.LogID);
                                        }
                                        LoadableLogs.AddRange(logs);
                                        // LogCount is raised here only on the server-search path,
                                        // not when the log was found locally.
                                        selectedContainer.LogCount = selectedContainer.LogCount + 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            msg = GetString(Resource.String.msg_NetworkNotAvailable);
                            CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);
                        }
                    }

                }
                else
                {
                    msg = GetString(Resource.String.msg_selectcontainerfinit);
                    CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                    sound.PlayCustomSound(Sound.Type.Error);

                }

            }
            catch (Exception ex)
            {

            }

            // Any exception above is dropped, and the scan gate reopens for the next barcode.
            ticketscanned = false;
        }

        /// <summary>
        /// Checks a scanned log and dispatches it to the selected container. A log with status 3 is
        /// reported as a duplicate, one without a passed phyto check is refused, and one whose
        /// logspec breaks the face or container mix rules is refused; only the rest are sent to the
        /// server. It changes no counters or face lists itself; in this file those change when the
        /// hub reports the load to Instance_ContainerTaskEvent.
        /// </summary>
        async void processLog(LogsInOrderToLoad LogFound)
        {
            try
            {

                if (selectedContainer == null || selectedContainer.ID < 1)
                {
                    string msg = GetString(Resource.String.msg_selectcontainerfinit);
                    CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                    sound.PlayCustomSound(Sound.Type.Error);
                }
                // Status 3 is reported as already loaded: a warning when it is in this container,
                // an error when it is in another one.
                if (LogFound.StatusID == 3)
                {
                    if (LogFound.ContainerID == selectedContainer.ID)
                    {
                        var msg = GetString(Resource.String.label_log) + ": " + LogFound.Barcode + "\r\n" + GetString(Resource.String.dupicatelog_loadedthiscontainer);
                        CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Warning);
                        sound.PlayCustomSound(Sound.Type.Warning);
                    }
                    else
                    {
                        var msg = GetString(Resource.String.label_log) + ": " + LogFound.Barcode + "\r\n" + GetString(Resource.String.dupicatelog_loadedinanothercontainer);
                        CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);

                    }
                }
                else
                {
                    bool continueProcess = false;
                    // A null PhytoPassed is refused the same as false.
                    if (LogFound.PhytoPassed == null || LogFound.PhytoPassed == false)
                    {
                        var msg = GetString(Resource.String.label_log) + ": " + LogFound.Barcode + "\r\n" + GetString(Resource.String.firstsawclass);
                        CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);
                    }
                    else
                    {
                        continueProcess = true;
                    }
                    {
                        if (continueProcess)
                        {
                            if (selectedContainer.ContainerfaceImages != null)
                            {
                                // The mix rules apply to the face the log was given in
                                // LoadProduct.
                                var containerFace = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == LogFound.Facenumber).FirstOrDefault();
                                if (containerFace != null)
                                {

                                    var faceLogSpecs = containerFace.loginFace;
                                    if (faceLogSpecs != null && faceLogSpecs.Count > 0)
                                    {
                                        // When the face already holds logs, the new log must share
                                        // a logspec with one of them or be linked to one in either
                                        // direction. With a face holding spec 10 and a linked pair
                                        // (12, 10), spec 12 is accepted and spec 15 with no link
                                        // is refused.
                                        var faceLogSpec = faceLogSpecs.DistinctBy(ls => ls.LogSpecId);

                                        if (!faceLogSpec.Any(fls => fls.LogSpecId == LogFound.LogSpecificationID)
                                            && (!linkedLogspecs.Any(ls => ls.LogspecId1 == LogFound.LogSpecificationID
                                                && faceLogSpec.Any(fls => fls.LogSpecId == ls.LogspecId2))
                                            && !linkedLogspecs.Any(ls => (ls.LogspecId2 == LogFound.LogSpecificationID
                                            && faceLogSpec.Any(fls => fls.LogSpecId == ls.LogspecId1)))))
                                        {
                                            var msg = GetString(Resource.String.label_log) + ": " + LogFound.Barcode + " " + GetString(Resource.String.label_containerNotMixedLogs);
                                            CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                                            sound.PlayCustomSound(Sound.Type.Error);
                                            continueProcess = false;
                                        }
                                    }

                                    else
                                    {
                                        // An empty face is checked against the other faces of the
                                        // container instead, and only when the container does not
                                        // allow mixed loads. Its log list is replaced with a new
                                        // empty one here.
                                        containerFace.loginFace = new List<LoginFace>();
                                        var otherFaces = selectedContainer.ContainerfaceImages.Where(f => f.facenumber != LogFound.Facenumber && f.loginFace != null && f.loginFace.Count > 0);
                                        if (otherFaces != null && otherFaces.Count() > 0)
                                        {
                                            var otherFaceLogSpecs = otherFaces.SelectMany(f => f.loginFace).DistinctBy(ls => ls.LogSpecId);

                                            // The same rule as for a filled face, applied to the
                                            // logspecs of every other face: a single-spec
                                            // container holding spec 10 elsewhere refuses spec 15
                                            // on an empty face unless a link pairs 15 with 10.
                                            if (!otherFaceLogSpecs.Any(fls => fls.LogSpecId == LogFound.LogSpecificationID) && !selectedContainer.MixedLoads
                                                && (!linkedLogspecs.Any(ls => ls.LogspecId1 == LogFound.LogSpecificationID && otherFaceLogSpecs.Any(fls => fls.LogSpecId == ls.LogspecId2))
                                                && !linkedLogspecs.Any(ls => (ls.LogspecId2 == LogFound.LogSpecificationID && otherFaceLogSpecs.Any(fls => fls.LogSpecId == ls.LogspecId1)))))
                                            {
                                                var msg = GetString(Resource.String.label_log) + ": " + LogFound.Barcode + " " + GetString(Resource.String.label_containerMixedLogs);
                                                CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                                                sound.PlayCustomSound(Sound.Type.Error);
                                                continueProcess = false;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                selectedContainer.ContainerfaceImages = new List<ContainerfaceImage>();
                            }
                        }
                        if (continueProcess)
                        {



                            if (MainActivity.NetworkAvailable(this))
                            {

                                // The success message and sound come before the server call, so
                                // the user hears success even if the dispatch later fails and the
                                // log goes to FailedLogs.
                                var msg = GetString(Resource.String.label_added) + ": " + LogFound.Barcode;
                                CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Success);
                                sound.PlayCustomSound(Sound.Type.Success);

                                // The log is marked as loaded here before the server call returns.
                                // The reply below then overwrites StatusID with whatever the
                                // server reports, or with no reply sets it back to 2.
                                LogFound.ContainerID = selectedContainer.ID.GetValueOrDefault();
                                LogFound.StatusID = 3;
                                List<LogsInOrderToLoad> logstoloadinContainer = new List<LogsInOrderToLoad>();
                                logstoloadinContainer.Add(LogFound);
                                // The log is sent as a one-item list to the same call that
                                // MoveFailedLogs later uses for retries.
                                var returnObj = await WebService.DispatchLogstoContainerWorkerNew(logstoloadinContainer);
                                if (returnObj != null && returnObj.Count > 0)
                                {
                                    // The try count is raised on every reply, so a failed reply
                                    // enters FailedLogs with one try already counted.
                                    LogFound.SaveTryCount = (LogFound.SaveTryCount.GetValueOrDefault() + 1);
                                    LogFound.ReturnCode = returnObj[0].ReturnCode;
                                    LogFound.StatusID = returnObj[0].StatusID;
                                    lock (FailedLogs)
                                    {
                                        // A failing ReturnCode goes to the retry queue unless the
                                        // server reports status 3 for the log.
                                        if (returnObj[0].ReturnCode != 0 && returnObj[0].StatusID != 3)
                                        {
                                            FailedLogs.Add(LogFound);
                                        }
                                    }
                                }
                                else
                                {
                                    // No answer (the call failed): the log is loadable again and
                                    // waits in FailedLogs for the retry timer.
                                    LogFound.StatusID = 2;
                                    LogFound.ReturnCode = -1;
                                    lock (FailedLogs)
                                    {
                                        FailedLogs.Add(LogFound);
                                    }
                                }
                            }
                            else
                            {
                                string errMsg = GetString(Resource.String.msg_NetworkNotAvailable);
                                CustomToast.ShowHideMsg(this, lblMsg, errMsg, Sound.Type.Error);
                                sound.PlayCustomSound(Sound.Type.Error);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {


            }

            // Runs whether or not a check failed or an exception was dropped, so the scan gate
            // reopens and the progress bar hides.
            ticketscanned = false;
            pgbar.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Handles a scan in adjustment mode: asks the server to take the barcode out of the
        /// selected container and shows the result code. It needs a loaded container whose LogCount
        /// is above zero and at least one face holding logs.
        /// </summary>
        private async void UnLoadProduct(string _barcode)
        {
            try
            {
                var msg = "";

                if (selectedContainer != null && selectedContainer.ID.GetValueOrDefault() > 0)
                {


                    if (selectedContainer.LogCount > 0)
                    {

                        // The face holding the scanned log comes first; else the first face with logs.
                        var faces = selectedContainer.ContainerfaceImages.Select(f => f.loginFace).Where(l => l != null && l.Count > 0).OrderBy(l => l.All(lf => lf.Barcode != _barcode)).FirstOrDefault();
                        // No face holds any logs, so the scan is refused with the no-log message
                        // and no server call is made.
                        if (faces != null && faces.Count > 0)
                        {
                            if (MainActivity.NetworkAvailable(this))
                            {
                                // The face ID is taken from the first log of the chosen face list,
                                // which is the face holding the scanned barcode when one does.
                                int retval = await WebService.UnDispatchLogFromContainerMobile(selectedContainer.ID.GetValueOrDefault(), _barcode, faces[0].FaceId);
                                // Return 0 removes the log and lowers LogCount by one; 102107
                                // shows the already-loaded message; any other code is appended to
                                // the error message.
                                if (retval == 0)
                                {
                                    msg = _barcode + " " + GetString(Resource.String.msg_remvedContainer);
                                    CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Success);
                                    selectedContainer.LogCount = selectedContainer.LogCount - 1;
                                    sound.PlayCustomSound(Sound.Type.Success);
                                }
                                else if (retval == 102107)
                                {
                                    msg = _barcode + " " + GetString(Resource.String.label_logAlreadyLoaded);
                                    CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                                    sound.PlayCustomSound(Sound.Type.Error);
                                }
                                else
                                {
                                    msg = GetString(Resource.String.msg_errorsavinglog) + " " + retval;
                                    CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                                    sound.PlayCustomSound(Sound.Type.Error);
                                }
                            }
                            else
                            {
                                string errMsg = GetString(Resource.String.msg_NetworkNotAvailable);
                                CustomToast.ShowHideMsg(this, lblMsg, errMsg, Sound.Type.Error);
                                sound.PlayCustomSound(Sound.Type.Error);
                            }


                        }
                        else
                        {
                            msg = GetString(Resource.String.msg_noLogtoSave);
                            CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);

                        }
                    }
                    else
                    {
                        msg = GetString(Resource.String.msg_logsCountzero);
                        CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);

                    }
                }
                else
                {
                    msg = GetString(Resource.String.msg_selectcontainerfinit);
                    CustomToast.ShowHideMsg(this, lblMsg, msg, Sound.Type.Error);
                    sound.PlayCustomSound(Sound.Type.Error);

                }

            }
            catch (Exception ex)
            {

            }

            ticketscanned = false;

        }
        /// <summary>
        /// Runs on the timer thread every 30 seconds. It resends the queued logs whose ReturnCode
        /// is non-zero and whose status is 2, in one batch, and only in scan mode with a network;
        /// results are matched back to queued entries by LogID.
        /// </summary>
        async void MoveFailedLogs(object state)
        {
            try
            {
                // The batch is a copy, so the queue can change while the server call is awaited.
                var inputlist = FailedLogs.Where(l => l.ReturnCode != 0 && l.StatusID == 2).ToList();
                if (inputlist.Count > 0 && Loading && MainActivity.NetworkAvailable(this))
                {
                    var retObj = await WebService.DispatchLogstoContainerWorkerNew(inputlist);
                    lock (FailedLogs)
                    {
                        // Retry counting for an entry queued with no reply, whose try count starts
                        // as null: failed retries raise it to 1, 2 and then 3, and the fourth
                        // failed retry removes it. An entry queued after a failed reply starts at
                        // 1 and is removed on its third failed retry.
                        foreach (var item in retObj)
                        {
                            var finditem = FailedLogs.Where(l => l.LogID == item.LogID).FirstOrDefault();
                            if (finditem != null)
                            {
                                finditem.StatusID = item.StatusID;
                                finditem.ReturnCode = item.ReturnCode;
                                // An entry is dropped on success, after more than two tries, or
                                // when the server reports status 3 (loaded). Otherwise it stays
                                // queued for the next 30-second tick with its try count raised by
                                // one.
                                if (item.ReturnCode == 0 || (finditem.SaveTryCount > 2 || finditem.StatusID == 3))
                                {
                                    FailedLogs.Remove(finditem);
                                }
                                else
                                {
                                    finditem.SaveTryCount = finditem.SaveTryCount.GetValueOrDefault() + 1;
                                }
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
        /// Back first closes an open navigation drawer; only with the drawer closed does it leave
        /// the screen.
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
