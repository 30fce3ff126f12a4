// Part of the phone stand-in: the Device. It runs the app's activities on one UI thread with a
// SynchronizationContext, keeps the activity stack, dialogs, toasts, sounds, network state and
// the pending camera requests, and carries out the user's actions, each followed by a wait
// until the app is idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;

namespace Phone
{
    public sealed partial class Device : IDisposable
    {
        static Device current;
        static string fallbackDir;

        /// <summary>The running device (after it stops, the last one: its queue takes no more work).</summary>
        public static Device Current => current ?? throw new InvalidOperationException("No Device is running");

        /// <summary>The device an activity runs on; other contexts belong to the current one.</summary>
        internal static Device Of(Context context) => (context as Activity)?.Device ?? Current;

        /// <summary>The folder that holds this device's files: app data, preferences, pictures.</summary>
        public static string DataDir => current?.DataFolder ?? (fallbackDir ??= Directory.CreateTempSubdirectory("lmsdevice").FullName);

        public string DataFolder { get; }
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public readonly List<Activity> Stack = new List<Activity>();
        public readonly List<Dialog> Dialogs = new List<Dialog>();
        public readonly List<string> Toasts = new List<string>();
        public readonly List<string> Sounds = new List<string>();
        public readonly List<long> Vibrations = new List<long>();
        public readonly List<Exception> Crashes = new List<Exception>();
        public readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        public readonly List<CameraSource> Cameras = new List<CameraSource>();
        public View Focus { get; set; }
        public bool NetworkOn { get; private set; } = true;

        /// <summary>A photo asked for with MediaStore.ActionImageCapture, waiting for the camera action.</summary>
        (Activity Requester, int Code, string Path)? pendingPhoto;

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly UiContext context;
        readonly Thread uiThread;
        readonly HttpWatch http = new HttpWatch();
        int running;

        Device(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            // The app's LocalApplicationData (country.txt) is this device's data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            context = new UiContext(this);
            uiThread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            uiThread.Start();
        }

        /// <summary>Starts the app: its launcher activity, on a new device whose files live in dataFolder.</summary>
        public static Device Start(Assembly app, string dataFolder)
        {
            if (current != null && !current.queue.IsAddingCompleted) throw new InvalidOperationException("A Device is already running");
            AppResources.App = app;
            var device = new Device(dataFolder);
            current = device;
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            device.Act(() => device.Launch(new Intent(Application.Context, launcher), null, -1));
            return device;
        }

