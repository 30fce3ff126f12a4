/*
 * Shows a log list screen whose header title and rows come from a JSON object passed in the
 * starting Intent's "data" extra. OnCreate sets the layout and keeps the drawer, then walks each
 * top-level property: "forface" picks the header title and "barcodes" fills the list.
 * OnBackPressed uses the same drawer field to close an open drawer instead of leaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
  [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
  public class Container_LogsActivity : Activity
  {
    private DrawerLayout drawerLayout;

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      SetContentView(Resource.Layout.Container_Inspectionlogbook);
      drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);


      // The extra holds a JSON object; only its "forface" and "barcodes" keys are acted on, and
      // the switch skips any others.
      string? strData = Intent.GetStringExtra("data");
      JObject objectdata = JsonConvert.DeserializeObject<JObject>(strData);
      if (objectdata != null)
      {
        foreach (var data in objectdata)
        {
          switch (data.Key)
          {
            // No header is built when the key is absent or its value is null; false gives the
            // container title and true the face title.
            case "forface":
              if (data.Value == null)
              {
                break;
              }
              else if (!Convert.ToBoolean(data.Value))
              {
                new CommonHeader(this, "Container Logs", drawerLayout);
                break;
              }
              else
              {
                new CommonHeader(this, "Face Logs", drawerLayout);
                break;
              }
            case "barcodes":
              if (data.Value != null)
              {
                string barcodes = data.Value.ToString();
                if (!string.IsNullOrWhiteSpace(barcodes))
                {
                  // The value's JSON text is parsed again as a string list, so ["C1","C2"] becomes
                  // two rows in the Inspectline row layout.
                  var list = JsonConvert.DeserializeObject<List<string>>(barcodes);
                  // A single blank entry, such as ["C1",""], leaves the list without an adapter.
                  if (!list.Any(x => string.IsNullOrWhiteSpace(x)))
                  {
                    var adapter = new ArrayAdapter(this, Resource.Layout.Inspectline, list);
                    FindViewById<ListView>(Resource.Id.lstinspection).Adapter = adapter;
                  }
                }
              }
              break;
          }
        }
      }
    }
    public override void OnBackPressed()
    {
      if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
        drawerLayout.CloseDrawer(GravityCompat.Start);
      else
        base.OnBackPressed();
    }
  }
}
