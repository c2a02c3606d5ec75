/*
 * Floor-plan wall drawn as a plain line between two touch points, with no decoration. Hit-testing
 * treats it as a widened segment. Snapping moves a nearby point onto an end of the wall when
 * within the snap distance of it, or else onto the foot of the perpendicular if that falls on the
 * segment.
 */
using System;
using Pelsaza.Organizer.Utils;
using SkiaSharp;
namespace Pelsaza.Organizer.ViewModels.FloorPlan.Impl
{
    public class Wall : BaseFloorPlanElement
    {
        public Wall() : base()
        {
            this.Priority = 0;
        }
        public Wall(SKPoint startPoint) : base()
        {
            TouchPoints = CreateTouchPoints(2, startPoint, 10, true, false);
            this.Priority = 0;
        }
        protected override void RedrawPath(SKCanvas canvas)
        {
            Path.MoveTo(TouchPoints[0].Center);
            Path.LineTo(TouchPoints[1].Center);
        }

        protected override void Decorate(SKCanvas canvas)
        {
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
        internal override SKPoint ShouldSnap(SKPoint point, SKMatrix matrix)
        {
            SKPoint[] line = Path.GetLine();
            float snapDistance = GetSnapDistance(matrix);
            if (line is null)
            {
                return default;
            }
            // Distance here is to the infinite line, so points far beyond an end pass this test
            // and are caught by the bounds check on the foot below.
            if (GeometricUtils.DistanceFromPointToLine(point, line, true, 0) > snapDistance)
            {
                return default;
            }
            SKPoint p1 = line[0];
            SKPoint p2 = line[1];

            using SKPath firstPath = new SKPath();
            firstPath.MoveTo(point);
            firstPath.LineTo(p1);
            using SKPathMeasure firstMeasure = new SKPathMeasure(firstPath);
            float firstDist = firstMeasure.Length;
            // Endpoints are checked before the perpendicular foot, and p1 before p2, so near a
            // short wall the first end wins.
            if (firstDist <= snapDistance)
            {
                return p1;
            }
            
            using SKPath secondPath = new SKPath();
            secondPath.MoveTo(point);
            secondPath.LineTo(p2);
            using SKPathMeasure secondMeasure = new SKPathMeasure(secondPath);
            float secondDist = secondMeasure.Length;
            if (secondDist <= snapDistance)
            {
                return p2;
            }

            SKPoint foot = new SKPoint(0, 0);

            if (p1.X == p2.X && p1.Y == p2.Y)
            {
                // Nudging one coordinate keeps udenom non-zero for a zero-length wall.
                p1.X -= 0.00001f;
            }

            float u = (((point.X - p1.X) * (p2.X - p1.X)) + ((point.Y - p1.Y) * (p2.Y - p1.Y)));
            float udenom = (float)(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
            // u is the projection parameter, 0 at p1 and 1 at p2: with p1 (0,0), p2 (100,0) and
            // point (40,3), u = 4000/10000 = 0.4, so the foot is (40,0).
            u = u / udenom;
            foot.X = p1.X + (u * (p2.X - p1.X));
            foot.Y = p1.Y + (u * (p2.Y - p1.Y));

            float minx = Math.Min(p1.X, p2.X);
            float miny = Math.Min(p1.Y, p2.Y);
            float maxx = Math.Max(p1.X, p2.X);
            float maxy = Math.Max(p1.Y, p2.Y);

            // The foot is kept only inside the segment's bounding box; point (120,2) on the same
            // wall gives foot (120,0), which is outside, so there is no snap.
            if (foot.X >= minx && foot.X <= maxx && foot.Y >= miny && foot.Y <= maxy)
            {
                return foot;
            }
            else
            {
                return default;
            }
        }
    }
}
