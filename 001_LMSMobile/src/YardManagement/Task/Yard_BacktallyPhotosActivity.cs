/*
 * Shows the photos attached to the backtally target row (Yard_BacktallyActivity.TargetRowID) and
 * lets the user add, reorder and delete them. The static Imgs list holds the ItemPhoto records,
 * which survive activity recreation and are shared with the adapter. GetImgs fills Imgs from the
 * web service only while it is empty, and bindImgs projects the active photos into the thumbnails
 * list that BtImageListAdapter and BTImgCsimpleCallback index by adapter position. New camera
 * photos are uploaded at once in OnActivityResult and appended. Drags and deletes only change
 * local state until btnFinishClicked sends the final order and the deactivations in one call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Com.Tubb.Smrv;
using LMSMobile.Classes;
using LMSShared.Model;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json.Linq;
using Java.IO;
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;

using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Xamarin.Essentials;

namespace LMSMobile.YardManagement.Task
{
    /// <summary>
    /// Portrait is fixed in the manifest attribute, so recreation with a saved state comes from
    /// other configuration changes or process restore.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true)]
    public class Yard_BacktallyPhotosActivity : AppCompatActivity
    {
        DrawerLayout drawerLayout;
        SwipeMenuRecyclerView rowImgs;
        public Sound sound = new Sound();
        public CustomToast customToast = new CustomToast();
        ProgressBar pgBar;
        CommonHeader ch;
        ItemTouchHelper itemTouchHelper;
        /// <summary>
        /// Display order of the list; the adapter and the drag callback index it directly by
        /// adapter position, and btnFinishClicked numbers packets from this order.
        /// </summary>
        public List<RowImageThumbNails> thumbnails = new List<RowImageThumbNails>();
        /// <summary>
        /// Static, so every instance of this activity and BtImageListAdapter share it, and nothing
        /// in this file clears it between visits.
        /// </summary>
        public static List<ItemPhoto> Imgs = new List<ItemPhoto>();

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_YardBacktallyPhotos);
            pgBar = FindViewById<ProgressBar>(Resource.Id.pgBar);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            ch = new CommonHeader(this, MainActivity.CurrentUser.LocationFullName, drawerLayout, false,false);
            rowImgs = FindViewById<SwipeMenuRecyclerView>(Resource.Id.rowImgs);
            // A fresh start may fetch from the server, while a recreated activity rebuilds its
            // thumbnails from the static Imgs already in memory.
            if (savedInstanceState == null)
            {
                GetImgs();
            }
            else
            {
                    bindImgs();

            }
        }

        public override async void OnBackPressed()
        {
                // Only Changed flags on Imgs are checked here, and leaving needs the user to pick
                // the goback label; choosing cancel keeps the activity open.
                if (Imgs.Any(img => img.Changed))
                {
                    if (await DisplayCustomDialog("", GetString(Resource.String.savechangesmessage), GetString(Resource.String.goback), GetString(Resource.String.cancel)) == GetString(Resource.String.goback))
                    {
                        base.OnBackPressed();
                    }
                }
                else
                    base.OnBackPressed();
        }

        async void GetImgs()
        {
            try
            {
                // Fetches only when nothing is loaded yet, so photos loaded earlier are reused as
                // they are.
                if (Imgs == null || Imgs.Count == 0)
                {
                    pgBar.Visibility = ViewStates.Visible;
                    Imgs = await WebService.GetItemImagesById(Yard_BacktallyActivity.TargetRowID, 4);

                    bindImgs();
                    pgBar.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, "error getting images " + ex.Message, Sound.Type.Error);
            }
        }

        public void bindImgs()
        {
            thumbnails = new List<RowImageThumbNails>();
            // A null Active counts as false through GetValueOrDefault, so only explicitly active
            // photos with bytes get a row. Deactivated photos stay in Imgs for btnFinishClicked
            // but drop out of the list.
            foreach (ItemPhoto img in Imgs.Where(i => i.Active.GetValueOrDefault() && i.Photo != null))
            {
                Bitmap bitmap = BitmapFactory.DecodeByteArray(img.Photo, 0, img.Photo.Length);
                Bitmap imgthumb = null;
                // Server photos (ID above 0) already hold small bytes (see OnActivityResult) and
                // are shown as decoded. Others are cut to 10% per side, e.g. 2000x1500 becomes
                // 200x150.
                if (img.ID > 0)
                {
                    imgthumb = bitmap;
                }
                else
                    imgthumb = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * 0.1), (int)(bitmap.Height * 0.1), true);
                // Position keeps the 1-based PacketNumber from load time, which OnMove compares
                // against to decide whether a row really moved.
                thumbnails.Add(new RowImageThumbNails()
                {
                    LogImageId = img.ID ?? 0,
                    Active = img.Active ?? true,
                    Changed = img.Changed,
                    Position = img.PacketNumber ?? 0,
                    ThumbNail = imgthumb,
                    DateTaken = img.DateTaken ?? DateTime.Now,
                    NewId = img.NewId ?? ""
                });
            }

            // This only ever turns the header's back check on, never off.
            if (!ch.IsBackCheckNeeded)
            {
                if (Imgs.Any(img => img.Changed))
                {
                    ch.IsBackCheckNeeded = true;
                }
            }

            // A new adapter on every bind; it reads thumbnails live, so swapping the list
            // afterwards changes what it shows.
            rowImgs.SetAdapter(new BtImageListAdapter(this));
            rowImgs.SetLayoutManager(new LinearLayoutManager(this));
            BTImgCsimpleCallback savetoQueueRowCsimpleCallback = new BTImgCsimpleCallback(this);
            // The helper attached on the first bind stays attached to rowImgs. Later binds only
            // replace the field with a helper that is not attached to anything.
            if (itemTouchHelper == null)
            {
                itemTouchHelper = new ItemTouchHelper(savetoQueueRowCsimpleCallback);
                itemTouchHelper.AttachToRecyclerView(rowImgs);
            }
            else
                itemTouchHelper = new ItemTouchHelper(savetoQueueRowCsimpleCallback);
        }

        [Java.Interop.Export("btnAddImageClicked")]
        public void btnAddImageClicked(View v)
        {
            if (MainActivity.PermissionAllowed(this))
            {
                // The camera writes its full-size picture to a fixed tmp.jpg in public Pictures.
                // OnActivityResult reads that same path back and deletes it.
                Java.IO.File androidfile = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath + "/tmp.jpg");
                Uri uri = Uri.FromFile(androidfile);
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, uri);
                // Request code 0 is not checked in OnActivityResult, which treats any OK result as
                // a capture.
                StartActivityForResult(intent, 0);
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.photoperm) + " or " + GetString(Resource.String.storagedenied), Sound.Type.Error);
            }
        }

        protected override async void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Android.Content.Intent data)
        {
            if (resultCode == Result.Ok)
            {
                var SDCard = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures);
                string tmpImg = (SDCard)?.ToString() + "/tmp.jpg";
                var options = new BitmapFactory.Options();
                // The result intent is not used; the photo is read back from tmp.jpg. If decoding
                // fails, the method returns before uploading.
                Bitmap origbp = BitmapFactory.DecodeFile(tmpImg, options);
                if (origbp == null)
                    return;
                byte[] bytes = null;
                // ScaleImage caps the size, then JPEG quality 30 keeps the upload small.
                Bitmap bp = ScaleImage(origbp);
                using (var ms = new MemoryStream())
                {
                    bp.Compress(Bitmap.CompressFormat.Jpeg, 30, ms);
                    bytes = ms.ToArray();
                }

                if (Imgs == null)
                {
                    Imgs = new List<ItemPhoto>();
                }

                ItemPhoto tmp = new ItemPhoto()
                {
                    Photo = bytes,
                    Active = true,
                    Changed = false,
                    PacketNumber = Imgs.Count + 1,
                    DateTaken = DateTime.Now
                };
                List<ItemPhoto> img = new List<ItemPhoto> { tmp };
                // The single photo is sent to the server right away, not at Finish.
                JObject returncode = await WebService.UploadBacktallyImage(img, Yard_BacktallyActivity.TargetRowID, Yard_BacktallyActivity.TaskID);
                int success = -1;
                int loggedImgid = 0;
                if (returncode != null)
                {
                    // Keys match case-insensitively. success stays -1 unless a returncode value
                    // arrives, and only 0 counts as success. The continue inside the switch moves
                    // on to the next key.
                    foreach (var attributeKeys in returncode)
                    {
                        switch (attributeKeys.Key.ToLower())
                        {
                            case "returncode":
                                if (attributeKeys.Value == null) continue;
                                success = (int)attributeKeys.Value;
                                break;
                            case "imageid":
                                if (attributeKeys.Value != null)
                                    loggedImgid = (int)attributeKeys.Value;
                                break;
                        }
                    }
                }

                if (success == 0)
                {
                    // The stored copy gets the server ID and a 10% thumbnail as its Photo. Because
                    // ID is now above 0, a later bindImgs shows these bytes without scaling them
                    // again.
                    tmp.ID = loggedImgid;
                    Bitmap bitMap = Bitmap.CreateScaledBitmap(origbp, (int)(origbp.Width * 0.1), (int)(origbp.Height * 0.1), true);
                    using (var ms = new MemoryStream())
                    {
                        bitMap.Compress(Bitmap.CompressFormat.Jpeg, 30, ms);
                        bytes = ms.ToArray();
                    }
                    tmp.Photo = bytes;
                    Imgs.Add(tmp);
                    // Only a successful upload reaches the list; on any other code nothing is
                    // added locally.
                    bindnewImgs(bitMap, loggedImgid);
                }
                // The temp file is deleted whether or not the upload succeeded.
                new Java.IO.File(tmpImg).Delete();
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        private Bitmap ScaleImage(Bitmap image)
        {
            // width is a double so that height / width divides in floating point rather than as
            // integers.
            double width = image.Width;
            int height = image.Height;
            int newWidth = 0;
            int newHeight = 0;
            if (width > 2000 || height > 1500)
            {
                // A wide image is capped at width 2000, e.g. 4000x3000 gives ratio 0.75 and
                // becomes 2000x1500. A tall image is capped at height 1500, e.g. 3000x4000 gives
                // 1125x1500.
                if (width > 2000 && width >= height)
                {
                    double ratio = height / width;
                    newWidth = 2000;
                    newHeight = (int)(newWidth * ratio);
                }
                else if (height > 1500 && height >= width)
                {
                    double ratio = width / height;
                    newHeight = 1500;
                    newWidth = (int)(newHeight * ratio);
                }
                else
                {
                    // Reached when only the non-dominant limit is exceeded, e.g. 1800x1600, and
                    // the image is then returned unscaled.
                    return image;
                }

                return Bitmap.CreateScaledBitmap(image, newWidth, newHeight, true);
            }
            return image;
        }

        public void bindnewImgs(Bitmap newbitMap, int newimageid)
        {
            // Appends one row without rebuilding the rest. Imgs.Count after the Add equals the
            // PacketNumber just given, so Position matches it.
            RowImageThumbNails vm = new RowImageThumbNails() { LogImageId = newimageid, Active = true, Changed = false, Position = Imgs.Count, ThumbNail = newbitMap, DateTaken = DateTime.Now, NewId = "" };
            thumbnails.Add(vm);
            rowImgs.SetAdapter(new BtImageListAdapter(this));
            rowImgs.SetLayoutManager(new LinearLayoutManager(this));
            BTImgCsimpleCallback savetoQueueRowCsimpleCallback = new BTImgCsimpleCallback(this);
            if (itemTouchHelper == null)
            {
                itemTouchHelper = new ItemTouchHelper(savetoQueueRowCsimpleCallback);
                itemTouchHelper.AttachToRecyclerView(rowImgs);
            }
            else
                itemTouchHelper = new ItemTouchHelper(savetoQueueRowCsimpleCallback);
        }

        [Java.Interop.Export("btnFinishClicked")]
        public async void btnFinishClicked(View v)
        {
            // A visible progress bar doubles as a busy flag, so a second tap while saving is
            // ignored.
            if (pgBar.Visibility != ViewStates.Visible)
            {
                pgBar.Visibility = ViewStates.Visible;
                List<ItemPhoto> img = new List<ItemPhoto>();
                // If any server photo was moved, every server photo is sent with Changed true, so
                // the whole order is rewritten. PacketNumber is the 1-based display index, and
                // rows with LogImageId 0 still use up an index: [5, 0, 7] sends 5 as 1 and 7 as 3.
                bool anyorderchanged = thumbnails.Any(t => t.LogImageId > 0 && t.Changed);
                for (int i = 1; i <= thumbnails.Count; i++)
                {
                    var data = thumbnails[i - 1];
                    if (data.LogImageId > 0)
                        img.Add(new ItemPhoto() { ID = data.LogImageId, PacketNumber = i, Active = true, Changed = anyorderchanged });
                }

                // Deleted server photos are sent as deactivations; only an explicit false matches,
                // not null.
                foreach (ItemPhoto im in Imgs.Where(i => i.Active == false))
                {
                    img.Add(new ItemPhoto() { ID = im.ID, Active = im.Active, Changed = true });
                }

                int returncode = await WebService.UpdateLogBacktallyImages(img);
                pgBar.Visibility = ViewStates.Gone;
                // Zero or a negative code counts as success and closes the activity; a positive
                // code keeps it open behind an error dialog.
                if (returncode <= 0)
                {
                    Finish();
                }
                else
                    await DisplayCustomDialog(GetString(Resource.String.error), GetString(Resource.String.tryagain), GetString(Resource.String.ok));
            }
        }

        /// <summary>
        /// Returns a task that completes with the label of the button tapped, which lets callers
        /// compare against the label they passed. A negative button is added only for a non-blank
        /// label.
        /// </summary>
        public Task<string> DisplayCustomDialog(string dialogTitle, string dialogMessage, string dialogPositiveBtnLabel, string dialogNegativeBtnLabel = "")
        {
            var tcs = new TaskCompletionSource<string>();

            var builder = new Android.App.AlertDialog.Builder(this);

            builder.SetTitle(dialogTitle);
            builder.SetMessage(dialogMessage);
            builder.SetPositiveButton(dialogPositiveBtnLabel, (senderAlert, args) =>
            {
                tcs.SetResult(dialogPositiveBtnLabel);
            });
            if (!string.IsNullOrWhiteSpace(dialogNegativeBtnLabel))
            {
                builder.SetNegativeButton(dialogNegativeBtnLabel, (senderAlert, args) =>
                {
                    tcs.SetResult(dialogNegativeBtnLabel);
                });
            }
            builder.Create().Show();

            return tcs.Task;
        }
    }

    public class BTImgCsimpleCallback : ItemTouchHelper.SimpleCallback
    {
        Yard_BacktallyPhotosActivity _context;
        /// <summary>
        /// Drag is allowed in all four directions; swipe flags are 0, so OnSwiped is never needed.
        /// </summary>
        public BTImgCsimpleCallback(Yard_BacktallyPhotosActivity context) : base(ItemTouchHelper.Up | ItemTouchHelper.Down | ItemTouchHelper.Left | ItemTouchHelper.Right, 0)
        {
            _context = context;
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // Moves the dragged entry in thumbnails, then marks each of the two rows changed when
            // its new index differs from its original Position minus 1. Example: Position 1
            // dragged from 0 to 2 gives 0 != 2, so Changed is true; dragging it back to 0 clears
            // it.
            int taskposition = viewHolder.AdapterPosition;
            int targetposition = target.AdapterPosition;
            RowImageThumbNails task = _context.thumbnails[taskposition];
            RowImageThumbNails target1 = _context.thumbnails[targetposition];
            _context.thumbnails.RemoveAt(taskposition);
            _context.thumbnails.Insert(targetposition, task);

            int oldposition = 0;
            if (task.Position > 0)
                oldposition = task.Position - 1;
            task.Changed = oldposition != targetposition;

            int oldposition1 = 0;
            if (target1.Position > 0)
                oldposition1 = target1.Position - 1;
            // The target is checked against the dragged row's old index, which is its new index
            // for a move of one step.
            target1.Changed = oldposition1 != taskposition;

            recyclerView.GetAdapter().NotifyItemMoved(taskposition, targetposition);
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
        }
    }

    public class BtImageListAdapter : RecyclerView.Adapter
    {
        private readonly Yard_BacktallyPhotosActivity _context;
        public bool IsBusy { get; set; }
        public BtImageListAdapter(Yard_BacktallyPhotosActivity context)
        {
            _context = context;
        }

        public override int ItemCount => _context.thumbnails.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            BTImgListViewHolder vh = (BTImgListViewHolder)holder;

            // The tag holds "LogImageId,NewId" so the click handler can find the row by its values
            // instead of a position that may have shifted.
            vh.btnDelete.Tag = _context.thumbnails[position].LogImageId.ToString() + "," + _context.thumbnails[position].NewId;
            // Removing before adding keeps a recycled holder from firing the handler more than
            // once per click.
            vh.btnDelete.Click -= BtnDelete_Click;
            vh.btnDelete.Click += BtnDelete_Click;
            vh.ImgView.SetImageBitmap(_context.thumbnails[position].ThumbNail);
        }

        // Event handler for what action should be taken when the "button" is being clicked
        private async void BtnDelete_Click(object sender, EventArgs e)
        {
            if (sender is Button btnDelete)
            {
                string[] imgid = btnDelete.Tag.ToString().Split(',');
                if (await _context.DisplayCustomDialog("", "Are you sure you'd like to delete this image?", "Confirm", "Cancel") == "Confirm")
                {
                    try
                    {
                        // Both parts of the tag must match, since rows not yet on the server all
                        // share LogImageId 0 and differ only by NewId.
                        RowImageThumbNails img = _context.thumbnails.Where(i => i.LogImageId == Convert.ToInt32(imgid[0]) && i.NewId == imgid[1]).FirstOrDefault();
                        if (Yard_BacktallyPhotosActivity.Imgs != null)
                        {
                            // A server photo is kept in Imgs but marked inactive and changed, so
                            // bindImgs hides it and btnFinishClicked sends its deactivation.
                            // Local-only entries are simply removed.
                            if (img.LogImageId > 0)
                            {
                                var imag = Yard_BacktallyPhotosActivity.Imgs.Where(im => im.ID == img.LogImageId).FirstOrDefault();
                                if (imag != null)
                                {
                                    imag.Changed = true;
                                    imag.Active = false;
                                }
                            }
                            else
                                Yard_BacktallyPhotosActivity.Imgs.RemoveAll(i => i.ID == Convert.ToInt32(imgid[0]) && i.NewId == imgid[1]);
                        }
                        _context.thumbnails.Remove(img);
                        // bindImgs rebuilds thumbnails from Imgs, so the removal above must
                        // already be reflected there. The shown order and Changed flags are kept.
                        List<RowImageThumbNails> kept = _context.thumbnails;
                        // bindImgs also installs a new adapter and sets the back check when any
                        // photo has changed. That adapter reads _context.thumbnails on each call,
                        // so after the next line it serves the kept list.
                        _context.bindImgs();
                        _context.thumbnails = kept;
                    }
                    catch (Exception ex)
                    {
                        _context.customToast.DispatchNotification(_context, ex.Message, Sound.Type.Error);
                    }
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            => new BTImgListViewHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.listitem_btimg, parent, false));
    }

    class BTImgListViewHolder : RecyclerView.ViewHolder
    {
        //Declare value to be used for later
        //To be specified for each particular row layout

        public readonly Button btnDelete;
        public readonly SwipeHorizontalMenuLayout Sml;
        public readonly ImageView ImgView;

        /// <summary>
        /// Looks up the row's views once per holder and sets the localized delete label.
        /// </summary>
        public BTImgListViewHolder(View itemView) : base(itemView)
        {
            Sml = itemView.FindViewById<SwipeHorizontalMenuLayout>(Resource.Id.sml);
            btnDelete = itemView.FindViewById<Button>(Resource.Id.btnDelete);
            btnDelete.Text = itemView.Context.GetString(Resource.String.delete);
            ImgView = itemView.FindViewById<ImageView>(Resource.Id.imgView);
        }
    }

    /// <summary>
    /// Per-row view model built from ItemPhoto. LogImageId is 0 for photos without a server ID, and
    /// Position is the 1-based packet number at load time.
    /// </summary>
    public class RowImageThumbNails
    {
        public int LogImageId { get; set; }
        public bool Active { get; set; }
        public int Position { get; set; }
        public bool Changed { get; set; }
        public Bitmap ThumbNail { get; set; }
        public DateTime DateTaken { get; set; }
        /// <summary>
        /// Together with LogImageId this forms the delete button's tag; empty for photos added in
        /// this screen.
        /// </summary>
        public String NewId { get; set; }
    }

}
