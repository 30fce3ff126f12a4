/*
 * Read-side records for dockets, their files, captured images, packets and barcode ranges. None
 * derive from DatabaseEntity, so none track changes or raise notifications. DocketDetailModel adds
 * read-only display text: Received converts the offset completion time to local time, and
 * VolumeString renders Volume with two decimals. DocketImage stamps its creation time when
 * constructed. DocketInfoWithLogRanges and DocketAndPacketImage bundle a docket photo with
 * per-packet photos.
 */
using System;

namespace LMSShared.Model
{
    public class DocketDetailModel
    {
        public int ID { get; set; }
        public string DocketNumber { get; set; }

        public DateTimeOffset? CompleteDate { get; set; }

        /// <summary>
        /// LocalDateTime converts the stored offset time to this machine's time zone before
        /// formatting with the current culture's default pattern; a null CompleteDate gives an
        /// empty string.
        /// </summary>
        public string Received
        {
            get
            {
                if (CompleteDate != null)
                {
                    return CompleteDate.Value.LocalDateTime.ToString();
                }

                return "";
            }
        }

        public string Principal { get; set; }

        public string ForestOwner { get; set; }

        public string Forest { get; set; }

        public string Carrier { get; set; }

        public string Truck { get; set; }

        public string LogSpec { get; set; }

        public int LogCount { get; set; }

        public float Weight { get; set; }

        public int? Images { get; set; }

        public double Volume { get; set; }

        /// <summary>
        /// N2 uses the current culture, so 1234.567 becomes "1,234.57" under en-US.
        /// </summary>
        public string VolumeString => Volume.ToString("N2");

        public string Location { get; set; }

        public string ImageIDs { get; set; }

        /// <summary>
        /// These are plain flags; nothing here computes them from a list position.
        /// </summary>
        public bool NotFirstInList { get; set; }

        public bool NotLastInList { get; set; }
    }

    public class DocketFile
    {
        public int LocationID { get; set; }

        public string Location { get; set; }

        public int PrincipalID { get; set; }

        public string Principal { get; set; }

        public string LocationShortName { get; set; }

        public int DocketID { get; set; }

        public string ProcessedImagePath { get; set; }

        public string DocketNumber { get; set; }

        public bool Processed { get; set; }

        /// <summary>
        /// CreateDate is non-nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime CreateDate { get; set; }
    }

    public class DocketImage
    {
        public byte[] DocketPdf { get; set; }

        /// <summary>
        /// Packets is not initialised and stays null until assigned.
        /// </summary>
        public System.Collections.Generic.List<PacketImage> Packets { get; set; }

        public string DocketNumber { get; set; }

        public int DocketId { get; set; }

        /// <summary>
        /// DateCreated is read-only and is stamped with local DateTime.Now when the object is
        /// constructed.
        /// </summary>
        public readonly DateTime DateCreated = DateTime.Now;
    }

    public class PacketImage
    {
        public int LogImageId { get; set; }

        public int PacketNumber { get; set; }

        public byte[] LoadImage { get; set; }

        public bool Active { get; set; }
    }

    public class DocketImageCapture
    {
        public int id { get; set; }
        public string Status { get; set; }
        public string DocketNumber { get; set; }
        public int LogCount { get; set; }
        public string PhotoAvailable { get; set; }
        public string BackColor { get; set; }
    }

    public class DocketInfoWithLogRanges
    {
        public int ID { get; set; }

        public string DocketNumber { get; set; }

        public int StatusID { get; set; }

        public int LogCount { get; set; }

        public string Status { get; set; }

        public string Principal { get; set; }

        public string ForestOwner { get; set; }

        public string Carrier { get; set; }

        public string Truck { get; set; }

        public string LogSpecification { get; set; }

        public string YardName { get; set; }

        public string RowName { get; set; }

        public string UOM { get; set; }

        public float NetWeight { get; set; }

        public float ScaleRate { get; set; }

        public string FellDate { get; set; }

        public System.Collections.Generic.List<BarcodeRange> BarcodeRanges { get; set; }

        public System.Collections.Generic.List<DocketPacket> DocketPackets { get; set; }

        public byte[] DocketPhoto { get; set; }

        public string ProcessedImagePath { get; set; }

        public int TransportModeId { get; set; }
    }

    public class DocketPacket
    {
        public byte[] Photo { get; set; }

        public int PacketNumber { get; set; }
    }

    public class BarcodeRange
    {
        public int? DocketID { get; set; }
        /// <summary>
        /// From and To are free text; nothing here checks their order or format.
        /// </summary>
        public string From { get; set; }
        public string To { get; set; }
    }

    public class DocketAndPacketImage
    {
        public int ID { get; set; }

        public string DocketNumber { get; set; }

        public byte[] DocketPhoto { get; set; }

        public System.Collections.Generic.List<DocketPacket> DocketPackets { get; set; }
    }
}
