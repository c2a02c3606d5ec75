/*
 * Checks the floor-plan sketch's geometry: distance helpers, which touches each element accepts,
 * snap targets, touch manipulation matrices and the marks elements paint. Every element is made
 * through the factory, using a tool looked up from its type, and gets its handle positions. It is
 * then drawn once onto a 600×600 white bitmap, so its paths exist before any hit or snap test
 * runs. Pixel checks read only the red channel. Tests use the identity matrix unless scale is part
 * of the case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsaza.Organizer.Utils;
using Pelsaza.Organizer.ViewModels.FloorPlan;
using Pelsaza.Organizer.ViewModels.FloorPlan.Impl;
using Pelsaza.Organizer.ViewModels.FloorPlan.Scale;
using SkiaSharp;
using Xunit;

namespace Pelsaza.Organizer.Tests
{
    public class SketchRulesTests
    {
        /// <summary>
        /// Shared identity transform, so hit tests and snaps measure in drawing units with no zoom
        /// or pan.
        /// </summary>
        private static readonly SKMatrix Identity = SKMatrix.CreateIdentity();

        /// <summary>
        /// An element with its handles at the points, drawn once on a white canvas as the sketch
        /// draws the selected element, so its paths are built.
        /// </summary>
        private static (T Element, SKBitmap Picture) Drawn<T>(T element, params SKPoint[] points) where T : BaseFloorPlanElement
        {
            // Points go to handles in order; handles past the last given point keep their current
            // positions, which is how elements made with no points are later reused.
            for (var i = 0; i < points.Length; i++)
            {
                element.TouchPoints[i].Center = points[i];
            }

            var picture = new SKBitmap(600, 600);
            using var canvas = new SKCanvas(picture);
            canvas.Clear(SKColors.White);
            element.Redraw(canvas, Identity);
            // The Redraw above builds the element's paths, and this clear throws away its output,
            // so the returned picture holds only what Draw paints.
            canvas.Clear(SKColors.White);
            element.Draw(canvas);
            return (element, picture);
        }

        /// <summary>
        /// Made with a default position and the text "5 м"; the picture is dropped and only the
        /// element is kept.
        /// </summary>
        private static T Element<T>(params SKPoint[] points) where T : BaseFloorPlanElement =>
            Drawn((T)FloorPlanElementFactory.Create(ToolOf(typeof(T)), default, "5 м"), points).Element;

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for any type outside these eight
        /// entries.
        /// </summary>
        private static Tool ToolOf(Type type) => new Dictionary<Type, Tool>
        {
            [typeof(Room)] = Tool.Rooms, [typeof(Wall)] = Tool.Walls, [typeof(Window)] = Tool.Windows, [typeof(Door)] = Tool.Doors,
            [typeof(Cabinet)] = Tool.Cabinets, [typeof(Arc)] = Tool.Arcs, [typeof(TextElement)] = Tool.Text, [typeof(Measurement)] = Tool.Measurement,
        }[type];

        /// <summary>
        /// On the white background, any mark with red below 128 (black, blue, dark grey) counts as
        /// ink.
        /// </summary>
        private static bool Dark(SKBitmap picture, int x, int y) => picture.GetPixel(x, y).Red < 128;

        /// <summary>
        /// Scans Width columns from Left and Height rows from Top, so the right and bottom edges
        /// are excluded; for example (120,270,380,293) covers 260×23 = 5980 pixels.
        /// </summary>
        private static int DarkIn(SKBitmap picture, SKRectI area) =>
            Enumerable.Range(area.Left, area.Width).SelectMany(x => Enumerable.Range(area.Top, area.Height).Select(y => Dark(picture, x, y))).Count(d => d);

        [Fact]
        public void GeometricUtilsMeasureInDrawingUnits()
        {
            // The point (6,4) lies |6−4|/√2 = √2 from the line y = x, compared to five decimals.
            Assert.Equal(Math.Sqrt(2), GeometricUtils.DistanceFromPointToLine(new SKPoint(6, 4), new[] { new SKPoint(0, 0), new SKPoint(10, 10) }), 5);
            var line = new[] { new SKPoint(0, 0), new SKPoint(10, 0) };
            // With default arguments, a point 3 units off the segment gets double.MaxValue. With
            // false and 5 it gets its distance, 3. With true, (50,4), far past the segment's end
            // at x = 10, still measures 4, its distance from the extended line.
            Assert.Equal(double.MaxValue, GeometricUtils.DistanceFromPointToLine(new SKPoint(5, 3), line));
            Assert.Equal(3, GeometricUtils.DistanceFromPointToLine(new SKPoint(5, 3), line, false, 5), 5);
            Assert.Equal(4, GeometricUtils.DistanceFromPointToLine(new SKPoint(50, 4), line, true), 5);

            var zoomed = SKMatrix.CreateScale(2, 2);
            zoomed.TransX = 300;
            // At scale 2, 20 screen units become 10 drawing units; the 300 pan has no effect on
            // the result.
            Assert.Equal(10, GeometricUtils.CalculateTransformationDistance(20, zoomed), 5);
            // A zero scale returns 20 unchanged instead of dividing by zero.
            Assert.Equal(20, GeometricUtils.CalculateTransformationDistance(20, SKMatrix.CreateScale(0, 0)));
        }

        [Fact]
        public void ElementsContainTouchesWithinReach()
        {
            var room = Element<Room>(new SKPoint(100, 100), new SKPoint(300, 200));
            Assert.True(room.Contains(new SKPoint(200, 150), Identity));
            // A touch 40 right of the room's edge still counts and one 100 away does not. At half
            // scale the same far touch is accepted, because reach grows in drawing units as the
            // view zooms out.
            Assert.True(room.Contains(new SKPoint(340, 150), Identity));
            Assert.False(room.Contains(new SKPoint(400, 150), Identity));
            Assert.True(room.Contains(new SKPoint(400, 150), SKMatrix.CreateScale(0.5f, 0.5f)));

            // Each element is built with default handles, then redrawn along y = 100 from x = 100
            // to 300. A touch 30 below is in reach; 70 below, or 100 past the end, is not.
            foreach (var lined in new BaseFloorPlanElement[] { Element<Wall>(), Element<Window>(), Element<Measurement>(), Element<TextElement>() })
            {
                Drawn(lined, new SKPoint(100, 100), new SKPoint(300, 100));
                Assert.True(lined.Contains(new SKPoint(200, 130), Identity));
                Assert.False(lined.Contains(new SKPoint(200, 170), Identity));
                Assert.False(lined.Contains(new SKPoint(400, 100), Identity));
            }

            // The test expects both elements to accept a point inside their area and reject
            // (200,400), well below it.
            foreach (var filled in new BaseFloorPlanElement[] { Element<Cabinet>(new SKPoint(100, 100), new SKPoint(300, 200)), Element<Arc>(new SKPoint(100, 100), new SKPoint(200, 300), new SKPoint(300, 100)) })
            {
                Assert.True(filled.Contains(new SKPoint(200, 150), Identity));
                Assert.False(filled.Contains(new SKPoint(200, 400), Identity));
            }

            var door = Element<Door>(new SKPoint(100, 100), new SKPoint(200, 100));
            // (140,140) lies about 57 from (100,100), inside the radius-100 arc that the drawing
            // test looks for around that handle.
            Assert.True(door.Contains(new SKPoint(140, 140), Identity));
            Assert.False(door.Contains(new SKPoint(400, 400), Identity));
        }

        /// <summary>
        /// Offers the single element as a snap source, with null for the other two arguments; a
        /// default SKPoint result means no snap.
        /// </summary>
        private static SKPoint SnapTo(BaseFloorPlanElement element, SKPoint point) =>
            TouchPoint.ShouldSnap(point, new List<BaseFloorPlanElement> { element }, null, Identity, null);

        [Fact]
        public void RoomsAndWallsOfferSnapPoints()
        {
            // The handles are given in reverse order. (95,50) moves onto the edge x = 100, and
            // (10,110) moves to the corner (0,100).
            var room = Element<Room>(new SKPoint(100, 100), new SKPoint(0, 0));
            Assert.Equal(new SKPoint(100, 50), SnapTo(room, new SKPoint(95, 50)));
            Assert.Equal(new SKPoint(0, 100), SnapTo(room, new SKPoint(10, 110)));
            Assert.Equal(default, SnapTo(room, new SKPoint(200, 200)));

            var wall = Element<Wall>(new SKPoint(0, 0), new SKPoint(100, 0));
            // Near an end, the point snaps to that end. Beside the wall it is projected onto it,
            // so (40,5) becomes (40,0). Past the end or 40 away there is no snap.
            Assert.Equal(new SKPoint(100, 0), SnapTo(wall, new SKPoint(90, 10)));
            Assert.Equal(new SKPoint(40, 0), SnapTo(wall, new SKPoint(40, 5)));
            Assert.Equal(default, SnapTo(wall, new SKPoint(140, 5)));
            Assert.Equal(default, SnapTo(wall, new SKPoint(40, 40)));

            // A window offers nothing even at the spot where a wall snaps.
            Assert.Equal(default, SnapTo(Element<Window>(new SKPoint(0, 0), new SKPoint(100, 0)), new SKPoint(40, 5)));
        }

        [Fact]
        public void TouchPointSnapCombinesTheAxesOfSeveralElements()
        {
            var tall = Element<Room>(new SKPoint(0, 0), new SKPoint(100, 500));
            var wide = Element<Room>(new SKPoint(0, 290), new SKPoint(600, 400));
            var elements = new List<BaseFloorPlanElement> { tall, wide };

            // The x comes from the tall room's edge x = 100 and the y from the wide room's edge y
            // = 290, so one touch snaps on both axes at once.
            Assert.Equal(new SKPoint(100, 290), TouchPoint.ShouldSnap(new SKPoint(110, 300), elements, null, Identity, null));
            Assert.Equal(new SKPoint(100, 500), TouchPoint.ShouldSnap(new SKPoint(105, 495), elements, null, Identity, null));
            // Passing tall as the third argument leaves only wide's edge, so x stays at 110.
            Assert.Equal(new SKPoint(110, 290), TouchPoint.ShouldSnap(new SKPoint(110, 300), elements, tall, Identity, null));
            // With a TextElement as the last argument, no snap happens at all.
            Assert.Equal(default, TouchPoint.ShouldSnap(new SKPoint(110, 300), elements, null, Identity, Element<TextElement>()));
        }

        [Fact]
        public void TouchManipulationMatricesPanAndScaleAboutThePivot()
        {
            var manager = new TouchManipulationManager { Mode = TouchManipulationMode.IsotropicScale };
            // A pan from (10,10) to (40,30) moves the origin by (30,20); the pivot plays no part.
            var pan = manager.OneFingerManipulate(new SKPoint(10, 10), new SKPoint(40, 30), new SKPoint(500, 500));
            Assert.Equal(new SKPoint(30, 20), pan.MapPoint(0, 0));

            // The point moves from 200 to 300 away from the pivot, so the scale is 300/200 = 1.5
            // and the pivot stays fixed.
            var zoom = manager.TwoFingerManipulate(new SKPoint(200, 0), new SKPoint(300, 0), new SKPoint(0, 0));
            Assert.Equal(1.5f, zoom.ScaleX, 5);
            Assert.Equal(new SKPoint(0, 0), zoom.MapPoint(0, 0));
            // When the previous point lies on the pivot, the result is the identity rather than a
            // scale.
            Assert.True(manager.TwoFingerManipulate(new SKPoint(0, 0), new SKPoint(300, 0), new SKPoint(0, 0)).IsIdentity);

            manager.Mode = TouchManipulationMode.AnisotropicScale;
            // Per axis: 200/100 = 2 in x and 300/100 = 3 in y.
            var stretch = manager.TwoFingerManipulate(new SKPoint(100, 100), new SKPoint(200, 300), new SKPoint(0, 0));
            Assert.Equal((2f, 3f), (stretch.ScaleX, stretch.ScaleY));

            manager.Mode = TouchManipulationMode.None;
            // With Mode None, even a plain pan yields the identity.
            Assert.True(manager.OneFingerManipulate(new SKPoint(10, 10), new SKPoint(40, 30), new SKPoint(0, 0)).IsIdentity);
        }

        [Fact]
        public void ElementsDrawTheirMarks()
        {
            var cabinet = Drawn((Cabinet)FloorPlanElementFactory.Create(Tool.Cabinets, default), new SKPoint(100, 100), new SKPoint(300, 200)).Picture;
            var room = Drawn((Room)FloorPlanElementFactory.Create(Tool.Rooms, default), new SKPoint(100, 100), new SKPoint(300, 200)).Picture;
            // The cabinet fills its inside, while the room leaves its inside white and inks only
            // its edge at x = 100.
            Assert.True(Dark(cabinet, 200, 150));
            Assert.False(Dark(room, 200, 150));
            Assert.True(Dark(room, 100, 150));

            var door = Drawn((Door)FloorPlanElementFactory.Create(Tool.Doors, default), new SKPoint(100, 100), new SKPoint(200, 100)).Picture;
            // The door inks (100,150) but leaves the midpoint (150,100) between its handles white.
            // At least one point on the radius-100 arc around (100,100), at angles 10° to 79°
            // (coordinates truncated), must be dark.
            Assert.True(Dark(door, 100, 150));
            Assert.False(Dark(door, 150, 100));
            Assert.Contains(Enumerable.Range(10, 70), a => Dark(door, (int)(100 + 100 * Math.Cos(a * Math.PI / 180)), (int)(100 + 100 * Math.Sin(a * Math.PI / 180))));

            var measurement = Drawn((Measurement)FloorPlanElementFactory.Create(Tool.Measurement, default, "5 м"), new SKPoint(100, 300), new SKPoint(400, 300)).Picture;
            // Ink in the band just above the line, away from both ends, must be between 10 and 800
            // pixels. Points 9 in from each end and 5 below the line must be dark.
            Assert.InRange(DarkIn(measurement, new SKRectI(120, 270, 380, 293)), 10, 800);
            Assert.True(Dark(measurement, 391, 305));
            Assert.True(Dark(measurement, 109, 305));

            var text = Drawn((TextElement)FloorPlanElementFactory.Create(Tool.Text, default, "Кухня"), new SKPoint(100, 500), new SKPoint(400, 500)).Picture;
            // The text's ink must sit in the band from 60 above its line down to just past it,
            // with nothing between y = 300 and 429.
            Assert.InRange(DarkIn(text, new SKRectI(100, 440, 400, 505)), 200, 15000);
            Assert.Equal(0, DarkIn(text, new SKRectI(100, 300, 400, 430)));
        }
    }
}
