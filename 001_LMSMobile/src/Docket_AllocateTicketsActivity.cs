/*
 * Collects the tickets to allocate to one docket as up to two numbered barcode ranges and sends
 * them to the web service. The launching intent carries the docket and the number of real logs to
 * add. Scanning the first ticket derives the end of range one, and the second field decides
 * whether that range covers every log or leaves a remainder for range two. Scanning the third
 * ticket then derives the end of range two. The validators share prefix, number and remainder
 * fields with the list builders, and IsBarcodeValid splits every barcode into prefix and digits.
 * On save the two builders expand the ranges into individual barcodes, and the request is sent
 * only when the list holds exactly the required count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LMSMobile.Classes;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.AppCompat.App;
using System.Text.RegularExpressions;

namespace LMSMobile
{
    [Android.App.Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Docket_AllocateTicketsActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        DrawerLayout drawerLayout;

        /// <summary>
        /// Replaced in OnCreate by the docket from the intent; its UOMID decides in IsBarcodeValid
        /// whether a trailing -1 or -2 is stripped.
        /// </summary>
        private LMSShared.Model.Docketsummary Docket = new LMSShared.Model.Docketsummary();
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        /// <summary>
        /// Rebuilt from scratch on each save by buildloglistfirstrange, then topped up by
        /// buildloglistsecondtrange; its count must equal reallogs before anything is sent.
        /// </summary>
        private List<string> _manualBarcodeList = new List<string>();

        private EditText txtfirstticket;
        private EditText txtsecondticket;
        private EditText txtthirdticket;
        private EditText txtforthticket;
        private TextView lblreqticket;
        private TextView lblreqticket2;
        private Android.Widget.ProgressBar pgbar;
        /// <summary>
        /// Set only for the span of a key handler's validation; an Enter key event handled within
        /// that span is skipped.
        /// </summary>
        bool ticketscanned = false;


        /// <summary>
        /// Range one: the letter prefix shared by the first and second tickets, the start and end
        /// digit strings as scanned, and the highest end the start allows (start + reallogs - 1),
        /// zero-padded to the start's width.
        /// </summary>
        string FirstPrefix = "";
        string firstrangefirstnumber = "";
        string firstrangesecondnumber = "";
        string firstrangeMaxEndNum = "";

        /// <summary>
        /// Range two: the prefix and start digits of the third ticket and the end computed for it
        /// from secondrange.
        /// </summary>
        string SecondPrefix = "";
        string secondrangefirstnumber = "";
        string secondrangeMaxEndNum = "";

        /// <summary>
        /// Number of real logs to allocate, read from the intent's toaddreallogs.
        /// </summary>
        int reallogs = 0;
        /// <summary>
        /// How many logs range two must supply, set by validatesecondtextbox when range one ends
        /// short of its maximum.
        /// </summary>
        int secondrange = 0;
        /// <summary>
        /// Passed through unchanged to the allocation request.
        /// </summary>
        int toaddpseudologs = 0;

        /// <summary>
        /// Wires the ticket fields to their key and focus handlers, then reads the docket and the
        /// two counts from the JSON in the data extra; keys absent from it leave the counts at zero
        /// and the docket empty.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Docket_AllocateTicketsLayout);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            CommonHeader header = new CommonHeader(this, GetString(Resource.String.m_DocketAllocation), drawerLayout, false, false);


            txtfirstticket = FindViewById<EditText>(Resource.Id.txtfirstticket);
            txtfirstticket.KeyPress += Txtfirstticket_KeyPress;

            txtsecondticket = FindViewById<EditText>(Resource.Id.txtsecondticket);
            txtsecondticket.KeyPress += Txtsecondticket_KeyPress;
            txtsecondticket.FocusChange += Txtsecondticket_FocusChange;

            txtthirdticket = FindViewById<EditText>(Resource.Id.txtthirdticket);
            txtthirdticket.KeyPress += Txtthirdticket_KeyPress;

            txtforthticket = FindViewById<EditText>(Resource.Id.txtforthticket);
            txtforthticket.FocusChange += Txtforthticket_FocusChange;

            lblreqticket = FindViewById<TextView>(Resource.Id.lblreqticket);
            lblreqticket2 = FindViewById<TextView>(Resource.Id.lblreqticket2);
            pgbar = FindViewById<Android.Widget.ProgressBar>(Resource.Id.pgbar);

            // Only the three known keys are read; any other property is ignored.
            JObject docketInformation = JsonConvert.DeserializeObject<JObject>(Intent.GetStringExtra("data"));
            foreach (var docketproperty in docketInformation)
            {
                switch (docketproperty.Key)
                {
                    case "docket":
                        if (docketproperty.Value != null)
                        {
                            Docket = JsonConvert.DeserializeObject<LMSShared.Model.Docketsummary>(docketproperty.Value.ToString());
                        }
                        break;
                    case "toaddreallogs":
                        if (docketproperty.Value != null)
                        {
                            reallogs = Convert.ToInt32(docketproperty.Value);
                        }
                        break;
                    case "toaddpseudologs":
                        if (docketproperty.Value != null)
                        {
                            toaddpseudologs = Convert.ToInt32(docketproperty.Value);
                        }
                        break;
                }
            }

            lblreqticket.Text = string.Format("{0}: {1}", GetString(Resource.String.m_Required), reallogs);
            // The second label shows no count until validatesecondtextbox splits the requirement
            // between the two ranges.
            lblreqticket2.Text = GetString(Resource.String.m_Required) + ":";

        }

        /// <summary>
        /// When the fourth field gains focus while still empty and the other three are filled, its
        /// end is computed from the third ticket without waiting for Enter there.
        /// </summary>
        private void Txtforthticket_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus && !string.IsNullOrWhiteSpace(txtfirstticket.Text) && !string.IsNullOrWhiteSpace(txtsecondticket.Text) && !string.IsNullOrWhiteSpace(txtthirdticket.Text) && string.IsNullOrWhiteSpace(txtforthticket.Text))
            {
                this.validatethirdtextbox();
            }
        }

        private void Txtfirstticket_KeyPress(object sender, View.KeyEventArgs e)
        {
            // On Enter, strips spaces and upper-cases the scan before validating, so prefixes
            // compare without regard to case; focus moves on only when the barcode parsed, by
            // which point the second field has already been prefilled.
            if (e.KeyCode == Keycode.Enter && !ticketscanned)
            {
                var scannedFirstBarcode = txtfirstticket.Text;

                //remove whitespace
                scannedFirstBarcode = scannedFirstBarcode.Replace(" ", "");
                txtfirstticket.Text = scannedFirstBarcode.ToUpper();

                ticketscanned = true;
                if (validatefirsttextbox())
                {
                    txtsecondticket.RequestFocus();
                }
                ticketscanned = false;
            }
            // Left unhandled so the EditText still processes the key normally.
            e.Handled = false;
        }

        /// <summary>
        /// Gaining focus with an empty second field prefills it from the first ticket; losing focus
        /// with both filled checks the end the user left there against range one's limits.
        /// </summary>
        private void Txtsecondticket_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                if (!string.IsNullOrWhiteSpace(txtfirstticket.Text) && string.IsNullOrWhiteSpace(txtsecondticket.Text))
                {
                    validatefirsttextbox();
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(txtfirstticket.Text) && !string.IsNullOrWhiteSpace(txtsecondticket.Text))
                {
                    validatesecondtextbox();
                }
            }
        }


        /// <summary>
        /// Parses the first ticket into FirstPrefix and firstrangefirstnumber and writes the
        /// furthest allowed end into the second field. Example with reallogs 5: ABC00123 gives 123
        /// + 5 - 1 = 127, padded to 00127, so the second field becomes ABC00127, or ABC00127-1 when
        /// the scan ended in -1. Returns false and clears the field when the barcode does not
        /// parse.
        /// </summary>
        private bool validatefirsttextbox()
        {
            if (!string.IsNullOrWhiteSpace(txtfirstticket.Text))
            {
                // Cleared first so IsBarcodeValid adopts this barcode's prefix instead of
                // comparing it with a previous one.
                FirstPrefix = "";
                if (IsBarcodeValid(txtfirstticket.Text, ref FirstPrefix, ref firstrangefirstnumber))
                {
                    int firstrangesecondnum = int.Parse(firstrangefirstnumber) + reallogs - 1;
                    // PadLeft keeps leading zeros but never truncates: a start of 98 with reallogs
                    // 5 gives 102, one digit longer than the start.
                    firstrangeMaxEndNum = firstrangesecondnum.ToString().PadLeft(firstrangefirstnumber.Length, '0');

                    //look for "-1" or "-2" at the end of the barcode
                    string endval = firstrangeMaxEndNum;
                    // IndexOf greater than zero finds the suffix anywhere after the first
                    // character; -1 is tested before -2.
                    if (txtfirstticket.Text.IndexOf("-1") > 0)
                    {
                        endval = endval + "-1";
                    }
                    else if (txtfirstticket.Text.IndexOf("-2") > 0)
                    {
                        endval = endval + "-2";
                    }
                    txtsecondticket.Text = FirstPrefix + endval;

                    return true;
                }
                else
                {
                    // A rejected barcode is cleared; IsBarcodeValid has already played the error
                    // sound and shown the toast.
                    txtfirstticket.Text = "";
                }
            }
            return false;
        }

        /// <summary>
        /// Same normalisation as the first field, then checks the typed end against range one; the
        /// result is not used here.
        /// </summary>
        private void Txtsecondticket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && !ticketscanned)
            {
                ticketscanned = true;


                var scannedFirstBarcode = txtsecondticket.Text;

                //remove whitespace
                scannedFirstBarcode = scannedFirstBarcode.Replace(" ", "");
                txtsecondticket.Text = scannedFirstBarcode.ToUpper();
                validatesecondtextbox();
                ticketscanned = false;
            }
            e.Handled = false;
        }


        /// <summary>
        /// Checks the second ticket against range one. Returns true when it is accepted, null when
        /// it was clamped back to the maximum, and false when it was rejected or a field is empty.
        /// Because FirstPrefix is passed by ref, a first barcode with letters requires the second
        /// to carry the same prefix.
        /// </summary>
        private bool? validatesecondtextbox()
        {
            if (!string.IsNullOrWhiteSpace(txtfirstticket.Text) && !string.IsNullOrWhiteSpace(txtsecondticket.Text))
            {
                if (IsBarcodeValid(txtsecondticket.Text, ref FirstPrefix, ref firstrangesecondnumber))
                {
                    int numint = 0;
                    // Parses range one first if the first ticket has not been validated yet, so
                    // firstrangeMaxEndNum is set before the comparisons below.
                    if (!int.TryParse(firstrangefirstnumber, out numint))
                    {
                        validatefirsttextbox();
                    }

                    // Example with start 00123, reallogs 5 and maximum 00127: an end of 00127
                    // covers everything, 00125 leaves a remainder, 00130 is clamped and 00120 is
                    // rejected.
                    if (int.Parse(firstrangefirstnumber) <= int.Parse(firstrangesecondnumber))
                    {
                        // The whole requirement fits in range one, so the range-two fields are
                        // emptied and the second label shows zero.
                        if (int.Parse(firstrangesecondnumber) == int.Parse(firstrangeMaxEndNum))
                        {
                            lblreqticket.Text = string.Format("{0}: {1}", GetString(Resource.String.m_Required), reallogs);
                            lblreqticket2.Text = GetString(Resource.String.m_Required) + ": 0";

                            txtthirdticket.Text = "";
                            txtforthticket.Text = "";

                            return true;
                        }
                        else if (int.Parse(firstrangesecondnumber) < int.Parse(firstrangeMaxEndNum))
                        {
                            // Logs range one cannot supply: with start 123 and end 125, 5 - (125 -
                            // 123 + 1) = 2, and the labels read 3 and 2.
                            secondrange = reallogs - ((int.Parse(firstrangesecondnumber) - int.Parse(firstrangefirstnumber)) + 1);



                            lblreqticket.Text = string.Format("{0}: {1}", GetString(Resource.String.m_Required), (int.Parse(firstrangesecondnumber) - int.Parse(firstrangefirstnumber)) + 1);
                            lblreqticket2.Text = string.Format("{0}: {1}", GetString(Resource.String.m_Required), reallogs - ((int.Parse(firstrangesecondnumber) - int.Parse(firstrangefirstnumber)) + 1));
                            return true;
                        }
                        else
                        {
                            // An end beyond the maximum is replaced by the maximum, carrying the
                            // first ticket's suffix, and no error is shown.
                            string endval = firstrangeMaxEndNum;
                            if (txtfirstticket.Text.IndexOf("-1") > 0)
                            {
                                endval = endval + "-1";
                            }
                            else if (txtfirstticket.Text.IndexOf("-2") > 0)
                            {
                                endval = endval + "-2";
                            }
                            txtsecondticket.Text = FirstPrefix + endval;
                            return null;
                        }
                    }
                    // Reached only when the end is below the start.
                    txtsecondticket.Text = "";
                    sound.PlayCustomSound(Sound.Type.Error);
                    string notification = GetString(Resource.String.m_TicketRangeErrZero);
                    customToast.DispatchNotification(this, notification, Sound.Type.Error);

                }
                else
                {
                    txtsecondticket.Text = "";
                }

            }
            return false;
        }


        /// <summary>
        /// Enter in the third field is acted on only once both range-one fields are filled.
        /// </summary>
        private void Txtthirdticket_KeyPress(object sender, View.KeyEventArgs e)
        {
            if (e.KeyCode == Keycode.Enter && !ticketscanned && !string.IsNullOrWhiteSpace(txtfirstticket.Text) && !string.IsNullOrWhiteSpace(txtsecondticket.Text) && !string.IsNullOrWhiteSpace(txtthirdticket.Text))
            {
                var scannedFirstBarcode = txtthirdticket.Text;

                //remove whitespace
                scannedFirstBarcode = scannedFirstBarcode.Replace(" ", "");
                txtthirdticket.Text = scannedFirstBarcode.ToUpper();
                ticketscanned = true;
                validatethirdtextbox();
                ticketscanned = false;
            }
            e.Handled = false;
        }


        /// <summary>
        /// Parses the third ticket as the start of range two under a fresh SecondPrefix,
        /// independent of range one's prefix. It then writes into the fourth field the end that
        /// covers secondrange logs. Example: start XYZ0050 with secondrange 2 gives 50 + 2 - 1 =
        /// 51, so the fourth field becomes XYZ0051.
        /// </summary>
        private bool validatethirdtextbox()
        {
            if (!string.IsNullOrWhiteSpace(txtfirstticket.Text) && !string.IsNullOrWhiteSpace(txtsecondticket.Text) && !string.IsNullOrWhiteSpace(txtthirdticket.Text))
            {
                SecondPrefix = "";
                if (IsBarcodeValid(txtthirdticket.Text, ref SecondPrefix, ref secondrangefirstnumber))
                {

                    // Relies on secondrange, which validatesecondtextbox sets when range one ends
                    // short of its maximum.
                    int secondrangesecondnum = int.Parse(secondrangefirstnumber) + secondrange - 1;
                    secondrangeMaxEndNum = secondrangesecondnum.ToString().PadLeft(secondrangefirstnumber.Length, '0');

                    //look for "-1" or "-2" at the end of the barcode
                    string endval = secondrangeMaxEndNum;
                    if (txtthirdticket.Text.IndexOf("-1") > 0)
                    {
                        endval = endval + "-1";
                    }
                    else if (txtthirdticket.Text.IndexOf("-2") > 0)
                    {
                        endval = endval + "-2";
                    }
                    // As in range one, the suffix on the end is copied from the scanned start.
                    txtforthticket.Text = SecondPrefix + endval;
                    return true;
                }
                else
                {
                    txtthirdticket.Text = "";
                }
            }
            return false;
        }


        /// <summary>
        /// Bound to the layout's save button through Export. Expands both ranges into individual
        /// barcodes and sends them only when the list holds exactly reallogs entries; otherwise
        /// nothing is sent, and any message comes from the builders or IsBarcodeValid.
        /// </summary>
        [Java.Interop.Export()]
        public async void btnSaveClicked(View v)
        {

            // Order matters: the first builder resets the list and the second only tops it up to
            // reallogs.
            this.buildloglistfirstrange();
            this.buildloglistsecondtrange();

            if (this._manualBarcodeList.Count == this.reallogs)
            {
                // .. Start wait..
                pgbar.Visibility = ViewStates.Visible;

                // The progress bar stays visible until the request completes, whatever code it
                // returns.
                int res = await WebService.MobileAllocationDeallocation(Docket, _manualBarcodeList, false, toaddpseudologs);

                string notification = "";

                // Zero means success and closes the activity; 2103 has its own message; any other
                // code is shown after the error prefix.
                switch (res)
                {
                    case 0:
                        sound.PlayCustomSound(Sound.Type.Success);
                        notification = Docket.DocketNumber + " " + GetString(Resource.String.m_TicketsAllocated);
                        customToast.DispatchNotification(this, notification, Sound.Type.Success);
                        this.Finish();
                        break;

                    case 2103:
                        sound.PlayCustomSound(Sound.Type.Error);
                        //'The docket is not in valid state to be allocated to cillent. [Client already have a docket ready for collection]'
                        notification = GetString(Resource.String.m_ClientAlreadyHasRFC);
                        customToast.DispatchNotification(this, notification, Sound.Type.Error);
                        break;

                    default:
                        sound.PlayCustomSound(Sound.Type.Error);
                        notification = string.Format("{0} {1}", GetString(Resource.String.m_ErrPrefix), res);
                        customToast.DispatchNotification(this, notification, Sound.Type.Error);
                        break;

                }

                // .. End wait..
                pgbar.Visibility = ViewStates.Gone;

            }

        }


        /// <summary>
        /// Regenerates the whole range-one list from the current first and second fields. Example
        /// with reallogs 5 and start ABC00123: an end of ABC00125 adds three barcodes and leaves
        /// two for range two. An end of ABC00128 spans six tickets, so only 00123 to 00127 are
        /// added and the method returns early.
        /// </summary>
        private void buildloglistfirstrange()
        {
            _manualBarcodeList = new List<string>();

            // The actual start of the range
            int firstBarcodeNumber = 0;
            if (!string.IsNullOrWhiteSpace(txtfirstticket.Text) && !string.IsNullOrWhiteSpace(txtsecondticket.Text))
            {
                // Reset so the prefix is taken from the first ticket again; the second ticket is
                // then checked against it.
                FirstPrefix = "";
                if (IsBarcodeValid(txtfirstticket.Text, ref FirstPrefix, ref firstrangefirstnumber))
                {
                    // Need to make sure we have a valid number
                    firstBarcodeNumber = int.Parse(firstrangefirstnumber);
                    if (IsBarcodeValid(txtsecondticket.Text, ref FirstPrefix, ref firstrangesecondnumber))
                    {
                        // We have a valid number, lets build the range ...
                        // Difference from the start to end of the range, i.e. 1 to 10 is 9
                        int totalBarcodeCount = int.Parse(firstrangesecondnumber) - firstBarcodeNumber;
                        // A negative difference means the end precedes the start; the list stays
                        // empty and the error toast is shown.
                        if (totalBarcodeCount >= 0)
                        {
                            //We need to know if we are going to run out of logs
                            // reallogs are the logs we need
                            bool RemainingLogsNeeded = totalBarcodeCount >= this.reallogs;
                            // If we have more logs than we need, reduce the total count
                            totalBarcodeCount = (RemainingLogsNeeded ? this.reallogs - 1 : totalBarcodeCount);
                            // How many characters do we have in the barcode...
                            var barcodeLength = firstrangefirstnumber.Length;

                            // Inclusive loop: a difference of n adds n + 1 barcodes, each
                            // zero-padded to the start's width.
                            for (int lastBarcode = 0; lastBarcode <= totalBarcodeCount; lastBarcode++)
                            {
                                string generatedbarcode = firstBarcodeNumber.ToString().PadLeft(barcodeLength, '0');
                                _manualBarcodeList.Add(this.FirstPrefix + generatedbarcode);
                                firstBarcodeNumber += 1;
                            }

                            // The range held more tickets than needed, so the list is already
                            // full. The second field is rewritten to the number after the last one
                            // added, range two is cleared, and the labels show everything coming
                            // from range one.
                            if (RemainingLogsNeeded)
                            {
                                string generatedbarcode2 = firstBarcodeNumber.ToString().PadLeft(barcodeLength, '0');
                                txtsecondticket.Text = this.FirstPrefix + generatedbarcode2;
                                txtthirdticket.Text = "";
                                txtforthticket.Text = "";
                                lblreqticket2.Text = GetString(Resource.String.m_Required) + ": 0";
                                lblreqticket.Text = string.Format("{0}: {1}", GetString(Resource.String.m_Required), reallogs);
                                return;
                            }


                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            string notification = GetString(Resource.String.m_TicketRangeErrFirstGreater);
                            customToast.DispatchNotification(this, notification, Sound.Type.Error);
                            return;
                        }
                    }
                }
            }
            else
            {
                // Either range-one field is empty, so no barcodes are generated.
                sound.PlayCustomSound(Sound.Type.Error);
                string notification = GetString(Resource.String.m_TicketRangeErrZero);
                customToast.DispatchNotification(this, notification, Sound.Type.Error);
                return;
            }
        }



        /// <summary>
        /// Fills whatever range one left short, starting at the third ticket and counting upwards,
        /// and only when both range-two fields hold text. The fourth ticket is parsed only to check
        /// its format and prefix; the count is reallogs minus what range one added, not the fourth
        /// number. Example: with reallogs 5, three from range one and third ticket XYZ0050, it adds
        /// XYZ0050 and XYZ0051.
        /// </summary>
        private void buildloglistsecondtrange()
        {
            if (this._manualBarcodeList.Count < this.reallogs && !string.IsNullOrWhiteSpace(txtthirdticket.Text) && !string.IsNullOrWhiteSpace(txtforthticket.Text))
            {
                // The fourth field has no key handler, so its spaces and case are normalised here
                // before parsing.
                var scannedFirstBarcode = txtforthticket.Text;

                //remove whitespace
                scannedFirstBarcode = scannedFirstBarcode.Replace(" ", "");
                txtforthticket.Text = scannedFirstBarcode.ToUpper();


                SecondPrefix = "";
                if (IsBarcodeValid(txtthirdticket.Text, ref SecondPrefix, ref secondrangefirstnumber))
                {

                    string secondrangesecondnumber = "";
                    int firstBarcodeNumber = int.Parse(secondrangefirstnumber);

                    // Shares SecondPrefix, so when the third ticket had letters the fourth must
                    // carry the same prefix.
                    if (IsBarcodeValid(txtforthticket.Text, ref SecondPrefix, ref secondrangesecondnumber))
                    {
                        int finalLogsNeeded = this.reallogs - this._manualBarcodeList.Count;
                        if (finalLogsNeeded > 0)
                        {
                            // How many characters do we have in the barcode...
                            var barcodeLength = secondrangefirstnumber.Length;

                            for (int lastBarcode = 0; lastBarcode < finalLogsNeeded; lastBarcode++)
                            {
                                string generatedbarcode = firstBarcodeNumber.ToString().PadLeft(barcodeLength, '0');
                                _manualBarcodeList.Add(this.SecondPrefix + generatedbarcode);
                                firstBarcodeNumber += 1;
                            }
                        }
                        else
                        {
                            sound.PlayCustomSound(Sound.Type.Error);
                            string notification = GetString(Resource.String.m_TooManyTickets);
                            customToast.DispatchNotification(this, notification, Sound.Type.Error);
                            return;
                        }

                    }
                }

            }
        }


        /// <summary>
        /// Splits a barcode into a letter prefix and a digit string, returning true on success. An
        /// all-digit barcode becomes the number whole and leaves prefix untouched; otherwise it
        /// must be letters followed by digits. When prefix is empty it is set to the upper-cased
        /// letters; otherwise the letters must match it. Each rejection plays the error sound and
        /// shows the format toast. The number stays a string so callers can keep its width for
        /// padding.
        /// </summary>
        private bool IsBarcodeValid(string barcode, ref string prefix, ref string number)
        {
            int numint = 0;

            // For dockets with UOMID 2, a -1 or -2 suffix is accepted only at the very end and is
            // removed before parsing; for other dockets such a suffix makes the barcode fail the
            // format checks below.
            if (Docket.UOMID == 2 && !string.IsNullOrEmpty(barcode))
            {
                string barcodewith2gap = barcode;
                if (barcode.IndexOf("-1") > 0)
                {
                    barcodewith2gap = barcode.Substring(0, barcode.IndexOf("-1"));
                }
                else if (barcode.IndexOf("-2") > 0)
                {
                    barcodewith2gap = barcode.Substring(0, barcode.IndexOf("-2"));
                }


                // The cut is exactly two characters only when the suffix ends the barcode:
                // ABC123-1 becomes ABC123, while ABC123-1X is cut by three and rejected.
                if (barcode.Length != barcodewith2gap.Length && barcode.Length - barcodewith2gap.Length != 2)
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    string notification = GetString(Resource.String.m_barcode_format_alert);
                    customToast.DispatchNotification(this, notification, Sound.Type.Error);
                    return false;
                }
                else
                {
                    //remove the gap as its not neccessary
                    barcode = barcodewith2gap;
                }

            }

            if (int.TryParse(barcode, out numint))
            {
                // Leading zeros survive because the original string, not the parsed value, is
                // stored as the number.
                number = barcode;
                return true;
            }
            else
            {
                string text_inp = barcode;

                // Read anything up to the first number as the prefix
                var text_pattern = "^[a-zA-Z]+\\d+$";

                var text = new Regex(text_pattern);

                if (!text.IsMatch(text_inp))
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    string notification = GetString(Resource.String.m_barcode_format_alert);
                    customToast.DispatchNotification(this, notification, Sound.Type.Error);
                    return false;
                }
                // Splitting ABC00123 on the digit run gives ABC and an empty string; element 0 is
                // the prefix.
                var splitvalueslist = Regex.Split(text_inp, @"\d+");

                if (splitvalueslist.Length > 2)
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    string notification = GetString(Resource.String.m_barcode_format_alert);
                    customToast.DispatchNotification(this, notification, Sound.Type.Error);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(prefix))
                {
                    prefix = splitvalueslist[0].ToUpper();
                }
                else if (prefix != splitvalueslist[0].ToUpper())
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    string notification = GetString(Resource.String.m_barcode_format_alert);
                    customToast.DispatchNotification(this, notification, Sound.Type.Error);
                    return false;

                }

                // Splitting on the letter run gives an empty string and 00123; element 1 is the
                // digit string.
                var texttoremove = Regex.Split(text_inp, @"[a-zA-Z]+");

                if (texttoremove.Length > 2)
                {
                    sound.PlayCustomSound(Sound.Type.Error);
                    string notification = GetString(Resource.String.m_barcode_format_alert);
                    customToast.DispatchNotification(this, notification, Sound.Type.Error);
                    return false;
                }


                number = texttoremove[1];


            }
            return true;
        }


        /// <summary>
        /// Back first closes the navigation drawer if it is open, and only otherwise leaves the
        /// activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen((int)Android.Views.GravityFlags.Start))
            {
                drawerLayout.CloseDrawer((int)Android.Views.GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }

        }

    }
}
