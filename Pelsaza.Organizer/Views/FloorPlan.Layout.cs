/*
 * Builds the page in code: a full-page touch-enabled drawing canvas, overlaid by bottom and side
 * icon toolbars bound to view-model flags.
 */
using Pelsaza.Organizer.Converters;
using Pelsaza.Organizer.Views.Common;
using SkiaSharp.Views.Forms;
using System;
using TouchTracking;
using Xamarin.Forms;

namespace Pelsaza.Organizer.Views
{
    public partial class FloorPlan : ContentPage
    {
        /// <summary>
        /// Receives the touch effect, so touches reach the handler through the grid rather than the
        /// canvas view.
        /// </summary>
        private Grid canvasGrid;
        private SKCanvasView canvasView;

        private void InitializeComponent()
        {
            SetBinding(TitleProperty, new Binding("Title"));
            BackgroundColor = Color.White;

            var saveItem = new ToolbarItem { Text = "Запис" };
            saveItem.Clicked += SaveClicked;
            saveItem.SetBinding(MenuItem.IsEnabledProperty, new Binding("SaveEnabled"));
            ToolbarItems.Add(saveItem);

            var rootLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // A tool button: its icon, with a transparent button over it
            Grid createModeButton(string iconText, IValueConverter colorConverter, string enabledPath, EventHandler clicked, LayoutOptions vertical, LayoutOptions horizontal)
            {
                var iconLabel = new MaterialIconLabel
                {
                    VerticalOptions = LayoutOptions.Center,
                    Text = iconText,
                };
                iconLabel.SetBinding(Label.TextColorProperty, new Binding(enabledPath, converter: colorConverter));
                iconLabel.FontSize = Device.GetNamedSize(NamedSize.Large, iconLabel);
                iconLabel.Font = Font.OfSize(MaterialIconLabel.Typeface, 25).WithAttributes(FontAttributes.Bold);

                var iconStack = new StackLayout
                {
                    Padding = 0,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                };
                Grid.SetRow(iconStack, 0);
                iconStack.Children.Add(iconLabel);

                var button = new Button
                {
                    Padding = 0,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Transparent,
                };
                Grid.SetRow(button, 0);
                Grid.SetRowSpan(button, 1);
                button.Clicked += clicked;
                button.SetBinding(VisualElement.IsEnabledProperty, new Binding(enabledPath));

                var cell = new Grid
                {
                    Padding = 0,
                    VerticalOptions = vertical,
                    HorizontalOptions = horizontal,
                    RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                };
                cell.Children.Add(iconStack);
                cell.Children.Add(button);
                return cell;
            }

            #region Canvas
            canvasGrid = new Grid
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            var touchEffect = new TouchEffect { Capture = true };
            touchEffect.TouchAction += OnTouchEffectAction;
            canvasGrid.Effects.Add(touchEffect);

            canvasView = new SKCanvasView();
            canvasView.PaintSurface += OnCanvasViewPaintSurface;
            canvasGrid.Children.Add(canvasView);

            rootLayout.Children.Add(canvasGrid,
                Constraint.RelativeToParent(parent => parent.Width * 0),
                Constraint.RelativeToParent(parent => parent.Height * 0),
                Constraint.RelativeToParent(parent => parent.Width * 1),
                Constraint.RelativeToParent(parent => parent.Height * 1));
            #endregion

            #region Bottom toolbar
            var bottomStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            bottomStack.Children.Add(createModeButton("\uE913", new FloorPlanColorConverter(), "SelectButtonEnabled", SelectClicked, LayoutOptions.CenterAndExpand, LayoutOptions.Center));
            bottomStack.Children.Add(createModeButton("\uE14C", new FloorPlanDeleteColorConverter(), "DeleteButtonEnabled", DeleteClicked, LayoutOptions.CenterAndExpand, LayoutOptions.Center));
            bottomStack.Children.Add(createModeButton("\uE16C", new FloorPlanDeleteColorConverter(), "ClearButtonEnabled", ClearClicked, LayoutOptions.CenterAndExpand, LayoutOptions.Center));

            var bottomFrame = new Frame
            {
                OutlineColor = Color.FromRgb(33, 100, 176),
                Padding = 0,
                Content = bottomStack,
            };
            Grid.SetRow(bottomFrame, 0);
            Grid.SetColumn(bottomFrame, 1);

            var bottomBar = new Grid
            {
                HeightRequest = 40,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
            };
            bottomBar.Children.Add(bottomFrame);

            rootLayout.Children.Add(bottomBar,
                Constraint.RelativeToParent(parent => parent.Width * -0.01),
                Constraint.RelativeToParent(parent => parent.Height * 0.92));
            #endregion

            #region Side toolbar
            var sideStack = new StackLayout { Orientation = StackOrientation.Vertical };
            sideStack.Children.Add(createModeButton("\uE3C6", new FloorPlanColorConverter(), "RoomButtonEnabled", RoomClicked, LayoutOptions.Center, LayoutOptions.CenterAndExpand));
            sideStack.Children.Add(createModeButton("\uE228", new FloorPlanColorConverter(), "WindowsButtonEnabled", WindowsClicked, LayoutOptions.Center, LayoutOptions.CenterAndExpand));
            sideStack.Children.Add(createModeButton("\uE1D8", new FloorPlanColorConverter(), "DoorsButtonEnabled", DoorsClicked, LayoutOptions.Center, LayoutOptions.CenterAndExpand));
            sideStack.Children.Add(createModeButton("\uE22E", new FloorPlanColorConverter(), "WallsButtonEnabled", WallsClicked, LayoutOptions.Center, LayoutOptions.CenterAndExpand));
            sideStack.Children.Add(createModeButton("\uE262", new FloorPlanColorConverter(), "TextButtonEnabled", TextClicked, LayoutOptions.Center, LayoutOptions.CenterAndExpand));
            sideStack.Children.Add(createModeButton("\uE41C", new FloorPlanColorConverter(), "MeasurementButtonEnabled", MeasurementClicked, LayoutOptions.Center, LayoutOptions.CenterAndExpand));
            sideStack.Children.Add(createModeButton("\uE22D", new FloorPlanColorConverter(), "CabinetsButtonEnabled", CabinetsClicked, LayoutOptions.Center, LayoutOptions.CenterAndExpand));
            sideStack.Children.Add(createModeButton("\uE155", new FloorPlanColorConverter(), "ArcButtonEnabled", ArcClicked, LayoutOptions.Center, LayoutOptions.CenterAndExpand));

            var sideFrame = new Frame
            {
                OutlineColor = Color.FromRgb(252, 152, 51),
                Padding = 0,
                Content = sideStack,
            };
            Grid.SetRow(sideFrame, 0);
            Grid.SetColumn(sideFrame, 0);

            var sideBar = new Grid
            {
                WidthRequest = 40,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
            };
            sideBar.Children.Add(sideFrame);

            rootLayout.Children.Add(sideBar,
                Constraint.RelativeToParent(parent => parent.Width * 0.01),
                Constraint.RelativeToParent(parent => parent.Height * 0.01));
            #endregion

            Content = rootLayout;
        }
    }
}
