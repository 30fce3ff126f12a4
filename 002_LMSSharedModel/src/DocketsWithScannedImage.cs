/*
 * Defines two data shapes for docket images. DocketsWithScannedImage, built on DatabaseEntity,
 * pairs a docket's principal, transport and location details with its image status, processed
 * image path and upload date. Its DocketCreateDate is text, while UploadDate is a nullable
 * DateTime.
 */
namespace LMSShared.Model
{
  using System;

  public class DocketsWithScannedImage : DatabaseEntity
  {
      public string  Principal  { get; set; }
      public string FMO { get; set; }
      public string TruckTrailer { get; set; }
      public string DocketCreateDate { get; set; }
      public int? DocketImageStatus { get; set; }
      public string Associated { get; set; }
      public string ProcessedImagePath { get; set; }
      public int LocationID { get; set; }
      public string Location { get; set; }
      public DateTime? UploadDate { get; set; }
      public string DocketNumber { get; set; }
      public string LocationShortName { get; set; }
      public bool IsDelivery { get; set; }
      public int TransportModeId { get; set; }
      public int? PrincipalID { get; set; }

    }

    /// <summary>
    /// A plain record rather than a DatabaseEntity, naming a file at a location; its CreateDate is
    /// non-nullable, so it reads DateTime.MinValue when never set.
    /// </summary>
    public class UnprocessedDocket
    {
        public int LocationID { get; set; }
        public string Location { get; set; }
        public string LocationShortName { get; set; }
        public string FileName { get; set; }
        public DateTime CreateDate { get; set; }
  }




}
