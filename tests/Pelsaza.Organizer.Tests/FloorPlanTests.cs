/*
 * Drives the floor-plan sketch screen with taps and raw touch events, then checks the
 * FloorPlanViewModel behind it. OpenSketch goes from app launch, through the client list and the
 * offer list, to a new sketch, and returns that view model. Each test keeps it to read
 * PathDataList, Matrix and SaveEnabled. The canvas helpers divide pixel positions by 3 before
 * sending touches, so positions in the assertions stay in canvas pixels. Create taps a tool icon,
 * taps the canvas, answers the text dialog when text is given, and waits for exactly one new
 * element.
 */
using System.IO;
using System.Linq;
using Pelsaza.Organizer.Tests.Support;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.FloorPlan;
using Pelsaza.Organizer.ViewModels.FloorPlan.Impl;
using Pelsaza.Organizer.Views;
using SkiaSharp;
using StandInPhone;
using TouchTracking;
using Xamarin.Forms;
using Xunit;

namespace Pelsaza.Organizer.Tests
{
    public class FloorPlanTests
    {
        /// <summary>
        /// Pairs each tool with its icon glyph and with the page title shown while that tool is
        /// active. Icon looks rows up with Single, so every tool must appear exactly once.
        /// ToolsAreChosenFromTheirButtons walks the rows in reverse order.
        /// </summary>
        private static readonly (Tool Tool, string Icon, string Name)[] Tools =
        {
            (Tool.Select, "\uE913", "Избор"), (Tool.Rooms, "\uE3C6", "Стаи"), (Tool.Windows, "\uE228", "Прозорци"),
            (Tool.Doors, "\uE1D8", "Врати"), (Tool.Walls, "\uE22E", "Стени"), (Tool.Text, "\uE262", "Текст"),
            (Tool.Measurement, "\uE41C", "Размери"), (Tool.Cabinets, "\uE22D", "Шкафове"), (Tool.Arcs, "\uE155", "Дъги"),
        };

        /// <summary>
        /// Glyphs of the delete-selection and clear-all buttons. They are tapped by their text, the
        /// same way as the tool icons.
        /// </summary>
        private const string DeleteIcon = "\uE14C";
        private const string ClearIcon = "\uE16C";

        /// <summary>
        /// Throws if the tool is missing from Tools or is listed twice, because Single needs
        /// exactly one match.
        /// </summary>
        private static string Icon(Tool tool) => Tools.Single(t => t.Tool == tool).Icon;

        /// <summary>
        /// Whether the button over the tool's icon can be tapped.
        /// </summary>
        private static bool Enabled(Tool tool) =>
            ((Grid)Phone.Elements().OfType<Label>().Single(l => l.Text == Icon(tool)).Parent.Parent).Children.OfType<Button>().Single().IsEnabled;

        /// <summary>
        /// Waits until the client list, and then the offer list, are no longer busy and have items
        /// before tapping a row, so each tap lands on a loaded row.
        /// </summary>
        private static FloorPlanViewModel OpenSketch()
        {
            TestPhone.Launch();
            Phone.Tap("Клиенти");
            var clients = (ClientsViewModel)TestPhone.UntilVisible<ClientsPage>().BindingContext;
            TestPhone.Until(() => !clients.IsBusy && clients.Items.Any());
            Phone.Tap("Иван Петров");
            var offers = (RealEstatesViewModel)TestPhone.UntilVisible<RealEstatesPage>().BindingContext;
            TestPhone.Until(() => !offers.IsBusy && offers.Items.Any());
            // Opens the options of the offer row that contains Продава, then picks Скица from the
            // Създай prompt.
            Phone.Tap("Опции", row: "Продава");
            TestPhone.Answer("Създай", "Скица");
            // Returns the view model of the sketch page once that page is visible, so tests act on
            // the live canvas state.
            return TestPhone.UntilVisible<Views.FloorPlan>().ViewModel;
        }

