/*
 * Draws a cabinet as a rectangle spanned by two corner touch points, crossed by both diagonals.
 * Taps are hit-tested against the filled rectangle widened by a matrix-dependent distance.
 */
namespace Pelsaza.Organizer.ViewModels.FloorPlan.Impl
{
    using Pelsaza.Organizer.ViewModels.FloorPlan;
    using SkiaSharp;

    public class Cabinet : BaseFloorPlanElement
    {
        public Cabinet()
        {
        }

        public Cabinet(SKPoint startPoint)
        {
            // The two touch points are opposite corners of the rectangle.
            this.TouchPoints = this.CreateTouchPoints(2, startPoint, 10, isTilted: true);
        }

        /// <summary>
        /// Initialised once per cabinet. The alpha of 100 draws the outline and the cross
        /// semi-transparent.
        /// </summary>
        public override SKPaint DefaultPaint { get; } = new SKPaint()
        {
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Black.WithAlpha(100),
            StrokeWidth = 2
        };

        protected override void RedrawPath(SKCanvas canvas)
        {
            this.Path.MoveTo(this.TouchPoints[0].Center);
            // Point 0 gives left and top, and point 1 gives right and bottom, as SKRect's
            // constructor takes them.
            this.Path.AddRect(new SKRect(this.TouchPoints[0].Center.X, this.TouchPoints[0].Center.Y, this.TouchPoints[1].Center.X, this.TouchPoints[1].Center.Y), SKPathDirection.Clockwise);
        }

        protected override void Decorate(SKCanvas canvas)
        {
            // Draws the two diagonals of the path's rectangle, forming an X inside it.
            canvas.DrawLine(new SKPoint(this.Path.GetRect().Left, this.Path.GetRect().Top), new SKPoint(this.Path.GetRect().Right, this.Path.GetRect().Bottom), this.DefaultPaint);
            canvas.DrawLine(new SKPoint(this.Path.GetRect().Right, this.Path.GetRect().Top), new SKPoint(this.Path.GetRect().Left, this.Path.GetRect().Bottom), this.DefaultPaint);
        }

        /// <summary>
        /// The region is filled, so a tap anywhere inside the rectangle, or within the circle's
        /// radius of it, selects the cabinet.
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
