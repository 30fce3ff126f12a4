/*
 * Shows one inspection row, lets the user attach camera photos, and records a pass or fail for the
 * row with a comment and a wash flag. OnCreate builds the header and a horizontal photo strip.
 * OnResume loads the row from WebService through bindData. Photos come back through
 * OnActivityResult and are kept as compressed JPEG bytes in Imgs. Pass confirms through
 * DisplayCustomDialog. Fail opens a reason screen, and its reason is read back from the UserInfo
 * preferences when that screen returns. Both outcomes go through sendResult, which uploads the row
 * and the photos and then rebinds the labels to show the outcome.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using System.IO;
using AndroidNetUri = Android.Net.Uri;
using AndroidXInputMethodManager = Android.Views.InputMethods.InputMethodManager;
using AndroidXSoftInputFlags = Android.Views.InputMethods.HideSoftInputFlags;
using JavaIOFile = Java.IO.File;
using AndroidEnvironment = Android.OS.Environment;
using System.Linq;
using Android.Content;
using Android.Provider;
using Android.Runtime;
using Environment = Android.OS.Environment;
using ToastLength = Android.Widget.ToastLength;
using AlertDialog = Android.App.AlertDialog;


namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RowInspectionActivity : AppCompatActivity
    {
        /// <summary>
        /// Starts empty and is replaced each time bindData fetches the row. sendResult fills in its
        /// comment, wash and result fields before uploading it.
        /// </summary>
        private InspectionRow InspectionRowDetail = new InspectionRow();
        /// <summary>
        /// Holds the captured photos as JPEG bytes in capture order. An index in this list is the
        /// same as the item's position in the photo strip, because bindImgs puts photos first and
        /// the add tile last.
        /// </summary>
        private List<byte[]> Imgs = new List<byte[]>();
        /// <summary>
        /// Keeps the user's location from OnCreate so that OnResume can tell whether the location
        /// changed while this screen was in the background.
        /// </summary>
        private string Location = "";
        DrawerLayout drawerLayout;
        RecyclerView rowImgs;
        ProgressBar pgBar;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.rowinspection);
            // With no signed-in user the views stay unset, so the photo strip is bound only with
            // a user.
            if (MainActivity.CurrentUser != null)
            {
                drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
                new CommonHeader(this, "", drawerLayout, false, false);
                FindViewById<TextView>(Resource.Id.lblHeadingRow).Text = "Row Inspection";
                Location = MainActivity.CurrentUser.LocationFullName;
                pgBar = (ProgressBar)FindViewById(Resource.Id.pgBar);



                // The photo strip is created in code rather than in the layout, then given a
                // horizontal layout manager and added to lnrDynamic.
                rowImgs = new RecyclerView(this) { HasFixedSize = true };


                LinearLayout lnrDynamic = FindViewById<LinearLayout>(Resource.Id.lnrDynamic);
                var linearLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
                rowImgs.SetLayoutManager(linearLayoutManager);
                lnrDynamic.AddView(rowImgs);


                EditText txtComment = FindViewById<EditText>(Resource.Id.txtComment);
                // Focus on the comment box switches the screen into a comment-only mode; see
                // TxtComment_FocusChange.
                txtComment.FocusChange += TxtComment_FocusChange;

                // Shows only the add tile at first, because Imgs is still empty.
                bindImgs();
            }

        }

        public override void OnBackPressed()
        {
            // lblLat is hidden only while the comment box has focus, so its visibility tells
            // whether the screen is in comment mode.
            var txtFinish = FindViewById<TextView>(Resource.Id.lblLat);

            if (drawerLayout != null && drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else if (txtFinish.Visibility == ViewStates.Gone)
            {
                // In comment mode, Back first leaves that mode. LeaveComment clears the focus, and
                // the focus handler then brings the hidden views back.
                LeaveComment();
            }
            else
            {
                // Perform the default back button action (e.g., close the activity)
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Gaining focus hides the row details, the photo strip, the wash checkbox and the
        /// pass/fail buttons, and shows only the finish-comment button. Losing focus reverses every
        /// one of those changes.
        /// </summary>
        private void TxtComment_FocusChange(object sender, View.FocusChangeEventArgs e)
        {


            TextView txtFinish = FindViewById<TextView>(Resource.Id.lblLat);

            TextView txtLat = FindViewById<TextView>(Resource.Id.lblDesc);
            TextView txtLong = FindViewById<TextView>(Resource.Id.lblLong);

            LinearLayout lnrDynamic = FindViewById<LinearLayout>(Resource.Id.lnrDynamic);

            CheckBox cbWashRequired = FindViewById<CheckBox>(Resource.Id.cbWashRequired);

            Button btnFinishComment = ((Button)FindViewById(Resource.Id.btnFinishComment));
            LinearLayout layoutBtnSuccessFail = FindViewById<LinearLayout>(Resource.Id.layoutBtnSuccessFail);

            if (e.HasFocus)
            {
                txtFinish.Visibility = ViewStates.Gone;
                txtLat.Visibility = ViewStates.Gone;
                txtLong.Visibility = ViewStates.Gone;
                lnrDynamic.Visibility = ViewStates.Gone;
                cbWashRequired.Visibility = ViewStates.Gone;
                layoutBtnSuccessFail.Visibility = ViewStates.Gone;

                btnFinishComment.Visibility = ViewStates.Visible;


            }
            else
            {

                txtFinish.Visibility = ViewStates.Visible;

                txtLat.Visibility = ViewStates.Visible;
                txtLong.Visibility = ViewStates.Visible;
                lnrDynamic.Visibility = ViewStates.Visible;
                cbWashRequired.Visibility = ViewStates.Visible;

                layoutBtnSuccessFail.Visibility = ViewStates.Visible;
                btnFinishComment.Visibility = ViewStates.Gone;



            }
        }

        /// <summary>
        /// With no user signed in, only base.OnResume runs.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (MainActivity.CurrentUser != null)
            {
                // If the user's location changed since this screen was created, the screen is
                // closed with a back press.
                if (Location != MainActivity.CurrentUser.LocationFullName)
                {
                    base.OnBackPressed();
                }

                bindData();
            }
        }

        /// <summary>
        /// With result null, only the row labels are refreshed. With true or false, which
        /// sendResult passes after an upload, the outcome label is also set: green success text, or
        /// red fail text with the reason shown underneath.
        /// </summary>
        async void bindData(bool? result = null, string FailReason = "")
        {
            // RowID comes in as a string extra and is parsed as JSON, so "42" becomes 42.
            var RowID = JsonConvert.DeserializeObject<int>(Intent.GetStringExtra("RowID"));
            // If the fetch returns null, the labels keep whatever text they had before.
            InspectionRowDetail = await WebService.GetInspectionRow(RowID);

            if (InspectionRowDetail != null)
            {
                FindViewById<TextView>(Resource.Id.lblRowName).Text = InspectionRowDetail.Row;

                FindViewById<TextView>(Resource.Id.lblLat).Text = GetString(Resource.String.Customer) + InspectionRowDetail.CustomerName;

                // The order line joins species, grade, length and cut length with colons after the
                // Order resource string.
                FindViewById<TextView>(Resource.Id.lblDesc).Text = GetString(Resource.String.Order) + InspectionRowDetail.Species + ":" + InspectionRowDetail.Grade + ":" + InspectionRowDetail.Length.ToString() + ":"
                                                                     + InspectionRowDetail.CutLength.ToString();

                FindViewById<TextView>(Resource.Id.lblLong).Text = GetString(Resource.String.Vol) + InspectionRowDetail.Volume.ToString() + "   JAS";

                if (result.HasValue)
                {

                    CheckBox cbWashRequired = FindViewById<CheckBox>(Resource.Id.cbWashRequired);
                    TextView lblreason = FindViewById<TextView>(Resource.Id.lblreason);
                    TextView lblBalanceRow = FindViewById<TextView>(Resource.Id.lblBalanceRow);

                    if (result == true)
                    {
                        lblreason.Text = GetString(Resource.String.Success1);
                        lblreason.SetTextColor(Color.Green);
                        lblBalanceRow.Text = "";
                    }
                    else if (result == false)
                    {
                        lblreason.Text = GetString(Resource.String.Fail);
                        lblreason.SetTextColor(Color.Red);
                        lblBalanceRow.Text = FailReason;

                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole adapter from Imgs on every call. Photos get IDs 1 to n and carry
        /// their bytes as base64 in slot 1. The trailing "+" tile gets ID 0. With two photos,
        /// positions 0 and 1 hold IDs 1 and 2, and position 2 holds the add tile.
        /// </summary>
        void bindImgs()
        {
            List<CustomList> displayview = new List<CustomList>();

            int temp = 1;
            foreach (var Img in Imgs)
            {
                displayview.Add(new CustomList { ID = temp++, Displaydata = new string[] { "", Convert.ToBase64String(Img) }, ItemType = CustomList.ListType.Inspectionphotolist });
            }
            displayview.Add(new CustomList { ID = 0, Displaydata = new string[] { "+", "" }, ItemType = CustomList.ListType.Inspectionphotolist });

            RecyclerViewAdapter rowImgslistadapter = new RecyclerViewAdapter(displayview);
            rowImgslistadapter.ItemClick += rowImgslistadapter_ItemClick;
            rowImgs.SetAdapter(rowImgslistadapter);
        }

        private void rowImgslistadapter_ItemClick(object sender, RecyclerViewAdapterClickEventArgs e)
        {
            var listAdapter = sender as RecyclerViewAdapter;
            if (listAdapter != null)
            {
                var clickedItem = listAdapter.GetItem(e.Position);
                // A positive ID means a photo tile; ID 0, the add tile, falls through to the
                // camera.
                if (clickedItem.ID > 0 && clickedItem.Displaydata.Length > 1)
                {
                    LinearLayout ll = new LinearLayout(this)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(
                 ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                        {
                        },

                        Orientation = Android.Widget.Orientation.Vertical
                    };

                    LinearLayout.LayoutParams lpp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    lpp.SetMargins(0, 0, 0, 0);

                    // Create ImageView and set image
                    ImageView imageView = new ImageView(this);


                    // Decode the base64 string
                    byte[] imageBytes = Convert.FromBase64String(clickedItem.Displaydata[1]);
                    // The base64 text stored by bindImgs is turned back into bytes and decoded for
                    // the preview.
                    Bitmap bitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);

                    // Set the ImageView
                    imageView.SetImageBitmap(bitmap);

                    // Add ImageView to the layout
                    ll.AddView(imageView, lpp);


                    // Create the dialog
                    AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(this);
                    alertDialogBuilder.SetTitle("Image Preview");

                    // Allow the dialog to be dismissed by touching outside of it
                    alertDialogBuilder.SetCancelable(true);
                    alertDialogBuilder.SetView(ll);
                    alertDialogBuilder.SetPositiveButton("OK", (senderAlert, args) =>
                    {
                    });

                    alertDialogBuilder.SetNegativeButton("Delete", (senderAlert, args) =>
                    {
                        // This works because a photo's position in the strip equals its index in
                        // Imgs. After removing it, the strip is rebuilt so that the positions line
                        // up again.
                        Imgs.RemoveAt(e.Position);
                        bindImgs();
                    });

                    // Show the dialog
                    AlertDialog dialog = alertDialogBuilder.Create();
                    dialog.Show();

                }
                else
                {
                    // The camera writes a full-size image to a fixed tmp.jpg in the public
                    // Pictures folder. OnActivityResult reads it back from that same path.
                    if (MainActivity.PermissionAllowed(this))
                    {
                        // Intent to capture image
                        string imagePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath + "/" + "tmp.jpg";
                        var imageFile = new Java.IO.File(imagePath);
                        Android.Net.Uri fileUri = Android.Net.Uri.FromFile(imageFile);
                        Intent cameraIntent = new Intent(MediaStore.ActionImageCapture);
                        cameraIntent.PutExtra(MediaStore.ExtraOutput, fileUri);
                        // Request code 0 marks a camera capture; Fail uses 44.
                        StartActivityForResult(cameraIntent, 0);
                    }
                    else
                    {
                        // Permission denied, show a message
                        Toast.MakeText(this, GetString(Resource.String.cameraNotAllowedMsg) + " or " + GetString(Resource.String.permissionDeniedMsg), ToastLength.Long).Show();
                    }
                }
            }
        }

        /// <summary>
        /// Handles two outcomes. The first is the fail-reason screen returning Canceled with
        /// request code 44. The second is any Ok result, which is handled as a camera capture from
        /// tmp.jpg.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 44 && resultCode == Result.Canceled)
            {
                // The reason screen passes its choice through the UserInfo preferences under
                // FailReason, not through the result intent. An empty value means no reason was
                // chosen, and nothing is sent.
                var prefFailReason = (Application.Context).GetSharedPreferences("UserInfo", FileCreationMode.Private);
                string FailReason = prefFailReason.GetString("FailReason", string.Empty);

                if (FailReason != string.Empty)
                {
                    string result = await DisplayCustomDialog("", "Are you sure you'd like to fail this row?", "Confirm", "Cancel");
                    if (result == "Confirm")
                    {
                        sendResult(false, FailReason);
                    }
                }

            }

            if (resultCode == Result.Ok)
            {
                string imagePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures) + "/tmp.jpg";

                BitmapFactory.Options BitOptions = new BitmapFactory.Options();
                // The image is decoded with its rotation corrected from the EXIF orientation tag.
                BitOptions.InPurgeable = true;

                Bitmap bitmap = BitmapFactory.DecodeFile(imagePath, BitOptions);
                if (bitmap == null)
                    return;
                Matrix matrix = new Matrix();

                string orientation = new Android.Media.ExifInterface(imagePath).GetAttribute(Android.Media.ExifInterface.TagOrientation);
                // Tag values 3, 6 and 8 rotate by 180, 90 and 270 degrees. Values 0, 1, 2, 4, 5
                // and 7 leave the image as it is. Any other value, including a missing tag, is
                // rotated by 90 degrees.
                switch (orientation)
                {
                    case "3": //ORIENTATION_ROTATE_180:
                        matrix.PreRotate(180);
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                        matrix.Dispose();
                        matrix = null;
                        break;
                    case "6"://ORIENTATION_ROTATE_90:
                        matrix.PreRotate(90);
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                        matrix.Dispose();
                        matrix = null;
                        break;
                    case "8"://ORIENTATION_ROTATE_270:
                        matrix.PreRotate(270);
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                        matrix.Dispose();
                        matrix = null;
                        break;
                    case "0":
                        break; //ORIENTATION_NORMAL
                    case "1":
                        break; //ORIENTATION_NORMAL
                    case "2":
                        break; //ORIENTATION_NORMAL
                    case "4":
                        break; //ORIENTATION_NORMAL
                    case "5":
                        break; //ORIENTATION_NORMAL
                    case "7":
                        break; //ORIENTATION_NORMAL
                    default:
                        matrix.PreRotate(90);
                        bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                        matrix.Dispose();
                        matrix = null;
                        break;
                }

                byte[] picArray;
                using (MemoryStream ms = new MemoryStream())
                {
                    // Re-encoded as JPEG at quality 30 before being kept in memory and uploaded.
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 30, ms);
                    picArray = ms.ToArray();
                }

                Imgs.Add(picArray);

                bindImgs();

                // Delete tmp.jpg file after saving
                var imageFile = new Java.IO.File(imagePath);
                // The temp file is removed only after its bytes have been copied into Imgs.
                imageFile.Delete();

            }
        }


        [Export("Pass")]
        public async void Pass(View v)
        {
            // The row is sent only if the user presses Confirm.
            string result = await DisplayCustomDialog("", "Are you sure you'd like to pass this row?", "Confirm", "Cancel");

            if (result == "Confirm")
            {
                sendResult(true);
            }
        }

        [Export("Fail")]
        public void Fail(View v)
        {
            // Opens the reason picker with request code 44. Its result is handled in
            // OnActivityResult.
            Intent ac = new Intent(this, typeof(FailReson_Activity));
            StartActivityForResult(ac, 44);


        }

        /// <summary>
        /// Bound to the finish-comment button by its exported name; it just leaves comment mode.
        /// </summary>
        [Export("FinishComment")]
        public void Filter(View v)
        {
            LeaveComment();
        }

        /// <summary>
        /// Does nothing when no view has focus. Otherwise it hides the keyboard and clears the
        /// comment box's focus, which fires the focus handler and restores the rest of the screen.
        /// </summary>
        public void LeaveComment()
        {
            var txtComment = FindViewById<EditText>(Resource.Id.txtComment);

            View view = this.CurrentFocus;
            if (view != null)
            {
                // close the keyboard                            
                AndroidXInputMethodManager imm = (AndroidXInputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, 0);

                txtComment.ClearFocus();
            }

        }

        /// <summary>
        /// Shows the progress bar, builds the row's comment, sets the wash flag and a result of "P"
        /// or "F", uploads the row with every photo in Imgs, and rebinds to show the outcome. On a
        /// fail, the reason is appended: the comment "wet" with the reason "Bark" becomes "wet Fail
        /// Reason: Bark".
        /// </summary>
        public async void sendResult(bool passFail, string FailReason = "")
        {
            var lblreason = FindViewById<TextView>(Resource.Id.lblreason);
            var lblBalanceRow = FindViewById<TextView>(Resource.Id.lblBalanceRow);

            var layoutBtnSuccessFail = FindViewById<LinearLayout>(Resource.Id.layoutBtnSuccessFail);
            var scrollView = FindViewById<ScrollView>(Resource.Id.layout_1);

            var cbWashRequired = FindViewById<CheckBox>(Resource.Id.cbWashRequired);

            var txtComment = FindViewById<EditText>(Resource.Id.txtComment);

            pgBar.Visibility = ViewStates.Visible;
            lblreason.Visibility = ViewStates.Visible;
            if (!passFail)
            {
                lblBalanceRow.Visibility = ViewStates.Visible;
                InspectionRowDetail.Comments = txtComment.Text + " Fail Reason: " + FailReason;

            }
            else
            {
                lblBalanceRow.Visibility = ViewStates.Gone;
                InspectionRowDetail.Comments = txtComment.Text;
            }

            InspectionRowDetail.WashRequired = cbWashRequired.Checked;
            InspectionRowDetail.Result = passFail ? "P" : "F";
            await WebService.AddIVARowResult(InspectionRowDetail, Imgs);
            bindData(passFail, FailReason);
            pgBar.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Wraps an AlertDialog in a task that completes with the label of the button pressed, so
        /// callers can await it and compare the result to "Confirm". Only the two buttons complete
        /// the task.
        /// </summary>
        private Task<string> DisplayCustomDialog(string dialogTitle, string dialogMessage, string dialogPositiveBtnLabel, string dialogNegativeBtnLabel)
        {
            var tcs = new TaskCompletionSource<string>();


            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(this);
            alertDialogBuilder.SetTitle(dialogTitle);
            alertDialogBuilder.SetMessage(dialogMessage);
            alertDialogBuilder.SetPositiveButton(dialogPositiveBtnLabel, (senderAlert, args) =>
            {
                tcs.SetResult(dialogPositiveBtnLabel);
            });

            alertDialogBuilder.SetNegativeButton(dialogNegativeBtnLabel, (senderAlert, args) =>
            {
                tcs.SetResult(dialogNegativeBtnLabel);

            });

            // Create the dialog
            AlertDialog dialog = alertDialogBuilder.Create();

            // Show the dialog
            dialog.Show();

            return tcs.Task;
        }


    }
}
