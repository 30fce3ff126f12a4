// Ignore Spelling: UOM

using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;

namespace LMSMobile
{
  /// <summary>
  /// Lists loadout tasks newest first and opens a loading screen for the tapped task, using the
  /// by-weight screen when its UOMID is 3.
  /// </summary>
  [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
  public class Container_TasksActivity : AppCompatActivity
  {
    /// <summary>
    /// Full task models from the service, kept so a tapped row can be matched back to its model by
    /// ID.
    /// </summary>
    List<LoadoutTaskModel> tasks = new();
    private DrawerLayout drawerLayout;
    private ListView lstContainerTask;
    /// <summary>
    /// async void, so the list stays empty until GetLoadoutTasks returns.
    /// </summary>
    protected override async void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      SetContentView(Resource.Layout.Container_Tasks);
      drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
      new CommonHeader(this, GetString(Resource.String.container) + " " + GetString(Resource.String.tasks), drawerLayout);
      lstContainerTask = FindViewById<ListView>(Resource.Id.lstLoadingWork);

      tasks = await WebService.GetLoadoutTasks();

      var List = new List<CustomList>();

      // Sorted by ID descending; a null ID shows as 0 and a null OrderID as an empty string.
      foreach (var t in tasks.OrderByDescending(c => c.ID))
      {
        List.Add(new CustomList
        {
          ID = t.ID.GetValueOrDefault(),
          Displaydata = new string[] { t.Comments, t.OrderID.ToString() ?? "" },
          ItemType = CustomList.ListType.LocationItem
        });

      }

      LstAdapter taskadapter = new(this, List);
      lstContainerTask.Adapter = taskadapter;
      // Attached after the adapter is set, so taps index into the loaded rows.
      lstContainerTask.ItemClick += LstContainerTask_ItemClick;


    }

    private void LstContainerTask_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
    {
      LstAdapter adapter = lstContainerTask.Adapter as LstAdapter;
      if (adapter != null)
      {
        var selectedcell = adapter.GetItem(e.Position);
        var tsk = selectedcell as CustomList;
        if (tsk != null)
        {
          // The matching task is serialized and passed to the next screen in the "data" extra.
          var task = tasks.Where(t => t.ID == tsk.ID).FirstOrDefault();

          string strdata = JsonConvert.SerializeObject(task);
          if (task.UOMID == 3)
          {
            Intent cargoloading = new Intent(this, typeof(Container_LoadContainerByWeightActivity));
            cargoloading.PutExtra("data", strdata);
            StartActivity(cargoloading);
          }
          else
          {
            Intent cargoloading = new Intent(this, typeof(Container_LoadContainerActivity));
            cargoloading.PutExtra("data", strdata);
            StartActivity(cargoloading);
          }
          // Applies the slide animation to the switch to the screen just started.
          OverridePendingTransition(Resource.Animation.slide_from_left, Resource.Animation.slide_to_right);
        }
      }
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
