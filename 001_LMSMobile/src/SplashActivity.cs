/*
 * Launcher entry point that shows the splash theme, starts MainActivity and finishes at once;
 * NoHistory and Finish keep it off the back stack so back never returns here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Android.Graphics;
using Android.OS;
namespace LMSMobile
{
    [Activity(Icon = "@mipmap/ic_launcher", Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var obj = new Intent(this, typeof(MainActivity));
            this.StartActivity(obj);
            this.Finish();
        }
    }
}
