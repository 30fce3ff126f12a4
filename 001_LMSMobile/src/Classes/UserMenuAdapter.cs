/*
 * Fills the drawer's user menu list and acts on taps in it. buildMenu builds the entries for the
 * current user, binds them through LstAdapter and subscribes Listview_ItemClick. The click handler
 * opens the change-location, change-password or settings screen, or asks for confirmation before
 * logging out and returning to MainActivity. After any tap it applies a slide animation and closes
 * the drawer if one was given. The logout flag is true by default and decides whether confirming
 * also calls WebService.Logout and clears MainActivity.CurrentUser.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;

namespace LMSMobile.Classes
{
    public class UserMenuAdapter
    {
        Activity context;
        DrawerLayout drawer;

        public bool logout { get; set; }

        /// <summary>
        /// The drawer may be null, and the click handler then skips closing it.
        /// </summary>
        public UserMenuAdapter(Activity _context, DrawerLayout _drawer)
        {
            context = _context;
            drawer = _drawer;
            logout = true;
        }

        public void buildMenu(ListView listview)
        {
            List<CustomList> otems = new List<CustomList>();

            // Users whose UserEmployerTypeID is 3 get the same list without the Change Location
            // entry (ID 1), and all other users get four entries.
            if (MainActivity.CurrentUser.UserEmployerTypeID != 3)
            {
                otems = new List<CustomList>()
                {
                 new CustomList()
                  {
                      ID = 1,
                      Displaydata = new string[] { context.GetString(Resource.String.ChangeLocation)},
                      ItemType = CustomList.ListType.UserMenu
                  },

                 new CustomList()
                  {
                      ID = 2,
                      Displaydata = new string[] {context.GetString(Resource.String.ChangePassword)},
                      ItemType = CustomList.ListType.UserMenu
                  },

                   new CustomList()
                  {
                      ID = 3,
                      Displaydata = new string[] {context.GetString(Resource.String.Settings)},
                      ItemType = CustomList.ListType.UserMenu
                  },
                   new CustomList()
                  {
                      ID = 4,
                      Displaydata = new string[] {context.GetString(Resource.String.Logout)},
                      ItemType = CustomList.ListType.UserMenu
                  },
                };
            }
            else
            {
                otems = new List<CustomList>()
                {

                 new CustomList()
                  {
                      ID = 2,
                      Displaydata = new string[] {context.GetString(Resource.String.ChangePassword)},
                      ItemType = CustomList.ListType.UserMenu
                  },

                   new CustomList()
                  {
                      ID = 3,
                      Displaydata = new string[] {context.GetString(Resource.String.Settings)},
                      ItemType = CustomList.ListType.UserMenu
                  },
                   new CustomList()
                  {
                      ID = 4,
                      Displaydata = new string[] {context.GetString(Resource.String.Logout)},
                      ItemType = CustomList.ListType.UserMenu
                  },
                };
            }


            LstAdapter adapter = new LstAdapter(context, otems);

            listview.Adapter = adapter;
            // Each call adds one more subscription to ItemClick, so the handler runs once for
            // every buildMenu call made on this list view.
            listview.ItemClick += Listview_ItemClick;
            
        }

        private void Listview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
          {
            var index = e.Id;

            // The cases use the same numbers as the ID values set in buildMenu; any other id opens
            // nothing but still runs the animation and drawer steps below.
            switch (index)
            {
                case 1:
                    var i = new Intent(context, typeof(ChangeLocationActivity));
                    context.StartActivity(i);
                    break;
                case 2:
                    var changePassword = new Intent(context, typeof(ChangePasswordActivity));
                    changePassword.PutExtra("data", MainActivity.CurrentUser.Password);
                    context.StartActivity(changePassword);
                    break;

                case 3:
                    var i3 = new Intent(context, typeof(SettingsActivity));
                    context.StartActivity(i3);
                    break;

                case 4:


                    var process = new AlertDialog.Builder(context);
                    process.SetMessage(context.GetString(Resource.String.areYouSureLogOut));
                    process.SetTitle(context.GetString(Resource.String.Logout) + "?");
                    process.SetCancelable(true);
                    // The sign-out work runs only when the user confirms; Cancel, or dismissing
                    // the dialog as SetCancelable allows, leaves everything unchanged.
                    process.SetPositiveButton(context.GetString(Resource.String.Logout), (senderAlert, args) =>
                    {
                        if(logout)
                        {
                            WebService.Logout();
                            MainActivity.CurrentUser = null;
                        }
                        var intent = new Intent(context, typeof(MainActivity));
                        // ClearTop with NewTask brings MainActivity forward with the activities
                        // above it removed, and Finish then closes the current activity as well.
                        intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                        context.StartActivity(intent);
                          context.Finish();
                      });
                    process.SetNegativeButton(context.GetString(Resource.String.Cancel), (senderAlert, args) => { });
                    Dialog d = process.Create();
                    d.Show();

                  break;
            }
            // This runs right after StartActivity, so the animation applies to the screen that was
            // just started; for case 4 it runs when the dialog is shown, not when Logout is
            // confirmed.
            context.OverridePendingTransition(Resource.Animation.anim_side_in_left,
                   Resource.Animation.anim_side_out_right);

            if (drawer != null) drawer.CloseDrawer(GravityCompat.Start);
        }
    }
}
