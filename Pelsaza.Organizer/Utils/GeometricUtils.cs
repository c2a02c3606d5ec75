/*
 * Geometry helpers for canvas hit-testing: distance from a point to a line, and converting a
 * distance through the inverse of a view matrix.
 */
using SkiaSharp;
using System;
using System.Linq;

namespace Pelsaza.Organizer.Utils
{
    public static class GeometricUtils
    {
        public static double DistanceFromPointToLine(SKPoint point, SKPoint[] line, bool infiniteLine = false, float delta = 0)
        {
            SKPoint firstPoint = line[0];
            SKPoint secondPoint = line[1];
            if (!infiniteLine)
            {
                // Outside the segment's bounding box, grown by delta on every side, the point
                // counts as infinitely far; inside it, the perpendicular distance to the infinite
                // line is returned.
                if (point.X > Math.Max(firstPoint.X, secondPoint.X) + delta || point.Y > Math.Max(firstPoint.Y, secondPoint.Y) + delta ||
                    point.X < Math.Min(firstPoint.X, secondPoint.X) - delta || point.Y < Math.Min(firstPoint.Y, secondPoint.Y) - delta)
                {
                    return double.MaxValue;
                }
            }
            // Cross product over segment length, e.g. line (0,0)-(4,0) and point (2,3): |4·(0−3) −
            // (0−2)·0| / 4 = 3.
            return Math.Abs((secondPoint.X - firstPoint.X) * (firstPoint.Y - point.Y) - (firstPoint.X - point.X) * (secondPoint.Y - firstPoint.Y)) /
    Math.Sqrt(Math.Pow(secondPoint.X - firstPoint.X, 2) + Math.Pow(secondPoint.Y - firstPoint.Y, 2));
        }

        public static float CalculateTransformationDistance(float distance, SKMatrix matrix)
        {
            if (!matrix.TryInvert(out SKMatrix inverted)) 
            {
                return distance;
            }
            // Translation cancels in the difference; for a pure scale of 2, a distance of 10 maps
            // to 5.
            return (inverted.MapPoint(new SKPoint(distance, 0)) - inverted.MapPoint(new SKPoint(0, distance))).X;
        }
    }
}
