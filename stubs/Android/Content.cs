// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res: contexts, intents,
// bundles, broadcasts and shared preferences, backed by the Device and its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.OS;
using Phone;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000 }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string VibratorService = "vibrator";
        public const string ConnectivityService = "connectivity";

        public string GetString(int resId) => AppResources.GetString(resId);

        public virtual void StartActivity(Intent intent) => Device.Current.StartActivity(intent, null, -1);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
                case VibratorService: return new Vibrator();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
            }
            return null;
        }

        /// <summary>
        /// The mode is ignored and each call gives a new object that rereads the file on every
        /// GetString; Android hands out one cached instance per name and keeps its values in
        /// memory.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        public Drawable GetDrawable(int id) => new Drawable(id);

        public virtual string PackageName => AppResources.PackageName;

        public virtual PM.PackageManager PackageManager => new PM.PackageManager();

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Res.Resources Resources => new Res.Resources();

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.Current.Receivers.Add((receiver, filter));
            // Always returns null here; Android returns the current sticky broadcast that matches
            // the filter, if there is one.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            // A receiver that was never registered is silently ignored here, whereas Android
            // throws IllegalArgumentException.
            Device.Current.Receivers.RemoveAll(r => r.Receiver == receiver);
        }
    }

    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        Intent Put(string name, object value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            foreach (var kv in extras.Values) this.extras[kv.Key] = kv.Value;
            return this;
        }

        public bool HasExtra(string name) => extras.ContainsKey(name);
        public object GetExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;

        public string GetStringExtra(string name) => GetExtra(name) as string;
        public string[] GetStringArrayExtra(string name) => GetExtra(name) as string[];
        public bool GetBooleanExtra(string name, bool defaultValue) => GetExtra(name) is bool b ? b : defaultValue;
        public int GetIntExtra(string name, int defaultValue) => GetExtra(name) is int i ? i : defaultValue;

        public Bundle Extras
        {
            get
            {
                if (extras.Count == 0) return null;
                var b = new Bundle();
                foreach (var kv in extras) b.Values[kv.Key] = kv.Value;
                return b;
            }
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Action = action; }
        public string Action { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public abstract class ContentProvider : Java.Lang.Object { }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
        bool Commit();
    }

    /// <summary>Preferences kept as an XML file in the device's data folder, as Android keeps them.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string path;

        public SharedPreferences(string name)
        {
            path = Path.Combine(Device.DataDir, "shared_prefs", name + ".xml");
        }

        Dictionary<string, string> Load()
        {
            if (!File.Exists(path)) return new Dictionary<string, string>();
            return XDocument.Load(path).Root.Elements("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
        }

        public string GetString(string key, string defValue) => Load().TryGetValue(key, out var v) ? v : defValue;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, string> changes = new Dictionary<string, string>();
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }

            /// <summary>
            /// Writes the file at once, as Commit does; Android's Apply updates memory at once and
            /// writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();

            public bool Commit()
            {
                var all = prefs.Load();
                foreach (var kv in changes) all[kv.Key] = kv.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(prefs.path));
                new XDocument(new XElement("map", all.Select(kv => new XElement("string", new XAttribute("name", kv.Key), kv.Value))))
                    .Save(prefs.path);
                return true;
            }
        }
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Dismiss();
        void Cancel();
    }

    public interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // Only the app's own package is known and the flags are ignored; an unknown name
            // throws InvalidOperationException here rather than Android's
            // PackageManager.NameNotFoundException.
            if (packageName != AppResources.PackageName) throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo { PackageName = packageName, VersionName = AppResources.VersionName };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 720 by 1280 pixels here; Android reports the real display's size.
        /// </summary>
        public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics { WidthPixels = 720, HeightPixels = 1280 };
    }
}
