/*
 * Builds a view with two linked spinners for picking a truck destination and its recipient
 * marshaller, and exposes the chosen IDs to the owning docket activity. Loading starts in the
 * constructor but runs asynchronously, so the view is returned before the spinners have data. Both
 * IDs read 0 until a selection is made. Choosing a destination refills the marshaller spinner from
 * the same cached location list.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using LMSMobile.Classes;
using LMSShared.Model;
using System.Collections.Generic;
using System.Linq;

namespace LMSMobile.Classes
{
    public class DestinationMarshaller
    {
        public View view { get; private set; }
        private Docket_AddTruckOutDepotDocketActivity _context;
        private LinearLayout layoutDestinationMarshaller;
        /// <summary>
        /// Taken from the destination spinner's selected item ID; it is 0 until the first
        /// selection.
        /// </summary>
        public long DestinationId { get; private set; }
        public long RecipientMarshallerId { get; private set; }

        public DestinationMarshaller(Docket_AddTruckOutDepotDocketActivity context)
        {
            _context = context;
            var layoutInflater = _context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();
            this.view = layoutInflater.Inflate(Resource.Layout.layout_destination_marshaller, null, true);

            layoutDestinationMarshaller = view.FindViewById<LinearLayout>(Resource.Id.layoutDestinationMarshaller);

            bindDestinations();

        }



        /// <summary>
        /// Fetches dispatch and source locations and caches them in
        /// Rail_RailMenuActivity.SoureAndDestinationList. It then fills the destination spinner
        /// with one entry per DispatchLocationID, so three routes to the same dispatch location
        /// give one entry.
        /// </summary>
        private async void bindDestinations()
        {
            Rail_RailMenuActivity.SoureAndDestinationList = await WebService.GetDispatchAndSourceLocations();

            var customdata = new List<CustomList>();
            // Only truck routes from the user's last location; nothing matches if no last location
            // is set.
            var existing = Rail_RailMenuActivity.SoureAndDestinationList.Where(d => d.LocationID == MainActivity.CurrentUser.LastLocationId && d.Truck == true);
            foreach (var item in existing)
            {
                if (customdata.Any(d => d.ID == item.DispatchLocationID) == false)
                    customdata.Add(new CustomList()
                    {
                        ID = item.DispatchLocationID,
                        Displaydata = new string[] { item.DespatchLocation },
                        ItemType = CustomList.ListType.ScanMode
                    });
            }

            Spinner cmbDestination = view.FindViewById<Spinner>(Resource.Id.cmbDestination);
            cmbDestination.Adapter = new LstAdapter(_context, customdata);

            Spinner cmbRecipientMarshaller = view.FindViewById<Spinner>(Resource.Id.cmbRecipientMarshaller);

            // Each destination pick rebuilds the marshaller list from truck routes between the
            // last location and that destination. Marshallers are not deduplicated, and a missing
            // RecipientMarshallerID becomes 0.
            cmbDestination.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) =>
            {
                DestinationId = cmbDestination.SelectedItemId;

                var _customRecipientMarshaller = new List<CustomList>();

                foreach (var j in Rail_RailMenuActivity.SoureAndDestinationList.Where(r => r.LocationID == MainActivity.CurrentUser.LastLocationId && r.DispatchLocationID == this.DestinationId && r.Truck ==true))
                {
                    _customRecipientMarshaller.Add(new CustomList()
                    {
                        ID = j.RecipientMarshallerID.GetValueOrDefault(),
                        Displaydata = new string[] { j.Marshaller },
                        ItemType = CustomList.ListType.ScanMode
                    });
                }

                LstAdapter adapter = new LstAdapter(_context, _customRecipientMarshaller);
                cmbRecipientMarshaller.Adapter = adapter;

            };

            // Records the chosen marshaller for the docket activity to read.
            cmbRecipientMarshaller.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) =>
            {
                this.RecipientMarshallerId = cmbRecipientMarshaller.SelectedItemId;
            };

        }
    }
}
