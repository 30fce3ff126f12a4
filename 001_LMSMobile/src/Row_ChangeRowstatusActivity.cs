/*
 * Lists rows in one of two modes chosen by the boolean "data" extra: true sets or unsets rows as
 * empty, false opens or closes them. OnResume reloads masterList from WebService.GetRowsMobile(0)
 * each time the screen returns and filters it by mode. binddata then turns masterList plus the
 * filter text into a new adapter. Tapping a row finds it in masterList by ID, asks for
 * confirmation and sends a change type to WebService.UpdateRow. On success the row's flags and
 * status text are changed locally and the list is redrawn without reloading.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Row_ChangeRowstatusActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        /// <summary>
        /// True for the set-empty mode and false for open/close; it is read once from the "data"
        /// extra and defaults to false when the extra is missing.
        /// </summary>
        private bool settope;
        private ProgressBar pgbar;
        private EditText txtFilter;
        private ListView lstrow;
        /// <summary>
        /// Rows from the last load after mode filtering. It starts empty, so the filter handler
        /// does nothing before the first load.
        /// </summary>
        private List<Row> masterList = new List<Row>();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.row_changerowstatus);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            // The header title follows the mode: common_close when false, common_set when true.
            this.settope = this.Intent.GetBooleanExtra("data", false);
            if (!settope)
                new CommonHeader(this, this.GetString(Resource.String.common_close), drawerLayout);
            else
                new CommonHeader(this, this.GetString(Resource.String.common_set), drawerLayout);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pbEventsLoading);
            // The bar is shown and hidden within this synchronous method; the row load itself runs
            // later in OnResume without it.
            pgbar.Visibility = ViewStates.Visible;
            txtFilter = FindViewById<EditText>(Resource.Id.txtFilter);

            txtFilter.TextChanged += TxtFilter_TextChanged;

            lstrow = FindViewById<ListView>(Resource.Id.lstrow);
            lstrow.ItemClick += Lstrow_ItemClick;

            pgbar.Visibility = ViewStates.Gone;
            // Keeps the keyboard closed on entry, even though the filter box can take focus.
            this.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // With no current user nothing is loaded, and the list keeps its previous contents.
            if (MainActivity.CurrentUser != null)
            {
                masterList = await WebService.GetRowsMobile(0);
                if (!settope)
                {
                    // Close mode hides rows whose Locked is true; rows with false or null stay
                    // listed.
                    masterList = masterList.Where(r => r.Locked != true).ToList();
                }
                else if (!MainActivity.CurrentUser.UserLocations.Where(l => l.ID == MainActivity.CurrentUser.LastLocationId).FirstOrDefault().IsDepot)
                {
                    // This filter applies in set mode at a location that is not a depot (the user
                    // location whose ID is LastLocationId), and it keeps only rows with ATPVolume
                    // 0 or null. At a depot all rows remain.
                    masterList = masterList.Where(r => r.ATPVolume == 0 || r.ATPVolume == null).ToList();
                }
                binddata();

                // Hides the keyboard again after the load if some view has focus.
                if (this.CurrentFocus != null)
                {
                    InputMethodManager imm = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.None);
                }
            }
        }


        /// <summary>
        /// Every text change rebuilds the adapter from masterList; before rows arrive there is
        /// nothing to filter.
        /// </summary>
        private void TxtFilter_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (masterList != null && masterList.Count > 0)
            {
                binddata();
            }
        }

        private void Lstrow_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (lstrow.Adapter is LstAdapter)
            {
                LstAdapter adp = (LstAdapter)lstrow.Adapter;
                // The ID is matched against r.ID rather than indexing masterList by position,
                // because the shown list may be filtered and reordered.
                long rowId = adp.GetItemId(e.Position);
                Row clickedrow = masterList.Where(r => r.ID == rowId).FirstOrDefault();
                if (clickedrow != null)
                {
                    string title = "";
                    string message = "";
                    string confirm = "";
                    string changetype = "";

                    // The texts and change type depend on the mode and the row's current flag. In
                    // set mode, Empty true sends "not pe" and otherwise "pe". In close mode, Open
                    // true sends "close" and otherwise "open".
                    if (settope)
                    {
                        if (clickedrow.Empty)
                        {
                            title = this.GetString(Resource.String.row_changerowstatus_unsetrowempty_title);
                            message = this.GetString(Resource.String.row_changerowstatus_toast_unsetrowempty) + " " + clickedrow.RowName + " " + this.GetString(Resource.String.common_confirm);
                            confirm = this.GetString(Resource.String.common_yes).ToUpper();
                            changetype = "not pe";
                        }
                        else
                        {
                            title = this.GetString(Resource.String.common_set) + "?";
                            message = this.GetString(Resource.String.row_changerowstatus_toast_setrowempty) + " " + clickedrow.RowName + " " + this.GetString(Resource.String.common_confirm);
                            confirm = this.GetString(Resource.String.common_set).ToUpper();
                            changetype = "pe";
                        }
                    }
                    else
                    {
                        if (clickedrow.Open)
                        {
                            title = this.GetString(Resource.String.common_closerow) + "?";
                            message = this.GetString(Resource.String.common_closerow) + " " + clickedrow.RowName + "?";
                            confirm = this.GetString(Resource.String.common_closerow).ToUpper();
                            changetype = "close";
                        }
                        else
                        {
                            title = (this.GetString(Resource.String.common_open) ?? "") + "?";
                            message = this.GetString(Resource.String.common_open) + " " + clickedrow.RowName + "?";
                            confirm = this.GetString(Resource.String.common_openrow).ToUpper();
                            changetype = "open";
                        }
                    }
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                    alert.SetMessage(message);
                    alert.SetTitle(title);
                    alert.SetCancelable(true);
                    alert.SetPositiveButton(confirm, async (senderAlert, args) =>
                    {
                        // clickedrow is the same object held in masterList, so the changes made
                        // below show up when binddata rebuilds the list.
                        int result = await WebService.UpdateRow(clickedrow.ID.Value, changetype);
                        Sound sound = new Sound();
                        CustomToast toast = new CustomToast();
                        switch (result)
                        {
                            case 0:
                                // On success the flag of the mode is flipped: Empty when setting
                                // empty, Open when opening or closing.
                                if (settope)
                                    clickedrow.Empty = !clickedrow.Empty;
                                else
                                    clickedrow.Open = !clickedrow.Open;
                                // Empty takes precedence over Open: a row that is Open and has
                                // just been set empty displays "Empty".
                                if (clickedrow.Empty)
                                    clickedrow.Status = "Empty";
                                else if (clickedrow.Open)
                                    clickedrow.Status = "Open";
                                else
                                    clickedrow.Status = "Closed";

                                binddata();
                                break;
                            // This code gets the already-suspended message, and the row is left
                            // unchanged.
                            case 102310:
                                sound.PlayCustomSound(Sound.Type.Error);
                                toast.DispatchNotification(this, this.GetString(Resource.String.common_failure_alreadysuspended), Sound.Type.Error);
                                break;
                            default:
                                sound.PlayCustomSound(Sound.Type.Error);
                                toast.DispatchNotification(this, this.GetString(Resource.String.common_unknownerror) + " " + result, Sound.Type.Error);
                                break;
                        }
                    });
                    // The cancel button has an empty handler, so pressing it only closes the
                    // dialog.
                    alert.SetNegativeButton(Resource.String.common_cancel, (senderAlert, args) =>
                    {
                    });
                    alert.Create().Show();
                }
            }
        }

        /// <summary>
        /// With filter text, it keeps rows whose name contains the trimmed text, comparing both in
        /// upper case, and sorts them by yard then name. For example, " a1 " matches "RA12".
        /// Without filter text, masterList is used in its loaded order.
        /// </summary>
        private void binddata()
        {
            List<Row> filtered = new List<Row>();
            if (!string.IsNullOrWhiteSpace(txtFilter.Text))
                filtered = masterList.Where(r => r.RowName.ToUpper().Contains(txtFilter.Text.Trim().ToUpper())).OrderBy(r => r.YardName).ThenBy(r => r.RowName).ToList();
            else
                filtered = masterList;

            List<CustomList> sList = new List<CustomList>();
            foreach (Row r in filtered)
            {
                // Three display columns in order: yard, row name, status.
                sList.Add(new CustomList() { ID = r.ID.Value, Displaydata = new string[] { r.YardName, r.RowName, r.Status }, ItemType = CustomList.ListType.Row });
            }
            LstAdapter valadp = new LstAdapter(this, sList);
            lstrow.Adapter = valadp;
        }

        /// <summary>
        /// Back closes an open navigation drawer first; the activity closes only when the drawer is
        /// already closed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            else
                base.OnBackPressed();
        }
    }
}
