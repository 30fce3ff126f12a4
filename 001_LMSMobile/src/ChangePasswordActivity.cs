/*
 * Lets a user change their password by checking three text fields against the password passed in
 * through the intent's "data" extra. btnClicked is wired from the layout by its exported name and
 * runs a chain of checks; each failing branch plays an error sound and shows its own toast. Only
 * when every check passes does it call WebService.ChangeUserPassword. On success, a user whose
 * login result was 1102 is logged in again with the new password and sent to the main menu, and
 * the activity finishes after any successful change. Pressing back closes the navigation drawer
 * first if it is open.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using System;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ChangePasswordActivity : AppCompatActivity
    {
        /// <summary>
        /// Holds the current password from the intent; the old-password field must equal it
        /// exactly, and it is sent to the service as the old password.
        /// </summary>
        string password = "";
        private DrawerLayout drawerLayout;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.mobile_change_password);
            drawerLayout = (DrawerLayout)this.FindViewById(Resource.Id.drawer_layout);
            // If the extra is absent this is null, and any typed old password then fails the
            // match.
            password = Intent.GetStringExtra("data");
            new CommonHeader(this, GetString(Resource.String.txtChangepassword),drawerLayout,false,false);
        }
        public override void OnBackPressed()
        {
            // Back first closes an open drawer; only a second press leaves the screen.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start) == true)
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        [Java.Interop.Export("btnClicked")]
        public async void btnClicked(View v)
        {
            Sound sound = new Sound();
            CustomToast customToast = new CustomToast();
            var NewPassword = FindViewById<EditText>(Resource.Id.txtNewpassword);
            var ConfirmPassword = FindViewById<EditText>(Resource.Id.txtconfirmpassword);
            var OldPassword = FindViewById<EditText>(Resource.Id.txtOldpassword);
            string Newpswd = NewPassword.Text;
            string confirmpswd = ConfirmPassword.Text;
            string oldpassword = OldPassword.Text;
            // The checks run in a fixed order: old password present, old matches, new present, new
            // differs from current, confirmation present, confirmation matches, then length. The
            // first failure decides the message.
            if (!string.IsNullOrWhiteSpace(oldpassword))
            {
                if (oldpassword.Equals(password))
                {
                    if (!string.IsNullOrWhiteSpace(Newpswd))
                    {
                        // string.Equals compares ordinally and is case-sensitive, so a new
                        // password that differs from the current one only in letter case passes
                        // this check.
                        if (!Newpswd.Equals(password))
                        {
                            if (!string.IsNullOrWhiteSpace(confirmpswd))
                            {
                                if (confirmpswd.Equals(Newpswd))
                                {
                                    // The length must exceed 9: a 10-character password passes,
                                    // while a 9-character one is rejected.
                                    if (Newpswd.Length > 9)
                                    {
                                        // The tapped view is cast to Button. It is disabled during
                                        // the network call so repeated taps don't start a second
                                        // change, and it is enabled again once the call returns.
                                        Button btnLogin = (Button)v;
                                        btnLogin.Enabled = false;

                                        if (MainActivity.NetworkAvailable(this))

                                        {
                                            // The stored current password is sent, which equals
                                            // the typed old one by this point. A response of 0
                                            // means success; any other value shows the
                                            // update-failed toast.
                                            var response = await WebService.ChangeUserPassword(password, Newpswd);
                                            if (response == 0)
                                            {

                                                sound.PlayCustomSound(Sound.Type.Success);
                                                // Only when the earlier login result was 1102 is the
                                                // user logged in again, using the new password and
                                                // the installed version name. CurrentUser is
                                                // replaced by the returned object, which is
                                                // null-checked before use.
                                                if (MainActivity.CurrentUser.Result == 1102)
                                                {
                                                    var versionname = this.ApplicationContext.PackageManager.GetPackageInfo(this.ApplicationContext.PackageName, 0).VersionName;
                                                    MainActivity.CurrentUser = await WebService.LoginUserMobileEight(MainActivity.CurrentUser.UserName, Newpswd, versionname);
                                                    if (MainActivity.CurrentUser != null && MainActivity.CurrentUser.Result == 0)
                                                    {
                                                        Intent intentLogIn = new Intent(this, typeof(MainMenuActivity));
                                                        StartActivity(intentLogIn);
                                                        OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);

                                                    }
                                                    else
                                                    {
                                                        sound.PlayCustomSound(Sound.Type.Error);
                                                        customToast.DispatchNotification(this, GetString(Resource.String.lblincorrectpwd), Sound.Type.Error);
                                                    }

                                                }
                                                // Runs after any successful change, including when
                                                // the re-login fails, so the failure toast is shown
                                                // as the screen closes.
                                                this.Finish();
                                            }
                                            else
                                            {

                                                sound.PlayCustomSound(Sound.Type.Error);
                                                customToast.DispatchNotification(this, GetString(Resource.String.txtpasswordupdatrdsysfailed), Sound.Type.Error);
                                            }
                                        }
                                        else
                                        {
                                            sound.PlayCustomSound(Sound.Type.Error);
                                            customToast.DispatchNotification(this, GetString(Resource.String.txtNetworkConmsg), Sound.Type.Error);

                                        }
                                        // Reached after success, failure or no network alike;
                                        // calling Finish above does not stop this line from
                                        // running.
                                        btnLogin.Enabled = true;
                                    }
                                    else
                                    {

                                        sound.PlayCustomSound(Sound.Type.Error);
                                        customToast.DispatchNotification(this, GetString(Resource.String.passwordlength), Sound.Type.Error);
                                    }
                                }
                                else
                                {
                                    sound.PlayCustomSound(Sound.Type.Error);
                                    customToast.DispatchNotification(this, GetString(Resource.String.txtconfirmpasswordmatch), Sound.Type.Error);
                                }
                            }
                            else
                            {

                                sound.PlayCustomSound(Sound.Type.Error);
                                customToast.DispatchNotification(this, GetString(Resource.String.txtIdentityconfirm_pswd), Sound.Type.Error);
                            }
                        }
                        else
                        {

                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.lblnewpswdlike), Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.txtIdentitynew_pswd), Sound.Type.Error);
                    }

                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, GetString(Resource.String.lbloldpswdmatch), Sound.Type.Error);
                }
            }
            else
            {

                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, GetString(Resource.String.txtIdentity_pswd), Sound.Type.Error);
            }

        }
        private void BtnBack_Click(object sender, EventArgs e)
        {
            this.Finish();
        }
    }
}
