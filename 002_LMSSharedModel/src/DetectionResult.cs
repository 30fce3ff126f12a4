/*
 * Describes object-detection output: a collection of results, each with a count, an error flag and
 * message, and axis-aligned boxes. DetectionBox.GetOverlap compares two boxes but never writes
 * IsDuplicate, which is set only by callers.
 */
using System;
using System.Linq;

namespace LMSShared.Model
{
    public class DetectionResult
    {
        public int detectionCount { get; set; }

        public bool isError { get; set; }

        public String errorMessage { get; set; }

        public DetectionBox[] detectionBoxes { get; set; }
    }

    public class DetectionBox
    {
        public double minX { get; set; }
        public double minY { get; set; }
        public double maxX { get; set; }
        public double maxY { get; set; }
        public bool IsDuplicate { get; set; }

        /// <summary>
        /// Returns the overlap area divided by the smaller box's area, from 0 to 1. For example, A
        /// 0..10 by 0..10 and B 5..15 by 0..10 overlap 5 by 10 = 50 over 100, giving 0.5, and a box
        /// wholly inside another gives 1. A null argument gives 0.
        /// </summary>
        public double GetOverlap(DetectionBox box2)
        {
            double overlap = 0.0;
            if (box2 != null)
            {
                double box1MinX = minX;
                double box1MaxX = maxX;
                // Swapping reversed edges lets corners be given in either order; the same is done
                // for each axis of both boxes.
                if (maxX < minX)
                {
                    box1MinX = maxX;
                    box1MaxX = minX;
                }

                double box1MinY = minY;
                double box1MaxY = maxY;
                if (maxY < minY)
                {
                    box1MinY = maxY;
                    box1MaxY = minY;
                }

                double box2MinX = box2.minX;
                double box2MaxX = box2.maxX;
                if (box2.maxX < box2.minX)
                {
                    box2MinX = box2.maxX;
                    box2MaxX = box2.minX;
                }

                double box2MinY = box2.minY;
                double box2MaxY = box2.maxY;
                if (box2.maxY < box2.minY)
                {
                    box2MinY = box2.maxY;
                    box2MaxY = box2.minY;
                }

                // The tests are strict, so boxes sharing only an edge count as disjoint and give
                // 0.
                if (!(box1MinX >= box2MaxX ||
                    box1MaxX <= box2MinX ||
                    box1MinY >= box2MaxY ||
                    box1MaxY <= box2MinY))
                {
                    // Boxes overlap, calculate overlap area
                    // Use the smallest dim since we want to know how much of a smaller box overlaps
                    double minWidth = Math.Min(box1MaxX, box2MaxX) - Math.Max(box1MinX, box2MinX);
                    double minHeight = Math.Min(box1MaxY, box2MaxY) - Math.Max(box1MinY, box2MinY);
                    double overlapArea = minWidth * minHeight;

                    // Area of the smaller of the two boxes
                    double smallerArea = Math.Min((box1MaxX - box1MinX) * (box1MaxY - box1MinY), (box2MaxX - box2MinX) * (box2MaxY - box2MinY));

                    // A zero-width or zero-height box can pass the test above, so this guard
                    // leaves overlap at 0 instead of dividing by zero.
                    if (smallerArea != 0)
                        overlap = overlapArea/smallerArea;
                }
            }
            return overlap;
        }
    }

    public class DetectionResultCollection
    {
        public bool isError { get; set; }

        public String errorMessage { get; set; }

        public DetectionResult[] predictions { get; set; }
    }
}
