/*
 * Links a log image to a vessel lift, using public fields rather than properties.
 */
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class UploadLogLiftImage : DatabaseEntity
    {
        public int? LogImageId;
        public int? VesselLiftId;
        public bool IsLogcountFromImage;
    }
}