        /// <summary>
        /// A tap with one finger at a point in canvas pixels (the phone's density is 3).
        /// </summary>
        private static void TapCanvas(float x, float y, long id = 1)
        {
            // Converts canvas pixels to the units Touch takes. For example, a tap at canvas (300,
            // 300) is sent at (100, 100).
            Phone.Touch(TouchActionType.Pressed, x / 3, y / 3, id);
            Phone.Touch(TouchActionType.Released, x / 3, y / 3, id);
        }

        /// <summary>
        /// Sends press, one move and release, all with the same finger id and scaled by 3 as in
        /// TapCanvas. For example, a drag from (900, 300) to (960, 330) covers 60 by 30 canvas
        /// pixels.
        /// </summary>
        private static void Drag(SKPoint from, SKPoint to, long id = 1)
        {
            Phone.Touch(TouchActionType.Pressed, from.X / 3, from.Y / 3, id);
            Phone.Touch(TouchActionType.Moved, to.X / 3, to.Y / 3, id);
            Phone.Touch(TouchActionType.Released, to.X / 3, to.Y / 3, id);
        }

        /// <summary>
        /// Records the element count before tapping, so the wait demands exactly one new element,
        /// and returns the last element of PathDataList as the one created. When text is passed, it
        /// waits for the text-entry dialog and confirms it with that text. The tool name is passed
        /// to Until as a label for the wait.
        /// </summary>
        private static BaseFloorPlanElement Create(FloorPlanViewModel sketch, Tool tool, float x, float y, string text = null)
        {
            var count = sketch.PathDataList.Count;
            Phone.Tap(Icon(tool));
            TapCanvas(x, y);
            if (text != null)
            {
                TestPhone.Until(() => Phone.OpenDialog?.Title == "Въведете текст");
                Phone.Answer("Готово", text);
            }

            TestPhone.Until(() => sketch.PathDataList.Count == count + 1, tool.ToString());
            return sketch.PathDataList.Last();
        }

        /// <summary>
        /// The sketch opens on the Стаи title. The grid must show once the canvas is drawn, and
        /// each tool button must set its own title.
        /// </summary>
        [ReleaseFact]
        public void ToolsAreChosenFromTheirButtons()
        {
            var sketch = OpenSketch();
            var page = (Views.FloorPlan)Phone.VisiblePage;
            Assert.Equal("Стаи", page.Title);
            var gridColor = SKColors.Empty;
            // Reads one canvas pixel on every paint. The grid is expected to give that pixel an
            // alpha of 32, and the forced repaint on the next line starts the wait.
            sketch.CanvasView.PaintSurface += (s, e) => gridColor = e.Surface.Snapshot().PeekPixels().GetPixelColor(60, 7);
            sketch.CanvasView.InvalidateSurface();
            TestPhone.Until(() => gridColor.Alpha == 32, "the grid");

            // Tapping the tools in reverse order ends on Select. After every tap, exactly three
            // buttons must be disabled.
            foreach (var (tool, icon, name) in Tools.Reverse())
            {
                Phone.Tap(icon);
                Assert.Equal(name, page.Title);
                Assert.Equal(3, Phone.Elements().OfType<Button>().Count(b => !b.IsEnabled));
            }

            // Every material icon label on the screen must use the shared icon typeface.
            Assert.All(Phone.Elements().OfType<Views.Common.MaterialIconLabel>(), l => Assert.Equal(Views.Common.MaterialIconLabel.Typeface, l.FontFamily));
        }

