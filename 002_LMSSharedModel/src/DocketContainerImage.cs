/*
 * Carries one docket or container image item with its status, location, row and image data. It
 * mixes properties with public fields: FaceLifttNumber, IsLogcountFromImage, Photo, CarrierID,
 * Truck, Trailer, TransportModeId, IsDelivery and CheckpointId. Property-based data binding cannot
 * target those fields. None of the members here set Changed or notify.
 */
using System;

namespace LMSShared.Model
{
    public class DocketContainerImage : DatabaseEntity
    {
        public string ItemName { get; set; }

        public int LogCount { get; set; }

        public string Status { get; set; }

        public int StatusID { get; set; }

        public int FaceLifttNumber;

        public string Location { get; set; }

        public string locShortName { get; set; }

        public bool IsLogcountFromImage;

        public DateTime? CompleteDate { get; set; }

        public DateTime? ReceiveDate { get; set; }

        public string LogSpecification { get; set; }

        public string RowName { get; set; }

        public string YardName { get; set; }

        public int LocationID { get; set; }

        public byte[] Photo;

        public int? CarrierID;

        public string Truck;

        public string Trailer;

        public int? DocketImageStatus { get; set; }

        public string ProcessedImagePath { get; set; }

        public int TransportModeId;

        public string FileImage { get; set; }

        public string ItemType { get; set; }

        public int ItemId { get; set; }

        public int OrderId { get; set; }

        public string Reviewed { get; set; }

        public bool IsDelivery;

        public int? CheckpointId;

        public bool? ActiveImage { get; set; }
    }
}
