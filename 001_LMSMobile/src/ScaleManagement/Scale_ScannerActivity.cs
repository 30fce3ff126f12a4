/*
 * Shows a camera preview on a surface, passes its frames to a barcode detector, and returns the
 * first barcode found near the frame centre to the activity that started this one. OnCreate builds
 * the detector and the camera source that feeds it. It then registers this activity as both the
 * surface callback and the detector's processor. The camera starts when the surface is created if
 * camera permission is already held, or after the permission prompt is granted, and it stops when
 * the surface is destroyed. The work for an accepted barcode is posted to the result view's
 * thread, because it changes the UI and finishes the activity.
 */
using System;

using Android;
using Android.App;
using Android.Widget;
using Android.OS;

using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using AndroidX.AppCompat.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Content.PM;
using AndroidX.Core.Content;
using AndroidX.Core.App;

namespace LMSMobile.ScaleManagement
{
    [Activity(Label = "Scale_ScannerActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Scale_ScannerActivity : AppCompatActivity, ISurfaceHolderCallback, Android.Gms.Vision.Detector.IProcessor
    {
        SurfaceView surfaceView;
        TextView txtResult;
        BarcodeDetector barcodeDetector;
        CameraSource cameraSource;
        View Overlay;
        /// <summary>
        /// Request code that lets OnRequestPermissionsResult recognise the reply to this activity's
        /// own camera permission request.
        /// </summary>
        const int RequestCameraPermisionID = 1001;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.scale_scanner);

            surfaceView = FindViewById<SurfaceView>(Resource.Id.surfaceView);
            txtResult = FindViewById<TextView>(Resource.Id.txtResult);

            // BarcodeFormat.All makes the detector accept every format it supports, not just QR
            // codes.
            barcodeDetector = new BarcodeDetector.Builder(this)
                .SetBarcodeFormats(BarcodeFormat.All)
                .Build();

            // The camera source sends every preview frame into barcodeDetector, so the detector
            // must be built first; 640x480 is the requested preview size, which sets the frame
            // coordinates used in ReceiveDetections.
            cameraSource = new CameraSource
                .Builder(this, barcodeDetector)
                .SetRequestedPreviewSize(640, 480)
                .SetAutoFocusEnabled(true)
                .Build();

            Overlay = LayoutInflater.FromContext(this).Inflate(Resource.Layout.item_overlay_scale, null);

            // Registering the holder callback is what makes SurfaceCreated and SurfaceDestroyed
            // start and stop the camera.
            surfaceView.Holder.AddCallback(this);
            barcodeDetector.SetProcessor(this);
        }

        public void SurfaceChanged(ISurfaceHolder holder, [Android.Runtime.GeneratedEnum] Android.Graphics.Format format, int width, int height)
        {  
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // Without the camera permission it only asks and returns. The camera starts once the
            // permission is granted.
            if (ContextCompat.CheckSelfPermission(ApplicationContext, Manifest.Permission.Camera) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.Camera }, RequestCameraPermisionID);
                return;
            }
            try
            {
                cameraSource.Start(surfaceView.Holder);
            }
            catch (InvalidOperationException)
            {
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // The camera starts only for this request code with a granted first result; after a
            // denial it stays off until SurfaceCreated runs again and asks once more.
            if (requestCode == RequestCameraPermisionID && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                try
                {
                    cameraSource.Start(surfaceView.Holder);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            // Stopping here frees the camera while the surface is gone; SurfaceCreated starts it
            // again.
            cameraSource.Stop();
        }

        public void ReceiveDetections(Detections detections)
        {
            RelativeLayout rl_scanner = FindViewById<RelativeLayout>(Resource.Id.rl_scanner);

            SparseArray qrcodes = detections.DetectedItems;

            // Frames with no detections are ignored, so the screen keeps scanning.
            if (qrcodes.Size() != 0)
            {
                var metadata = detections.FrameMetadata;

                var firstscan = qrcodes.KeyAt(0);
                var droid = (Barcode)qrcodes.Get(firstscan);

                // Measures how far the first barcode's centre is from the frame centre, using
                // integer halves of the frame size. Example: in a 640x480 frame the centre is
                // (320,240); a box centred at (350,280) gives offsets 30 and 40, so the distance
                // is 50.
                float centerXoffset = System.Math.Abs((metadata.Width / 2) - droid.BoundingBox.CenterX());
                float centerYoffset = System.Math.Abs((metadata.Height / 2) - droid.BoundingBox.CenterY());
                double distFromCenter = System.Math.Sqrt((centerXoffset * centerXoffset) + (centerYoffset * centerYoffset));
                DisplayMetrics displayMetrics = this.Resources.DisplayMetrics;
                var width = displayMetrics.HeightPixels;
                var height = displayMetrics.WidthPixels;

                // Acceptance radius in frame pixels: with the 50 above, 50 < 80, so the barcode is
                // taken; one 100 pixels off-centre is skipped and scanning goes on.
                int rectWidth = 80;

                if (distFromCenter < rectWidth)
                {
                    // Post runs the block on the UI thread, where vibrating, setting text and
                    // finishing the activity are allowed.
                    txtResult.Post(() =>
                    {
                        Vibrator v = (Vibrator)GetSystemService(Context.VibratorService);
                        // Vibrates for 1000 milliseconds as feedback for a successful scan.
                        v.Vibrate(1000);

                        txtResult.Text = ((Barcode)qrcodes.ValueAt(0)).RawValue;

                        Intent intent = new Intent(this, typeof(Scale_LoglookupActivity));
                        intent.PutExtra("QRString", ((Barcode)qrcodes.ValueAt(0)).RawValue);

                        // SetResult returns the raw barcode text under the QRString key with
                        // Result.Ok to the caller if it was started for a result, and Finish then
                        // closes the scanner.
                        SetResult(Result.Ok, intent);
                        Finish();
                        return;
                    });
                }
            }
        }

        public void Release()
        {
        }
    }
}
