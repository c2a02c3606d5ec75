// The user's part on the stand-in phone: reading the screen, tapping, typing, picking, answering
// dialogs, touching a canvas through its TouchEffect and pressing the back button, each on the
// phone's main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TouchTracking;
using Xamarin.Forms;

namespace StandInPhone
{
    public static partial class Phone
    {
        private static int requestsAtPress;

        /// <summary>
        /// The visible elements of the page on top, in drawing order.
        /// </summary>
        public static IReadOnlyList<Element> Elements(Page page = null) => Main.Run(() => Visible(page ?? VisiblePage).ToList());

        /// <summary>
        /// The rows of a list on the visible page, each as its cell.
        /// </summary>
        private static IReadOnlyList<Cell> Rows(ListView list)
        {
            var cells = new List<Cell>();
            var items = list.TemplatedItems;
            for (var i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                if (cell is ViewCell viewCell)
                {
                    Enable(viewCell.View);
                    viewCell.View.Layout(new Rectangle(0, 0, ScreenWidth, 60));
                }

                cells.Add(cell);
            }

            return cells;
        }

        /// <summary>
        /// Taps what shows the text: a toolbar item, a button, a list row, or whatever lies on top
        /// of the label or icon that shows it. Within a list, row names the row whose texts hold it.
        /// </summary>
        public static void Tap(string text, string row = null) => Main.Run(() =>
        {
            var page = VisiblePage;
            if (row == null)
            {
                var toolbarItem = page.ToolbarItems.FirstOrDefault(t => t.Text == text);
                if (toolbarItem != null)
                {
                    ((IMenuItemController)toolbarItem).Activate();
                    return;
                }

                var shown = Elements(page).FirstOrDefault(e => TextOf(e) == text);
                if (shown != null)
                {
                    Click(HitTest(page, shown) ?? throw new InvalidOperationException($"Nothing to tap on \"{text}\"."));
                    return;
                }
            }

            foreach (var list in Elements(page).OfType<ListView>())
            {
                var cells = Rows(list);
                for (var i = 0; i < cells.Count; i++)
                {
                    var texts = Texts(cells[i]).ToList();
                    if (row == null && texts.Contains(text))
                    {
                        list.NotifyRowTapped(i, cells[i]);
                        return;
                    }

                    if (row != null && texts.Any(t => t.Contains(row)))
                    {
                        var button = Visible(((ViewCell)cells[i]).View).OfType<Button>().FirstOrDefault(b => b.Text == text);
                        Click(button ?? throw new InvalidOperationException($"No \"{text}\" in the row of \"{row}\"."));
                        return;
                    }
                }
            }

            throw new InvalidOperationException($"\"{text}\" is not on the screen.");
        });

        /// <summary>
        /// Opens the side menu and taps its item.
        /// </summary>
        public static void TapMenu(string text) => Main.Run(() =>
        {
            var flyout = ScreenChain(application.MainPage).OfType<FlyoutPage>().FirstOrDefault()
                ?? throw new InvalidOperationException("The side menu is not on the screen.");
            flyout.IsPresented = true;
            var list = Visible(flyout.Flyout).OfType<ListView>().First();
            var cells = Rows(list);
            var index = cells.ToList().FindIndex(c => Texts(c).Contains(text));
            list.NotifyRowTapped(index, cells[index]);
        });

        /// <summary>
        /// Presses (down true) or releases the button on top of what shows the text. As on Android,
        /// a permission request while the button is held takes the touch, so no release follows.
        /// </summary>
        public static void Hold(string text, bool down) => Main.Run(() =>
        {
            var page = VisiblePage;
            var shown = Elements(page).First(e => TextOf(e) == text);
            var controller = (IButtonController)HitTest(page, shown);
            if (down)
            {
                requestsAtPress = permissions.Requests;
                controller.SendPressed();
            }
            else if (permissions.Requests == requestsAtPress)
            {
                controller.SendReleased();
            }
        });

        /// <summary>
        /// Types into the entry or editor whose placeholder, or whose label just before it, is field.
        /// </summary>
        public static void Enter(string field, string text) => Main.Run(() =>
        {
            var elements = Elements().ToList();
            var input = elements.OfType<InputView>().FirstOrDefault(i => Placeholder(i) == field)
                ?? elements.SkipWhile(e => TextOf(e) != field).OfType<InputView>().FirstOrDefault()
                ?? throw new InvalidOperationException($"No field \"{field}\" on the screen.");
            input.Text = text;
        });

        /// <summary>
        /// Picks the item shown as item in the picker titled title.
        /// </summary>
        public static void Pick(string title, string item) => Main.Run(() =>
        {
            var picker = Elements().OfType<Picker>().First(p => p.Title == title);
            var index = picker.Items.IndexOf(item);
            if (index < 0)
            {
                throw new InvalidOperationException($"\"{item}\" is not in \"{title}\": {string.Join(", ", picker.Items)}.");
            }

            picker.SelectedIndex = index;
        });

        /// <summary>
        /// Answers the open dialog with one of its buttons, and a prompt with its text.
        /// </summary>
        public static void Answer(string button, string text = null) => Main.Run(() =>
        {
            var dialog = OpenDialog ?? throw new InvalidOperationException("No dialog is open.");
            if (!dialog.Buttons.Contains(button))
            {
                throw new InvalidOperationException($"The dialog has no \"{button}\": {dialog}.");
            }

            dialog.Close(button, text);
        });

