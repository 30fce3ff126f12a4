/*
 * An Android screen where a user types or scans a log ticket barcode, looks it up through
 * WebService.LogsSearchByBarcodeMobile and sees the result as a fixed list of label/value rows
 * with an Open/Closed header. A code can arrive three ways: the Enter key in the text field, a
 * result returned from Scale_ScannerActivity, or the static Scannedbarcode checked on resume. Each
 * of these can lead to validateTicket, which fills the list, plays a sound, stores the docket id
 * and clears Scannedbarcode. The docket id is then handed to Scale_DocketDetailActivity when the
 * docket button is pressed.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using LMSMobile.ScaleManagement;
using LMSMobile.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LMSMobile
{
    /// <summary>
    /// Locked to landscape; the shared AppTheme is applied.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Landscape, HardwareAccelerated = true, Theme = "@style/AppTheme")]
    public class Scale_LoglookupActivity : AppCompatActivity
    {
        /// <summary>
        /// Field for manual entry; its Enter key starts a lookup.
        /// </summary>
        EditText txtScanTicket;
        /// <summary>
        /// Guards the Enter handler against running again while one scan is being handled; reset at
        /// the end of that handler.
        /// </summary>
        bool ticketscanned = false;
        ProgressBar pgbar;
        ListView lstloginfo;
        Button btnDocket;

        DrawerLayout drawerLayout;

        /// <summary>
        /// Static, so it outlives this activity instance. OnResume looks it up when it is
        /// non-blank, and the lookup, scanner-result and docket paths set it to "" so the same code
        /// is not looked up again on the next resume.
        /// </summary>
        public static string Scannedbarcode;

        private Sound sound = new Sound();
        private CustomToast customToast = new CustomToast();
        /// <summary>
        /// Set from DeliveryDocketID only when a lookup finds a record; sent as the "data" extra to
        /// the docket detail screen.
        /// </summary>
        int docketid;
        /// <summary>
        /// Binds the views and hooks the key handler; the list stays empty until the first lookup.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Scale_LogLookup);
            txtScanTicket = (EditText)FindViewById(Resource.Id.txtScanTicket);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;
            pgbar = (ProgressBar)FindViewById(Resource.Id.loading);

            lstloginfo = (ListView)FindViewById(Resource.Id.lstlogLookup);
            btnDocket = (Button)FindViewById(Resource.Id.btnDocket);
            // Keeps the soft keyboard hidden when the screen opens.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
                        
            // Constructed only for its effect on this activity's header and drawer; the instance
            // is not kept.
            new CommonHeader(this, GetString(Resource.String.menu_title_logLookup), drawerLayout , false, false);
        }

        /// <summary>
        /// A pending static barcode is looked up before base.OnResume runs.
        /// </summary>
        protected override void OnResume()
        {
            if (!string.IsNullOrWhiteSpace(Scannedbarcode))
            {
                validateTicket(Scannedbarcode);
            }
            base.OnResume();
        }
        /// <summary>
        /// The request code is not checked, so any Ok result is treated as a scanner result. The
        /// value is normalised the same way as typed input, e.g. " ab 12" becomes "AB12". Unlike
        /// the Enter path, there is no minimum length check here.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            var txt = FindViewById<EditText>(Resource.Id.txtScanTicket);

            if (resultCode == Result.Ok)
            {
                String output = data.GetStringExtra("QRString");
                validateTicket(output.Replace(" ", "").ToUpper());
                Scannedbarcode = "";
            }
        }

        /// <summary>
        /// Acts only on Enter with non-blank text. Spaces are removed and the text is uppercased;
        /// the result must be longer than 3 characters. For example "ab 1" becomes "AB1" (length 3)
        /// and shows an error toast, while "ab 12" becomes "AB12" and is looked up.
        /// </summary>
        private void TxtScanTicket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && ticketscanned == false && !string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                ticketscanned = true;
                string scannedTicket = txtScanTicket.Text.Replace(" ", "");
                scannedTicket = scannedTicket.ToUpper();
                txtScanTicket.Text = scannedTicket;

                if(scannedTicket.Length > 3)
                {
                    // Call clsss check ticket number;
                    validateTicket(scannedTicket);
                }
                else
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + " " + GetString(Resource.String.strnotvalidticket), Sound.Type.Error);

                }

                // Hides the keyboard after each Enter submission.
                InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);

                // Cleared as soon as the lookup starts. validateTicket returns at its first await,
                // so the field is empty while the result is still pending.
                txtScanTicket.Text = "";
                ticketscanned = false;
            }
            // Not marking the event handled lets the EditText process keys normally, so typed
            // characters still appear.
            e.Handled = false;
        }
        /// <summary>
        /// Shows the progress bar only while awaiting the web service. A record counts as found
        /// when it is non-null and its ID is positive. Either branch replaces the list adapter with
        /// the same 14 labelled rows, so the layout never changes shape. Both branches end by
        /// clearing Scannedbarcode.
        /// </summary>
        private async void validateTicket(string scannedval)
        {
            pgbar.Visibility = ViewStates.Visible;
            var logData = await WebService.LogsSearchByBarcodeMobile(scannedval);
            pgbar.Visibility = ViewStates.Gone;

            TextView txtopen = (TextView)FindViewById(Resource.Id.textview_open);
            TextView txtdocknumer = (TextView)FindViewById(Resource.Id.textview_barcode);

            // A null result and an ID of 0 or less are both treated as "not found".
            if (logData != null && logData.ID > 0)
            {
                // result found
                if (logData.StatusID > 2)
                {
                    // issue found need to play warning sound
                    sound.PlayCustomSound(Sound.Type.Warning);
                }
                else
                {
                    //result found need to play success sound
                    sound.PlayCustomSound(Sound.Type.Success);
                }

                docketid = logData.DeliveryDocketID;

                // Used for formatting Volume and SaleLength, so numbers follow that culture's
                // decimal format regardless of the device locale.
                CultureInfo culture = CultureInfo.GetCultureInfo(5129); // English (New Zealand)

                txtdocknumer.Text = scannedval; 

                // A null Open value is treated as false and shown as "Closed" in red.
                if (logData.Open ?? default(bool) ){
                    txtopen.Text = "Open";
                    txtopen.SetTextColor(Color.Rgb(0, 255, 0));
                }
                else
                {
                    txtopen.Text = "Closed";
                    txtopen.SetTextColor(Color.Rgb(255, 0, 0));
                }
                txtopen.TextAlignment = TextAlignment.Gravity;

                btnDocket.Visibility = ViewStates.Visible;
                
                // A missing ScaleDate or Volume shows as an empty string; dates use day-month-year
                // with a 24-hour time.
                String strScaled = logData.ScaleDate?.ToString("dd-MM-yyyy HH:mm:ss") ?? "";
                String strVolume = logData.Volume?.ToString(culture) ?? "";
                String status = logData.Status;

                // Status ids 1 to 4 are replaced with localised strings; any other id keeps the
                // Status text returned by the service.
                switch (logData.StatusID)
                {
                    case 1:
                        status = GetString(Resource.String.strsaved);
                        break;
                    case 2:
                        status = GetString(Resource.String.strscaled);
                        break;
                    case 3:
                        status = GetString(Resource.String.strreject);
                        break;
                    case 4:
                        status = GetString(Resource.String.strscale_multiscale);
                        break;
                }

                // Each row's Displaydata is label first, then value. The order of the Add calls is
                // the order shown on screen.
                var listData = new List<CustomList>();
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strdocket), logData.DocketNumber },
                    ItemType = CustomList.ListType.LogLookup
                });
                // This row carries a third element, Open as text: "True", "False", or "" when
                // null.
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strrow), logData.RowName, logData.Open.ToString() },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strpsstatus), logData.CurrentPhytoStatus },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strprincipal), logData.Principal },
                    ItemType = CustomList.ListType.LogLookup
                });
                // Product joins four fields with colons, e.g. Species "A", Grade "B", Treatment
                // "C", SaleLength 6 gives "A:B:C:6".
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strproduct), logData.Species + ":" + logData.Grade + ":" + logData.Treatment + ":" + logData.SaleLength.ToString(culture) },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strSED) + "1", logData.SED1inCM?.ToString() ?? "" },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strSED) + "2", logData.SED2inCM?.ToString() ?? "" },
                    ItemType = CustomList.ListType.LogLookup
                });
                // The label is the AVG string and the SED string concatenated.
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strAVG) + GetString(Resource.String.strSED), logData.AvgSEDinCM?.ToString() ?? "" },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strscalevol), strVolume },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strscaleby), logData.ScaleUser},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strscaedon), strScaled },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strstatus), status },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strvesselname), logData.VesselName },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strlot), logData.LotNumber},
                    ItemType = CustomList.ListType.LogLookup
                });

                var lstloglookupData = listData;
                // A new adapter is created on each lookup, replacing the previous results.
                var lstloglookupAdapter = new LstAdapter(this, lstloglookupData);
                lstloginfo.Adapter = lstloglookupAdapter;
            }
            else
            {
                // none result found.need to play error sound
                txtdocknumer.Text = txtopen.Text = "";

                var listData = new List<CustomList>();
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strdocket), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strrow), "", "" },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strpsstatus), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strprincipal), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strproduct), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strSED) + "1", ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strSED) + "2", ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strAVG) + GetString(Resource.String.strSED), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strscalevol), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strscaleby), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strscaedon), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strstatus), ""},
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strvesselname), "" },
                    ItemType = CustomList.ListType.LogLookup
                });
                listData.Add(new CustomList()
                {
                    Displaydata = new string[] { GetString(Resource.String.strlot), "" },
                    ItemType = CustomList.ListType.LogLookup
                });

                var lstloglookupData = listData;
                var lstloglookupAdapter = new LstAdapter(this, lstloglookupData);
                lstloginfo.Adapter = lstloglookupAdapter;

                // Error sound plus a toast that names the value that was searched.
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, scannedval + " " + GetString(Resource.String.strnodatafound), Sound.Type.Error);

            }
            // Runs after both branches, so a code from OnResume is not looked up a second time.
            Scannedbarcode = "";
        }
        /// <summary>
        /// Exported by name so the layout can bind a click to it. The scanner starts with request
        /// code 0, and its result comes back through OnActivityResult.
        /// </summary>
        [Java.Interop.Export("Scan")]
        public void Scan(View v)
        {
            Intent intent = new Intent(this, typeof(Scale_ScannerActivity));
            StartActivityForResult(intent, 0);
        }
        /// <summary>
        /// Clears Scannedbarcode first so returning from the docket screen does not rerun the
        /// lookup in OnResume. It then sends the docketid from the last successful lookup.
        /// </summary>
        [Java.Interop.Export("btnViewDocket")]
        public void btnViewDocket(View v)
        {
            Scannedbarcode = "";

            Intent intent = new Intent(this, typeof(Scale_DocketDetailActivity));
            intent.PutExtra("data", docketid);
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
        }
        /// <summary>
        /// Back closes an open start-side drawer first; only a second press leaves the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
