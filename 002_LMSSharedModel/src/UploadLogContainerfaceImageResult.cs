/*
 * Nullable public fields returned by an image upload: code, new image ID, container status.
 */
namespace LMSShared.Model
{
    public class UploadLogContainerfaceImageResult
    {
        public int? ReturnCode;
        public int? NewLogImageId;
        public int? ContainerStatusID;
    }

}
