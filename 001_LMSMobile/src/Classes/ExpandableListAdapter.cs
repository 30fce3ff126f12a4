/*
 * Drives an expandable list in which each group is a rake (JRakeResult) and each group expands to
 * one child row for choosing a principal, a destination and a recipient marshaller. The
 * constructor takes the rake list and a map from rake ID to that rake's choices. Groups are read
 * by position from the list, and the child looks up its choices by the group's ID. The child row
 * fills two spinners from those choices, rebuilds the marshaller spinner when the destination
 * changes, and tags its Save button with the rake ID. Save checks the selections and sends them
 * through WebService; on a zero status it updates the rake in place, refreshes the list and
 * collapses the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LMSShared.Model;

namespace LMSMobile.Classes
{
    public class ExpandableListAdapter : BaseExpandableListAdapter
    {
        readonly Android.Content.Context context;

        /// <summary>
        /// Group data, one entry per rake; its order sets the group positions, and its IDs are the
        /// keys looked up in listHashMap.
        /// </summary>
        readonly List<JRakeResult> listDataHeader;
        /// <summary>
        /// Keyed by JRakeResult.ID. Every rake in listDataHeader needs an entry here, or the
        /// dictionary lookup in GetChild throws KeyNotFoundException when that group is expanded.
        /// </summary>
        readonly Dictionary<int, MrshlrPPLDestCarrier> listHashMap;

        public ExpandableListAdapter(Android.Content.Context context, List<JRakeResult> items, Dictionary<int, MrshlrPPLDestCarrier> listHashMap)
        {
            this.context = context;
            this.listDataHeader = items;
            this.listHashMap = listHashMap;
        }

        public override int GroupCount
        {
            get
            {
                // A null rake list yields zero groups instead of an exception.
                return listDataHeader != null ? listDataHeader.Count() : 0;
            }
        }

        public override bool HasStableIds
        {
            get
            {
                return false;
            }
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // childPosition is not used because each group has a single child; the child object is
            // the carrier stored under the rake's ID.
            return listHashMap[listDataHeader[groupPosition].ID];
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Each rake expands to exactly one editing row.
            return 1;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var childdata = (MrshlrPPLDestCarrier)GetChild(groupPosition, childPosition);
            View v = convertView;
            if (convertView == null)
            {
                // A layout is inflated only when there is no recycled view; a recycled convertView
                // keeps its widgets and is refilled below.
                LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);
                v = inflater.Inflate(Resource.Layout.docket_assignment_child, null);
            }

            // Principal
            Spinner cmbPrinciples = v.FindViewById<Spinner>(Resource.Id.cmbPrinciples);
            var principles = new List<CustomList>();
            // Each entity becomes a ScanMode item, so LstAdapter draws it with the spinner layout;
            // ID.Value requires every entity ID to be non-null.
            foreach (var l in childdata.PrincipalList)
                principles.Add(new CustomList() { ID = l.ID.Value, Displaydata = new string[] { l.FullName }, ItemType = CustomList.ListType.ScanMode });
            var pplAdapter = new LstAdapter(context, principles);
            cmbPrinciples.Adapter = pplAdapter;

            // Destination
            Spinner cmbDestination = v.FindViewById<Spinner>(Resource.Id.cmbDestination);
            var destination = new List<CustomList>();
            foreach (var l in childdata.DestinationList)
                destination.Add(new CustomList() { ID = l.ID.Value, Displaydata = new string[] { l.FullName }, ItemType = CustomList.ListType.ScanMode });
            var destAdapter = new LstAdapter(context, destination);
            cmbDestination.Adapter = destAdapter;

            // Marshaller
            Spinner cmbRecipientMarshaller = v.FindViewById<Spinner>(Resource.Id.cmbRecipientMarshaller);

            // The marshaller choices depend on the chosen destination, so the marshaller spinner
            // gets a new adapter each time a destination is selected.
            cmbDestination.ItemSelected += (sender, e) =>
            {
                // SelectedItemId comes from LstAdapter.GetItemId, so this is the CustomList ID,
                // which is the destination entity's ID.
                long selectedItem = cmbDestination.SelectedItemId;

                var marshaller = new List<CustomList>();
                // Keeps entries for the user's last location whose dispatch location is the chosen
                // destination and whose rail flag matches the carrier's. For example, with
                // destination 7 and IsRail true, only rail entries dispatching to 7 from the
                // current location remain.
                foreach (SoureAndDestination soureAndDestination in Rail_RailMenuActivity.SoureAndDestinationList.Where(r => r.LocationID == MainActivity.CurrentUser.LastLocationId && r.DispatchLocationID == selectedItem && r.Rail == childdata.IsRail))
                    marshaller.Add(new CustomList() { ID = soureAndDestination.RecipientMarshallerID.GetValueOrDefault(), Displaydata = new string[] { soureAndDestination.Marshaller }, ItemType = CustomList.ListType.ScanMode });
                var marshallerAdapter = new LstAdapter(context, marshaller);
                cmbRecipientMarshaller.Adapter = marshallerAdapter;
            };

            Button btnSave = v.FindViewById<Button>(Resource.Id.btnSave);
            // The rake ID travels on the button, so BtnSave_Click can find the rake without
            // knowing the group position.
            btnSave.Tag = listDataHeader[groupPosition].ID;
            // Removing the handler before adding it means a recycled view runs BtnSave_Click once
            // per click, not once per earlier bind.
            btnSave.Click -= BtnSave_Click;
            btnSave.Click += BtnSave_Click;
            return v;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return listDataHeader[groupPosition];
        }

        public override long GetGroupId(int groupPosition)
        {
            return listDataHeader[groupPosition].ID;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var headerTitle = (JRakeResult)GetGroup(groupPosition);
            View convertview = convertView;
            if (convertView == null)
            {
                LayoutInflater inflator = (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);
                convertview = inflator.Inflate(Resource.Layout.docket_assignment_parent, null);
            }

            LinearLayout errorLayout = convertview.FindViewById<LinearLayout>(Resource.Id.wagonLayout);
            // Hides the wagon row that the shared parent layout contains, since rake headers do
            // not use it.
            errorLayout.Visibility = ViewStates.Gone;

            TextView header = convertview.FindViewById<TextView>(Resource.Id.lblListHeader);
            // Pads an empty string to width 5, giving five spaces between the name and the counts.
            // For example, RakeName "R12" with 4 of 10 wagons assigned shows "R12     4/10".
            header.Text = string.Format("{0}{1,5}", headerTitle.RakeName, "") + string.Format("{0}/{1}", headerTitle.WagonsWithDestination, headerTitle.RakeWagonCount);

            return convertview;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public int GetGroupPosition(int GroupId)
        {
            // Finds the first rake with that ID and returns its position, or -1 when no rake
            // matches.
            return listDataHeader.IndexOf(listDataHeader.Where(g => g.ID == GroupId).FirstOrDefault());

        }

        /// <summary>
        /// Event handler, hence async void. Any exception, including one from the web call, ends in
        /// the empty catch and shows no message.
        /// </summary>
        async void BtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                var btn = sender as Button;
                if (btn != null)
                {
                    // The button's parent is the child row that holds the spinners, and that row's
                    // parent must be the ExpandableListView; if either cast fails, nothing
                    // happens.
                    var v = btn.Parent as View;
                    if (v != null)
                    {
                        var pv = v.Parent as ExpandableListView;
                        if (pv != null)
                        {
                            CustomToast custToast = new CustomToast();
                            // Matches the rake ID that GetChildView put on the button's Tag.
                            var rake = listDataHeader.Where(r => r.ID == Convert.ToInt32(btn.Tag)).FirstOrDefault();

                            Spinner cmbPrinciples = v.FindViewById<Spinner>(Resource.Id.cmbPrinciples);

                            if (cmbPrinciples != null)
                            {
                                var x = cmbPrinciples.SelectedItem;
                                var ppl = x as CustomList;

                                // A missing selection or an ID of 0 or 1 counts as no principal
                                // and leads to the Principal-required message.
                                if ((ppl != null) && (ppl.ID > 1))
                                {
                                    Spinner cmbDestination = v.FindViewById<Spinner>(Resource.Id.cmbDestination);
                                    if (cmbDestination != null)
                                    {
                                        x = cmbDestination.SelectedItem;
                                        var dest = x as CustomList;
                                        // The destination follows the same rule; failing it falls
                                        // through to the Destination-required message below.
                                        if ((dest != null) && (dest.ID > 1))
                                        {
                                            Spinner cmbMarshaller = v.FindViewById<Spinner>(Resource.Id.cmbRecipientMarshaller);
                                            // The marshaller is optional; with nothing selected, a
                                            // null ID is sent.
                                            var marshaller = cmbMarshaller.SelectedItem as CustomList;

                                            var status = await WebService.SetRakeWagonDestinationPrincipal(dest.ID, ppl.ID, rake.ID, marshaller?.ID);
                                            // Zero status means the save succeeded; any other
                                            // value is shown after the SaveFailed text.
                                            if (status == 0)
                                            {
                                                // All wagons now count as having a destination, so
                                                // after the refresh the header shows a full count
                                                // such as 10/10.
                                                rake.WagonsWithDestination = rake.RakeWagonCount;
                                                rake.PrincipalID = ppl.ID;
                                                rake.DestinationLocationID = dest.ID;
                                                rake.RecipientMarshallerID = marshaller?.ID;

                                                NotifyDataSetChanged();
                                                // Converts the rake ID back to a group position,
                                                // since the button carried only the ID.
                                                pv.CollapseGroup(GetGroupPosition(rake.ID));
                                                return;
                                            }
                                            else
                                            {
                                                custToast.DispatchNotification(context, $"{context.GetString(Resource.String.SaveFailed)} {status}", Sound.Type.Error);
                                                return;
                                            }
                                        }
                                    }

                                    custToast.DispatchNotification(context, $"{context.GetString(Resource.String.Required)} {context.GetString(Resource.String.Destination)}", Sound.Type.Error);
                                    return;
                                }
                            }

                            custToast.DispatchNotification(context, $"{context.GetString(Resource.String.Required)} {context.GetString(Resource.String.Principal)}", Sound.Type.Error);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }


    /// <summary>
    /// Child payload for one rake: the selectable destinations and principals, plus the rail flag
    /// used to filter marshallers. It derives from Java.Lang.Object so GetChild can return it.
    /// </summary>
    public class MrshlrPPLDestCarrier : Java.Lang.Object
    {
        public List<DatabaseEntity> DestinationList { get; set; }
        public List<DatabaseEntity> PrincipalList { get; set; }
        public bool IsRail { get; set; }
    }

    /// <summary>
    /// One rake as a group item. WagonsWithDestination and RakeWagonCount form the header's count,
    /// and the ID fields are overwritten in place after a successful save.
    /// </summary>
    public class JRakeResult : Java.Lang.Object
    {
        public int ID { get; set; }
        public string RakeName { get; set; }
        public int WagonsWithDestination { get; set; }
        public int RakeWagonCount { get; set; }
        public int? PrincipalID { get; set; }
        public int? DestinationLocationID { get; set; }
        public int RailOperatorID { get; set; }
        public int? RecipientMarshallerID { get; set; }
    }
}
