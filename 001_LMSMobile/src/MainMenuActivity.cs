/*
 * Builds a main menu whose entries depend on the signed-in user's employer type, and opens the
 * matching screen when an entry is tapped. OnCreate sets up the shared header, the drawer and the
 * list's click handler. Each OnResume refreshes the header text and rebuilds the whole menu; for
 * type 5 it first fetches dispatch and source locations, which decide whether the rail entry
 * appears and are later handed to the rail screen. Back navigation closes an open drawer first and
 * otherwise asks for confirmation before logging out through WebService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSMobile.Scan_to_shipManagement;
using LMSShared;
using LMSShared.Model;
using Newtonsoft.Json;

namespace LMSMobile
{
    /// <summary>
    /// Locked to portrait. The AppCompat base provides the DrawerLayout-based header set up in
    /// OnCreate.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainMenuActivity : AppCompatActivity
    {
        /// <summary>
        /// Filled only for employer type 5 in bindMenuItems and replaced by a fresh fetch on every
        /// resume. For other types it stays null and is serialized as it is if the rail entry is
        /// ever tapped.
        /// </summary>
        private List<SoureAndDestination> SoureAndDestinationList { get; set; }
        ListView lstmenuitem;
        /// <summary>
        /// Kept as a field so OnBackPressed can close the drawer. It stays null when no user was
        /// signed in at creation, and then back goes straight to the logout prompt.
        /// </summary>
        DrawerLayout drawerLayout = null;

        /// <summary>
        /// The layout is always set, but the header, drawer and list wiring happen only for a
        /// signed-in user. Any exception during that setup is swallowed silently, leaving whatever
        /// had been set up before the failure.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MainmenuLayout);
            try
            {
                if (MainActivity.CurrentUser != null)
                {
                    //running on new Header
                    drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
                    CommonHeader header = new CommonHeader(this, "", drawerLayout, true);

                    lstmenuitem = (ListView)FindViewById(Resource.Id.lstmainitem);
                    // The handler is attached once here, while the items behind it are replaced on
                    // every resume.
                    lstmenuitem.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(Lstmenuitem_ItemClick);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Runs on every return to this screen, so a changed location or role shows up without
        /// recreating the activity.
        /// </summary>
        protected override void OnResume()
        {
            if (MainActivity.CurrentUser != null)
            {
                TextView txtheaderRightMessage = (TextView)FindViewById(Resource.Id.headerRightWelcomeMessage);

                // When no location name is set, the header shows the user's initials instead.
                if (!string.IsNullOrWhiteSpace(MainActivity.CurrentUser.LocationFullName))
                {
                    if (txtheaderRightMessage.Text != MainActivity.CurrentUser.LocationFullName)
                    {
                        txtheaderRightMessage.Text = MainActivity.CurrentUser.LocationFullName;
                    }
                }
                else
                {
                    txtheaderRightMessage.Text = MainActivity.CurrentUser.Initials;
                }

                // Not awaited, because bindMenuItems is async void. base.OnResume runs and the
                // screen appears before the sales-rep location fetch finishes and the adapter is
                // set.
                bindMenuItems();
            }

            base.OnResume();
        }

        /// <summary>
        /// Employer types 5, 12 and 3 each add their own entries, and a user has a single type, so
        /// the menus never mix. Any other type gets an empty list. Example: a type 5 user whose
        /// last location matches a source location gets IDs 1 to 7; without a match the user gets
        /// 1, 2, 3, 4, 6 and 7.
        /// </summary>
        private async void bindMenuItems()
        {
            // Menu1 = ScaleMenu
            // Menu2 = DocketMenu (Label Page)
            // Menu3 = YardMenu
            // Menu4 = Containermenu
            // Menu5 = Rail loader (Sales rep)
            // Menu6 = Log lookup (Sales rep)
            // Menu7 = ManifestMenu
            // Menu8 = InspectionMenu (Inspector)
            // Menu9 = Stos (glulam)

            List<CustomList> Lst = new List<CustomList>();

            // A missing employer type counts as 0 through GetValueOrDefault, which matches no
            // branch and so gives an empty menu.
            if (MainActivity.CurrentUser.UserEmployerTypeID.GetValueOrDefault() == 5)// Sales rep
            {
                // Fetched on every call. A null result only hides the rail entry, and the other
                // sales-rep entries are still built.
                SoureAndDestinationList = await WebService.GetDispatchAndSourceLocations();

                // Replaces the empty list so that the fixed sales-rep entries take IDs 1 to 4 and
                // come first.
                Lst = new List<CustomList>
                {
                    new CustomList
                    {
                        ID = 1,
                        Displaydata = new string[] { GetString(Resource.String.scale) },
                        ItemType = CustomList.ListType.MenuItem
                    },
                    new CustomList
                    {
                        ID = 2,
                        Displaydata = new string[] { GetString(Resource.String.docket) },
                        ItemType = CustomList.ListType.MenuItem
                    },
                    new CustomList
                    {
                        ID = 3,
                        Displaydata = new string[] { GetString(Resource.String.package) },
                        ItemType = CustomList.ListType.MenuItem
                    },
                    new CustomList
                    {
                        ID = 4,
                        Displaydata = new string[] { GetString(Resource.String.container) },
                        ItemType = CustomList.ListType.MenuItem
                    }
                };

                if (SoureAndDestinationList != null && MainActivity.CurrentUser.LastLocationId.HasValue)
                {
                    // Rail is offered only when the user's last location is either a dispatch
                    // location or a source location in the list; without a last location it is not
                    // offered.
                    if (SoureAndDestinationList.Any(s => s.DispatchLocationID == MainActivity.CurrentUser.LastLocationId.Value || s.LocationID == MainActivity.CurrentUser.LastLocationId.Value))
                    {
                        Lst.Add(new CustomList
                        {
                            ID = 5,
                            Displaydata = new string[] { GetString(Resource.String.rail) },
                            ItemType = CustomList.ListType.MenuItem
                        });
                    }
                }

                // Logs and manifest are appended after the optional rail entry, so rail, when
                // present, sits between container and logs.
                Lst.Add(new CustomList
                {
                    ID = 6,
                    Displaydata = new string[] { GetString(Resource.String.logs) },
                    ItemType = CustomList.ListType.MenuItem
                });
                Lst.Add(new CustomList
                {
                    ID = 7,
                    Displaydata = new string[] { GetString(Resource.String.manifest_title) },
                    ItemType = CustomList.ListType.MenuItem
                });
            }

            // Type 12 users get only the inspection entry.
            if (MainActivity.CurrentUser.UserEmployerTypeID.GetValueOrDefault() == 12)// Sales rep inspector
            {
                Lst.Add(new CustomList
                {
                    ID = 8,
                    Displaydata = new string[] { GetString(Resource.String.inspection) },
                    ItemType = CustomList.ListType.MenuItem
                });
            }

            if (MainActivity.CurrentUser.UserEmployerTypeID.GetValueOrDefault() == 3)//Gluepress
            {
                Lst.Add(new CustomList
                {
                    ID = 9,
                    Displaydata = new string[] { GetString(Resource.String.stos) },
                    ItemType = CustomList.ListType.MenuItem
                });
            }

            // Assigning a new adapter replaces the previous menu completely, so no entries pile up
            // across resumes.
            var adapter = new LstAdapter(this, Lst);
            lstmenuitem.Adapter = adapter;
        }

        /// <summary>
        /// Switches on e.Id using the same numbers that bindMenuItems assigns as ID. An unmatched
        /// id starts nothing but still applies the slide transition.
        /// </summary>
        private void Lstmenuitem_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent intent;
            switch (e.Id)
            {
                case 1: //Scale Menu
                    intent = new Intent(this, typeof(Scale_ScaleMenuActivity));
                    this.StartActivity(intent);
                    break;
                case 2: //Docket Menu
                    intent = new Intent(this, typeof(Docket_DocketMenuActivity));
                    this.StartActivity(intent);
                    break;
                case 3: //yard Menu
                    intent = new Intent(this, typeof(Yard_YardMenuActivity));
                    this.StartActivity(intent);
                    break;
                case 4: //container Menu
                    intent = new Intent(this, typeof(Container_ContainerMenuActivity));
                    this.StartActivity(intent);
                    break;
                case 5: // Rail Menu
                    // The rail screen gets the list fetched when the menu was last built, passed
                    // as a JSON string in the "data" extra rather than fetched again.
                    string Data = JsonConvert.SerializeObject(SoureAndDestinationList);
                    intent = new Intent(this, typeof(Rail_RailMenuActivity));
                    intent.PutExtra("data", Data);
                    this.StartActivity(intent);
                    break;
                case 6: // Log Lookup
                    intent = new Intent(this, typeof(Scale_LoglookupActivity));
                    this.StartActivity(intent);
                    break;
                // The manifest entry opens the same job selection screen as the Stos entry in case
                // 9.
                case 7: // Manifest Menu
                    Stos_SelectJobActivity.Order = null; // make sure this is reset
                    intent = new Intent(this, typeof(Stos_SelectJobActivity));
                    this.StartActivity(intent);
                    break;
                case 8: // Inspection Menu
                    intent = new Intent(this, typeof(InspectionOrdersActivity));
                    this.StartActivity(intent);
                    break;
                case 9: // Stos Menu
                    Stos_SelectJobActivity.Order = null; // make sure this is reset
                    intent = new Intent(this, typeof(Stos_SelectJobActivity));
                    this.StartActivity(intent);
                    break;
            }
            OverridePendingTransition(Resource.Animation.open_left_to_right, Resource.Animation.close_left_to_right);
        }

        /// <summary>
        /// Shows the same logout confirmation as the back button, but after logging out it finishes
        /// this activity directly. The dialog is cancelable, and No leaves everything as it was.
        /// </summary>
        private void BtnBack_Click(object sender, EventArgs e)
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetMessage(GetString(Resource.String.lout_logout_text));
            alert.SetTitle(GetString(Resource.String.Logout) + "?");
            alert.SetCancelable(true);
            alert.SetPositiveButton(GetString(Resource.String.Logout), (senderAlert, args) =>
            {
                WebService.Logout();
                this.Finish();
            });
            alert.SetNegativeButton(GetString(Resource.String.No), (senderAlert, args) =>
            { });
            //run the alert in UI thread to display in the dialog
            Dialog diag = alert.Create();
            diag.Show();
        }

        /// <summary>
        /// Back first closes an open drawer and asks about logging out only when the drawer is
        /// closed. The logout button calls WebService.Logout and then lets the default back
        /// behaviour leave the screen. No, or dismissing the dialog, keeps the user here.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout != null && drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
            }
            else
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage(GetString(Resource.String.lout_logout_text));
                alert.SetTitle(GetString(Resource.String.Logout) + "?");
                alert.SetCancelable(true);
                alert.SetPositiveButton(GetString(Resource.String.Logout), (senderAlert, args) =>
                {
                    WebService.Logout();
                    base.OnBackPressed();
                });
                alert.SetNegativeButton(GetString(Resource.String.No), (senderAlert, args) =>
                { });
                //run the alert in UI thread to display in the dialog
                Dialog diag = alert.Create();
                diag.Show();
            }
        }
    }
}
