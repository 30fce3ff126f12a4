/*
 * Shows a docket's scanned log barcodes and their count, driven entirely by a JSON object passed
 * in the "data" intent extra. The keys are read in whatever order they appear. The count label and
 * header title are set only after the loop, once both the barcode list and the togo flag are
 * known.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Scale_ScaleListActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ScaleRecordList);
            // Assumes the "data" extra holds a JSON object; keys other than the three handled
            // below are ignored by the switch.
            string data = Intent.GetStringExtra("data");
            JObject json = JsonConvert.DeserializeObject<JObject>(data);
            bool togo = false;
            // Stays empty if "barcodestscale" is absent, so the count shown below would then be 0.
            List<string> barcodelist = new List<string>();
            foreach (var value in json)
            {
                switch (value.Key)
                {

                    case "DocketNumberOrRowName":
                        if (value.Value != null)
                            FindViewById<TextView>(Resource.Id.dockenumber).Text = value.Value.ToString();
                        break;
                    case "barcodestscale":
                        if (value.Value != null)
                        {
                            // The token is turned back into text and parsed as a string array,
                            // e.g. ["A1","A2"] gives two rows in the list and a count of 2.
                            barcodelist = JsonConvert.DeserializeObject<List<string>>(value.Value.ToString());
                            var barcodescale_lstDataAdapter = new ArrayAdapter(this, Resource.Layout.ScaleBarcode_List_Layout, barcodelist);
                            ((ListView)FindViewById(Resource.Id.barcodelist)).Adapter = barcodescale_lstDataAdapter;
                        }
                        break;
                    case "togo":
                        if (value.Value != null)
                            togo = Convert.ToBoolean(value.Value);
                        break;
                }
            }
            var txtlogcount = (TextView)FindViewById(Resource.Id.txtlogcount);
            // The flag chooses both the label prefix and the header title, e.g. togo true with
            // three barcodes shows "To go :3", false shows "Scaled logs :3".
            if (togo)
            {
                txtlogcount.Text = "To go :" + barcodelist.Count.ToString();
                CommonHeader obj = new CommonHeader(this, GetString(Resource.String.Log_quantity) + " " + GetString(Resource.String.id));
            }
            else
            {
                txtlogcount.Text = "Scaled logs :" + barcodelist.Count.ToString();
                CommonHeader obj = new CommonHeader(this, GetString(Resource.String.Logs_by_workonly));
            }
        }
    }
}