        /// <summary>Stops the app: its activities pause, stop and are destroyed, then the UI thread ends.</summary>
        public void Dispose()
        {
            if (queue.IsAddingCompleted) return;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { foreach (var a in Enumerable.Reverse(Stack).ToList()) Destroy(a); }
                    finally { done.Set(); }
                });
                done.Wait(IdleTimeout);
            }
            queue.CompleteAdding();
            http.Dispose();
        }

        public Activity Top => Stack.LastOrDefault();

        // ---- UI thread ----

        public bool OnUiThread => Thread.CurrentThread == uiThread;

        public void Post(Action action)
        {
            try { queue.Add(action); }
            catch (InvalidOperationException) { }
        }

        public void RunOnUiThread(Action action)
        {
            if (OnUiThread) action(); else Post(action);
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                running = 1;
                try { action(); }
                catch (Exception e) { Crashes.Add(e is TargetInvocationException t ? t.InnerException : e); }
                finally { running = 0; }
            }
        }

        sealed class UiContext : SynchronizationContext
        {
            readonly Device device;
            public int Operations;
            public UiContext(Device device) { this.device = device; }
            public override void Post(SendOrPostCallback d, object state) => device.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (device.OnUiThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                device.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
            public override void OperationStarted() => Interlocked.Increment(ref Operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Counts the app's HTTP requests in flight (SignalR's long-running transport left out).</summary>
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            public int InFlight;
            readonly List<IDisposable> subscriptions = new List<IDisposable>();
            public HttpWatch() { subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this)); }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    lock (subscriptions) subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                var request = e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value) as System.Net.Http.HttpRequestMessage;
                if (request == null || request.RequestUri.AbsolutePath.Contains("/signalr/", StringComparison.OrdinalIgnoreCase)) return;
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref InFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref InFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void Dispose() { lock (subscriptions) subscriptions.ForEach(s => s.Dispose()); }
        }

        /// <summary>An async handler awaiting the user's answer on an open dialog leaves the app idle.</summary>
        bool Waiting => queue.Count > 0 || (context.Operations > 0 && Dialogs.Count == 0) || http.InFlight > 0;
        bool Busy => Waiting || running != 0;

        /// <summary>Waits until the UI thread has nothing queued, no async handler is unfinished (but for those awaiting an open dialog) and no request is out; then lays out the screen.</summary>
        public void WaitIdle()
        {
            var deadline = DateTime.UtcNow + IdleTimeout;
            int quiet = 0;
            while (true)
            {
                if (Busy) quiet = 0;
                else if (++quiet >= 3)
                {
                    using var done = new ManualResetEventSlim();
                    Post(() => { try { Layout(); } finally { done.Set(); } });
                    done.Wait();
                    if (!Waiting) return;
                    quiet = 0;
                }
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException($"The app was not idle after {IdleTimeout.TotalSeconds}s: {queue.Count} queued, {context.Operations} unfinished async handlers, {http.InFlight} requests out");
                Thread.Sleep(10);
            }
        }

        /// <summary>Android's layout pass: lists build the rows they show, surfaces appear or go.</summary>
        void Layout()
        {
            foreach (var v in Windows().SelectMany(LaidOut).ToList())
            {
                if (v is AdapterView a) _ = a.Rows;
                if (v is RecyclerView r) _ = r.Holders;
                if (v is AbsSpinner s) s.Notify();
            }
            UpdateSurfaces();
        }

        /// <summary>The windows laid out now: the resumed top activity's content and its open dialogs.</summary>
        IEnumerable<View> Windows()
        {
            if (Top == null || !Top.Resumed) return Array.Empty<View>();
            var dialogs = Dialogs.OfType<AlertDialog>().Where(d => d.View != null).Select(d => d.View);
            return Top.ContentView != null ? dialogs.Prepend(Top.ContentView) : dialogs;
        }

        internal bool IsLaidOut(View view) => Windows().Any(w => LaidOut(w).Contains(view));

        /// <summary>A window's views that take part in layout: all but those gone (and inside gone ones).</summary>
        static IEnumerable<View> LaidOut(View root)
        {
            if (root.Visibility == ViewStates.Gone) yield break;
            yield return root;
            foreach (var c in root.LaidOutChildren)
                foreach (var v in LaidOut(c))
                    yield return v;
        }

        /// <summary>SurfaceView callbacks: a surface exists while its view is shown on the resumed screen.</summary>
        internal void UpdateSurfaces()
        {
            var shown = Top != null && Top.Resumed && Top.ContentView != null ? Shown(Top.ContentView, false).OfType<SurfaceView>().ToList() : new List<SurfaceView>();
            foreach (var activity in Stack)
                if (activity.ContentView != null)
                    foreach (var s in activity.ContentView.Descendants().OfType<SurfaceView>())
                    {
                        var holder = (SurfaceView.SurfaceHolder)s.Holder;
                        bool visible = shown.Contains(s);
                        if (visible == holder.Created) continue;
                        holder.Created = visible;
                        foreach (var cb in holder.Callbacks.ToList())
                        {
                            if (visible) { cb.SurfaceCreated(holder); cb.SurfaceChanged(holder, Android.Graphics.Format.Rgba8888, 640, 480); }
                            else cb.SurfaceDestroyed(holder);
                        }
                    }
        }

        /// <summary>Runs one user action on the UI thread and waits until the app is idle again.</summary>
        public void Act(Action action)
        {
            Toasts.Clear();
            Sounds.Clear();
            ActionException error = null;
            Post(() =>
            {
                try { action(); }
                catch (ActionException e) { error = e; }
                catch (Exception e) { Crashes.Add(e is TargetInvocationException t ? t.InnerException : e); }
            });
            WaitIdle();
            if (error != null) throw error;
        }

        // ---- activities ----

        internal void StartActivity(Intent intent, Activity caller, int requestCode) => Post(() => Launch(intent, caller, requestCode));

        internal void FinishActivity(Activity activity) => Post(() => Remove(activity));

        static bool NoHistory(Activity a) => a.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;

        void Launch(Intent intent, Activity caller, int requestCode)
        {
            var prev = Top;
            if (intent.Component == null)
            {
                if (intent.Action != Android.Provider.MediaStore.ActionImageCapture)
                    throw new InvalidOperationException("ActivityNotFoundException: no activity handles " + intent.Action);
                // The camera app comes to the front; the requester waits, stopped, for its photo.
                pendingPhoto = (caller, requestCode, (intent.GetExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri)?.Path);
                Pause(prev);
                return;
            }
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int i = Stack.FindLastIndex(a => a.GetType() == intent.Component);
                if (i >= 0)
                    foreach (var a in Stack.Skip(i).Reverse().ToList()) Destroy(a);
                prev = Top;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Device = this;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            if (prev != null && prev.Resumed) prev.PerformPause();
            Stack.Add(activity);
            activity.PerformCreate();
            if (!activity.IsFinishing)
            {
                activity.PerformStart(false);
                activity.PerformResume();
            }
            if (prev != null && Stack.Contains(prev))
            {
                if (prev.Started) prev.PerformStop();
                if (NoHistory(prev)) prev.Finish();
            }
        }

        static void Pause(Activity a)
        {
            if (a == null) return;
            if (a.Resumed) a.PerformPause();
            if (a.Started) a.PerformStop();
        }

        static void Resume(Activity a)
        {
            if (!a.Started) a.PerformStart(true);
            if (!a.Resumed) a.PerformResume();
        }

        /// <summary>A finished activity leaves the stack; the one below gets its result and comes back.</summary>
        void Remove(Activity activity)
        {
            int index = Stack.IndexOf(activity);
            if (index < 0) return;
            bool wasTop = index == Stack.Count - 1;
            if (activity.Resumed) activity.PerformPause();
            Stack.RemoveAt(index);
            Dialogs.RemoveAll(d => d.Context == activity);
            if (activity.Caller != null && activity.RequestCode >= 0 && Stack.Contains(activity.Caller))
                activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            if (wasTop && Top != null && pendingPhoto == null) Resume(Top);
            if (activity.Started) activity.PerformStop();
            activity.PerformDestroy();
            if (Focus?.Context == activity) Focus = null;
        }

        void Destroy(Activity activity)
        {
            Pause(activity);
            Stack.Remove(activity);
            Dialogs.RemoveAll(d => d.Context == activity);
            activity.PerformDestroy();
        }

        // ---- what the screen shows ----

        /// <summary>The roots of what is on screen: the open dialog's view if a dialog is open, else the top activity's content.</summary>
        IEnumerable<View> Roots()
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null) return dialog is AlertDialog a && a.View != null ? new[] { a.View } : Array.Empty<View>();
            return Top?.ContentView != null ? new[] { Top.ContentView } : Array.Empty<View>();
        }

        /// <summary>The views on screen in tree order: visible, inside visible parents, drawers only while open.</summary>
        internal static IEnumerable<View> Shown(View root, bool includeRoot)
        {
            if (root.Visibility != ViewStates.Visible) yield break;
            if (includeRoot) yield return root;
            var children = root is DrawerLayout d && !d.Open ? root.Children.Take(1) : root.Children;
            foreach (var c in children)
                foreach (var v in Shown(c, true))
                    yield return v;
        }

        static string Kind(View v) => v.GetType().Name;

        /// <summary>A view by its Resource.Id name, or Kind#n (n from 1 in tree order among the shown views of that kind).</summary>
        public View Find(string name, View within = null)
        {
            var shown = (within != null ? Shown(within, false) : Roots().SelectMany(r => Shown(r, true))).ToList();
            int hash = name.IndexOf('#');
            if (hash > 0)
            {
                var kind = name.Substring(0, hash);
                int n = int.Parse(name.Substring(hash + 1));
                return shown.Where(v => Kind(v) == kind).ElementAtOrDefault(n - 1) ?? throw new ActionException($"No {name} is shown");
            }
            int id;
            try { id = AppResources.IdOf("Id", name); }
            catch (InvalidOperationException e) { throw new ActionException(e.Message); }
            return shown.FirstOrDefault(v => v.Id == id) ?? throw new ActionException($"No view {name} is shown");
        }

        T Find<T>(string name) where T : View => Find(name) as T ?? throw new ActionException($"{name} is not a {typeof(T).Name}");

        /// <summary>The views of row n of a list: an adapter view's row or a recycler view's item.</summary>
        View Row(View list, int row)
        {
            if (list is AdapterView a) return a.Rows.ElementAtOrDefault(row) ?? throw new ActionException($"{Name(list)} has no row {row}");
            if (list is RecyclerView r) return r.Holders.ElementAtOrDefault(row)?.ItemView ?? throw new ActionException($"{Name(list)} has no row {row}");
            throw new ActionException($"{Name(list)} is not a list");
        }

        static string Name(View v) => v.Id != 0 ? AppResources.NameOf("Id", v.Id) ?? Kind(v) : Kind(v);

        /// <summary>The texts a view shows, joined: what a user reads on a row (a spinner: its chosen item; a recycler list in it: its items).</summary>
        public static string TextOf(View v) => string.Join(" | ", Shown(v, true)
            .SelectMany(x => x is RecyclerView r ? r.Holders.SelectMany(h => Shown(h.ItemView, true)) : new[] { x })
            .Select(x => x is Spinner s ? (s.SelectedItemPosition >= 0 ? TextOf(s.Rows[s.SelectedItemPosition]) : null) : (x as TextView)?.Text)
            .Where(t => !string.IsNullOrEmpty(t)));
        }

    /// <summary>A user action that cannot be done: the view is not shown, no dialog is open ...</summary>
    public sealed class ActionException : InvalidOperationException
    {
        public ActionException(string message) : base(message) { }
    }
}
