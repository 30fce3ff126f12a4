/*
 * Extends LotPartial with an optional LotTargetWarnVol and LotStatus text.
 */
namespace LMSShared.Model
{
    public class LotAnalysisData : LotPartial
    {
        public int? LotTargetWarnVol { get; set; }
        public string LotStatus { get; set; }
    }
}
