/*
 * Shows the installed app's version name on the about screen, prefixed by a localized label, and
 * sets up the shared header with the about title.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using LMSMobile.Classes;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AboutversionActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.about_version);
            var txtverion = FindViewById<TextView>(Resource.Id.txtversion);
            // The version name is read from the package manager entry for this app's own package,
            // so it always matches the installed build.
            var versionname = this.ApplicationContext.PackageManager.GetPackageInfo(this.ApplicationContext.PackageName, 0).VersionName;
            txtverion.Text = GetString(Resource.String.txtCurrentAppversion) + " " + versionname;
            CommonHeader commonheader = new CommonHeader(this, GetString(Resource.String.abouttitle));
        }
    }
}
