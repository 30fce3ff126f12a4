// Stand-in for the AndroidX, Material and SwipeMenuRecyclerView containers the app uses:
// RecyclerView and its adapter, ItemTouchHelper, DrawerLayout, NavigationView, ViewPager, TabLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Phone;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        List<ViewHolder> holders;

        public RecyclerView(Context context) : base(context) { }

        public bool HasFixedSize { get; set; }
        public LayoutManager Layout { get; private set; }
        /// <summary>The ItemTouchHelper attached to this list, which hears the user's drags.</summary>
        internal ItemTouchHelper TouchHelper { get; set; }

        public void SetLayoutManager(LayoutManager layout) { Layout = layout; }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter = adapter;
            if (adapter != null) adapter.Changed += () => holders = null;
            holders = null;
        }

        public Adapter GetAdapter() => adapter;

        /// <summary>One view holder a shown item: created and bound by the app's adapter (rebuilt after it reports a change).</summary>
        public IReadOnlyList<ViewHolder> Holders
        {
            get
            {
                if (holders != null || adapter == null) return holders ?? new List<ViewHolder>();
                holders = new List<ViewHolder>();
                for (int i = 0; i < adapter.ItemCount; i++)
                {
                    var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                    holder.AdapterPosition = i;
                    holder.ItemView.Parent = this;
                    adapter.OnBindViewHolder(holder, i);
                    holders.Add(holder);
                }
                return holders;
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal event Action Changed;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public void NotifyDataSetChanged() => Changed?.Invoke();
            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed?.Invoke();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object { }

        public abstract class ItemDecoration : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }
        public int Orientation { get; }
    }

    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, End = 32;

        public ItemTouchHelper(Callback callback) { TouchCallback = callback; }
        public Callback TouchCallback { get; }
        public RecyclerView Attached { get; private set; }

        public void AttachToRecyclerView(RecyclerView recyclerView) { Attached = recyclerView; recyclerView.TouchHelper = this; }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }

        public abstract class SimpleCallback : Callback
        {
            protected SimpleCallback(int dragDirs, int swipeDirs) { DragDirs = dragDirs; SwipeDirs = swipeDirs; }
            public int DragDirs { get; }
            public int SwipeDirs { get; }
        }
    }
}

namespace Com.Tubb.Smrv
{
    public class SwipeMenuRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public SwipeMenuRecyclerView(Context context) : base(context) { }
    }

    /// <summary>A row whose menu buttons a swipe reveals; here they are always reachable.</summary>
    public class SwipeHorizontalMenuLayout : FrameLayout
    {
        public SwipeHorizontalMenuLayout(Context context) : base(context) { }
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>The first child is the content; the others are drawers, shown only while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }

        public bool Open { get; private set; }

        public bool IsDrawerOpen(int gravity) => Open;
        public void OpenDrawer(int gravity) { Open = true; }
        public void CloseDrawer(int gravity) { Open = false; }

        public IEnumerable<View> Drawers => Children.Skip(1);
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        readonly List<View> headers = new List<View>();
        public NavigationView(Context context) : base(context) { }

        public void AddHeaderView(View view)
        {
            headers.Add(view);
            view.Parent = this;
        }

        public override IEnumerable<View> Children => headers.Concat(base.Children);
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        int current;

        public ViewPager(Context context) : base(context) { }

        /// <summary>A fragment adapter's pages are created at once and added to the activity's fragments.</summary>
        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                RemoveAllViews();
                if (value is FragmentPagerAdapter fpa)
                    for (int i = 0; i < fpa.Count; i++)
                    {
                        var fragment = fpa.GetItem(i);
                        fpa.Manager.Attach(fragment, this);
                        if (fragment.View != null) AddView(fragment.View);
                    }
                current = 0;
            }
        }

        public int CurrentItem
        {
            get => current;
            set
            {
                if (value == current || adapter == null || value < 0 || value >= adapter.Count) return;
                current = value;
                foreach (var l in listeners) l.OnPageSelected(value);
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) { listeners.Add(listener); }

        /// <summary>Only the current page is on screen, but every page is laid out.</summary>
        public override IEnumerable<View> Children => base.Children.Skip(current).Take(1);
        public override IEnumerable<View> LaidOutChildren => base.Children;

        public interface IOnPageChangeListener : global::Android.Runtime.IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace Google.Android.Material.Tabs
{
    using AndroidX.ViewPager.Widget;

    public class TabLayout : FrameLayout
    {
        readonly List<Tab> tabs = new List<Tab>();
        readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();

        public TabLayout(Context context) : base(context) { }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public IReadOnlyList<Tab> Tabs => tabs;
        public int SelectedTabPosition { get; private set; }

        public Tab NewTab() => new Tab(this);
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

        public void AddTab(Tab tab)
        {
            tabs.Add(tab);
            if (tabs.Count == 1) SelectedTabPosition = 0;
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener) { listeners.Add(listener); }

        public void SelectTab(Tab tab)
        {
            int index = tabs.IndexOf(tab);
            if (index < 0 || index == SelectedTabPosition) return;
            SelectedTabPosition = index;
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            foreach (var l in listeners.ToList()) l.OnTabSelected(tab);
        }

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            internal Tab(TabLayout parent) { this.parent = parent; }
            public string Text { get; set; }
            public int Position => parent.tabs.IndexOf(this);
            public Tab SetText(string text) { Text = text; return this; }
            public void Select() => parent.SelectTab(this);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }

        public interface IOnTabSelectedListener : global::Android.Runtime.IJavaObject
        {
            void OnTabReselected(Tab tab);
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
        }

        public class TabLayoutOnPageChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            readonly TabLayout tabLayout;
            public TabLayoutOnPageChangeListener(TabLayout tabLayout) { this.tabLayout = tabLayout; }
            public void OnPageScrollStateChanged(int state) { }
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public void OnPageSelected(int position) => tabLayout.GetTabAt(position)?.Select();
        }

        public class ViewPagerOnTabSelectedListener : Java.Lang.Object, IOnTabSelectedListener
        {
            readonly ViewPager viewPager;
            public ViewPagerOnTabSelectedListener(ViewPager viewPager) { this.viewPager = viewPager; }
            public void OnTabReselected(Tab tab) { }
            public void OnTabSelected(Tab tab) { viewPager.CurrentItem = tab.Position; }
            public void OnTabUnselected(Tab tab) { }
        }
    }
}
