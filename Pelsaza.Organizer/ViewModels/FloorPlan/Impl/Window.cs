/*
 * Floor-plan window drawn as a line between two touch points and decorated with a narrower white
 * stroke over the path; it is hit-tested as a widened segment.
 */
using Pelsaza.Organizer.Utils;
using SkiaSharp;

namespace Pelsaza.Organizer.ViewModels.FloorPlan.Impl
{
    public class Window : BaseFloorPlanElement
    {
        public Window() : base()
        {
        }
        public Window(SKPoint startPoint) : base()
        {
            // Unlike Wall and Room, neither constructor sets Priority.
            TouchPoints = CreateTouchPoints(2, startPoint, 10, false, false);
        }

        /// <summary>
        /// 8 wide black against the 4-wide white of WhitePaint: where both are drawn, a 2-unit
        /// black border shows on each side of a white core.
        /// </summary>
        public override SKPaint DefaultPaint
        {
            get
            {
                return new()
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = SKColors.Black,
                    StrokeWidth = 8
                };
            }
        }
        public SKPaint WhitePaint
        {
            get
            {
                return new()
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = SKColors.White,
                    StrokeWidth = 4
                };
            }
        }
        protected override void RedrawPath(SKCanvas canvas)
        {
            Path.MoveTo(TouchPoints[0].Center);
            Path.LineTo(TouchPoints[1].Center);
        }

        protected override void Decorate(SKCanvas canvas)
        {
            canvas.DrawPath(Path, WhitePaint);
        }

        /// <summary>
        /// Same test as Wall and Measurement: within the containment radius of the line and inside
        /// its bounding box grown by that radius.
        /// </summary>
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
    }
}
