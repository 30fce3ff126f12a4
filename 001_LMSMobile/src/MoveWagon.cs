/*
 * Builds the view for the move-wagon dialog and fills its spinners. One spinner lists the packets
 * loaded on the chosen wagon and another lists the empty wagons. The constructor inflates the
 * layout before filling the spinners, because filling reads the view field. When either spinner
 * changes its selection, a shared handler rebuilds a third spinner from the master list of
 * empty-wagon packets for the chosen wagon. If that wagon is the one being moved from, the handler
 * first drops the selected packet. The master list and the source WagonLoadID are kept in fields
 * for that handler.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile
{
    public class MoveWagon
    {
        Rail_AddWagonActivity _context;
        public Android.Views.View view;
        /// <summary>
        /// Holds every empty-wagon packet; the handler filters it by the chosen wagon each time.
        /// </summary>
        List<WagonPacket> EmptyWagonMasterList;
        /// <summary>
        /// The WagonLoadID of the wagon the dialog was opened for, compared in the handler.
        /// </summary>
        int WagonLoadID;
        public MoveWagon(Rail_AddWagonActivity context, RakeWagons wagon, List<WagonPacket> LoadedPkts, List<WagonPacket> EmptyWagons,  List<WagonPacket> _EmptyWagonMasterList)
        {
            _context = context;
            // The layout is inflated with no parent, and callers reach it through the public view
            // field.
            LayoutInflater inflater = _context.GetSystemService("layout_inflater").JavaCast<LayoutInflater>();
            view = inflater.Inflate(Resource.Layout.Rail_dialog_Movwagon, null, true);
            GetWagonLoadedAndAvailablePacket(wagon.WagonLoadID, LoadedPkts,  EmptyWagons,  _EmptyWagonMasterList);
        }

        async void GetWagonLoadedAndAvailablePacket( int _WagonLoadID, List<WagonPacket> LoadedPkts, List<WagonPacket> EmptyWagons, List<WagonPacket> _EmptyWagonMasterList)
        {
            
            var cmbTo_Wagon = view.FindViewById<Spinner>(Resource.Id.cmbTo_Wagon);
            var cmbSelectWagon = view.FindViewById<Spinner>(Resource.Id.cmbToWagonNumber);

            EmptyWagonMasterList = _EmptyWagonMasterList;

            WagonLoadID = _WagonLoadID;
            List<CustomList> lstLoaded = new List<CustomList>();
            List<CustomList> lstAvailable = new List<CustomList>();


            foreach (WagonPacket wp in LoadedPkts)
            {
                // Each packet row uses PacketID as its ID and shows the packet number, or an empty
                // string when the number is null.
                lstLoaded.Add(new CustomList() { ID = wp.PacketID, Displaydata = new string[] { wp.PacketNumber ?? "" }, ItemType = CustomList.ListType.ScanMode });
                            }
            cmbTo_Wagon.Adapter = new LstAdapter(_context, lstLoaded);
            cmbTo_Wagon.SetSelection(lstLoaded.IndexOf(lstLoaded.Where(c => c.ID == _context.Rake.ID).FirstOrDefault()));
            cmbTo_Wagon.ItemSelected += CmbToWagon_ItemSelected;

            foreach (WagonPacket wp in EmptyWagons)
            {
                // Each empty-wagon row uses WagonLoadID as its ID, which the handler matches
                // against the master list.
                lstAvailable.Add(new CustomList() { ID = wp.WagonLoadID, Displaydata = new string[] { wp.WagonNumber ?? "" }, ItemType = CustomList.ListType.ScanMode });
            }
            cmbSelectWagon.Adapter = new LstAdapter(_context, lstAvailable);
            cmbSelectWagon.SetSelection(lstAvailable.IndexOf(lstAvailable.Where(c => c.ID == _context.Rake.ID).FirstOrDefault()));
            // Both spinners share one handler, so a change in either rebuilds the search spinner.
            cmbSelectWagon.ItemSelected += CmbToWagon_ItemSelected;
        }

        private void CmbToWagon_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var cmbTo_Wagon = view.FindViewById<Spinner>(Resource.Id.cmbTo_Wagon);
            var selectedItem = cmbTo_Wagon.SelectedItem as LMSMobile.Classes.CustomList;

            var cmbSelectWagon = view.FindViewById<Spinner>(Resource.Id.cmbToWagonNumber);
            var selectedWagon = cmbSelectWagon.SelectedItem as LMSMobile.Classes.CustomList;


            // Every packet kept here has the chosen wagon's WagonLoadID, so the first one stands
            // for the wagon; it is null when the wagon has no packets, and then nothing is
            // removed.
            List<WagonPacket> lstEmptyPktMaster = EmptyWagonMasterList.Where(ewml => ewml.WagonLoadID == selectedWagon.ID).ToList();
            WagonPacket documentToMove = lstEmptyPktMaster.FirstOrDefault();

            if(documentToMove != null && documentToMove.WagonLoadID == WagonLoadID)
            {
                // The packet is matched by number text against the first display string of the
                // chosen loaded packet.
                var wp = lstEmptyPktMaster.Where(p => p.PacketNumber.ToString() == selectedItem.Displaydata.FirstOrDefault()).FirstOrDefault();
                if (wp != null)
                {
                    lstEmptyPktMaster.Remove(wp);

                }
            }

            
            var cmbTo_Wagon_search = view.FindViewById<Spinner>(Resource.Id.cmbToWagonToSearch);
            List<CustomList> lstLoadedSearch = new List<CustomList>();
            foreach (WagonPacket wp in lstEmptyPktMaster)
            {
                // The rows are built the same way as the loaded-packet rows, from the filtered
                // list.
                lstLoadedSearch.Add(new CustomList() { ID = wp.PacketID, Displaydata = new string[] { wp.PacketNumber ?? "" }, ItemType = CustomList.ListType.ScanMode });
            }
            cmbTo_Wagon_search.Adapter = new LstAdapter(_context, lstLoadedSearch);
            cmbTo_Wagon_search.SetSelection(lstLoadedSearch.IndexOf(lstLoadedSearch.Where(c => c.ID == _context.Rake.ID).FirstOrDefault()));

        }

        void SetupAvailablePkts()
        {
        }
    }
}
