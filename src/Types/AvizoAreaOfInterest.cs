/*
 * Holds an area's centre, three of its corners and its rotation as stage-relative offsets, and
 * computes an approximate area.
 */
using System;
using Fei.Applications.Perseus.Base.Types;
using Fei.Types;

namespace Maps.Avizo.Common.Types
{
    public class AvizoAreaOfInterest
    {
        public PointLength Center { get; set; }
        public PointLength CornerTopRight { get; set; }
        public PointLength CornerBottomRight { get; set; }
        public PointLength CornerTopLeft { get; set; }
        public Fei.Types.Angle Rotation { get; set; }

        /// <summary>
        /// Uses the top-left to bottom-right diagonal as the x and y extents, for example (0,4) and
        /// (3,0) give 12. That equals the true area only for an unrotated rectangle.
        /// </summary>
        public double GetArea(LinearUnit unit)
        {
            PointLength sizePt = CornerTopLeft - CornerBottomRight;
            return Math.Abs(sizePt.X.GetValue(unit) * sizePt.Y.GetValue(unit));
        }
    }
}
