/*
 * A draggable circular handle on a floor-plan element, drawn with SkiaSharp. Touch events come in
 * through ProcessTouchEvent. A press inside the circle starts a drag bound to that touch id, and
 * each move shifts Center by the finger's delta. On every move and on release, ShouldSnap checks
 * the other elements and may pull Center onto a snap point. The constant radius of 70 is passed
 * with the current matrix through GeometricUtils.CalculateTransformationDistance, so drawing and
 * hit testing use the same size.
 */
using System;
using SkiaSharp;
using TouchTracking;
using Pelsaza.Organizer.Utils;
using System.Collections.Generic;
using Pelsaza.Organizer.ViewModels.FloorPlan;

namespace Pelsaza.Organizer
{
    public class TouchPoint
    {
        public BaseFloorPlanElement ParentElement { get; set; }
        public SKPoint Center { get; set; }
        /// <summary>
        /// Alpha 100 of 255 makes the fill semi-transparent.
        /// </summary>
        public SKColor Color { get; set; } = new SKColor(252, 152, 51, 100);   // custom orange

        // For internal usage

        private bool isBeingDragged;
        /// <summary>
        /// Id of the touch that started the drag; moves and releases from any other touch are
        /// ignored.
        /// </summary>
        private long touchId;
        /// <summary>
        /// Last finger location, used to compute the delta for the next event.
        /// </summary>
        private SKPoint previousPoint;
        private const float radius = 70;
        /// <summary>
        /// Reused on every Paint call; only its color is reset each time.
        /// </summary>
        private SKPaint paint = new SKPaint { Style = SkiaSharp.SKPaintStyle.Fill };

        public float GetRadius(SKMatrix matrix)
        {
            return GeometricUtils.CalculateTransformationDistance(radius, matrix);
        }

        public void Paint(SKCanvas canvas, SKMatrix matrix)
        {
            paint.Color = Color;
            canvas.DrawCircle(Center.X, Center.Y, GetRadius(matrix), paint);
        }


        void StartMovement(long id, SKPoint location)
        {
            isBeingDragged = true;
            touchId = id;
            previousPoint = location;
        }

        // Returns true if the circle is touched, false otherwise
        public bool ProcessTouchEvent(long id, TouchActionType type, SKPoint location, List<BaseFloorPlanElement> pathDataList, 
                                        BaseFloorPlanElement selectedElement, SKMatrix matrix, bool newElementCreated)
        {
            bool isTouched = false;
            switch (type)
            {
                case TouchActionType.Pressed:
                    // A second press is ignored while a drag is running, so another finger cannot
                    // take the handle.
                    if (!isBeingDragged && PointInCircle(location, matrix))
                    {
                        StartMovement(id, location);
                    }
                    break;

                case TouchActionType.Moved:
                    // A freshly created element starts dragging on a move even without a press
                    // inside the circle.
                    if (newElementCreated)
                    {
                        StartMovement(id, location);
                    }
                    if (isBeingDragged && touchId == id)
                    {
                        // For example, previousPoint (10,10) and location (15,12) move Center by
                        // (5,2).
                        Center += location - previousPoint;

                        SKPoint snapLocation = ShouldSnap(Center, pathDataList, selectedElement, matrix, ParentElement);
                        if (snapLocation != default(SKPoint))
                        {
                            // previousPoint moves by the snap's shift, so the next delta keeps the
                            // finger's grab offset and the handle sticks to the snapped spot until
                            // the finger moves on.
                            previousPoint = location + (snapLocation - Center);
                            Center = snapLocation;
                        }
                        else
                        {
                            previousPoint = location;
                        }
                        isTouched = true;
                    }
                    break;

                case TouchActionType.Released:
                    if (isBeingDragged && touchId == id)
                    {
                        // Applies the final delta and snap; previousPoint is left unchanged
                        // because the drag ends here.
                        Center += location - previousPoint;

                        SKPoint newLocation = ShouldSnap(Center, pathDataList, selectedElement, matrix, ParentElement);
                        if (newLocation != default(SKPoint))
                        {
                            Center = newLocation;
                        }

                        isBeingDragged = false;
                        isTouched = true;
                    }
                    break;

                case TouchActionType.Cancelled:
                    // Ends the drag without moving Center.
                    isBeingDragged = false;
                    break;
            }
            return isTouched;
        }


        bool PointInCircle(SKPoint pt, SKMatrix matrix)
        {
            // Compares squared distances to avoid a square root; a point exactly on the edge
            // counts as outside.
            return (Math.Pow(pt.X - Center.X, 2) +
                    Math.Pow(pt.Y - Center.Y, 2)) < (GetRadius(matrix) * GetRadius(matrix));
        }

        /// <summary>
        /// Returns default(SKPoint) to mean no snap. It does so right away when the parent exists
        /// but cannot snap, and it skips selectedElement. A snap that changes both axes wins at
        /// once; otherwise an x from one element and a y from another are combined.
        /// </summary>
        public static SKPoint ShouldSnap(SKPoint location, List<BaseFloorPlanElement> pathDataList, BaseFloorPlanElement selectedElement, SKMatrix matrix, BaseFloorPlanElement parentElement)
            {
                SKPoint resultPoint = new SKPoint();
                if(parentElement != null && !parentElement.IsSnapableElement())
                {
                    return default(SKPoint);
                }

                float? xResult = default(float?);
                float? yResult = default(float?);

                foreach (BaseFloorPlanElement floorPlanElement in pathDataList)
                {
                    if(floorPlanElement != selectedElement)
                    {
                        SKPoint snapPoint = floorPlanElement.ShouldSnap(location, matrix);
                        if(snapPoint != default(SKPoint))
                        {
                            // For example, location (5,5), element A snapping to (8,5) and element
                            // B snapping to (5,9) give xResult 8 and yResult 9, so the result is
                            // (8,9).
                            if(snapPoint.X != location.X && snapPoint.Y != location.Y)
                            {
                                return snapPoint;
                            }
                            else if(snapPoint.X != location.X)
                            {
                                xResult = snapPoint.X;
                            }
                            else if(snapPoint.Y != location.Y)
                            {
                                yResult = snapPoint.Y;
                            }
                            resultPoint = snapPoint;
                        }
                    }
                }

                if(xResult != null && yResult != null)
                {
                    return new SKPoint((float)xResult, (float)yResult);
                }

                // When only one axis snapped, this returns the last snap point found; when nothing
                // snapped, it returns default.
                return resultPoint;
            }
    }
}
