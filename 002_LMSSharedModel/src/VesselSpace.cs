/*
 * Vessel space data: a space row with hatch, level, bale, stow factor and optional size, the lot
 * planned for a hatch, and default heights and lengths.
 */
using LMSShared.Classes;

namespace LMSShared.Model
{
    public class VesselSpace : DatabaseEntity
    {
        public int VesselID { get; set; }
        public string Hatch { get; set; }
        public string Level { get; set; }
        public int Bale { get; set; }
        public decimal Stow_factor { get; set; }
        public decimal? Height { get; set; }
        public decimal? Length { get; set; }
    }

    public class PlannedHatchesLot : DatabaseEntity
    {
        public string Hatch { get; set; }
        public string LotNumber { get; set; }
        public int LotID { get; set; }
    }

    public class VesselSpaceDefaultDimensions
    {
        /// <summary>
        /// These are plain public decimal fields that start at zero until assigned.
        /// </summary>
        public decimal DefaultDeckHeight;
        public decimal DefaultDeckLength;
        public decimal DefaultHoldHeight;
        public decimal DefaultHoldLength;
    }
}
