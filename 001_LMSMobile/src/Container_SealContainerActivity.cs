/*
 * Lets the user pick a container, see its weights and status, and save a seal number for it.
 * OnCreate loads containers from ContainerInfo.getcontainerdetails into the spinner and then wires
 * selection. Selecting a container copies its stored seal into the text box and builds a five-row
 * info list from fixed positions of its Displaydata. Save reuses the ContainerInfo created in
 * OnCreate to call UpdateContainer and, on a zero result, writes the new seal back into the
 * selected row so later saves compare against it.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
  [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
  public class Container_SealContainerActivity : AppCompatActivity
  {
    private DrawerLayout drawerLayout;
    private EditText txtsealnumber;
    private ProgressBar pgbar;
    private Spinner cmbContainer;
    private Sound sound = new Sound();
    /// <summary>
    /// Created in OnCreate and reused by Save, so Save depends on OnCreate having run.
    /// </summary>
    private ContainerInfo continfo;
    private CustomToast customToast = new CustomToast();
    private ListView lstcontainerinfo;
    protected override async void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      SetContentView(Resource.Layout.Container_SealContainer);
      drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
      new CommonHeader(this, GetString(Resource.String.seal) + " " + GetString(Resource.String.container), drawerLayout);
      cmbContainer = FindViewById<Spinner>(Resource.Id.cmbContainer);
      txtsealnumber = FindViewById<EditText>(Resource.Id.txtsealnumber);
      pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
      pgbar.Visibility = ViewStates.Visible;
      lstcontainerinfo = FindViewById<ListView>(Resource.Id.lstcontainerinfo);

      continfo = new ContainerInfo(this);

      var containers = await continfo.getcontainerdetails(false, true);

      LstAdapter inadapter = new(this, containers);
      cmbContainer.Adapter = inadapter;

      // Attached only after the adapter is set, so selection is handled only once the list is
      // loaded.
      cmbContainer.ItemSelected += CmbContainer_ItemSelected;

      pgbar.Visibility = ViewStates.Gone;
      // Keeps the soft keyboard from opening on its own when the screen appears.
      this.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

    }

    /// <summary>
    /// Items with ID 0 or less leave the seal box and info list unchanged.
    /// </summary>
    private void CmbContainer_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
    {
      var cl = cmbContainer.SelectedItem as CustomList;
      if (cl != null && cl.ID > 0)
      {

        ///binding
        txtsealnumber.Text = cl.Displaydata[3];

        string container_type = "";
        // Codes 1 to 7 map to status texts; any other code leaves the status row blank.
        switch (int.Parse(cl.Displaydata[12]))
        {
          case 1:
            container_type = GetString(Resource.String.addnstor);
            break;
          case 2:
            container_type = GetString(Resource.String.containerready);
            break;
          case 3:
            container_type = GetString(Resource.String.received);
            break;
          case 4:
            container_type = GetString(Resource.String.loaded);
            break;
          case 5:
            container_type = GetString(Resource.String.locked);
            break;
          case 6:
            container_type = GetString(Resource.String.released);
            break;
          case 7:
            container_type = GetString(Resource.String.completed);
            break;
        }
        var headerinfo = new CustomList
        {
          ID = 0,
          Displaydata = new string[] { GetString(Resource.String.netweight) + ":", cl.Displaydata[4] },
          ItemType = CustomList.ListType.LogLookup
        };
        var cancontinfo = new CustomList
        {
          ID = 0,
          Displaydata = new string[] { GetString(Resource.String.vgm) + ":", cl.Displaydata[5] },
          ItemType = CustomList.ListType.LogLookup
        };
        var cargo_weight = new CustomList
        {
          ID = 0,
          Displaydata = new string[] { GetString(Resource.String.cargoweight) + ":", cl.Displaydata[6] },
          ItemType = CustomList.ListType.LogLookup
        };
        var weighing_tratext = new CustomList
        {
          ID = 0,
          Displaydata = new string[] { GetString(Resource.String.weighing) + ":", cl.Displaydata[7] },
          ItemType = CustomList.ListType.LogLookup
        };
        var cont_dispo = new CustomList
        {
          ID = 0,
          Displaydata = new string[] { GetString(Resource.String.containerstatus) + ":", container_type },
          ItemType = CustomList.ListType.LogLookup
        };

        // Five label and value rows, each with ID 0, shown in LogLookup style.
        var List = new List<CustomList>
        {
          headerinfo,cancontinfo,cargo_weight,weighing_tratext,cont_dispo

        };


        LstAdapter inadapter = new(this, List);
        lstcontainerinfo.Adapter = inadapter;
      }
    }

    /// <summary>
    /// Export makes the method callable by name from the layout's click attribute.
    /// </summary>
    [Export("btnSaveClicked")]
    public async void btnSaveClicked(View v)
    {
      var cn = cmbContainer.SelectedItem;
      if (cn is CustomList cntnr && cntnr.ID > 0)
      {
        if (!string.IsNullOrWhiteSpace(txtsealnumber.Text))
        {
          // Trimmed entry is compared with the stored seal ignoring case, so " ab1 " matches
          // "AB1". The update goes ahead when the seal differs or the status is below LOCKED;
          // otherwise the same seal is refused as already done.
          if (txtsealnumber.Text.Trim().ToUpper() != cntnr.Displaydata[3].ToUpper() || int.Parse(cntnr.Displaydata[12]) < (int)ContainerStatus.LOCKED)
          {
            // A result of 0 counts as success; any other value is shown in the error toast.
            var sealnumber = await continfo.UpdateContainer(cntnr.ID, txtsealnumber.Text.Trim().ToUpper());
            if (sealnumber == 0)
            {
              // Only the seal is written back into the row; the status code at index 12 keeps its
              // old value.
              cntnr.Displaydata[3] = txtsealnumber.Text.Trim().ToUpper();
              sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Success);
              customToast.DispatchNotification(this, GetString(Resource.String.locked), Sound.Type.Success);
            }
            else
            {
              sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
              customToast.DispatchNotification(this, $"{GetString(Resource.String.issue)} {sealnumber}", Sound.Type.Error);
            }
          }
          else
          {
            sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
            customToast.DispatchNotification(this, GetString(Resource.String.locked) + " " + GetString(Resource.String.alreadydone), Sound.Type.Error);
          }
        }
        else
        {
          sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
          customToast.DispatchNotification(this, GetString(Resource.String.alreadydone), Sound.Type.Error);


        }
      }
      else
      {
        // Reached when nothing is selected or the selected item has ID 0 or less.
        sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
        customToast.DispatchNotification(this, GetString(Resource.String.selectcontainer), Sound.Type.Error);
      }
    }
  }
}
