/*
 * Edits a stored container. The user picks one from a spinner, its saved values fill the type,
 * yard, release, weight, mixed-load and inspection controls, and Save sends the edited values
 * through ContainerInfo.UpdateContainer. OnCreate loads the container, type and yard lists while a
 * progress bar shows. Selecting a container refetches that container's release list before
 * choosing the matching entries, so the order of awaits there matters. Choosing reject in the
 * inspection spinner opens a dialog whose text is kept in rejectreason and sent with the update;
 * any other choice clears it.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using System;
using System.Collections.Generic;
using System.Text;
using CustomList = LMSMobile.Classes.CustomList;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Container_EditContainerActivity : AppCompatActivity
    {
        /// <summary>
        /// Reason text captured by the reject dialog; it is emptied when the inspection choice is
        /// not reject or when the dialog's cancel button is pressed.
        /// </summary>
        private string rejectreason = "";
        private DrawerLayout drawerLayout;
        private EditText txtgross;
        private EditText txttarewt;
        private ProgressBar pgbar;
        private Spinner cmbContainer, cmbType, cmbYard, cmbRelease, cmbinspection;
        private CheckBox chkMixed;
        /// <summary>
        /// Shared loader for the container, type and yard lists, and the object UpdateContainer is
        /// called on; yards is read from it after the loads in OnCreate.
        /// </summary>
        private ContainerInfo continfo;
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        /// <summary>
        /// Because this is async void, the activity is shown while the awaits below are pending, so
        /// handlers may fire before every adapter is set.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.mobile_container_editcontainer);

            drawerLayout = (DrawerLayout)this.FindViewById(Resource.Id.drawer_layout);

            new CommonHeader(this, this.GetString(Resource.String.txtEdit) + " " + this.GetString(Resource.String.txtContainersmall), drawerLayout, false, false);

            cmbContainer = FindViewById<Spinner>(Resource.Id.cmbcontainer);
            txtgross = FindViewById<EditText>(Resource.Id.txtgross);
            txttarewt = FindViewById<EditText>(Resource.Id.txttarewt);
            pgbar = FindViewById<ProgressBar>(Resource.Id.pgBar);
            // The progress bar stays visible until all lists are bound and is hidden at the end of
            // this method.
            pgbar.Visibility = ViewStates.Visible;
            cmbType = FindViewById<Spinner>(Resource.Id.cmbcntnrtype);
            cmbYard = FindViewById<Spinner>(Resource.Id.cmbyard);
            cmbRelease = FindViewById<Spinner>(Resource.Id.cmbcntnrreleasetype);
            cmbinspection = FindViewById<Spinner>(Resource.Id.cmbinspection);
            chkMixed = FindViewById<CheckBox>(Resource.Id.chkmixedload);
            continfo = new ContainerInfo(this);
            // The release spinner is not filled here; its adapter is set per container in
            // bindContainerrelease.
            var list = await continfo.getcontainerdetails(false, false);
            LstAdapter containers = new LstAdapter(this, list);
            cmbContainer.Adapter = containers;
            cmbContainer.ItemSelected += CmbContainer_ItemSelected;

            var ltypelist = await continfo.getcontainertypes();

            LstAdapter lsttype = new LstAdapter(this, ltypelist);
            cmbType.Adapter = lsttype;

            LstAdapter lstyard = new LstAdapter(this, continfo.yards);
            cmbYard.Adapter = lstyard;

            // Inspection choices by ID: 0 is the placeholder, 1 is reject and 2 is accept. Save
            // and the select handler test these IDs, and the container handler selects position 2
            // for accept.
            List<CustomList> lstinspection = new List<CustomList>
            {
                new CustomList
                {
                    ID = 0,
                    Displaydata = new[] {"-" +  this.GetString(Resource.String.txttitleSelect).ToUpper() + "-" },
                    ItemType = CustomList.ListType.ScanMode
                },
                new CustomList
                {
                    ID = 1,
                    Displaydata = new[] { this.GetString(Resource.String.txtreject)},
                    ItemType = CustomList.ListType.ScanMode
                },
                new CustomList
                {
                    ID = 2,
                    Displaydata = new[] {this.GetString(Resource.String.txtaccept)},
                    ItemType = CustomList.ListType.ScanMode
                }
            };

            LstAdapter lstinspectionList = new LstAdapter(this, lstinspection);
            cmbinspection.Adapter = lstinspectionList;
            cmbinspection.ItemSelected += Cmbinspection_ItemSelected;
            pgbar.Visibility = ViewStates.Gone;

        }
        private void Cmbinspection_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {

            // ItemSelected also fires for programmatic selections, such as SetSelection(2) from
            // the container handler, so only ID 1 opens the dialog.
            CustomList item = cmbinspection.SelectedItem as CustomList;
            if (item != null && item.ID == 1)
            {
                LinearLayout parentlayout = new LinearLayout(this);
                parentlayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                parentlayout.Orientation = Android.Widget.Orientation.Vertical;
                var lblreason = new TextView(this)
                {
                    Text = GetString(Resource.String.adreasoninspection),
                };
                var txtreason = new EditText(this);
                parentlayout.AddView(lblreason);
                parentlayout.AddView(txtreason);

                var alert = new Android.App.AlertDialog.Builder(this);
                alert.SetTitle(GetString(Resource.String.titlereasoninspection));
                alert.SetCancelable(true);
                alert.SetView(parentlayout);

                // OK stores the typed reason. Cancel clears it and returns the spinner to the
                // placeholder, which fires this handler again and clears it once more.
                alert.SetPositiveButton(GetString(Resource.String.txttitleSelect), (senderAlert, args) =>
                {
                    rejectreason = txtreason.Text;
                });

                alert.SetNegativeButton(GetString(Resource.String.lbl_cancel), (senderAlert, args) =>
                {
                    rejectreason = "";
                    cmbinspection.SetSelection(0);
                });

                alert.Create().Show();
            }
            else
            {
                rejectreason = "";
            }
        }
        private async void CmbContainer_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var item = cmbContainer.SelectedItem;
            CustomList cntnr = item as CustomList;
            // Displaydata holds the container's fields as strings, read by index: 1 passed, 4
            // gross, 5 tare, 8 size code, 9 yard, 10 release, 11 mixed load, 12 status. A failed
            // parse leaves false or 0, and a size code of 0 skips the type selection below.
            if (cntnr != null && cntnr.ID > 0)
            {
                bool.TryParse(cntnr.Displaydata[1], out bool passed);
                int.TryParse(cntnr.Displaydata[8], out int sizecodeid);
                int.TryParse(cntnr.Displaydata[9], out int yardid);
                int.TryParse(cntnr.Displaydata[10], out int containerreleaseid);
                bool.TryParse(cntnr.Displaydata[11], out bool mixedload);
                int.TryParse(cntnr.Displaydata[12], out int statusid);

                // Awaited first so that the release adapter holds this container's list before an
                // index is looked up in it.
                await bindContainerrelease(cntnr.ID);
                LstAdapter lstAdapter = cmbType.Adapter as LstAdapter;
                // The adapters are null-checked because this handler can run while OnCreate is
                // still awaiting the type list.
                if (lstAdapter != null && sizecodeid > 0)
                {
                    cmbType.SetSelection(lstAdapter.getIndex(sizecodeid));
                }
                LstAdapter lstAdapter2 = cmbYard.Adapter as LstAdapter;
                if (lstAdapter2 != null)
                {
                    cmbYard.SetSelection(lstAdapter2.getIndex(yardid));
                }
                // A container that already has a release shows it locked. A found index of 0 is
                // not applied, which leaves the spinner and its enabled state as they were. With
                // no release, the spinner resets to its first entry and is unlocked.
                if (containerreleaseid > 0)
                {
                    LstAdapter lstAdapter1 = cmbRelease.Adapter as LstAdapter;
                    if (lstAdapter1 != null)
                    {
                        int releaseindex = lstAdapter1.getIndex(containerreleaseid);
                        if (releaseindex > 0)
                        {
                            cmbRelease.SetSelection(releaseindex);
                            cmbRelease.Enabled = false;
                        }
                    }

                }
                else
                {
                    cmbRelease.SetSelection(0);
                    cmbRelease.Enabled = true;
                }
                // The weights are copied as stored strings, not reformatted.
                txtgross.Text = cntnr.Displaydata[4];
                txttarewt.Text = cntnr.Displaydata[5];
                chkMixed.Checked = mixedload;
                // A passed container selects accept; a container that has not passed leaves the
                // inspection spinner's current choice unchanged.
                if (passed == true)
                {
                    cmbinspection.SetSelection(2);
                }
                // Status 4 or 5 locks the inspection choice; any other status unlocks it.
                if (statusid > 3 && statusid < 6)
                {

                    cmbinspection.Enabled = false;
                }
                else
                {
                    cmbinspection.Enabled = true;
                }
            }
        }
        [Java.Interop.Export("btnSaveClicked")]
        public async void btnSaveClicked(View v)
        {
            var item = cmbContainer.SelectedItem;
            CustomList cntnr = item as CustomList;
            if (cntnr != null && cntnr.ID > 0)
            {
                CustomList yardlist = cmbYard.SelectedItem as CustomList;
                if (yardlist != null && yardlist.ID > 0)
                {
                    // Text that does not parse becomes 0 and then fails the range checks below.
                    float.TryParse(txtgross.Text, out float gross);
                    float.TryParse(txttarewt.Text, out float tarewt);
                    // The checks run in order: tare not above gross, gross within 1–99999, then
                    // tare within 1–99999. Example: a gross of 30000 and a tare of 2200 pass and
                    // give a net weight of 27800.
                    if (tarewt > gross)
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.adtxttarewtrg), Sound.Type.Error);
                        return;
                    }

                    if (gross < 1 || gross > 99999)
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.lblnotValidGross), Sound.Type.Error);
                        return;
                    }
                    if (tarewt < 1 || tarewt > 99999)
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.txtInvalidtarewt), Sound.Type.Error);
                        return;
                    }
                    // Type and release are sent as null when nothing with a positive ID is
                    // selected.
                    int? sizecodeid = null;
                    CustomList listsize = cmbType.SelectedItem as CustomList;
                    if (listsize != null && listsize.ID > 0)
                    {
                        sizecodeid = listsize.ID;
                    }
                    int? containerreleaseid = null;
                    CustomList listrelease = cmbRelease.SelectedItem as CustomList;
                    if (listrelease != null && listrelease.ID > 0)
                    {
                        containerreleaseid = listrelease.ID;
                    }
                    // passed stays true unless reject (ID 1) is chosen, so both the placeholder
                    // and accept save as passed.
                    bool? passed = true;
                    CustomList listinspection = cmbinspection.SelectedItem as CustomList;
                    if (listinspection != null && listinspection.ID == 1)
                    {
                        passed = false;
                    }
                    // The net weight is derived here rather than read from the form.
                    float netwt = gross - tarewt;
                    // A return of 0 shows a success toast with the container's name from
                    // Displaydata[0], and 103901 shows the changed message; other codes produce no
                    // notification.
                    int returncode = await continfo.UpdateContainer(cntnr.ID, yardlist.ID, sizecodeid, containerreleaseid, passed, tarewt, gross, netwt, chkMixed.Checked, rejectreason);
                    if (returncode == 0)
                    {
                        string Displaymsg = cntnr.Displaydata[0] + " " + GetString(Resource.String.txtedit);
                        sound.PlayCustomSound(Sound.Type.Success);
                        customToast.DispatchNotification(this, Displaymsg, Sound.Type.Success);
                    }
                    else if (returncode == 103901)
                    {
                        string displayError = GetString(Resource.String.txtchanged);
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, displayError, Sound.Type.Error);
                    }

                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.txtYardremptymsg), Sound.Type.Error);
                }
            }
            else
            {
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.txtSelectcontainer), Sound.Type.Error);
            }
        }
        private async System.Threading.Tasks.Task bindContainerrelease(int selectedcontainerid)
        {
            // Builds a separate ContainerInfo for this lookup and replaces cmbRelease's adapter
            // with the list for the given container ID.
            ContainerInfo lstcon = new ContainerInfo(this);
            var ltypelist = await lstcon.getcontainerrelease(selectedcontainerid);
            LstAdapter lstype = new LstAdapter(this, ltypelist);
            cmbRelease.Adapter = lstype;
        }
        public override void OnBackPressed()
        {

            // Back first closes an open drawer before leaving the screen.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start) == true)
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
