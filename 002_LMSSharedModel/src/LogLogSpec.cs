/*
 * Pairs a nullable log id with a nullable log spec id, held as public fields rather than
 * properties.
 */
namespace LMSShared.Model
{
    public class LogLogSpec
    {
        public int? LogID;
        public int? LogSpecId;
    }
}
