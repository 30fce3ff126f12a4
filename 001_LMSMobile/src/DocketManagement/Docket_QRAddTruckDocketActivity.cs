/*
 * An Android screen that reads a scanned QR string holding JSON, checks it as a truck docket with
 * the web service, shows the docket's details and lets the user create it. Input arrives either as
 * text ended by Enter in the scan field or as a string returned by the scanner activity, and both
 * paths call validateTicket. validateTicket rebuilds the shared docket field from the JSON keys,
 * requires a docket number and a log specification, then asks the server to fill in the rest. The
 * create button is shown only when the server's reply code is 0, and any failed check sets docket
 * to null. btnCreateDocket then sends that same docket field to be added.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LMSMobile.DocketManagement
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Docket_QRAddTruckDocketActivity : AppCompatActivity
    {
        EditText txtScanTicket;
        private Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        /// <summary>
        /// Holds the docket from the latest scan. validateTicket replaces it, a failed check sets
        /// it to null, and btnCreateDocket reads it and stores the new ID on success.
        /// </summary>
        QRCodeDocket docket = new QRCodeDocket();
        /// <summary>
        /// Set while an Enter key is being handled so a repeated Enter does not start a second
        /// validation. It is cleared before the handler returns, so it does not cover the awaited
        /// web call inside validateTicket.
        /// </summary>
        bool ticketscanned = false;

        ProgressBar pgbar;
        ListView lstloginfo;
        Button btnDocket;
        private DrawerLayout drawerLayout;
        private TextView txtMsg;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.QRAddTruckDocketLayout);
            // Set  Navigation Header
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            new CommonHeader(this, GetString(Resource.String.Docket_QRAdd), drawerLayout, false, false);

            txtScanTicket = (EditText)FindViewById(Resource.Id.txt_Scan);
            txtMsg = (TextView)FindViewById(Resource.Id.txtMsg);
            txtScanTicket.KeyPress += TxtScanTicket_KeyPress;
            pgbar = (ProgressBar)FindViewById(Resource.Id.pgbar);
            lstloginfo = (ListView)FindViewById(Resource.Id.lstloginfo);
            btnDocket = (Button)FindViewById(Resource.Id.btnCreateDocket);

            Window.SetSoftInputMode(SoftInput.StateHidden);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
        }
        // validate the scanned ticket when Enter is pressed
        private void TxtScanTicket_KeyPress(object sender, View.KeyEventArgs e)
        {
            // Only Enter with non-blank text starts a check; every other key falls through to the
            // line that leaves the event unhandled.
            if (e.KeyCode == Keycode.Enter && !ticketscanned && !string.IsNullOrWhiteSpace(txtScanTicket.Text))
            {
                ticketscanned = true;
                // Removes every space, including spaces inside values, then upper-cases the whole
                // string. For example, {"dkt":"a 12"} becomes {"DKT":"A12"}. Keys still match
                // below because they are lower-cased before the switch, but text values such as
                // the driver name reach the docket in upper case.
                string newTicket = txtScanTicket.Text.Replace(" ", "");
                newTicket = newTicket.ToUpper();
                txtScanTicket.Text = newTicket;
                // Text of 20 characters or fewer is rejected with an error sound and toast without
                // being parsed. For example, {"DKT":"A1"} is 12 characters long, so it is refused.
                if (newTicket.Length > 20)
                {
                    validateTicket(newTicket);
                }
                else // play error sound
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    customToast.DispatchNotification(this, txtScanTicket.Text.Trim() + " " + GetString(Resource.String.Scan_Invalid), Sound.Type.Error);
                }

                // Whatever the outcome, the keyboard is hidden, the field is cleared for the next
                // scan and the guard flag is reset.
                var imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
                txtScanTicket.Text = "";
                ticketscanned = false;
            }
            // Leaving the event unhandled lets ordinary keys reach the EditText, so typed
            // characters still appear in the field.
            e.Handled = false;

        }
        /// <summary>
        /// Parses the JSON ticket, validates it locally, then with the server, and fills the
        /// details list. It is async void, so callers do not wait for it, and every exception is
        /// caught inside and shown in txtMsg.
        /// </summary>
        private async void validateTicket(string jsondatastring)
        {
            // The button is hidden before any work starts, so it can only reappear through the
            // reply-code-0 branch below.
            pgbar.Visibility = ViewStates.Visible;
            btnDocket.Visibility = ViewStates.Gone;
            txtMsg.Text = "";
            try
            {
                // Starts from a fresh docket that carries the user's last location, or 0 when none
                // is set, so values from an earlier scan never leak into this one.
                docket = new QRCodeDocket()
                {
                    LocationID = MainActivity.CurrentUser.LastLocationId ?? 0,
                    IsDelivery = true
                };
                // Invalid JSON makes this call throw. The catch block then shows the parser's
                // message, and the button stays hidden.
                foreach (KeyValuePair<string, JToken> token in JsonConvert.DeserializeObject<JObject>(jsondatastring))
                {
                    // Keys are compared in lower case, so "DKT", "Dkt" and "dkt" all match.
                    // Unknown keys are ignored.
                    switch (token.Key.ToLower())
                    {
                        case "dkt":
                            // A blank value skips to the next key and leaves the property unset,
                            // which the later checks then treat as missing.
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()))
                                continue;
                            docket.DocketNumber = token.Value.ToString();
                            break;

                        case "pcs":
                            // Numeric keys must parse as a whole number above zero. For example,
                            // "pcs":"25" sets LogCount to 25, while "0", "-3" or "12a" are
                            // ignored.
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()) || !int.TryParse(token.Value.ToString(), out int count) || count <= 0)
                                continue;
                            docket.LogCount = count;
                            break;

                        case "std":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()))
                                continue;
                            docket.ForestSkid = token.Value.ToString();
                            break;

                        case "plt":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()))
                                continue;
                            docket.Truck = token.Value.ToString();
                            break;

                        case "drv":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()))
                                continue;
                            docket.DriverName = token.Value.ToString();
                            break;

                        case "fmoid":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()) || !int.TryParse(token.Value.ToString(), out int fmoid) || fmoid <= 0)
                                continue;
                            docket.ForestOwnerID = fmoid;
                            break;

                        case "forid":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()) || !int.TryParse(token.Value.ToString(), out int forid) || forid <= 0)
                                continue;
                            docket.ForestID = forid;
                            break;

                        case "conid":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()) || !int.TryParse(token.Value.ToString(), out int contrid) || contrid <= 0)
                                continue;
                            docket.LoggingContractorID = contrid;
                            break;

                        case "carid":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()) || !int.TryParse(token.Value.ToString(), out int carid) || carid <= 0)
                                continue;
                            docket.CarrierID = carid;
                            break;

                        case "lsid":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()) || !int.TryParse(token.Value.ToString(), out int lsid) || lsid <= 0)
                                continue;
                            docket.LogSpecificationID = lsid;
                            break;

                        case "yard":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()))
                                continue;
                            docket.YardName = token.Value.ToString();
                            break;

                        case "row":
                            if (token.Value == null || string.IsNullOrWhiteSpace(token.Value.ToString()))
                                continue;
                            docket.RowName = token.Value.ToString();
                            break;
                    }
                }
                // Collects one line per problem. A non-empty builder marks the scan as failed at
                // both the local and the server stage.
                StringBuilder sbLog = new StringBuilder();
                // Make Sure We got relevant Info
                if (string.IsNullOrWhiteSpace(docket.DocketNumber))
                    sbLog.AppendLine(GetString(Resource.String.Scan_NoDocket));
                // A null or zero log specification counts as missing, the same as a blank docket
                // number.
                if ((docket.LogSpecificationID ?? 0) < 1)
                    sbLog.AppendLine(GetString(Resource.String.Scan_NoLogSpec));
                if (sbLog.Length > 0)
                {
                    // Clearing docket stops btnCreateDocket from sending it. The details list is
                    // not rebuilt on this path, so it keeps whatever it showed before.
                    docket = null;
                    txtMsg.Text = sbLog.ToString();
                }
                else
                {
                    JObject webReply = await WebService.GetDocketDataforQRCode(docket);

                    // Starts at 100 so that a null reply, or a reply without "rc", is reported
                    // through the default branch as "100".
                    int rc = 100;
                    if (webReply != null)
                    {
                        foreach (KeyValuePair<string, JToken> token in webReply)
                        {
                            switch (token.Key)
                            {
                                case "rc":
                                    rc = (int)token.Value;
                                    break;

                                case "docket":
                                    // The server's docket replaces the scanned one entirely. If
                                    // the reply has no "docket" key, the locally parsed docket is
                                    // kept.
                                    docket = JsonConvert.DeserializeObject<QRCodeDocket>(token.Value.ToString());
                                    break;
                            }
                        }
                    }
                    // update the display
                    CultureInfo ci = CultureInfo.GetCultureInfo(5129);
                    // The lengths stay empty strings when the docket has none, so those rows show
                    // blank rather than a number.
                    string cl = "";
                    string sl = "";
                    if (docket.CutLength != null)
                        cl = ((float)docket.CutLength).ToString(ci);
                    if (docket.SaleLength != null)
                        sl = ((float)docket.SaleLength).ToString(ci);
                    // Only code 0 reveals the create button. Each known code adds a line that
                    // names the offending value; for example, code 2600 with LogSpecificationID 7
                    // adds "7 " followed by the invalid-log-spec text.
                    switch (rc)
                    {
                        case 0:
                            btnDocket.Visibility = ViewStates.Visible;
                            break;

                        case 2600:
                            sbLog.AppendLine(docket.LogSpecificationID + " " + GetString(Resource.String.Scan_InvalidLogSpec));
                            break;

                        case 104108:
                            sbLog.AppendLine(docket.ForestOwnerID + " " + GetString(Resource.String.Scan_InvalidForestOwner));
                            break;

                        case 104107:
                            sbLog.AppendLine(docket.Principal + " " + GetString(Resource.String.Scan_NoMoInbd));
                            break;

                        case 104110:
                            sbLog.AppendLine("ForestID " + docket.ForestID + " " + GetString(Resource.String.Scan_InvalidForest) + " for " + docket.ForestOwner);
                            break;

                        case 104109:
                            sbLog.AppendLine(GetString(Resource.String.Scan_NoForestInbd) + " for " + docket.Principal);
                            break;

                        case 104111:
                            sbLog.AppendLine(docket.LoggingContractorID + " " + GetString(Resource.String.Scan_InvalidLoggingContractor));
                            break;

                        case 104112:
                            sbLog.AppendLine(docket.CarrierID + " " + GetString(Resource.String.Scan_InvalidCarrier));
                            break;

                        default:
                            // Any unknown code is shown as the bare number.
                            sbLog.AppendLine(rc.ToString() ?? "");
                            break;
                    }
                    // build the list of docket details
                    List<CustomList> newitems = new List<CustomList>
                        {
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Reprint_LocationName),MainActivity.CurrentUser.LocationFullName }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.ADocketNo),docket.DocketNumber }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Logging_Contractor),docket.Principal }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Forest_Owner),docket.ForestOwner }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Forest),docket.Forest }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.LMSMobile_Carrier),docket.Carrier }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Truck),docket.Truck }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Driver),docket.DriverName }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Species),docket.Species }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Grade),docket.Grade }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.Treatment),docket.Treatment }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.CutLengthText),cl }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.SaleLengthText),sl }, ItemType=CustomList.ListType.LogLookup},
                            new CustomList{Displaydata=new string[]{ GetString(Resource.String.LogCount),docket.LogCount+"" }, ItemType=CustomList.ListType.LogLookup}
                        };

                    // The list is filled even when a code reports an error, so the user can see
                    // which values were resolved.
                    LstAdapter aa = new LstAdapter(this, newitems);
                    lstloginfo.Adapter = aa;
                    // On any server-side problem the docket is dropped, the messages are shown and
                    // an error sound plays. With code 0 the builder is empty, so the docket is
                    // kept for creation.
                    if (sbLog.Length > 0)
                    {
                        docket = null;
                        txtMsg.Text = sbLog.ToString();
                        sound.PlayCustomSound(Sound.Type.Error);
                    }
                    sbLog = null;
                }

            }
            catch (Exception ex)
            {
                // The docket is not reset here, but the button stays hidden because it was hidden
                // at the start of the method.
                txtMsg.Text = ex.Message;
            }
            // Placed after the try/catch, so the progress bar is hidden on success, on failure and
            // after an exception.
            pgbar.Visibility = ViewStates.Gone;

        }

        /// <summary>
        /// Exports the method to Java under the name "Scan", which is how an android:onClick
        /// handler in the layout reaches it.
        /// </summary>
        [Java.Interop.Export("Scan")]
        public void Scan(View v)
        {
            // Request code 0 is not checked when the result comes back.
            StartActivityForResult(typeof(ScaleManagement.Scale_ScannerActivity), 0);
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            var whatscanned = FindViewById<EditText>(Resource.Id.txt_Scan);
            // Only an Ok result is handled; a cancelled scan changes nothing.
            switch (resultCode)
            {
                // We got a result from the scanner
                case Result.Ok:
                    var result = data.GetStringExtra("QRString");
                    // Spaces are removed, but unlike the key-press path the text is not
                    // upper-cased or length-checked before validation.
                    string clnbarcode = result.Replace(" ", "");
                    validateTicket(clnbarcode);
                    break;
            }
        }

        [Java.Interop.Export("btnCreateDocket")]
        public async void btnCreateDocket(View v)
        {
            // Creation runs only for a docket that exists and has no ID yet. After a successful
            // create its ID is set, so a second press takes the else branch and reports that it
            // was not added.
            if (docket != null && (docket.ID == null || docket.ID < 1))
            {
                QRCodeDocket newdocket = new QRCodeDocket();
                pgbar.Visibility = ViewStates.Visible;
                // Stays -1 if there is no reply or it has no "rc", and is then reported through the
                // default branch.
                int rc = -1;
                // A null reply is replaced by an empty object, so the loop does not run and rc
                // stays -1.
                foreach (KeyValuePair<string, JToken> reply in await WebService.AddDocketfromjsondata(docket) ?? new JObject())
                {
                    switch (reply.Key)
                    {
                        case "rc":
                            rc = (int)reply.Value;
                            break;

                        case "docket":
                            newdocket = JsonConvert.DeserializeObject<QRCodeDocket>(reply.Value.ToString());
                            break;
                    }
                }
                string message = "";
                switch (rc)
                {
                    case 0:
                        // Copies the server's new ID onto the kept docket so the same docket
                        // cannot be submitted twice.
                        docket.ID = newdocket.ID;
                        sound.PlayCustomSound(Sound.Type.Success);
                        message = GetString(Resource.String.DocketCreated);
                        customToast.DispatchNotification(this, message, Sound.Type.Success);
                        break;

                    // The server refused because this docket number is already recorded.
                    case 2001:
                        sound.PlayCustomSound(Sound.Type.Error);
                        message = GetString(Resource.String.DocketNumberAlreadyExists);
                        customToast.DispatchNotification(this, message, Sound.Type.Error);
                        break;

                    default:
                        sound.PlayCustomSound(Sound.Type.Error);
                        message = $"{GetString(Resource.String.Error)}: {rc}";
                        customToast.DispatchNotification(this, message, Sound.Type.Error);
                        break;
                }
                pgbar.Visibility = ViewStates.Gone;
            }
            else if (docket != null)
            {
                sound.PlayCustomSound(Sound.Type.Error);
                string message = " " + docket.DocketNumber + " " + GetString(Resource.String.ADocketNo) + " " + GetString(Resource.String.Scan_NotAdded) + " " + GetString(Resource.String.Scan_InvalidData);
                customToast.DispatchNotification(this, message, Sound.Type.Error);
            }
        }
        public override void OnBackPressed()
        {
            // Back closes an open navigation drawer first and only leaves the screen when the
            // drawer is already closed.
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
