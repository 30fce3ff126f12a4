/*
 * Provides shared screen plumbing for the app's activities: a header that labels the screen and
 * wires its back and drawer buttons, a loader that turns web service results into spinner rows for
 * container screens, the CustomList row type, and coloured toast and inline message helpers.
 * CommonHeader looks views up by ID as it is constructed, so the activity's layout must already be
 * set. ContainerInfo checks the network before each lookup and reports an offline state through
 * Sound and CustomToast. The CustomList rows it returns carry an ID plus a Displaydata array that
 * callers read by position.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;
using LMSMobile.Classes;
using LMSShared.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile.Classes
{
    public class CommonHeader
    {
        /// <summary>
        /// Activity whose views the header looks up and which the back actions finish.
        /// </summary>
        Activity activity;
        /// <summary>
        /// Null when the screen has no drawer; the nav button is then hidden and Navbutton_Click
        /// does nothing.
        /// </summary>
        private DrawerLayout drawerLayout;
        /// <summary>
        /// When true, back offers to log out instead of leaving. Only the five-argument constructor
        /// sets it; otherwise it stays false.
        /// </summary>
        bool IsMainMenu;
        /// <summary>
        /// Checked only when IsMainMenu is false: when true, back asks for confirmation before
        /// finishing the activity.
        /// </summary>
        public bool IsBackCheckNeeded;
        /// <summary>
        /// Adapter for the drawer menu list. It stays null unless a drawer was supplied and the nav
        /// button and header view were found.
        /// </summary>
        public UserMenuAdapter usermenuadapter;

        /// <summary>
        /// Builds a header with nothing wired; no views are touched.
        /// </summary>
        public CommonHeader()
        {
        }

        /// <summary>
        /// Header without a drawer. The nav button is hidden, and back simply finishes the activity
        /// because both flags keep their default of false.
        /// </summary>
        public CommonHeader(Activity _activity, string _screenName)
        {
            Initialize(_activity, _screenName, null);
        }

        /// <summary>
        /// The flags are stored before Initialize wires the buttons whose click handlers read them.
        /// </summary>
        public CommonHeader(Activity _activity, string _screenName, DrawerLayout _drawerLayout, bool _IsMainMenu = false, bool _IsBackCheckNeeded = false)
        {
            IsMainMenu = _IsMainMenu;
            IsBackCheckNeeded = _IsBackCheckNeeded;
            Initialize(_activity, _screenName, _drawerLayout);
        }

        /// <summary>
        /// Sets the title and hooks the back and nav buttons. An exception, such as a missing
        /// lblscreenname or btnback view, jumps to the catch and skips every later step. So a
        /// layout without a back button also gets no drawer wiring.
        /// </summary>
        void Initialize(Activity _activity, string _screenName, DrawerLayout _drawerLayout)
        {
            try
            {
                activity = _activity;
                drawerLayout = _drawerLayout;

                var Lblscreenname = activity.FindViewById<TextView>(Resource.Id.lblscreenname);
                Lblscreenname.Text = _screenName;

                var Btnback = (ImageButton)activity.FindViewById<ImageButton>(Resource.Id.btnback);
                Btnback.Click += Btnback_Click;

                var Btnnav = (ImageButton)activity.FindViewById<ImageButton>(Resource.Id.btnnav);

                // The nav button is optional in the layout. When present, it either toggles the
                // drawer or is hidden if no drawer was given.
                if (Btnnav != null)
                {
                    if (_drawerLayout != null)
                    {
                        Btnnav.Click += Navbutton_Click;

                        // A supplied drawer requires a nav_view in the layout, because the header
                        // view is added to it below.
                        var NavigationView = (NavigationView)activity.FindViewById(Resource.Id.nav_view);

                        // add user name on header view
                        View Headerview = (View)_activity.LayoutInflater.Inflate(Resource.Layout.nav_header, null);

                        // The header is inflated with no parent so that AddHeaderView can attach
                        // it to the navigation view.
                        if (Headerview != null)
                        {
                            var username = Headerview.FindViewById<TextView>(Resource.Id.txtusername);
                            if (username != null)
                            {
                                // Shows the first and last name when a first name exists, e.g.
                                // FirstName "A" and LastName "B" give "A B"; otherwise it falls
                                // back to UserName. MainActivity.CurrentUser must be set before a
                                // drawer header is built.
                                if (!string.IsNullOrWhiteSpace(MainActivity.CurrentUser.FirstName))
                                    username.Text = MainActivity.CurrentUser.FirstName + " " + MainActivity.CurrentUser.LastName;
                                else
                                    username.Text = MainActivity.CurrentUser.UserName;
                            }

                            NavigationView.AddHeaderView(Headerview);

                            // The menu is built into the lstmenu list. The drawer is passed along
                            // with it so the menu adapter has access to it.
                            ListView listView = (ListView)_activity.FindViewById(Resource.Id.lstmenu);
                            usermenuadapter = new UserMenuAdapter(_activity, drawerLayout);
                            usermenuadapter.buildMenu(listView);
                        }
                    }
                    else
                    {
                        Btnnav.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception ex)
            {
                var x = ex.Message;
            }
        }

        /// <summary>
        /// Toggles the start-edge drawer: it closes the drawer when open and opens it otherwise.
        /// </summary>
        private void Navbutton_Click(object sender, EventArgs e)
        {
            if (drawerLayout != null)
            {
                if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
                {
                    drawerLayout.CloseDrawer(GravityCompat.Start);
                }
                else if (!drawerLayout.IsDrawerOpen(GravityCompat.Start))
                {
                    drawerLayout.OpenDrawer(GravityCompat.Start);
                }
            }
        }

        /// <summary>
        /// Back has three modes: the main menu asks to log out, IsBackCheckNeeded asks to confirm
        /// leaving, and otherwise the activity finishes at once. Both dialogs are cancelable, so
        /// tapping outside them leaves the user on the screen, just like No.
        /// </summary>
        private void Btnback_Click(object sender, EventArgs e)
        {
            if (IsMainMenu == true)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(activity);
                builder.SetMessage(activity.GetString(Resource.String.confirm_logout));
                builder.SetTitle(activity.GetString(Resource.String.logout) + "?");
                builder.SetCancelable(true);
                // Only this button logs out through WebService and closes the activity.
                builder.SetPositiveButton(activity.GetString(Resource.String.logout), delegate
                {
                    WebService.Logout();
                    activity.Finish();
                });
                builder.SetNegativeButton(activity.GetString(Resource.String.no), delegate
                {
                });

                Dialog dialog = builder.Create();
                dialog.Show();
            }
            else
            {
                if (IsBackCheckNeeded == true)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(activity);
                    builder.SetMessage(activity.GetString(Resource.String.confirm_back));
                    // An empty title leaves only the confirmation message in the dialog.
                    builder.SetTitle("");
                    builder.SetCancelable(true);
                    builder.SetPositiveButton(activity.GetString(Resource.String.ok), delegate
                    {
                        activity.Finish();
                    });
                    builder.SetNegativeButton(activity.GetString(Resource.String.no), delegate
                    {
                    });

                    Dialog dialog = builder.Create();
                    dialog.Show();
                }
                else
                {
                    activity.Finish();
                }
            }
        }
    }

    /// <summary>
    /// Reshapes container lookups and details from WebService into CustomList rows. Each fetch
    /// checks the network first. When offline, it plays the error sound, shows a red toast and
    /// returns the list built so far, which is empty except for any placeholder.
    /// </summary>
    public class ContainerInfo
    {
        Activity activity;
        /// <summary>
        /// Yard choices, filled as a side effect of getcontainertypes. The list starts empty and is
        /// replaced only on an online call.
        /// </summary>
        public List<CustomList> yards = new List<CustomList>();
        Sound sound = new Sound();
        CustomToast customToast = new CustomToast();
        public ContainerInfo(Activity _activity)
        {
            activity = _activity;
        }
        /// <summary>
        /// Returns container size types and, on the same call, rebuilds yards. Reply keys are
        /// matched case-insensitively. "yards" and "type" values are JSON text deserialised into
        /// model lists, other keys are ignored, and a null value leaves that list empty. When
        /// offline, the result is empty and yards keeps its earlier content.
        /// </summary>
        public async System.Threading.Tasks.Task<List<CustomList>> getcontainertypes()
        {
            List<CustomList> customcontainersize = new List<CustomList>();

            if (MainActivity.NetworkAvailable(activity))
            {
                List<ContainerSizeCode> containersizecodes = new List<ContainerSizeCode>();
                List<LMSShared.Model.Yard> yarddata = new List<LMSShared.Model.Yard>();

                var RecievedYardSizeData = await WebService.GetContainersYardTypeRelease();
                foreach (var re in RecievedYardSizeData)
                {
                    switch (re.Key.ToLower())
                    {
                        case "yards":
                            if (re.Value == null)
                                break;

                            yarddata = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LMSShared.Model.Yard>>(re.Value.ToString());
                            break;
                        case "type":
                            if (re.Value != null)
                            {
                                containersizecodes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ContainerSizeCode>>(re.Value.ToString());
                            }
                            break;
                    }
                }

                foreach (var c in containersizecodes)
                {
                    // The service's own "-Select-" row is relabelled with the localised select
                    // string in upper case between dashes; its ID is kept.
                    if (c.FullName == "-Select-")
                        c.FullName = "-" + activity.GetString(Resource.String.select).ToUpper() + "-";

                    customcontainersize.Add(new CustomList()
                    {
                        ID = c.ID.Value,
                        Displaydata = new string[] { c.FullName },
                        ItemType = CustomList.ListType.ScanMode,
                    });
                }

                // Yards always begin with a placeholder whose ID is -1, followed by every yard
                // sorted by YardName.
                yards = new List<CustomList>()
                {
                    new CustomList()
                    {
                        ID = -1,
                        Displaydata = new string[] { "-" + activity.GetString(Resource.String.select).ToUpper() + "-" },
                        ItemType = CustomList.ListType.ScanMode,
                    }
                };

                foreach (var re in yarddata.OrderBy(s => s.YardName))
                {
                    yards.Add(new CustomList()
                    {
                        ID = re.ID.Value,
                        Displaydata = new string[] { re.YardName },
                        ItemType = CustomList.ListType.ScanMode,
                    });
                }
            }
            else
            {
                sound.PlayCustomSound(Classes.Sound.Type.Error);
                customToast.DispatchNotification(activity, activity.GetString(Resource.String.no_internet_nperfom_operation), Sound.Type.Error);
            }

            return customcontainersize;
        }

        /// <summary>
        /// Returns the release choices for a container: an ID -1 placeholder, then releases sorted
        /// by ReleaseNumber. When offline, only the placeholder is returned.
        /// </summary>
        public async System.Threading.Tasks.Task<List<CustomList>> getcontainerrelease(int? ContainerID)
        {
            List<CustomList> customreleases = new List<CustomList>()
            {
                new CustomList()
                {
                    ID = -1,
                    Displaydata = new string[] { "-" + activity.GetString(Resource.String.select).ToUpper() + "-" },
                    ItemType = CustomList.ListType.ScanMode
                }
            };

            if (MainActivity.NetworkAvailable(activity))
            {
                foreach (var re in (await WebService.GetContainerReleases(ContainerID)).OrderBy(s => s.ReleaseNumber))
                {
                    customreleases.Add(new CustomList()
                    {
                        ID = re.ID.Value,
                        Displaydata = new string[] { re.ReleaseNumber },
                        ItemType = CustomList.ListType.ScanMode
                    });
                }
            }
            else
            {
                sound.PlayCustomSound(Classes.Sound.Type.Error);
                customToast.DispatchNotification(activity, activity.GetString(Resource.String.no_internet_nperfom_operation), Sound.Type.Error);
            }

            return customreleases;
        }

        /// <summary>
        /// Fetches container detail rows filtered by toinspect and seal. Callers read Displaydata
        /// by position, so its fourteen entries must keep this order: number, inspection result,
        /// reject reason, seal, max gross, tare, net, log volume, size code, yard, release ID,
        /// mixed loads, status, release number.
        /// </summary>
        public async System.Threading.Tasks.Task<List<CustomList>> getcontainerdetails(bool toinspect, bool seal)
        {
            List<CustomList> customcontainers = new List<CustomList>();

            if (MainActivity.NetworkAvailable(activity))
            {
                foreach (var re in await WebService.GetContainersDetailMobile(toinspect, seal))
                {
                    if (re.ContainerNumber == "-Select-")
                        re.ContainerNumber = "-" + activity.GetString(Resource.String.select).ToUpper() + "-";

                    // A missing ID or weight becomes 0. Weights and volume are rounded to three
                    // places, e.g. 12.34567 gives "12.346", but net weight is rounded to a whole
                    // number, e.g. 8.6 gives "9". Math.Round rounds halves to even, so 8.5 gives
                    // "8".
                    customcontainers.Add(new CustomList()
                    {
                        ID = re.ID.GetValueOrDefault(),
                        Displaydata = new string[] {
                                                        re.ContainerNumber,
                                                        re.PassedInspection.ToString(),
                                                        re.RejectReason,
                                                        re.SealNumber,
                                                        Math.Round(re.MaxGrossWeight.GetValueOrDefault(), 3).ToString(),
                                                        Math.Round(re.TareWeight.GetValueOrDefault(), 3).ToString(),
                                                        Math.Round(re.NetWeight.GetValueOrDefault()).ToString(),
                                                        Math.Round(re.LogVolume.GetValueOrDefault(),3).ToString(),
                                                        re.SizeCodeID.ToString(),
                                                        re.YardID.ToString(),
                                                        re.ContainerReleaseID.ToString(),
                                                        re.MixedLoads.ToString(),
                                                        re.StatusID.ToString(),
                                                        re.ReleaseNumber
                                                    },
                        ItemType = CustomList.ListType.ScanMode
                    });
                }
            }
            else
            {
                sound.PlayCustomSound(Classes.Sound.Type.Error);
                var Errormessage = activity.GetString(Resource.String.no_internet_nperfom_operation) ?? "";
                customToast.DispatchNotification(activity, Errormessage, Sound.Type.Error);
            }

            return customcontainers;
        }

        /// <summary>
        /// Seal-only update: it also sends passedinspection as true, and every other field as null.
        /// </summary>
        public async System.Threading.Tasks.Task<int> UpdateContainer(int Id, string sealnumber)
        {
            return await UpdateContainer(Id, YardID: null, sizecodeid: null, containerreleaseid: null, passedinspection: true, tareWeight: null, maxGrossWeight: null, targetWeight: null, mixedloads: null, rejectReason: null, sealnumber: sealnumber);
        }

        /// <summary>
        /// Inspection-only update: it sends the pass flag and the reject reason, with all other
        /// fields null.
        /// </summary>
        public async System.Threading.Tasks.Task<int> UpdateContainer(int Id, bool passedinspection, string rejectReason)
        {
            return await UpdateContainer(Id, YardID: null, sizecodeid: null, containerreleaseid: null, passedinspection: passedinspection, tareWeight: null, maxGrossWeight: null, targetWeight: null, mixedloads: null, rejectReason: rejectReason, sealnumber: null);
        }

        /// <summary>
        /// Sends the update with a null container number and returns the service's return code. The
        /// result is -1 when the reply is null, has no "returncode" key (matched
        /// case-insensitively, so "ReturnCode" also counts), or holds a null value for it.
        /// </summary>
        public async System.Threading.Tasks.Task<int> UpdateContainer(int Id, int? YardID,
                                                    int? sizecodeid, int? containerreleaseid,
                                                    bool? passedinspection, float? tareWeight, float? maxGrossWeight, float? targetWeight, bool? mixedloads, string rejectReason, string sealnumber = null)
        {

            int returncode = -1;

            var msg = await WebService.AddUpdateContainer(Id, YardID,
                                                    containerNumber: null, sizecodeid: sizecodeid, containerreleaseid: containerreleaseid,
                                                    passedinspection: passedinspection,
                                                    tareWeight: tareWeight, maxGrossWeight: maxGrossWeight,
                                                    targetWeight: targetWeight, mixedloads: mixedloads, rejectReason: rejectReason, sealnumber: sealnumber);
            if (msg != null)
            {
                foreach (var m in msg)
                {
                    switch (m.Key.ToLower())
                    {
                        case "returncode":
                            if (m.Value != null)
                            {
                                // The value is unboxed straight to int, so the reply must carry it
                                // as a boxed int.
                                returncode = (int)m.Value;
                            }
                            break;
                    }
                }
            }

            return returncode;
        }
    }

    /// <summary>
    /// Generic row for spinners and lists. It derives from Java.Lang.Object so rows can be passed
    /// to Android APIs that take Java objects. What Displaydata holds depends on who builds the
    /// row, e.g. getcontainerdetails packs fourteen fields and DynamicListAdapter three.
    /// </summary>
    public class CustomList : Java.Lang.Object
    {
        public enum ListType { MenuItem, LocationItem, SettingsItem, CountryItem, ScanMode, Info, UserMenu, LogLookup, Row, ProgressiveDCRow, Docketphotolist, LiftItem, LoadedLogList, RakeItem, WagonItem, Order, InspectionRows, Filter, FilterSelection, Inspectionphotolist, Rows }
        public int ID { get; set; }
        public int Success { get; set; }
        public DateTime ScanDate { get; set; }
        public ListType ItemType { get; set; }
        public string[] Displaydata { get; set; }
        public bool Selected { get; set; }
    }

    public class CustomToast
    {
        /// <summary>
        /// Inflates custom_toast and colours llType green for Success, mustard for Warning, Mark
        /// and Flag, and red for Error; ScanSuccuess leaves it unchanged. The toast then shows
        /// briefly at the bottom of the screen. Any failure is sent to WebService.SendErrorEmail
        /// along with the message text instead of being thrown.
        /// </summary>
        public void DispatchNotification(Context context, string msg, Sound.Type type)
        {
            try
            {
                var layout = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>().Inflate(Resource.Layout.custom_toast, null, true);

                var llType = (LinearLayout)layout.FindViewById(Resource.Id.llType);
                switch (type)
                {
                    case Sound.Type.Success:
                        llType.Background = context.GetDrawable(Resource.Color.green); break;
                    case Sound.Type.Warning:
                        llType.Background = context.GetDrawable(Resource.Color.mustard); break;
                    case Sound.Type.Mark:
                        llType.Background = context.GetDrawable(Resource.Color.mustard); break;
                    case Sound.Type.Flag:
                        llType.Background = context.GetDrawable(Resource.Color.mustard); break;
                    case Sound.Type.Error:
                        llType.Background = context.GetDrawable(Resource.Color.red); break;
                    case Sound.Type.ScanSuccuess:
                        break;
                }
                var _Text = (TextView)layout.FindViewById(Resource.Id.txtText);
                _Text.Text = msg;

                using (Toast toast = new Toast(context))
                {
                    toast.SetGravity(GravityFlags.Bottom, 0, 0);
                    toast.Duration = ToastLength.Short;
                    toast.View = layout;
                    toast.Show();
                }
            }
            catch (Exception ex)
            {
                WebService.SendErrorEmail("DispatchNotification " + msg, ex.Message);
            }
        }
        /// <summary>
        /// When Show is false, this hides lblMsg and ignores msg and type. Otherwise it shows msg
        /// with the same colour mapping as the toast. ScanSuccuess has no case here, so the label
        /// keeps its previous background.
        /// </summary>
        public static void ShowHideMsg(Context context, TextView lblMsg, string msg, Sound.Type type, bool Show = true)
        {
            if (!Show)
                lblMsg.Visibility = ViewStates.Gone;
            else
            {
                lblMsg.Visibility = ViewStates.Visible;
                lblMsg.Text = msg;
                switch (type)
                {
                    case Sound.Type.Success:
                        lblMsg.Background = context.GetDrawable(Resource.Color.green); break;
                    case Sound.Type.Warning:
                        lblMsg.Background = context.GetDrawable(Resource.Color.mustard); break;
                    case Sound.Type.Mark:
                        lblMsg.Background = context.GetDrawable(Resource.Color.mustard); break;
                    case Sound.Type.Flag:
                        lblMsg.Background = context.GetDrawable(Resource.Color.mustard); break;
                    case Sound.Type.Error:
                        lblMsg.Background = context.GetDrawable(Resource.Color.red); break;
                }
            }
        }
    }
}
