/*
 * Draws a curved stroke as a quadratic curve through three movable touch points. RedrawPath builds
 * the curve, and Contains uses the path's region to hit-test taps at a matrix-dependent distance.
 */
namespace Pelsaza.Organizer.ViewModels.FloorPlan.Impl
{
    using Pelsaza.Organizer.ViewModels.FloorPlan;
    using SkiaSharp;

    public class Arc : BaseFloorPlanElement
    {
        public Arc()
        {
            // Priority 0 puts arcs below elements with higher priority, both when drawing and when
            // selecting.
            this.Priority = 0;
        }

        public Arc(SKPoint startPoint)
        {
            // Three touch points, which give the curve's start, control and end.
            this.TouchPoints = this.CreateTouchPoints(3, startPoint, 10, isTilted: true, textObjects: false);
            this.Priority = 0;
        }

        /// <summary>
        /// Expression-bodied, so each access creates a new SKPaint.
        /// </summary>
        public override SKPaint DefaultPaint => new SKPaint()
        {
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Black,
            StrokeWidth = 5
        };

        protected override void RedrawPath(SKCanvas canvas)
        {
            this.Path.MoveTo(this.TouchPoints[0].Center);
            // Point 1 is only the control point: the curve passes through points 0 and 2 and bends
            // toward 1 without reaching it.
            this.Path.QuadTo(this.TouchPoints[1].Center, this.TouchPoints[2].Center);
        }

        protected override void Decorate(SKCanvas canvas)
        {
        }

        /// <summary>
        /// A tap counts when a circle of the containment radius around it overlaps the region built
        /// from the curve's path.
        /// </summary>
        public override bool Contains(SKPoint point, SKMatrix matrix)
        {
            using var region = new SKRegion();
            region.SetPath(this.Path);

            using var pointPath = new SKPath();
            pointPath.AddCircle(point.X, point.Y, GetContainmentDistance(matrix), SKPathDirection.Clockwise);

            using var pointRegion = new SKRegion();
            pointRegion.SetPath(pointPath);

            return region.Intersects(pointRegion);
        }
    }
}
