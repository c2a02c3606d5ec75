/*
 * Draws a door from a two-point threshold line. A dotted quarter-circle swing, with a radius equal
 * to the threshold length, is centred on the first point, and a leaf line runs to the swing's end.
 * Hit-testing uses the swing path rebuilt on each Decorate rather than the threshold line.
 */
namespace Pelsaza.Organizer.ViewModels.FloorPlan.Impl
{
    using Pelsaza.Organizer.ViewModels.FloorPlan;
    using SkiaSharp;

    public class Door : BaseFloorPlanElement
    {
        /// <summary>
        /// Drawn first, at 8 wide; WhitePaint at 4 wide then covers its middle, leaving a hollow,
        /// outlined threshold.
        /// </summary>
        public SKPaint ThresholdPaint { get; } = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.StrokeAndFill,
            Color = SKColors.Black,
            StrokeWidth = 8
        };

        public SKPaint WhitePaint { get; } = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.StrokeAndFill,
            Color = SKColors.White,
            StrokeWidth = 4
        };

        /// <summary>
        /// Replaced on every Decorate, with the previous path disposed; Contains tests taps against
        /// it.
        /// </summary>
        public SKPath ArcPath { get; set; }

        /// <summary>
        /// Created once per door and shared by every redraw, like the other paints.
        /// </summary>
        private SKPaint DottedStrokePaint = new SKPaint()
        {
            IsAntialias = true,
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Black,
            StrokeWidth = 3,
            PathEffect = SKPathEffect.CreateDash(new float[] { 7, 7 }, 0)
        };

        public Door()
        {
        }

        public Door(SKPoint startPoint)
        {
            // Two touch points, which are the ends of the threshold.
            this.TouchPoints = this.CreateTouchPoints(2, startPoint, 10, isTilted: false);
        }

        protected override void RedrawPath(SKCanvas canvas)
        {
            this.Path.MoveTo(this.TouchPoints[0].Center);
            this.Path.LineTo(this.TouchPoints[1].Center);
        }

        protected override void Decorate(SKCanvas canvas)
        {
            // GetLine returns the two end points of the single-segment path that RedrawPath built.
            var a = this.Path.GetLine()[0];
            var b = this.Path.GetLine()[1];

            using var pathMeasure = new SKPathMeasure(this.Path, false, 1);
            // The threshold length becomes the swing radius. For example, a = (0, 0) and b = (30,
            // 40) give a length of 50 and an arc rectangle of (-50, -50, 50, 50).
            var length = pathMeasure.Length;

            var arcRect = new SKRect(a.X - length, a.Y - length, a.X + length, a.Y + length);
            this.ArcPath?.Dispose();
            this.ArcPath = new SKPath();
            var horizonAngle = AngleFromHorizon(a.X, a.Y, b.X, b.Y);
            this.ArcPath.MoveTo(a);
            // With forceMoveTo false, ArcTo first joins a to the arc's start, so the path outlines
            // a 90-degree wedge around a.
            this.ArcPath.ArcTo(arcRect, (float)horizonAngle, 90, false);

            canvas.DrawPath(this.ArcPath, this.DottedStrokePaint);
            canvas.DrawLine(a, b, this.ThresholdPaint);
            canvas.DrawLine(a, b, this.WhitePaint);
            // The leaf runs from the hinge point a to the end of the swing.
            canvas.DrawLine(a, this.ArcPath.LastPoint, this.DefaultPaint);
        }

        /// <summary>
        /// Uses ArcPath, so taps inside the swing wedge select the door.
        /// </summary>
        public override bool Contains(SKPoint point, SKMatrix matrix)
        {
            using var region = new SKRegion();
            region.SetPath(this.ArcPath);

            using var pointPath = new SKPath();
            pointPath.AddCircle(point.X, point.Y, GetContainmentDistance(matrix), SKPathDirection.Clockwise);

            using var pointRegion = new SKRegion();
            pointRegion.SetPath(pointPath);

            return region.Intersects(pointRegion);
        }
    }
}
