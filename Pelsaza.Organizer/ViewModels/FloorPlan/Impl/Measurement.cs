/*
 * Floor-plan element drawn as a straight line between two touch points, labelled with its text
 * centred along the line and capped with an arrowhead at each end. Hit-testing treats it as a
 * segment widened by a containment radius derived from the view matrix.
 */
using Pelsaza.Organizer.Utils;
using SkiaSharp;
namespace Pelsaza.Organizer.ViewModels.FloorPlan.Impl
{
    public class Measurement : BaseFloorPlanElement
    {
        /// <summary>
        /// One paint instance per element, created once and reused for every barb drawn in
        /// Decorate.
        /// </summary>
        public override SKPaint DefaultPaint { get; } =
            new()
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = SKColors.Black,
                StrokeWidth = 2,
                IsAntialias = true
            };

        public string Text { get; set; }

        public Measurement()
        {
        }

        public Measurement(SKPoint startPoint, string text)
        {
            Text = text;
            TouchPoints = CreateTouchPoints(2, startPoint, 100, false, true);
        }

        protected override void RedrawPath(SKCanvas canvas)
        {
            Path.MoveTo(TouchPoints[0].Center);
            Path.LineTo(TouchPoints[1].Center);
        }

        protected override void Decorate(SKCanvas canvas)
        {
            using SKPathMeasure measure = new SKPathMeasure(Path);
            float vOffset = 10;
            // The horizontal offset centres the label: a 200-long line with 60-wide text starts it
            // at 70; the vertical offset moves it 10 units off the line.
            canvas.DrawTextOnPath(Text, Path, (measure.Length - LabelPaint.MeasureText(Text)) / 2, -vOffset, LabelPaint);
            SKPoint[] line = Path.GetLine();
            SKPoint firstPoint = line[0];
            SKPoint secondPoint = line[1];
            float arrowRadius = 20;
            // Squares of half-size 20 around each end; an arc's last point lies on this circle, so
            // every barb is 20 units long.
            SKRect startRect = new(firstPoint.X - arrowRadius, firstPoint.Y - arrowRadius,
                                firstPoint.X + arrowRadius, firstPoint.Y + arrowRadius);
            SKRect endRect = new(secondPoint.X - arrowRadius, secondPoint.Y - arrowRadius,
                                secondPoint.X + arrowRadius, secondPoint.Y + arrowRadius);
            using SKPath arrow = new SKPath();
            var angle = AngleFromHorizon(firstPoint.X, firstPoint.Y, secondPoint.X, secondPoint.Y);
            arrow.MoveTo(secondPoint);
            // LastPoint is the arc's end at angle + sweep; barbs at ±150 degrees around the second
            // point and ±30 degrees around the first give two heads pointing opposite ways.
            arrow.ArcTo(endRect, (float)angle, 150, false);
            canvas.DrawLine(secondPoint, arrow.LastPoint, DefaultPaint);
            arrow.Reset();
            arrow.MoveTo(secondPoint);
            arrow.ArcTo(endRect, (float)angle, -150, false);
            canvas.DrawLine(secondPoint, arrow.LastPoint, DefaultPaint);
            arrow.Reset();
            arrow.MoveTo(firstPoint);
            arrow.ArcTo(startRect, (float)angle, 30, false);
            canvas.DrawLine(firstPoint, arrow.LastPoint, DefaultPaint);
            arrow.Reset();
            arrow.MoveTo(firstPoint);
            arrow.ArcTo(startRect, (float)angle, -30, false);
            canvas.DrawLine(firstPoint, arrow.LastPoint, DefaultPaint);
        }

        public override bool Contains(SKPoint point, SKMatrix matrix)
        {
            SKPoint[] line = Path.GetLine();
            if (line is null)
            {
                return false;
            }
            else
            {
                float containmentRadius = GetContainmentDistance(matrix);
                // The bounding-box margin equals the radius, so a tap just past an end still
                // counts if it is within the radius of the line.
                return GeometricUtils.DistanceFromPointToLine(point, line, false, containmentRadius) <= containmentRadius;
            }
        }
    }
}
