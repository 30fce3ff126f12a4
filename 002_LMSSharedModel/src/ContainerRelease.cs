/*
 * Plain data record for a container release, tied to a location and a container park. None of its
 * own properties set the inherited Changed flag or raise notifications.
 */
namespace LMSShared.Model
{
    public class ContainerRelease: DatabaseEntity
    {
        public int LocationID { get; set; }

        public string ReleaseNumber { get; set; }

        public int ContainerParkID { get; set; }

        public string ContainerPark { get; set; }

        public string ContainerParkShort { get; set; }

        public int Quantity { get; set; }

        public string PONumber { get; set; }

        public int? Remaining { get; set; }


    }
}
