/*
 * Builds a vertical Android layout with two dropdowns: the user picks a target yard, then a row
 * within that yard, and the chosen row's ID is kept in TargetRowID. The constructor adds the
 * labels and spinners, then starts an async load. That load fetches the rows for the log spec,
 * fills the yard spinner with distinct yards, and only then hooks the yard selection handler.
 * Choosing a yard rebuilds the row spinner from the rows already loaded. Choosing a row sets
 * TargetRowID, which callers read along with masterlayout.
 */
using Android.Content;
using Android.Widget;
using static Android.App.ActionBar;
using System.Collections.Generic;
using System.Linq;
using AndroidX.AppCompat.App;

namespace LMSMobile.Classes;

public class MoveLog
{
    public LinearLayout masterlayout;
    Context _context;
    Spinner cmbYard;
    Spinner cmbRow;
    int Logspecid;
    public int TargetRowID;
    /// <summary>
    /// Holds every row returned for the log spec; it is filled once by createYarddropdown and
    /// filtered per yard by CmbYard_ItemSelected, so changing yard needs no further web call.
    /// </summary>
    List<LMSShared.Model.Row> rowList = new List<LMSShared.Model.Row>();
    public MoveLog(Context context, int logspecid)
    {
        Logspecid = logspecid;
        _context = context;

        this.masterlayout = new LinearLayout(context)
        { LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent), Orientation = Android.Widget.Orientation.Vertical, Background = context.GetDrawable(2131099711) };

        // One layout-params object is shared by all four views, giving each a 40px left and 20px
        // top margin.
        LinearLayout.LayoutParams i = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
        i.SetMargins(40, 20, 0, 0);
        TextView targetyard = new TextView(context) { Text = "Target Yard", TextSize = 20 };
        masterlayout.AddView(targetyard, i);

        cmbYard = new Spinner(_context);
        masterlayout.AddView(cmbYard, i);
        // createYarddropdown is async void and not awaited, so the constructor returns before the
        // yard spinner has an adapter.
        createYarddropdown();

        TextView targetrw = new TextView(context) { Text = "Target Row", TextSize = 20 };
        masterlayout.AddView(targetrw, i);

        cmbRow = new Spinner(_context);
        cmbRow.ItemSelected += CmbRow_ItemSelected;
        masterlayout.AddView(cmbRow, i);
    }

    /// <summary>
    /// Reads both spinners' current items rather than e.Position, so TargetRowID stays 0 unless a
    /// real yard (ID &gt; 0) and a real row (ID &gt; 0) are both selected; the "-SELECT-" entries
    /// carry ID -1.
    /// </summary>
    private void CmbRow_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
    {
        CustomList selyard = cmbYard.SelectedItem as CustomList;
        if (selyard != null && selyard.ID > 0)
        {
            CustomList selrw = cmbRow.SelectedItem as CustomList;
            if (selrw != null && selrw.ID > 0)
                TargetRowID = selrw.ID;
            else
                TargetRowID = 0;
        }
        else
            TargetRowID = 0;
    }

    private async void createYarddropdown()
    {
        // The list starts with a placeholder of ID -1, so the first entry shown is not a yard and
        // counts as no choice in both handlers.
        List<CustomList> _lst = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-SELECT-" }, ItemType = CustomList.ListType.ScanMode } };
        rowList = await WebService.GetYardsForLogSpecWithClosedRows(Logspecid);
        // Rows are sorted by yard name and one entry is kept per YardID; for example rows in yard
        // B (id 2), yard A (id 1) and yard A (id 1) give "-SELECT-", A, B.
        foreach (var item in rowList.OrderBy(y => y.YardName))
        {
            if (!_lst.Any(y => y.ID == item.YardID))
                _lst.Add(new CustomList() { ID = item.YardID.Value, Displaydata = new string[] { item.YardName }, ItemType = CustomList.ListType.ScanMode });
        }
        LstAdapter adapter = new LstAdapter(_context, _lst);
        cmbYard.Adapter = adapter;
        // The yard handler is attached only after rowList is filled, so its filtering always runs
        // against loaded rows.
        cmbYard.ItemSelected += CmbYard_ItemSelected;
    }

    private void CmbYard_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
    {
        CustomList sel = cmbYard.SelectedItem as CustomList;
        // When the placeholder is selected, the row spinner is left as it was.
        if (sel != null && sel.ID > 0)
        {
            var _lst = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-SELECT-" }, ItemType = CustomList.ListType.ScanMode } };
            // Keeps only rows of the chosen yard, sorted by row name, with one entry per row ID.
            foreach (var item in rowList.Where(r => r.YardID == sel.ID).OrderBy(r => r.RowName))
            {
                if (!_lst.Any(r => r.ID == item.ID))
                    _lst.Add(new CustomList() { ID = item.ID.Value, Displaydata = new string[] { item.RowName }, ItemType = CustomList.ListType.ScanMode });
            }
            LstAdapter adapter = new LstAdapter(_context, _lst);
            cmbRow.Adapter = adapter;
        }
    }
}