        [ReleaseFact]
        public void EachToolCreatesItsElementWhereTouched()
        {
            var sketch = OpenSketch();
            var expected = new (Tool Tool, System.Type Type)[]
            {
                (Tool.Rooms, typeof(Room)), (Tool.Walls, typeof(Wall)), (Tool.Windows, typeof(Window)), (Tool.Doors, typeof(Door)),
                (Tool.Cabinets, typeof(Cabinet)), (Tool.Arcs, typeof(Arc)), (Tool.Text, typeof(TextElement)), (Tool.Measurement, typeof(Measurement)),
            };
            for (var i = 0; i < expected.Length; i++)
            {
                var (tool, type) = expected[i];
                // Places one element per row, 220 canvas pixels apart, starting at y 150. Each tap
                // at (301, row + 7.5) must give a touch point centred at (300, row). For example,
                // for i = 2 the tap at (301, 597.5) must give (300, 590).
                var y = 150 + 220 * i + 7.5f;
                // Only the Text and Measurement tools open the text dialog, and both are answered
                // with "5 м".
                var element = Create(sketch, tool, 301, y, tool == Tool.Text || tool == Tool.Measurement ? "5 м" : null);
                Assert.IsType(type, element);
                Assert.Contains(element.TouchPoints, p => p.Center == new SKPoint(300, 150 + 220 * i));
                // After each placement, the active tool falls back to Избор (Select).
                Assert.Equal("Избор", Phone.VisiblePage.Title);
            }

            // Measurement is the last tool in the expected list, so the last element must carry
            // the text entered for it.
            Assert.Equal("5 м", ((Measurement)sketch.PathDataList.Last()).Text);
            // Cancelling the text dialog, or confirming it with only spaces, must add no element.
            // The count therefore stays at the eight created above.
            Phone.Tap(Icon(Tool.Text));
            TapCanvas(800, 1800);
            TestPhone.Answer("Въведете текст", "Отказ");
            Phone.Tap(Icon(Tool.Text));
            TapCanvas(800, 1800);
            TestPhone.Until(() => Phone.OpenDialog != null);
            Phone.Answer("Готово", "  ");
            Assert.Equal(expected.Length, sketch.PathDataList.Count);
        }

        [ReleaseFact]
        public void HandlesMoveAndSnapTouchesSelectPanAndZoom()
        {
            var sketch = OpenSketch();
            var room = Create(sketch, Tool.Rooms, 300, 300);
            // Dragging the room's first touch point moves that point exactly to where the finger
            // is released.
            Drag(room.TouchPoints[0].Center, new SKPoint(600, 700));
            Assert.Equal(new SKPoint(600, 700), room.TouchPoints[0].Center);

            var wall = Create(sketch, Tool.Walls, 900, 1500);
            // The wall's point is released at (615, 600) but is expected at (600, 600). The drag
            // snaps to a position rather than following the finger exactly.
            Drag(wall.TouchPoints[0].Center, new SKPoint(615, 600));
            Assert.Equal(new SKPoint(600, 600), wall.TouchPoints[0].Center);

            // After Rooms and then Select are chosen, a tap at (450, 400) must select the room.
            // Delete then leaves only the wall.
            Phone.Tap(Icon(Tool.Rooms));
            Phone.Tap(Icon(Tool.Select));
            TapCanvas(450, 400);
            Phone.Tap(DeleteIcon);
            Assert.Equal(new[] { wall }, sketch.PathDataList);

            // A one-finger drag on empty canvas pans the view. The translation equals the drag,
            // (960 - 900, 330 - 300) = (60, 30).
            Drag(new SKPoint(900, 300), new SKPoint(960, 330));
            Assert.Equal((60, 30), (sketch.Matrix.TransX, sketch.Matrix.TransY));

            // These coordinates are raw and not divided by 3. With finger 1 held at x 100, finger
            // 2 moves from 50 to 250 units away, and ScaleX is expected to end at exactly 3.
            Phone.Touch(TouchActionType.Pressed, 100, 300, 1);
            Phone.Touch(TouchActionType.Pressed, 150, 300, 2);
            Phone.Touch(TouchActionType.Moved, 350, 300, 2);
            Phone.Touch(TouchActionType.Released, 350, 300, 2);
            Phone.Touch(TouchActionType.Released, 100, 300, 1);
            Assert.Equal(3, sketch.Matrix.ScaleX);

            // Delete leaves the wall selected under the doors tool; a touch away from it
            // deselects, pans, and ends in Select.
            Create(sketch, Tool.Rooms, 300, 300);
            Phone.Tap(Icon(Tool.Doors));
            Phone.Tap(DeleteIcon);
            TapCanvas(900, 300);
            Assert.Equal("Избор", Phone.VisiblePage.Title);
            // Select's button is disabled while Doors' button is enabled again, which is how the
            // active tool shows after the deselecting touch.
            Assert.Equal((false, true), (Enabled(Tool.Select), Enabled(Tool.Doors)));
        }

