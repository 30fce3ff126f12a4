/*
 * Describes a container tied to an order: location, status, yard, size, weight limits and target,
 * seal, booking and release references, log totals, net weight, reject reason and photos of its
 * faces. ContainerfaceImage holds one face: photo bytes or an image path, a log count with a flag
 * for its source, the logs on that face and the running loaded count. All members are plain, so
 * setting them never touches the inherited Changed flag.
 */
using System;
using System.Collections.Generic;


namespace LMSShared.Model
{
    public class ContainerByOrder : DatabaseEntity
    {
        public int LocationID { get; set; }
        public int StatusID { get; set; }
        public string ContainerNumber { get; set; }
        public int? SizeCodeID { get; set; }
        public int YardID { get; set; }
        public float? MaxGrossWeight { get; set; }
        public float? TareWeight { get; set; }
        public float? TargetWeight { get; set; }
        /// <summary>
        /// MixedLoads and HasMixedLoads are separate values; nothing here derives one from the
        /// other.
        /// </summary>
        public bool MixedLoads { get; set; }
        public bool? HasMixedLoads { get; set; }
        public int? ContainerReleaseID { get; set; }
        public bool? PassedInspection { get; set; }
        public int? LogCount { get; set; }
        public double? LogVolume { get; set; }
        public double? LogWeight { get; set; }
        public double? LogAdjustedWeight { get; set; }
        public string SealNumber { get; set; }
        public DateTime? SealDate { get; set; }
        public string BookingReferenceNumber { get; set; }
        public string Principal { get; set; }
        public int? PrincipalID { get; set; }
        public string VesselName { get; set; }
        public DateTime? TargetDate { get; set; }
        public double? NetWeight { get; set; }
        public float? ScaleRate { get; set; }
        /// <summary>
        /// Not initialised, so the list is null until assigned; iterate only after a null check.
        /// The same holds for loginFace below.
        /// </summary>
        public List<ContainerfaceImage> ContainerfaceImages { get; set; }
        public string RejectReason { get; set; }
        public double? ContainerVolume { get; set; }
        public string ReleaseNumber { get; set; }

    }

    public class ContainerfaceImage
    {
        public int ID;
        public int ContainerId { get; set; }
        public int facenumber { get; set; }
        public byte[] Photo { get; set; }

        //indicate if log count is indicated by an image
        public bool IsLogcountFromImage { get; set; }
        public int Logcount { get; set; }
        public List<LoginFace> loginFace { get; set; }
        public float ScaleRate { get; set; }
        public int LocationID { get; set; }
        public string containerNumber { get; set; }
        public int StatusID { get; set; }
        public Nullable<bool> FaceClosed { get; set; }
        //count of logs loaded so far into container
        public int LoadedReallogcount { get; set; }
        public string imagePath { get; set; }
        public bool StoredInAzure { get; set; }

    }


}
