/*
 * Shows one docket's details and its photo packets, and lets the user add photos by camera.
 * OnResume fetches the docket from the web service, and binddata fills the detail list and a
 * horizontal row of packet tiles ending in a "+" tile. Tapping a packet tile fills a second row
 * with that packet's photos via bindpacketimages. Tapping a "+" tile in either row records a
 * target packet number and whether it is a new packet, then starts the camera. OnActivityResult
 * compresses and uploads the shot, appends it to the local packet list and rebuilds whichever row
 * the upload belongs to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using AndroidX.Core.View;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.DrawerLayout.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;

using Java.IO;

using Newtonsoft.Json;

using LMSMobile.Classes;
using LMSShared.Classes;
using LMSShared.Model;
using Java.Lang;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Docket_ImageDocketDetailsActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private ProgressBar pgbar;
        /// <summary>
        /// Starts as an empty instance so fields can be read before the first fetch replaces it in
        /// OnResume.
        /// </summary>
        private DocketInfoWithLogRanges DocketInfo = new DocketInfoWithLogRanges();
        /// <summary>
        /// Docket to show, read from the "data" intent extra; 0 when the extra is absent.
        /// </summary>
        int docketId;
        RecyclerView packetlist;
        RecyclerView packetimgslist;
        /// <summary>
        /// Packet number the next captured photo is uploaded under, set just before the camera is
        /// started.
        /// </summary>
        int noofpackets;
        /// <summary>
        /// True when the photo starts a new packet, so the packet row is rebuilt after upload;
        /// false rebuilds only the selected packet's photo row.
        /// </summary>
        bool NewPacketAdded;
        ListView lstDockets;
        /// <summary>
        /// Packet whose photos fill the second row; null until a packet tile is tapped.
        /// </summary>
        DocketPacket SelectedPacket;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CreateDocketImageLayout);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.progressLoading);
            CommonHeader cheader = new CommonHeader(this, GetString(Resource.String._Docket), drawerLayout, false, false);
            lstDockets = FindViewById<ListView>(Resource.Id.dockets);
            docketId = Intent.GetIntExtra("data", 0);
            var contentLayout = FindViewById<LinearLayout>(Resource.Id.CrtDocketImgDetailsContent);
            // Both rows are built in code rather than in the layout and appended in this order, so
            // packets sit above their photos.
            packetlist = new RecyclerView(this) { HasFixedSize = true };
            packetimgslist = new RecyclerView(this) { HasFixedSize = true };
            LinearLayoutManager layoutmanager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            LinearLayoutManager layoutmanagerpktimgs = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            packetlist.SetLayoutManager(layoutmanager);
            packetimgslist.SetLayoutManager(layoutmanagerpktimgs);
            contentLayout.AddView(packetlist);
            contentLayout.AddView(packetimgslist);
        }
        protected override async void OnResume()
        {
            base.OnResume();
            pgbar.Visibility = ViewStates.Visible;
            // OnResume runs on every return to the activity, so the docket and its thumbnails are
            // fetched again each time.
            DocketInfo = await WebService.GetDocketImagesThumbNails(docketId);
            binddata();
            pgbar.Visibility = ViewStates.Gone;
        }
        private void binddata()
        {
            List<CustomList> data = new List<CustomList>();
            // DocketPackets holds one entry per photo, so a packet number can repeat; only its
            // first occurrence becomes a tile. Example: entries numbered 1, 1, 2 give tiles
            // "packet1", "packet2" and "+".
            if (DocketInfo.DocketPackets != null && DocketInfo.DocketPackets.Count() > 0)
            {
                foreach (var pkt in DocketInfo.DocketPackets)
                {
                    if (!data.Any(p => p.ID == pkt.PacketNumber))
                    {
                        data.Add(new CustomList
                        {
                            ID = pkt.PacketNumber,
                            Displaydata = new string[] { GetString(Resource.String.packet) + pkt.PacketNumber, "" },
                            ItemType = CustomList.ListType.Docketphotolist
                        });
                    }
                }
            }
            // The trailing "+" tile has ID 0 and a single display string, which the click handler
            // uses to tell it apart from real packets.
            data.Add(new CustomList
            {
                ID = 0,
                Displaydata = new string[] { "+" },
                ItemType = CustomList.ListType.Docketphotolist
            });
            var packetadapter = new RecyclerViewAdapter(data);
            packetadapter.ItemClick += Packetlistadapter_ItemClick;
            packetlist.SetAdapter(packetadapter);
            // Each detail row pairs a localized label with its value; numeric values are converted
            // with ToString.
            List<CustomList> lstdockets = new List<CustomList> {
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.DocketNumber)+":",DocketInfo.DocketNumber},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.Logs)+":",DocketInfo.LogCount.ToString()},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.Principal)+":",DocketInfo.Principal},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.Carrier)+":",DocketInfo.Carrier},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.Truck)+":",DocketInfo.Truck},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.LogSpecification)+":",DocketInfo.LogSpecification},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.LogUOM)+":",DocketInfo.UOM},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.NetWeight)+":",DocketInfo.NetWeight.ToString()},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.Rate)+" %:",DocketInfo.ScaleRate.ToString()},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.FellingDate)+":",DocketInfo.FellDate},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.YardName)+":",DocketInfo.YardName},
                    ItemType=CustomList.ListType.LogLookup
                },
                new CustomList {
                    Displaydata=new string[] { GetString(Resource.String.RowName)+":",DocketInfo.RowName},
                    ItemType=CustomList.ListType.LogLookup
                }
            };
            var lsadapter = new LstAdapter(this, lstdockets);
            lstDockets.Adapter = lsadapter;
        }
        private void Packetlistadapter_ItemClick(object sender, RecyclerViewAdapterClickEventArgs e)
        {
            // Item clicks are ignored until a fetch has produced a packet list.
            if (DocketInfo != null && DocketInfo.DocketPackets != null && e.Position >= 0)
            {
                var adapter = sender as RecyclerViewAdapter;
                if (adapter != null)
                {
                    var pkt = adapter.GetItem(e.Position);
                    if (pkt.Displaydata[0] != "+")
                    {
                        // Hands the tapped packet number to the adapter's selectedpkt and redraws
                        // the row so it can reflect the choice.
                        adapter.selectedpkt = pkt.ID;
                        adapter.NotifyDataSetChanged();
                        // Any entry with the tapped number serves, since bindpacketimages only
                        // uses its PacketNumber.
                        SelectedPacket = DocketInfo.DocketPackets.Where(d => d.PacketNumber == pkt.ID).FirstOrDefault();
                        bindpacketimages();
                        return;
                    }
                    // The new packet gets the next number after the count of distinct packet
                    // numbers. Example: entries numbered 1, 1, 2 have two distinct numbers, so the
                    // photo goes to packet 3.
                    noofpackets = DocketInfo.DocketPackets.DistinctBy(d => d.PacketNumber).Count() + 1;
                    NewPacketAdded = true;
                    takeImage();
                }
            }
        }
        private void bindpacketimages()
        {
            List<CustomList> data = new List<CustomList>();
            // Entries without photo bytes are skipped. Each remaining photo is stored as Base64 in
            // the second display string, and the preview decodes it again from there.
            foreach (var e in DocketInfo.DocketPackets.Where(p => p.PacketNumber == SelectedPacket.PacketNumber && p.Photo != null && p.Photo.Length > 0))
            {
                data.Add(new CustomList
                {
                    ID = e.PacketNumber,
                    Displaydata = new string[] { "", Convert.ToBase64String(e.Photo) },
                    ItemType = CustomList.ListType.Docketphotolist
                });
            }
            data.Add(new CustomList
            {
                ID = 0,
                Displaydata = new string[] { "+" },
                ItemType = CustomList.ListType.Docketphotolist
            });
            var packetimgsadapter = new RecyclerViewAdapter(data);
            packetimgsadapter.ItemClick += Packetimgslistadapter_ItemClick; ;
            packetimgslist.SetAdapter(packetimgsadapter);
        }
        private void Packetimgslistadapter_ItemClick(object sender, RecyclerViewAdapterClickEventArgs e)
        {
            // A photo can only be previewed or added once a real packet has been selected.
            if (DocketInfo != null && DocketInfo.DocketPackets != null && SelectedPacket != null && SelectedPacket.PacketNumber > 0)
            {
                var adapter = sender as RecyclerViewAdapter;
                if (adapter != null)
                {
                    var data = adapter.GetItem(e.Position);
                    // Photo tiles carry the packet number as ID plus two display strings; the "+"
                    // tile has ID 0 and one string, so it falls through to capturing.
                    if (data.ID > 0 && data.Displaydata.Length > 1)
                    {
                        Android.Widget.LinearLayout myLayout = new Android.Widget.LinearLayout(this);
                        myLayout.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.MatchParent, Android.Widget.LinearLayout.LayoutParams.WrapContent);
                        myLayout.Orientation = Orientation.Vertical;
                        var linearLayout = myLayout;
                        LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.MatchParent, Android.Widget.LinearLayout.LayoutParams.WrapContent);
                        lp.SetMargins(0, 0, 0, 0);
                        ImageView preimg = new ImageView(this);
                        // Rebuilds the full-size bitmap from the Base64 text held by the tile, so
                        // the preview needs no further service call.
                        byte[] decode = Convert.FromBase64String(data.Displaydata[1]);
                        Bitmap bitmap = BitmapFactory.DecodeByteArray(decode, 0, decode.Length);
                        preimg.SetImageBitmap(bitmap);
                        linearLayout.AddView(preimg, lp);
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
                        builder.SetTitle("Image Preview");
                        builder.SetCancelable(true);
                        builder.SetView(linearLayout);
                        builder.SetNegativeButton("OK", (senderAlert, args) => { return; });
                        builder.Create().Show();
                        return;
                    }
                    // A photo added here joins the selected packet under its existing number.
                    noofpackets = SelectedPacket.PacketNumber;
                    NewPacketAdded = false;
                    takeImage();
                }
            }
        }
        private void takeImage()
        {
            if (MainActivity.PermissionAllowed(this))
            {
                // The camera writes its shot to a fixed tmp.jpg in the public Pictures folder, and
                // OnActivityResult reads the same path back.
                var uri = Android.Net.Uri.FromFile(new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath + "/tmp.jpg"));
                var intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, uri);
                StartActivityForResult(intent, 0);
            }
            else
                Toast.MakeText(this, GetString(Resource.String.CameraAccess) + " or " + GetString(Resource.String.StorageAccess), ToastLength.Long).Show();
        }
        protected async override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled capture leaves the state unchanged; the request code is not checked,
            // because this activity starts only the one request.
            if (resultCode == Result.Ok)
            {
                string tmpImg = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures) + "/tmp.jpg";
                var options = new BitmapFactory.Options { InPurgeable = true };
                var imgBitmap = BitmapFactory.DecodeFile(tmpImg, options);
                // Nothing is uploaded if the file could not be decoded into a bitmap.
                if (imgBitmap == null)
                    return;
                byte[] bitmapData;
                using (var stream = new MemoryStream())
                {
                    // Re-encodes as JPEG at quality 30 to shrink the upload.
                    imgBitmap.Compress(Bitmap.CompressFormat.Jpeg, 30, stream);
                    bitmapData = stream.ToArray();
                }
                var isuploaded = await WebService.UploadLogDocketImage(docketId, DocketInfo.DocketNumber, noofpackets, bitmapData);
                // A return of 0 is taken as success: only then is the photo added to the local
                // list and shown without waiting for a new fetch.
                if (isuploaded == 0)
                {
                    DocketInfo.DocketPackets.Add(new DocketPacket { PacketNumber = noofpackets, Photo = bitmapData });
                    if (NewPacketAdded)
                        binddata();
                    else
                        bindpacketimages();
                }
                // The temporary file is removed whether or not the upload succeeded.
                new Java.IO.File(tmpImg).Delete();
            }
        }
        public override void OnBackPressed()
        {
            // Back first closes an open navigation drawer and only leaves the activity when the
            // drawer is already closed.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
                return;
            }
            base.OnBackPressed();
        }
    }
}
