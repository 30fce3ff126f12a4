/*
 * Builds a vertical Android layout of four cascading spinners (source, location, type, detail)
 * from a list of delay type definitions, and resolves the chosen definition's ID. The constructor
 * builds every view at once. The source spinner is filled with distinct sources, and the other
 * three start with only a placeholder entry. Each spinner's ItemSelected handler rebuilds the next
 * spinner from the definitions that match every selection above it, or blanks the lower spinners
 * when its own choice is not a real entry. Only the detail handler sets DelayID, which the caller
 * reads after placing masterlayout in its own view.
 */
using Android.Content;
using Android.Widget;
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LMSMobile.Classes
{
    /// <summary>
    /// Holds the spinners and the definition list as shared state, so the handlers read the current
    /// selections straight from the spinners rather than from event arguments.
    /// </summary>
    public class SelectDelay
    {
        private Context _context;
        /// <summary>
        /// Stays 0 until all four spinners hold real entries that match a definition, so a caller
        /// can treat 0 as no complete choice.
        /// </summary>
        public int DelayID { get; private set; }
        private List<DelayTypeDefinition> delayelements = new List<DelayTypeDefinition>();

        /// <summary>
        /// Public so the caller can add the finished view tree to its screen; it exists only after
        /// the constructor has run.
        /// </summary>
        public LinearLayout masterlayout;

        Spinner cmbSource;
        Spinner cmbLocation;
        Spinner cmbType;
        Spinner cmbDetail;

        public SelectDelay(List<DelayTypeDefinition> _delayelements, Context context)
        {
            // The list is stored by reference and never copied, so every later filter reads this
            // same list.
            delayelements = _delayelements;
            _context = context;
            BuilDelays();
        }

        private void BuilDelays()
        {
            masterlayout = new LinearLayout(_context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical,
                Background = _context.GetDrawable(Resource.Color.Teal)
            };

            // Each label goes into masterlayout just before its spinner, so the children alternate
            // label and spinner in top-to-bottom order.
            TextView icon = new TextView(_context) { Text = _context.GetString(Resource.String.Source), TextSize = 20 };
            masterlayout.AddView(icon);

            cmbSource = new Spinner(_context);
            // Index 0 of every spinner is this placeholder with ID -1, and the handlers test ID >
            // 0, so the placeholder or any definition ID of 0 or below counts as nothing selected.
            var _listitems = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-" + _context.GetString(Resource.String.Select).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode } };

            // Gives one entry per SourceID, sorted by source text, and appends them after the
            // placeholder so it stays first. For example, three definitions with SourceID 3, 3 and
            // 5 give the placeholder plus two entries.
            foreach (DelayTypeDefinition d in delayelements.DistinctBy(d => d.SourceID).OrderBy(d => d.Source))
                _listitems.Add(new CustomList() { ID = d.SourceID, Displaydata = new string[] { d.Source }, ItemType = CustomList.ListType.ScanMode });

            LstAdapter lstadapter = new LstAdapter(_context, _listitems);
            cmbSource.Adapter = lstadapter;
            cmbSource.ItemSelected += CmbSource_ItemSelected;
            masterlayout.AddView(cmbSource);

            TextView lbllocation = new TextView(_context) { Text = _context.GetString(Resource.String.Location), TextSize = 20 };
            masterlayout.AddView(lbllocation);
            cmbLocation = new Spinner(_context);
            // The lower spinners start with only the placeholder until the spinner above them has
            // a real selection.
            buildblankdd(cmbLocation);
            cmbLocation.ItemSelected += CmbLocation_ItemSelected;
            masterlayout.AddView(cmbLocation);

            TextView lbltype = new TextView(_context) { Text = _context.GetString(Resource.String.Type), TextSize = 20 };
            masterlayout.AddView(lbltype);
            cmbType = new Spinner(_context);
            buildblankdd(cmbType);
            cmbType.ItemSelected += CmbType_ItemSelected;
            masterlayout.AddView(cmbType);

            TextView lbldetail = new TextView(_context) { Text = _context.GetString(Resource.String.Detail), TextSize = 20 };
            masterlayout.AddView(lbldetail);
            cmbDetail = new Spinner(_context);
            buildblankdd(cmbDetail);
            cmbDetail.ItemSelected += CmbDetail_ItemSelected;
            masterlayout.AddView(cmbDetail);
        }

        /// <summary>
        /// Runs when a source is picked. A real source replaces the location list with locations
        /// for that source only. A placeholder pick blanks location, type and detail.
        /// </summary>
        private void CmbSource_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var selectsource = cmbSource.SelectedItem as CustomList;
            if (selectsource != null && selectsource.ID > 0)
            {
                var _listitems = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-" + _context.GetString(Resource.String.Select).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode } };

                // Location IDs are made distinct only within the chosen source, so the same
                // LocationID can appear under different sources.
                foreach (DelayTypeDefinition d in delayelements.Where(d => d.SourceID == selectsource.ID).DistinctBy(d => d.LocationID).OrderBy(d => d.Location))
                    _listitems.Add(new CustomList() { ID = d.LocationID, Displaydata = new string[] { d.Location }, ItemType = CustomList.ListType.ScanMode });

                LstAdapter lstadapter = new LstAdapter(_context, _listitems);
                cmbLocation.Adapter = lstadapter;

                // A count of 2 means the placeholder plus exactly one real location. That location
                // is selected automatically so its own handler can go on to fill the type list.
                if (_listitems.Count == 2)
                    cmbLocation.SetSelection(1);
            }
            else
            {
                // Type and detail are blanked here as well, because a placeholder source must not
                // leave stale choices further down.
                buildblankdd(cmbLocation);
                buildblankdd(cmbType);
                buildblankdd(cmbDetail);
            }
        }
        /// <summary>
        /// Rebuilds the type list from definitions that match both the chosen source and location.
        /// If the source is not real, the handler does nothing and leaves the lower spinners as
        /// they are.
        /// </summary>
        private void CmbLocation_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var selectsource = cmbSource.SelectedItem as CustomList;
            if (selectsource != null && selectsource.ID > 0)
            {
                var selectlocation = cmbLocation.SelectedItem as CustomList;
                if (selectlocation != null && selectlocation.ID > 0)
                {
                    var _listitems = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-" + _context.GetString(Resource.String.Select).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode } };

                    // Filtering on both IDs keeps type choices limited to combinations that exist
                    // in the definitions, not every type known for the location.
                    foreach (DelayTypeDefinition d in delayelements.Where(d => d.SourceID == selectsource.ID && d.LocationID == selectlocation.ID).DistinctBy(d => d.TypeID).OrderBy(d => d.Type))
                        _listitems.Add(new CustomList() { ID = d.TypeID, Displaydata = new string[] { d.Type }, ItemType = CustomList.ListType.ScanMode });

                    LstAdapter lstadapter = new LstAdapter(_context, _listitems);
                    cmbType.Adapter = lstadapter;

                    // Same single-choice rule as for locations: placeholder plus one type gives a
                    // count of 2, and that type is selected for the user.
                    if (_listitems.Count == 2)
                        cmbType.SetSelection(1);
                }
                else
                {
                    buildblankdd(cmbType);
                    buildblankdd(cmbDetail);
                }
            }
        }
        /// <summary>
        /// Fills the detail list from definitions that match source, location and type. A
        /// placeholder type blanks only the detail spinner.
        /// </summary>
        private void CmbType_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var selectsource = cmbSource.SelectedItem as CustomList;
            if (selectsource != null && selectsource.ID > 0)
            {
                var selectlocation = cmbLocation.SelectedItem as CustomList;
                if (selectlocation != null && selectlocation.ID > 0)
                {
                    var selecttype = cmbType.SelectedItem as CustomList;
                    if (selecttype != null && selecttype.ID > 0)
                    {
                        var _listitems = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-" + _context.GetString(Resource.String.Select).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode } };

                        // After this step, a real detail pick identifies the full four-part key
                        // that the detail handler looks up.
                        foreach (DelayTypeDefinition d in delayelements.Where(d => d.SourceID == selectsource.ID && d.LocationID == selectlocation.ID && d.TypeID == selecttype.ID).DistinctBy(d => d.DetailID).OrderBy(d => d.Detail))
                            _listitems.Add(new CustomList() { ID = d.DetailID, Displaydata = new string[] { d.Detail }, ItemType = CustomList.ListType.ScanMode });

                        LstAdapter lstadapter = new LstAdapter(_context, _listitems);
                        cmbDetail.Adapter = lstadapter;

                        if (_listitems.Count == 2)
                            cmbDetail.SetSelection(1);
                    }
                    else
                    {
                        buildblankdd(cmbDetail);
                    }

                }
            }
        }
        /// <summary>
        /// Clears DelayID before any check, so any incomplete or placeholder selection leaves 0
        /// rather than an earlier ID.
        /// </summary>
        private void CmbDetail_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            DelayID = 0;
            var selectsource = cmbSource.SelectedItem as CustomList;
            if (selectsource != null && selectsource.ID > 0)
            {
                var selectlocation = cmbLocation.SelectedItem as CustomList;
                if (selectlocation != null && selectlocation.ID > 0)
                {
                    var selecttype = cmbType.SelectedItem as CustomList;
                    if (selecttype != null && selecttype.ID > 0)
                    {
                        var selectdetail = cmbDetail.SelectedItem as CustomList;
                        if (selectdetail != null && selectdetail.ID > 0)
                        {
                            // DelayID is only set to a definition when all four selections are real
                            // entries; otherwise it stays 0. If no definition matches the four IDs,
                            // FirstOrDefault yields null and GetValueOrDefault turns it into 0.
                            DelayID = delayelements.Where(d => d.SourceID == selectsource.ID && d.LocationID == selectlocation.ID && d.TypeID == selecttype.ID && d.DetailID == selectdetail.ID).Select(d => d.ID).FirstOrDefault().GetValueOrDefault();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gives a spinner a new adapter that holds only the placeholder entry, which is the blank
        /// state that every handler treats as no selection.
        /// </summary>
        private void buildblankdd(Spinner spnr)
        {
            var _listitems = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-" + _context.GetString(Resource.String.Select).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode } };
            LstAdapter lstadapter = new LstAdapter(_context, _listitems);
            spnr.Adapter = lstadapter;
        }
    }
}
