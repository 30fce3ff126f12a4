/*
 * Lets a user record docket details and a photo for each packet loaded on one rail wagon, either
 * at the loading point or at the destination. OnCreate reads the wagon and the destination flag
 * from a JSON intent extra, then loads the wagon's packets into a horizontal list. Tapping a
 * packet fills the form and, when its principal changes, reloads the forest-owner spinner for that
 * principal. Saving checks the form, sends it to the web service and writes the returned docket ID
 * back onto the packet. The photo button saves first when needed, then opens the camera; camera
 * and scanner results both return through OnActivityResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using AndroidX.AppCompat.App;
using LMSMobile.Classes;
using System.Text;
using System.Text.RegularExpressions;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Graphics;
using Java.Interop;
using Java.IO;
using android = Android;
using LMSShared.Model;
using AndroidX.RecyclerView.Widget;
using zxing = ZXing;
using ZXing.Common;
using Newtonsoft.Json.Linq;
using Android.Util;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;
using LMSMobile.ScaleManagement;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Rail_AddDocketActivity : AppCompatActivity
    {
        /// <summary>
        /// Shown while a web call is running and hidden when it ends; OnCreate brings it to the
        /// front so it draws above the form.
        /// </summary>
        ProgressBar pgbar;
        DrawerLayout drawerLayout;
        RecyclerView lstPacket;
        EditText txtdocket, txtavgpcsize,txtlogcount, txtcrew;
        Button btnLogspec, btnFellDate;
        Spinner cmbFmo;
        ImageButton btnimage;
        TextView  lblWagon, lblOpid;
        /// <summary>
        /// Every packet returned for the wagon. The visible list holds only display rows, so clicks
        /// look up the full packet here by ID.
        /// </summary>
        List<WagonLoadPackets> PacketsList = new List<WagonLoadPackets>();
        /// <summary>
        /// Built in the same order as the spinner's adapter in GetFMOList, so an index in this list
        /// is also a spinner position.
        /// </summary>
        List<DatabaseEntity> FMOList = new List<DatabaseEntity>();
        /// <summary>
        /// Set in OnCreate from the intent extra. GetWagonLoadPackets reads its WagonNumber and
        /// WagonLoadID, so it must be set before that call.
        /// </summary>
        WagonsForActiveRake SelectedWagonPacket;
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        /// <summary>
        /// Starts at now and changes only through a packet click or the date picker; saveDocket
        /// rejects any date after today.
        /// </summary>
        DateTime SelectedFelldate = DateTime.Now;
        /// <summary>
        /// Selects the destination workflow: filters the packet list, changes the OnResume check,
        /// skips the average piece size rule and chooses which docket ID slot a save fills.
        /// </summary>
        bool AtDestination;
        WagonLoadPackets SelectedPacket;
        /// <summary>
        /// Principal whose forest owners are loaded in the spinner. GetFMOList runs only when a
        /// packet or log spec brings a different value.
        /// </summary>
        int? PrincipalID ;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Rail_AddDocket);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.layout_view);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            pgbar.BringToFront();
            CommonHeader commonHeader = new CommonHeader(this, GetString(Resource.String.searchlogdetails), drawerLayout, false,false);

            lblWagon = FindViewById<TextView>(Resource.Id.lblWagon);

            lstPacket = FindViewById<RecyclerView>(Resource.Id.lstpacket);
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            lstPacket.SetLayoutManager(layoutManager);

            txtdocket = FindViewById<EditText>(Resource.Id.txtdocket);
            lblOpid = FindViewById<TextView>(Resource.Id.lblOpid);

            btnLogspec = FindViewById<Button>(Resource.Id.btnLogspec);
            txtavgpcsize = FindViewById<EditText>(Resource.Id.txtavgpcsize);

            btnFellDate = FindViewById<Button>(Resource.Id.btnFellDate);
            // Shows today until a packet with its own fell date is selected.
            btnFellDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
            txtlogcount = FindViewById<EditText>(Resource.Id.txtlogcount);
            txtcrew = FindViewById<EditText>(Resource.Id.txtcrew);
            cmbFmo = FindViewById<Spinner>(Resource.Id.cmbFmo);

            btnimage = FindViewById<ImageButton>(Resource.Id.btnimage);

            // The extra is a JSON object. Only the keys selectedWagonPacket and atdestination are
            // read, others are ignored, and a missing key leaves that field at its default.
            var Request = Intent.GetStringExtra("data");
            JObject myObject = JsonConvert.DeserializeObject<JObject>(Request);
            foreach (var pair in myObject)
            {
                switch (pair.Key)
                {
                    case "selectedWagonPacket":
                        if (pair.Value != null)
                        {
                            SelectedWagonPacket = JsonConvert.DeserializeObject<WagonsForActiveRake>(pair.Value.ToString());
                        }
                        break;
                    case "atdestination":
                        if (pair.Value != null)
                        {
                            AtDestination = Convert.ToBoolean(pair.Value);
                        }
                        break;
                }
            }
            // Runs only after the loop above, because it needs SelectedWagonPacket.
            GetWagonLoadPackets();
            Window.SetSoftInputMode(Android.Views.SoftInput.AdjustPan);
            // Resets the shared static selection so a packet highlighted on an earlier screen is
            // not shown as selected here.
            DynamicListAdapter.SelectedPktId = 0;
        }
        protected override void OnResume()
        {
            // Nothing is checked while no user is signed in. Otherwise the screen closes if rail
            // is off for the current mode: the destination flag is checked at the destination, the
            // general rail flag everywhere else.
            if (MainActivity.CurrentUser != null)
            {
                if (AtDestination)
                {
                    Rail_RailMenuActivity.RailEnabled(out bool IsRailDestination);
                    if (!IsRailDestination)
                        Finish();
                }
                else
                {
                    bool IsRail = Rail_RailMenuActivity.RailEnabled(out bool IsRailDestination);
                    if (!IsRail)
                        Finish();
                }
            }
            base.OnResume();
        }
        /// <summary>
        /// Async void: the caller does not wait for it, so the list is filled after the fetch
        /// finishes and the progress bar covers the wait.
        /// </summary>
        private async void GetWagonLoadPackets()
        {
            pgbar.Visibility = ViewStates.Visible;
            lblWagon.Text = this.GetString(Resource.String.wagon) + ":" + SelectedWagonPacket.WagonNumber;
            PacketsList = await WebService.GetWagonLoadPackets(SelectedWagonPacket.WagonLoadID, AtDestination);
            List<CustomList> Displaypackets = new List<CustomList>();
            // At the destination only packets with no loading-point docket are listed, so packets
            // already docketed at loading are hidden. In both modes rows are sorted by FullName.
            if (AtDestination)
            {
                foreach (var pkt in PacketsList.Where(p => p.LoadLocationDocketID == null ).OrderBy(p=> p.FullName).ToList())
                {
                    // Keeps only the first row for each packet ID, so a packet that appears twice
                    // in the reply is listed once.
                    if (!Displaypackets.Any(p => p.ID == pkt.ID))
                    {
                        Displaypackets.Add(
                            new CustomList()
                            {
                                ID = pkt.ID.Value,
                                Displaydata = new string[] { GetString(Resource.String.packet) + pkt.FullName },
                                ItemType = CustomList.ListType.Docketphotolist
                            }
                            );
                    }
                }
            }
            else
            {
                foreach (var pkt in PacketsList.OrderBy(p=> p.FullName).ToList())
                {
                    if (!Displaypackets.Any(p => p.ID == pkt.ID))
                    {
                        Displaypackets.Add(
                            new CustomList()
                            {
                                ID = pkt.ID.Value,
                                Displaydata = new string[] { GetString(Resource.String.packet) + pkt.FullName },
                                ItemType = CustomList.ListType.Docketphotolist
                            }
                            );
                    }
                }
            }
            // Each row's ID is the packet ID, which is how the click handler finds the full packet
            // in PacketsList.
            var Packetlistadapter = new RecyclerViewAdapter(Displaypackets);
            Packetlistadapter.ItemClick += Packetlistadapter_ItemClick;
            lstPacket.SetAdapter(Packetlistadapter);
            pgbar.Visibility = ViewStates.Gone;
        }
        private async void Packetlistadapter_ItemClick(object sender, RecyclerViewAdapterClickEventArgs e)
        {
            // Fills the whole form from the tapped packet, and also marks the tapped row by giving
            // its Displaydata a second element, "selected", while every other row is reduced back
            // to its single label.
            if (PacketsList != null && e.Position >= 0)
            {
                RecyclerViewAdapter adapter = sender as RecyclerViewAdapter;
                if (adapter == null)
                    return;
                var pkt = adapter.GetItem(e.Position);
                //itemclick setting background color
                foreach (CustomList item in adapter.Items)
                {
                    //condition check for  clickid and position button id are same
                    if (item == pkt)
                    {
                        // Records the tapped packet in the shared static so other list code can
                        // read the current selection.
                        DynamicListAdapter.SelectedPktId = pkt.ID;
                        // For example, wagon W12 with row label "Packet 3" gives a wagon label
                        // ending in ":W12-Packet 3".
                        lblWagon.Text = this.GetString(Resource.String.wagon) + ":" + SelectedWagonPacket.WagonNumber+"-"+item.Displaydata[0];
                        item.Displaydata = new string[] { item.Displaydata[0], "selected" };
                    }
                    else
                    {
                        item.Displaydata = new string[] { item.Displaydata[0] };
                    }
                }
                // NotifyDataSetChanged redraws every row so the old highlight is cleared and the
                // new one appears.
                adapter.selectedpkt = e.Position;
                adapter.NotifyDataSetChanged();
                SelectedPacket = PacketsList.Where(d => d.ID == pkt.ID).FirstOrDefault();
                txtdocket.Text = SelectedPacket.DocketNumber;
                // A packet without a fell date falls back to today, both in the stored value and
                // on the button.
                SelectedFelldate = SelectedPacket.FellDate ?? DateTime.Now;
                btnFellDate.Text = SelectedPacket.FellDate == null ?
                    DateTime.Now.ToString("dd/MM/yyyy") :
                    SelectedPacket.FellDate.Value.ToString("dd/MM/yyyy");
                txtcrew.Text = SelectedPacket.LoggingCrew;
                // A blank OpID shows the new-op text until a save returns an OpID.
                lblOpid.Text = string.IsNullOrWhiteSpace(SelectedPacket.OpID)?
                    this.GetString(Resource.String.newop): SelectedPacket.OpID;
                txtavgpcsize.Text = SelectedPacket.AvgPieceSize.GetValueOrDefault().ToString();
                // The forest-owner list is reloaded only if the packet already has a log spec and
                // its principal differs from the one loaded now. GetFMOList is not awaited, so the
                // spinner may fill after this method continues.
                if (SelectedPacket.LogSpecificationID > 0 &&
                    PrincipalID != SelectedPacket.PrincipalID)
                {
                    PrincipalID = SelectedWagonPacket.PrincipalID = SelectedPacket.PrincipalID;
                    GetFMOList();
                }

                if (!string.IsNullOrWhiteSpace(SelectedPacket.LogSpec))
                {
                    // The log spec label is prefixed with the short name of the user's company
                    // that matches the current principal.
                    btnLogspec.Text = MainActivity.CurrentUser.UserCompanyList.Where(c => c.ID == PrincipalID).FirstOrDefault().ShortName + ":" + SelectedPacket.LogSpec;
                }
                else
                    btnLogspec.Text = this.GetString(Resource.String.logspecification);
                // Selects the packet's forest owner in the spinner, using its position in FMOList,
                // which matches the spinner order.
                if (SelectedPacket.ForestOwnerID > 0)
                {
                    var fmopos = FMOList.IndexOf(FMOList.Where(f => f.ID == SelectedPacket.ForestOwnerID).FirstOrDefault());
                    cmbFmo.SetSelection(fmopos);
                }
                // Only packets with a loading-point docket fetch a thumbnail. The photo of the
                // last docket entry is decoded, copied to ARGB_8888 and shrunk to 80x80 for the
                // image button.
                if (SelectedPacket.LoadLocationDocketID > 0)
                {
                    pgbar.Visibility = ViewStates.Visible;
                    var dock = await WebService.GetDocketImagesThumbNails(SelectedPacket.LoadLocationDocketID.Value);
                    if (dock != null && dock.DocketPackets != null && dock.DocketPackets.Count > 0)
                    {
                        var bits = dock.DocketPackets.LastOrDefault().Photo;
                        Bitmap mBitmap = BitmapFactory.DecodeByteArray(bits, 0, bits.Length).Copy(Bitmap.Config.Argb8888, true);
                        Bitmap scaled = Bitmap.CreateScaledBitmap(mBitmap, 80, 80, false);
                        btnimage.SetImageBitmap(scaled);
                    }
                    else
                    {
                        btnimage.SetImageResource(Resource.Drawable.nopicture);
                    }
                    pgbar.Visibility = ViewStates.Gone;
                }
                else
                    btnimage.SetImageResource(Resource.Drawable.nopicture);
                txtlogcount.Text = SelectedPacket.LogCount.ToString();

            }
        }
        /// <summary>
        /// Opens the log spec picker only when a packet with a positive ID is selected. The
        /// progress bar stays up while the dialog is open and is hidden by either button.
        /// </summary>
        [Export("btnLogspecClicked")]
        public void btnLogspecClicked(View v)
        {
            if (SelectedPacket != null)
            {
                if (SelectedPacket.ID > 0)
                {
                    pgbar.Visibility = ViewStates.Visible;
                    var ls = new Classes.SelectLogspecification(this, (UserCompany)null);
                    using (var builder = new Android.App.AlertDialog.Builder(this, Resource.Style.DialogStyle))
                    {
                        builder.SetTitle(GetString(Resource.String.logspec));
                        builder.SetCancelable(true);
                        builder.SetView(ls.masterlayout);
                        builder.SetPositiveButton(GetString(Resource.String.submit), (senderAlert, args) =>
                        {
                            // Submit stores the chosen spec on the selected packet in memory only;
                            // nothing reaches the server until saveDocket runs.
                            SelectedPacket.LogSpecificationID = ls.lspec.ID;
                            // A spec from another principal switches PrincipalID, stores it on the
                            // wagon and reloads the forest owners for that principal.
                            if (PrincipalID != ls.lspec.PrincipalID)
                            {
                                PrincipalID = SelectedWagonPacket.PrincipalID = ls.lspec.PrincipalID;
                                GetFMOList();
                            }
                            btnLogspec.Text = ls.lspec.Principal + ":" + ls.lspec.ConcatenateLogspec;
                            pgbar.Visibility = ViewStates.Gone;
                            // Average piece size is filled in from the chosen spec and can still
                            // be edited before saving.
                            txtavgpcsize.Text = ls.lspec.AvgPieceSize.ToString();
                        });
                        builder.SetNegativeButton(GetString(Resource.String.cancel), (senderAlert, args) =>
                        {
                            pgbar.Visibility = ViewStates.Gone;
                        });
                        builder.Create().Show();
                    }
                }
            }
        }   
        [Export("btnAddDocketClicked")]
        public async void btnAddDocketClicked(View v)
        {
            await saveDocket();
        }
        /// <summary>
        /// Returns true only when the server replies with rc 0. Checks run in this order, each
        /// stopping with an error toast and sound: packet selected, docket number, log spec, fell
        /// date not after today, forest owner chosen, logging crew for that owner, and average
        /// piece size away from the destination.
        /// </summary>
        async Task<bool> saveDocket()
        {
            bool saved = false;
            if (SelectedPacket != null && SelectedPacket.ID > 0)
            {
                    if (!string.IsNullOrWhiteSpace(txtdocket.Text))
                    {
                        if (SelectedPacket.LogSpecificationID > 0)
                        {
                            // Text that will not parse leaves 0. Away from the destination, 0 then
                            // fails the range check below.
                            float AvgPcs = 0;
                            try
                            {
                                AvgPcs = float.Parse(txtavgpcsize.Text);
                            }
                            catch
                            {

                            }
                            // Only the date part is compared, so any time later today is allowed.
                            if (SelectedFelldate.Date <= DateTime.Now.Date)
                            {
                                int logcount;
                                int.TryParse(txtlogcount.Text, out logcount);
                                var spinobj = cmbFmo.SelectedItem;
                                // The spinner rows are built as CustomList in GetFMOList. A null
                                // item or an ID of 0 or less counts as no forest owner chosen.
                                CustomList fmo = spinobj as CustomList;
                                if (fmo != null)
                                {
                                    if (fmo.ID > 0)
                                    {
                                        // This FMO needs the logging crew
                                        if (fmo.ID == 376)
                                        {
                                            if (string.IsNullOrWhiteSpace(txtcrew.Text))
                                            {
                                                sound.PlayCustomSound(Sound.Type.Error);
                                                customToast.DispatchNotification(this, GetString(Resource.String.logteam) + " " + GetString(Resource.String.cantbeempty), Sound.Type.Error);
                                                saved = false;
                                                return saved;
                                            }
                                        }
                                        int rc = -1;
                                        WagonLoadPackets WagonDocket = new WagonLoadPackets();
                                        pgbar.Visibility = ViewStates.Visible;
                                        if (!AtDestination)
                                        {
                                            // At the loading point the average piece size must be
                                            // above 0 and at most 5. For example, 4.5 passes,
                                            // while 0 and 5.2 are rejected.
                                            if (AvgPcs <= 0 || AvgPcs > 5)
                                            {
                                                sound.PlayCustomSound(Sound.Type.Error);
                                                customToast.DispatchNotification(this, GetString(Resource.String.avgpcsize) + " " + GetString(Resource.String.cantbeempty), Sound.Type.Error);
                                                pgbar.Visibility = ViewStates.Gone;
                                                return saved;
                                            }
                                        }
                                        // The docket number is trimmed, upper-cased and stripped
                                        // of all non-alphanumeric characters, so " ab-12 3" is
                                        // sent as "AB123". The existing docket ID sent is the
                                        // loading one when present, otherwise the destination one,
                                        // which may be null for a first save.
                                        JObject reply = await
                                            WebService.AddUpdateWagonDocket(
                                                 Regex.Replace(txtdocket.Text.Trim().ToUpper(), "[^0-9a-zA-Z]+", ""),
                                                  txtcrew.Text,
                                                     SelectedPacket.ID.Value,
                                                     SelectedPacket.LogSpecificationID.Value,
                                                     logcount,
                                                     fmo.ID,
                                                     (SelectedPacket.LoadLocationDocketID.HasValue?
                                                        SelectedPacket.LoadLocationDocketID :
                                                        SelectedPacket.DestinationLocationDocketID) , 
                                                     SelectedFelldate.Date,
                                                     AtDestination, AvgPcs
                                                     );
                                        // The reply is read by key: rc is the result code and
                                        // WagonDocket is the saved docket. If rc is missing it
                                        // stays -1 and the save counts as failed.
                                        foreach (KeyValuePair<string, JToken> keypair in reply)
                                        {
                                            switch (keypair.Key)
                                            {
                                                case "rc":
                                                    rc = (int)keypair.Value;
                                                    break;
                                                case "WagonDocket":
                                                    WagonDocket = JsonConvert.DeserializeObject<WagonLoadPackets>(keypair.Value.ToString());
                                                    break;
                                            }
                                        }
                                        // On success the returned docket ID is stored only in the
                                        // empty slot for the current mode, so an existing ID is
                                        // kept. The OpID, forest owner and docket number are also
                                        // copied onto the packet in memory.
                                        if (rc == 0)
                                        {
                                            if (!AtDestination)
                                            {
                                                if (!SelectedPacket.LoadLocationDocketID.HasValue ||
                                                    SelectedPacket.LoadLocationDocketID == 0)
                                                    SelectedPacket.LoadLocationDocketID = WagonDocket.ID;
                                            }
                                            else
                                            {
                                                if (!SelectedPacket.DestinationLocationDocketID.HasValue ||
                                                    SelectedPacket.DestinationLocationDocketID == 0)
                                                    SelectedPacket.DestinationLocationDocketID = WagonDocket.ID;
                                            }
                                            SelectedPacket.OpID = WagonDocket.OpID;
                                            SelectedPacket.ForestOwnerID = fmo.ID;
                                            SelectedPacket.DocketNumber = txtdocket.Text.ToUpper();
                                        }
                                        if (rc == 0)
                                        {
                                            saved = true;
                                            lblOpid.Text = SelectedPacket.OpID;
                                            sound.PlayCustomSound(Sound.Type.Success);
                                            customToast.DispatchNotification(this, this.GetString(Resource.String.datasaved)??"", Sound.Type.Success);
                                        } else {
                                            sound.PlayCustomSound(Sound.Type.Error);
                                            // A failed save shows the raw result code as the toast
                                            // text.
                                            customToast.DispatchNotification(this, $"{rc}", Sound.Type.Error);
                                        }
                                        pgbar.Visibility = ViewStates.Gone;
                                    }
                                    else
                                    {
                                        sound.PlayCustomSound(Classes.Sound.Type.Error);
                                        customToast.DispatchNotification(this, GetString(Resource.String.fmo) + " " + GetString(Resource.String.cantbeempty), Sound.Type.Error);
                                    }
                                }
                                else
                                {
                                    sound.PlayCustomSound(Classes.Sound.Type.Error);
                                    customToast.DispatchNotification(this, GetString(Resource.String.fmo) + " " + GetString(Resource.String.cantbeempty), Sound.Type.Error);
                                }
                            }
                            else
                            {
                                sound.PlayCustomSound(Classes.Sound.Type.Error);
                                customToast.DispatchNotification(this, GetString(Resource.String.felldateisw) + " " + GetString(Resource.String.cantbeempty), Sound.Type.Error);
                            }
                        }
                        else
                        {
                            sound.PlayCustomSound(Classes.Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.logspeccantbeempty)??"", Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Classes.Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.docketcantbeempty)??"", Sound.Type.Error);
                    }
            }
            else
            {
                sound.PlayCustomSound(Classes.Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.submit) + " " + GetString(Resource.String.notselected), Sound.Type.Error);
            }
            return saved;
        }
        /// <summary>
        /// A photo needs a docket to attach to. If the packet has no loading-point docket, the
        /// docket is saved first and the photo is abandoned if that save fails.
        /// </summary>
        [Export("btnimageClicked")]
        public async void btnimageClicked(View v)
        {
            if (SelectedPacket != null)
            {
                if (SelectedPacket.ID > 0)
                {
                    if (!SelectedPacket.LoadLocationDocketID.HasValue ||
                        SelectedPacket.LoadLocationDocketID == 0)
                    {
                        bool saved = await saveDocket();
                        if (!saved) return;
                    }
                    if (SelectedPacket.LoadLocationDocketID > 0 || SelectedPacket.DestinationLocationDocketID > 0)
                    {
                        if (MainActivity.PermissionAllowed(this))
                        {
                            // The camera is asked to write a full-size image to tmp.jpg in the
                            // public Pictures folder. OnActivityResult reads that same path back,
                            // then deletes it.
                            Android.Net.Uri IMGuri = Android.Net.Uri.FromFile(new Java.IO.File(android.OS.Environment.GetExternalStoragePublicDirectory(android.OS.Environment.DirectoryPictures).AbsolutePath + "/" + "tmp.jpg"));
                            Intent intent = new Intent("android.media.action.IMAGE_CAPTURE");
                            intent.PutExtra(android.Provider.MediaStore.ExtraOutput, IMGuri);
                            // Uses request code 0, the same code the scanner uses.
                            StartActivityForResult(intent, 0);
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.permissiondenied) + " or " + GetString(Resource.String.enableintent), Sound.Type.Error);
                        }
                    }
                }
            }
        }
        [Export("btnfelldateClicked")]
        public void btnfelldateClicked(View v)
        {
            // A date after now is ignored, leaving both the stored fell date and the button text
            // unchanged.
            DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
            {
                if (time <= DateTime.Now)
                {
                    SelectedFelldate = time;
                    btnFellDate.Text = time.ToString("dd/MM/yyyy");
                }
            });
            frag.Show(SupportFragmentManager, DatePickerFragment.TAG);
        }
        /// <summary>
        /// Does nothing while PrincipalID is null or 0. Otherwise it replaces both FMOList and the
        /// spinner adapter, then selects the packet's current forest owner if it has one.
        /// </summary>
        private async void GetFMOList()
        {
            if (PrincipalID > 0)
            {
                pgbar.Visibility = ViewStates.Visible;
                FMOList = await WebService.GetPrincipalCompanies(PrincipalID.Value);
                List<CustomList> fmolst = new List<CustomList>();
                foreach (var fmo in FMOList)
                {
                    fmolst.Add(
                        new CustomList
                        {
                            ID = fmo.ID.Value,
                            Displaydata = new string[] { fmo.ShortName },
                            ItemType = CustomList.ListType.ScanMode
                        }
                        );
                }
                // The spinner rows are built in FMOList order, which is why FMOList.IndexOf can be
                // used directly as a spinner position.
                var adapter = new LstAdapter(this, fmolst);
                cmbFmo.Adapter = adapter;
                if (SelectedPacket != null && SelectedPacket.ForestOwnerID > 0)
                {
                    var fmopos = FMOList.IndexOf(FMOList.Where(f => f.ID == SelectedPacket.ForestOwnerID).FirstOrDefault());
                    cmbFmo.SetSelection(fmopos);
                }
                pgbar.Visibility = ViewStates.Gone;
            }
        }
        [Export("Scan")]
        public void Scan(View v)
        {
            Intent i = new Intent(this, typeof(Scale_ScannerActivity));
            StartActivityForResult(i, 0);
        }
        /// <summary>
        /// Scanner and camera both return here with request code 0, so they are told apart by the
        /// result. A non-blank QRString extra is a scanned docket number, with spaces removed and
        /// upper-cased. Any other OK result is treated as a camera capture.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                if (data != null)
                {
                    if (data.HasExtra("QRString"))
                    {
                        string code = data.GetStringExtra("QRString");
                        if (!string.IsNullOrWhiteSpace(code))
                        {
                            txtdocket.Text = code.Replace(" ", "").ToUpper();
                            return;
                        }
                    }
                }
                Java.IO.File folder = android.OS.Environment.GetExternalStoragePublicDirectory(android.OS.Environment.DirectoryPictures);
                string tmpImg = folder?.ToString() + "/" + "tmp.jpg";
                Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options() { InPurgeable = true };
                // If no image can be decoded from tmp.jpg, the method returns before uploading and
                // does not delete the file.
                Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeFile(tmpImg, options);
                if (bitmap == null)
                    return;
                byte[] bitmapData;
                using (var stream = new MemoryStream())
                {
                    // The image is re-encoded as JPEG at quality 30 before upload, making it
                    // smaller to send.
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 30, stream);
                    bitmapData = stream.ToArray();
                }
                // The photo is attached to the loading-point docket when that ID has a value,
                // otherwise to the destination docket.
                var ret = await WebService.UploadLogDocketImage(SelectedPacket.LoadLocationDocketID.HasValue?
                    SelectedPacket.LoadLocationDocketID.GetValueOrDefault():
                    SelectedPacket.DestinationLocationDocketID.Value,
                    SelectedPacket.DocketNumber, 1, bitmapData);
                // The button thumbnail is updated only when the upload returns 0. The temporary
                // file is deleted either way.
                if (ret == 0)
                {
                    Bitmap mBitmap = BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length).Copy(Bitmap.Config.Argb8888, true);
                    Bitmap scaled = Bitmap.CreateScaledBitmap(mBitmap, 80, 80, false);
                    btnimage.SetImageBitmap(scaled);
                }
                new Java.IO.File(tmpImg).Delete();
            }
        }
        /// <summary>
        /// Back first closes an open navigation drawer and leaves the screen only when the drawer
        /// is already closed.
        /// </summary>
        public override void OnBackPressed()
        {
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
        /// Date picker dialog that opens on today and passes the chosen date to the callback given
        /// to NewInstance.
        /// </summary>
        public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
        {
            /// <summary>
            /// Starts as an empty delegate, so a fragment made without NewInstance can still call
            /// it without a null check.
            /// </summary>
            Action<DateTime> _dateSelectedHandler = delegate { };
            public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected)
            {
                DatePickerFragment frag = new DatePickerFragment();
                frag._dateSelectedHandler = onDateSelected;
                return frag;
            }
            /// <summary>
            /// Fragment tag used when the picker is shown; it evaluates to "X:DATEPICKERFRAGMENT".
            /// </summary>
            public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                DateTime currently = DateTime.Now;
                DatePickerDialog dialog = new DatePickerDialog(Activity,
                this,
                currently.Year,
                currently.Month-1,
                currently.Day);
                return dialog;
            }

            public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                // Converts the zero-based month back, so a picked month of 2 becomes March. The
                // time of day is midnight, which always passes the caller's not-after-now check
                // for today.
                DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
                _dateSelectedHandler(selectedDate);
            }
        }
    }
}