        /// <summary>
        /// A finger on the element with a TouchEffect on the visible page, at x, y in view units.
        /// </summary>
        public static void Touch(TouchActionType type, double x, double y, long id = 1) => Main.Run(() =>
        {
            var element = Elements().OfType<VisualElement>().First(e => e.Effects.OfType<TouchEffect>().Any());
            element.Effects.OfType<TouchEffect>().First()
                .OnTouchAction(element, new TouchActionEventArgs(id, type, new Point(x, y), type != TouchActionType.Released));
        });

        /// <summary>
        /// The hardware back button; true when the app handled it.
        /// </summary>
        public static bool Back() => Main.Run(() => application.MainPage.SendBackButtonPressed());

        /// <summary>
        /// Pulls the list on the visible page down, to refresh it.
        /// </summary>
        public static void Pull() => Main.Run(() => ((IListViewController)Elements().OfType<ListView>().First(l => l.IsPullToRefreshEnabled)).SendRefreshing());

        /// <summary>
        /// The visible page as text, with the open dialog.
        /// </summary>
        public static string Describe() => Main.Run(() =>
        {
            var page = VisiblePage;
            var text = new StringBuilder($"== {page?.GetType().Name}: {page?.Title}\n");
            if (page == null)
            {
                return text.ToString();
            }

            foreach (var item in page.ToolbarItems)
            {
                text.Append($"  [toolbar] {item.Text}{(item.IsEnabled ? string.Empty : " (disabled)")}\n");
            }

            foreach (var element in Elements(page))
            {
                switch (element)
                {
                    case ListView list:
                        foreach (var cell in Rows(list))
                        {
                            text.Append($"  [row] {Glyphs(string.Join(" | ", Texts(cell)))}\n");
                        }

                        break;
                    case Picker picker:
                        text.Append($"  [picker] {picker.Title}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "-")} of {string.Join(", ", picker.Items)}\n");
                        break;
                    case InputView input:
                        text.Append($"  [{input.GetType().Name.ToLowerInvariant()}] {Placeholder(input)}: {input.Text}\n");
                        break;
                    case SkiaSharp.Views.Forms.SKCanvasView canvas:
                        text.Append($"  [canvas] {canvas.CanvasSize.Width}x{canvas.CanvasSize.Height}\n");
                        break;
                    case Image image when image.Source != null:
                        text.Append($"  [image] {image.Source.GetType().Name}\n");
                        break;
                    case WebView web:
                        text.Append($"  [web] {(web.Source as UrlWebViewSource)?.Url}\n");
                        break;
                    default:
                        var shown = TextOf(element);
                        if (!string.IsNullOrEmpty(shown))
                        {
                            text.Append($"  [{element.GetType().Name.ToLowerInvariant()}] {Glyphs(shown)}{(element is Button b && !b.IsEnabled ? " (disabled)" : string.Empty)}\n");
                        }

                        break;
                }
            }

            var dialog = OpenDialog;
            if (dialog != null)
            {
                text.Append($"  {dialog}\n");
            }

            return text.ToString();
        });

        /// <summary>
        /// Icons are private-use glyphs: the screen shows them as \uXXXX.
        /// </summary>
        private static string Glyphs(string shown) =>
            string.Concat(shown.Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"\\u{(int)c:X4}" : c.ToString()));

        private static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            yield return element;
            if (element is ListView)
            {
                yield break;
            }

            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (child is Page)
                {
                    continue;
                }

                foreach (var descendant in Visible(child))
                {
                    yield return descendant;
                }
            }
        }

        private static IEnumerable<string> Texts(Cell cell) => cell switch
        {
            ViewCell viewCell => Visible(viewCell.View).Select(TextOf).Where(t => !string.IsNullOrEmpty(t)),
            TextCell textCell => new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)),
            _ => Enumerable.Empty<string>(),
        };

        private static string TextOf(Element element) => element switch
        {
            Label label => label.Text ?? label.FormattedText?.ToString(),
            Button button => button.Text,
            _ => null,
        };

        private static string Placeholder(InputView input) => input switch
        {
            Entry entry => entry.Placeholder,
            Editor editor => editor.Placeholder,
            _ => null,
        };

        private static void Click(VisualElement element)
        {
            if (element is Button button && button.IsEnabled)
            {
                ((IButtonController)button).SendClicked();
            }
        }

        /// <summary>
        /// The topmost button over the middle of the shown element, as a finger there would hit.
        /// </summary>
        private static VisualElement HitTest(Page page, Element shown)
        {
            if (shown is Button)
            {
                return (VisualElement)shown;
            }

            var target = Center((VisualElement)shown);
            return Elements(page).OfType<Button>().LastOrDefault(b => Bounds(b).Contains(target));
        }

        private static Point Center(VisualElement element) => Bounds(element).Center;

        private static Rectangle Bounds(VisualElement element)
        {
            var bounds = element.Bounds;
            for (var parent = element.Parent as VisualElement; parent != null && !(parent is Page); parent = parent.Parent as VisualElement)
            {
                bounds = bounds.Offset(parent.X, parent.Y);
            }

            return bounds;
        }
    }
}
