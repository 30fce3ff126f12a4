/*
 * Lists wagons at a depot, each row showing the wagon number and a horizontal strip of its
 * packets. Tapping a packet stores its ID in a static selection, refreshes the list, and opens
 * Rail_AddDepotDocketActivity with that wagon and packet passed as JSON.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile.Classes
{
    class DynamicListAdapter : BaseAdapter
    {
        Context context;
        public List<WagonAtDepot> Items;
        
        /// <summary>
        /// Static, so the last selected packet ID is shared by every instance and outlives any one
        /// adapter.
        /// </summary>
        public static int SelectedPktId
        {
            get;
            set;
        }
        
        public DynamicListAdapter(Context context, List<WagonAtDepot> _items)
        {
            this.context = context;
            this.Items = _items;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return 0;
        }

        /// <summary>
        /// Row IDs are the wagon's WagonLoadID, not the row position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return Items[position].WagonLoadID;
        }

        public WagonAtDepot GetItemAtPosition(int position)
        {
            return Items[position];
        }

        /// <summary>
        /// Builds one row per wagon, with packets deduplicated by ID. Each packet becomes a
        /// Docketphotolist row whose Displaydata holds the lblpkt string followed by the packet
        /// number, the load docket ID as text ("" when null), and the Scanned value as text.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            var item = GetItemAtPosition(position);
            if (item != null)
            {
                view = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>().Inflate(Resource.Layout.wagon_packet_item, parent, false);

                var lblWagonNumber = view.FindViewById<TextView>(Resource.Id.lblWagonNumber);
                lblWagonNumber.Text = item.WagonNumber;

                var recyclerview = view.FindViewById<RecyclerView>(Resource.Id.recyclerview);

                RecyclerView.LayoutManager mLayoutManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
                recyclerview.SetLayoutManager(mLayoutManager);

                List<CustomList> data = new List<CustomList>();
                foreach (var pkt in item.Packets)
                {
                    if (data.Any(p => p.ID == pkt.ID) == false)
                    {
                        string LoadLocationDocketID = "";
                        if (pkt.LoadLocationDocketID != null)
                        {
                            LoadLocationDocketID = pkt.LoadLocationDocketID + "";
                        }

                        data.Add(new CustomList()
                        {
                            ID = pkt.ID.Value,
                            Displaydata = new string[] { context.GetString(Resource.String.lblpkt) + pkt.PacketNumber, LoadLocationDocketID, pkt.Scanned + "" },
                            ItemType = CustomList.ListType.Docketphotolist
                        });
                    }
                }
                var Packetlistadapter = new RecyclerViewAdapter(data);
                recyclerview.SetAdapter(Packetlistadapter);

                // Each row gets its own packet adapter, and taps from all of them reach this one
                // handler.
                Packetlistadapter.ItemClick += Packetlistadapter_ItemClick;
            }

            return view;
        }

        /// <summary>
        /// Finds the tapped packet, then checks wagons in order and takes the first one containing
        /// that packet ID. A packet ID shared by two wagons therefore resolves to the earlier
        /// wagon. The activity receives only that wagon number and packet. Nothing is started when
        /// no wagon matches or its number is blank.
        /// </summary>
        private void Packetlistadapter_ItemClick(object sender, RecyclerViewAdapterClickEventArgs e)
        {
            if (Items != null && e.Position >= 0)
            {
                var spmpkt = sender as RecyclerViewAdapter;
                if (spmpkt != null)
                {
                    var cpkt = spmpkt.GetItem(e.Position);
                    if (cpkt != null)
                    {
                        SelectedPktId = cpkt.ID;
                        // Refreshes every row after the static selection changes.
                        NotifyDataSetChanged();

                        // pass value to add activity
                        var PacketDetail = new WagonAtDepot();

                        foreach (var i in Items)
                        {
                            var selpkt = i.Packets.Where(p => p.ID == cpkt.ID).FirstOrDefault();
                            if (selpkt != null)
                            {
                                PacketDetail = new WagonAtDepot() { WagonNumber = i.WagonNumber, Packets = new List<PacketAtDepot>() { selpkt } };
                                break;
                            }
                        }

                        if (PacketDetail != null && string.IsNullOrWhiteSpace(PacketDetail.WagonNumber) == false)
                        {
                            string value = JsonConvert.SerializeObject(PacketDetail);

                            Intent AddDepotPacket = new Intent(context, typeof(Rail_AddDepotDocketActivity));
                            AddDepotPacket.PutExtra("data", value);
                            context.StartActivity(AddDepotPacket);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// A null Items list shows as an empty list.
        /// </summary>
        public override int Count => Items != null ? Items.Count : 0;     
    }
}
