/*
 * Floor-plan room drawn as an axis-aligned rectangle whose opposite corners are its two touch
 * points. Touch tests grow the rectangle and intersect it with a circle around the touch, so any
 * point inside the room or near its outline counts. Snapping pulls a point onto an edge line when
 * within the snap distance of it, and onto a corner when near two edges at once.
 */
using Pelsaza.Organizer.Utils;
using SkiaSharp;
using System;
using System.Linq;

namespace Pelsaza.Organizer.ViewModels.FloorPlan.Impl
{
    public class Room : BaseFloorPlanElement
    {
        public Room() : base()
        {
            this.Priority = 0;
        }
        public Room(SKPoint startPoint) : base()
        {
            TouchPoints = CreateTouchPoints(2, startPoint, 10, true, false);
            this.Priority = 0;
        }
        public override SKPaint DefaultPaint
        {
            get
            {
                // A new paint is built on each read.
                return new()
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 5
                };
            }
        }

        protected override void RedrawPath(SKCanvas canvas)
        {
            Path.MoveTo(TouchPoints[0].Center);
            Path.AddRect(new SKRect(TouchPoints[0].Center.X, TouchPoints[0].Center.Y, TouchPoints[1].Center.X, TouchPoints[1].Center.Y));
        }

        protected override void Decorate(SKCanvas canvas)
        {
        }

        public override bool Contains(SKPoint point, SKMatrix matrix)
        {
            float containmentRadius = GetContainmentDistance(matrix);
            // Min and Max normalise the corners, so a room dragged up or left still gives Left ≤
            // Right and Top ≤ Bottom.
            SKRect rect = new SKRect(Math.Min(TouchPoints[0].Center.X, TouchPoints[1].Center.X),
                                                    Math.Min(TouchPoints[0].Center.Y, TouchPoints[1].Center.Y),
                                                    Math.Max(TouchPoints[0].Center.X, TouchPoints[1].Center.X),
                                                    Math.Max(TouchPoints[0].Center.Y, TouchPoints[1].Center.Y));

            // Grows the rectangle by half the radius on every side and rounds each edge up to
            // whole units for the integer region; e.g. edges 0 and 100 with radius 10 become −5
            // and 105.
            SKRectI probeRect = new SKRectI
            {
                Left = (int)Math.Ceiling(rect.Left - containmentRadius / 2),
                Right = (int)Math.Ceiling(rect.Right + containmentRadius / 2),
                Top = (int)Math.Ceiling(rect.Top - containmentRadius / 2),
                Bottom = (int)Math.Ceiling(rect.Bottom + containmentRadius / 2),
            };
            using SKRegion firstRegion = new SKRegion();
            firstRegion.SetRect(probeRect);

            using SKPath probePath = new SKPath();
            probePath.AddCircle(point.X, point.Y, containmentRadius);
            using SKRegion secondRegion = new SKRegion();
            secondRegion.SetPath(probePath);
            // The region is the whole filled rectangle, so a tap anywhere inside counts; from
            // outside, a point at (110, 50) with radius 10 reaches back to x = 100, past the edge
            // at 105, and hits.
            return firstRegion.Intersects(secondRegion);
        }
        /// <summary>
        /// True when coord lies within snapDistance of testCoord and spanCoord, on the other axis,
        /// within the span from tlCoord to brCoord, widened by snapDistance.
        /// </summary>
        private bool ShouldSnapToAxis(float coord, float testCoord, float spanCoord, float tlCoord, float brCoord, float snapDistance)
        {
            return (testCoord - snapDistance <= coord && coord <= testCoord + snapDistance) &&
                (tlCoord - snapDistance <= spanCoord && spanCoord <= brCoord + snapDistance);
        }
        internal override SKPoint ShouldSnap(SKPoint point, SKMatrix matrix)
        {
            float snapDistance = GetSnapDistance(matrix);
            SKPoint topLeft = new SKPoint(Math.Min(TouchPoints[0].Center.X, TouchPoints[1].Center.X), Math.Min(TouchPoints[0].Center.Y, TouchPoints[1].Center.Y));
            SKPoint bottomRight = new SKPoint(Math.Max(TouchPoints[0].Center.X, TouchPoints[1].Center.X), Math.Max(TouchPoints[0].Center.Y, TouchPoints[1].Center.Y));

            // Left and right test X against the vertical edges while Y must lie within their span;
            // up and down swap the axes.
            bool shouldSnapLeft = ShouldSnapToAxis(point.X, topLeft.X, point.Y, topLeft.Y, bottomRight.Y, snapDistance);
            bool shouldSnapRight = ShouldSnapToAxis(point.X, bottomRight.X, point.Y, topLeft.Y, bottomRight.Y, snapDistance);
            bool shouldSnapUp = ShouldSnapToAxis(point.Y, topLeft.Y, point.X, topLeft.X, bottomRight.X, snapDistance);
            bool shouldSnapDown = ShouldSnapToAxis(point.Y, bottomRight.Y, point.X, topLeft.X, bottomRight.X, snapDistance);
            if (shouldSnapLeft || shouldSnapRight || shouldSnapUp || shouldSnapDown)
            {
                return new SKPoint()
                {
                    X = shouldSnapLeft ? topLeft.X : shouldSnapRight ? bottomRight.X : point.X,
                    Y = shouldSnapUp ? topLeft.Y : shouldSnapDown ? bottomRight.Y : point.Y
                };
            }
            else
            {
                // Returns (0,0), the default SKPoint, when no edge is in range.
                return default;
            }
        }
    }
}
