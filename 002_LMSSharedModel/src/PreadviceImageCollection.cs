using System;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace LMSShared.Model
{
    /// <summary>
    /// Docket photo upload for one docket, with packet photos in pkts and the truck, trailer and
    /// login details.
    /// </summary>
    public class ItemImageCollection
    {
        public Int32 rc { get; set; }
        public Int32 docketid { get; set; }
        public string docketnumber {get;set;}
        /// <summary>
        /// Null when the docket has no load yet.
        /// </summary>
        public Int32? loadid { get; set; }
        public string docketphoto { get; set; }
        /// <summary>
        /// One entry for each packet photo.
        /// </summary>
        public List<ItemImage> pkts { get; set; }
        public Int32 transportmodeId { get; set; }
        public Int32 LocationID { get; set; }
        public Int32 CarrierID { get; set; }
        public string Truck { get; set; }
        public string Trailer { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string locShortName { get; set; }
        public int? CheckPointId { get; set; }

        public bool fromIOS { get; set; }

        //added to this class for point of truth related information ..notused for other POINTS
        public string SessionId { get; set; }
        //for dates
        public DateTimeOffset createdate { get; set; }
        //what status to mark the truck image docket with
        public int statusId { get; set; }
        //are they trying to create a truckload docket even though there is one already created???
        public bool docketAlreadyCreated { get; set; }

    }
    /// <summary>
    /// One packet photo with its truck or trailer label and when it was taken.
    /// </summary>
    public class ItemImage
    {
        public string photo { get; set; }
        public string truckTrailer { get; set; }
        public string photodate { get; set; }
    }
}
