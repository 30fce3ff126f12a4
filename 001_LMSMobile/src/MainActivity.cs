/*
 * Runs the login screen: it fills a country spinner from a web service, keeps the chosen country's
 * base URL in static fields, and signs the user in against that URL. getcontrylistandversioncheck
 * builds the country list (placeholder first), restores the country saved in country.txt, and only
 * then attaches the selection handler, which updates the same URLs and file. LoginClicked needs
 * strWebURL to be set, and on success or a password-change result it leaves the user in the static
 * CurrentUser, which Scannedbarcodes reads later. A connectivity receiver is registered in
 * OnResume and removed in OnStop, and each reconnect reloads the country list.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using LMSMobile;
using LMSMobile.Classes;
using LMSShared.Model;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;

namespace LMSMobile
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity

    {
        /// <summary>
        /// Replaced in OnResume and set to null in OnStop, so it is only usable between those two
        /// calls.
        /// </summary>
        private Classes.Sound sound = new Classes.Sound();
        /// <summary>
        /// Country models in the same order as the spinner rows, with the placeholder at index 0
        /// and ID 0, so a selected row's ID can be matched back to its WebServiceURL.
        /// </summary>
        private List<Countryservice> countrylst = new List<Countryservice>();
        /// <summary>
        /// Request code passed with the permission request and handed back to
        /// OnRequestPermissionsResult.
        /// </summary>
        private static readonly int REQUEST_CAMERA = 0;
        private Classes.CustomToast customToast = new Classes.CustomToast();

        /// <summary>
        /// Static so that other activities and Scannedbarcodes can read the signed-in user after
        /// this activity has started them.
        /// </summary>
        internal static LocalUser CurrentUser;
        /// <summary>
        /// Base API address: the chosen country's WebServiceURL plus "api/", or empty when no
        /// country is chosen; LoginClicked refuses to run while it is blank.
        /// </summary>
        internal static string strWebURL;
        internal static string SignalRConnectionString;
        /// <summary>
        /// True while a login call is in flight, so that a second tap or a pasted credential cannot
        /// start a concurrent login.
        /// </summary>
        bool _Wait;
        Spinner cmbCountry;
        ProgressBar pgBar;
        /// <summary>
        /// Set at the end of OnCreate; CmbCountry_ItemSelected ignores selections made before this.
        /// </summary>
        bool loaded;
        List<string> lst = new List<string>();
        EditText txtUserName;
        EditText txtpswd;
        NetworkStatusBroadcastReceiver networkstatechecker = new NetworkStatusBroadcastReceiver();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);
            txtUserName = FindViewById<EditText>(Resource.Id.edt1);
            txtpswd = FindViewById<EditText>(Resource.Id.edt2);


            // Handler that lets a pasted or scanned "user/npassword" string fill both fields and
            // log in.
            txtUserName.TextChanged += txtUserName_TextChanged;
            pgBar = FindViewById<ProgressBar>(Resource.Id.fireGuardProgressBar);
            checkPermissionAndOpenCamera();
            // Installs a VM policy built with no checks enabled, replacing whatever VM policy was
            // active.
            StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());
            // The country list is only fetched when a network is up; otherwise the spinner stays
            // empty until the receiver reports a change.
            if (NetworkAvailable(this))
            {
                getcontrylistandversioncheck();
            }
            else
            {
                string errormessage = GetString(Resource.String.Nointernetconnection);
                customToast.DispatchNotification(this, errormessage, Sound.Type.Error);

                sound.PlayCustomSound(Sound.Type.Error);
            }
            loaded = true;
        }
        private void checkPermissionAndOpenCamera()
        {

            // Requests all four permissions together whenever PermissionAllowed is false, even if
            // only one is missing.
            if (!PermissionAllowed(this))
            {
                ActivityCompat.RequestPermissions(
                        this,
                        new string[] { Manifest.Permission.Camera , Manifest.Permission.ReadMediaImages,Manifest.Permission.ReadExternalStorage , Manifest.Permission.WriteExternalStorage }, REQUEST_CAMERA

                );
            }

        }
        /// <summary>
        /// True when the camera is granted and either the media-images permission or both external
        /// storage read and write permissions are granted.
        /// </summary>
        public static bool PermissionAllowed(Activity activity)
        {
            return (ContextCompat.CheckSelfPermission(activity, Manifest.Permission.Camera) == Permission.Granted)
                && ((ContextCompat.CheckSelfPermission(activity, Manifest.Permission.ReadMediaImages) == Permission.Granted)
                || ((ContextCompat.CheckSelfPermission(activity, Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                && (ContextCompat.CheckSelfPermission(activity, Manifest.Permission.WriteExternalStorage) == Permission.Granted)));
        }

        /// <summary>
        /// Treats a change of more than 3 characters at once as a pasted or scanned block rather
        /// than typing.
        /// </summary>
        private void txtUserName_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (Math.Abs(e.BeforeCount - e.AfterCount) > 3)
            {
                // Splits on the literal two-character text "/n"; "alice/nsecret" gives ["alice",
                // "secret"], which fills both fields and calls LoginClicked with a null view.
                string[] str = txtUserName.Text.Split("/n");
                // With 2 or 3 parts, only the first two are used; a third part is ignored.
                if (str.Count() == 2 || str.Count() == 3)
                {
                    txtUserName.Text = str[0];
                    txtpswd.Text = str[1];
                    LoginClicked(null);
                }
            }
        }

        /// <summary>
        /// Shows the progress bar, fetches the countries, and binds the spinner; any exception is
        /// swallowed and the progress bar is hidden whether or not the load worked.
        /// </summary>
        private async void getcontrylistandversioncheck()
        {
            try
            {
                pgBar.Visibility = ViewStates.Visible;
                List<Countryservice> lst;
                // The service address comes from the LMS_COUNTRY_SERVICE environment variable when
                // that is set, and from the built-in default otherwise.
                lst = await WebService.GetCountryService(System.Environment.GetEnvironmentVariable("LMS_COUNTRY_SERVICE") ?? "https://lms.service.example/LMS/");
                cmbCountry = FindViewById<Spinner>(Resource.Id.spinner_te2);
                var sselect = this.GetString(Resource.String.selectcountry);
                // The placeholder goes into countrylst and _con with ID 0, which
                // CmbCountry_ItemSelected reads as "no country chosen".
                countrylst.Add(new Countryservice
                {
                    Id = 0,
                    CountryName = sselect
                });
                List<CustomList> _con = new List<CustomList>()
                {
                    new CustomList(){ID=0,Displaydata= new string[] { sselect } , ItemType=CustomList.ListType.CountryItem}
                };
                foreach (Countryservice _n in lst)
                {
                    _con.Add(new CustomList()
                    {
                        ID = _n.Id,
                        Displaydata = new string[] { _n.CountryName },
                        ItemType = CustomList.ListType.CountryItem
                    }
                    );
                    countrylst.Add(_n);
                }
                var _lstAdp = new LstAdapter(this, _con);
                cmbCountry.Adapter = _lstAdp;
                // country.txt holds only the name of the last chosen country, written by
                // CmbCountry_ItemSelected.
                var filePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "country.txt");
                if (File.Exists(filePath))
                {
                    string savedcountry = File.ReadAllText(filePath);
                    if(!string.IsNullOrWhiteSpace(savedcountry))
                    {
                        // The saved name is matched exactly; if no country of that name is in the
                        // fetched list, the selection and URLs stay unchanged.
                        var sel = countrylst.Where(c => c.CountryName == savedcountry).FirstOrDefault();
                        if(sel!=null)
                        {
                            var _adp = cmbCountry.Adapter as LstAdapter;
                            if (_adp != null)
                            {
                                cmbCountry.SetSelection(_adp.getIndex(sel.Id));
                            }
                            // For a WebServiceURL of "X/" this sets strWebURL to "X/api/" and
                            // SignalRConnectionString to "X/signalr".
                            strWebURL = countrylst.Where(c => c.CountryName == savedcountry).Select(c=>c.WebServiceURL).FirstOrDefault() + "api/";
                            SignalRConnectionString = countrylst.Where(c => c.CountryName == savedcountry).Select(c => c.WebServiceURL).FirstOrDefault() + "signalr";
                        }    
                    }    
                }
                    // Attached only after the spinner is filled and the saved selection is
                    // applied.
                    cmbCountry.ItemSelected += CmbCountry_ItemSelected;
            }
            catch
            {

            }

            pgBar.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Runs on every connectivity broadcast but reloads only if a network is actually
        /// connected.
        /// </summary>
        private void Networkstatechecker_ConnectionStatusChanged(object sender, EventArgs e)
        {
            if (NetworkAvailable(this))
            {
                getcontrylistandversioncheck();
            }
        }

        /// <summary>
        /// Hands the result to Xamarin.Essentials before the base handler so that its pending
        /// permission requests can complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// False when there is no active network or the active one is not connected.
        /// </summary>
        public static bool NetworkAvailable(Activity _activity)
        {
            NetworkInfo activeNetworkInfo = (NetworkInfo)((ConnectivityManager)_activity.GetSystemService("connectivity")).ActiveNetworkInfo;
            return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }

        /// <summary>
        /// Recreates the helpers that OnStop released and registers the connectivity receiver;
        /// OnStop undoes the registration, so the two calls must stay paired.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            sound = new Classes.Sound();
            customToast = new Classes.CustomToast();
            networkstatechecker.ConnectionStatusChanged += Networkstatechecker_ConnectionStatusChanged;
            Application.Context.RegisterReceiver(networkstatechecker, new IntentFilter(ConnectivityManager.ConnectivityAction));
        }

        /// <summary>
        /// Maps the selected row back to countrylst by ID, saves its name, and switches both URLs;
        /// the placeholder or no selection clears strWebURL so that login is blocked.
        /// </summary>
        private void CmbCountry_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (loaded)
            {
                if (cmbCountry.SelectedItem != null)
                {

                    var _id = cmbCountry.SelectedItemId;
                    if (_id > 0)
                    {
                        var selctedcountry = countrylst.Where(c => c.Id == _id).FirstOrDefault();
                        if (selctedcountry != null)
                        {
                            var countryfilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "country.txt");
                            // Persisting the name lets the next launch restore this country in
                            // getcontrylistandversioncheck.
                            File.WriteAllText(countryfilePath, selctedcountry.CountryName);
                            strWebURL = selctedcountry.WebServiceURL + "api/";
                            SignalRConnectionString = selctedcountry.WebServiceURL + "signalr";
                            // Reset because the base URL has just changed.
                            WebService.client = null;
                        }
                    }
                    else
                    {
                        // Only strWebURL is cleared; SignalRConnectionString keeps its previous
                        // value.
                        strWebURL = "";
                    }
                }
                else
                {
                    strWebURL = "";
                }
            }
        }

        /// <summary>
        /// Releases the sound helper and unregisters the receiver that OnResume registered.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            sound = null;
            Application.Context.UnregisterReceiver(networkstatechecker);
            networkstatechecker.ConnectionStatusChanged -= Networkstatechecker_ConnectionStatusChanged;
        }

        /// <summary>
        /// Exports the method to Java so that a layout onClick of "LoginClicked" can call it; the
        /// view argument is not used, so the paste handler passes null.
        /// </summary>
        [Java.Interop.Export("LoginClicked")]
        public async void LoginClicked(View v)
        {
            TextView txtErrMsg = FindViewById<TextView>(Resource.Id.Login_Message);
            try
            {
                string msg = string.Empty;
                // Taps are ignored while a login is pending; the checks below run in order:
                // country, user name, password, network.
                if (!_Wait)
                {
                    string _uname = txtUserName.Text.Trim();
                    string _pswd = txtpswd.Text;
                    if (!string.IsNullOrWhiteSpace(strWebURL))
                    {
                        if (!string.IsNullOrWhiteSpace(_uname))
                        {
                            if (!string.IsNullOrWhiteSpace(_pswd))
                            {
                                if (NetworkAvailable(this))
                                {
                                    // Set before the await so that re-entry is blocked until one
                                    // of the paths below clears it again.
                                    _Wait = true;
                                    pgBar.Visibility = ViewStates.Visible;
                                    // The installed app's version name is sent with the
                                    // credentials.
                                    PackageInfo _p = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0);
                                    string __version = _p.VersionName;
                                    CurrentUser = await WebService.LoginUserMobileEight(_uname, _pswd, __version);
                                    // A null user means the call gave no result; the wait flag and
                                    // progress bar are reset here because this path returns early.
                                    if (CurrentUser == null)
                                    {
                                        _Wait = false;
                                        sound.PlayCustomSound(Sound.Type.Error);
                                        msg = GetString(Resource.String.invalidcredential);
                                        
                                        customToast.DispatchNotification(this, msg, Sound.Type.Error);
                                        pgBar.Visibility = ViewStates.Invisible;
                                        return;
                                    }
                                    // Result 0 is success, and the numbered cases are the server's
                                    // rejection codes; any other value, including 1103, falls to
                                    // the default message.
                                    switch ((int?)CurrentUser.Result)
                                    {
                                        case 0:
                                            // Success leads to the main menu only when Metric is
                                            // at least 200 or UserEmployerTypeID is 12 or 3;
                                            // otherwise it shows the privilege error, and
                                            // CurrentUser stays set.
                                            if ((CurrentUser.Metric >= 200) || (CurrentUser.UserEmployerTypeID == 12) || (CurrentUser.UserEmployerTypeID == 3))
                                            {
                                                // The typed password is stored on CurrentUser, and
                                                // both input fields are cleared after the main menu
                                                // starts.
                                                CurrentUser.Password = _pswd;
                                                CurrentUser.LastLoginDate = DateTime.Now;
                                                sound.PlayCustomSound(Sound.Type.Success);
                                                txtErrMsg.Text = "";
                                                Intent intent = new Intent(this, typeof(MainMenuActivity));
                                                StartActivity(intent);
                                                OverridePendingTransition(Resource.Animation.activity_left, Resource.Animation.activity_right);
                                                txtUserName.Text = "";
                                                txtpswd.Text = "";
                                            }
                                            else
                                            {
                                                sound.PlayCustomSound(Sound.Type.Error);
                                                customToast.DispatchNotification(this, GetString(Resource.String.PrivilageError), Sound.Type.Error);
                                            }
                                            break;
                                        case 1101:
                                            //Invalid Username / Password. Please retry.
                                            sound.PlayCustomSound(Sound.Type.Error);
                                            customToast.DispatchNotification(this, GetString(Resource.String.invalidcredential), Sound.Type.Error);
                                            break;
                                        // Password must be changed: the user name and password are
                                        // kept on CurrentUser, and the password goes as the "data"
                                        // extra that ChangePasswordActivity checks the old one against.
                                        case 1102:
                                            sound.PlayCustomSound(Sound.Type.Warning);
                                            customToast.DispatchNotification(this, GetString(Resource.String.changepassword), Sound.Type.Error);
                                            CurrentUser.Password = _pswd;
                                            CurrentUser.UserName = _uname;
                                            Intent _i = new Intent(this, typeof(ChangePasswordActivity));
                                            _i.PutExtra("data", _pswd);
                                            StartActivity(_i);
                                            OverridePendingTransition(Resource.Animation.activity_left, Resource.Animation.activity_right);
                                            break;
                                        case 1104:
                                            // PrivilageError
                                            sound.PlayCustomSound(Sound.Type.Error);
                                            customToast.DispatchNotification(this, GetString(Resource.String.PrivilageError), Sound.Type.Error);
                                            break;
                                        case 1103:
                                        default:
                                            // Appends the raw code, so a result of 1103 shows the
                                            // invalid-credential text followed by " 1103".
                                            msg = GetString(Resource.String.invalidcredential) + " " + CurrentUser.Result;
                                            sound.PlayCustomSound(Sound.Type.Error);
                                            customToast.DispatchNotification(this, msg, Sound.Type.Error);

                                            break;
                                    }
                                    // Reached after every switch case, so each server result
                                    // releases the wait flag.
                                    _Wait = false;
                                    pgBar.Visibility = ViewStates.Invisible;
                                }
                                else
                                {
                                    sound.PlayCustomSound(Sound.Type.Error);
                                    customToast.DispatchNotification(this, GetString(Resource.String.Nointernetconnection), Sound.Type.Error);
                                }
                            }
                            else
                            {
                                sound.PlayCustomSound(Sound.Type.Error);
                                customToast.DispatchNotification(this, GetString(Resource.String.Password_Blank), Sound.Type.Error);
                            }
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            customToast.DispatchNotification(this, GetString(Resource.String.UserName_Blank), Sound.Type.Error);
                        }
                    }
                    else
                    {
                        sound.PlayCustomSound(Sound.Type.Error);
                        customToast.DispatchNotification(this, GetString(Resource.String.selectcountry), Sound.Type.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed call to the server, resets the wait state and
                // shows the exception message.
                _Wait = false;
                customToast.DispatchNotification(this, ex.Message, Sound.Type.Error);
                pgBar.Visibility = ViewStates.Invisible;
                sound.PlayCustomSound(Sound.Type.Error);
            }
        }

        /// <summary>
        /// Splits one scanned string into barcodes of CurrentUser.ticketLength characters each,
        /// dropping duplicates; CurrentUser must already be set by a login.
        /// </summary>
        public static List<string> Scannedbarcodes(string scannedinput)
        {
            List<string> lstbarcode = new List<string>();
            // With no ticket length set, the input is returned whole as one barcode.
            if (CurrentUser.ticketLength is null)
                lstbarcode.Add(scannedinput);
            else
            {
                try
                {

                    var ticketlength = CurrentUser.ticketLength;
                    // When a '-' appears after the first character, every "-1" and "-2" is removed
                    // before splitting.
                    if (scannedinput.IndexOf('-') > 0)
                    {

                        scannedinput = scannedinput.Replace("-1", "");
                        scannedinput = scannedinput.Replace("-2", "");

                    }
                    // Input no longer than one ticket is returned as is.
                    if (ticketlength < scannedinput.Length)
                    {
                        // With ticketLength 10 and 25 characters, pieces start at 0 and 10; the
                        // start at 20 would end past 25, so the last 5 characters are dropped.
                        for (int i = 0; (i + ticketlength) <= scannedinput.Length; i += Convert.ToInt32(ticketlength))
                        {
                            string singlebarcode = scannedinput.Substring(i, Convert.ToInt32(ticketlength));
                            // A piece that still has a '-' after its first character loses its
                            // last two characters.
                            if (singlebarcode.IndexOf('-') > 0)
                                singlebarcode = singlebarcode.Substring(0, (singlebarcode.Length - 2));
                            // Keeps only the first copy of a repeated barcode, in scan order.
                            if (!lstbarcode.Any(b => b == singlebarcode))

                                lstbarcode.Add(singlebarcode);
                        }
                    }
                    else
                        lstbarcode.Add(scannedinput);
                }
                catch
                {
                    // On any exception, whatever was collected is thrown away and the raw input is
                    // returned as the only barcode.
                    lstbarcode = new List<string>();
                    lstbarcode.Add(scannedinput);
                }
            }
            return lstbarcode;


        }
    }



    /// <summary>
    /// Raises ConnectionStatusChanged for each broadcast it receives; MainActivity registers it
    /// only for connectivity changes.
    /// </summary>
    [BroadcastReceiver]
    public class NetworkStatusBroadcastReceiver : BroadcastReceiver
    {
        public event EventHandler ConnectionStatusChanged;

        public override void OnReceive(Context context, Intent intent)
        {
            ConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
        }



    }
}
