/*
 * Shows a screen for sending a rail manifest for a rake and a train. In normal mode, OnCreate
 * loads rakes into one spinner and trains into another. Picking a rake fills a summary list and a
 * message, and unlocks the train spinner. In destination mode, only trains are loaded, and a train
 * choice alone shows the button. Pressing the button can lead through up to three confirmation
 * dialogs (unscaled dockets, empty wagons, several marshallers) before ManifestTrain calls the web
 * service and reports the result code.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Classes;
using LMSShared.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Widget.AdapterView;
using AlertDialog = Android.App.AlertDialog;

namespace LMSMobile
{
    /// <summary>
    /// Portrait-only activity. Its state sits in fields that the spinner handlers and the button's
    /// dialog chain share, so the order of selections matters.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Rail_ManifestActivity : AppCompatActivity
    {
        ProgressBar pgbar;
        ListView lstRakeinfo;
        Button btnmanifest;
        DrawerLayout drawerLayout;
        Spinner cmbTrain, cmbRakes;
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();

        List<RakeResult> _RakeList = new List<RakeResult>();
        List<RakeResult> selectedRakes = new List<RakeResult>();
        /// <summary>
        /// atdestination comes from the intent extra and picks the mode. loaded stays false until
        /// OnCreate has filled both spinners.
        /// </summary>
        bool atdestination, loaded;
        TextView txtManifestMsg;
        RelativeLayout manifestMsgLayout;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // Set our view from the iNactivity_manifest layout resource
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.iNactivity_manifest);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            // The extra defaults to false, so an intent without it opens the rake-first flow.
            atdestination = Intent.GetBooleanExtra("atdestination", false);
            pgbar = FindViewById<ProgressBar>(Resource.Id.iNprgLoad);
            lstRakeinfo = FindViewById<ListView>(Resource.Id.lstRakeinfo);
            cmbRakes = FindViewById<Spinner>(Resource.Id.cmbiNrakes);
            btnmanifest = FindViewById<Button>(Resource.Id.btnManifest);
            cmbTrain = FindViewById<Spinner>(Resource.Id.cmbTrainiN);
            pgbar.Visibility = ViewStates.Visible;
            txtManifestMsg = FindViewById<TextView>(Resource.Id.inTxtManifestMsg);
            manifestMsgLayout = FindViewById<RelativeLayout>(Resource.Id.inManifestMsgLayout);

            string defaultselection = GetString(Resource.String.defaultselectionmessage);

            List<CustomList> items;
            if (!atdestination)
            {
                // The train spinner stays locked until a rake with a recognised destination is
                // chosen in CmbRakes_ItemSelected.
                cmbTrain.Enabled = false;
                // Rakeinfo
                _RakeList = await WebService.GetRakes();
                if (_RakeList != null)
                {
                    // ID 0 is kept for the placeholder row. Every handler treats an ID above 0 as
                    // a real choice.
                    items = new List<CustomList>
                    {
                        new CustomList { ID = 0, Displaydata = new String[] { defaultselection, "" }, ItemType = CustomList.ListType.ScanMode }
                    };
                    // DistinctBy keeps the first rake for each ID, and the list is sorted by ID
                    // ascending.
                    foreach (RakeResult rake in _RakeList.DistinctBy(r => r.ID).OrderBy(r => r.ID))
                    {
                        items.Add(new CustomList
                        {
                            ID = (int)rake.ID!,
                            Displaydata = new String[] { rake.RakeName!, string.Format("{0}/{1}", rake.RakeWagonCount, rake.EmptyWagons == null ? null : rake.RakeWagonCount - rake.EmptyWagons) },
                            Selected = false,
                            ItemType = CustomList.ListType.ScanMode
                        });
                    }
                    LstAdapter cstadapter = new(this, items);
                    cmbRakes.Adapter = cstadapter;
                    cmbRakes.ItemSelected += CmbRakes_ItemSelected;
                    new CommonHeader(this, GetString(Resource.String.label_rakemanifest), drawerLayout, false, false);
                    // Item clicks on the summary list are only wired when the user's last location
                    // is a depot. FirstOrDefault on a bool yields false when no location matches.
                    if (MainActivity.CurrentUser.UserLocations.Where(l => l.ID == MainActivity.CurrentUser.LastLocationId).Select(l => l.IsDepot).FirstOrDefault())
                        lstRakeinfo.ItemClick += LstRakeinfo_ItemClick;
                }
            }
            else
                new CommonHeader(this, GetString(Resource.String.label_manifesttrain), drawerLayout, false, false);

            // Trains are loaded in both modes, after the rake spinner is set up.
            List<TrainResult>? _TrainList = await WebService.GetTrains();
            items = new List<CustomList>
            {
                new CustomList { ID = 0, Displaydata = new String[] { defaultselection, "" }, ItemType = CustomList.ListType.ScanMode }
            };

            foreach (TrainResult train in _TrainList)
            {
                items.Add(new CustomList
                {
                    ID = train.ID ?? 0,
                    Displaydata = new String[] { train.ShortName, train.EmailsDataTransfer },
                    ItemType = CustomList.ListType.ScanMode
                });
            }

            LstAdapter adapter = new LstAdapter(this, items);
            cmbTrain.Adapter = adapter;
            cmbTrain.ItemSelected += CmbTrain_ItemSelected;
            pgbar.Visibility = ViewStates.Gone;
            // Set last, so rake selection events that fire while the train list is still being
            // awaited are ignored by CmbRakes_ItemSelected.
            loaded = true;
        }

        private void CmbRakes_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (loaded)
            {
                if (cmbRakes.SelectedItem != null)
                {
                    // The spinner's selected item ID is matched against RakeResult.ID, so the
                    // adapter's item ID is taken to be the CustomList ID.
                    long _id = cmbRakes.SelectedItemId;
                    if (_id > 0)
                    {
                        RakeResult rake = _RakeList.FirstOrDefault(x => x.ID == _id);
                        // The rake's destination must be one of the current user's locations. If
                        // it isn't, the invalidManifest branch below locks the train spinner and
                        // hides the button.
                        UserLocation destination = MainActivity.CurrentUser.UserLocations.FirstOrDefault(r => r.ID == rake.DestinationLocationID);
                        manifestMsgLayout.Visibility = txtManifestMsg.Visibility = ViewStates.Visible;
                        if (destination != null)
                        {
                            lstRakeinfo.Visibility = ViewStates.Visible;
                            List<CustomList> items = new List<CustomList>();
                            // The summary rows get IDs 1 to 4 in a fixed order.
                            // LstRakeinfo_ItemClick depends on this order: 3 is unscaled dockets
                            // and 4 is empty wagons.
                            items.Add(new CustomList
                            {
                                ID = 1,
                                Displaydata = new String[] { GetString(Resource.String.wagons), rake.RakeWagonCount.ToString() ?? "" },
                                ItemType = CustomList.ListType.LogLookup
                            });
                            items.Add(new CustomList
                            {
                                ID = 2,
                                Displaydata = new String[] { GetString(Resource.String.PackedPacket), rake.LoadedPackets.ToString() ?? "" },
                                ItemType = CustomList.ListType.LogLookup
                            });
                            items.Add(new CustomList
                            {
                                ID = 3,
                                Displaydata = new String[] { GetString(Resource.String.Unscaled), rake.UnscaledDockets.ToString() ?? "" },
                                ItemType = CustomList.ListType.LogLookup
                            });
                            items.Add(new CustomList
                            {
                                ID = 4,
                                Displaydata = new String[] { GetString(Resource.String.emptypkt), rake.EmptyWagons.ToString() ?? "" },
                                ItemType = CustomList.ListType.LogLookup
                            });
                            LstAdapter ladapter = new LstAdapter(this, items);
                            lstRakeinfo.Adapter = ladapter;

                            // Finds the rail route from the user's current location to the rake's
                            // destination for the rake's recipient marshaller. It is used only to
                            // name the marshaller in the message. When nothing matches, that
                            // placeholder formats as empty.
                            SoureAndDestination soureAndDestination = Rail_RailMenuActivity.SoureAndDestinationList.FirstOrDefault(
                            r => r.LocationID == MainActivity.CurrentUser.LastLocationId &&
                            r.DispatchLocationID == rake.DestinationLocationID && r.Rail && r.RecipientMarshallerID == rake.RecipientMarshallerID);
                            UserCompany recipient = MainActivity.CurrentUser.UserCompanyList.FirstOrDefault(r => r.ID == rake.PrincipalID);
                            txtManifestMsg.Text = string.Format(GetString(Resource.String.manifestStr), soureAndDestination?.Marshaller, destination.ShortName, recipient?.ShortName);
                            cmbTrain.Enabled = true;
                            // Covers the case where a train was picked before the rake.
                            // CmbTrain_ItemSelected only runs on a train change, so the button has
                            // to be shown here.
                            if (cmbTrain.SelectedItemId > 0)
                                btnmanifest.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            txtManifestMsg.Text = GetString(Resource.String.invalidManifest);
                            cmbTrain.Enabled = false;
                            btnmanifest.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        // Placeholder selected: hides the summary and locks the train side again,
                        // so no manifest can be sent without a rake.
                        lstRakeinfo.Visibility = ViewStates.Gone;
                        cmbTrain.Enabled = false;
                        btnmanifest.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    lstRakeinfo.Visibility = ViewStates.Gone;
                    cmbTrain.Enabled = false;
                    btnmanifest.Visibility = ViewStates.Gone;
                }
            }
        }

        void LstRakeinfo_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Only the unscaled-dockets row (3) and the empty-wagons row (4) open the depot wagon
            // screen. The extra tells that screen to limit itself to those wagons.
            if (e.Id > 2)
            {
                Intent activity = new Intent(this, typeof(Rail_DepotWagonActivity));
                activity.PutExtra("OnlyUnscaledOREmptypkts", true);
                StartActivity(activity);
            }
        }

        private void CmbTrain_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList? train = cmbTrain.SelectedItem as CustomList;
            if (train != null)
            {
                if (train.ID > 0)
                {
                    // In destination mode a real train is enough. Otherwise a real rake must also
                    // be selected.
                    if (atdestination || cmbRakes.SelectedItemId > 0)
                    {
                        btnmanifest.Visibility = ViewStates.Visible;
                        btnmanifest.Enabled = true;
                    }
                    else
                        btnmanifest.Visibility = ViewStates.Gone;
                }
                else
                    btnmanifest.Visibility = ViewStates.Gone;
            }
            // Hides the progress bar on every train selection, including the first event that
            // fires after the adapter is set.
            pgbar.Visibility = ViewStates.Gone;
        }

        protected override void OnResume()
        {
            // Checked on every resume, not just at creation. The activity closes when a user is
            // logged in and neither rail nor pickup is enabled.
            if (MainActivity.CurrentUser != null && Rail_RailMenuActivity.RailEnabled(out bool Is_Pickup) == false && Is_Pickup == false)
            {
                Finish();
            }
            base.OnResume();
        }

        /// <summary>
        /// Exported under this Java name so a layout onClick attribute can call the method by name.
        /// </summary>
        [Java.Interop.ExportAttribute("btnmanifestClicked")]
        public void btnmanifestClicked(View v)
        {
            Java.Lang.Object item = cmbTrain.SelectedItem;
            CustomList? train = item as CustomList;
            if (train != null)
            {
                if (train.ID > 0)
                {
                    // The recipients come from the train row's second column, which was set from
                    // EmailsDataTransfer in OnCreate.
                    string emailto = train.Displaydata[1];
                    RakeResult rake = _RakeList.FirstOrDefault(x => x.ID == cmbRakes.SelectedItemId);
                    // A matching rake, or a visible summary list, sends the request through the
                    // docket and empty-wagon prompts. Otherwise MarshallerPrompt is called
                    // directly.
                    if (lstRakeinfo.Visibility == ViewStates.Visible || rake != null)
                    {
                        // A local function that captures emailto, train and rake. Both the "Yes"
                        // on the unscaled-docket dialog and the no-unscaled path reuse it, so the
                        // empty-wagon check always runs before MarshallerPrompt.
                        void EmptyWagonsPrompt()
                        {
                            if (rake.EmptyWagons > 0)
                            {
                                //Opening dialog for empty packet  - start
                                using (var builder1 = new AlertDialog.Builder(this))
                                {
                                    builder1.SetMessage(GetString(Resource.String.msg_havingemptywagons));
                                    builder1.SetTitle(GetString(Resource.String.title_havingemptywagons));
                                    builder1.SetCancelable(true);
                                    builder1.SetPositiveButton(GetString(Resource.String.btn_yes), (senderAlert1, args1) =>
                                    {
                                        MarshallerPrompt(emailto, train.ID, rake);
                                    });
                                    // "No" ends the chain without a request, and the button stays
                                    // enabled for another try.
                                    builder1.SetNegativeButton(GetString(Resource.String.btn_no), (senderAlert1, args1) =>
                                    { return; });
                                    builder1.Create().Show();
                                }
                                //Opening dialog for empty packet  - end
                            }
                            else
                            {
                                MarshallerPrompt(emailto, train.ID, rake);
                            }
                        }
                        // Dialogs run in order: unscaled dockets, then empty wagons, then
                        // marshaller. For example, a rake with 2 unscaled dockets and 0 empty
                        // wagons shows one dialog, and "Yes" goes straight on to MarshallerPrompt.
                        if (rake.UnscaledDockets > 0)
                        {
                            using (var builder = new AlertDialog.Builder(this))
                            {
                                builder.SetMessage(GetString(Resource.String.notscaledmsg));
                                builder.SetTitle(GetString(Resource.String.label_note));
                                builder.SetCancelable(true);
                                builder.SetPositiveButton(GetString(Resource.String.btn_yes), (senderAlert, args) =>
                                {
                                    EmptyWagonsPrompt();
                                });
                                builder.SetNegativeButton(GetString(Resource.String.btn_no), (senderAlert, args) =>
                                { return; });
                                builder.Create().Show();
                            }
                        }
                        else
                        {
                            // With no unscaled dockets the empty wagon check comes first.
                            EmptyWagonsPrompt();
                        }
                    }
                    else
                    {
                        MarshallerPrompt(emailto, train.ID, rake);
                    }
                }
            }
        }

        private void MarshallerPrompt(string emailto, int TrainID, RakeResult rake)
        {
            // Counts rail routes from the current location to the rake's destination, without
            // filtering by marshaller. With two or more, such as two marshallers serving the same
            // destination, the user must confirm the message naming the chosen marshaller. With
            // one or none, the request is sent at once.
            if (Rail_RailMenuActivity.SoureAndDestinationList.Where(
               r => r.LocationID == MainActivity.CurrentUser.LastLocationId &&
               r.DispatchLocationID == rake.DestinationLocationID && r.Rail).Count() > 1)
            {
                using (var builder1 = new AlertDialog.Builder(this))
                {
                    // Reuses the text built in CmbRakes_ItemSelected, so the dialog shows the same
                    // marshaller, destination and recipient as the screen.
                    builder1.SetMessage(txtManifestMsg.Text);
                    builder1.SetTitle(GetString(Resource.String.manifest));
                    builder1.SetCancelable(true);
                    builder1.SetPositiveButton(GetString(Resource.String.btn_yes), (senderAlert1, args1) =>
                    {
                        ManifestTrain(emailto, TrainID, rake);

                    });
                    builder1.SetNegativeButton(GetString(Resource.String.btn_no), (senderAlert1, args1) =>
                    { return; });
                    builder1.Create().Show();

                }
            }
            else
            {
                ManifestTrain(emailto, TrainID, rake);
            }
        }

        private async void ManifestTrain(string emailto, int TrainID, RakeResult rake)
        {
            pgbar.Visibility = ViewStates.Visible;
            // Disabled before the await, so further taps cannot send a second request while this
            // one runs.
            btnmanifest.Enabled = false;
            int result = await WebService.ManifestTrain(emailto, rake, TrainID, atdestination);
            string ErrorMsg = "";
            // A result of 0 is success. The activity plays a sound, shows a toast and closes.
            if (result == 0)
            {
                ErrorMsg = GetString(Resource.String.msgsuccessfullymarshall);
                sound.PlayCustomSound(Sound.Type.Success);
                customToast.DispatchNotification(this, ErrorMsg, Sound.Type.Success);
                Finish();
            }
            else
            {
                switch (result)
                {
                    // Codes 111 and 104104 show their own messages and leave the button disabled.
                    // Only the default case below turns it back on.
                    case 111:
                        ErrorMsg = GetString(Resource.String.msgreached_alreadymarshall);
                        break;
                    case 104104:
                        ErrorMsg = GetString(Resource.String.msg_rackempty);
                        break;
                    default:
                        // Unknown codes add the text from ReturnCode.GetReturnCodeText to the
                        // generic error, so the user can retry.
                        ErrorMsg = GetString(Resource.String.error_manifestmsg) + " " + ReturnCode.GetReturnCodeText(result);
                        btnmanifest.Enabled = true;
                        break;
                }
                sound.PlayCustomSound(Sound.Type.Error);
                customToast.DispatchNotification(this, ErrorMsg, Sound.Type.Error);
            }
            // Runs on both the success and the failure path once the await returns.
            pgbar.Visibility = ViewStates.Gone;
        }

        public override void OnBackPressed()
        {
            // Back closes an open navigation drawer first. Only when the drawer is shut does it
            // leave the activity.
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
