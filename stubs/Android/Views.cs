// Stand-in for Android.Views and Android.Views.InputMethods: views keep their state and raise
// the events the app subscribes to; the Device drives them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Phone;

namespace Android.Views
{
    /// <summary>
    /// Views keep their properties in plain fields, and one view at a time holds focus in
    /// Device.Current. Taps, long taps, keys and focus changes reach listeners only when
    /// PerformClick, PerformLongClick, DispatchKey, RequestFocus or ClearFocus is called. Nothing
    /// here measures or draws.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Top = 48, Bottom = 80, Left = 3, Right = 5, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613 }

    public enum Keycode { Unknown = 0, Enter = 66 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, AdjustResize = 16, AdjustPan = 32 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public interface IViewParent : Android.Runtime.IJavaObject
    {
        IViewParent Parent { get; }
    }

    public class ContextThemeWrapper : ContextWrapper { }

    public class Window : Java.Lang.Object
    {
        public SoftInput SoftInputMode { get; private set; }
        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public IViewParent Parent { get; internal set; }
        /// <summary>
        /// A new Binder is made on each read, whether or not the view is attached; Android gives
        /// the window's one token, or null when the view is detached.
        /// </summary>
        public IBinder WindowToken => new Android.OS.Binder();

        /// <summary>The android:onClick method name from the layout.</summary>
        public string OnClickMethod { get; set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<KeyEventArgs> KeyPress;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewById(int id) => id == 0 ? null : Descendants().FirstOrDefault(v => v.Id == id);

        /// <summary>This view and, in tree order, every view inside it (list rows excluded).</summary>
        public IEnumerable<View> Descendants()
        {
            yield return this;
            foreach (var child in Children)
                foreach (var v in child.Descendants())
                    yield return v;
        }

        /// <summary>The views inside this one as the user sees them (rows of a list come from its adapter).</summary>
        public virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        /// <summary>The views inside this one that Android lays out, seen or not (a pager's other pages).</summary>
        public virtual IEnumerable<View> LaidOutChildren => Children;

        public bool IsFocused => Device.Current.Focus == this;
        /// <summary>
        /// HasFocus is the same test as IsFocused here; Android's HasFocus is also true when a view
        /// inside this one has focus.
        /// </summary>
        public bool HasFocus => Device.Current.Focus == this;

        /// <summary>
        /// Always moves focus and gives true, even for a view that is disabled or not focusable,
        /// where Android gives false and leaves focus where it was.
        /// </summary>
        public bool RequestFocus()
        {
            var old = Device.Current.Focus;
            if (old == this) return true;
            Device.Current.Focus = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (Device.Current.Focus != this) return;
            Device.Current.Focus = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public bool Post(Action action)
        {
            Device.Of(Context).Post(action);
            return true;
        }

        public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
        public void SetBackgroundResource(int resid) { Background = new Drawable(resid); }
        /// <summary>
        /// Does nothing here; Android moves the view to the end of its parent's children so that it
        /// draws on top.
        /// </summary>
        public void BringToFront() { }

        public bool HasClickHandler => Click != null || OnClickMethod != null;

        /// <summary>A tap: the Click listeners, else the activity's [Export] method named by android:onClick.</summary>
        public virtual bool PerformClick()
        {
            if (Click != null) { Click(this, EventArgs.Empty); return true; }
            if (OnClickMethod == null) return false;
            var target = Context as Android.App.Activity ?? Device.Current.Top;
            var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => (m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? (m.GetCustomAttribute<Java.Interop.ExportAttribute>() != null ? m.Name : null)) == OnClickMethod)
                ?? throw new InvalidOperationException($"Could not find method {OnClickMethod}(View) in {target.GetType().Name} for android:onClick");
            method.Invoke(target, new object[] { this });
            return true;
        }

        public bool PerformLongClick()
        {
            if (LongClick == null) return false;
            var e = new LongClickEventArgs(true);
            LongClick(this, e);
            return e.Handled;
        }

        /// <summary>A hardware key; returns whether a KeyPress listener handled it.</summary>
        public bool DispatchKey(KeyEventActions action, Keycode code)
        {
            if (KeyPress == null) return false;
            var e = new KeyEventArgs(true, code, new KeyEvent(action, code));
            KeyPress(this, e);
            return e.Handled;
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public override IEnumerable<View> Children => children;

        public virtual void AddView(View child)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
            children.Add(child);
            child.Parent = this;
        }

        public void AddView(View child, LayoutParams p)
        {
            child.LayoutParameters = p;
            AddView(child);
        }

        public void RemoveAllViews()
        {
            foreach (var c in children) c.Parent = null;
            children.Clear();
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public interface ISurfaceHolderCallback : Android.Runtime.IJavaObject
    {
        void SurfaceChanged(ISurfaceHolder holder, [Android.Runtime.GeneratedEnum] Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public interface ISurfaceHolder : Android.Runtime.IJavaObject
    {
        void AddCallback(ISurfaceHolderCallback callback);
    }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context) { Holder = new SurfaceHolder(this); }
        public ISurfaceHolder Holder { get; }

        /// <summary>The surface exists while the view is shown on the screen; the Device tells the callbacks.</summary>
        internal sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            public SurfaceHolder(SurfaceView view) { View = view; }
            public SurfaceView View { get; }
            public readonly List<ISurfaceHolderCallback> Callbacks = new List<ISurfaceHolderCallback>();
            public bool Created;
            public void AddCallback(ISurfaceHolderCallback callback)
            {
                Callbacks.Add(callback);
                Device.Current.Post(() => Device.Current.UpdateSurfaces());
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>
        /// When attachToRoot is false the root is not used at all; Android still uses it to make
        /// the inflated view's layout params.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Inflater.Build(context, AppResources.Layout(resource));
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing and always gives true here, unlike Android, which hides the soft keyboard
        /// of that window.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
