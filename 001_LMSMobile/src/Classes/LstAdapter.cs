/*
 * Turns a list of CustomList items into rows for spinners and list views, choosing a layout for
 * each item from its ItemType. Each item carries an ID and a Displaydata string array whose
 * meaning depends on the type. Every type reads index 0 as its first text, and later indices fill
 * further fields or choose colours and icons. GetItemId returns the item ID, so a spinner's
 * SelectedItemId is the chosen item's ID, and getIndex maps an ID back to a position. GetView
 * inflates a new layout for each non-null item rather than reusing convertView, and a failure
 * while filling a row is caught so the view built so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace LMSMobile.Classes
{
    public class LstAdapter : BaseAdapter
    {
        Context context;
        /// <summary>
        /// Public, so callers can read or replace the items; Count, GetItem and GetItemId read it
        /// on every call.
        /// </summary>
        public List<CustomList> Items;

        public LstAdapter(Context context, List<CustomList> _items) : base()
        {
            this.context = context;
            this.Items = _items;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the CustomList itself, which GetView casts back to CustomList.
            return Items[position];
        }

        public override long GetItemId(int position)
        {
            // The CustomList ID becomes the row ID, which Spinner.SelectedItemId reports.
            return Items[position].ID;
        }

        /// <summary>
        /// Maps an item ID back to its position, for example to select a spinner entry by ID. It
        /// uses the first match and returns -1 when Items is null.
        /// </summary>
        public int getIndex(int Id)
        {
            var item = Items?.Where(i => i.ID == Id).FirstOrDefault();
            if (Items != null)
                return Items.IndexOf(item);
            else
                return -1;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is returned unchanged only when no layout gets inflated, which happens
            // when the item is null or GetItem throws.
            View view = convertView;
            try
            {
                var item = GetItem(position);
                if (item != null)
                {
                    LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);
                    TextView tvDescription = null;
                    CustomList x = (CustomList)item;

                    // Each case inflates its own layout and reads fixed Displaydata indices. An
                    // array shorter than the highest index a case reads throws, and the catch
                    // below returns the view built so far.
                    switch (x.ItemType)
                    {
                        case CustomList.ListType.MenuItem:
                            view = inflater.Inflate(Resource.Layout.docket_assignment_parent, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.lblListHeader);
                            tvDescription.Text = x.Displaydata[0];
                            break;
                        // Same as MenuItem, but hides the wagon row that the shared layout
                        // contains.
                        case CustomList.ListType.LocationItem:
                            view = inflater.Inflate(Resource.Layout.docket_assignment_parent, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.lblListHeader);
                            tvDescription.Text = x.Displaydata[0];
                            LinearLayout errorLayout = view.FindViewById<LinearLayout>(Resource.Id.wagonLayout);
                            errorLayout.Visibility = ViewStates.Gone;
                            break;
                        case CustomList.ListType.SettingsItem:
                            view = inflater.Inflate(Resource.Layout.activity_home_row, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.lblListHeader);
                            tvDescription.Text = x.Displaydata[0];
                            ImageView iv = view.FindViewById<ImageView>(Resource.Id.icon);
                            // The icon is chosen by an exact match on Displaydata[1]; any other
                            // text keeps the layout's default icon.
                            switch (x.Displaydata[1])
                            {
                                case "About this version":
                                    iv.Background = context.GetDrawable(Resource.Drawable.icons8_crop_32);
                                    break;
                                case "Terms of use":
                                    iv.Background = context.GetDrawable(Resource.Drawable.twotone_help_black_18dp);
                                    break;
                                case "Privacy policy":
                                    iv.Background = context.GetDrawable(Resource.Drawable.icons8_hand_cursor_24);
                                    break;
                            }
                            break;
                        case CustomList.ListType.UserMenu:
                            view = inflater.Inflate(Resource.Layout.activity_home_account, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.lblListHeader);
                            tvDescription.Text = x.Displaydata[0];
                            tvDescription.SetTextColor(Color.Black);
                            iv = view.FindViewById<ImageView>(Resource.Id.icon);
                            // The icon is chosen by item ID 1 to 4; any other ID keeps the default
                            // icon.
                            switch (x.ID)
                            {
                                case 1:
                                    iv.Background = context.GetDrawable(Resource.Drawable.baseline_person_pin_black_18dp);
                                    break;
                                case 2:
                                    iv.Background = context.GetDrawable(Resource.Drawable.icons8_users_32);
                                    break;
                                case 3:
                                    iv.Background = context.GetDrawable(Resource.Drawable.twotone_settings_black_18dp);
                                    break;
                                case 4:
                                    iv.Background = context.GetDrawable(Resource.Drawable.icons8_to_do_24);
                                    break;
                            }
                            break;

                        case CustomList.ListType.CountryItem:
                        // Spinner entries. ExpandableListAdapter builds its principal, destination
                        // and marshaller choices as ScanMode items, so they use this layout.
                        case CustomList.ListType.ScanMode:
                            view = inflater.Inflate(Resource.Layout.spinner_style, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.spinnerText);
                            tvDescription.Text = x.Displaydata[0];
                            break;
                        case CustomList.ListType.Info:
                            view = inflater.Inflate(Resource.Layout.docket_assignment_parent, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.lblListHeader);
                            // SetHeight takes pixels, so the height is 20 px whatever the screen
                            // density.
                            tvDescription.SetHeight(20);
                            tvDescription.Text = x.Displaydata[0];
                            LinearLayout errorLayout1 = view.FindViewById<LinearLayout>(Resource.Id.wagonLayout);
                            errorLayout1.Visibility = ViewStates.Gone;
                            break;
                        case CustomList.ListType.LogLookup:
                            view = inflater.Inflate(Resource.Layout.docket_list_item, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.lotDocketRef);
                            TextView docketDocket = view.FindViewById<TextView>(Resource.Id.docketDocket);
                            tvDescription.Text = x.Displaydata[0];
                            docketDocket.Text = x.Displaydata[1];

                            // Only the exact string "True" gives light green; anything else,
                            // including null, gives light pink.
                            if ((x.Displaydata[2] != null) && (x.Displaydata[2] == "True"))
                                view.SetBackgroundColor(Color.Rgb(144, 238, 144));
                            else
                                view.SetBackgroundColor(Color.Rgb(255, 204, 203));
                            break;
                        case CustomList.ListType.Row:
                            view = inflater.Inflate(Resource.Layout.row_icon, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.rowName);
                            TextView rowType = view.FindViewById<TextView>(Resource.Id.rowType);
                            TextView rowStatus = view.FindViewById<TextView>(Resource.Id.rowStatus);
                            tvDescription.Text = x.Displaydata[0];
                            rowType.Text = x.Displaydata[1];
                            rowStatus.Text = x.Displaydata[2];

                            // Status colours: "Empty" is blue, "Open" is green, and any other
                            // value is red.
                            if (x.Displaydata[2] == "Empty")
                                rowStatus.SetTextColor(Color.Rgb(0, 0, 255));
                            else if (x.Displaydata[2] == "Open")
                                rowStatus.SetTextColor(Color.Rgb(0, 255, 0));
                            else
                                rowStatus.SetTextColor(Color.Rgb(255, 0, 0));
                            break;
                        case CustomList.ListType.ProgressiveDCRow:
                            view = inflater.Inflate(Resource.Layout.docket_collection, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.progressDocketAuditNumber);
                            TextView DocketDue = view.FindViewById<TextView>(Resource.Id.progressDocketDue);
                            TextView DocumentStatus = view.FindViewById<TextView>(Resource.Id.documentStatus);
                            TextView RejectionCount = view.FindViewById<TextView>(Resource.Id.txtRejCount);
                            tvDescription.Text = x.Displaydata[0];
                            DocketDue.Text = x.Displaydata[1];
                            DocumentStatus.Text = x.Displaydata[2];
                            RejectionCount.Text = x.Displaydata[3];

                            // bool.Parse accepts "True" or "False" in any letter case; any other
                            // text throws and stops filling the row.
                            if (bool.Parse(x.Displaydata[4]))
                                DocketDue.SetTextColor(Color.Rgb(0, 255, 0));
                            else
                                DocketDue.SetTextColor(Color.Rgb(255, 0, 0));
                            break;
                        case CustomList.ListType.Docketphotolist:
                            view = inflater.Inflate(Resource.Layout.cameraeditlist, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.txtNumber);
                            TextView DocketNumber = view.FindViewById<TextView>(Resource.Id.txtName);
                            TextView paymentratio = view.FindViewById<TextView>(Resource.Id.txtCount);
                            ImageView Picture = view.FindViewById<ImageView>(Resource.Id.image1);
                            tvDescription.Text = x.Displaydata[0];
                            DocketNumber.Text = x.Displaydata[1];
                            paymentratio.Text = x.Displaydata[2];
                            // Any image path other than the NoCamera asset shows the camera icon.
                            if (x.Displaydata[3] != "/Assets/NoCamera.png")
                                Picture.SetBackgroundResource(Resource.Drawable.ic_photo_camera_black_24dp);
                            // Displaydata[5] sets the number's colour: "Pre-advised" red, "Ready"
                            // green, "Processing" blue; other values keep the layout's colour.
                            switch (x.Displaydata[5])
                            {
                                case "Pre-advised":
                                    tvDescription.SetTextColor(Color.Rgb(255, 0, 0));
                                    break;
                                case "Ready":
                                    tvDescription.SetTextColor(Color.Rgb(0, 255, 0));
                                    break;
                                case "Processing":
                                    tvDescription.SetTextColor(Color.Rgb(0, 0, 255));
                                    break;
                            }
                            break;
                        case CustomList.ListType.LiftItem:
                            view = inflater.Inflate(Resource.Layout.activity_lifting_list, null);
                            // The row's view ID is set to the item ID, so code holding the view
                            // can read the item ID from it.
                            view.Id = x.ID;
                            tvDescription = view.FindViewById<TextView>(Resource.Id.docketDocketRef);
                            TextView docketRef = view.FindViewById<TextView>(Resource.Id.docketName);
                            TextView docketDueDate = view.FindViewById<TextView>(Resource.Id.docketDocket);
                            tvDescription.Text = x.Displaydata[0];
                            docketRef.Text = x.Displaydata[1];
                            docketDueDate.Text = x.Displaydata[2];
                            break;

                        case CustomList.ListType.LoadedLogList:
                            view = inflater.Inflate(Resource.Layout.loaded_log_list, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.LoadedVehicle);

                            // Displaydata[2] holds a boolean string; "False" shows the vehicle in
                            // red and "True" in black.
                            if (bool.Parse(x.Displaydata[2]) == true)
                                tvDescription.SetTextColor(Color.Rgb(0, 0, 0));
                            else
                                tvDescription.SetTextColor(Color.Rgb(255, 0, 0));

                            tvDescription.Text = x.Displaydata[0];
                            TextView tvAudit = view.FindViewById<TextView>(Resource.Id.LoadedVehicleAudit);
                            tvAudit.Text = x.Displaydata[1];

                            if (x.Displaydata.Length > 2)
                            {
                                TextView tvExplanation = view.FindViewById<TextView>(Resource.Id.LoadedVehicleExplanation);
                                tvExplanation.Text = x.Displaydata[3];
                                tvExplanation.Visibility = ViewStates.Visible;
                            }
                            break;
                        case CustomList.ListType.RakeItem:
                            view = inflater.Inflate(Resource.Layout.rail_rake_listitem, null);
                            var checkbox = view.FindViewById<CheckBox>(Resource.Id.chkRakeSelected);
                            // Tag carries the item ID, so a checkbox handler can tell which rake
                            // was toggled.
                            checkbox.Checked = x.Selected;
                            checkbox.Tag = x.ID;

                            // "".PadLeft(5) yields five spaces between the two fields, for example
                            // "R12     10".
                            checkbox.Text = x.Displaydata[0] + "".PadLeft(5) + x.Displaydata[1];
                            break;
                        case CustomList.ListType.WagonItem:
                            view = inflater.Inflate(Resource.Layout.rail_rake_destination_listitem, null);
                            GridLayout glCard = view.FindViewById<GridLayout>(Resource.Id.glCard);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.tvNumber);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.tvNumber);
                            TextView tvDestY = view.FindViewById<TextView>(Resource.Id.tvDestinationY);
                            TextView tvDestN = view.FindViewById<TextView>(Resource.Id.tvDestinationN);

                            // Selected wagons get the green card; others get blue gray.
                            if (x.Selected)
                                glCard.SetBackgroundResource(Resource.Color.green);
                            else
                                glCard.SetBackgroundResource(Resource.Color.blue_gray);

                            tvDescription.Text = x.Displaydata[0];
                            tvDestY.Text = x.Displaydata[1];
                            // Displaydata[2] must be a colour string that Color.ParseColor
                            // accepts, such as "#FF0000"; otherwise it throws and the row stays
                            // partly filled.
                            tvDestN.SetBackgroundColor(Color.ParseColor(x.Displaydata[2]));
                            tvDestN.Text = x.Displaydata[3];
                            break;
                        case CustomList.ListType.Order:
                            view = inflater.Inflate(Resource.Layout.docket_important_listrow, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.itemCode);
                            TextView lblLotNumber = view.FindViewById<TextView>(Resource.Id.lblLotNumber);
                            TextView assemblyError = view.FindViewById<TextView>(Resource.Id.assemblyError);
                            TextView labelError = view.FindViewById<TextView>(Resource.Id.labelError);
                            tvDescription.Text = x.Displaydata[0];
                            lblLotNumber.Text = x.Displaydata[1];
                            assemblyError.Text = x.Displaydata[2];
                            labelError.Text = x.Displaydata[3];

                            // Light pink when Displaydata[3] is "Reqd" or Displaydata[2] contains
                            // "Failed", "Not Inspected" or "Expired"; light green otherwise.
                            if ((x.Displaydata[3] == "Reqd") || x.Displaydata[2].Contains("Failed") || x.Displaydata[2].Contains("Not Inspected") || x.Displaydata[2].Contains("Expired"))
                                view.SetBackgroundColor(Color.Rgb(255, 204, 203));
                            else
                                view.SetBackgroundColor(Color.Rgb(144, 238, 144));
                            break;
                        case CustomList.ListType.Rows:
                            view = inflater.Inflate(Resource.Layout.container_important_listrow, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.itemCode);
                            lblLotNumber = view.FindViewById<TextView>(Resource.Id.lblLotNumber);
                            assemblyError = view.FindViewById<TextView>(Resource.Id.assemblyError);
                            labelError = view.FindViewById<TextView>(Resource.Id.labelError);
                            tvDescription.Text = x.Displaydata[0];
                            lblLotNumber.Text = x.Displaydata[1];
                            assemblyError.Text = x.Displaydata[2];
                            labelError.Text = x.Displaydata[3];

                            // Same rule as Order, except that "Expired" does not turn the row
                            // pink.
                            if ((x.Displaydata[3] == "Reqd") || x.Displaydata[2].Contains("Failed") || x.Displaydata[2].Contains("Not Inspected"))
                                view.SetBackgroundColor(Color.Rgb(255, 204, 203));
                            else
                                view.SetBackgroundColor(Color.Rgb(144, 238, 144));
                            break;

                        case CustomList.ListType.Filter:
                            view = inflater.Inflate(Resource.Layout.callintime_list_item, null);
                            var cb = view.FindViewById<CheckBox>(Resource.Id.cbCallInTime);
                            cb.Checked = x.Selected;
                            // As with RakeItem, Tag holds the item ID for the check handler.
                            cb.Tag = x.ID;
                            cb.Text = x.Displaydata[0];
                            break;

                        case CustomList.ListType.FilterSelection:
                            view = inflater.Inflate(Resource.Layout.whse_mgmt_docket_listitem, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.tvFilterName);
                            tvDescription.Text = x.Displaydata[0];
                            TextView tvFilterValue = view.FindViewById<TextView>(Resource.Id.tvFilterValue);
                            tvFilterValue.Text = x.Displaydata[1];
                            break;

                        default:
                            view = inflater.Inflate(Resource.Layout.docket_assignment_parent, null);
                            tvDescription = view.FindViewById<TextView>(Resource.Id.lblListHeader);
                            tvDescription.Text = x.Displaydata[0];

                            // A non-zero Success colours the label red; zero keeps the layout's
                            // colour.
                            if (x.Success != 0)
                                tvDescription.SetTextColor(Color.Rgb(255, 0, 0));

                            LinearLayout errorLayout2 = view.FindViewById<LinearLayout>(Resource.Id.wagonLayout);
                            errorLayout2.Visibility = ViewStates.Gone;
                            break;
                    }
                }
            }
            catch (Exception)
            { }
            // This may be convertView, a newly filled layout, or a partly filled layout if filling
            // threw.
            return view;
        }

        public override int Count
        {
            get
            {
                // Null Items gives zero rows.
                return Items != null ? Items.Count() : 0;
            }
        }
    }
}
