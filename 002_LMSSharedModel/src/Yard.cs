/*
 * Defines three yard shapes. Yard is an editable record whose YardName and OffPort setters flag it
 * through the base class's Changed property. YardElementModel places a row, note or obstacle on a
 * drawing canvas, with optional map coordinates. YardsRowsWithJobPhyto is a flat row listing with
 * phyto and docket-check status text and has no base class.
 */
namespace LMSShared.Model
{
    public class Yard : DatabaseEntity
    {
        private string _YardName;
        private bool _OffPort;
        /// <summary>
        /// Sets Changed and raises a notice only when the name really differs, so assigning the
        /// same name again leaves Changed as it was.
        /// </summary>
        public string YardName
        {
            get { return _YardName; }
            set
            {
                if (_YardName != value)
                {
                    _YardName = value;
                    Changed = true;
                    OnPropertyChanged("YardName");
                }
            }
        }

        public int LocationID { get; set; }
        public string Location { get; set; }
        public bool? Deletable { get; set; }
        public int LogSpecificationID { get; set; }
        public string LinkedLogspecs { get; set; }
        /// <summary>
        /// Unlike YardName, a change here sets Changed but raises no property notice.
        /// </summary>
        public bool OffPort
        {
            get { return _OffPort; }
            set
            {
                if (_OffPort != value)
                {
                    _OffPort = value;
                    Changed = true;
                }
            }
        }
    }

    /// <summary>
    /// Most sizes and positions are nullable, so an element can lack them; CanvasX, CanvasY and
    /// RowRotationAngle always have a value, 0 by default.
    /// </summary>
    public class YardElementModel : DatabaseEntity
    {
        public int YardID { get; set; }
        public int? RowID { get; set; }
        public double? RowLength { get; set; }
        public double? UsedRowLength { get; set; }
        public string NoteText { get; set; }
        public double CanvasX { get; set; }
        public double CanvasY { get; set; }
        public string ObstacleType { get; set; }
        public string ObstacleName { get; set; }
        public string ObstacleBgColor { get; set; }
        public double? ObstacleWidth { get; set; }
        public double? ObstacleHeight { get; set; }
        public double RowRotationAngle { get; set; }
        public bool ObstacleLocked { get; set; }
        public bool ObstacleNameHidden { get; set; }
        public int LocationID { get; set; }
        public string YardName { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? CanvasPointX { get; set; }
        public double? CanvasPointY { get; set; }
        public int? Sequence { get; set; }
        public int? RotationAngle { get; set; }
    }

    /// <summary>
    /// Not a DatabaseEntity, so it carries none of that base class's members, such as Changed or
    /// OnPropertyChanged.
    /// </summary>
    public class YardsRowsWithJobPhyto
    {
        public int RowID { get; set; }
        public int YardID { get; set; }
        public int LocationID { get; set; }
        public int LogSpecificationID { get; set; }
        public string YardName { get; set; }
        public string RowName { get; set; }
        public bool Open { get; set; }
        public bool Locked { get; set; }
        public int? OrderID { get; set; }
        public string PhytoStatus { get; set; }
        public string DocketCheckStatus { get; set; }
        public string LinkedLogspecs { get; set; }
    }
}
