/*
 * Base class for floor-plan shapes drawn with SkiaSharp: each element keeps an SKPath, its paints
 * and an array of touch points. Subclasses build the path in RedrawPath and can add extra drawing
 * in Decorate. Redraw rebuilds the path and paints the touch points, while Draw only renders the
 * current path. Static helpers adapt fixed distances to a view matrix.
 */
using Pelsaza.Organizer.Utils;
using SkiaSharp;
using System;

namespace Pelsaza.Organizer.ViewModels.FloorPlan
{
    public abstract class BaseFloorPlanElement
    {
        /// <summary>
        /// Base sizes for the grid, containment and snapping, always passed through
        /// GeometricUtils.CalculateTransformationDistance with the current matrix by the Get
        /// helpers below.
        /// </summary>
        private const short GridSquareSize = 60;
        private const short ContainmentDistance = 50;
        private const short SnapDistance = 25;

        public BaseFloorPlanElement()
        {
            Path = new SKPath();
            Priority = 10;
        }

        public virtual SKPaint DefaultPaint { get; } = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.StrokeAndFill,
            Color = SKColors.Black,
            StrokeWidth = 5,
        };

        /// <summary>
        /// One label paint for each element, shared by every Draw call.
        /// </summary>
        public SKPaint LabelPaint { get; } = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.StrokeAndFill,
            Color = SKColors.Black,
            StrokeWidth = 1,
            TextSize = 20,
        };

        public int Priority { get; set; }

        public SKPath Path { get; set; }

        public TouchPoint[] TouchPoints { get; set; }

        public void Draw(SKCanvas canvas)
        {
            canvas.DrawPath(Path, DefaultPaint);
            Decorate(canvas);
        }

        protected virtual void Decorate(SKCanvas canvas)
        {
        }

        public void Redraw(SKCanvas canvas, SKMatrix matrix)
        {
            // A fresh path is made so shapes from the previous build are not kept; TouchPoints
            // must already be set, since iterating a null array throws.
            Path = new SKPath();

            RedrawPath(canvas);

            foreach (var touchPoint in TouchPoints)
            {
                touchPoint.Paint(canvas, matrix);
            }
        }

        protected abstract void RedrawPath(SKCanvas canvas);

        public abstract bool Contains(SKPoint point, SKMatrix matrix);

        public static float GetSnapDistance(SKMatrix matrix)
        {
            return GeometricUtils.CalculateTransformationDistance(SnapDistance, matrix);
        }

        public static float GetContainmentDistance(SKMatrix matrix)
        {
            return GeometricUtils.CalculateTransformationDistance(ContainmentDistance, matrix);
        }

        public static float GetGridSquareSize(SKMatrix matrix)
        {
            return GeometricUtils.CalculateTransformationDistance(GridSquareSize, matrix);
        }

        protected TouchPoint[] CreateTouchPoints(int number, SKPoint startPoint, float size = 100, bool isTilted = false, bool textObjects = false)
        {
            var touchPoints = new TouchPoint[number];

            for (var i = 0; i < number; i++)
            {
                // A start point of (0,0) counts as unset and becomes (100,100).
                var x = startPoint == default(SKPoint) ? 100 : startPoint.X;
                var y = startPoint == default(SKPoint) ? 100 : startPoint.Y;

                // Points are 2*size apart along x, and when tilted only index 1 moves by 3*size in
                // y. Example: number 2, unset start, size 100 gives (100,100) and (300,100), or
                // (300,400) when tilted.
                var xCoordinate = x + (2 * size * i);
                var yCoordinate = y + (isTilted ? (i == 1 ? 3 * size : 0) : 0);

                var touchPoint = new TouchPoint
                {
                    Center = new SKPoint(xCoordinate, yCoordinate),
                    ParentElement = this,
                };

                // Unless textObjects is set, the order is reversed, so index 0 holds the last
                // point laid out.
                touchPoints[textObjects ? i : number - i - 1] = touchPoint;
            }

            return touchPoints;
        }

        /// <summary>
        /// Returns the direction from (x1,y1) to (x2,y2) in degrees from 0 up to 360; a vertical
        /// segment gives 90 when y grows and 270 otherwise, also for two equal points.
        /// </summary>
        protected double AngleFromHorizon(float x1, float y1, float x2, float y2)
        {
            double angle;

            if (x2 - x1 == 0)
            {
                if (y2 > y1)
                {
                    angle = 90;
                }
                else
                {
                    angle = 270;
                }
            }
            else
            {
                angle = Math.Atan((y2 - y1) / (x2 - x1)) * (180 / Math.PI);

                // Atan only spans -90 to 90, so quadrants are corrected: (-1,1) gives -45+180=135,
                // (-1,-1) gives 45+180=225, and (1,-1) gives -45+180-180=-45, wrapped to 315.
                if (x2 - x1 < 0 || y2 - y1 < 0)
                {
                    angle += 180;
                }

                if (x2 - x1 > 0 && y2 - y1 < 0)
                {
                    angle -= 180;
                }

                if (angle < 0)
                {
                    angle += 360;
                }
            }

            return angle;
        }

        /// <summary>
        /// The base element returns (0,0); subclasses may override it.
        /// </summary>
        internal virtual SKPoint ShouldSnap(SKPoint point, SKMatrix matrix)
        {
            return default(SKPoint);
        }

        internal virtual bool IsSnapableElement()
        {
            return true;
        }
    }
}