        /// <summary>
        /// Checks delete, the confirmation before clearing, and the confirmation before leaving the
        /// sketch with Back.
        /// </summary>
        [ReleaseFact]
        public void DeleteClearAndBackAsk()
        {
            var sketch = OpenSketch();
            var room = Create(sketch, Tool.Rooms, 300, 300);
            Create(sketch, Tool.Walls, 600, 600);
            Phone.Tap(Icon(Tool.Select));
            // Delete right after choosing Select removes the wall, the last element created, and
            // keeps the room.
            Phone.Tap(DeleteIcon);
            Assert.Equal(new[] { room }, sketch.PathDataList);

            Create(sketch, Tool.Walls, 600, 600);
            // Clear asks first. Answering Не keeps both elements, and answering Да empties the
            // list, which the test waits for rather than checking at once.
            Phone.Tap(ClearIcon);
            TestPhone.Answer("Сигурни ли сте, че искате да изтриете всички елементи?", "Не");
            Assert.Equal(2, sketch.PathDataList.Count);
            Phone.Tap(ClearIcon);
            TestPhone.Answer("Сигурни ли сте, че искате да изтриете всички елементи?", "Да");
            TestPhone.Until(() => sketch.PathDataList.Count == 0);

            // Back returns true whether or not the exit is confirmed. Не stays on the sketch, and
            // Да returns to the offer list.
            Assert.True(Phone.Back());
            TestPhone.Answer("Изход", "Не");
            Assert.IsType<Views.FloorPlan>(Phone.VisiblePage);
            Assert.True(Phone.Back());
            TestPhone.Answer("Изход", "Да");
            TestPhone.UntilVisible<RealEstatesPage>();
        }

        /// <summary>
        /// Covers the empty-sketch notice, a saved file and the uploaded image, and a failed save.
        /// </summary>
        [ReleaseFact]
        public void SketchIsSavedToThePhoneAndUploaded()
        {
            var sketch = OpenSketch();
            // Saving with no elements only shows a notice.
            Phone.Tap("Запис");
            TestPhone.Answer("Нямате елементи за запис", "Добре");

            Create(sketch, Tool.Rooms, 300, 300);
            Create(sketch, Tool.Windows, 600, 900);
            // CreateDirectory also returns a folder that already exists, so the file count taken
            // here is a baseline, and one save must add exactly one file.
            var library = Directory.CreateDirectory(Path.Combine(Phone.AppDataFolder, "Pelsaza"));
            var saved = library.GetFiles().Length;
            Phone.Tap("Запис");
            TestPhone.Answer("Успешен запис!", "Добре");

            Assert.Equal(saved + 1, library.GetFiles().Length);
            // The latest stored attachment must be a Sketch on offer-1. Its file must decode to a
            // 520 by 800 bitmap whose pixel (100, 115) is black.
            var uploaded = TestPhone.Stored("Attachment").Last();
            Assert.Equal(("offer-1", "Sketch"), ((string)uploaded["ObjectId"], (string)uploaded["AttachmentType"]));
            using var picture = SKBitmap.Decode((string)uploaded["File"]);
            Assert.Equal((520, 800), (picture.Width, picture.Height));
            Assert.Equal(SKColors.Black, picture.GetPixel(100, 115));

            // With an expired token in secure storage, the next save shows the error message, and
            // SaveEnabled must still be true afterwards.
            Xamarin.Essentials.SecureStorage.SetAsync("oauth_token", "expired-token").Wait();
            Phone.Tap("Запис");
            TestPhone.Answer("Настъпи грешка при запис, моля опитайте отново.", "Добре");
            Assert.True(sketch.SaveEnabled);
        }
    }
}
