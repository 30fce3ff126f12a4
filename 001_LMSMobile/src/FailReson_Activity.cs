/*
 * Lets the user tick one or more fixed failure reasons and keeps the chosen reasons in shared
 * preferences. Every tap toggles a reason in Filters and writes the comma-joined list to the
 * "UserInfo" store under "FailReason". binddata rebuilds the list on each resume and restores the
 * ticks from Filters. The Filter button closes the activity only after a choice has been saved,
 * and otherwise shows a one-button dialog.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LMSMobile.Classes;
using Android.Content;
using Android.Views;
using Java.Interop;
using AndroidX.DrawerLayout.Widget;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class FailReson_Activity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        ListView lstfail;
        /// <summary>
        /// Display texts of the ticked reasons, in the order they were tapped. It starts empty for
        /// each instance and is not read back from preferences here.
        /// </summary>
        List<string> Filters = new List<string>();
        /// <summary>
        /// Comma-joined copy of Filters as last saved; Filter checks it to decide whether a choice
        /// exists.
        /// </summary>
        string FailStr;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.FilterActivity);
            try
            {
                // The views are set up only when a user is signed in, and OnResume applies the
                // same check before touching them.
                if (MainActivity.CurrentUser != null)
                {
                    drawerLayout = (DrawerLayout)FindViewById(Resource.Id.drawer_layout);
                    CommonHeader cheader = new CommonHeader(this, "", drawerLayout, false, false);
                    lstfail = FindViewById<ListView>(Resource.Id.filters);
                    Window.SetSoftInputMode(Android.Views.SoftInput.StateAlwaysHidden);
                }
            }
            catch { }
        }
        protected override void OnResume()
        {
            base.OnResume();
            if (MainActivity.CurrentUser != null)
            {
                var txtloc = (TextView)this.FindViewById(Resource.Id.header_lblLocation);
                // Refreshes the header location label in case the user's location changed while
                // away.
                if (txtloc.Text != MainActivity.CurrentUser.LocationFullName)
                    txtloc.Text = MainActivity.CurrentUser.LocationFullName;
                var btnloadunknown = (Button)this.FindViewById(Resource.Id.buttonFilter);
                if (btnloadunknown.Text != "Select")
                    btnloadunknown.Text = "Select";
                // Rebuilding on each resume restores the ticks from Filters, so what is shown
                // matches what is saved.
                binddata();
            }
        }
        private void binddata()
        {
            List<CustomList> lstdata = new List<CustomList>();
            // The five reasons are fixed here; IDs 1 to 5 are what click handling uses to find the
            // tapped item.
            lstdata.Add(new CustomList { ID = 1, Displaydata = new string[] { "Bug" }, ItemType = CustomList.ListType.Filter });
            lstdata.Add(new CustomList { ID = 2, Displaydata = new string[] { "Dirt on Logs" }, ItemType = CustomList.ListType.Filter });
            lstdata.Add(new CustomList { ID = 3, Displaydata = new string[] { "Fungi" }, ItemType = CustomList.ListType.Filter });
            lstdata.Add(new CustomList { ID = 4, Displaydata = new string[] { "Insects" }, ItemType = CustomList.ListType.Filter });
            lstdata.Add(new CustomList { ID = 5, Displaydata = new string[] { "Smoke damage" }, ItemType = CustomList.ListType.Filter });
            foreach (var item in lstdata)
                item.Selected = Filters.Contains(item.Displaydata.FirstOrDefault());
            var adapter = new LstAdapter(this, lstdata);
            lstfail.Adapter = adapter;
            // binddata runs on every resume, so the handler is removed before it is added to keep
            // it attached only once.
            lstfail.ItemClick -= lstFilters_ItemClick;
            lstfail.ItemClick += lstFilters_ItemClick;
        }
        private void lstFilters_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var sndr = sender as ListView;
            if (sndr != null)
            {
                var adapter = sndr.Adapter as LstAdapter;
                if (adapter != null)
                {
                    // Finds the reason whose ID equals the row id reported by the click.
                    var data = adapter.Items.Where(l => l.ID == e.Id).FirstOrDefault();
                    if (data != null)
                    {
                        // A reason is removed only when it is both stored and ticked; otherwise it
                        // is added.
                        if (Filters.Contains(data.Displaydata.FirstOrDefault()) && data.Selected)
                            Filters.Remove(data.Displaydata.FirstOrDefault());
                        else
                            Filters.Add(data.Displaydata.FirstOrDefault());
                        data.Selected = !data.Selected;
                        adapter.NotifyDataSetChanged();
                        var preferences = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
                        // Saved after every tap. Example: tapping "Fungi" then "Bug" stores
                        // "Fungi,Bug", and tapping "Fungi" again stores "Bug".
                        FailStr = string.Join(",", Filters);
                        var prefEditor = preferences.Edit();
                        prefEditor.PutString("FailReason", FailStr);
                        prefEditor.Apply();
                    }
                }
            }
        }
        /// <summary>
        /// Export lets the Java side call this method by name, such as from an onClick attribute in
        /// the layout.
        /// </summary>
        [Export("Filter")]
        public async void Filter(View v)
        {
            if (string.IsNullOrEmpty(FailStr))
                await DisplayCustomDialog("", "Please select at least one option", "OK");
            else
                Finish();
        }
        Task<string> DisplayCustomDialog(string dialogTitle, string dialogMessage, string dialogPositiveBtnLabel)
        {
            // Wraps the dialog in a task that completes with the button label when the positive
            // button is pressed, so callers can await the user's answer.
            var tcs = new TaskCompletionSource<string>();

            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(dialogTitle);
            alert.SetMessage(dialogMessage);
            alert.SetPositiveButton(dialogPositiveBtnLabel, (senderAlert, args) =>
            {
                tcs.SetResult(dialogPositiveBtnLabel);
            });
            alert.Create().Show();
            return tcs.Task;
        }
    }
}
