/*
 * Drives the wagon list of the add-wagon screen. The adapter draws each wagon in the activity's
 * RakeWagonList as a row and wires three row buttons to move, edit and delete handlers, each
 * button carrying the row's WagonLoadID in its Tag. Each handler finds the wagon again by that ID
 * and calls WebService. It then shows a dialog, or updates the shared list and calls
 * Refreshwagondata on the activity. The move handler sets IsBusy so repeat taps are ignored while
 * its dialogs are open, and ProgressDialogCancel clears the flag when one is cancelled.
 * EditMoveWagon builds the edit dialog's view and fills its rake, destination, marshaller and
 * company spinners.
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
using AndroidX.DrawerLayout.Widget;
using AndroidX.RecyclerView.Widget;
using LMSMobile.Classes;
using LMSShared.Model;

namespace LMSMobile
{
    /// <summary>
    /// The adapter reads the activity's RakeWagonList on every call instead of keeping its own
    /// list, so removals made by the handlers show once the view is refreshed.
    /// </summary>
    public class WagonListAdapter : RecyclerView.Adapter
    {
        readonly Rail_AddWagonActivity _context;
        public WagonListAdapter(Rail_AddWagonActivity context)
        {
            _context = context;
        }

        /// <summary>
        /// The count is read from the activity's list on each call, so a wagon removed by edit or
        /// delete drops out the next time the view asks.
        /// </summary>
        public override int ItemCount => _context.RakeWagonList.Count;

        /// <summary>
        /// Rows are recycled, so each bind writes the current row's WagonLoadID into every button
        /// Tag, and the handlers read the ID from there rather than from a position. Each handler
        /// is removed before it is added so that a reused view does not gather one subscription per
        /// bind and run the handler several times for one tap.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = ((WagonListViewHolder)holder);
            item.btnClose.Tag = _context.RakeWagonList[position].WagonLoadID;
            item.btnClose.Click -= BtnClose_Click;
            item.btnClose.Click += BtnClose_Click;
            item.btnMove.Tag = _context.RakeWagonList[position].WagonLoadID;
            item.btnMove.Click -= BtnMove_Click;
            item.btnMove.Click += BtnMove_Click;
            item.lblWagonnumber.Text = _context.RakeWagonList[position].WagonNumber;
            // MaxPackets is a nullable int, and a null value turns into an empty string here.
            item.lblPacket.Text = _context.RakeWagonList[position].MaxPackets.ToString() ?? "";
            item.btnEdit.Tag = _context.RakeWagonList[position].WagonLoadID;
            item.btnEdit.Click -= BtnEdit_Click;
            item.btnEdit.Click += BtnEdit_Click;
        }

        /// <summary>
        /// Guard for the move flow. A tap sets it, and the dialog buttons flip it back, or
        /// ProgressDialogCancel clears it when a dialog is cancelled.
        /// </summary>
        public bool IsBusy { get; set; }

        private async void BtnMove_Click(object sender, EventArgs e)
        {
            if (!IsBusy)
            {
                // IsBusy is false inside this branch, so the toggle sets it to true.
                IsBusy = !IsBusy;

                if (sender is Button button)
                {
                    var WagonLoadID = Convert.ToInt32(button.Tag);
                    RakeWagons rakewagon = _context.RakeWagonList.Where(w => w.WagonLoadID == WagonLoadID).FirstOrDefault();
                    // Three packet lists come back. An empty index 0 gives "No Loaded Packets to
                    // Move", and an empty index 1 or 2 gives "No Empty Packets". All three are
                    // handed to MoveWagon.
                    var data = await WebService.GetWagonLoadedAndAvailablePacket(rakewagon.WagonLoadID);

                    if (rakewagon != null && rakewagon.WagonID > 0)
                    {
                        // Err is built before the branches, with the cancel listener already
                        // attached, so cancelling any of the three error dialogs also clears
                        // IsBusy.
                        AlertDialog.Builder Err = new AlertDialog.Builder(_context, Resource.Style.AlertDialogTheme);
                        Err.SetOnCancelListener(new ProgressDialogCancel(_context, this));
                        // Example: with two packets in data[0], one in data[1] and none in
                        // data[2], only the innermost check fails and the "No Empty Packets"
                        // dialog is shown.
                        if (data[0] != null && data[0].Count > 0)
                        {
                            if (data[1] != null && data[1].Count > 0)
                            {
                                if (data[2] != null && data[2].Count > 0)
                                {
                                    MoveWagon ls = new MoveWagon(_context, rakewagon, data[0], data[1], data[2]);

                                    AlertDialog.Builder alert = new AlertDialog.Builder(_context, Resource.Style.AlertDialogTheme);
                                    alert.SetTitle(_context.GetString(Resource.String.strmove) + " " + rakewagon.WagonNumber);
                                    alert.SetCancelable(true);
                                    alert.SetView(ls.view);
                                    // On save, the source packet is found in data[0] by matching
                                    // cmbFromWagon's SelectedItemId to PacketID, and the target
                                    // packet is found in data[2] the same way from cmbToPacket.
                                    // Both IDs go to MovePacketLoad together with the source
                                    // packet's LoadLocationDocketID, and then IsBusy is flipped
                                    // back to false.
                                    alert.SetPositiveButton(_context.GetString(Resource.String.strsave), async (senderAlert, args) =>
                                    {
                                        Spinner cmbToPacket = ls.view.FindViewById<Spinner>(Resource.Id.cmbToWagonToSearch);
                                        Spinner cmbFromWagon = ls.view.FindViewById<Spinner>(Resource.Id.cmbTo_Wagon);
                                        WagonPacket fromWagon = data[0].Where(w => w.PacketID == cmbFromWagon.SelectedItemId).FirstOrDefault();
                                        WagonPacket toWagon = data[2].Where(w => w.PacketID == cmbToPacket.SelectedItemId).FirstOrDefault();
                                        await WebService.MovePacketLoad(fromWagon.PacketID, toWagon.PacketID, fromWagon.LoadLocationDocketID);
                                        IsBusy = !IsBusy;
                                    });
                                    alert.SetNegativeButton(_context.GetString(Resource.String.strcancel), delegate
                                    {
                                        IsBusy = !IsBusy;
                                    });
                                    // The dialog is cancelable, so a back press or a tap outside
                                    // it reaches ProgressDialogCancel. That class sets IsBusy to
                                    // false directly instead of toggling it.
                                    alert.SetOnCancelListener(new ProgressDialogCancel(_context, this));
                                    alert.Create().Show();
                                }
                                else
                                {
                                    Err.SetTitle("Error");
                                    Err.SetMessage("No Empty Packets");
                                    Err.SetPositiveButton("OK", (c, ev) => { IsBusy = !IsBusy; });
                                    Err.Show();
                                }
                            }
                            else
                            {
                                Err.SetTitle("Error");
                                Err.SetMessage("No Empty Packets");
                                Err.SetPositiveButton("OK", (c, ev) => { IsBusy = !IsBusy; });
                                Err.Show();
                            }
                        }
                        else
                        {
                            Err.SetTitle("Error");
                            Err.SetMessage("No Loaded Packets to Move");
                            Err.SetPositiveButton("OK", (c, ev) => { IsBusy = !IsBusy; });
                            Err.Show();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Edit does not check IsBusy. It opens a dialog seeded with the wagon's MaxPackets, using
        /// 0 when none is set. On update it either moves the wagon to another rake or changes its
        /// packet count.
        /// </summary>
        private void BtnEdit_Click(object sender, EventArgs e)
        {
            if (sender is Button button)
            {
                var WagonLoadID = Convert.ToInt32(button.Tag);
                RakeWagons rakewagon = _context.RakeWagonList.Where(w => w.WagonLoadID == WagonLoadID).FirstOrDefault();

                EditMoveWagon ls = new EditMoveWagon(_context, rakewagon.MaxPackets ?? 0);

                var dialogbox = new AlertDialog.Builder(_context, Resource.Style.AlertDialogTheme);
                dialogbox.SetTitle(_context.GetString(Resource.String.stredit) + " " + rakewagon.WagonNumber);
                dialogbox.SetCancelable(true);
                dialogbox.SetView(ls.view);
                dialogbox.SetPositiveButton(_context.GetString(Resource.String.strupdate), async (senderAlert, args) =>
                {
                    Spinner cmbRake = ls.view.FindViewById<Spinner>(Resource.Id.cmbRake);
                    // Only a whole number above zero is accepted. For input such as "0" or "abc",
                    // the update does nothing and shows nothing.
                    if (int.TryParse(ls.view.FindViewById<EditText>(Resource.Id.edtpacktRangegp).Text, out int mxpkts) && mxpkts > 0)
                    {
                        // The server call is skipped when the selected rake matches RakeID and the
                        // typed count matches MaxPackets, because nothing would change.
                        if (!(cmbRake.SelectedItemId == rakewagon.RakeID && rakewagon.MaxPackets == mxpkts))
                        {
                            int? rakeid = null;
                            int? destid = null;

                            RakeResult rake = new RakeResult();

                            // An ID below 1 is the ID -1 entry that getrakes puts first. AddRake
                            // is called with the selected recipient marshaller, and the cmbPpl and
                            // cmbdest selections are passed on as rakeid and destid. For an
                            // existing rake, both of those stay null.
                            if (cmbRake.SelectedItemId < 1)
                            {
                                Spinner cmbPpl = ls.view.FindViewById<Spinner>(Resource.Id.cmbPpl);
                                Spinner cmbdest = ls.view.FindViewById<Spinner>(Resource.Id.cmbdest);
                                int ppl = (int)ls.view.FindViewById<Spinner>(Resource.Id.cmbRecipientMarshaller).SelectedItemId;
                                rake = await WebService.AddRake(ppl);
                                rakeid = (int)cmbPpl.SelectedItemId;
                                destid = (int)cmbdest.SelectedItemId;
                            }
                            else
                            {
                                rake.ID = (int)cmbRake.SelectedItemId;
                            }

                            // The move only goes ahead for a rake with a positive ID, whether it
                            // came from AddRake or from the spinner.
                            if (rake != null && rake.ID > 0)
                            {
                                // A return of 0 counts as success. Any other value leaves the
                                // local list and the screen unchanged.
                                if (await WebService.MovewagonToRake(WagonLoadID, rake.ID.Value, mxpkts, destid, rakeid) == 0)
                                {
                                    // If the wagon went to another rake, it leaves this list; if
                                    // it stayed on the same rake, only its count changes. Example:
                                    // a wagon on rake 5 kept on rake 5 with a count of 12 stays in
                                    // the list with MaxPackets set to 12.
                                    if (cmbRake.SelectedItemId != rakewagon.RakeID)
                                    {
                                        _context.RakeWagonList.Remove(rakewagon);
                                    }
                                    else
                                    {
                                        rakewagon.MaxPackets = mxpkts;
                                    }
                                    // The call passes null here, whereas delete passes a
                                    // WagonsResult built from the removed wagon.
                                    _context.Refreshwagondata(null);
                                    _context.customToast.DispatchNotification(_context, rakewagon.WagonNumber + " " + _context.GetString(Resource.String.stredit), Sound.Type.Success);
                                }
                            }
                        }
                    }
                });

                dialogbox.SetNegativeButton(_context.GetString(Resource.String.strcancel), delegate { });
                dialogbox.Create().Show();
            }
        }

        /// <summary>
        /// A wagon load can be deleted only while PacketsLoaded is below 1. Otherwise an error
        /// sound plays and the strrakehaspkts message is shown.
        /// </summary>
        private async void BtnClose_Click(object sender, EventArgs e)
        {
            if (sender is Button button)
            {
                var WagonLoadID = Convert.ToInt32(button.Tag);
                RakeWagons rakewagon = _context.RakeWagonList.Where(w => w.WagonLoadID == WagonLoadID).FirstOrDefault();
                if (rakewagon != null && rakewagon.PacketsLoaded < 1)
                {
                    // A result of 0 means success. Any other code is shown after the strdelerr
                    // text, so code 3 appears as that text followed by " 3".
                    var a = await WebService.DeleteWagonLoad(WagonLoadID);
                    if (a == 0)
                    {
                        // The wagon's number, ID and max packets are copied out before it is
                        // removed from the list, and they are handed to Refreshwagondata.
                        WagonsResult ws = new WagonsResult
                        {
                            WagonNumber = rakewagon.WagonNumber,
                            ID = rakewagon.WagonID,
                            MaxPackets = rakewagon.MaxPackets
                        };
                        _context.RakeWagonList.Remove(rakewagon);
                        _context.Refreshwagondata(ws);
                        _context.customToast.DispatchNotification(_context, rakewagon.WagonNumber + " " + _context.GetString(Resource.String.strdelsuccess), Sound.Type.Success);
                    }
                    else
                    {
                        _context.sound.PlayCustomSound(Sound.Type.Error);
                        _context.customToast.DispatchNotification(_context, $"{_context.GetString(Resource.String.strdelerr)} {a}", Sound.Type.Error);
                    }
                }
                else
                {
                    _context.sound.PlayCustomSound(Sound.Type.Error);
                    _context.customToast.DispatchNotification(_context, _context.GetString(Resource.String.strrakehaspkts), Sound.Type.Error);
                }
            }
        }

        /// <summary>
        /// Every row uses the rail_addwagonrow layout, whatever the viewType. Passing false for
        /// attach leaves adding the view to the RecyclerView itself.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(_context).Inflate(Resource.Layout.rail_addwagonrow, parent, false);
            return new WagonListViewHolder(itemView);
        }
    }

    /// <summary>
    /// Cancel listener for the move dialogs. OnCancel sets the adapter's IsBusy to false outright,
    /// so a cancel leaves the adapter ready for the next tap whatever the flag held before.
    /// </summary>
    public class ProgressDialogCancel : Java.Lang.Object, IDialogInterfaceOnCancelListener
    {
        private Context _context;
        private WagonListAdapter _activity;
        public ProgressDialogCancel(Context context, WagonListAdapter activity)
        {
            _context = context;
            _activity = activity;
        }

        public void OnCancel(IDialogInterface dialog)
        {
            _activity.IsBusy = false;
        }
    }

    /// <summary>
    /// Looks up the row's views once, when the holder is created, so that each bind only sets text,
    /// tags and handlers.
    /// </summary>
    class WagonListViewHolder : RecyclerView.ViewHolder
    {
        public readonly Button btnClose, btnMove, btnEdit;
        public readonly TextView lblWagonnumber;
        public readonly TextView lblPacket;
        public readonly Com.Tubb.Smrv.SwipeHorizontalMenuLayout Sml;
        public WagonListViewHolder(View itemView) : base(itemView)
        {
            // The add area with the move, edit and delete buttons is shown.
            GridLayout fabAdd = itemView.FindViewById<GridLayout>(Resource.Id.fabAdd);
            fabAdd.Visibility = ViewStates.Visible;
            Sml = itemView.FindViewById<Com.Tubb.Smrv.SwipeHorizontalMenuLayout>(Resource.Id.Sml);
            btnClose = itemView.FindViewById<Button>(Resource.Id.btnClose);
            // The close button is labelled with the delete string, which matches its handler,
            // since that handler deletes the wagon load.
            btnClose.Text = itemView.Context.GetString(Resource.String.strdelete);
            btnMove = itemView.FindViewById<Button>(Resource.Id.btnMove);
            this.btnEdit = itemView.FindViewById<Button>(Resource.Id.btnEdit);
            lblWagonnumber = itemView.FindViewById<TextView>(Resource.Id.lblWagonnumber);
            lblPacket = itemView.FindViewById<TextView>(Resource.Id.lblPacket);
        }
    }

    /// <summary>
    /// Builds the content of the edit dialog. It holds a packet count field preset to the given
    /// maximum, a rake spinner loaded from the server, and destination, recipient marshaller and
    /// company spinners filled from cached lists for the user's last location. The layoutaddrake
    /// section holds the new-rake choices and is visible only while the new entry is selected.
    /// </summary>
    public class EditMoveWagon
    {
        readonly Rail_AddWagonActivity _context;
        readonly LinearLayout layoutaddrake;
        public View view;
        public EditMoveWagon(Rail_AddWagonActivity context, int maxpkts)
        {
            _context = context;
            LayoutInflater layoutInflater = _context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();
            // The view is inflated without a parent because the caller places it in an AlertDialog
            // through SetView.
            view = layoutInflater.Inflate(Resource.Layout.editmovewagon, null, true);
            EditText edtpacktrange = view.FindViewById<EditText>(Resource.Id.edtpacktRangegp);
            layoutaddrake = view.FindViewById<LinearLayout>(Resource.Id.layoutaddrake);
            edtpacktrange.Text = maxpkts.ToString() ?? "";
            // getrakes is async void, so the constructor returns before the rakes arrive and the
            // rake spinner fills in later.
            getrakes();
            bindrakecbos();
        }

        private async void getrakes()
        {
            Spinner cmbRake = view.FindViewById<Spinner>(Resource.Id.cmbRake);
            List<RakeResult> Rakes = await WebService.GetRakes();
            // The first entry, with ID -1, stands for making a new rake. The edit handler treats
            // any selected ID below 1 this way.
            List<CustomList> DisplayList = new List<CustomList>
            {
                new CustomList { ID = -1, Displaydata = new string[] { _context.GetString(Resource.String.strsavenew).ToUpper() + " " + _context.GetString(Resource.String.strinstance).ToUpper() }, ItemType = CustomList.ListType.ScanMode }
            };
            foreach (var rake in Rakes) { DisplayList.Add(new CustomList { ID = rake.ID.Value, Displaydata = new string[] { rake.RakeName ?? "" }, ItemType = CustomList.ListType.ScanMode }); }
            cmbRake.Adapter = new LstAdapter(_context, DisplayList);
            // Preselects the entry whose ID matches the activity's current Rake.
            cmbRake.SetSelection(DisplayList.IndexOf(DisplayList.Where(c => c.ID == _context.Rake.ID).FirstOrDefault()));
            cmbRake.ItemSelected += CmbRake_ItemSelected;
        }
        private void bindrakecbos()
        {
            // Destinations come from rail entries for the user's last location. One dispatch
            // location can appear in several entries, each with its own marshaller, so entries
            // whose DispatchLocationID is already listed are skipped. Example: entries A/m1, A/m2
            // and B/m3 give the destinations A and B.
            List<CustomList> DestinationList = new List<CustomList>();
            foreach (var item in Rail_RailMenuActivity.SoureAndDestinationList.Where(d => d.LocationID == MainActivity.CurrentUser.LastLocationId.Value && d.Rail))
            {
                if (!DestinationList.Any(d => d.ID == item.DispatchLocationID))
                {
                    DestinationList.Add(new CustomList
                    {
                        ID = item.DispatchLocationID,
                        Displaydata = new string[] { item.DespatchLocation },
                        ItemType = CustomList.ListType.ScanMode
                    });
                }
            }

            Spinner cmbDestination = view.FindViewById<Spinner>(Resource.Id.cmbdest);
            cmbDestination.Adapter = new LstAdapter(_context, DestinationList);
            Spinner cmbRecipientMarshaller = view.FindViewById<Spinner>(Resource.Id.cmbRecipientMarshaller);

            // Each destination change rebuilds the marshaller spinner from the entries with that
            // dispatch location, so the marshallers offered match the chosen destination. A null
            // RecipientMarshallerID is listed as 0.
            cmbDestination.ItemSelected += (sender, e) =>
            {
                long selectedItem = cmbDestination.SelectedItemId;
                List<CustomList> RecipientMarshaller = new List<CustomList>();
                foreach (var item in Rail_RailMenuActivity.SoureAndDestinationList.Where(r => r.LocationID == MainActivity.CurrentUser.LastLocationId && r.DispatchLocationID == selectedItem && r.Rail))
                {
                    RecipientMarshaller.Add(new CustomList
                    {
                        ID = item.RecipientMarshallerID ?? 0,
                        Displaydata = new string[] { item.Marshaller },
                        ItemType = CustomList.ListType.ScanMode
                    });
                }
                LstAdapter adapter = new LstAdapter(_context, RecipientMarshaller);
                cmbRecipientMarshaller.Adapter = adapter;
            };

            Spinner cmbPps = view.FindViewById<Spinner>(Resource.Id.cmbPpl);
            List<CustomList> companylist = new List<CustomList>();
            // The company list keeps only companies whose LocationID and EnabledLocationId both
            // equal the user's last location. A null company ID is listed as 0.
            foreach (var item in MainActivity.CurrentUser.UserCompanyList.Where(uc => uc.LocationID == MainActivity.CurrentUser.LastLocationId.Value && uc.EnabledLocationId == MainActivity.CurrentUser.LastLocationId.Value))
            {
                companylist.Add(new CustomList
                {
                    ID = item.ID ?? 0,
                    Displaydata = new string[] { item.ShortName },
                    ItemType = CustomList.ListType.ScanMode
                });
            }
            cmbPps.Adapter = new LstAdapter(_context, companylist);
        }

        private void CmbRake_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The new-rake section is shown for the ID -1 entry and hidden for any real rake,
            // matching the below-1 test used by the edit handler.
            layoutaddrake.Visibility = e.Id < 1 ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
