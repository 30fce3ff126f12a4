// Stand-in for Android.Widget and Android.Text: text fields, buttons, layouts, toasts, and the
// adapter views, which call the app's adapter for every row they show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Phone;

namespace Android.Text
{
    /// <summary>
    /// Text views store their text and tell their watchers each time it is set, and compound
    /// buttons flip their state on a tap. Toasts end up in Device.Current.Toasts. Adapter views ask
    /// the adapter for one row per item and drop those rows when it reports a change, building them
    /// again on the next read of Rows. Spinners keep a selection and post ItemSelected, raising it
    /// only once the spinner is laid out and only when the selection differs from the last one
    /// reported.
    /// </summary>
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, TextVariationPassword = 128 }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(string editable) { Editable = editable; }
        public string Editable { get; }
    }
}

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>Setting the text tells the TextChanged and AfterTextChanged listeners, as Android's text watchers are told.</summary>
        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(text));
            }
        }

        public string Hint { get; set; }
        public float TextSize { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public GravityFlags Gravity { get; set; }
        public Color TextColor { get; private set; }
        public ImeAction ImeOptions { get; set; } = ImeAction.Done;
        public InputTypes InputType { get; set; }

        public void SetTextColor(Color color) { TextColor = color; }
        /// <summary>
        /// Ignores the height; Android sets the view's height in pixels.
        /// </summary>
        public void SetHeight(int pixels) { }
        /// <summary>
        /// Puts the action id into ImeOptions; Android stores the label and id separately and
        /// leaves the IME options unchanged.
        /// </summary>
        public void SetImeActionLabel(string label, ImeAction actionId) { ImeOptions = actionId; }

        /// <summary>The IME's action key; returns whether a listener handled it.</summary>
        public bool OnEditorAction(ImeAction action)
        {
            if (EditorAction == null) return false;
            var e = new EditorActionEventArgs(true, action, null);
            EditorAction(this, e);
            return e.Handled;
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context) : base(context) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        /// <summary>A tap toggles the state, then tells the click listeners.</summary>
        public override bool PerformClick()
        {
            // A tap on a checked RadioButton unchecks it here; in Android a tap never unchecks a
            // radio button.
            Checked = !Checked;
            base.PerformClick();
            // Always gives true; Android gives whether a click listener handled the tap.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }

    public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

    public class RadioButton : CompoundButton { public RadioButton(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Bitmap Bitmap { get; private set; }
        public int ImageResource { get; private set; }
        public void SetImageBitmap(Bitmap bm) { Bitmap = bm; ImageResource = 0; }
        public void SetImageResource(int resId) { ImageResource = resId; Bitmap = null; }
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class ProgressBar : View { public ProgressBar(Context context) : base(context) { } }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }

    public class GridLayout : ViewGroup { public GridLayout(Context context) : base(context) { } }

    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public class ScrollView : FrameLayout { public ScrollView(Context context) : base(context) { } }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public int Year { get; internal set; }
        public int Month { get; internal set; }
        public int DayOfMonth { get; internal set; }
    }

    public class Filter : Java.Lang.Object { }

    public class Toast : Java.Lang.Object
    {
        public Toast(Context context) { }
        public View View { get; set; }
        public ToastLength Duration { get; set; }
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { text = text, Duration = duration };

        /// <summary>
        /// Ignores the position; Android places the toast by it.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }

        /// <summary>The Device keeps the toast's text, read from its view when it has one.</summary>
        public void Show()
        {
            var shown = text ?? string.Join(" ", View.Descendants().OfType<TextView>().Where(t => t.Visibility == ViewStates.Visible).Select(t => t.Text));
            Device.Current.Toasts.Add(shown);
        }
    }

    // ---- adapters ----

    public interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter { }

    public interface IExpandableListAdapter : Android.Runtime.IJavaObject
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetGroup(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        bool HasStableIds { get; }
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList objects;

        public ArrayAdapter(Context context, int resource, IList objects)
        {
            this.context = context;
            this.resource = resource;
            this.objects = objects;
        }

        public override int Count => objects.Count;
        public override Java.Lang.Object GetItem(int position) => objects[position] as Java.Lang.Object ?? new Java.Lang.Boxed(objects[position]);
        public override long GetItemId(int position) => position;

        /// <summary>Inflates the row layout and puts the item's text in its TextView, as Android's ArrayAdapter does.</summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            // Takes the first TextView inside the row; with this constructor Android's
            // ArrayAdapter throws unless the row itself is a TextView.
            var text = view as TextView ?? view.Descendants().OfType<TextView>().First();
            text.Text = objects[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, (IList)objects) { }
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action Changed;
        public abstract int GroupCount { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool HasStableIds { get; }
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    // ---- adapter views ----

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        internal abstract IAdapter RawAdapter { get; }

        public virtual int SelectedItemPosition => InvalidPosition;
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 ? RawAdapter.GetItem(SelectedItemPosition) : null;
        public long SelectedItemId => SelectedItemPosition >= 0 ? RawAdapter.GetItemId(SelectedItemPosition) : long.MinValue;
        public int Count => RawAdapter?.Count ?? 0;

        public virtual void SetSelection(int position) { }

        /// <summary>The rows on screen, built by the adapter (rebuilt after it reports a change).</summary>
        List<View> rows;
        public IReadOnlyList<View> Rows => rows ??= BuildRows();
        protected virtual List<View> BuildRows()
        {
            var a = RawAdapter;
            var list = new List<View>();
            if (a != null)
                for (int i = 0; i < a.Count; i++)
                {
                    // Every row is built up front with no recycled view; Android builds only the
                    // rows on screen and passes scrolled-off rows back as convertView.
                    var v = a.GetView(i, null, this);
                    if (v != null) v.Parent = this;
                    list.Add(v);
                }
            return list;
        }
        protected void DataChanged() { rows = null; }

        public virtual bool PerformItemClick(int position)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, Rows.ElementAtOrDefault(position), position, RawAdapter.GetItemId(position)));
            return true;
        }

        public bool PerformItemLongClick(int position)
        {
            if (ItemLongClick == null) return false;
            var e = new ItemLongClickEventArgs(true, this, Rows.ElementAtOrDefault(position), position, RawAdapter.GetItemId(position));
            ItemLongClick(this, e);
            return e.Handled;
        }

        protected void RaiseItemSelected(int position)
        {
            // The view passed is null here; Android passes the view of the selected row.
            if (position >= 0) ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, RawAdapter.GetItemId(position)));
            else NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T adapter;
        protected AdapterView(Context context) : base(context) { }

        internal override IAdapter RawAdapter => adapter;

        public virtual T Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                if (value is BaseAdapter b) b.Changed += OnAdapterChanged;
                OnAdapterChanged();
            }
        }

        protected virtual void OnAdapterChanged() { DataChanged(); }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }

        /// <summary>The rows are laid out with the list (their spinners report their selection).</summary>
        public override IEnumerable<View> LaidOutChildren => Rows.Where(r => r != null);
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter expandable;
        readonly HashSet<int> expanded = new HashSet<int>();
        /// <summary>What each shown row is: its group and child (-1 for the group row).</summary>
        readonly List<(int Group, int Child)> positions = new List<(int, int)>();

        public ExpandableListView(Context context) : base(context) { }

        public event EventHandler<GroupExpandEventArgs> GroupExpand;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            expandable = adapter;
            expanded.Clear();
            if (adapter is BaseExpandableListAdapter b) b.Changed += DataChanged;
            DataChanged();
        }

        public IExpandableListAdapter ExpandableListAdapter => expandable;

        public bool ExpandGroup(int groupPos)
        {
            if (!expanded.Add(groupPos)) return false;
            DataChanged();
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPos));
            return true;
        }

        public bool CollapseGroup(int groupPos)
        {
            // No collapse event is raised here; Android tells its group-collapse listener.
            if (!expanded.Remove(groupPos)) return false;
            DataChanged();
            return true;
        }

        protected override List<View> BuildRows()
        {
            var list = new List<View>();
            positions.Clear();
            if (expandable == null) return list;
            for (int g = 0; g < expandable.GroupCount; g++)
            {
                list.Add(expandable.GetGroupView(g, expanded.Contains(g), null, this));
                positions.Add((g, -1));
                if (!expanded.Contains(g)) continue;
                int n = expandable.GetChildrenCount(g);
                for (int c = 0; c < n; c++)
                {
                    list.Add(expandable.GetChildView(g, c, c == n - 1, null, this));
                    positions.Add((g, c));
                }
            }
            foreach (var v in list) if (v != null) v.Parent = this;
            return list;
        }

        /// <summary>Tapping a group row expands or collapses it.</summary>
        public override bool PerformItemClick(int position)
        {
            _ = Rows;
            var (group, child) = positions[position];
            // A tap on a child row raises nothing here, unlike Android, which tells its
            // child-click listener.
            if (child >= 0) return false;
            if (expanded.Contains(group)) CollapseGroup(group); else ExpandGroup(group);
            return true;
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }

    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        int selected = InvalidPosition;
        int notified = InvalidPosition;
        bool pending;

        protected AbsSpinner(Context context) : base(context) { }

        public override int SelectedItemPosition => selected;

        /// <summary>A new adapter selects its first item; the listener hears of it on the next layout pass.</summary>
        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                selected = value != null && value.Count > 0 ? 0 : InvalidPosition;
                notified = InvalidPosition;
                base.Adapter = value;
            }
        }

        protected override void OnAdapterChanged()
        {
            base.OnAdapterChanged();
            int count = Count;
            if (selected >= count) selected = count - 1;
            if (selected < 0 && count > 0) selected = 0;
            ScheduleNotify();
        }

        public override void SetSelection(int position)
        {
            selected = position >= 0 && position < Count ? position : selected;
            ScheduleNotify();
        }

        /// <summary>Like Android, ItemSelected comes later, posted to the UI thread, and only when the selection changed.</summary>
        void ScheduleNotify()
        {
            if (pending) return;
            pending = true;
            Device.Of(Context).Post(() =>
            {
                pending = false;
                Notify();
            });
        }

        /// <summary>Android's layout pass tells the listener of a changed selection, once the spinner is on screen.</summary>
        internal void Notify()
        {
            if (selected == notified || !Device.Of(Context).IsLaidOut(this)) return;
            notified = selected;
            RaiseItemSelected(selected);
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
    }
}
