/*
 * Shows the docket dispatch menu as a list and starts the matching docket screen when an entry is
 * tapped. OnCreate builds the menu from the current user's settings. The RowDocket flag of the
 * user's current location decides whether the add-row entry appears, and the QRCodeDocket setting
 * appends the QR entry at the end. RowDocket is kept in a field so the click handler reads the
 * same layout, because the handler switches on the tapped position, not on the item IDs. Any
 * change to the menu order in OnCreate must be matched in the handler's case numbers.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSMobile.DocketManagement;
using LMSShared.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Docket_DocketMenuActivity : AppCompatActivity
    {
        /// <summary>
        /// Drawer passed to the shared header and checked by OnBackPressed, so it must be assigned
        /// in OnCreate before either uses it.
        /// </summary>
        private DrawerLayout drawerLayout;
        /// <summary>
        /// Set once in OnCreate and read on every click; it selects which position-to-screen
        /// mapping the click handler uses.
        /// </summary>
        bool RowDocket;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Docket_DocketMenu);
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            // Sets up the common header with the dispatch title and this screen's drawer.
            CommonHeader cm = new CommonHeader(this, GetString(Resource.String.docket_dispatch), drawerLayout, false, false);
            ListView lstmenuitem = (ListView)FindViewById(Resource.Id.lstMenu);
            // Looks up the user's location whose ID equals LastLocationId and takes its RowDocket
            // flag. If no location matches, FirstOrDefault yields false and the shorter menu is
            // built. CurrentUser and its UserLocations must already be set.
            RowDocket = MainActivity.CurrentUser.UserLocations.Where(l => l.ID == MainActivity.CurrentUser.LastLocationId).Select(l => l.RowDocket).FirstOrDefault();
            List<CustomList> menuitem = new List<CustomList>();
            LstAdapter adapter;
            // With RowDocket the menu has positions 0 to 4 holding IDs 1 to 5, so add-row sits at
            // position 2.
            if (RowDocket)
            {
                menuitem = new List<CustomList>
                {
                new CustomList{ ID=1, Displaydata=new[]{GetString(Resource.String.doker_menu_view_photo) }, ItemType=CustomList.ListType.MenuItem },
                new CustomList{ ID=2, Displaydata=new[]{GetString(Resource.String.docket_menu_addtruck) }, ItemType=CustomList.ListType.MenuItem },
                new CustomList{ ID=3, Displaydata=new[]{GetString(Resource.String.docket_menu_addrow) }, ItemType=CustomList.ListType.MenuItem },
                new CustomList{ ID=4, Displaydata=new[]{GetString(Resource.String.docket_menu_edit_barcode) }, ItemType=CustomList.ListType.MenuItem },
                new CustomList{ ID=5, Displaydata=new[]{GetString(Resource.String.docket_menu_Regrade) }, ItemType=CustomList.ListType.MenuItem },
            };
            }
            else
            {
                // Without RowDocket the add-row entry (ID 3) is left out, so edit-barcode moves to
                // position 2 and regrade to position 3. The IDs keep their gap, but the click
                // handler ignores IDs.
                menuitem = new List<CustomList>
                {
                new CustomList{ ID=1, Displaydata=new[]{GetString(Resource.String.doker_menu_view_photo) }, ItemType=CustomList.ListType.MenuItem },
                new CustomList{ ID=2, Displaydata=new[]{GetString(Resource.String.docket_menu_addtruck) }, ItemType=CustomList.ListType.MenuItem },
                new CustomList{ ID=4, Displaydata=new[]{GetString(Resource.String.docket_menu_edit_barcode) }, ItemType=CustomList.ListType.MenuItem },
                new CustomList{ ID=5, Displaydata=new[]{GetString(Resource.String.docket_menu_Regrade) }, ItemType=CustomList.ListType.MenuItem }
            };
            }
            // QRCodeDocket is nullable and null counts as false. When it is true the QR entry (ID
            // 7) is appended, landing at position 5 with RowDocket and at position 4 without.
            if (MainActivity.CurrentUser.QRCodeDocket.GetValueOrDefault())
            {
                menuitem.Add(new CustomList { ID = 7, Displaydata = new[] { GetString(Resource.String.docket_menu_qr_dispatched_docket) }, ItemType = CustomList.ListType.MenuItem });
            }

            adapter = new LstAdapter(this, menuitem);
            lstmenuitem.Adapter = adapter;
            // Subscribed after RowDocket is set, so every click sees the same flag the menu was
            // built from.
            lstmenuitem.ItemClick += Lstmenuitem_ItemClick;
        }

        /// <summary>
        /// Maps the tapped position to a screen. Positions drive the choice, not the CustomList
        /// IDs: for example, a tap on regrade is position 4 with RowDocket but position 3 without.
        /// </summary>
        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (RowDocket)
            {
                // Positions 0 to 5 follow the RowDocket list order built in OnCreate, with 5 being
                // the QR entry when it was appended.
                switch (e.Position)
                {
                    case 0:
                        var intentDocket = new Android.Content.Intent(this, typeof(Docket_DocketPhotolistActivity));
                        StartActivity(intentDocket);
                        break;
                    case 1:
                        var intentAddDocket = new Android.Content.Intent(this, typeof(Docket_AddTruckDocketActivity));
                        StartActivity(intentAddDocket);
                        break;
                    case 2:
                        var intentAddRowDocket = new Android.Content.Intent(this, typeof(Docket_AddRowDocketActivity));
                        StartActivity(intentAddRowDocket);
                        break;
                    case 3:
                        var intentEditDocket = new Android.Content.Intent(this, typeof(Docket_EditTruckDocketActivity));
                        StartActivity(intentEditDocket);
                        break;
                    case 4:
                        var intentDocketRegrade = new Android.Content.Intent(this, typeof(Docket_DocketRegradeActivity));
                        StartActivity(intentDocketRegrade);
                        break;
                    case 5:
                        var intentDispatchDocket = new Android.Content.Intent(this, typeof(Docket_QRAddTruckDocketActivity));
                        StartActivity(intentDispatchDocket);
                        break;
                }
            }
            else
            {
                // Positions follow the shorter list: 0 photos, 1 add truck, 2 edit barcode, 3
                // regrade, and 4 the QR entry when it was appended.
                switch (e.Position)
                {
                    case 0:
                        var intentDocket = new Android.Content.Intent(this, typeof(Docket_DocketPhotolistActivity));
                        StartActivity(intentDocket);
                        break;
                    case 1:
                        // When both the truck-in and truck-out flags are set, a dialog asks which
                        // kind of docket to add. The positive button opens the in-depot screen and
                        // the negative button opens the out-of-depot screen.
                        if (MainActivity.CurrentUser.OnlyTruckInDocket && MainActivity.CurrentUser.OnlyTruckOutDocket)
                        {
                            var alert = new Android.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                            alert.SetTitle(GetString(Resource.String.select_truck_docket_type));
                            alert.SetCancelable(true);
                            alert.SetPositiveButton(GetString(Resource.String.log_into_depot), delegate (object senderAlert, Android.Content.DialogClickEventArgs args)
                            {
                                var intentAddDocket = new Android.Content.Intent(this, typeof(Docket_AddTruckDocketActivity));
                                StartActivity(intentAddDocket);
                            });
                            alert.SetNegativeButton(GetString(Resource.String.dispatch_to_not_depot), delegate (object senderAlert, Android.Content.DialogClickEventArgs args)
                            {
                                var intentAddDocket = new Android.Content.Intent(this, typeof(Docket_AddTruckOutDepotDocketActivity));
                                intentAddDocket.PutExtra("adddocket", true);
                                StartActivity(intentAddDocket);
                            });
                            Dialog dialog = alert.Create();
                            dialog.Show();
                        }
                        else if (MainActivity.CurrentUser.OnlyTruckOutDocket)
                        {
                            // Reached only when the two flags are not both set. Truck-out alone
                            // goes straight to the out-of-depot screen, with the adddocket extra
                            // set to true.
                            var intentAddDocket = new Android.Content.Intent(this, typeof(Docket_AddTruckOutDepotDocketActivity));
                            intentAddDocket.PutExtra("adddocket", true);
                            StartActivity(intentAddDocket);
                        }
                        else
                        {
                            // Covers truck-in alone and the case where neither flag is set: the
                            // in-depot add screen opens with adddocket set to true.
                            var intentAddDocket = new Android.Content.Intent(this, typeof(Docket_AddTruckDocketActivity));
                            intentAddDocket.PutExtra("adddocket", true);
                            StartActivity(intentAddDocket);
                        }
                        break;
                    case 2:

                        // Same choice as position 1, but for editing. No branch here sets the
                        // adddocket extra, which is what separates these starts of the
                        // out-of-depot screen from the add path.
                        if (MainActivity.CurrentUser.OnlyTruckInDocket && MainActivity.CurrentUser.OnlyTruckOutDocket)
                        {
                            var alert = new Android.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
                            alert.SetTitle(GetString(Resource.String.select_truck_docket_type));
                            alert.SetCancelable(true);
                            alert.SetPositiveButton(GetString(Resource.String.log_into_depot), delegate (object senderAlert, Android.Content.DialogClickEventArgs args)
                            {
                                var intentEditDocket = new Android.Content.Intent(this, typeof(Docket_EditTruckDocketActivity));
                                StartActivity(intentEditDocket);
                            });
                            alert.SetNegativeButton(GetString(Resource.String.dispatch_to_not_depot), delegate (object senderAlert, Android.Content.DialogClickEventArgs args)
                            {
                                var intentEditDocket = new Android.Content.Intent(this, typeof(Docket_AddTruckOutDepotDocketActivity));
                                StartActivity(intentEditDocket);
                            });
                            Dialog dialog = alert.Create();
                            dialog.Show();
                        }
                        else if (MainActivity.CurrentUser.OnlyTruckOutDocket)
                        {
                            var intentEditDocket = new Android.Content.Intent(this, typeof(Docket_AddTruckOutDepotDocketActivity));
                            StartActivity(intentEditDocket);
                        }
                        else
                        {
                            var intentEditDocket = new Android.Content.Intent(this, typeof(Docket_EditTruckDocketActivity));
                            StartActivity(intentEditDocket);
                        }
                        break;
                    case 3:
                        var intentDocketRegrade = new Android.Content.Intent(this, typeof(Docket_DocketRegradeActivity));
                        StartActivity(intentDocketRegrade);
                        break;
                    case 4:
                        var intentDispatchDocket = new Android.Content.Intent(this, typeof(Docket_QRAddTruckDocketActivity));
                        StartActivity(intentDispatchDocket);
                        break;
                    case 5:
                        var contestDock = new Android.Content.Intent(this, typeof(Docket_DispatchedDocketListActivity));
                        StartActivity(contestDock);
                        break;
                }
            }

            // Applies the slide animation after every click, including when only a dialog was
            // shown or no case matched.
            OverridePendingTransition(Resource.Animation.slidein, Resource.Animation.slideout);
        }

        /// <summary>
        /// Back first closes an open start-side drawer. Only when the drawer is closed does it fall
        /// through to the default back handling.
        /// </summary>
        public override void OnBackPressed()
        {
            if (this.drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                this.drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
