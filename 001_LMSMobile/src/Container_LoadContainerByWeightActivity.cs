/*
 * Lets a user load logs into a container of an order by entering a log count per container face,
 * choosing a log specification and attaching a photo of each face. OnCreate reads the task from
 * the intent and fills the container and log-spec spinners. Choosing a container runs
 * getupdateddata, which reloads totals and face thumbnails and rebuilds the face and log-spec
 * spinners; choosing a face runs createfacedata to fill that face's count, weight and image. The
 * process button sends the count to the server, and the image button starts the camera, whose
 * result is compressed and uploaded in OnActivityResult. A SignalR hub, connected in OnResume and
 * stopped in OnStop, pushes face and total updates that are merged into selectedContainer, the
 * state all these handlers share along with facenumberbeforechange.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Core.Content;
using Java.IO;
using Java.Net;
using LMSMobile.Classes;
using LMSShared.Model;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LMSMobile
{
    /// <summary>
    /// Portrait is fixed, so turning the device does not recreate the activity and reset the
    /// spinners.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Container_LoadContainerByWeightActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        ProgressBar pgbar;
        Spinner cmbContainer, cmbFace, cmbLogspec;
        LinearLayout layoutbody, layoutfacebody;
        TextView lblPieces, lblWeight, infoPieces;
        TextView lblMixed, lblfacePieces, lblfaceWeight, infofacePieces;
        EditText txtLogcount;
        ImageButton btnimage;
        Button btnProcessFace;

        /// <summary>
        /// Task and order IDs from the intent's LoadoutTaskModel; a missing value becomes 0, and
        /// OrderId scopes every container, log-spec and dispatch request.
        /// </summary>
        int TskId, OrderId;
        /// <summary>
        /// Face number (1 to 6) last shown by createfacedata, or 0 while no face is picked. It
        /// also doubles as the spinner position, because the face adapter puts the placeholder at 0
        /// and face n at position n.
        /// </summary>
        int facenumberbeforechange;

        CommonHeader ch;
        /// <summary>
        /// Public Pictures directory, set at the end of OnCreate; camera temp files are created
        /// here.
        /// </summary>
        string temppath = "";
        /// <summary>
        /// "file:" path of the pending camera capture, written by btnimageClicked and read back by
        /// OnActivityResult.
        /// </summary>
        string mCurrentPhotoPath;

        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        /// <summary>
        /// Hub wrapper whose events are attached in OnResume and detached in OnStop.
        /// </summary>
        SignalRBase Instance = new SignalRBase();
        string groupName = "";

        /// <summary>
        /// All log specs for the order; bindLogspecs filters this list and does not change it.
        /// </summary>
        List<LogSpecificationForMobile> Masterlogspecs = new List<LogSpecificationForMobile>();
        /// <summary>
        /// Starts as an empty object, so the ID &gt; 0 checks in the handlers fail until a
        /// container is chosen.
        /// </summary>
        ContainerByOrder selectedContainer = new ContainerByOrder();
        /// <summary>
        /// Server list for the order; the container spinner item IDs are matched back against it.
        /// </summary>
        List<ContainerByOrder> containers = new List<ContainerByOrder>();

        /// <summary>
        /// async void, so the activity shows its layout while the awaits run; the progress bar
        /// covers that time.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Cnt_Activity_Load_By_Weight);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.Cnt_Layout_Nav_Drawer);
            ch = new CommonHeader(this, GetString(Resource.String.gentransacttitle), drawerLayout, false, false);

            pgbar = FindViewById<ProgressBar>(Resource.Id.Cnt_Id_pgbar);
            pgbar.Visibility = ViewStates.Visible;

            cmbContainer = FindViewById<Spinner>(Resource.Id.Cnt_Cmb_Cntnr_IntransitLoc);
            cmbFace = FindViewById<Spinner>(Resource.Id.Cnt_Cmb_Face);
            cmbLogspec = FindViewById<Spinner>(Resource.Id.Cnt_Cmb_LogSpec);

            layoutbody = FindViewById<LinearLayout>(Resource.Id.Cnt_Lay_Body);
            layoutfacebody = FindViewById<LinearLayout>(Resource.Id.Cnt_Lay_FaceBody);
            lblPieces = FindViewById<TextView>(Resource.Id.Cnt_Lbl_Pieces);
            lblWeight = FindViewById<TextView>(Resource.Id.Cnt_Lbl_Weight);
            infoPieces = FindViewById<TextView>(Resource.Id.Cnt_Information_Piece);

            txtLogcount = FindViewById<EditText>(Resource.Id.Cnt_Txt_LogCount);
            // Attached before any text is set, so later programmatic changes to the count field
            // also re-evaluate the process button.
            txtLogcount.TextChanged += TxtLogcount_TextChanged;

            btnimage = FindViewById<ImageButton>(Resource.Id.Cnt_Btn_limg);
            btnProcessFace = FindViewById<Button>(Resource.Id.Cnt_Btn_ProcessFace);

            lblMixed = FindViewById<TextView>(Resource.Id.Cnt_Lbl_Mixed);
            lblfacePieces = FindViewById<TextView>(Resource.Id.Cnt_Lbl_FacePieces);
            lblfaceWeight = FindViewById<TextView>(Resource.Id.Cnt_Lbl_FaceWeight);
            infofacePieces = FindViewById<TextView>(Resource.Id.Cnt_Information_FacePiece);

            // The "data" extra holds the task as JSON.
            var data = JsonConvert.DeserializeObject<LoadoutTaskModel>(Intent.GetStringExtra("data"));
            TskId = data.ID.GetValueOrDefault();
            OrderId = data.OrderID.GetValueOrDefault();

            // Attached before the face spinner has an adapter; it first fires when getupdateddata
            // sets one.
            cmbFace.ItemSelected += CmbFace_ItemSelected;
            // Hub group name derived from the user's last location, e.g. location 12 gives
            // "12ContainerTask,facelift". LastLocationId must have a value or this throws. It is
            // set before the first await, since OnResume may connect the hub meanwhile.
            groupName = MainActivity.CurrentUser.LastLocationId.Value.ToString() + "ContainerTask,facelift";

            if (MainActivity.NetworkAvailable(this))
            {
                containers = await WebService.GetContainersByOrderMobile(OrderId);
                List<CustomList> customLists = new List<CustomList>();
                // The container list has no placeholder entry, and a container with a null ID is
                // listed with ID 0, which the selection handler treats as no container.
                foreach (var c in containers)
                {
                    customLists.Add(new CustomList()
                    {
                        ID = c.ID ?? 0,
                        Displaydata = new string[] { c.ContainerNumber },
                        ItemType = CustomList.ListType.ScanMode
                    });
                }
                LstAdapter adapter = new LstAdapter(this, customLists);
                cmbContainer.Adapter = adapter;

                // With selectedContainer still empty and both arguments 0, bindLogspecs lists
                // every master spec.
                Masterlogspecs = await WebService.GetLogSpecificationsByPrincipal(0, OrderId);
                bindLogspecs(0, 0);
                // Attached only after the adapter exists and only when online; offline the
                // log-spec spinner has no adapter.
                cmbLogspec.ItemSelected += CmbLogspec_ItemSelected;
            }
            else
            {
                string message = GetString(Resource.String.networkconnection);
                customToast.DispatchNotification(this, message, Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }

            // Attached in both branches; offline the container spinner has no adapter, so it stays
            // inactive.
            cmbContainer.ItemSelected += CmbContainer_ItemSelected;
            pgbar.Visibility = ViewStates.Gone;
            temppath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath;
            // Keeps the soft keyboard closed when the screen opens, even though the count field
            // exists.
            this.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

        }

        /// <summary>
        /// Handlers are attached on each resume and removed in OnStop so each event has one
        /// subscription per visible period. The hub is started only when disconnected; once
        /// connected, HubConnection_StateChanged subscribes to the group. Any exception is
        /// swallowed, so a failed connect leaves the screen usable without live updates.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            try
            {
                if (MainActivity.NetworkAvailable(this))
                {
                    Instance.ContainerFaceLiftEvent += Instance_ContainerFaceLiftEvent;
                    Instance.ContainerTaskEvent += Instance_ContainerTaskEvent;
                    Instance.hubConnection.StateChanged += HubConnection_StateChanged;
                    if (Instance.hubConnection.State == ConnectionState.Disconnected)
                    {
                        await Instance.hubConnection.Start();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mirrors OnResume: removes the three handlers, then stops the hub, waiting at most 2
        /// seconds; exceptions are swallowed.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            try
            {
                if (MainActivity.NetworkAvailable(this))
                {
                    Instance.ContainerFaceLiftEvent -= Instance_ContainerFaceLiftEvent;
                    Instance.ContainerTaskEvent -= Instance_ContainerTaskEvent;
                    Instance.hubConnection.StateChanged -= HubConnection_StateChanged;
                    var timeout = new TimeSpan(0, 0, 2);
                    Instance.hubConnection.Stop(timeout);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the chosen container. The body is hidden and the progress bar shown while
        /// getupdateddata awaits the server; the face spinner then goes back to its placeholder.
        /// </summary>
        private async void CmbContainer_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MainActivity.NetworkAvailable(this))
            {
                var cntnr = cmbContainer.SelectedItem as CustomList;
                if (cntnr != null && cntnr.ID > 0)
                {
                    // FirstOrDefault can yield null, which is why other handlers test
                    // selectedContainer for null.
                    selectedContainer = containers.Where(c => c.ID == cntnr.ID).FirstOrDefault();
                    layoutbody.Visibility = ViewStates.Gone;
                    pgbar.Visibility = ViewStates.Visible;
                    await getupdateddata();
                    pgbar.Visibility = ViewStates.Gone;
                    // Position 0 is the placeholder, so the face handler takes its reset branch
                    // and clears the face fields left from the previous container.
                    cmbFace.SetSelection(0);
                    layoutbody.Visibility = ViewStates.Visible;
                    layoutfacebody.Visibility = ViewStates.Visible;
                }
                else
                {
                    // An empty object, not null, so later ID checks simply fail.
                    selectedContainer = new ContainerByOrder();
                    layoutbody.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                string message = GetString(Resource.String.networkconnection);
                customToast.DispatchNotification(this, message, Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }
        }

        /// <summary>
        /// Shows one face of the chosen container. Only a real face (ID 1 to 6) of a real container
        /// is drawn; anything else clears the face fields and unlocks the count field.
        /// </summary>
        private void CmbFace_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MainActivity.NetworkAvailable(this))
            {
                var _faceitem = cmbFace.SelectedItem as CustomList;
                if (_faceitem != null && _faceitem.ID > 0 && selectedContainer != null && selectedContainer.ID > 0)
                {
                    // Selecting the face already shown does nothing, since facenumberbeforechange
                    // equals its ID.
                    if (facenumberbeforechange != _faceitem.ID)
                    {
                        createfacedata(_faceitem.ID);
                    }
                }
                else
                {
                    // 0 marks "no face", which OnActivityResult checks before uploading a photo.
                    facenumberbeforechange = 0;
                    txtLogcount.Text = "0";
                    lblfaceWeight.Text = "0";
                    lblfacePieces.Text = "0";
                    txtLogcount.Enabled = true;
                    btnimage.SetImageResource(Resource.Drawable.no_image_avilable);
                }
            }
            else
            {
                string message = GetString(Resource.String.networkconnection);
                customToast.DispatchNotification(this, message, Sound.Type.Error);
                sound.PlayCustomSound(Sound.Type.Error);
            }
        }

        /// <summary>
        /// The process button is shown only when a log spec with ID &gt; 0 is chosen and the count
        /// parses as a positive integer; e.g. "0", "" or "abc" hides it.
        /// </summary>
        private void TxtLogcount_TextChanged(object sender, TextChangedEventArgs e)
        {
            var lspec = cmbLogspec.SelectedItem as CustomList;
            int count = 0;
            if (lspec != null && lspec.ID > 0 && int.TryParse(txtLogcount.Text, out count) && count > 0)
            {
                btnProcessFace.Visibility = ViewStates.Visible;
            }
            else
            {
                btnProcessFace.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Same rule as the count handler, so changing either input re-evaluates the button.
        /// </summary>
        private void CmbLogspec_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var lspec = cmbLogspec.SelectedItem as CustomList;
            int count = 0;
            if (lspec != null && lspec.ID > 0 && int.TryParse(txtLogcount.Text, out count) && count > 0)
            {
                btnProcessFace.Visibility = ViewStates.Visible;
            }
            else
            {
                btnProcessFace.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runs when the hub connection changes state. On Connected, the activity joins its
        /// location group and then reloads the container data on the UI thread, because hub
        /// callbacks are not guaranteed to arrive there.
        /// </summary>
        private async void HubConnection_StateChanged(StateChange obj)
        {
            try
            {
                if (MainActivity.NetworkAvailable(this) && obj.NewState == ConnectionState.Connected)
                {
                    await Instance.LMSHubProxy.Invoke("SubscribeHub", groupName);
                    RunOnUiThread(async () => {
                        // getupdateddata replaces the face adapter, which drops the face
                        // selection; the last face is restored afterwards.
                        await getupdateddata();
                        if (facenumberbeforechange > 0)
                        {
                            // Position equals face number because the face adapter puts the
                            // placeholder at 0 and face n at n.
                            cmbFace.SetSelection(facenumberbeforechange);
                        }
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Merges a pushed face update into the in-memory face list of the selected container,
        /// ignoring events for other containers. Only non-empty fields overwrite: a photo with
        /// bytes, a log count above 0, and IsLogcountFromImage only when true, so a push never
        /// clears that flag. Parse or lookup failures are swallowed.
        /// </summary>
        private void Instance_ContainerFaceLiftEvent(string data)
        {
            DocketContainerImage _updatedImage = null;
            try
            {
                _updatedImage = JsonConvert.DeserializeObject<DocketContainerImage>(data);
                // The face-list length check works because getupdateddata pads the list to six
                // entries, so faces 1 to 6 pass.
                if (_updatedImage != null && selectedContainer != null && selectedContainer.ID == _updatedImage.ItemId && selectedContainer.ContainerfaceImages.Count >= _updatedImage.FaceLifttNumber)
                {
                    ContainerfaceImage newimg = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == _updatedImage.FaceLifttNumber && f.ContainerId == _updatedImage.ItemId).FirstOrDefault();
                    if (newimg != null)
                    {
                        if (_updatedImage.Photo != null && _updatedImage.Photo.Length > 0)
                        {
                            newimg.Photo = _updatedImage.Photo;
                        }
                        if (_updatedImage.LogCount > 0)
                        {
                            newimg.Logcount = _updatedImage.LogCount;
                        }
                        if (_updatedImage.IsLogcountFromImage)
                        {
                            newimg.IsLogcountFromImage = _updatedImage.IsLogcountFromImage;
                        }

                        // The model is changed on the callback thread; views are changed on the UI
                        // thread, and only if the updated face is the one on screen.
                        RunOnUiThread(() =>
                        {
                            var _faceitem = cmbFace.SelectedItem as CustomList;
                            if (_faceitem == null || _faceitem.ID != newimg.facenumber) return;
                            if (_updatedImage.Photo != null && _updatedImage.Photo.Length > 0)
                            {
                                // A new photo redraws the image and also rewrites the count field
                                // from the merged count.
                                createImagesForFace(newimg);
                            }
                            else
                            {
                                txtLogcount.Text = newimg.Logcount + "";
                                // The field locks once the face has a count of 1 or more; e.g. 4
                                // disables it, 0 enables it.
                                txtLogcount.Enabled = newimg.Logcount < 1;
                            }
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies a pushed total for a container. Keys are matched case-insensitively, unknown
        /// keys are ignored and missing keys stay 0. A value that cannot be cast to the expected
        /// type throws, and the catch drops the whole event.
        /// </summary>
        private void Instance_ContainerTaskEvent(string data)
        {
            JObject _param = null;
            int containerid = 0, totallogcount = 0, logcountbyface = 0, Facenumber = 0;
            float totalcontainerweight = 0.0f, logweightbyface = 0.0f;

            try
            {
                _param = JsonConvert.DeserializeObject<JObject>(data);
                if (_param != null && _param.Count > 0 && selectedContainer != null)
                {
                    foreach (var item in _param)
                    {
                        switch (item.Key.ToLower())
                        {
                            case "containerid":
                                if (item.Value != null)
                                {
                                    containerid = (int)item.Value;
                                }
                                break;
                            case "totalcontainerweight":
                                if (item.Value != null)
                                {
                                    totalcontainerweight = (float)item.Value;
                                }
                                break;
                            case "totallogcount":
                                if (item.Value != null)
                                {
                                    totallogcount = (int)item.Value;
                                }
                                break;
                            case "facenumber":
                                if (item.Value != null)
                                {
                                    Facenumber = (int)item.Value;
                                }
                                break;
                            case "logweightbyface":
                                if (item.Value != null)
                                {
                                    logweightbyface = (float)item.Value;
                                }
                                break;
                            case "logcountbyface":
                                if (item.Value != null)
                                {
                                    logcountbyface = (int)item.Value;
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // Totals for other containers are ignored; a missing containerid stays 0.
                    if (containerid == selectedContainer.ID)
                    {
                        RunOnUiThread(() =>
                        {
                            // Formatted with the same culture, identifier 5129, that the other
                            // weight labels use.
                            lblWeight.Text = totalcontainerweight.ToString(CultureInfo.GetCultureInfo(5129));
                            lblPieces.Text = totallogcount + "";

                            var _faceitem = cmbFace.SelectedItem as CustomList;
                            // The face labels change only when the event's face is the one
                            // selected; the container totals change regardless.
                            if (_faceitem != null && _faceitem.ID > 0 && _faceitem.ID == Facenumber)
                            {
                                lblfacePieces.Text = logcountbyface + "";
                                lblfaceWeight.Text = logweightbyface.ToString(CultureInfo.GetCultureInfo(5129));
                            }
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows a face's thumbnail and count. A photo of more than one byte is decoded into the
        /// image button; otherwise the "no image" drawable is shown. The count field is locked once
        /// the face's Logcount is 1 or more. Any exception is swallowed, leaving the views as they
        /// were.
        /// </summary>
        private void createImagesForFace(ContainerfaceImage faceinfo)
        {
            try
            {
                if (selectedContainer != null && selectedContainer.ID > 0 && selectedContainer.ContainerfaceImages != null)
                {
                    if (faceinfo.Photo != null && faceinfo.Photo.Length > 1)
                    {
                        Bitmap _bmmain = BitmapFactory.DecodeByteArray(faceinfo.Photo, 0, faceinfo.Photo.Length);
                        btnimage.SetImageBitmap(_bmmain);
                    }
                    else
                    {
                        btnimage.SetImageResource(Resource.Drawable.no_image_avilable);
                    }
                    txtLogcount.Text = faceinfo.Logcount + "";
                    txtLogcount.Enabled = faceinfo.Logcount < 1;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the face fields from the padded face list and records the face in
        /// facenumberbeforechange, which the camera result and the hub reconnect both rely on.
        /// </summary>
        private void createfacedata(int faceid)
        {
            facenumberbeforechange = faceid;
            if (selectedContainer.ContainerfaceImages == null)
            {
                selectedContainer.ContainerfaceImages = new List<ContainerfaceImage>();
            }
            var faceinfo = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == faceid).FirstOrDefault();
            if (faceinfo != null)
            {
                if (faceinfo.loginFace == null)
                {
                    faceinfo.loginFace = new List<LoginFace>();
                }
                // A stored Logcount wins; if it is 0, the number of logs already on the face is
                // used, e.g. Logcount 0 with 5 logs shows "5".
                int loginCount = faceinfo.Logcount == 0 ? faceinfo.loginFace.Count : faceinfo.Logcount;

                txtLogcount.Text = loginCount + "";
                // Editable unless the count came from an image, except that a zero count stays
                // editable.
                txtLogcount.Enabled = !faceinfo.IsLogcountFromImage || loginCount == 0;

                lblfacePieces.Text = faceinfo.loginFace.Count + "";
                // Face weight is the sum of the face's log weights rounded to 3 places, e.g.
                // 1.2341 + 2.5 gives 3.734.
                lblfaceWeight.Text = Math.Round((faceinfo.loginFace.Select(l => l.LogWeight)).Sum(), 3).ToString(CultureInfo.GetCultureInfo(5129));
                if (faceinfo.loginFace.Count > 0)
                {
                    // The first loaded log decides which spec is selected; getIndex maps that spec
                    // ID to a spinner position.
                    var logspecId = faceinfo.loginFace[0].LogSpecId;
                    LstAdapter adapter = cmbLogspec.Adapter as LstAdapter;
                    if(adapter != null)
                    cmbLogspec.SetSelection(adapter.getIndex(logspecId));
                }
                else
                {
                    // Setting the spinner also fires CmbLogspec_ItemSelected, so the process
                    // button is re-evaluated.
                    cmbLogspec.SetSelection(0);
                }

                // Runs last, so the count text and enabled state it sets replace those set above.
                createImagesForFace(faceinfo);
            }
        }

        /// <summary>
        /// Rebuilds the log-spec spinner with a placeholder of ID -1 first. For a container that is
        /// not mixed and already has logs (spec ID &gt; 0 and count &gt; 0), only that spec is
        /// offered; otherwise all master specs are. E.g. a non-mixed container holding 3 logs of
        /// spec 7 offers just the placeholder and spec 7.
        /// </summary>
        private void bindLogspecs(int? loadedlogspecId, int loadedlogCount)
        {
            List<CustomList> customLists = new List<CustomList>();

            #region
            customLists.Add(new CustomList()
            {
                ID = -1,
                Displaydata = new string[] { "-" + GetString(Resource.String.txtselect).ToUpper() + "-" },
                ItemType = CustomList.ListType.ScanMode
            });

            List<LogSpecificationForMobile> lgSpecs = new List<LogSpecificationForMobile>();
            // A null container also falls through to the full list.
            if (selectedContainer != null && !selectedContainer.MixedLoads)
            {
                // A null spec ID makes this test false, so the full list is used.
                if (loadedlogspecId > 0 && loadedlogCount > 0)
                {
                    lgSpecs = Masterlogspecs.Where(ls => ls.ID == loadedlogspecId).ToList();
                }
                else
                {
                    lgSpecs = Masterlogspecs;
                }
            }
            else
            {
                lgSpecs = Masterlogspecs;
            }
            foreach (var a in lgSpecs)
            {
                customLists.Add(new CustomList()
                {
                    ID = a.ID,
                    Displaydata = new string[] { a.ConcatenateLogspec },
                    ItemType = CustomList.ListType.ScanMode
                });
            }
            // A new adapter returns the spinner to the placeholder, which hides the process button
            // through CmbLogspec_ItemSelected.
            LstAdapter adapter = new LstAdapter(this, customLists);
            cmbLogspec.Adapter = adapter;
            #endregion
        }

        /// <summary>
        /// Reloads the selected container: total weight (rounded to 3 places) and piece count from
        /// its loaded logs, then face thumbnails padded so faces 1 to 6 each have an entry. Totals
        /// labels show 0 when the container has no loaded logs.
        /// </summary>
        async Task getupdateddata()
        {
            List<CustomList> customLists = new List<CustomList>();
            int logcount = 0;
            int? loadedLogspecId = 0;

            if (selectedContainer != null && selectedContainer.ID > 0)
            {
                // Mixed flag shown for reference; bindLogspecs uses it to decide whether the spec
                // list is narrowed.
                lblMixed.Text = selectedContainer.MixedLoads ? GetString(Resource.String.mixedtrue) : GetString(Resource.String.mixedfalse);

                // The loaded logs give the totals and the spec that bindLogspecs narrows to.
                var _updatedloglist = await WebService.GetLoadedLogsByContainer(selectedContainer.ID ?? 0);
                if (_updatedloglist != null && _updatedloglist.Count > 0)
                {
                    var _totalweight = _updatedloglist.Select(l => l.AdjustedWeight).Sum();
                    // Rounded to 3 places and formatted with culture 5129, like the face weight.
                    lblWeight.Text = (Math.Round(_totalweight ?? 0, 3).ToString(CultureInfo.GetCultureInfo(5129)));
                    logcount = _updatedloglist.Count;
                    lblPieces.Text = _updatedloglist.Count + "";
                    // The first log's spec stands for the whole container when the spec list is
                    // narrowed.
                    loadedLogspecId = _updatedloglist[0].LogSpecificationID;
                }
                else if (_updatedloglist != null)
                {
                    lblWeight.Text = "0";
                    lblPieces.Text = "0";
                }
                // Replaces the face list, so counts or photos merged in memory are dropped in
                // favour of the server copy.
                selectedContainer.ContainerfaceImages = await WebService.GetContainerFaceImagesThumbNails(selectedContainer.ID ?? 0);

                if (selectedContainer.ContainerfaceImages == null)
                {
                    selectedContainer.ContainerfaceImages = new List<ContainerfaceImage>();
                }

                // Pads the list to faces 1 to 6; e.g. if the server returns faces 2 and 5, empty
                // entries are added for 1, 3, 4 and 6, so lookups by face number always find an
                // entry.
                for (int i = 1; i <= 6; i++)
                {
                    var _tfaceitem = selectedContainer.ContainerfaceImages.Where(c => c.facenumber == i).FirstOrDefault();
                    if (_tfaceitem == null)
                    {
                        ContainerfaceImage _contFcImg = new ContainerfaceImage();
                        _contFcImg.ContainerId = selectedContainer.ID ?? 0;
                        _contFcImg.facenumber = i;
                        _contFcImg.Photo = null;
                        _contFcImg.loginFace = new List<LoginFace>();
                        selectedContainer.ContainerfaceImages.Add(_contFcImg);
                    }
                }

                #region create adapter for Face Spinner

                #region
                // Placeholder with ID 0 at position 0, followed by faces whose ID equals their
                // position.
                customLists.Add(new CustomList()
                {
                    ID = 0,
                    Displaydata = new string[] { "-" + GetString(Resource.String.txtselect).ToUpper() + "-" },
                    ItemType = CustomList.ListType.ScanMode
                });
                customLists.Add(new CustomList()
                {
                    ID = 1,
                    Displaydata = new string[] { "1" },
                    ItemType = CustomList.ListType.ScanMode
                });
                customLists.Add(new CustomList()
                {
                    ID = 2,
                    Displaydata = new string[] { "2" },
                    ItemType = CustomList.ListType.ScanMode
                });
                customLists.Add(new CustomList()
                {
                    ID = 3,
                    Displaydata = new string[] { "3" },
                    ItemType = CustomList.ListType.ScanMode
                });
                customLists.Add(new CustomList()
                {
                    ID = 4,
                    Displaydata = new string[] { "4" },
                    ItemType = CustomList.ListType.ScanMode
                });
                customLists.Add(new CustomList()
                {
                    ID = 5,
                    Displaydata = new string[] { "5" },
                    ItemType = CustomList.ListType.ScanMode
                });
                customLists.Add(new CustomList()
                {
                    ID = 6,
                    Displaydata = new string[] { "6" },
                    ItemType = CustomList.ListType.ScanMode
                });
                LstAdapter adapter = new LstAdapter(this, customLists);
                // Setting the adapter makes the spinner select the placeholder, so
                // CmbFace_ItemSelected takes its reset branch.
                cmbFace.Adapter = adapter;
                #endregion

                #endregion

                // Uses the loaded spec and count so a non-mixed container with logs offers only
                // its spec.
                bindLogspecs(loadedLogspecId, logcount);
            }
        }

        /// <summary>
        /// Exposed to Java under this name so a layout click attribute can call it. A photo can be
        /// taken only when a face and a container are chosen, the network is up and permission is
        /// granted. The photo is written to a temp file shared with the camera through a
        /// FileProvider, and OnActivityResult handles the result.
        /// </summary>
        [Java.Interop.Export("btnimageClicked")]
        public void btnimageClicked(View v)
        {
            var _faceitem = cmbFace.SelectedItem as CustomList;
            if (_faceitem != null && _faceitem.ID > 0)
            {
                var _container = cmbContainer.SelectedItem as CustomList;
                if (_container != null && _container.ID > 0)
                {
                    if (MainActivity.NetworkAvailable(this))
                    {
                        if (MainActivity.PermissionAllowed(this))
                        {
                            // Shown here and hidden in OnActivityResult after the upload finishes.
                            pgbar.Visibility = ViewStates.Visible;
                            var file = new Java.IO.File(temppath);
                            Java.IO.File image = Java.IO.File.CreateTempFile("tmp", ".jpg", file);
                            // The "file:" prefix lets URI.Create parse the path later, so uri.Path
                            // gives the file on disk.
                            mCurrentPhotoPath = "file:" + image.AbsolutePath;
                            string applicationId = Android.App.Application.Context.ApplicationContext.PackageName;
                            // The FileProvider authority is the package name followed by
                            // ".provider".
                            var photoURI = FileProvider.GetUriForFile(this, applicationId + ".provider", image);
                            var intent = new Intent(MediaStore.ActionImageCapture);
                            intent.PutExtra(MediaStore.ExtraOutput, photoURI);
                            // Request code 0; OnActivityResult does not check it.
                            StartActivityForResult(intent, 0);
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.camera) + " or " + GetString(Resource.String.txtpermissiondenied), Sound.Type.Error);

                        }
                    }
                    else
                    {
                        string message = GetString(Resource.String.networkconnection);
                        customToast.DispatchNotification(this, message, Sound.Type.Error);
                        sound.PlayCustomSound(Sound.Type.Error);

                    }
                }
            }
        }

        /// <summary>
        /// Sends the entered count for the chosen face and spec to the server. It runs only with a
        /// spec, a face and a positive count, which are the same conditions that show the button.
        /// </summary>
        [Java.Interop.Export("btnProcessFaceClicked")]
        public async void btnProcessFaceClicked(View v)
        {
            var lspec = cmbLogspec.SelectedItem as CustomList;
            if (lspec != null && lspec.ID > 0)
            {
                var _faceitem = cmbFace.SelectedItem as CustomList;
                int count = 0;
                if (_faceitem != null && _faceitem.ID > 0 && int.TryParse(txtLogcount.Text, out count) && count > 0)
                {
                    pgbar.Visibility = ViewStates.Visible;
                    // A result of 0 means success; the other results are codes that the server
                    // returns.
                    int result = await WebService.DispatchLogstoContainerByWeight(selectedContainer.ID.GetValueOrDefault(), count, lspec.ID, _faceitem.ID, OrderId);
                    switch (result)
                    {
                        case 0:
                            string message = GetString(Resource.String.txtsuccess);
                            customToast.DispatchNotification(this, message, Sound.Type.Success);
                            sound.PlayCustomSound(Sound.Type.Success);
                            // On success the spec list is narrowed to the spec just used, for
                            // non-mixed containers, and reset to the placeholder, which hides the
                            // button until a spec is chosen again.
                            bindLogspecs(lspec.ID, count);
                            break;
                        case 102111:
                            // Code 102111 gets its own message; every other non-zero code is shown
                            // after the generic error text, e.g. "<processingerror> 5".
                            string blockedmessge = GetString(Resource.String.trailerunblocked);
                            customToast.DispatchNotification(this, blockedmessge, Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);
                            break;
                        default:
                            string err = string.Format("{0} {1}", GetString(Resource.String.processingerror), result);
                            customToast.DispatchNotification(this, err, Sound.Type.Error);
                            sound.PlayCustomSound(Sound.Type.Error);
                            break;
                    }
                    pgbar.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Handles the camera result. The capture is read from mCurrentPhotoPath, recompressed as
        /// JPEG at quality 40 and the temp file deleted, then uploaded for the face in
        /// facenumberbeforechange, which is the face on screen unless the user changed faces before
        /// the camera returned.
        /// </summary>
        protected async override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                byte[] bitmapData;
                using (URI uri = URI.Create(mCurrentPhotoPath))
                {
                    using (Bitmap bm = BitmapFactory.DecodeFile(uri.Path))
                    using (MemoryStream bos = new MemoryStream())
                    {
                        // A file that cannot be decoded ends the method here, before the upload
                        // and before the temp file is deleted.
                        if (bm == null)
                            return;
                        bm.Compress(Bitmap.CompressFormat.Jpeg, 40, bos);
                        bitmapData = bos.ToArray();
                    }

                    using (Java.IO.File file = new Java.IO.File(uri))
                    {
                        // The temp file is deleted before the upload; only the compressed bytes
                        // are kept.
                        file.Delete();
                    }
                }

                // With no face chosen (0) the compressed photo is discarded.
                if (facenumberbeforechange > 0 && selectedContainer != null)
                {
                    if (selectedContainer.ID > 0)
                    {
                        // The face is found among the six padded entries that getupdateddata
                        // created.
                        ContainerfaceImage containerface = selectedContainer.ContainerfaceImages.Where(f => f.facenumber == facenumberbeforechange).FirstOrDefault();
                        if (containerface != null)
                        {
                            pgbar.Visibility = ViewStates.Visible;
                            UploadLogContainerfaceImageResult _Response = await WebService.UploadContainerFaceImage(selectedContainer.ID.GetValueOrDefault(), selectedContainer.ContainerNumber, facenumberbeforechange, bitmapData, 0);
                            // ReturnCode 0 means success; the new image ID, and any new container
                            // status, are stored locally.
                            if (_Response != null && _Response.ReturnCode == 0)
                            {
                                containerface.ID = _Response.NewLogImageId.GetValueOrDefault();
                                selectedContainer.StatusID = _Response.ContainerStatusID ?? selectedContainer.StatusID;
                                containerface.Photo = bitmapData;
                                customToast.DispatchNotification(this, GetString(Resource.String.txtFacelift) + " " + GetString(Resource.String.txtsuccess), Sound.Type.Success);
                                createImagesForFace(containerface);
                                // After a new photo the count field is reset to 0 and unlocked, so
                                // a count can be entered for it.
                                txtLogcount.Text = "0";
                                txtLogcount.Enabled = true;
                            }
                            else
                            {
                                customToast.DispatchNotification(this, GetString(Resource.String.processingerror), Sound.Type.Error);
                            }

                        }
                    }
                }
                pgbar.Visibility = ViewStates.Gone;
            }
            pgbar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Back closes the open navigation drawer first, and only leaves the screen when the drawer
        /// is closed.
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
