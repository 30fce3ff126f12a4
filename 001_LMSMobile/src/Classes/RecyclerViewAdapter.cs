/*
 * Binds a list of CustomList items to RecyclerView cards and raises click events. Each card shows
 * either text on a rounded coloured background or an image decoded from Base64. OnCreateViewHolder
 * picks the card layout, OnBindViewHolder fills each view, and the view holder passes clicks and
 * long clicks with the current position back to the adapter. The adapter then raises ItemClick or
 * ItemLongClick. A card is outlined when its ID matches either the static
 * DynamicListAdapter.SelectedPktId or this adapter's selectedpkt.
 */
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using System;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile.Classes
{
    class RecyclerViewAdapter : RecyclerView.Adapter
    {
        public event EventHandler<RecyclerViewAdapterClickEventArgs> ItemClick;
        public event EventHandler<RecyclerViewAdapterClickEventArgs> ItemLongClick;

        public List<CustomList> Items;
        /// <summary>
        /// Starts at -1, so it outlines no item unless an item's ID is -1.
        /// </summary>
        public int selectedpkt = -1;

        public RecyclerViewAdapter(List<CustomList> _items)
        {
            Items = _items;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int LayoutId = Resource.Layout.mycardview;
            // The layout is chosen from the first item only, so every item in a list gets the same
            // layout; an empty list gives mycardview.
            if (Items.FirstOrDefault() != null && Items.FirstOrDefault().ItemType == CustomList.ListType.Inspectionphotolist)
            {
                LayoutId = Resource.Layout.itemsection;
            }
            View itemView = LayoutInflater.From(parent.Context).Inflate(LayoutId, parent, false);
            RecyclerViewAdapterViewHolder viewHolder = new RecyclerViewAdapterViewHolder(itemView, OnClick, OnLongClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = Items[position];
            var holder = viewHolder as RecyclerViewAdapterViewHolder;
            TextView tvtext = holder.ItemView.FindViewById<TextView>(Resource.Id.text);
            // The item ID is kept on the text view's Tag so handlers can read it from the view.
            tvtext.Tag = item.ID;
            var img = holder.ItemView.FindViewById<ImageView>(Resource.Id.image);
            var data = item.Displaydata[0];
            // A blank first display string marks an image item, whose Base64 data is in
            // Displaydata[1].
            if (!string.IsNullOrWhiteSpace(data))
            {
                tvtext.Text = data;
                img.Visibility = ViewStates.Gone;
                tvtext.Visibility = ViewStates.Visible;
                GradientDrawable drawable = new GradientDrawable();
                drawable.SetShape(ShapeType.Rectangle);
                // Eight values give x and y radii for the four corners, all 15.
                drawable.SetCornerRadii(new float[] { 15, 15, 15, 15, 15, 15, 15, 15 });
                if (item.Displaydata.Length > 1 && !string.IsNullOrWhiteSpace(item.Displaydata[1]))
                {
                    int finished;
                    // For example, ["A","x","3"] is blue (0,0,255); ["A","x","0"] or no third
                    // value is (9,46,32); a single entry or a blank second one is (66,99,0).
                    if (item.Displaydata.Length > 2 && !string.IsNullOrWhiteSpace(item.Displaydata[2]) && Int32.TryParse(item.Displaydata[2], out finished) && finished > 0)
                    {
                        drawable.SetColor(Color.Rgb(0, 0, 255));
                    }
                    else
                    {
                        drawable.SetColor(Color.Rgb(9, 46, 32));
                    }
                }
                else
                {
                    drawable.SetColor(Color.Rgb(66, 99, 0));
                }

                if (DynamicListAdapter.SelectedPktId == item.ID || selectedpkt == item.ID)
                {
                    // A selected card gets a 15px red border on top of its fill colour.
                    drawable.SetStroke(15, Color.Rgb(255, 0, 0));
                }

                tvtext.Background = drawable;
            }
            else
            {
                tvtext.Visibility = ViewStates.Gone;
                img.Visibility = ViewStates.Visible;

                // Convert.FromBase64String throws FormatException on malformed data.
                byte[] bytes = Convert.FromBase64String(item.Displaydata[1]);
                var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                img.SetImageBitmap(bitmap);
            }
        }

        public override int ItemCount
        {
            get
            {
                // A null list shows no rows instead of throwing.
                if (Items != null)
                {
                    return Items.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public CustomList GetItem(int position)
        {
            return Items[position];
        }

        void OnClick(RecyclerViewAdapterClickEventArgs args)
        {
            // Does nothing when no handler is subscribed.
            ItemClick?.Invoke(this, args);
        }

        void OnLongClick(RecyclerViewAdapterClickEventArgs args)
        {
            ItemLongClick?.Invoke(this, args);
        }
    }

    public class RecyclerViewAdapterViewHolder : RecyclerView.ViewHolder
    {

        public RecyclerViewAdapterViewHolder(View itemView, Action<RecyclerViewAdapterClickEventArgs> clickListener, Action<RecyclerViewAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            // AdapterPosition is read when the click happens, so it reflects the holder's current
            // position after items move.
            itemView.Click += (sender, e) => clickListener(new RecyclerViewAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new RecyclerViewAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    /// <summary>
    /// Carries the clicked item view and its adapter position; GetItem maps the position back to
    /// the CustomList.
    /// </summary>
    public class RecyclerViewAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
