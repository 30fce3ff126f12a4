/*
 * Lists the dockets passed in from another screen as JSON and opens the barcode list for a tapped
 * docket. OnCreate reads the "data" extra as a JSON object whose "showmissing", "dockets" and
 * "AuditedBarcodes" keys set the title mode, the docket list and a fallback list; any other key is
 * ignored. When dockets exist, their numbers are shown sorted, and a tap maps the number back to
 * its Docketsummary and forwards it to Yard_LoglistActivity. Otherwise the audited barcodes are
 * shown, with no tap action.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Yard_DocketlistActivity : Activity
    {
        private ListView lstDockets;
        private List<Docketsummary> dockets = new List<Docketsummary>();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Dock_Yard_Loglist);

            var res = JsonConvert.DeserializeObject<JObject>(Intent.GetStringExtra("data"));
            bool _ShowMissing = false;
            dockets = new List<Docketsummary>();
            List<string> auditedbarcodes = new List<string>();
            // Keys are matched case-sensitively, so only these exact spellings are read.
            foreach (var d in res)
            {
                switch (d.Key)
                {
                    case "showmissing":
                        if (d.Value != null)
                            _ShowMissing = Convert.ToBoolean(d.Value);
                        break;
                    case "dockets":
                        if (d.Value != null)
                            dockets = JsonConvert.DeserializeObject<List<Docketsummary>>(d.Value.ToString());
                        break;
                    case "AuditedBarcodes":
                        auditedbarcodes = JsonConvert.DeserializeObject<List<string>>(d.Value.ToString());
                        break;
                }
            }
            lstDockets = FindViewById<ListView>(Resource.Id.lstloglist);

            if (dockets != null && dockets.Count > 0)
            {
                // The flag only changes the header text; the same docket list is shown in both
                // cases.
                if (_ShowMissing)
                {
                    var header = new CommonHeader(this, GetString(Resource.String.missing) + " " + GetString(Resource.String.dockets));
                }
                else
                {
                    var header = new CommonHeader(this, GetString(Resource.String.dockets_inbound_to) + " " + GetString(Resource.String.dockets));
                }
                // The adapter holds only the docket numbers, sorted. The click handler finds the
                // docket by that text, so the sort order does not have to match the order of the
                // dockets list.
                ArrayAdapter lstAdapter = new ArrayAdapter(this, Resource.Layout.DirectoryListTextview, dockets.Select(d => d.DocketNumber).OrderBy(d => d).ToList());

                lstDockets.ItemClick += LstDockets_ItemClick;
                lstDockets.Adapter = lstAdapter;
            }
            else
            {
                var header = new CommonHeader(this, GetString(Resource.String.there_are_no_open_dockets_at_this_location));
                // No ItemClick handler is attached in this branch, so the audited barcodes are
                // display-only.
                ArrayAdapter lstAdapter = new ArrayAdapter(this, Resource.Layout.DirectoryListTextview, auditedbarcodes);
                lstDockets.Adapter = lstAdapter;
            }
        }

        private void LstDockets_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (dockets != null && dockets.Count > 0)
            {
                if (lstDockets.Adapter is ArrayAdapter lAdapter)
                {
                    var dktnumber = lAdapter.GetItem(e.Position).ToString();
                    if (!string.IsNullOrWhiteSpace(dktnumber))
                    {
                        // If several dockets share a number, the first matching entry in dockets
                        // is the one sent on.
                        var docket = dockets.Where(d => d.DocketNumber.Equals(dktnumber)).FirstOrDefault();
                        if (docket != null)
                        {
                            var data = JsonConvert.SerializeObject(docket);
                            Intent intent = new Intent(this, typeof(Yard_LoglistActivity));
                            intent.PutExtra("data", data.ToString());
                            StartActivity(intent);
                            OverridePendingTransition(Resource.Animation.fadeIn, Resource.Animation.fadeOut);
                        }
                    }
                }
            }
        }
    }
}
