/*
 * Lets the user choose a container from a spinner, mark it as passed or failed inspection, and
 * save that result. OnCreate loads the spinner items asynchronously through ContainerInfo.
 * Selecting an item with a positive ID enables the Pass and Fail buttons, and a stored failed
 * result shows its saved reason. Pass and Fail only set the shared PassedInspection flag and show
 * or hide the reason box. Save compares that flag with the item's stored result and calls
 * UpdateContainer only when they differ.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using System.Collections.Generic;
using System;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Container_InspectContainerActivity : AppCompatActivity
    {
        private DrawerLayout drawerLayout;
        private ProgressBar pgbar;
        private EditText txtreason;
        private Spinner cmbContainer;
        private Button btnPass;
        private Button btnFail;
        private Sound sound = new Sound();
        private CustomToast customToast = new CustomToast();

        private ContainerInfo continfo;
        /// <summary>
        /// Starts as true and is shared by the selection, Pass, Fail and Save handlers. It is also
        /// written by TryParse on selection, which sets it to false whenever the stored text does
        /// not parse as a bool.
        /// </summary>
        private bool PassedInspection = true;


        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set our view from the "Container_InspectContainer" layout resource  
            SetContentView(Resource.Layout.Container_InspectContainer);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            new CommonHeader(this, GetString(Resource.String.container) + " " + GetString(Resource.String.screenname_inspection), drawerLayout, false, false);

            pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
            txtreason = FindViewById<EditText>(Resource.Id.txtreason);
            cmbContainer = FindViewById<Spinner>(Resource.Id.cmbContainer);

            btnPass = FindViewById<Button>(Resource.Id.btnPass);
            btnFail = FindViewById<Button>(Resource.Id.btnFail);

            // The progress bar stays visible while the container list is awaited and is hidden
            // once the spinner has its adapter.
            pgbar.Visibility = ViewStates.Visible;
            continfo = new ContainerInfo(this);
            List<CustomList> InspectionDesc = await continfo.getcontainerdetails(true, false);
            LstAdapter adapterInspectionDesc = new LstAdapter(this, InspectionDesc);
            cmbContainer.Adapter = adapterInspectionDesc;
            // The handler is attached only after the adapter is set, so the spinner's first
            // selection event sees the loaded items.
            cmbContainer.ItemSelected += CmbContainer_ItemSelected;
            pgbar.Visibility = ViewStates.Gone;

        }


        private void CmbContainer_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList lst = cmbContainer.SelectedItem as CustomList;
            // Items with an ID of zero or below disable both buttons and grey them out.
            if (lst != null && lst.ID > 0)
            {
                btnFail.Enabled = true;
                btnPass.Enabled = true;

                btnFail.SetBackgroundColor(Color.Rgb(255, 0, 0));
                btnPass.SetBackgroundColor(Color.Rgb(0, 255, 0));


                // Check if the container has been previously inspected
                if (bool.TryParse(lst.Displaydata[1], out PassedInspection) && !PassedInspection)
                {
                    // The stored result at index 1 parsed as false, so the reason box is shown and
                    // filled with the stored reason at index 2.
                    txtreason.Visibility = ViewStates.Visible;
                    txtreason.Text = lst.Displaydata[2];
                }
            }
            else
            {
                btnFail.Enabled = false;
                btnPass.Enabled = false;
                btnFail.SetBackgroundColor(Color.Rgb(211,211,211));
                btnPass.SetBackgroundColor(Color.Rgb(211, 211, 211));
            }
        }

        /// <summary>
        /// Export exposes the method to Java under this name, so it can be bound as a click handler
        /// by name.
        /// </summary>
        [Java.Interop.Export("btnSaveClicked")]
        public async void btnSaveClicked(View v)
        {
            CustomList lst = cmbContainer.SelectedItem as CustomList;
            if (lst != null && lst.ID > 0)
            {

                bool Process = true;
                // Saving is skipped when the chosen result matches the stored one. For example,
                // with a stored "True" and Pass chosen, true == true gives Process false and
                // nothing is sent. Text that does not parse leaves Process true.
                if (bool.TryParse(lst.Displaydata[1], out bool outpassed))
                {
                    Process = PassedInspection == outpassed ? false : true;
                }

                if (Process)
                {

                    // A failure needs a reason, and text that is only whitespace counts as
                    // missing.
                    if (!PassedInspection && string.IsNullOrWhiteSpace(txtreason.Text))
                    {
                        Process = false;
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.failresn), Sound.Type.Error);
                        return;
                    }

                    // A pass sends an empty reason even if the box still holds text.
                    string reason = PassedInspection ? "" : txtreason.Text;
                    int status = await continfo.UpdateContainer(lst.ID, PassedInspection, reason);
                    // A status of 0 means success. Any other status is shown as the last word of
                    // the error toast.
                    if (status == 0)
                    {
                        sound.PlayCustomSound(Sound.Type.Success);
                        customToast.DispatchNotification(this, GetString(Resource.String.screenname_inspection) + " " + GetString(Resource.String.container_name) + " " + GetString(Resource.String.completed), Sound.Type.Success);

                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, string.Format("{0} {1} {2} {3}", GetString(Resource.String.screenname_inspection), GetString(Resource.String.container_name), GetString(Resource.String.failed), status), Sound.Type.Error);
                    }
                }
            }
        }

        [Java.Interop.Export("btnPassClicked")]
        public void btnPassClicked(View v)
        {
            // Only the flag changes here, and nothing is saved until Save is pressed.
            txtreason.Visibility = ViewStates.Gone;
            PassedInspection = true;
        }

        [Java.Interop.Export("btnFailClicked")]
        public void btnFailClicked(View v)
        {
            txtreason.Visibility = ViewStates.Visible;
            PassedInspection = false;
        }

        public override void OnBackPressed()
        {
            // Back closes an open drawer first and leaves the screen only when the drawer is
            // already closed.
            if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }

    }
}
