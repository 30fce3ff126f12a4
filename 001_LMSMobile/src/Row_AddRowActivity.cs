/*
 * Screen for creating a row: it loads yards from the web service and the current user's companies
 * at the last location into two spinners, each headed by a placeholder entry with ID -1. Picking a
 * principal with a positive ID opens a dialog whose view comes from SelectLogspecification, and
 * its positive button stores that dialog's log specification in lspec and shows it in lblLogspec.
 * Tapping the label reopens the dialog preloaded with the current choice. The add-row button
 * checks the row name, lspec and yard, sends them to WebService.AddRow, and turns the returned
 * code into a sound and a toast, closing the screen on success.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Row_AddRowActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private TextView txtrowname;
        private TextView lblLogspec;
        private Spinner lstprincipals;
        private Spinner lstyards;
        private ProgressBar pgbar;
        /// <summary>
        /// Log specification chosen in the dialog. It is null until a positive button is pressed,
        /// and it is reset to null whenever the principal changes or the dialog is cancelled.
        /// btnAddRowClicked requires it to be non-null with a positive ID.
        /// </summary>
        private LogSpecificationForMobile lspec;
        private Sound sound = new Sound();
        private CustomToast CustomToast = new CustomToast();

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.row_addrow);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            CommonHeader common = new CommonHeader(this, this.GetString(Resource.String.row_addrow_title), drawerLayout);
            txtrowname = FindViewById<TextView>(Resource.Id.txtrowname);
            lblLogspec = FindViewById<TextView>(Resource.Id.lblLogspec);
            lstprincipals = FindViewById<Spinner>(Resource.Id.lstprincipals);
            lstyards = FindViewById<Spinner>(Resource.Id.lstyards);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pbEventsLoading);
            // The bar is visible only while yards are awaited; the principal spinner is filled
            // afterwards from in-memory user data.
            pgbar.Visibility = ViewStates.Visible;
            // OnCreate is async void, so it returns to Android at this await, and the yard spinner
            // has no adapter until the call completes.
            List<LMSShared.Model.Yard> yards = await WebService.GetYards();
            // The placeholder with ID -1 keeps the default selection invalid, because every check
            // below requires ID > 0. Yards follow it sorted by name, so yards "B" and "A" give
            // [placeholder, A, B].
            List<CustomList> singleList = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-" + GetString(Resource.String.common_scanstart).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode } };
            foreach (Yard y in yards.OrderBy(y => y.YardName))
                singleList.Add(new CustomList() { ID = (int)y.ID, Displaydata = new string[] { y.YardName }, ItemType = CustomList.ListType.ScanMode });
            LstAdapter rowadp = new LstAdapter(this, singleList);
            lstyards.Adapter = rowadp;
            pgbar.Visibility = ViewStates.Gone;

            singleList = new List<CustomList>() { new CustomList() { ID = -1, Displaydata = new string[] { "-" + GetString(Resource.String.common_scanstart).ToUpper() + "-" }, ItemType = CustomList.ListType.ScanMode } };
            // Only companies whose EnabledLocationId and LocationID both equal the user's
            // LastLocationId are offered. A null company ID becomes 0, which the > 0 checks treat
            // like the placeholder.
            foreach (UserCompany uc in MainActivity.CurrentUser.UserCompanyList.Where(uc => uc.EnabledLocationId == MainActivity.CurrentUser.LastLocationId && uc.LocationID == MainActivity.CurrentUser.LastLocationId).OrderBy(p => p.FullName))
                singleList.Add(new CustomList() { ID = uc.ID.GetValueOrDefault(), Displaydata = new string[] { uc.FullName }, ItemType = CustomList.ListType.ScanMode });
            LstAdapter prinadp = new LstAdapter(this, singleList);
            lstprincipals.Adapter = prinadp;

            // If the spinner reports its initial placeholder selection, the handler only clears
            // lspec, since that entry's ID is -1.
            lstprincipals.ItemSelected += Lstprincipals_ItemSelected;
            lblLogspec.Click += LblLogspec_Click;
        }

        /// <summary>
        /// A new principal always clears the previous specification before the dialog opens, so a
        /// specification from another principal cannot be submitted. Selecting the placeholder
        /// clears it without opening a dialog.
        /// </summary>
        private void Lstprincipals_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (lstprincipals.SelectedItem is CustomList)
            {
                if (((CustomList)lstprincipals.SelectedItem).ID > 0)
                {
                    this.lspec = null;
                    lblLogspec.Text = "";
                    SelectLogspecification sl = new SelectLogspecification(this, new UserCompany() { ID = ((CustomList)lstprincipals.SelectedItem).ID, FullName = ((CustomList)lstprincipals.SelectedItem).Displaydata[0] });
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this, Resource.Style.Theme_CustomDialogAlert);
                    alert.SetTitle(GetString(Resource.String.common_logspec_title));
                    alert.SetCancelable(true);
                    alert.SetView(sl.masterlayout);
                    alert.SetPositiveButton(Resource.String.common_scanstart, (senderAlert, args) =>
                    {
                        // sl.lspec is read when the button is pressed, not when the dialog is
                        // built, so it reflects the choice made inside the dialog's view.
                        this.lspec = sl.lspec;
                        lblLogspec.Text = sl.lspec.ConcatenateLogspec;
                    });
                    alert.SetNegativeButton(Resource.String.common_cancel, (senderAlert, args) =>
                    {
                        this.lspec = null;
                        lblLogspec.Text = "";
                    });
                    alert.Create().Show();
                }
                else
                {
                    this.lspec = null;
                    lblLogspec.Text = "";
                }
            }
        }

        /// <summary>
        /// Lets the user change an existing choice. It acts only when lspec has a positive ID and a
        /// real principal is selected, and the dialog is built with the current lspec passed in.
        /// </summary>
        private void LblLogspec_Click(object sender, EventArgs e)
        {
            if (lspec != null && lspec.ID > 0)
            {
                if (lstprincipals.SelectedItem is CustomList && ((CustomList)lstprincipals.SelectedItem).ID > 0)
                {
                    // The progress bar stays visible while this dialog is open and is hidden by
                    // either button.
                    pgbar.Visibility = ViewStates.Visible;
                    SelectLogspecification sl = new SelectLogspecification(this, new UserCompany() { ID = ((CustomList)lstprincipals.SelectedItem).ID, FullName = ((CustomList)lstprincipals.SelectedItem).Displaydata[0] }, lspec);
                    Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this, Resource.Style.Theme_CustomDialogAlert);
                    alert.SetTitle(GetString(Resource.String.common_logspec_title));
                    alert.SetCancelable(true);
                    alert.SetView(sl.masterlayout);
                    alert.SetPositiveButton(Resource.String.common_scanstart, (senderAlert, args) =>
                    {
                        // The label is rewritten only when the dialog's specification differs from
                        // the stored one.
                        if (sl.lspec != this.lspec)
                        {
                            this.lspec = sl.lspec;
                            lblLogspec.Text = sl.lspec.ConcatenateLogspec;
                        }
                        pgbar.Visibility = ViewStates.Gone;
                    });
                    alert.SetNegativeButton(Resource.String.common_cancel, (senderAlert, args) =>
                    {
                        pgbar.Visibility = ViewStates.Gone;
                    });
                    alert.Create().Show();
                }
            }
        }

        /// <summary>
        /// Export exposes this method to Java under this name, so the layout can bind the button's
        /// click to it.
        /// </summary>
        [Export("btnAddRowClicked")]
        public async void btnAddRowClicked(View v)
        {
            // Checks run in the order row name, log specification, yard. The first one that fails
            // plays the error sound, shows its own toast, and nothing is sent.
            if (!string.IsNullOrWhiteSpace(txtrowname.Text))
            {
                if (lspec != null && lspec.ID > 0)
                {
                    if (lstyards.SelectedItem is CustomList && ((CustomList)lstyards.SelectedItem).ID > 0)
                    {
                        // The result is a status code: 0 is handled as created and 2301 as a name
                        // that already exists. Any other value is shown with the generic error
                        // text, the row name and the number.
                        int result = await WebService.AddRow(txtrowname.Text, lspec.ID, ((CustomList)lstyards.SelectedItem).ID);
                        switch (result)
                        {
                            case 0:
                                sound.PlayCustomSound(Sound.Type.Success);
                                this.CustomToast.DispatchNotification(this, this.GetString(Resource.String.row_addrow_toast_rowname) + " " + txtrowname.Text + " " + this.GetString(Resource.String.common_success), Sound.Type.Success);
                                // The screen closes only on success; on failure the form stays
                                // filled, so the name can be changed and submitted again.
                                this.Finish();
                                break;
                            case 2301:
                                sound.PlayCustomSound(Sound.Type.Error);
                                this.CustomToast.DispatchNotification(this, this.GetString(Resource.String.row_addrow_toast_rowname) + " " + txtrowname.Text + " " + this.GetString(Resource.String.common_alrdyexists) + " " + this.GetString(Resource.String.row_addrow_toast_choosename), Sound.Type.Error);
                                break;
                            default:
                                sound.PlayCustomSound(Sound.Type.Error);
                                this.CustomToast.DispatchNotification(this, this.GetString(Resource.String.common_unknownerror) + " " + txtrowname.Text + " " + result, Sound.Type.Error);
                                break;
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        this.CustomToast.DispatchNotification(this, this.GetString(Resource.String.common_failure_selectyard), Sound.Type.Error);
                    }


                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    this.CustomToast.DispatchNotification(this, this.GetString(Resource.String.common_failure_logspec), Sound.Type.Error);
                }

            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                this.CustomToast.DispatchNotification(this, this.GetString(Resource.String.row_addrow_toast_parameterpleaseenterrowname), Sound.Type.Error);
            }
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
