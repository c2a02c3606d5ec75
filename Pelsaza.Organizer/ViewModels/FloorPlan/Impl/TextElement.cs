/*
 * Floor-plan element that writes its text along a line between two touch points, scaling the font
 * with the line's length, while the line itself uses a transparent paint. It is hit-tested as a
 * widened segment and reports itself as not snappable.
 */
using Pelsaza.Organizer.Utils;
using SkiaSharp;

namespace Pelsaza.Organizer.ViewModels.FloorPlan.Impl
{
    public class TextElement : BaseFloorPlanElement
    {
        /// <summary>
        /// Width of the text at TextSize 20, measured once in the constructor and used as the
        /// reference for later scaling.
        /// </summary>
        readonly float baseTextWidth;
        public override SKPaint DefaultPaint =>
            new()
            {
                Style = SKPaintStyle.StrokeAndFill,
                Color = SKColors.Transparent,
            };

        public SKPaint TextPaint { get; } = new SKPaint()
        {
            IsAntialias = true,
            Style = SKPaintStyle.StrokeAndFill,
            Color = SKColors.Black,
            StrokeWidth = 2,
            TextSize = 20
        };

        public string Text { get; set; }

        public TextElement()
        {
        }

        public TextElement(SKPoint startPoint, string text)
        {
            Text = text;
            baseTextWidth = TextPaint.MeasureText(Text);
            TouchPoints = CreateTouchPoints(2, startPoint, 100, false, true);
        }

        protected override void RedrawPath(SKCanvas canvas)
        {
            Path.MoveTo(TouchPoints[0].Center);
            Path.LineTo(TouchPoints[1].Center);
        }

        protected override void Decorate(SKCanvas canvas)
        {
            SKPathMeasure measure = new SKPathMeasure(Path);
            // Text width grows in step with size, so the text always spans half the line: 80 wide
            // at size 20, a 160-long line gives size 20, width 80 and offset (160 − 80)/2 = 40.
            TextPaint.TextSize = (measure.Length / baseTextWidth) * 10;
            canvas.DrawTextOnPath(Text, Path, (measure.Length - TextPaint.MeasureText(Text)) / 2, 0, TextPaint);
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
                return GeometricUtils.DistanceFromPointToLine(point, line, false, containmentRadius) <= containmentRadius;
            }
        }

        internal override bool IsSnapableElement()
        {
            return false;
        }
    }
}
