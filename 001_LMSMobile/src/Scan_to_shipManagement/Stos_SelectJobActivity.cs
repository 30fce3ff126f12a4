/*
 * Lets the user pick a job through three chained spinners (vessel, then principal, then job
 * number) and then opens a lift screen for it. OnCreate loads the order summaries once into
 * orders, taking the source from the current user's employer type, and fills the vessel spinner
 * with distinct vessels. Each selection rebuilds the next spinner from that same list, filtered by
 * the choices above it, and puts a placeholder entry with ID -1 at the top. Picking a job stores
 * the matching order in the static Order and shows its details. The save button then starts one of
 * two lift activities, again chosen by employer type.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Content.PM;
using Newtonsoft.Json;
using Android.Media;

using LMSMobile.Classes;
using LMSShared;
using LMSShared.Model;
using System.Net.Http;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Core.View;
using Android.Views.InputMethods;

namespace LMSMobile.Scan_to_shipManagement
{
    /// <summary>
    /// Runs with AppTheme and is locked to portrait orientation.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Stos_SelectJobActivity : AppCompatActivity
    {
        /// <summary>
        /// async void lets OnCreate return at the await; the spinner handlers are attached before
        /// loading, and orders starts as an empty list, so a handler that fires early filters
        /// nothing instead of reaching null.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.stos_selectjob);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerlayout);
            CommonHeader header = new CommonHeader(this, GetString(Resource.String.H_Select_Job), drawerLayout);

            cmbVessel = FindViewById<Spinner>(Resource.Id.sp_vessel);
            cmbVessel.ItemSelected += CmbVessel_ItemSelected;

            cmbPrincipal = FindViewById<Spinner>(Resource.Id.sp_principal);
            cmbPrincipal.ItemSelected += CmbPrincipal_ItemSelected;

            cmbOrder = FindViewById<Spinner>(Resource.Id.sp_joborder);
            cmbOrder.ItemSelected += CmbOrder_ItemSelected;

            pgbar = FindViewById<ProgressBar>(Resource.Id.pBar);

            lblstevedore = FindViewById<TextView>(Resource.Id.lblstevedore);
            lblagent = FindViewById<TextView>(Resource.Id.lblagent);
            lbleta = FindViewById<TextView>(Resource.Id.lbleta);
            lbletd = FindViewById<TextView>(Resource.Id.lbletd);

            // The progress bar stays visible while orders load and is hidden only after the vessel
            // spinner is filled.
            pgbar.Visibility = ViewStates.Visible;

            // Employer type 3 gets orders to unload, newest ETD first and then by vessel name;
            // every other type gets summaries with StatusID above 1 and stosEnabled set.
            if (MainActivity.CurrentUser.UserEmployerTypeID != 3)
            {
                orders = (await WebService.GetOrdersSummary())
                .Where(o => o.StatusID > 1
                && o.stosEnabled == true)
                .ToList();
            }
            else
            {
                orders = (await WebService.GetOrdersDetailToUnload())
                    .OrderByDescending(o => o.ETD)
                    .ThenBy(o => o.VesselName)
                    .ToList();
            }


            // Placeholder with ID -1; every handler counts only IDs above 0 as a real choice, so
            // selecting it clears what depends on it.
            List<CustomList> list = new List<CustomList>();

            list.Add(new CustomList
            {
                ID = -1,
                Displaydata = new string[] { "-" + GetString(Resource.String.L_Select).ToUpper() + "-" },
                ItemType = CustomList.ListType.ScanMode
            });

            List<CustomList> dd = list;

            if (orders != null)
            {
                // Orders without a VesselID are skipped, and each vessel is added once, in order
                // of first appearance. Example: vessel IDs 7, 7, 9 give the list placeholder, 7,
                // 9.
                foreach (var item in orders.Where(o => o.VesselID != null))
                {
                    dd.Find(v => v.ID == item.VesselID);
                    if (!dd.Any(v => v.ID == item.VesselID))
                    {
                        dd.Add(new CustomList
                        {
                            ID = (int)item.VesselID,
                            Displaydata = new string[] { item.VesselName },
                            ItemType = CustomList.ListType.ScanMode
                        });
                    }
                }

                // The new adapter starts on the placeholder, and the dependent lists are rebuilt
                // through CmbVessel_ItemSelected.
                LstAdapter adapter = new LstAdapter(this, dd);
                cmbVessel.Adapter = adapter;
            }

            pgbar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// For a real vessel, lists its principals; for the placeholder, resets the principal
        /// spinner and the detail labels.
        /// </summary>
        private void CmbVessel_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            var vessel = cmbVessel.SelectedItem as CustomList;

            if (vessel != null && vessel.ID > 0)
            {
                List<CustomList> list = new List<CustomList>();

                list.Add(new CustomList
                {
                    ID = -1,
                    Displaydata = new string[] { "-" + GetString(Resource.String.L_Select).ToUpper() + "-" },
                    ItemType = CustomList.ListType.ScanMode
                });

                List<CustomList> dd = list;

                // Principals are taken from this vessel's orders, sorted by name, with one entry
                // per PrincipalID. Example: orders for (B,12), (A,5), (A,5) give the list
                // placeholder, A(5), B(12).
                foreach (var item in orders.Where(o => o.VesselID == vessel.ID).OrderBy(p => p.Principal))
                {
                    if (!dd.Any(p => p.ID == item.PrincipalID))
                    {
                        dd.Add(new CustomList
                        {
                            ID = (int)item.PrincipalID,
                            Displaydata = new string[] { item.Principal },
                            ItemType = CustomList.ListType.ScanMode
                        });
                    }
                }

                LstAdapter adapter = new LstAdapter(this, dd);
                cmbPrincipal.Adapter = adapter;
            }
            else
            {
                buildblankdd(cmbPrincipal);
            }
        }

        /// <summary>
        /// Fills the job spinner only when both the vessel and the principal are real choices;
        /// otherwise it resets the job spinner.
        /// </summary>
        private void CmbPrincipal_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            var vessel = cmbVessel.SelectedItem as CustomList;

            if (vessel != null && vessel.ID > 0)
            {
                var ppl = cmbPrincipal.SelectedItem as CustomList;

                if (ppl != null && ppl.ID > 0)
                {

                    List<CustomList> list = new List<CustomList>();

                    list.Add(new CustomList
                    {
                        ID = -1,
                        Displaydata = new string[] { "-" + GetString(Resource.String.L_Select).ToUpper() + "-" },
                        ItemType = CustomList.ListType.ScanMode
                    });

                    List<CustomList> dd = list;

                    // Adds one entry per order ID for the chosen vessel and principal, sorted by
                    // job number and shown by job number.
                    foreach (var item in orders.Where(o => o.VesselID == vessel.ID && o.PrincipalID == ppl.ID).OrderBy(p => p.JobNumber))
                    {
                        if (!dd.Any(p => p.ID == item.ID))
                        {
                            dd.Add(new CustomList
                            {
                                ID = (int)item.ID,
                                Displaydata = new string[] { item.JobNumber },
                                ItemType = CustomList.ListType.ScanMode
                            });
                        }
                    }

                    LstAdapter adapter = new LstAdapter(this, dd);
                    cmbOrder.Adapter = adapter;
                }
                else
                {
                    buildblankdd(cmbOrder);
                }
            }
            else
            {
                buildblankdd(cmbOrder);
            }
        }

        /// <summary>
        /// Shows the chosen job's details, or resets the labels to bare captions when the job
        /// placeholder is selected.
        /// </summary>
        private void CmbOrder_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            var vessel = cmbVessel.SelectedItem as CustomList;

            if (vessel != null && vessel.ID > 0)
            {
                var ppl = cmbPrincipal.SelectedItem as CustomList;

                if (ppl != null && ppl.ID > 0)
                {


                    var job = cmbOrder.SelectedItem as CustomList;

                    if (job != null && job.ID > 0)
                    {
                        // Order is static, so the chosen order stays reachable as
                        // Stos_SelectJobActivity.Order from other classes after this screen
                        // closes.
                        Order = orders.Where(o => o.ID == job.ID).FirstOrDefault();

                        lblstevedore.Text = GetString(Resource.String.L_Shipping_line) + ": " + Order.Stevedore;
                        lblagent.Text = GetString(Resource.String.L_Postion_StevedoreManager) + ": " + Order.Agent;
                        // A missing ETA or ETD leaves its label ending in ": "; otherwise it is
                        // shown as day-month-year with a 24-hour time.
                        var eta = (Order.ETA != null) ? Order.ETA.Value.ToString("dd-MM-yyyy HH:mm") : "";
                        var etd = (Order.ETD != null) ? Order.ETD.Value.ToString("dd-MM-yyyy HH:mm") : "";
                        lbleta.Text = GetString(Resource.String.L_Cont_ETA) + ": " + eta;
                        lbletd.Text = GetString(Resource.String.L_Cont_ETD) + ": " + etd;
                    }
                    else
                    {
                        lblstevedore.Text = GetString(Resource.String.L_Shipping_line) + ":";
                        lblagent.Text = GetString(Resource.String.L_Postion_StevedoreManager) + ":";
                        lbleta.Text = GetString(Resource.String.L_Cont_ETA) + ":";
                        lbletd.Text = GetString(Resource.String.L_Cont_ETD) + ":";
                    }
                   
                }
            }
            // With no vessel or principal chosen, the spinner above has already blanked this list
            // and the labels; rebuilding a list here would fire its selection again, endlessly.
        }

        [Java.Interop.Export("btnSaveClicked")]
        public void btnSaveClicked(View v)
        {
            // Does nothing unless a job is currently chosen in the job spinner.
            var job = cmbOrder.SelectedItem as CustomList;
            // Comparing Order.ID with the displayed job keeps an older static Order, from an
            // earlier pick or screen, from opening the lift screen.
            if (Order != null && job != null && job.ID > 0 && Order.ID == job.ID)
            {
                // Employer type 5 goes to Stos_LiftActivity; every other type goes to the
                // ship-to-land lift activity.
                if (MainActivity.CurrentUser.UserEmployerTypeID == 5)
                {
                    StartActivity(new Intent(this, typeof(Stos_LiftActivity)));
                }
                else
                {
                    StartActivity(new Intent(this, typeof(Ship_to_land.Stol_LiftActivity)));                   
                }

                // Slides the new screen in from the right as this one slides out to the left.
                this.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }
        }

        /// <summary>
        /// Replaces the spinner's list with just the placeholder and clears all four detail labels,
        /// because any change higher up the chain makes the shown job details stale.
        /// </summary>
        private void buildblankdd(Spinner spnr)
        {
            List<CustomList> list = new List<CustomList>();

            list.Add(new CustomList
            {
                ID = -1,
                Displaydata = new string[] { "-" + GetString(Resource.String.L_Select).ToUpper() + "-" },
                ItemType = CustomList.ListType.ScanMode
            });

            List<CustomList> dd = list;

            LstAdapter adapter = new LstAdapter(this, dd);
            spnr.Adapter = adapter;

            lblstevedore.Text = GetString(Resource.String.L_Shipping_line) + ":";
            lblagent.Text = GetString(Resource.String.L_Postion_StevedoreManager) + ":";
            lbleta.Text = GetString(Resource.String.L_Cont_ETA) + ":";
            lbletd.Text = GetString(Resource.String.L_Cont_ETD) + ":";
        }

        /// <summary>
        /// Back closes the open navigation drawer first; only with the drawer closed does it leave
        /// the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                drawerLayout.CloseDrawer(GravityCompat.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        #region Variables
        private DrawerLayout drawerLayout;
        /// <summary>
        /// Holds the orders loaded once in OnCreate; the principal and job lists are filtered from
        /// it without reloading.
        /// </summary>
        private List<OrderSummary> orders = new List<OrderSummary>();
        private LMSMobile.Classes.Sound sound = new LMSMobile.Classes.Sound();
        private LMSMobile.Classes.CustomToast CustomToast = new LMSMobile.Classes.CustomToast();

        private Spinner cmbVessel, cmbPrincipal, cmbOrder;
        private ProgressBar pgbar;
        private TextView lblstevedore, lblagent, lbleta, lbletd;

        /// <summary>
        /// Order is set by CmbOrder_ItemSelected and checked by btnSaveClicked before a lift screen
        /// opens.
        /// </summary>
        public static OrderSummary Order;
        #endregion
    }
}
