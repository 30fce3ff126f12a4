/*
 * Shows the privacy policy screen: it loads the policy layout, builds the shared header with the
 * policy title, and then sets the header title view.
 */
using LMSMobile.Classes;
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using LMSMobile;
using Android.Graphics;
using Android.Content;
using Android.Content.PM;
using Android.Views.InputMethods;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PrivacyPolicyActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_privacypolicy);
            CommonHeader Header = new CommonHeader(this, GetString(Resource.String.Privacypolicy));
            TextView txtHeaderTittle = this.FindViewById<TextView>(Resource.Id.txtHeaderTitle);
            // Overwrites the header title with the policy title prefixed by "LMS ", after
            // CommonHeader has been constructed.
            txtHeaderTittle.Text = "LMS " + GetString(Resource.String.Privacypolicy);
        }
    }
}
