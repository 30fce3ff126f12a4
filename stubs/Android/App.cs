// Stand-in for Android.App, AndroidX.AppCompat, AndroidX.Activity, AndroidX.Core and
// AndroidX.Fragment: activities with their lifecycle and results, dialogs, fragments,
// permissions. The Device keeps the activity stack and runs the lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Phone;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool HardwareAccelerated { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
        public override Context ApplicationContext => this;
    }

    public class ActionBar : Java.Lang.Object
    {
        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class Activity : ContextThemeWrapper
    {
        View content;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }
        public View ContentView => content;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public override Context ApplicationContext => Application.Context;

        // The Device's bookkeeping: who asked for a result, and the result to hand back.
        internal Device Device;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Created, Started, Resumed;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();

        internal void PerformCreate() { Created = true; OnCreate(null); }
        internal void PerformStart(bool restart) { if (restart) OnRestart(); Started = true; OnStart(); }
        internal void PerformResume() { Resumed = true; OnResume(); }
        internal void PerformPause() { Resumed = false; OnPause(); }
        internal void PerformStop() { Started = false; OnStop(); }
        internal void PerformDestroy() => OnDestroy();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void PerformPermissionsResult(int requestCode, string[] permissions, Permission[] grants) => OnRequestPermissionsResult(requestCode, permissions, grants);

        public void SetContentView(int layoutResID) { content = Inflater.Build(this, AppResources.Layout(layoutResID)); }
        public void SetContentView(View view) { content = view; }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => content?.FindViewById(id);

        /// <summary>The focused view, else the first text field, else the screen itself (there is always a window).</summary>
        public View CurrentFocus
        {
            get
            {
                var focus = Device.Current.Focus;
                if (focus != null && content != null && content.Descendants().Contains(focus)) return focus;
                // Android gives null when no view in the window has focus; this stub falls back to
                // the first EditText in the layout, then to the content view, and gives null only
                // while no content view is set.
                return content?.Descendants().OfType<EditText>().FirstOrDefault() ?? content;
            }
        }

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Device.Of(this).FinishActivity(this);
        }

        /// <summary>
        /// Empty here, so no transition plays; Android replaces the next activity animation with
        /// the two given ones.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public void RunOnUiThread(Action action) => Device.Of(this).RunOnUiThread(action);

        public override void StartActivity(Intent intent) => Device.Of(this).StartActivity(intent, this, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => Device.Of(this).StartActivity(intent, this, requestCode);
        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        public bool Cancelable { get; private set; } = true;
        public bool IsShowing { get; private set; }
        public string Title { get; private set; }
        public IDialogInterfaceOnCancelListener CancelListener { get; set; }
        public event EventHandler CancelEvent;

        public void SetCancelable(bool flag) { Cancelable = flag; }
        public virtual void SetTitle(string title) { Title = title; }

        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Device.Of(Context).Dialogs.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Device.Of(Context).Dialogs.Remove(this);
        }

        public void Cancel()
        {
            CancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        protected internal AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }
        public View View { get; private set; }
        public IReadOnlyDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons => buttons;

        public void SetMessage(string message) { Message = message; }
        public void SetView(View view) { View = view; }
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) { buttons[whichButton] = (text, handler); }

        /// <summary>A button press: its listener runs, then the dialog closes.</summary>
        public void Press(DialogButtonType which)
        {
            if (!buttons.TryGetValue((int)which, out var b)) throw new InvalidOperationException($"The dialog has no {which} button");
            b.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }
            /// <summary>
            /// The theme id is ignored, so the dialog is the same as from the one-argument
            /// constructor; Android would style the dialog with that theme.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context) { }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetView(View view) { dialog.SetView(view); return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { dialog.CancelListener = listener; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Positive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Negative, text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(dialog.Context.GetString(textId), handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(dialog.Context.GetString(textId), handler);

            /// <summary>
            /// Hands back the one dialog this builder made. Android's Create builds a new
            /// AlertDialog on each call, so here a second Create or Show gives the same object.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            Listener = listener;
            DatePicker = new DatePicker(context) { Year = year, Month = monthOfYear, DayOfMonth = dayOfMonth };
        }

        public IOnDateSetListener Listener { get; }
        public DatePicker DatePicker { get; }

        /// <summary>The user sets a date (month counted from 0, as Android does) and the dialog closes.</summary>
        public void SetDate(int year, int monthOfYear, int dayOfMonth)
        {
            DatePicker.Year = year;
            DatePicker.Month = monthOfYear;
            DatePicker.DayOfMonth = dayOfMonth;
            Listener?.OnDateSet(DatePicker, year, monthOfYear, dayOfMonth);
            Dismiss();
        }

        public interface IOnDateSetListener : IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }
}

namespace AndroidX.Core.App
{
    public class ComponentActivity : Android.App.Activity { }

    public static class ActivityCompat
    {
        /// <summary>Every permission is granted; the answer comes back on the UI thread, as Android's does.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var grants = permissions.Select(_ => Permission.Granted).ToArray();
            Device.Of(activity).Post(() => activity.PerformPermissionsResult(requestCode, permissions, grants));
        }
    }
}

namespace AndroidX.Activity
{
    public class ComponentActivity : AndroidX.Core.App.ComponentActivity { }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Always Granted here; Android reports Denied for any runtime permission the user has not
        /// yet allowed.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }

    public class FileProvider : ContentProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.FromFile(file);
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        FragmentManager manager;
        public FragmentManager SupportFragmentManager => manager ??= new FragmentManager(this);
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> fragments = new List<Fragment>();
        internal FragmentManager(FragmentActivity host) { Host = host; }
        internal FragmentActivity Host { get; }

        public IList<Fragment> Fragments => fragments;

        /// <summary>Adds the fragment to its activity: OnCreate, then OnCreateView into the container.</summary>
        internal void Attach(Fragment fragment, ViewGroup container)
        {
            fragment.Activity = Host;
            fragments.Add(fragment);
            // Only OnCreate and OnCreateView run, at once and with a null bundle; Android commits
            // the transaction later and goes on through later lifecycle steps such as OnStart and
            // OnResume.
            fragment.OnCreate(null);
            fragment.View = fragment.OnCreateView(LayoutInflater.From(Host), container, null);
        }
    }

    public class FragmentTransaction : Java.Lang.Object { }

    public class Fragment : Java.Lang.Object
    {
        public Bundle Arguments { get; set; }
        public FragmentActivity Activity { get; internal set; }
        public View View { get; internal set; }
        public Context Context => Activity;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public class DialogFragment : Fragment
    {
        public Android.App.Dialog Dialog { get; private set; }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);

        public void Show(FragmentManager manager, string tag)
        {
            // The tag is not stored and nothing is deferred, so the dialog shows at once; Android
            // commits this as a fragment transaction later and keeps the tag for lookups.
            Activity = manager.Host;
            manager.Fragments.Add(this);
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            Dialog.Show();
        }
    }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        protected FragmentPagerAdapter(FragmentManager fm) { Manager = fm; }
        internal FragmentManager Manager { get; }
        public abstract Fragment GetItem(int position);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity { }
}
