/*
 * Static page that fills a text view with the terms-of-use string resource and sets the shared
 * header title. It reads no intent data and registers no handlers.
 */
using Android.App;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Content.PM;
using LMSMobile.Classes;
using Android.Content;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;
using LMSShared;
using LMSShared.Classes;
using LMSShared.Model;
using Permission = Android.Content.PM.Permission;
using Intent = Android.Content.Intent;
using Android.Provider;
using Android.Widget;
using Java.IO;
using Environment = Android.OS.Environment;
using System.Net.Http;
using Android.Runtime;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class TermsActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.terms);
            TextView txttitle = (TextView)FindViewById(Resource.Id.termtext);
            // The whole text comes from the termcontent resource, so the wording can change
            // without code changes and any localized resource versions apply.
            txttitle.Text = GetString(Resource.String.termcontent);
            CommonHeader obj = new CommonHeader(this, GetString(Resource.String.terms));
        }
    }
}
