/*
 * Hosts a SkiaSharp canvas for drawing a floor plan of one real estate item. Touches, tool
 * changes, deletion and clearing all go to FloorPlanViewModel, which is built with the canvas view
 * and the real estate id. All rendering happens in the paint-surface handler, which normally
 * clears the screen and draws a faint grid plus the view model's elements. Saving reuses that
 * handler: the Save button sets shouldSave and invalidates the surface, and the next paint draws
 * the elements into an offscreen bitmap cropped to their bounds and hands it to the view model's
 * save command. The hardware back button asks for confirmation before leaving.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using Pelsaza.Organizer.Utils;
using Pelsaza.Organizer.ViewModels.FloorPlan;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelsaza.Organizer.Views
{
    public partial class FloorPlan : ContentPage
    {
        private bool isNavigating = false;
        /// <summary>
        /// When true, the next paint pass exports a bitmap instead of drawing on screen; it is
        /// reset after that pass.
        /// </summary>
        private bool shouldSave = false;

        public FloorPlanViewModel ViewModel { get; set; }

        public FloorPlan(string realEstateId)
        {
            InitializeComponent();
            // The view model keeps the canvas view, and SaveClicked later reaches it through
            // ViewModel.CanvasView to request a repaint.
            BindingContext = ViewModel = new FloorPlanViewModel(this.canvasView, realEstateId);
            // Not awaited, so the constructor returns while the storage permission check is still
            // running.
            CheckStoragePermission();
        }

        protected override async void OnAppearing()
        {
            // A user who is not logged in gets the login page pushed on top, and base.OnAppearing
            // is skipped.
            if (!App.IsUserLoggedIn)
            {
                await App.Navigation.PushAsync(new LoginPage());
            }
            else
            {
                base.OnAppearing();
            }
        }

        private async void CheckStoragePermission()
        {
            await PermissionUtils.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Storage);
        }

        private async void AskToExit()
        {
            var answer = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig
            {
                OkText = "Да",
                CancelText = "Не",
                Message = "Всички незапазени промени ще бъдат изгубени. Сигурни ли сте, че искате да излезете? ",
                Title = "Изход"
            });

            // The page is popped only on an explicit OK; cancelling leaves it open.
            if (answer == true)
            {
                await App.Navigation.PopAsync();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            AskToExit();
            // Returning true consumes the back press, so leaving depends only on the confirmation
            // in AskToExit.
            return true;
        }

        private async void SaveClicked(object sender, EventArgs e)
        {
            // A second click is ignored while shouldSave is still true from an earlier click whose
            // paint pass has not run yet.
            if (!shouldSave && !isNavigating)
            {
                isNavigating = true;
                shouldSave = true;
                // This only schedules a repaint; the export itself runs in
                // OnCanvasViewPaintSurface once it sees shouldSave.
                this.ViewModel.CanvasView.InvalidateSurface();
                isNavigating = false;
            }
        }

        private void WallsClicked (object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Walls);
        }

        private void WindowsClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Windows);
        }

        private void DoorsClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Doors);
        }

        private void CabinetsClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Cabinets);
        }

        private void ArcClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Arcs);
        }

        private void RoomClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Rooms);
        }

        private void TextClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Text);
        }

        private void MeasurementClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Measurement);
        }

        private void ScaleClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Scale);
        }

        private void SelectClicked(object sender, EventArgs args)
        {
            ViewModel.ChangeTool(Tool.Select);
        }

        private void DeleteClicked(object sender, EventArgs args)
        {
            ViewModel.DeleteSelectedElement();
        }

        private void ClearClicked(object sender, EventArgs args)
        {
            ViewModel.ClearElements();
        }

        /// <summary>
        /// Lines are spaced by the grid size taken with an identity matrix, so they sit in raw
        /// canvas pixels. The +1 in the count puts a line at or past the far edge: a width of 1000
        /// with a square size of 50 gives 21 lines, at 0 through 1000.
        /// </summary>
        private void DrawSquareGrid(SKCanvas canvas)
        {
            using var gridPaint = new SKPaint
            {
                Color = SKColors.BlueViolet.WithAlpha(32),
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 1,
            };
            var size = this.canvasView.CanvasSize;

            var width = (int)((size.Width / BaseFloorPlanElement.GetGridSquareSize(SKMatrix.MakeIdentity())) + 1);
            for (int column = 0; column < width; column++)
            {
                canvas.DrawLine
                    (
                        new SKPoint(BaseFloorPlanElement.GetGridSquareSize(SKMatrix.MakeIdentity()) * column, 0),
                        new SKPoint(BaseFloorPlanElement.GetGridSquareSize(SKMatrix.MakeIdentity()) * column, size.Height),
                        gridPaint
                        );
            }

            var height = (int)((size.Height / BaseFloorPlanElement.GetGridSquareSize(SKMatrix.MakeIdentity())) + 1);
            for (int column = 0; column < height; column++)
            {
                canvas.DrawLine
                    (
                        new SKPoint(0,BaseFloorPlanElement.GetGridSquareSize(SKMatrix.MakeIdentity()) * column),
                        new SKPoint(size.Width, BaseFloorPlanElement.GetGridSquareSize(SKMatrix.MakeIdentity()) * column),
                        gridPaint
                        );
            }
        }

        protected void OnTouchEffectAction(object sender, TouchTracking.TouchActionEventArgs args)
        {
            ViewModel.OnTouchEffectAction(sender, args);
        }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // In a save pass, args.Surface is not drawn to at all.
            if (this.shouldSave)
            {
                try
                {

                    if (ViewModel.PathDataList == null || !(ViewModel.PathDataList.Any()))
                    {

                        UserDialogs.Instance.Alert(new AlertConfig
                        {
                            OkText = "Добре",
                            Message = "Нямате елементи за запис",
                            Title = "Запис"
                        });

                        return;
                    }

                    // Each side is padded by 100 pixels. For example, bounds (20,30)-(220,130)
                    // become (-80,-70)-(320,230), which gives a 400x300 bitmap.
                    SKRectI bounds = ViewModel.GetBounds();
                    bounds.Right += 100;
                    bounds.Bottom += 100;
                    bounds.Left -= 100;
                    bounds.Top -= 100;
                    var bitmap = new SKBitmap(bounds.Width, bounds.Height, false);
                    using var canvas = new SKCanvas(bitmap);
                    // The translation maps the padded top-left corner to the bitmap origin. Persp2
                    // must be 1 because unset struct fields are zero, which would not be a valid
                    // affine matrix.
                    canvas.SetMatrix(new SKMatrix
                    {
                        ScaleX = 1,
                        ScaleY = 1,
                        Persp2 = 1,
                        TransX = -bounds.Left,
                        TransY = -bounds.Top
                    });

                    // In this branch shouldSave is true, while the screen branch passes false, so
                    // DrawElements can tell export from display.
                    ViewModel.DrawElements(canvas, this.shouldSave);

                    // The bitmap is handed to the command and is not disposed here.
                    ViewModel.SaveCommand.Execute(bitmap);

                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert(new AlertConfig
                    {
                        OkText = "Добре",
                        Message = "Настъпи грешка при запис, моля опитайте отново.",
                        Title = "Грешка"
                    });
                }
                finally
                {
                    // This runs even after the early return for an empty list and after a failure,
                    // so the next paint draws to the screen again.
                    this.shouldSave = false;
                }
            }
            else
            {
                SKSurface surface = args.Surface;
                SKCanvas canvas = surface.Canvas;

                // Clearing removes the previous frame before the grid and elements are redrawn.
                canvas.Clear();

                this.DrawSquareGrid(canvas);

                ViewModel.DrawElements(canvas, this.shouldSave);
            }
        }
    }
}
