// Stand-in for SkiaSharp.Views.Forms' SKCanvasView (not served here). Like the platform view, it
// paints through PaintSurface on a raster surface of its CanvasSize (its size in pixels) when it is
// sized and when it is invalidated, on the main thread.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public bool EnableTouchEvents { get; set; }

        public SKSize CanvasSize { get; private set; }

        public void InvalidateSurface()
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(InvalidateSurface);
                return;
            }

            var info = new SKImageInfo((int)CanvasSize.Width, (int)CanvasSize.Height);
            if (info.Width <= 0 || info.Height <= 0)
            {
                return;
            }

            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            var scale = Device.Info?.ScalingFactor ?? 1;
            CanvasSize = new SKSize((float)(width * scale), (float)(height * scale));
            InvalidateSurface();
        }
    }
}
