/*
 * Submenu for one docket received as JSON in the "data" extra, offering ticket entry by ID, ticket
 * entry by volume, and length check. The two ticket options forward the same docket to the
 * add-ticket screen, wrapped with a byvolume flag so that screen can tell the modes apart. Length
 * check opens without any docket data.
 */
using System;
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
using System.Collections.Generic;
using System.Net.Http;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Scale_SubmenuActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ScaleSubmenu);

            var lstmenuitem = (ListView)FindViewById(Resource.Id.listpanel);   // linking listview widget with its id
            List<CustomList> _lst = new List<CustomList>();
            _lst.Add(new CustomList() { ID = 1, Displaydata = new string[] { GetString(Resource.String.id) }, ItemType = CustomList.ListType.MenuItem });
            _lst.Add(new CustomList() { ID = 2, Displaydata = new string[] { GetString(Resource.String.byvolume) }, ItemType = CustomList.ListType.MenuItem });
            _lst.Add(new CustomList() { ID = 3, Displaydata = new string[] { GetString(Resource.String.LengthCheck) }, ItemType = CustomList.ListType.MenuItem });
            string data = Intent.GetStringExtra("data");
            // Replaces the empty default from the field initializer; the click handler reads this
            // instance when forwarding the docket.
            _docket = JsonConvert.DeserializeObject<Docketsummary>(data);
            var adapter = new LstAdapter(this, _lst);
            lstmenuitem.Adapter = adapter;
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;
            CommonHeader obj = new CommonHeader(this, GetString(Resource.String.Submenu));
        }
        /// <summary>
        /// Declared after OnCreate but initialised at construction, so it holds an empty summary
        /// before OnCreate replaces it.
        /// </summary>
        private Docketsummary _docket = new Docketsummary();
        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Positions follow the list order built in OnCreate: 0 is by ID, 1 by volume, 2 length
            // check.
            switch (e.Position)
            {
                case 0:   //byNameId
                    // Serialises as {"docket": ..., "byvolume": false}; case 1 builds the same
                    // shape with true.
                    JObject jsonItem = JObject.FromObject(new { docket = _docket, byvolume = false });
                    var obj = new Intent(this, typeof(Scale_AddticketActivity));
                    obj.PutExtra("data", jsonItem.ToString());
                    this.StartActivity(obj);
                    break;
                case 1:  //byvolume
                    JObject byvolume = JObject.FromObject(new { docket = _docket, byvolume = true });
                    var obj2 = new Intent(this, typeof(Scale_AddticketActivity));
                    obj2.PutExtra("data", byvolume.ToString());
                    this.StartActivity(obj2);
                    break;
                case 2:  //lengthcheck
                    var obj3 = new Intent(this, typeof(Scale_LengthCheckActivity));
                    this.StartActivity(obj3);
                    break;
            }
            // Applied after each tap so the started screen uses the right_in/left_out transition.
            OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);
        }
    }
}
