/*
 * Turns a drawing tool into a new floor-plan element placed at the start point. The text argument
 * reaches only the text and measurement elements and is ignored for every other tool, and a tool
 * without a case throws ArgumentException.
 */
using Pelsaza.Organizer.ViewModels.FloorPlan.Impl;
using SkiaSharp;
using System;

namespace Pelsaza.Organizer.ViewModels.FloorPlan
{
    public static class FloorPlanElementFactory
    {
        public static BaseFloorPlanElement Create(Tool toolType, SKPoint startPoint, string text = null)
        {
            switch (toolType)
            {
                case Tool.Arcs:
                    return new Impl.Arc(startPoint);
                case Tool.Cabinets:
                    return new Cabinet(startPoint);
                case Tool.Doors:
                    return new Impl.Door(startPoint);
                case Tool.Rooms:
                    return new Room(startPoint);
                case Tool.Walls:
                    return new Wall(startPoint);
                case Tool.Windows:
                    return new Impl.Window(startPoint);
                case Tool.Text:
                    return new TextElement(startPoint, text);
                case Tool.Measurement:
                    return new Measurement(startPoint, text);
                default:
                    throw new ArgumentException("Unknown toolType");
            }
        }
    }
}
