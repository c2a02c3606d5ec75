/*
 * Runs a touch-driven floor-plan editor. It keeps the drawn elements, the active tool, the
 * selected element and a view matrix. OnTouchEffectAction maps each touch into model space through
 * the inverted matrix, then lets the selected element's touch points handle it, or selects or
 * creates an element. Touches that hit nothing go to ProcessTouchEvent and Manipulate, which pan
 * and zoom Matrix. DrawElements paints through that same matrix, and ExecuteSaveCommand exports a
 * rendered bitmap. Tool changes rewrite Title, and ChangeButtonEnabled must follow them so bound
 * buttons refresh.
 */
namespace Pelsaza.Organizer.ViewModels.FloorPlan
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using Pelsaza.Organizer.ViewModels.Base;
    using Pelsaza.Organizer.ViewModels.FloorPlan;
    using Pelsaza.Organizer.ViewModels.FloorPlan.Scale;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using TouchTracking;
    using Xamarin.Forms;
    using Pelsaza.Organizer.Extensions;
    using Pelsaza.Organizer.Domains.Infrastructure;

    /// <summary>
    /// Encapsulates state information and ICommand objects for Touch page
    /// </summary>
    public class FloorPlanViewModel : BaseViewModel
    {
        /// <summary>
        /// Guards ExecuteSaveCommand against a second save starting while one is still running.
        /// </summary>
        private bool saveEnabled = true;

        /// <summary>
        /// Touch ids
        /// </summary>
        private readonly List<long> touchIds = new List<long>();

        /// <summary>
        /// Info for manipulation
        /// </summary>
        private readonly Dictionary<long, TouchManipulationInfo> touchDictionary = new Dictionary<long, TouchManipulationInfo>();

        /// <summary>
        /// Set when an element is created, and cleared after the next touch that the selected
        /// element's touch points process, so only that first touch sees it.
        /// </summary>
        private bool newElementCreated;

        /// <summary>
        /// Backing field for CurrentTool; the temporary Scale value marks an ongoing pan or zoom
        /// gesture.
        /// </summary>
        private Tool currentTool;

        private string title;

        /// <summary>
        /// Initializes a new instance of the FloorPlanViewModel class.
        /// </summary>
        public FloorPlanViewModel(SKCanvasView canvasView, string realEstateId)
        {
            // CurrentTool's setter a few lines below replaces this title with the tool's display
            // name.
            this.Title = "Скица";
            this.RealEstateId = realEstateId;
            // With the identity matrix, model coordinates start out equal to canvas pixels.
            this.Matrix = SKMatrix.MakeIdentity();
            this.TouchManager = new TouchManipulationManager
            {
                Mode = TouchManipulationMode.IsotropicScale
            };
            this.CurrentTool = Tool.Rooms;

            this.PathDataList = new List<BaseFloorPlanElement>();
            this.CanvasView = canvasView;

            // The command parameter is cast to SKBitmap, so the caller must pass the rendered
            // bitmap.
            this.SaveCommand = new Command(async bmp => await this.ExecuteSaveCommand((SKBitmap)bmp));
        }

        /// <summary>
        /// Gets or sets the hand-drawn lines
        /// </summary>
        public List<BaseFloorPlanElement> PathDataList { get; set; }

        /// <summary>
        /// Null means no element is selected; a press outside it can then create a new element.
        /// </summary>
        private BaseFloorPlanElement SelectedElement { get; set; }

        /// <summary>
        /// Gets or sets SaveEnabled
        /// </summary>
        public bool SaveEnabled
        {
            get
            {
                return this.saveEnabled;
            }

            set
            {
                this.saveEnabled = value;
                this.OnPropertyChanged(nameof(this.SaveEnabled));
            }
        }

        protected Tool CurrentTool
        {
            get
            {
                return this.currentTool;
            }

            set
            {
                this.currentTool = value;
                // Every tool change, including the Scale and Select switches made during gestures,
                // rewrites Title. Button states are not notified here, so callers follow with
                // ChangeButtonEnabled.
                this.Title = this.currentTool.GetAttributeOfType<DisplayAttribute>().Name;
            }
        }

        public SKCanvasView CanvasView { get; }

        /// <summary>
        /// Gets the SaveCommand object
        /// </summary>
        public Command SaveCommand { get; set; }

        public TouchManipulationManager TouchManager { get; set; }

        public string RealEstateId { get; }

        public SKMatrix Matrix { get; set; }

        /// <summary>
        /// Each tool flag is false only for the active tool, so that tool's button shows as
        /// disabled.
        /// </summary>
        public bool SelectButtonEnabled
        {
            get { return this.CurrentTool != Tool.Select; }
        }

        public bool RoomButtonEnabled
        {
            get { return this.CurrentTool != Tool.Rooms; }
        }

        public bool WindowsButtonEnabled
        {
            get { return this.CurrentTool != Tool.Windows; }
        }

        public bool DoorsButtonEnabled
        {
            get { return this.CurrentTool != Tool.Doors; }
        }

        public bool WallsButtonEnabled
        {
            get { return this.CurrentTool != Tool.Walls; }
        }

        public bool CabinetsButtonEnabled
        {
            get { return this.CurrentTool != Tool.Cabinets; }
        }

        public bool ArcButtonEnabled
        {
            get { return this.CurrentTool != Tool.Arcs; }
        }

        public bool TextButtonEnabled
        {
            get { return this.CurrentTool != Tool.Text; }
        }

        public bool MeasurementButtonEnabled
        {
            get { return this.CurrentTool != Tool.Measurement; }
        }

        /// <summary>
        /// Delete and Clear are enabled only while at least one element exists.
        /// </summary>
        public bool DeleteButtonEnabled
        {
            get { return this.PathDataList != null && this.PathDataList.Any(); }
        }

        public bool ClearButtonEnabled
        {
            get { return this.PathDataList != null && this.PathDataList.Any(); }
        }

        /// <summary>
        /// Raises change notifications for every button flag, because the flags are computed and
        /// setting CurrentTool or changing PathDataList raises nothing for them.
        /// </summary>
        private void ChangeButtonEnabled()
        {
            this.OnPropertyChanged(nameof(this.SelectButtonEnabled));
            this.OnPropertyChanged(nameof(this.RoomButtonEnabled));
            this.OnPropertyChanged(nameof(this.WindowsButtonEnabled));
            this.OnPropertyChanged(nameof(this.DoorsButtonEnabled));
            this.OnPropertyChanged(nameof(this.WallsButtonEnabled));
            this.OnPropertyChanged(nameof(this.CabinetsButtonEnabled));
            this.OnPropertyChanged(nameof(this.ArcButtonEnabled));
            this.OnPropertyChanged(nameof(this.DeleteButtonEnabled));
            this.OnPropertyChanged(nameof(this.ClearButtonEnabled));
            this.OnPropertyChanged(nameof(this.TextButtonEnabled));
            this.OnPropertyChanged(nameof(this.MeasurementButtonEnabled));
        }

        /// <summary>
        /// Returns the integer box around the centres of all touch points; stroke widths and
        /// decorations are not measured. For example, centres (12.7, 5) and (40, 30.9) give (12, 5,
        /// 40, 30), because the casts truncate.
        /// </summary>
        internal SKRectI GetBounds()
        {
            // With no elements the min/max seeds would stay at float extremes, so an empty
            // rectangle is returned instead.
            if (this.PathDataList.Count == 0)
            {
                return new SKRectI(0, 0, 0, 0);
            }

            var minPoint = new SKPoint(float.MaxValue, float.MaxValue);
            var maxPoint = new SKPoint(float.MinValue, float.MinValue);

            foreach (var floorPlanElement in this.PathDataList)
            {
                foreach (var touchPoint in floorPlanElement.TouchPoints)
                {
                    minPoint.X = Math.Min(minPoint.X, touchPoint.Center.X);
                    minPoint.Y = Math.Min(minPoint.Y, touchPoint.Center.Y);
                    maxPoint.X = Math.Max(maxPoint.X, touchPoint.Center.X);
                    maxPoint.Y = Math.Max(maxPoint.Y, touchPoint.Center.Y);
                }
            }

            return new SKRectI((int)minPoint.X, (int)minPoint.Y, (int)maxPoint.X, (int)maxPoint.Y);
        }

        /// <summary>
        /// Clears the selection even when the tool is unchanged, so pressing the active tool's
        /// button still deselects.
        /// </summary>
        public void ChangeTool(Tool newTool)
        {
            if (this.CurrentTool != newTool)
            {
                this.CurrentTool = newTool;
            }

            this.SelectedElement = null;

            this.CanvasView.InvalidateSurface();
            this.ChangeButtonEnabled();
        }

        private async Task ExecuteSaveCommand(SKBitmap bmp)
        {
            // A save already in progress makes repeated commands do nothing.
            if (this.SaveEnabled)
            {
                string oldTitle = this.Title;
                this.Title = "Записване...";
                this.SaveEnabled = false;

                try
                {
                    // Encodes the bitmap's pixels as PNG in memory; this one byte array feeds both
                    // the device save and the cloud save.
                    using var pixmap = bmp.PeekPixels();
                    using var bytes = pixmap.Encode(SKEncodedImageFormat.Png, 100);
                    var data = bytes.ToArray();

                    // The device save starts only when storage permission is already granted;
                    // permission is checked here, not requested.
                    Task<bool> saveOnDrive = null;
                    var hasPermissionResult =
                        await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (hasPermissionResult == PermissionStatus.Granted)
                    {
                        saveOnDrive = DependencyService.Get<Domains.IPhotoLibrary>().SavePhotoAsync(data, "Pelsaza", $"{Guid.NewGuid()}.png");
                    }
                    // The cloud save starts before the device save is awaited, so the two run
                    // concurrently.
                    var saveOnCloud = ViewModels.Base.ViewModelLocator.Resolve<IImageService>().SaveImageAsync(data, this.RealEstateId, true);

                    if (hasPermissionResult == PermissionStatus.Granted)
                    {
                        await saveOnDrive;
                    }

                    // A false result from the image service counts as a failure and goes to the
                    // error alert through the catch block.
                    if (!await saveOnCloud)
                    {
                        throw new InvalidOperationException("The upload was refused.");
                    }

                    await UserDialogs.Instance.AlertAsync(new AlertConfig
                    {
                        OkText = "Добре",
                        Message = "Успешен запис!",
                        Title = "Запис"
                    });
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
                    // Runs on success and on failure, restoring the pre-save title and re-enabling
                    // saving.
                    this.Title = oldTitle;
                    this.SaveEnabled = true;
                }
            }
        }

        /// <summary>
        /// Async void, so callers cannot await it. For tools with no prompt, nothing is awaited, so
        /// the element is added before the call returns.
        /// </summary>
        private async void CreateNewElement(Tool tool, SKPoint point = default(SKPoint))
        {
            string dialogResult = null;
            // Reads CurrentTool rather than the tool argument; DrawNewElement passes CurrentTool,
            // so the two match.
            if (this.CurrentTool == Tool.Text || this.CurrentTool == Tool.Measurement)
            {
                var promptResult = await UserDialogs.Instance.PromptAsync(new PromptConfig
                {
                    InputType = InputType.Name,
                    OkText = "Готово",
                    CancelText = "Отказ",
                    Placeholder = "Въведете текст",
                    Title = "Въведете текст"
                });

                // A cancelled or blank prompt creates nothing; the buttons are refreshed because
                // the touch handler has meanwhile switched tools.
                if (promptResult.Ok && !string.IsNullOrWhiteSpace(promptResult.Text))
                {
                    dialogResult = promptResult.Text;
                }
                else
                {
                    this.ChangeButtonEnabled();
                    return;
                }
            }

            // A result equal to default(SKPoint) means there is no snap target, and the tapped
            // point is kept.
            var shouldSnapPoint = TouchPoint.ShouldSnap(point, this.PathDataList, null, this.Matrix, null);
            point = shouldSnapPoint != default(SKPoint) ? shouldSnapPoint : point;
            var newElement = FloorPlanElementFactory.Create(tool, point, dialogResult);

            this.PathDataList.Add(newElement);
            this.SelectedElement = newElement;
            // Lets the next touch-point pass know that the element is brand new.
            this.newElementCreated = true;
            // Switches to Select so later drags edit this element instead of creating another one.
            this.CurrentTool = Tool.Select;
            this.ChangeButtonEnabled();
            // A Text or Measurement element arrives after its prompt, past the caller's repaint.
            this.CanvasView.InvalidateSurface();
        }

        /// <summary>
        /// Called for presses with a drawing tool. It creates an element when nothing is selected,
        /// and otherwise only drops the selection.
        /// </summary>
        public void DrawNewElement(SKPoint point)
        {
            // Don't draw if we are editing an existing one
            if (this.CurrentTool == Tool.Select || (this.SelectedElement != null && this.SelectedElement.Contains(point, this.Matrix)))
            {
                return;
            }

            // A press outside the selected element only deselects it; a second press is needed to
            // create a new element.
            if (this.SelectedElement == null)
            {
                this.CreateNewElement(this.CurrentTool, point);
            }
            else
            {
                this.SelectedElement = null;
            }

            this.CanvasView.InvalidateSurface();
        }

        /// <summary>
        /// Removes the selected element, or the most recently added one when nothing is selected.
        /// The last remaining element then becomes selected.
        /// </summary>
        public void DeleteSelectedElement()
        {
            if (!this.PathDataList.Any())
            {
                return;
            }

            int deleteIndex;
            if (this.SelectedElement == null)
            {
                deleteIndex = this.PathDataList.Count - 1;
            }
            else
            {
                deleteIndex = this.PathDataList.IndexOf(this.SelectedElement);
            }

            this.PathDataList.RemoveAt(deleteIndex);

            this.SelectedElement = this.PathDataList.LastOrDefault();

            // With nothing left to edit, the tool falls back to Select.
            if (!this.PathDataList.Any())
            {
                this.CurrentTool = Tool.Select;
            }

            this.ChangeButtonEnabled();
            this.CanvasView.InvalidateSurface();
        }

        /// <summary>
        /// Asks for confirmation before wiping every element. Confirming always resets the tool to
        /// Select, even when the list was already empty.
        /// </summary>
        public async void ClearElements()
        {
            if (await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig()
            {
                OkText = "Да",
                CancelText = "Не",
                Message = "Сигурни ли сте, че искате да изтриете всички елементи?",
                Title = "Изчистване"
            }))
            {
                if (this.PathDataList.Any())
                {
                    this.PathDataList.Clear();
                    this.SelectedElement = null;
                    this.ChangeButtonEnabled();
                    this.CanvasView.InvalidateSurface();
                }

                this.CurrentTool = Tool.Select;
                this.ChangeButtonEnabled();
            }
        }

        /// <summary>
        /// It runs when the canvas is touched and determined if
        /// the touch is supposed to be for a pan,
        /// a zoom or a drawing
        /// </summary>
        public void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            Point pt = args.Location;

            // Converts view units to canvas pixels. For example, CanvasSize.Width 1080, Width 360
            // and pt.X 100 give X = 300.
            SKPoint currentPoint = new SKPoint(
                (float)(this.CanvasView.CanvasSize.Width * pt.X / this.CanvasView.Width),
                (float)(this.CanvasView.CanvasSize.Height * pt.Y / this.CanvasView.Height));

            var elementChanged = false;
            var isTouched = false;

            // While a pan or zoom is under way, element handling is skipped and the touch goes
            // straight to the gesture code.
            if (this.CurrentTool != Tool.Scale)
            {
                // Without an inverse, the touch can't be mapped into model coordinates, so it is
                // dropped.
                if (!this.Matrix.TryInvert(out SKMatrix inverted))
                {
                    return;
                }

                var touchPoint = inverted.MapPoint(currentPoint);
                // Snaps to a 10-unit grid by truncating toward zero: 47.8 becomes 40, and -13.5
                // becomes -10.
                touchPoint = new SKPoint((int)touchPoint.X - ((int)touchPoint.X % 10), (int)touchPoint.Y - ((int)touchPoint.Y % 10));


                if (this.SelectedElement != null)
                {
                    foreach (var point in this.SelectedElement.TouchPoints)
                    {
                        // The first touch point that reports a change stops the loop, so only one
                        // handle moves per event.
                        elementChanged |= point.ProcessTouchEvent(args.Id, args.Type, touchPoint, this.PathDataList, this.SelectedElement, this.Matrix, newElementCreated);
                        // Counts as touched when the point lies within a touch point's
                        // matrix-dependent radius, checked only up to the point where the loop
                        // breaks.
                        isTouched |= SKPoint.Distance(touchPoint, point.Center) <= point.GetRadius(this.Matrix);

                        if (elementChanged)
                        {
                            break;
                        }
                    }

                    this.newElementCreated = false;
                }

                if (!isTouched)
                {
                    if (args.Type == TouchActionType.Pressed)
                    {
                        if (this.CurrentTool == Tool.Select)
                        {
                            this.SelectedElement = null;

                            // The list is reversed before the stable descending sort, so the
                            // highest Priority wins and, within one priority, the newest element
                            // wins.
                            List<BaseFloorPlanElement> list = this.PathDataList.ToList();
                            list.Reverse();
                            foreach (var element in list.OrderByDescending(x => x.Priority))
                            {
                                if (element.Contains(touchPoint, this.Matrix))
                                {
                                    this.SelectedElement = element;
                                    break;
                                }
                            }

                            this.CanvasView.InvalidateSurface();
                        }
                        else
                        {
                            // For tools with no prompt, the new element is already selected here,
                            // which marks the touch as handled and keeps it from starting a pan.
                            this.DrawNewElement(touchPoint);
                            if (this.SelectedElement != null)
                            {
                                isTouched = true;
                            }
                        }
                    }
                }
                else
                {
                    if (elementChanged)
                    {
                        this.CanvasView.InvalidateSurface();
                    }
                }
            }

            // Touches that missed the selected element, or came with nothing selected, become
            // pan/zoom gestures. For Text and Measurement, the element appears only after the
            // prompt, so the press that triggered it starts a pan.
            if (this.SelectedElement == null || (!isTouched && !elementChanged))
            {
                this.CurrentTool = Tool.Scale;

                switch (args.Type)
                {
                    case TouchActionType.Exited:
                        break;

                    case TouchActionType.Pressed:
                        this.touchIds.Add(args.Id);
                        this.ProcessTouchEvent(args.Id, args.Type, currentPoint);
                        break;

                    case TouchActionType.Moved:
                        // Only touches whose press started the gesture are followed; others are
                        // ignored.
                        if (this.touchIds.Contains(args.Id))
                        {
                            this.ProcessTouchEvent(args.Id, args.Type, currentPoint);
                            this.CanvasView.InvalidateSurface();
                        }

                        break;

                    case TouchActionType.Released:
                    case TouchActionType.Cancelled:
                        if (this.touchIds.Contains(args.Id))
                        {
                            this.ProcessTouchEvent(args.Id, args.Type, currentPoint);
                            this.touchIds.Remove(args.Id);
                            // Once every finger is lifted, the tool returns to Select, not to the
                            // drawing tool that was active before the gesture.
                            if (this.touchIds.Count == 0 && this.touchDictionary.Count == 0)
                            {
                                this.CurrentTool = Tool.Select;
                                this.ChangeButtonEnabled();
                            }

                            this.CanvasView.InvalidateSurface();
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Keeps the previous and new canvas-pixel positions of each finger and asks Manipulate to
        /// turn each step into a matrix change.
        /// </summary>
        private void ProcessTouchEvent(long id, TouchActionType type, SKPoint location)
        {
            switch (type)
            {
                case TouchActionType.Pressed:
                    // Track the touch
                    this.touchDictionary.Add(id, new TouchManipulationInfo { PreviousPoint = location, NewPoint = location });
                    break;

                case TouchActionType.Moved:
                    // update the touch dictionary
                    TouchManipulationInfo info = this.touchDictionary[id];
                    info.NewPoint = location;
                    this.Manipulate();
                    // Moving the new point into PreviousPoint makes the next Manipulate see only
                    // the step since this event.
                    info.PreviousPoint = info.NewPoint;
                    break;

                case TouchActionType.Released:
                    // The final position is applied before the finger stops being tracked.
                    this.touchDictionary[id].NewPoint = location;
                    this.Manipulate();
                    this.touchDictionary.Remove(id);
                    break;

                case TouchActionType.Cancelled:
                    // A cancelled touch is dropped without a final manipulation.
                    this.touchDictionary.Remove(id);
                    break;

                case TouchActionType.Exited:
                    break;
            }
        }

        /// <summary>
        /// Manipulate the image
        /// </summary>
        private void Manipulate()
        {
            // Builds a step matrix from the first one or two tracked fingers, appends it to
            // Matrix, and clamps the zoom to between 0.5 and 3.
            TouchManipulationInfo[] infos = new TouchManipulationInfo[this.touchDictionary.Count];
            this.touchDictionary.Values.CopyTo(infos, 0);
            SKMatrix matrix = SKMatrix.MakeIdentity();

            if (infos.Length == 1)
            {
                SKPoint prevPoint = infos[0].PreviousPoint;
                SKPoint newPoint = infos[0].NewPoint;
                SKPoint pivotPoint = this.Matrix.MapPoint((float)this.CanvasView.Width / 2, (float)this.CanvasView.Height / 2);
                // With the IsotropicScale mode set in the constructor, the pivot is not used here
                // and the result is a pure translation by the finger's step.
                matrix = this.TouchManager.OneFingerManipulate(prevPoint, newPoint, pivotPoint);
            }
            else if (infos.Length >= 2)
            {
                // The finger that did not move in this event is treated as the fixed pivot; the
                // other one is the moving finger. The call passes the moving finger's previous
                // point, its new point, then the pivot.
                var pivotIndex = infos[0].NewPoint == infos[0].PreviousPoint ? 0 : 1;
                SKPoint prevPoint = infos[pivotIndex].NewPoint;
                SKPoint newPoint = infos[1 - pivotIndex].NewPoint;
                SKPoint pivotPoint = infos[1 - pivotIndex].PreviousPoint;
                matrix = this.TouchManager.TwoFingerManipulate(pivotPoint, newPoint, prevPoint);
            }

            var preMatrix = this.Matrix;

            // PostConcat applies the gesture after the existing transform, so it acts in
            // canvas-pixel space.
            SKMatrix.PostConcat(ref preMatrix, matrix);

            // Scale is clamped to 0.5–3. For example, 2.8 times a pinch of 1.2 gives 3.36, which
            // becomes 3.
            var scaleX = Math.Min(Math.Max(preMatrix.ScaleX, 0.5f), 3);
            var scaleY = Math.Min(Math.Max(preMatrix.ScaleY, 0.5f), 3);

            matrix = new SKMatrix
            {
                Persp0 = preMatrix.Persp0,
                Persp1 = preMatrix.Persp1,
                Persp2 = preMatrix.Persp2,
                SkewX = preMatrix.SkewX,
                SkewY = preMatrix.SkewY,
                TransX = (scaleX == 0.5 || scaleX == 3) && infos.Length >= 2 ? this.Matrix.TransX : preMatrix.TransX,
                TransY = (scaleY == 0.5 || scaleY == 3) && infos.Length >= 2 ? this.Matrix.TransY : preMatrix.TransY,
                ScaleX = scaleX,
                ScaleY = scaleY,
            };

            this.Matrix = matrix;
        }

        internal void DrawElements(SKCanvas canvas, bool shouldSave)
        {
            canvas.Save();

            // The saved image skips the view matrix and the selection drawing, so it is rendered
            // in model coordinates.
            if (!shouldSave)
            {
                var rawMatrix = this.Matrix;
                canvas.Concat(ref rawMatrix);
            }

            if (!shouldSave && this.SelectedElement != null)
            {
                this.SelectedElement.Redraw(canvas, this.Matrix);
            }

            // Ascending priority draws higher-priority elements last, on top, which matches the
            // order in which selection tests them.
            foreach (var el in this.PathDataList.OrderBy(el => el.Priority))
            {
                el.Draw(canvas);
            }

            // Restore undoes the matrix concatenation so the caller's canvas state is unchanged.
            canvas.Restore();
        }
    }
}
