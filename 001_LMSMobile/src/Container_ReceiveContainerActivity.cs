/*
 * Records a received container: the user enters its number and gross and tare weights, picks type,
 * yard, release and inspection result, and Save sends everything to WebService.AddUpdateContainer.
 * OnCreate fills the spinners asynchronously and shows the progress bar while that runs. The
 * fields containerid and containernumber carry across saves: saving the same number again sends
 * the id returned earlier, and a new number clears it. rejectreason is filled by the inspection
 * dialog and sent with the save. After a successful save with a release, the release list is
 * reloaded for that container and the release spinner stays disabled until the number is edited.
 */
using System;
using System.Collections.Generic;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using Java.Interop;
using LMSMobile.Classes;
using LMSShared.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing;

namespace LMSMobile
{
  [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
  public class Container_ReceiveContainerActivity : AppCompatActivity
  {
    private DrawerLayout drawerLayout;
    private EditText txtContainernumber, txtgross, txttarewt;
    private ProgressBar pgbar;
    private Spinner cmbType, cmbYard, cmbRelease, cmbinspection;
    private CheckBox chkMixed;
    private Sound sound = new Sound();
    private CustomToast customToast = new CustomToast();
    /// <summary>
    /// Id read from the last save response; null before any response carries one, and reset when a
    /// different number is saved.
    /// </summary>
    private int? containerid = null;
    /// <summary>
    /// Upper-cased number of the last save attempt, compared with the text box to detect a
    /// different container.
    /// </summary>
    private string containernumber = "";
    /// <summary>
    /// Reason typed in the reject dialog; cleared whenever an option other than 1 is chosen or the
    /// dialog is cancelled.
    /// </summary>
    private string rejectreason = "";

    /// <summary>
    /// async void, so the activity is shown before the lists arrive; the progress bar is hidden
    /// only after the last adapter is set.
    /// </summary>
    protected override async void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      SetContentView(Resource.Layout.Container_ReceiveContainer);
      drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
      new CommonHeader(this, GetString(Resource.String.receive) + " " + GetString(Resource.String.container), drawerLayout);
      txtContainernumber = FindViewById<EditText>(Resource.Id.txtcontainernumber);
      txtContainernumber.TextChanged += TxtContainernumber_TextChanged;
      txtgross = FindViewById<EditText>(Resource.Id.txtgross);
      txttarewt = FindViewById<EditText>(Resource.Id.txttarewt);
      pgbar = FindViewById<ProgressBar>(Resource.Id.pgbar);
      pgbar.Visibility = ViewStates.Visible;
      cmbType = FindViewById<Spinner>(Resource.Id.cmbType);
      cmbYard = FindViewById<Spinner>(Resource.Id.cmbYard);
      cmbRelease = FindViewById<Spinner>(Resource.Id.cmbRelease);
      cmbinspection = FindViewById<Spinner>(Resource.Id.cmbinspection);
      cmbinspection.ItemSelected += Cmbinspection_ItemSelected;
      chkMixed = FindViewById<CheckBox>(Resource.Id.chkMixed);

      //Async Work
      ContainerInfo continfo = new(this);

      List<CustomList> containertype = await continfo.getcontainertypes();
      LstAdapter cntypeadapter = new(this, containertype);
      cmbType.Adapter = cntypeadapter;

      // Yards are read from the same ContainerInfo instance once the type list has been awaited.
      LstAdapter yardadapter = new(this, continfo.yards);
      cmbYard.Adapter = yardadapter;

      // Not awaited, so the release list can finish loading after the progress bar is hidden.
      bindContainerrelease(null);

      // Option IDs drive the save: 0 is OK, 1 opens the reject dialog and sends a failed
      // inspection, 2 is sent as a pass like 0.
      LstAdapter inspnadapter = new(this, new List<CustomList>
      {
        new CustomList
        {
          ID = 0,
          Displaydata = new string[]{"-"+ GetString(Resource.String.ok).ToUpper()+"-" },
          ItemType = CustomList.ListType.ScanMode
        },
        new CustomList
        {
          ID = 1,
          Displaydata = new string[]{ GetString(Resource.String.issuesrejecting) },
          ItemType = CustomList.ListType.ScanMode
        },
        new CustomList
        {
          ID = 2,
          Displaydata = new string[]{ GetString(Resource.String.redcheck) },
          ItemType = CustomList.ListType.ScanMode

        }
      });
      cmbinspection.Adapter = inspnadapter;
      pgbar.Visibility = ViewStates.Gone;
    }

    /// <summary>
    /// Only re-enables the release spinner once a positive id exists; a null containerid compares
    /// false and nothing changes.
    /// </summary>
    private void TxtContainernumber_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
    {
      if (containerid > 0)
      {
        cmbRelease.Enabled = true;
      }
    }

    /// <summary>
    /// Choosing option 1 asks for a reason; OK stores the text, Cancel clears it and moves the
    /// spinner back to OK. Dismissing the dialog without a button keeps option 1 selected and
    /// leaves rejectreason as it was.
    /// </summary>
    private void Cmbinspection_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
    {
      var cl = cmbinspection.SelectedItem as CustomList;
      if (cl != null && cl.ID == 1)
      {
        var inputdialog = new Android.App.AlertDialog.Builder(this);
        LinearLayout linearLayout = new LinearLayout(this);
        linearLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        linearLayout.Orientation = Orientation.Vertical;
        var txtdialogreason = new TextView(this) { Text = GetString(Resource.String.rejectreason) };
        var txtreason = new EditText(this);
        linearLayout.AddView(txtdialogreason);
        linearLayout.AddView(txtreason);

        inputdialog.SetTitle(GetString(Resource.String.enterreason));
        inputdialog.SetCancelable(true);
        inputdialog.SetView(linearLayout);
        inputdialog.SetPositiveButton(GetString(Resource.String.ok), delegate
        {
          rejectreason = txtreason.Text;
        });

        inputdialog.SetNegativeButton(GetString(Resource.String.cancel), delegate
        {
          rejectreason = "";
          cmbinspection.SetSelection(0);
        });
        inputdialog.Show();
      }
      else
      {
        rejectreason = "";
      }
    }

    /// <summary>
    /// Export makes the method callable by name from the layout's click attribute.
    /// </summary>
    [Export("btnSaveClicked")]
    public async void btnSaveClicked(View v)
    {
      ///Validation
      if (!string.IsNullOrWhiteSpace(txtContainernumber.Text))
      {
        if (StaticMethods.IsContainerNumberValid(txtContainernumber.Text))
        {
          // A different number must not reuse the earlier container's id.
          if (containernumber != txtContainernumber.Text.ToUpper())
            containerid = null;

          containernumber = txtContainernumber.Text.ToUpper();

          var yd = cmbYard.SelectedItem as CustomList;
          if (yd != null && yd.ID > 0)
          {
            // Unparseable text becomes 0, which the range checks then reject. Example: gross "abc"
            // and tare "500" give 0 and 500, so the tare-weight message appears first.
            if (!float.TryParse(txtgross.Text, out float Grosswt))
              Grosswt = 0;
            if (!float.TryParse(txttarewt.Text, out float TareWt))
              TareWt = 0;
            if (TareWt > Grosswt)
            {
              sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
              customToast.DispatchNotification(this, GetString(Resource.String.tareweightissue), Sound.Type.Error);
              return;
            }
            // Both weights must lie in 1 to 99999 inclusive; blank gross and tare both become 0
            // and fail here on gross.
            if (Grosswt < 1 || Grosswt > 99999)
            {
              sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
              customToast.DispatchNotification(this, GetString(Resource.String.grosswtinvalid), Sound.Type.Error);
              return;
            }
            if (TareWt < 1 || TareWt > 99999)
            {
              sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
              customToast.DispatchNotification(this, GetString(Resource.String.tarewtinvalid), Sound.Type.Error);
              return;
            }

            // A selection with ID 0 or less counts as none and is sent as null.
            int? typeid = null;
            CustomList c = cmbType.SelectedItem as CustomList;
            if (c != null && c.ID > 0)
            {
              typeid = c.ID;
            }
            int? releaseid = null;
            CustomList r = cmbRelease.SelectedItem as CustomList;
            if (r != null && r.ID > 0)
            {
              releaseid = r.ID;
            }

            // Only option 1 sends false; options 0 and 2 both send true.
            bool inspn = true;
            CustomList insp = cmbinspection.SelectedItem as CustomList;
            if (insp != null && insp.ID == 1)
            {
              inspn = false;
            }
            // Example: gross 30000 and tare 2200 give a net weight of 27800.
            float netwt = (Grosswt - TareWt);
            JObject jdata = await WebService.AddUpdateContainer(containerid, yd.ID, containernumber, typeid, releaseid, inspn, TareWt, Grosswt, netwt, chkMixed.Checked, rejectreason, null);
            // Stays -1 when the response has no "returncode" or it is null.
            int returnCode = -1;
            if (jdata != null)
            {
              foreach (var data in jdata)
              {
                // Keys are lower-cased so the match ignores their case; the id is stored whatever
                // the return code is.
                switch (data.Key.ToLower())
                {
                  case "returncode":
                    if (data.Value == null)
                      break;
                    returnCode = (int)data.Value;
                    break;
                  case "id":
                    if (data.Value != null)
                    {
                      containerid = (int)data.Value;
                    }
                    break;
                }
              }

              if (returnCode == (int)LMSShared.Model.ErrorCode.SUCCESS)
              {
                string val = $"{containernumber} {GetString(Resource.String.savedsuccess)}";
                sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Success);
                customToast.DispatchNotification(this, val, Sound.Type.Success);
                // A null releaseid compares false, so the list is only reloaded when a release was
                // chosen.
                if (releaseid > 0)
                {
                  // Reloads releases for the saved container; the spinner is then locked until the
                  // number text changes.
                  bindContainerrelease(containerid);
                  cmbRelease.Enabled = false;
                }
              }
              else if (returnCode == (int)LMSShared.Model.ErrorCode.CONTAINERARRIVED)
              {
                string message = GetString(Resource.String.alreadyarrived);
                sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
                customToast.DispatchNotification(this, message, Sound.Type.Error);
              }
            }
            ///Web Service
          }
          else
          {
            sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
            customToast.DispatchNotification(this, GetString(Resource.String.selectyard), Sound.Type.Error);
          }
        }
        else
        {
          sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
          customToast.DispatchNotification(this, GetString(Resource.String.invalid) + " " + GetString(Resource.String.container), Sound.Type.Error);
        }
      }
      else
      {
        sound.PlayCustomSound(LMSMobile.Classes.Sound.Type.Error);
        customToast.DispatchNotification(this, GetString(Resource.String.invalid) + " " + GetString(Resource.String.container), Sound.Type.Error);
      }
    }
    /// <summary>
    /// async void, so callers carry on before the adapter is replaced; id is null on first load and
    /// the saved container's id afterwards.
    /// </summary>
    private async void bindContainerrelease(int? id)
    {
      ///FIll Container Release
      ContainerInfo continfo = new(this);
      var containerrelease = await continfo.getcontainerrelease(id);
      LstAdapter releaseadapter = new(this, containerrelease);
      cmbRelease.Adapter = releaseadapter;
    }

    /// <summary>
    /// An open drawer is closed first; only a closed drawer lets back leave the screen.
    /// </summary>
    public override void OnBackPressed()
    {
      if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
        drawerLayout.CloseDrawer(GravityCompat.Start);
      else
        base.OnBackPressed();
    }
  }
}
