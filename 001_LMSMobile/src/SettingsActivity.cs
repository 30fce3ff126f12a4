/*
 * Settings screen listing three entries, each built from a resource string plus a fixed English
 * text, which open the version, terms of use and privacy policy pages. Taps are routed by list
 * position, so the order of items in OnCreate and the cases in the click handler must stay in
 * step.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using LMSMobile.Classes;
using AndroidX.AppCompat.App;
using Android.Content.PM;
using Android.Content;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using LMSShared.Model;
using System.Net.Http;
using Android.Runtime;
using Android.Views;
using System.Net.Http.Headers;
using ZXing;
using Android.Net;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Settings);

            var lstmenuitem = (ListView)FindViewById(Resource.Id.listpanel);   // linking listview widget with its id
            List<CustomList> _lst = new List<CustomList>();
            // SettingsItem entries carry two display strings, unlike the single-string menu items
            // on the scaling screens.
            _lst.Add(new CustomList() { ID = 1, Displaydata = new string[] { GetString(Resource.String.AppVersion), "About this version" }, ItemType = CustomList.ListType.SettingsItem });
            _lst.Add(new CustomList() { ID = 2, Displaydata = new string[] { GetString(Resource.String.terms), "Terms of use" }, ItemType = CustomList.ListType.SettingsItem });
            _lst.Add(new CustomList() { ID = 3, Displaydata = new string[] { GetString(Resource.String.privacypolicy), "Privacy policy" }, ItemType = CustomList.ListType.SettingsItem });
            var adapter = new LstAdapter(this, _lst);
            lstmenuitem.Adapter = adapter;
            // Subscribed once here; the handler looks only at the tapped position, never at item
            // IDs.
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;
            CommonHeader obj = new CommonHeader(this, GetString(Resource.String.Settings));
        }

        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Position 0 is the version page, 1 terms, 2 privacy policy; any other position starts
            // nothing but still applies the transition.
            switch (e.Position)
            {
                case 0:   //AppVersion
                    var obj = new Intent(this, typeof(AboutversionActivity));
                    this.StartActivity(obj);
                    break;
                case 1:  //Terms of use
                    var obj2 = new Intent(this, typeof(TermsActivity));
                    this.StartActivity(obj2);
                    break;
                case 2:  //privacy policy
                    var obj3 = new Intent(this, typeof(PrivacyPolicyActivity));
                    this.StartActivity(obj3);
                    break;
            }
            // Applies the right_in/left_out transition pair to the page just started.
            OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
        }
    }
}
