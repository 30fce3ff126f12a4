// Stand-in for Android.OS, Android.Net, Android.Provider, Android.Util, Android.Media,
// Android.Manifest, Play services vision and Xamarin.Essentials.Platform, as far as LMSMobile
// calls them: storage lives in the Device's data folder, the network, sounds and the camera
// are the Device's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Phone;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
        }
    }
}

namespace Android.OS
{
    public interface IBinder : Android.Runtime.IJavaObject { }

    public class Binder : Java.Lang.Object, IBinder { }

    public interface IParcelable : Android.Runtime.IJavaObject { }

    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public void PutString(string key, string value) { Values[key] = value; }
        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
        public void PutInt(string key, int value) { Values[key] = value; }
        public int GetInt(string key) => Values.TryGetValue(key, out var v) && v is int i ? i : 0;
    }

    public class Bundle : BaseBundle, IParcelable { }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var dir = Path.Combine(Device.DataDir, "storage", type);
            // Unlike Android, which leaves the folder for the caller to create, this creates it
            // under the Device's data folder.
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }

    public static class StrictMode
    {
        public static VmPolicy Policy { get; private set; }
        public static void SetVmPolicy(VmPolicy policy) { Policy = policy; }

        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds) => Device.Current.Vibrations.Add(milliseconds);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        Uri(string path) { Path = path; }
        public string Path { get; }
        public static Uri FromFile(Java.IO.File file) => new Uri(file.AbsolutePath);
        public override string ToString() => "file://" + Path;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; internal set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        /// <summary>The active network, or null while the Device is offline.</summary>
        public NetworkInfo ActiveNetworkInfo => Device.Current.NetworkOn ? new NetworkInfo { IsConnected = true } : null;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }

    public class SparseArray : Java.Lang.Object
    {
        readonly SortedList<int, Java.Lang.Object> items = new SortedList<int, Java.Lang.Object>();
        public void Put(int key, Java.Lang.Object value) { items[key] = value; }
        public int Size() => items.Count;
        public int KeyAt(int index) => items.Keys[index];
        public Java.Lang.Object ValueAt(int index) => items.Values[index];
        public Java.Lang.Object Get(int key) => items.TryGetValue(key, out var v) ? v : null;
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        readonly int resId;
        MediaPlayer(int resId) { this.resId = resId; }

        public event EventHandler Completion;

        public static MediaPlayer Create(Context context, int resid) => AppResources.NameOf("Raw", resid) == null ? null : new MediaPlayer(resid);

        /// <summary>The Device records the sound; playback completes on the UI thread.</summary>
        public void Start()
        {
            Device.Current.Sounds.Add(AppResources.NameOf("Raw", resId));
            // Completion is posted at once, not when the sound would have finished playing as on
            // Android.
            Device.Current.Post(() => Completion?.Invoke(this, EventArgs.Empty));
        }

        public void Release() { }
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly string path;
        public ExifInterface(string filename) { path = filename; }

        /// <summary>Reads the EXIF orientation from the JPEG's APP1 segment; null when the file has none.</summary>
        public string GetAttribute(string tag)
        {
            // Only the orientation tag is read here, so any other tag gives null. A missing file
            // also gives null, rather than the IOException that Android's constructor throws.
            if (tag != TagOrientation || !File.Exists(path)) return null;
            var b = File.ReadAllBytes(path);
            for (int i = 2; i + 4 < b.Length && b[i] == 0xFF;)
            {
                int marker = b[i + 1], len = (b[i + 2] << 8) | b[i + 3];
                if (marker == 0xE1 && i + 10 < b.Length && b[i + 4] == 'E' && b[i + 5] == 'x' && b[i + 6] == 'i' && b[i + 7] == 'f')
                {
                    int t = i + 10;
                    bool le = b[t] == 'I';
                    int U16(int o) => le ? b[o] | (b[o + 1] << 8) : (b[o] << 8) | b[o + 1];
                    int U32(int o) => le ? U16(o) | (U16(o + 2) << 16) : (U16(o) << 16) | U16(o + 2);
                    int ifd = t + U32(t + 4);
                    int count = U16(ifd);
                    for (int e = 0; e < count; e++)
                    {
                        int entry = ifd + 2 + e * 12;
                        if (U16(entry) == 0x0112) return U16(entry + 8).ToString();
                    }
                    return null;
                }
                if (marker == 0xDA) break;
                i += 2 + len;
            }
            return null;
        }
    }
}

namespace Android.Gms.Vision
{
    /// <summary>What a detector found in one frame.</summary>
    public class Detections : Java.Lang.Object
    {
        public Detections(Android.Util.SparseArray items, Frame.Metadata metadata) { DetectedItems = items; FrameMetadata = metadata; }
        public Android.Util.SparseArray DetectedItems { get; }
        public Frame.Metadata FrameMetadata { get; }
    }

    public class Frame : Java.Lang.Object
    {
        public class Metadata : Java.Lang.Object
        {
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public abstract class Detector : Java.Lang.Object
    {
        public IProcessor Processor { get; private set; }
        public void SetProcessor(IProcessor processor) { Processor = processor; }

        public new class Detections : Android.Gms.Vision.Detections
        {
            public Detections(Android.Util.SparseArray items, Frame.Metadata metadata) : base(items, metadata) { }
        }

        /// <summary>Either overload may be the one a processor writes; the other hands on to it.</summary>
        public interface IProcessor : Android.Runtime.IJavaObject
        {
            void ReceiveDetections(Android.Gms.Vision.Detections detections) => ReceiveDetections((Detections)detections);
            void ReceiveDetections(Detections detections) => ReceiveDetections((Android.Gms.Vision.Detections)detections);
            void Release();
        }
    }

    /// <summary>The camera preview; while started, the Device's barcode answers go to its detector.</summary>
    public class CameraSource : Java.Lang.Object
    {
        CameraSource(Detector detector, int width, int height) { Detector = detector; Width = width; Height = height; }
        public Detector Detector { get; }
        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// The holder is ignored; starting only registers this source with the Device.
        /// </summary>
        public CameraSource Start(Android.Views.ISurfaceHolder holder)
        {
            Device.Current.Cameras.Add(this);
            return this;
        }

        public void Stop() => Device.Current.Cameras.Remove(this);

        public class Builder : Java.Lang.Object
        {
            readonly Detector detector;
            int width = 1024, height = 768;
            public Builder(Context context, Detector detector) { this.detector = detector; }
            public Builder SetRequestedPreviewSize(int width, int height) { this.width = width; this.height = height; return this; }
            public Builder SetAutoFocusEnabled(bool enabled) => this;
            public CameraSource Build() => new CameraSource(detector, width, height);
        }
    }
}

namespace Android.Gms.Vision.Barcodes
{
    [Flags]
    public enum BarcodeFormat { AllFormats = 0, All = 0, QrCode = 256 }

    public class Barcode : Java.Lang.Object
    {
        public string RawValue { get; set; }
        public Android.Graphics.Rect BoundingBox { get; set; }
    }

    public class BarcodeDetector : Detector
    {
        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { }
            /// <summary>
            /// The formats are ignored, and the detector keeps no filter.
            /// </summary>
            public Builder SetBarcodeFormats(BarcodeFormat formats) => this;
            public BarcodeDetector Build() => new BarcodeDetector();
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// The body is empty, so results are not passed on, whereas Xamarin.Essentials completes
        /// its pending permission requests here.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
